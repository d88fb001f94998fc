/*
 * Fades rain particles and rain audio in or out over two seconds. StartWhetherFX records the
 * chosen type and, for rain, restarts the fade coroutine to fade in. StopAllWhetherFX fades out
 * only if rain was the last type started. Awake stores the configured emission rate as the full
 * rate a fade-in reaches.
 */
using UnityEngine;
using System.Collections;

public class WhetherFX : MonoBehaviour {

	[HideInInspector]
	public enum WhetherType {nothing, rain};

	private WhetherType currentWhetherType;

	public ParticleSystem rainPS;
	private float rainPSFullEmission;

	public AudioSource audioSource;
	public AudioClip rainAudioClip;

	void Awake () {
		// Read before any fade changes the rate; later fades assume this is the full value.
		rainPSFullEmission = rainPS.GetEmissionRate();
	}

	public void StartWhetherFX(WhetherType whetherType) {
		currentWhetherType = whetherType;
		if (whetherType == WhetherType.rain) {
			print ("RAIN FX");
			// Stopping by name first keeps one fade coroutine alive, so a new fade replaces a
			// running one.
			StopCoroutine("InOutRainCoroutine");
			StartCoroutine("InOutRainCoroutine", true);
		} else {
			print ("No whether FX");
		}
	}

	public void StopAllWhetherFX () {
		if (currentWhetherType == WhetherType.rain) {
			StopCoroutine("InOutRainCoroutine");
			StartCoroutine("InOutRainCoroutine", false);
		}
	}

	/// <summary>
	/// true fades rain in from zero to full; false fades out from the current rate and volume,
	/// so an interrupted fade-in fades out smoothly.
	/// </summary>
	IEnumerator InOutRainCoroutine(bool fadeIn) {
		float currentLerpStartRate = rainPS.GetEmissionRate();
		float currentLerpStartVolume = audioSource.volume;
		float emissionRate;

		if (fadeIn) {
			emissionRate = 0;
			audioSource.volume = 0;
			audioSource.clip = rainAudioClip;
			audioSource.Play();
		} else {
			emissionRate = currentLerpStartRate;
		}
		rainPS.SetEmissionRate(emissionRate);

		if(!rainPS.isPlaying){
			rainPS.Play();
		}

		float t = 0;
		
		while (t <= 1) {
			// Dividing by 2 makes each fade last two seconds. The final pass pushes t past 1,
			// which Lerp clamps to the end value.
			t += Time.deltaTime / 2;
			float soundVolume;
			if (fadeIn) {
				emissionRate = Mathf.Lerp(0, rainPSFullEmission, t);
				soundVolume = Mathf.Lerp(0, 1, t);
			} else {
				emissionRate = Mathf.Lerp(currentLerpStartRate, 0, t);
				soundVolume = Mathf.Lerp(currentLerpStartVolume, 0, t);
			}
			rainPS.SetEmissionRate(emissionRate);
			audioSource.volume = soundVolume;
			yield return null;
		}

		// Particles and audio stop only after a fade-out has reached zero.
		if (!fadeIn) {
			rainPS.Stop();
			audioSource.Stop();
		}

	}

}
