using UnityEngine;
using System.Collections;

/// <summary>
/// Owns the area ambience: each new type gets the next source in the audioSource array and fades
/// in while the others fade out.
/// </summary>
public class WorldAmbienceSoundManager : MonoBehaviour {

	public enum AmbienceType{desert, lagoon, forest, cave, shore, crashSite}

	public AudioSource[] audioSource;
	private int mainAudioSource;

	public float crossFadeTime = 3;

	private AmbienceType activeAmbienceType;
	private bool hasAmbienceStarted;

	[System.Serializable]
	public class AmbienceTypeClass {
		public AmbienceType ambienceType;
		public AudioClip ambienceAudioClip;
	}

	public AmbienceTypeClass[] ambienceTypes;


	public static WorldAmbienceSoundManager instance;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void Start () {
		for (int i = 0; i < audioSource.Length; i++) {
			audioSource[i].volume = 0;
		}
	}


	// ----

	public void CrossFadeTo (AmbienceType toAmbienceType) {
		// hasAmbienceStarted lets the first call through even for the default enum value.
		if (activeAmbienceType != toAmbienceType || !hasAmbienceStarted) {
			hasAmbienceStarted = true;
			print ("crossfade ambience to <color=lime>" + toAmbienceType + "</color>");
			activeAmbienceType = toAmbienceType;

			AudioClip toAmbienceClip = GetClipFromAmbienceType(toAmbienceType);
			int nextAudioSourceIndex = GetNextAudioSourceIndex();
			AudioSource nextAudioSource = audioSource[nextAudioSourceIndex];

			// A source still fading out with the same clip just turns around; any other clip
			// starts from silence.
			if (nextAudioSource.clip != toAmbienceClip || !nextAudioSource.isPlaying) {
				nextAudioSource.volume = 0;
				nextAudioSource.clip = toAmbienceClip;
				nextAudioSource.Play();
			}

			mainAudioSource = nextAudioSourceIndex;

			StopCoroutine("CrossFadeCoroutine");
			StartCoroutine("CrossFadeCoroutine");
		}
	}


	int GetNextAudioSourceIndex () {
		int newMainAudioSource = (mainAudioSource + 1) % audioSource.Length;
		return newMainAudioSource;
	}

	AudioClip GetClipFromAmbienceType (AmbienceType lookForAmbienceType) {
		for (int i = 0; i < ambienceTypes.Length; i++) {
			if (lookForAmbienceType == ambienceTypes[i].ambienceType) {
				return ambienceTypes[i].ambienceAudioClip;
			}
		}
		print ("<color=red>GetClipFromAmbienceType failed to find clip for " + lookForAmbienceType + "</color>");
		return null;
	}


	IEnumerator CrossFadeCoroutine () {
		// The main source rises to 1 and every other source falls to 0, each from where it is now,
		// so a crossfade started mid-fade carries on smoothly.
		float[] startVolumes = new float[audioSource.Length];
		for (int i = 0; i < audioSource.Length; i++) {
			startVolumes[i] = audioSource[i].volume;
		}

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / crossFadeTime;
			for (int i = 0; i < audioSource.Length; i++) {
				float targetVolume = i == mainAudioSource ? 1 : 0;
				audioSource[i].volume = Mathf.Lerp(startVolumes[i], targetVolume, t);
			}
			yield return null;
		}

		for (int i = 0; i < audioSource.Length; i++) {
			if (i != mainAudioSource) {
				audioSource[i].Stop();
			}
		}
	}
}
