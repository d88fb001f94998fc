/*
 * Wobbles a carried object when a stick hits it. A helper child copies the player's pose so its
 * right axis becomes the tilt axis. A three-second coroutine then swings waveTransform about this
 * object, lifts it slightly and finally resets it.
 */
using UnityEngine;
using System.Collections;

public class SmackCarryObject : MonoBehaviour {

	public Transform waveTransform;
	public float waveAmount = 30f;
	public StickSmackScriptableObject stickSmackData;
	float currentWaveAmount;
	GameObject tmpGameObject;


	void Awake() {
		// The helper is made once, parented here, and moved to the player's pose on each hit.
		tmpGameObject = new GameObject();
		tmpGameObject.name = "tmpGameObject";
		tmpGameObject.transform.parent = transform;
		tmpGameObject.transform.localPosition = Vector3.zero;
	}


	void HitByStick(Transform playerTransform) {
		if (waveTransform != null && stickSmackData != null) {
			tmpGameObject.transform.position = playerTransform.position;
			tmpGameObject.transform.rotation = playerTransform.rotation;
			// Restarting by name makes a new hit start the wobble over.
			StopCoroutine("WaveCoroutine");
			StartCoroutine("WaveCoroutine");
		}
		else {
			print("<color=red>waveTransform = Null</color>");
		}
	}

	IEnumerator WaveCoroutine() {
		float yOffsetMultiplyer = 0.007f;
		float t = 0f;
		while (t <= 1f) {
			t += Time.deltaTime / 3f;
			currentWaveAmount = Mathf.Lerp(-waveAmount, waveAmount, stickSmackData.waveAnimationCurve.Evaluate(t));
			waveTransform.localRotation = Quaternion.identity;
			waveTransform.RotateAround(transform.position, tmpGameObject.transform.right, currentWaveAmount);
			// The lift follows the same curve scaled by 0.007, so the default 30 gives at most
			// 0.21 units. Taking the absolute value means the object only rises.
			float yOffset = Mathf.Lerp(-waveAmount * yOffsetMultiplyer, waveAmount * yOffsetMultiplyer, stickSmackData.waveAnimationCurve.Evaluate(t));
			if (yOffset < 0f) {
				yOffset = -yOffset;
			}
			waveTransform.localPosition = new Vector3(0f, yOffset, 0f);
			yield return null;
		}
		waveTransform.localRotation = Quaternion.identity;
		waveTransform.localPosition = Vector3.zero;
	}
}
