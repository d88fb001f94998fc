/*
 * Drives this creature's body and face animations, sounds and saved progress through two stages:
 * the door being opened and the seed bag being given. Calls arrive through DoorHit, TalkToPlayer,
 * HitByStick and HeadLookTrigger. Most of them start string-named coroutines that are stopped
 * before restarting, and these return the body to currentIdleAnimationName, which tracks the
 * stage. Scene changes go to roomStuffScript, and OnDeserialized rebuilds the stage from the two
 * saved flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ES2Types;

public class SeedBagMurmel : MonoBehaviour {
	public bool isDoorOpen = false;
	public bool hasGivenSeedBag = false;
	public Animation bodyAnimation;
	public Animation faceAnimation;
	public SeedBagMurmelRoomStuff roomStuffScript;
	public HeadLookController headLookScript;
	public Transform shadowTransform;
	public Transform[] hitAnimationJoints;

	AnimationClip StickHit0;
	AnimationClip StickHit1;
	AnimationClip doorAlert0;
	AnimationClip doorAlert1;
	public GameObject[] listenerObjects;
	public string[] funktionNames;
	bool isTalking = false;

	//sounds
	public AudioClip giveSeedBagSound;
	public AudioClip greetSound;
	public AudioClip[] hitSounds;
	public AudioClip stickHitSound;

	int stickHitAnimationNumber = 0;
	int alertNumber = 0;

	string currentIdleAnimationName = "LostIdle";

	void Start() {
		// The same clip is added under two names, so HitByStickCoroutine and DoorAlertCoroutine
		// can alternate between two separate animation states of one clip.
		StickHit0 = bodyAnimation.GetClip("StickHit");
		StickHit1 = bodyAnimation.GetClip("StickHit");
		bodyAnimation.AddClip(StickHit0, "StickHit0");
		bodyAnimation.AddClip(StickHit1, "StickHit1");
		
		for(int a = 0; a < hitAnimationJoints.Length; a++) {
			// With recursive false, only the listed joints themselves are driven by the stick-hit
			// states. The door-alert states get no mixing transforms and drive the whole body.
			bodyAnimation["StickHit0"].AddMixingTransform(hitAnimationJoints[a], false);
			bodyAnimation["StickHit1"].AddMixingTransform(hitAnimationJoints[a], false);
		}

		doorAlert0 = bodyAnimation.GetClip("DoorAlert");
		doorAlert1 = bodyAnimation.GetClip("DoorAlert");
		bodyAnimation.AddClip(doorAlert0, "DoorAlert0");
		bodyAnimation.AddClip(doorAlert1, "DoorAlert1");

		StartCoroutine(BlinkCoroutine());
	}

	void Save(string saveId) {
		ES2.Save(isDoorOpen, saveId+"isDoorOpen");
		ES2.Save(hasGivenSeedBag, saveId+"hasGivenSeedBag");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "isDoorOpen"))
			isDoorOpen = ES2.Load<bool>(saveId + "isDoorOpen");
		if (ES2.Exists(saveId + "hasGivenSeedBag"))
			hasGivenSeedBag = ES2.Load<bool>(saveId + "hasGivenSeedBag");
	}

	void OnDeserialized() {
		if (isDoorOpen) {
			roomStuffScript.LoadThrowedMap();
			shadowTransform.localPosition = new Vector3(0f, 0.7f, 0f);
		}

		// Each stage picks the idle that later coroutines return to, and the thrown seed is shown
		// only once the bag was given.
		if (!isDoorOpen && !hasGivenSeedBag) {
			currentIdleAnimationName = "LostIdle";
			bodyAnimation.Play(currentIdleAnimationName);
			roomStuffScript.LoadThrowSeed(false);
		} else if (isDoorOpen && !hasGivenSeedBag) {
			currentIdleAnimationName = "DoorOpenIdle";
			bodyAnimation.Play(currentIdleAnimationName);
			roomStuffScript.LoadThrowSeed(false);
		} else if (isDoorOpen && hasGivenSeedBag) {
			currentIdleAnimationName = "AfterSeedBagIdle";
			bodyAnimation.Play(currentIdleAnimationName);
			roomStuffScript.LoadThrowSeed(true);
			roomStuffScript.HideMurmelSeedBag();
		}
	}

	//sent from animation event
	public void HeadLookTrigger(int value) {
		// Positive values fade the head-look effect toward 1 and anything else toward 0. Stopping
		// first keeps two fades from running at once.
		if (value > 0) {
			StopCoroutine("HeadLookLerpCoroutine"); 
			StartCoroutine("HeadLookLerpCoroutine", 1f);
		}else {
			StopCoroutine("HeadLookLerpCoroutine");
			StartCoroutine("HeadLookLerpCoroutine", 0f);
		}
	}

	public void DoorHit(bool openDoor) {
		if (!openDoor) {
			StopCoroutine("DoorAlertCoroutine");
			StartCoroutine("DoorAlertCoroutine");
		}else {
			StopCoroutine("DoorAlertCoroutine");
			StartCoroutine("DoorOpenCoroutine");
		}
	}

	public void TalkToPlayer() {
		// The first talk hands over the bag and sends each listener its paired function name with
		// argument 1. Later talks only greet, and isTalking blocks a new greeting until the
		// current one ends about 2 seconds later.
		if (!hasGivenSeedBag) {
			hasGivenSeedBag = true;

			print ("talk to player and set hasGivenSeedBag to " + hasGivenSeedBag);

			bodyAnimation.Play("GiveSeedBag");
			currentIdleAnimationName = "AfterSeedBagIdle";
			// PlayQueued starts the new idle once GiveSeedBag finishes.
			bodyAnimation.PlayQueued(currentIdleAnimationName);
			roomStuffScript.TriggerThrowSeed();
			roomStuffScript.TriggerGiveSeedBag();

			SoundManager.instance.PlayDelayed3DSound(transform.position, giveSeedBagSound, 1f, 1f, 0.85f, SoundManager.AudioMixerGroupType.fxSounds);

			for (int a = 0; a < listenerObjects.Length; a++)
				listenerObjects[a].SendMessage(funktionNames[a], 1);
		} else if (!isTalking) {
			StopCoroutine("TalkCoroutine");
			StartCoroutine("TalkCoroutine");
		}
	}

	IEnumerator TalkCoroutine() {
		isTalking = true;

		yield return new WaitForSeconds(1f);

		bodyAnimation.Rewind("TalkWave");
		bodyAnimation.CrossFade("TalkWave", 0.1f);

		SoundManager.instance.Play3DSound(transform.position, greetSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);

		yield return new WaitForSeconds(1f);

		bodyAnimation.CrossFade(currentIdleAnimationName, 1f);

		isTalking = false;
	}

	public void HitByStick() {
		StopCoroutine("HitByStickCoroutine");
		StartCoroutine("HitByStickCoroutine", 0.3f);

		//sounds
		SoundManager.instance.Play3DSound(transform.position, stickHitSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		// The stick sound plays at once and a random hit voice follows 0.3 s later.
		SoundManager.instance.PlayDelayedRandom3DSound(transform.position, hitSounds, 1f, 1f, 0.3f, SoundManager.AudioMixerGroupType.fxSounds);
	}

	IEnumerator HitByStickCoroutine(float duration) {
		faceAnimation.Rewind("Hit");
		faceAnimation.Play("Hit");
		// Alternates 1, 0, 1, and so on: the first hit plays StickHit1 and the next plays
		// StickHit0.
		stickHitAnimationNumber = (stickHitAnimationNumber + 1) % 2; 
		string stickHitAnimationName = "StickHit" + stickHitAnimationNumber;
		bodyAnimation.CrossFade(stickHitAnimationName, 0.1f);

		yield return new WaitForSeconds(duration);
		bodyAnimation.CrossFade(currentIdleAnimationName, 1f);
	}

	IEnumerator DoorAlertCoroutine() {
		alertNumber =  (alertNumber + 1) % 2; 
		string alertAnimationName = "DoorAlert" + alertNumber;
		bodyAnimation.Rewind(alertAnimationName);
		bodyAnimation.CrossFade(alertAnimationName, 0.2f);
		// Waits the clip's full length, then switches straight to the idle without a crossfade.
		yield return new WaitForSeconds(bodyAnimation[alertAnimationName].length);
		bodyAnimation.Play(currentIdleAnimationName);
	}

	IEnumerator DoorOpenCoroutine() {
		// Set here, so a save made after the opening hit restores the open stage.
		isDoorOpen = true;
		bodyAnimation.CrossFade("DoorOpen", 0.2f);
		currentIdleAnimationName = "DoorOpenIdle";
		bodyAnimation.PlayQueued(currentIdleAnimationName);
		roomStuffScript.TriggerWhrowMap();

		yield return new WaitForSeconds(1.5f);

		// Moves the shadow over 2 seconds to the same height that OnDeserialized applies for an
		// open door.
		LerpManager.instance.LerpVector3(shadowTransform, shadowTransform.localPosition, new Vector3(0f, 0.7f, 0f), 2f, 1, LerpManager.instance.LerpLocalPosition);
	}

	IEnumerator HeadLookLerpCoroutine(float effectValue) {
		float t = 0.0f;
		while (t <= 1.0f) {
			t += Time.deltaTime / 1f;
			// Each frame lerps from the current effect toward the target, with a factor rising to
			// 1 over about a second, so the final frame lands exactly on effectValue.
			headLookScript.effect  = Mathf.Lerp(headLookScript.effect, effectValue, Mathf.SmoothStep(0f, 1f, t));

			yield return null;   // Wait for next frame
		}
	}

	IEnumerator BlinkCoroutine() {
		while (true) {
			// Waits a random 1 to 4 seconds between blink attempts.
			yield return new WaitForSeconds(Random.Range(1f, 4f));
			if(!faceAnimation.IsPlaying("Hit")) 	//no blinking while face animation is happening
				faceAnimation.Play("Blink");
		}

	}

	void OnDrawGizmos() {
		for (int a = 0; a < listenerObjects.Length; a++) {
			if (listenerObjects[a] != null) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, listenerObjects[a].transform.position);
			}
		}
	}
}
