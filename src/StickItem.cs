/*
 * Shows or hides the stick and moves this object between the hand and holster transforms.
 * Restarting LerpParentCoroutine by name cancels any move already in progress.
 */
using UnityEngine;
using System.Collections;

public class StickItem : MonoBehaviour {
	public Transform stick;
	public Transform handTransform;
	public Transform holsterTransform;
	
	public void ShowHide (bool value) {
		stick.gameObject.SetActive (value);
	}

	public void LerpToHandOrHolster (bool toHand) {
		if (toHand) {
			StopCoroutine ("LerpParentCoroutine");
			StartCoroutine ("LerpParentCoroutine", handTransform);
		} else {
			StopCoroutine ("LerpParentCoroutine");
			StartCoroutine ("LerpParentCoroutine", holsterTransform);
		}
	}
	
	IEnumerator LerpParentCoroutine (Transform parentTransform) {
		// The parent is set first, so the start pose is the current pose in the new parent's
		// space. The stick then eases to that parent's origin over 0.25 seconds.
		transform.parent = parentTransform;
		Vector3 startPos = transform.localPosition;
		Quaternion startRot = transform.localRotation;
		float t = 0.0f;
		float duration = 0.25f;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			transform.localPosition = Vector3.Lerp (startPos, Vector3.zero, Mathf.SmoothStep(0.0f, 1.0f, t));
			transform.localRotation = Quaternion.Lerp (startRot, Quaternion.identity, Mathf.SmoothStep(0.0f, 1.0f, t));
			yield return null;
		}
	}
}
