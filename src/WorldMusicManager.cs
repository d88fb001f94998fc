/*
 * Plays area music by crossfading through a ring of AudioSources. CrossFadeTo fades the current
 * source out and loads the requested clip into the next one; ship and egg creature music are
 * handed to their own managers instead. Each source has at most one running volume fade, tracked
 * in sourceFades. Stingers duck an exposed mixer parameter, play a one-shot clip, then restore the
 * parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class WorldMusicManager : MonoBehaviour {

	public enum MusicType{desert, lagoon, frogCave, gemCave, powerPuzzle, stoneFace, shipMusic, eggCreatureMusic, forest_hidden, forest_found, mimicPuzzle, derelictShipCave, crashSite, powerPuzzleRobot, desertAppendix, derelictShipShore, gemCaveElevator, lagoonLawn, frogPassage, lagoonBridgePuzzle}

	public AudioSource[] audioSource;
	/// <summary>
	/// Index into audioSource of the source currently faded in. It advances by one, wrapping
	/// around, on each crossfade to ordinary music.
	/// </summary>
	private int mainAudioSource;

	// Each source's running fade; a new fade on the source stops the old one.
	private Dictionary<AudioSource, Coroutine> sourceFades = new Dictionary<AudioSource, Coroutine>();

	private MusicType activeMusicType;

	public ShipMusicManager shipMusicManagerScript;
	public EggCreatureMusicManager eggCreatureMusicManagerScript;

	[System.Serializable]
	public class MusicTypeClass {
		public MusicType musicType;
		public AudioClip musicAudioClip;
	}

	public MusicTypeClass[] musicTypes;

	[HideInInspector]
	public MusicType currentMusicType;

	[HideInInspector]
	public bool hasMusicStarted;


	public static WorldMusicManager instance;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void Start () {
		for (int i = 0; i < audioSource.Length; i++) {
			audioSource[i].volume = 0;
		}

		// Resets the exposed MusicChannelVol to 0, the value the stinger coroutine returns it to.
		musicAudioMixer.SetFloat("MusicChannelVol", 0);
	}


	// ----

	public void CrossFadeTo (MusicType toMusicType, bool startAtRandomTime = false) {
		// A repeated call for the music already playing does nothing, except the first call, which
		// hasMusicStarted lets through.
		if (activeMusicType != toMusicType || !hasMusicStarted) {
			hasMusicStarted = true;
			print ("crossfade to <color=lime>" + toMusicType + "</color>");
			activeMusicType = toMusicType;

			FadeSource (audioSource[mainAudioSource], 0);

			// fade out current
			if (currentMusicType == MusicType.shipMusic && toMusicType != MusicType.shipMusic) {
				shipMusicManagerScript.CrossFadeShipMusicInOut(false);
			}

			if (currentMusicType == MusicType.eggCreatureMusic && toMusicType != MusicType.eggCreatureMusic) {
				eggCreatureMusicManagerScript.CrossFadeEggMusicInOut(false);
			}


			// fade in new
			if (toMusicType == MusicType.shipMusic) {
				shipMusicManagerScript.CrossFadeShipMusicInOut(true);
			} else if (toMusicType == MusicType.eggCreatureMusic) {
				eggCreatureMusicManagerScript.CrossFadeEggMusicInOut(true);
			} else {
				AudioClip toMusicClip = GetClipFromMusicType(toMusicType);
				AudioSource nextAudioSource = audioSource[GetNextAudioSourceIndex()];
				nextAudioSource.clip = toMusicClip;
				
				// Replaces a fade-out still running on this source, which would otherwise stop it.
				FadeSource (nextAudioSource, 1, startAtRandomTime);
				
				// Ship and egg music do not advance the index, so the next ordinary crossfade
				// fades out this same source again. With two sources the index alternates 0, 1, 0;
				// with one source, that source fades out and straight back in.
				mainAudioSource = GetNextAudioSourceIndex();
			}


			currentMusicType = toMusicType;
		}
	}
	

	void FadeSource (AudioSource source, float targetVolume, bool randomStartTime = false) {
		if (sourceFades.ContainsKey(source)) {
			StopCoroutine(sourceFades[source]);
		}
		sourceFades[source] = StartCoroutine (LerpVolume (source, targetVolume, randomStartTime));
	}

	int GetNextAudioSourceIndex () {
		// Wraps to the start, so with three sources index 2 gives 0.
		int newMainAudioSource = (mainAudioSource + 1) % audioSource.Length;
		return newMainAudioSource;
	}

	AudioClip GetClipFromMusicType (MusicType lookForMusicType) {
		AudioClip foundClip = null;
		for (int i = 0; i < musicTypes.Length; i++) {
			// The first entry with a matching type wins. Without one, the result is null and an
			// error is logged.
			if (lookForMusicType == musicTypes[i].musicType) {
				foundClip = musicTypes[i].musicAudioClip;
				break;
			}
		}
		if (foundClip != null) {
			return foundClip;
		} else {
			print ("<color=red>GetClipFromMusicType faild to find clip</color>");
			return null;
		}
	}


	IEnumerator LerpVolume (AudioSource currentAudioSource, float targetVolume, bool randomStartTime = false) {

		if (targetVolume > 0) {
			currentAudioSource.Play();
		}

		// make random start time
		if (randomStartTime && currentAudioSource.clip != null) {
			// The start point is random between 0 and one second before the clip's end, so a 120 s
			// clip starts between 0 and 119 s.
			currentAudioSource.time = Random.Range(0, Mathf.Abs(currentAudioSource.clip.length - 1)); // clip.lenght -1 to avoid too close to end to loop over
		}

		float startVolume = currentAudioSource.volume;

		float t = 0; 
		
		// Volume moves linearly from its current level to the target over 3 s, so a fade that
		// replaces an unfinished one starts where that one stopped. The source is stopped only
		// when the target is 0.
		while (t <= 1) {
			t += Time.deltaTime / 3; // timer
			currentAudioSource.volume = Mathf.Lerp(startVolume, targetVolume, t);
			yield return null;
		}

		if (targetVolume == 0) {
			currentAudioSource.Stop();
		}

	}


	// ------ STINGER STUFF ----

	[System.Serializable]
	public class StingerTypeClass {
		public StingerType stingerType; 
		public AudioClip stingerAudioClip;
		public float stingerLength = 3;
	}

	public enum StingerType{discovery, complete_puzzle, mystery, showShip, wakeUp, shipRepaired}

	public AudioMixer musicAudioMixer;
	public AudioSource stingerAudioSource;
	public StingerTypeClass[] stingerTypes;

	public void PlayStinger (StingerType stingerTypeToPlay) {
		StingerTypeClass foundStingerType = GetCurrentStingerTypeClass(stingerTypeToPlay);
		if (foundStingerType != null) {
			// Started by name so a new stinger can stop a running one. The new duck then starts
			// from the mixer's current value.
			StopCoroutine("PlayStingerCoroutine");
			StartCoroutine("PlayStingerCoroutine", foundStingerType);
		}
	}

	IEnumerator PlayStingerCoroutine (StingerTypeClass currentStingerTypeClass) {
		// Over 0.5 s the parameter moves to -10, the stinger plays and stingerLength seconds pass,
		// then the parameter returns to 0 over 1.5 s.
		float musicVolumeDuringStinger = -10;
		float musicStartVol; 
		musicAudioMixer.GetFloat("MusicChannelVol", out musicStartVol);

		float t = 0; 
		while (t <= 1) {
			t += Time.deltaTime / 0.5f;
			float musicVol = Mathf.Lerp(musicStartVol, musicVolumeDuringStinger, t);
			musicAudioMixer.SetFloat("MusicChannelVol", musicVol);
			yield return null;
		}

		stingerAudioSource.PlayOneShot(currentStingerTypeClass.stingerAudioClip);

		yield return new WaitForSeconds(currentStingerTypeClass.stingerLength);


		t = 0; 
		while (t <= 1) {
			t += Time.deltaTime / 1.5f;
			float musicVol = Mathf.Lerp(musicVolumeDuringStinger, 0, t);
			musicAudioMixer.SetFloat("MusicChannelVol", musicVol);
			yield return null;
		}
	}

	StingerTypeClass GetCurrentStingerTypeClass (StingerType stingerTypeToPlay) {

		StingerTypeClass foundStingerType = null;

		// Returns the first entry matching the type, or null, in which case PlayStinger does
		// nothing.
		for (int i = 0; i < stingerTypes.Length; i++) {
			if (stingerTypeToPlay == stingerTypes[i].stingerType) {
				foundStingerType = stingerTypes[i];
				break;
			}
		}

		if (foundStingerType != null) {
			return foundStingerType;
		} else {
			return null;
		}

	}
}
