/*
 * Hides the system cursor and drives a 3D cursor in its place. LateUpdate moves mousePositionGroup
 * to the mouse position projected 5 units in front of mouseCamera. It also tilts
 * mouseTiltScaleGroup by the group's velocity over the previous frame. A left click plays a
 * one-second curve animation on clickGroup, and the public methods scale clickGroup or fade the
 * cursor's _AlphaFade; each coroutine is restarted by name so a new call cancels the running one.
 */
using UnityEngine;
using System.Collections;

public class MouseCursor3D : MonoBehaviour 
{
	public Camera mouseCamera;
	public Transform mousePositionGroup;

	public Transform mouseTiltScaleGroup;

	public Transform clickGroup;
	public AnimationCurve clickRotAnimCurve;
	public AnimationCurve clickPosAnimCurve;

	public Renderer cursorRenderer;

	private Vector3 previousPosition;
	private float currentMoveSpeedX;
	private float currentMoveSpeedY;
	private Vector2 mouseDrag = new Vector2 (1.3f, 3);

	public float cursorSize = 0.25f;


	private void Start () 
	{
		Cursor.visible = false;
		mouseTiltScaleGroup.localScale = new Vector3(cursorSize,cursorSize,cursorSize);
		previousPosition = mousePositionGroup.position;
		// clickGroup starts at zero scale and grows to one over 0.5 s through
		// ScaleInOutMouseCursor.
		clickGroup.localScale = Vector3.zero;
		
		HideBasedOnPlatform ();
		ScaleInOutMouseCursor (Vector3.one);
	}
	
	private void Update ()
	{
		if (Cursor.visible)
		{
			Cursor.visible = false;
		}

		if (Input.GetMouseButtonDown (0))
		{
			StopCoroutine ("ClickCoroutine");
			StartCoroutine ("ClickCoroutine");
		}
	}

	private void LateUpdate ()
	{
		// Velocity is taken before repositioning, so the tilt uses last frame's movement; e.g. 0.1
		// units right in a 0.02 s frame gives 5 units/s and a -6.5 degree roll.
		Vector3 deltaPosition = mousePositionGroup.position - previousPosition;
		currentMoveSpeedX = deltaPosition.x / Time.deltaTime;
		currentMoveSpeedY = deltaPosition.y / Time.deltaTime;
		
		previousPosition = mousePositionGroup.position;
		
		Vector3 mousePosition = new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5);
		mousePositionGroup.position = mouseCamera.ScreenToWorldPoint (mousePosition);
		Quaternion velocityRotationZ = Quaternion.Euler (0, 0, -currentMoveSpeedX * mouseDrag.x);
		Quaternion velocityRotationX = Quaternion.Euler (-currentMoveSpeedY * mouseDrag.y, 0, 0);
		Quaternion mouseRotation  = velocityRotationZ * velocityRotationX;

		// Lerping by deltaTime * 10 eases toward the target tilt instead of snapping to it.
		mouseTiltScaleGroup.rotation = Quaternion.Lerp (mouseTiltScaleGroup.rotation, mouseRotation, Time.deltaTime * 10);
	}

	private IEnumerator ClickCoroutine ()
	{
		float interpolationValue = 0;
		while (interpolationValue <= 1f) 
		{
			interpolationValue += Time.deltaTime / 1;
			clickGroup.localPosition = new Vector3 (0, clickPosAnimCurve.Evaluate (interpolationValue), 0);
			clickGroup.localRotation = Quaternion.Euler ( new Vector3(clickRotAnimCurve.Evaluate (interpolationValue), 0, 0));
			yield return null;
		}
	}

	public void ScaleInOutMouseCursor (Vector3 toScale)
	{
		StopCoroutine ("ScaleCursorCoroutine");
		StartCoroutine ("ScaleCursorCoroutine", toScale);
	}

	private IEnumerator ScaleCursorCoroutine (Vector3 toScale)
	{
		Vector3 startScale = clickGroup.localScale;

		float interpolationValue = 0;
		while (interpolationValue <= 1f) 
		{
			interpolationValue += Time.deltaTime / 0.5f;
			// SmoothStep eases both ends, and starting from the current scale lets an interrupted
			// scale continue without a jump.
			clickGroup.localScale = Vector3.Lerp (startScale, toScale, Mathf.SmoothStep(0, 1, interpolationValue));
			yield return null;
		}
	}

	public void FadeInOutCursor (bool doFadeIn)
	{
		StopCoroutine ("FadeCursorCoroutine");

		// Fade-in targets full alpha and fade-out 0.2, each over 0.2 s from the current value.
		if (doFadeIn)
		{
			StartCoroutine ("FadeCursorCoroutine", 1f);
		}
		else
		{
			StartCoroutine ("FadeCursorCoroutine", 0.2f);
		}
	}

	private IEnumerator FadeCursorCoroutine (float value)
	{
		float startAlpha = cursorRenderer.material.GetFloat ("_AlphaFade");
		float interpolationValue = 0;
		while (interpolationValue <= 1f) 
		{
			interpolationValue += Time.deltaTime / 0.2f;
			float alpha = Mathf.Lerp (startAlpha, value, Mathf.SmoothStep(0, 1, interpolationValue));
			cursorRenderer.material.SetFloat ("_AlphaFade", alpha);
			yield return null;
		}
	}

	private void HideBasedOnPlatform ()
	{
	}
}
