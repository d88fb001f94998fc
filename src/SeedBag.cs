/*
 * Animates the seed bag: the seeds shown inside it, a pulsing stencil light, a glass flash, and
 * moving the bag between hand and holster. updateLightSinSize is shared between Update, which
 * drives the pulse, and LerpScaleStencilLightCoroutine. That coroutine pauses the pulse while
 * scaling the light to 0 and resumes it after scaling up. Coroutines are started by name so the
 * matching StopCoroutine calls can cancel a running one before it restarts.
 */
using UnityEngine;
using System.Collections;

public class SeedBag : MonoBehaviour {
	public Transform seedBag;
	public Transform stencilLight;
	public float minLightSize = 1.0f;
	public float maxLightSize = 1.3f;
	float lightScaleSpeed = 2.0f;
	float currentLightSize;
	float sinScaleCounter;
	bool updateLightSinSize = true;

	public Renderer glassFlashRenderer;
	public Transform[] seedsInBag;
	public Transform handTransform;
	public Transform holsterTransform;

	public PlayerSoundFX playerSoundFxScript;

	void Update () {
		if(updateLightSinSize) {
			sinScaleCounter += Time.deltaTime * lightScaleSpeed;
			// The sine is mapped from -1..1 to 0..1 and used to blend between the minimum and
			// maximum size. At a speed of 2, one pulse takes about 3.14 seconds.
			currentLightSize = Mathf.Sin(sinScaleCounter);
			currentLightSize = (currentLightSize/2) + 0.5f;
			stencilLight.localScale = Vector3.Lerp(new Vector3(minLightSize, minLightSize, minLightSize), new Vector3(maxLightSize,maxLightSize,maxLightSize), currentLightSize);
		}
	}

	public void ShowHide (bool value) {
		seedBag.gameObject.SetActive (value);
	}

	public void LoadNumberOfSeeds (int value) {
		for (int i = 0; i < seedsInBag.Length; i++) {
			// Activates the first value slots; a value of 3 with five slots shows slots 0 to 2.
			if (i + 1 <= value) {
				seedsInBag [i].gameObject.SetActive (true);
			} else {
				seedsInBag [i].gameObject.SetActive (false);
			}
		}

		// A count of zero hides the light and stops the pulse. Any other count resets the light to
		// scale 1 and pulses it.
		if (value == 0) {
			stencilLight.localScale = Vector3.zero;
			updateLightSinSize = false;
		} else {
			stencilLight.localScale = Vector3.one;
			updateLightSinSize = true;
		}
	}

	public void AddSeed () {
		StopCoroutine ("FlashGlassCoroutine");
		StartCoroutine ("FlashGlassCoroutine");

		// Only the first inactive slot is shown. When every slot is already shown, no seed is
		// added, but the flash and the sound still play.
		for (int i = 0; i < seedsInBag.Length; i++) {
			if (!seedsInBag [i].gameObject.activeSelf) {
				seedsInBag [i].gameObject.SetActive (true);
				break;
			}
		}

		SoundManager.instance.Play3DSound(transform.position, playerSoundFxScript.fuelSeedCollectClip, 1.0f, 0.5f, SoundManager.AudioMixerGroupType.fxSounds);
	}

	public void FirstSeedAdded () {
		StopCoroutine ("LerpScaleStencilLightCoroutine");
		// Scales the light to 1 over 0.2 seconds, then restarts the pulse from a counter of 0.
		StartCoroutine ("LerpScaleStencilLightCoroutine", 1f);
	}

	public void UnloadSeedBag (int numberOfSeedsLeft) {
		StopCoroutine ("FlashGlassCoroutine");
		StartCoroutine ("FlashGlassCoroutine");

		if (numberOfSeedsLeft == 0) {
			StopCoroutine ("LerpScaleStencilLightCoroutine");
			StartCoroutine ("LerpScaleStencilLightCoroutine", 0f);
		}

		// All slots are cleared first, so the result depends only on numberOfSeedsLeft and not on
		// which slots were shown before.
		for (int i = 0; i < seedsInBag.Length; i++) {
			seedsInBag [i].gameObject.SetActive (false);
		}

		for (int i = 0; i < seedsInBag.Length; i++) {
			if (i < numberOfSeedsLeft) {
				seedsInBag [i].gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Fades up to yellow in 0.2 seconds and back to black in 0.7 seconds, then hides the flash
	/// object.
	/// </summary>
	IEnumerator FlashGlassCoroutine () {
		glassFlashRenderer.transform.gameObject.SetActive (true);
		float t = 0.0f;
		float duration = 0.2f;

		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			glassFlashRenderer.material.color = Color.Lerp (Color.black, Color.yellow, t);
			yield return null;
		}

		t = 0.0f;
		duration = 0.7f;

		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			glassFlashRenderer.material.color = Color.Lerp (Color.yellow, Color.black, t);
			yield return null;
		}

		glassFlashRenderer.transform.gameObject.SetActive (false);
	}

	public void LerpToHandOrHolster (bool toHand) {
		StopCoroutine ("LerpParentCoroutine");
		if (toHand) {
			StartCoroutine ("LerpParentCoroutine", handTransform);
		} else {
			StartCoroutine ("LerpParentCoroutine", holsterTransform);
		}
	}

	IEnumerator LerpParentCoroutine (Transform parentTransform) {
		// Setting the parent keeps the world pose, so the start values are the old pose expressed
		// in the new parent's space. The bag then eases to the parent's origin over 0.35 seconds.
		transform.parent = parentTransform;
		Vector3 startPos = transform.localPosition;
		Quaternion startRot = transform.localRotation;
		float t = 0.0f;
		float duration = 0.35f;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			transform.localPosition = Vector3.Lerp (startPos, Vector3.zero, Mathf.SmoothStep(0.0f, 1.0f, t));
			transform.localRotation = Quaternion.Lerp (startRot, Quaternion.identity, Mathf.SmoothStep(0.0f, 1.0f, t));
			yield return null;
		}
	}

	IEnumerator LerpScaleStencilLightCoroutine (float scaleTo) {
		float duration = 0.2f;

		if (scaleTo == 0) {
			// Stopping the pulse first keeps Update from overwriting the shrink, which takes 1
			// second instead of 0.2.
			updateLightSinSize = false;
			duration = 1.0f;
		}

		Vector3 startVector = stencilLight.localScale;
		Vector3 targetVector = new Vector3 (scaleTo, scaleTo, scaleTo);
		float t = 0.0f;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			Vector3 lerpVector = Vector3.Lerp (startVector, targetVector, Mathf.SmoothStep(0.0f, 1.0f, t));
			stencilLight.localScale = lerpVector;
			yield return null;
		}

		if (scaleTo > 0) {
			updateLightSinSize = true;
			sinScaleCounter = 0.0f;
		}
	}
}
