/*
 * Layers music for the egg creature encounter: sleep, knocked and two alternating chase cue
 * sources follow layer volumes that a coroutine eases, all scaled by a master volume that fades as
 * the player enters or leaves the zone. Game events call WakeUpAndChaseEgg, PlayerHitCreature,
 * GoToSleep and ReturnHome, and Update schedules chase segments on the audio DSP clock, or a
 * pending transition clip followed by a restarted sleep loop.
 */
using UnityEngine;
using System.Collections;

public class EggCreatureMusicManager : MonoBehaviour {


	public AudioSource sleepMusicSource;
	public AudioSource[] chaseCueMusicSources;
	public AudioSource knockedMusicSource;
	public AudioSource transitionMusicSource;
	public AudioClip transitionToSleepClip;
	public AudioClip transitionToChaseClip;
	public bool wasChasingEgg = false;

	private bool isPlayerInEggCreatureMusicZone = false;

	private float masterVolume = 1.0f;
	private float sleepMusicVolume = 1.0f;
	private float chaseMusicVolume = 1.0f;
	private float knockedMusicVolume = 0.0f;

	private bool initZoneEnterTriggered = false;
	/// <summary>
	/// Toggled between 0 and 1, so chaseCueMusicSources needs at least two entries while chase
	/// music runs.
	/// </summary>
	private int cueSourcesIndex = 0;
	private float bpm = 140.0f;
	private double nextEventTime;
	private int numBeatsPerSegment = 7;
	private bool transitionToSleep = false;
	private bool chaseMusicActive = false;
	
	private float sleepVol;
	private float chaseVol;
	private float smackedVol;
	
	public void CrossFadeEggMusicInOut(bool fadeIn){

		isPlayerInEggCreatureMusicZone = fadeIn;

		// Stopping by name first keeps a single master fade running, so a quick exit and re-entry
		// reverses from the current volume.
		StopCoroutine("LerpInOutMusicZone");
		StartCoroutine("LerpInOutMusicZone", fadeIn);

		if(fadeIn && !initZoneEnterTriggered){
			LerpVolumeValues(1, 0, 0, 0.5f);
			sleepMusicSource.time = 0.0f;
			sleepMusicSource.Play();
			initZoneEnterTriggered = true;
		}
	}



	public void PlayerHitCreature(){
		
		StopCoroutine("StartDelayedSleepMusic");
		LerpVolumeValues(0, 0, 1, 0.5f);

		// Starting at the sleep source's sample position keeps the knocked layer at the same point
		// in the music as the sleep layer.
		knockedMusicSource.timeSamples = sleepMusicSource.timeSamples;
		knockedMusicSource.Play();

		wasChasingEgg = false;
	}

	public void GoToSleep(){

		// While chasing, the switch is deferred: Update plays the transition clip at the next
		// segment boundary, and StartDelayedSleepMusic then brings the sleep layer back.
		if(wasChasingEgg){
			transitionToSleep = true;
		}else{
			LerpVolumeValues(1, 0, 0, 0.5f);

			sleepMusicSource.timeSamples = knockedMusicSource.timeSamples;
			sleepMusicSource.Play();
		}

		wasChasingEgg = false;
	}


	public void WakeUpAndChaseEgg(bool fromSleeping){

		// Repeated calls during a chase only keep wasChasingEgg set; the first call schedules the
		// first segment after the transition clip plus 0.9 s when waking, or 0.5 s from now
		// otherwise.
		if(!wasChasingEgg){
			LerpVolumeValues(0, 1, 0, 0.5f);

			chaseMusicActive = true;
			transitionToSleep = false;

			StopCoroutine("StartDelayedSleepMusic");
			sleepMusicSource.Stop();

			if(fromSleeping){	// Coming from sleeping state
				transitionMusicSource.clip = transitionToChaseClip;
				transitionMusicSource.Play();
				nextEventTime = AudioSettings.dspTime + transitionToChaseClip.length + 0.90f;
			}else{
				nextEventTime = AudioSettings.dspTime + 0.50f;
			}
		}

		wasChasingEgg = true;
	}
	
	public void ReturnHome(){

		if(!wasChasingEgg){
			LerpVolumeValues(0, 0, 0, 0.5f);
		}

	}



	void Update(){
		
		double time = AudioSettings.dspTime;
		

		// Scheduling once the boundary is less than a second away lets PlayScheduled start the
		// next cue exactly on time, whatever the frame timing.
		if (time + 1 > nextEventTime && chaseMusicActive) {
			
			if(!transitionToSleep){
				chaseCueMusicSources[cueSourcesIndex].PlayScheduled(nextEventTime);
				
				// Each segment lasts 60 / 140 * 7 = 3 seconds; alternating two sources lets the
				// next cue be queued while the current one still sounds.
				nextEventTime += 60.0f / bpm * numBeatsPerSegment;
				cueSourcesIndex = 1 - cueSourcesIndex; // Shuffle sources one and two
			}else{
				transitionMusicSource.clip = transitionToSleepClip;
				transitionMusicSource.PlayScheduled(nextEventTime);
				
				cueSourcesIndex = 0;
				// The transition starts at nextEventTime, up to a second from now, so the sleep music
				// waits for that and then the clip's length.
				StartCoroutine("StartDelayedSleepMusic", (float)(nextEventTime - time) + transitionToSleepClip.length);

				chaseMusicActive = false;
				transitionToSleep = false;
			}
		}

		// Inside the zone, Update applies the layer volumes every frame; outside it,
		// LerpInOutMusicZone applies them while fading the master down.
		if(isPlayerInEggCreatureMusicZone){
			sleepMusicSource.volume = sleepMusicVolume * masterVolume;
			knockedMusicSource.volume = knockedMusicVolume * masterVolume;

			transitionMusicSource.volume = masterVolume;
			for(int i = 0; i < chaseCueMusicSources.Length; i++){
				chaseCueMusicSources[i].volume = chaseMusicVolume * masterVolume;
			}
		}

	}

	
	
	
	IEnumerator StartDelayedSleepMusic(float delay){
		yield return new WaitForSeconds(delay);
		sleepMusicSource.time = 0.0f;
		sleepMusicSource.Play();
		LerpVolumeValues(1, 0, 0, 0.0f);
	}



	void LerpVolumeValues(float sleepVolValue, float chaseVolValue, float smackedVolValue, float duration = 0.5f){
		
		sleepVol = sleepVolValue;
		chaseVol = chaseVolValue;
		smackedVol = smackedVolValue;

		StopCoroutine("LerpVolumeValuesCoroutine");
		StartCoroutine("LerpVolumeValuesCoroutine", duration);
	}

	
	IEnumerator LerpVolumeValuesCoroutine(float lerpDuration){
		float startSleepVol = sleepMusicVolume;
		float startChaseVol = chaseMusicVolume;
		float startSmackedVol = knockedMusicVolume;
		float t = 0.0f;

		// t passes 1 after about lerpDuration seconds; Mathf.Lerp clamps t, so the overshoot on
		// the last frame lands exactly on the targets.
		while(t <= 1.0f){
			t += Time.deltaTime / lerpDuration;
			sleepMusicVolume = Mathf.Lerp(startSleepVol, sleepVol, t);
			chaseMusicVolume = Mathf.Lerp(startChaseVol, chaseVol, t);
			knockedMusicVolume = Mathf.Lerp(startSmackedVol, smackedVol, t);

			yield return null;
		}

		// Easing fully into the knocked layer also ends chase scheduling, so no further cues are
		// queued after the creature is hit.
		if(smackedVol == 1.0f){
			chaseMusicActive = false;
		}
	}
	
	IEnumerator LerpInOutMusicZone(bool fadeInMusic){
		if(fadeInMusic && !sleepMusicSource.isPlaying){
			sleepMusicSource.Play();
		}
		if(fadeInMusic && !knockedMusicSource.isPlaying){
			knockedMusicSource.Play();
		}
		
		float startMasterVolume = masterVolume;
		float t = 0.0f;
		float lerpDuration = 2.0f;
		
		while(t <= 1.0f){
			t += Time.deltaTime / lerpDuration;
			masterVolume = Mathf.Lerp(startMasterVolume, fadeInMusic ? 1.0f : 0.0f, t);

			if(!isPlayerInEggCreatureMusicZone){
				
				sleepMusicSource.volume = sleepMusicVolume * masterVolume;
				knockedMusicSource.volume = knockedMusicVolume * masterVolume;
				
				transitionMusicSource.volume = masterVolume;
				for(int i = 0; i < chaseCueMusicSources.Length; i++){
					chaseCueMusicSources[i].volume = chaseMusicVolume * masterVolume;
				}
			}
			
			yield return null;
		}
		
		if(!fadeInMusic){
			sleepMusicSource.Stop();
			knockedMusicSource.Stop();
		}
		
	}

}
