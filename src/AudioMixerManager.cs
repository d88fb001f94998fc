using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

/// <summary>
/// Sets the mixer's exposed volume parameters from a 0..1 volume. Each channel has its own fade
/// coroutine, so a new fade on a channel replaces the running one.
/// </summary>
public class AudioMixerManager : MonoBehaviour {

	// The names are the mixer's exposed parameters.
	public enum MixerChannel {soundFxGroupVolume, masterMusicVolume, masterFxVolume}

	public AudioMixer audioMixer;
	public float setVolFadeTime = 0.5f;

	public bool muteMusic;

	private float[] targetVolumes = new float[3];

	public static AudioMixerManager instance;

	// Use this for initialization
	void Awake () {
		instance = this;

		// The mixer keeps its values between scenes, so the credits and quit fades are opened
		// again here; stored settings are applied on top in Start.
		SetMixerVol(MixerChannel.soundFxGroupVolume, 1);
		SetMixerVol(MixerChannel.masterMusicVolume, 1);
	}


	public void SetVol (MixerChannel mixerChannel, float volume, bool fade) {
		if (fade) {
			FadeToVol(mixerChannel, setVolFadeTime, volume);
		} else {
			StopCoroutine(GetFadeCoroutineName(mixerChannel));
			SetMixerVol(mixerChannel, volume);
		}
	}

	public void FadeToVol (MixerChannel mixerChannel, float seconds, float volume) {
		targetVolumes[(int)mixerChannel] = Mathf.Clamp01(volume);

		string coroutineName = GetFadeCoroutineName(mixerChannel);
		StopCoroutine(coroutineName);
		StartCoroutine(coroutineName, seconds);
	}


	string GetFadeCoroutineName (MixerChannel mixerChannel) {
		switch (mixerChannel) {
		case MixerChannel.soundFxGroupVolume:
			return "FadeSoundFxGroupVolume";
		case MixerChannel.masterMusicVolume:
			return "FadeMasterMusicVolume";
		default:
			return "FadeMasterFxVolume";
		}
	}

	IEnumerator FadeSoundFxGroupVolume (float seconds) {
		return LerpMixerVol(MixerChannel.soundFxGroupVolume, seconds);
	}

	IEnumerator FadeMasterMusicVolume (float seconds) {
		return LerpMixerVol(MixerChannel.masterMusicVolume, seconds);
	}

	IEnumerator FadeMasterFxVolume (float seconds) {
		return LerpMixerVol(MixerChannel.masterFxVolume, seconds);
	}

	IEnumerator LerpMixerVol (MixerChannel mixerChannel, float seconds) {
		// The fade runs in 0..1 volume from wherever the channel is now; a zero duration snaps.
		float startDecibel;
		audioMixer.GetFloat(mixerChannel.ToString(), out startDecibel);
		float startVolume = DecibelToVolume(startDecibel);
		float targetVolume = targetVolumes[(int)mixerChannel];

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / seconds;
			SetMixerVol(mixerChannel, Mathf.Lerp(startVolume, targetVolume, t));
			yield return null;
		}
	}


	void SetMixerVol (MixerChannel mixerChannel, float volume) {
		if (audioMixer == null) {
			print("<color=red>AudioMixerManager has no audioMixer connected!</color>");
			return;
		}
		audioMixer.SetFloat(mixerChannel.ToString(), VolumeToDecibel(volume));
	}

	// 0 is -80 dB (silent), 1 is 0 dB; e.g. 0.5 gives about -6 dB.
	float VolumeToDecibel (float volume) {
		if (volume <= 0) {
			return -80;
		}
		return Mathf.Clamp(20 * Mathf.Log10(volume), -80, 0);
	}

	float DecibelToVolume (float decibel) {
		if (decibel <= -80) {
			return 0;
		}
		return Mathf.Clamp01(Mathf.Pow(10, decibel / 20));
	}
}
