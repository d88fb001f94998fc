/*
 * Lights a sign when the gem comes near and darkens it when the gem leaves. A distance check
 * polled every half second flips the inside flag. Each flip restarts one fade coroutine, which
 * blends the renderer color, the stencil light scale and the gem sound volume toward the on or off
 * state.
 */
using UnityEngine;
using System.Collections;

public class GemSign : MonoBehaviour {

	public Renderer onRenderer;
	public Transform gemTransform;
	public float triggerDistance = 4f;
	bool isInside;
	public Transform stencilLightTransform;
	public AnimationCurve lightAnimationCurve;
	Vector3 lightScale = new Vector3(2f, 2f, 2f);
	public AudioSource gemSoundAudioSource;
	float onSoundVolume = 0.1f;


	void Start() {
		stencilLightTransform.localScale = Vector3.zero;
		onRenderer.material.color = Color.black;
		InvokeRepeating("CheckForGem", 0f, 0.5f);
	}

	void CheckForGem() {
		float distance = Vector3.Distance(transform.position, gemTransform.position);

		// Entry needs the gem within triggerDistance, while exit needs it 0.5 farther away. With
		// the default of 4 it turns on at 4 and off only beyond 4.5, so a gem resting near the
		// edge does not toggle on every poll.
		if (distance <= triggerDistance && isInside == false) {
			isInside = true;
			// Stopping by name before starting keeps a single fade running. The new fade starts
			// from the current values, so a reversal partway through continues smoothly.
			StopCoroutine("LerpColor");
			StartCoroutine("LerpColor", Color.white);
		}
		else if (distance > triggerDistance + 0.5f && isInside) {
			isInside = false;
			StopCoroutine("LerpColor");
			StartCoroutine("LerpColor", Color.black);
		}
	}

	IEnumerator LerpColor(Color targetColor) {
		float t = 0f;
		Color startColor = onRenderer.material.color;
		Vector3 lightStartSize = stencilLightTransform.localScale;
		float startSoundVolume = gemSoundAudioSource.volume;
		float targetSoundVolume = 0f;

		Vector3 lightTargetSize;
		if (targetColor == Color.black) {
			lightTargetSize = Vector3.zero;
			targetSoundVolume = 0f;
		}
		else {
			lightTargetSize = lightScale;
			targetSoundVolume = onSoundVolume;
			gemSoundAudioSource.Play();
		}


		while (t <= 1f) {
			// t grows by deltaTime / 0.5, so each fade takes about half a second.
			t += Time.deltaTime / 0.5f;
			onRenderer.material.color = Color.Lerp(startColor, targetColor, Mathf.SmoothStep(0f, 1f, t));
			stencilLightTransform.localScale = Vector3.Lerp(lightStartSize, lightTargetSize, lightAnimationCurve.Evaluate(t));
			gemSoundAudioSource.volume = Mathf.Lerp(startSoundVolume, targetSoundVolume, t);
			yield return null;
		}

		// The sound stops only after the fade-out, so the volume has already reached zero when it
		// stops.
		if (targetSoundVolume == 0) {
			gemSoundAudioSource.Stop();
		}
	}
}
