using UnityEngine;
using System.Collections;

/// <summary>
/// Persistent singleton for the start menu music, so the music carries on into the world scene
/// until SceneStartLoad fades it out.
/// </summary>
public class StartMenuMusicManager : MonoBehaviour {

	public static StartMenuMusicManager instance = null;

	public AudioSource menuMusicSource;
	public float fadeInTime = 1.0f;

	private float targetVolume;

	void Awake () {
		if (instance == null) {
			instance = this;
			menuMusicSource.volume = 0;
			PlayMenuMusic();

			//Sets this to not be destroyed when reloading scene
			DontDestroyOnLoad (gameObject);
		}
		else if (instance != this) {
			// Back in the start menu: the kept manager plays its music again and this copy goes.
			instance.PlayMenuMusic();
			Destroy (gameObject);
		}
	}

	void PlayMenuMusic () {
		if (!menuMusicSource.isPlaying) {
			menuMusicSource.Play();
		}
		LerpMenuMusicVolume(1, fadeInTime);
	}

	public void FadeOutMenuMusic (float seconds) {
		LerpMenuMusicVolume(0, seconds);
	}

	/// <summary>
	/// A newer call replaces the target and restarts the fade from the current volume.
	/// </summary>
	void LerpMenuMusicVolume (float volume, float duration) {
		targetVolume = volume;

		StopCoroutine("LerpMenuMusicVolumeCoroutine");
		StartCoroutine("LerpMenuMusicVolumeCoroutine", duration);
	}

	IEnumerator LerpMenuMusicVolumeCoroutine (float lerpDuration) {
		float startVolume = menuMusicSource.volume;
		float t = 0.0f;

		while (t <= 1.0f) {
			t += Time.deltaTime / lerpDuration;
			menuMusicSource.volume = Mathf.Lerp(startVolume, targetVolume, t);
			yield return null;
		}

		// A finished fade-out stops the music.
		if (targetVolume == 0) {
			menuMusicSource.Stop();
		}
	}
}
