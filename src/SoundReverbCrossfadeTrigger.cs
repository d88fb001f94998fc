using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class SoundReverbCrossfadeTrigger : MonoBehaviour {

	public float reverbMagnitude;

	public AudioMixer audioMixer;
	public string reverbParameterName = "ReverbVol";
	public float fadeTime = 2.0f;

	// The trigger whose fade is running, so the next trigger entered can stop it.
	private static SoundReverbCrossfadeTrigger fadingTrigger;

	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			if(fadingTrigger != null){
				fadingTrigger.StopCoroutine("LerpReverb");
			}
			fadingTrigger = this;
			StartCoroutine("LerpReverb", Mathf.Clamp01(reverbMagnitude));
		}
	}

	IEnumerator LerpReverb (float targetMagnitude) {
		// Lerps in 0..1 from the mixer's current level; the mixer takes dB, 0 being -80 dB.
		float startDecibel;
		audioMixer.GetFloat(reverbParameterName, out startDecibel);
		float startMagnitude = startDecibel <= -80 ? 0 : Mathf.Clamp01(Mathf.Pow(10, startDecibel / 20));

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / fadeTime;
			float magnitude = Mathf.Lerp(startMagnitude, targetMagnitude, t);
			float decibel = magnitude <= 0 ? -80 : Mathf.Clamp(20 * Mathf.Log10(magnitude), -80, 0);
			audioMixer.SetFloat(reverbParameterName, decibel);
			yield return null;
		}

		if (fadingTrigger == this) {
			fadingTrigger = null;
		}
	}

}
