/*
 * Shows a spinning, bobbing highlight marker on this object while a player is near.
 * InteractionHighlightTrigger stores the player, creates the marker on first use and finds the
 * collider, then starts the in-animation; until then isActive is false and Update does nothing.
 * Update animates the marker each frame. When the player is beyond disableOnDistance or the
 * collider is disabled, it starts the out-animation. Both coroutines are started by name so each
 * can stop the other.
 */
using UnityEngine;
using System.Collections;

public class HighlightObjectSpawner : MonoBehaviour 
{
	public Vector3 highlightOffset;

	private Transform playerTransform;
	private HighlightObject.ObjectData highlightObjectData;
	private GameObject highlightObject;

	private bool isActive;
	private float distanceToPlayer;

	private Collider objectCollider;

	private float maxRotSpeed = 400;
	private float normalRotSpeed = 50;
	private float currantRotateSpeed;

	private float disableOnDistance = 10;
	private float sinTime;


	/// <summary>
	/// Guards make repeat calls cheap. The in-animation restarts only when inactive, growing from
	/// whatever scale an interrupted out-animation left.
	/// </summary>
	private void InteractionHighlightTrigger (Transform playerTrans)
	{
		if (playerTransform == null)
		{
			playerTransform = playerTrans;
		}
		if (highlightObjectData == null)
		{
			InstansiateHighlightObject ();
		}
		if (objectCollider == null)
		{
			objectCollider = transform.GetComponent<Collider>();
		}
		
		if (!isActive)
		{
			isActive = true;
			StopCoroutine ("SpawnOutCoroutine");
			StartCoroutine ("SpawnInCoroutine");
		}
	}

	private void Update () 
	{
		if (isActive)
		{
			distanceToPlayer = Vector3.Distance(playerTransform.position, transform.position - highlightOffset);
			highlightObjectData.rotGroup.transform.Rotate (Vector3.up * (Time.deltaTime * -currantRotateSpeed));
			
			highlightObjectData.artGroup.transform.rotation = Quaternion.identity;

			// Fade is 0 within 2 units and 1 from 3 units; at 2.5 units it is 0.5, which also
			// halves the renderer's X and Z scale.
			float fadeValue = Mathf.Clamp01(distanceToPlayer - 2);
			highlightObjectData.objectRenderer.material.SetFloat ("_AlphaFade", fadeValue);
			highlightObjectData.objectRenderer.transform.localScale = new Vector3 (fadeValue, 1, fadeValue);

			// Bob phase runs faster with spin speed: at 400 it advances 8 times as fast as at 50.
			sinTime += Time.deltaTime * (currantRotateSpeed / normalRotSpeed);
			highlightObjectData.artGroup.transform.localPosition = new Vector3 (0, Mathf.Sin (sinTime) * 0.2f, 0);

			if (distanceToPlayer > disableOnDistance)
			{
				isActive = false;
				StopCoroutine ("SpawnInCoroutine");
				StartCoroutine ("SpawnOutCoroutine");
			}
			
			if (!objectCollider.enabled)
			{
				isActive = false;
				StopCoroutine ("SpawnInCoroutine");
				StartCoroutine ("SpawnOutCoroutine");
			}
		}	
	}


	private IEnumerator SpawnInCoroutine ()
	{
		sinTime = 0;
		currantRotateSpeed = maxRotSpeed;
		highlightObjectData.artGroup.gameObject.SetActive (true);
		currantRotateSpeed = maxRotSpeed;

		Vector3 startSize = highlightObjectData.artGroup.transform.localScale;

		float interpolationValue = 0;
		while (interpolationValue <= 1) 
		{
			interpolationValue += Time.deltaTime / 1.0f; // run animation with duration of 1 sec
		    highlightObjectData.artGroup.transform.localScale = Vector3.Lerp (startSize, Vector3.one, highlightObjectData.inAnimationCurve.Evaluate(interpolationValue));
			// Spin eases linearly from 400 to 50 over one second while scale follows
			// inAnimationCurve from its current value to one.
			currantRotateSpeed = Mathf.Lerp (maxRotSpeed, normalRotSpeed, interpolationValue);
			
			yield return null;
		}	
	}

	private IEnumerator SpawnOutCoroutine ()
	{
		float startXzScale = highlightObjectData.artGroup.transform.localScale.x;
		float startYScale = highlightObjectData.artGroup.transform.localScale.y;

		float interpolationValue = 0;
		while (interpolationValue <= 1) 
		{
			interpolationValue += Time.deltaTime / 0.5f; // run animation with duration of 0.5 sec
			// XZ reaches zero after 0.25 s and Y after 0.5 s; at interpolationValue 0.25, XZ is
			// half its start and Y three quarters.
			float xzScale = Mathf.Lerp (startXzScale, 0, Mathf.Clamp01(interpolationValue * 2f));
			float yScale = Mathf.Lerp (startYScale, 0, interpolationValue);
			
			Vector3 currentLocalScale = new Vector3(xzScale, yScale, xzScale);
			highlightObjectData.artGroup.transform.localScale = currentLocalScale;
			
			yield return null;
		}
		highlightObjectData.artGroup.gameObject.SetActive (false);
	}

	private void InstansiateHighlightObject ()
	{
		// Zeroing the art scale makes the first spawn-in grow the marker from nothing.
		highlightObject = Instantiate (Resources.Load ("HighlightObject", typeof(GameObject))) as GameObject;
		highlightObject.transform.parent = transform;
		highlightObject.transform.localPosition = highlightOffset;
		highlightObjectData = highlightObject.GetComponent<HighlightObject> ().objectData;
		highlightObjectData.artGroup.transform.localScale = Vector3.zero;
	}
}
