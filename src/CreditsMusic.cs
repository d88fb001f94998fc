/*
 * Plays one of a set of credits clips, starting it silent and raising the source volume linearly
 * to 1 over fadeInTime seconds. Awake publishes the component through the static instance. A
 * second StartMusic call stops the running fade and starts the new track from 0.
 */
using UnityEngine;
using System.Collections;

public class CreditsMusic : MonoBehaviour {

	public AudioSource creditsMusicSource;
	public AudioClip[] creditsMusicClips;
	public float fadeInTime = 2.0f;

	public static CreditsMusic instance;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// trackIndex picks the clip from creditsMusicClips, counting from 0.
	/// </summary>
	public void StartMusic (int trackIndex) {
		if (trackIndex < 0 || trackIndex >= creditsMusicClips.Length) {
			print ("<color=red>CreditsMusic has no track " + trackIndex + "</color>");
			return;
		}

		creditsMusicSource.volume = 0;
		creditsMusicSource.clip = creditsMusicClips[trackIndex];
		creditsMusicSource.Play();

		StopCoroutine("FadeInMusic");
		StartCoroutine("FadeInMusic", fadeInTime);
	}

	IEnumerator FadeInMusic (float duration) {
		float t = 0.0f;
		// t passes 1 on the last step and Lerp clamps, so the last volume written is 1.
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			creditsMusicSource.volume = Mathf.Lerp(0, 1, t);
			yield return null;
		}
	}
}
