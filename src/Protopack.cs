/*
 * Shows jump effects. Jump fires ground and jump particles, and for 1.5 seconds enables the smoke
 * trail while the line renderer shrinks from lineWidth to zero. Start hides both so that nothing
 * shows before the first jump.
 */
using UnityEngine;
using System.Collections;

public class Protopack : MonoBehaviour {
	public Transform protopackGraphics;
	public LineRenderer lineRenderer;
	public float lineWidth = 0.2f;
	public SmokeTrail smokeTrailScript;
	public ParticleSystem jumpGroundPS;
	public ParticleSystem jumpPS;

	void Start () {
		lineRenderer.SetWidth (0.0f, 0.0f);
		smokeTrailScript.enabled = false;
	}
	
	public void ShowHide (bool value) {
		protopackGraphics.gameObject.SetActive (value);
	}

	public void Jump () {
		StartCoroutine (JumpCoroutine(1.5f));
		jumpGroundPS.Emit (10);
		jumpGroundPS.Play ();
		jumpPS.Play ();
	}

	IEnumerator JumpCoroutine (float time) {
		// Every trail point is collapsed onto the current position so the trail does not stretch
		// from stale points once it is enabled.
		for (int i = 0; i < smokeTrailScript.positions.Length; i++) {
			smokeTrailScript.positions [i] = transform.position;
		}

		yield return new WaitForEndOfFrame ();
		smokeTrailScript.enabled = true;
		StartCoroutine (LerpLineThickness (0.0f, time));
		yield return new WaitForSeconds (time);
		smokeTrailScript.enabled = false;
	}

	IEnumerator LerpLineThickness (float targetVal, float lerpTime) {
		float value = lineWidth;
		float t = 0f;
		while (t <= 1.0) {
			t += Time.deltaTime/lerpTime;
			// SmoothStep clamps t, so the last step lands exactly on targetVal even though t ends
			// above 1.
			value = Mathf.Lerp (lineWidth, targetVal, Mathf.SmoothStep (0.0f, 1.0f, t));
			lineRenderer.SetWidth (value, value);
			yield return null;
		}
	}
}
