using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the ship music while the player is in the ship's music zone; WorldMusicManager fades it
/// in and out.
/// </summary>
public class ShipMusicManager : MonoBehaviour {

	public AudioSource shipMusicSource;
	public float fadeDuration = 3.0f;

	void Awake () {
		// Silent until the first fade-in, which then rises from 0.
		shipMusicSource.volume = 0;
	}

	public void CrossFadeShipMusicInOut(bool fadeIn){
		StopCoroutine("LerpInOutShipMusic");
		StartCoroutine("LerpInOutShipMusic", fadeIn);
	}

	IEnumerator LerpInOutShipMusic(bool fadeInMusic){
		if(fadeInMusic && !shipMusicSource.isPlaying){
			shipMusicSource.Play();
		}

		// Starts from the current volume, so a reversed fade carries on smoothly.
		float startVolume = shipMusicSource.volume;
		float targetVolume = fadeInMusic ? 1.0f : 0.0f;
		float t = 0.0f;

		while(t <= 1.0f){
			t += Time.deltaTime / fadeDuration;
			shipMusicSource.volume = Mathf.Lerp(startVolume, targetVolume, t);
			yield return null;
		}

		if(!fadeInMusic){
			shipMusicSource.Stop();
		}
	}
}
