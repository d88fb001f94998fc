using UnityEngine;
using System.Collections;

/// <summary>
/// A door that opens once PuzzleElements progress messages have added up, and closes again if the
/// count drops, unless it has been forced open.
/// </summary>
public class LockedDoor : MonoBehaviour {

	public bool doorIsOpen;
	bool doorIsForcedOpen;
	public GameObject doorAnimationObject;
	Animation doorAnimation;
	public GameObject doorNavObsacle;
	public GameObject groundCollisionObject;
	public int PuzzleElements;
	int PuzzleElementsDone;
	public ParticleSystem[] openParticleSystems;
	public ParticleSystem[] closeParticleSystems;
	public AudioClip doorOpenAudioClip;
	public AudioClip doorCloseAudioClip;
	public float soundStartDelay;
	public float soundVolume = 1f;
	public Vector2 soundPitchRange = new Vector2(1f, 1f);


	void Awake() {
		doorAnimation = doorAnimationObject.GetComponent<Animation>();
	}


	//save & load
	void Save(string saveId) {
		// The keys are saveId followed by the field name, so each door needs its own saveId.
		ES2.Save(doorIsOpen, saveId + "doorIsOpen");
		ES2.Save(doorIsForcedOpen, saveId + "doorIsForcedOpen");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "doorIsOpen")) {
			doorIsOpen = ES2.Load<bool>(saveId + "doorIsOpen");
		}
		if (ES2.Exists(saveId + "doorIsForcedOpen")) {
			doorIsForcedOpen = ES2.Load<bool>(saveId + "doorIsForcedOpen");
		}
		// A door open and not forced had all its elements done. Starting from that count, the
		// elements' messages after the load keep it open instead of closing it at the first one.
		if (doorIsOpen && !doorIsForcedOpen) {
			PuzzleElementsDone = PuzzleElements;
		}
	}

	void OnDeserialized() {
		//if door loaded is open
		if (doorIsOpen) {
			doorNavObsacle.SetActive(false);
			doorAnimation.Play("DoorOpen");
			// Jumping to normalizedTime 1 shows a loaded open door at its final pose without
			// playing the opening.
			doorAnimation["DoorOpen"].normalizedTime = 1f;
			if (groundCollisionObject != null) {
				groundCollisionObject.SetActive(true);
			}
		}
		else {
			if (groundCollisionObject != null) {
				groundCollisionObject.SetActive(false);
			}
		}
	}


	void PuzzleProgress(int elementStatus) {
		PuzzleElementsDone += elementStatus;
		// Clamping keeps extra +1 or -1 messages from pushing the count past its range, so the
		// door reacts at the exact total.
		PuzzleElementsDone = Mathf.Clamp(PuzzleElementsDone, 0, PuzzleElements);

		if (doorIsForcedOpen == false && doorIsOpen == false && PuzzleElementsDone == PuzzleElements) {
			Open();
		}

		// Once forced open, the door ignores progress until ForceDoor(-1) clears the flag.
		if (doorIsForcedOpen == false && doorIsOpen == true && PuzzleElementsDone != PuzzleElements) {
			Close();
		}
	}


	//if puzzle is solved and you move on to the next puzzle then close it after it has been opend
	void ForceDoor(int value) {
		if (value == 1) {
			print("<color=green>Trigger force open door : " + gameObject.name + "</color>");
			doorIsForcedOpen = true;
			if (doorIsOpen == false) {
				Open();
			}
		}
		else if (value == -1) {
			print("doorIsForcedOpen = " + doorIsForcedOpen + " PuzzleElementsDone = " + PuzzleElementsDone);
			doorIsForcedOpen = false;
			// Sending 0 rechecks the current count, so the door closes if the puzzle is no longer
			// solved.
			PuzzleProgress(0);
		}
	}


	void Open() {
		doorIsOpen = true;

		//sound
		if (doorOpenAudioClip != null && doorOpenAudioClip != null) {
			SoundManager.instance.PlayDelayed3DSound(transform.position, doorOpenAudioClip, Random.Range(soundPitchRange.x, soundPitchRange.y), soundVolume, soundStartDelay, SoundManager.AudioMixerGroupType.fxSounds);
		}

		//enable ground collider
		if (groundCollisionObject != null) {
			groundCollisionObject.SetActive(true);
		}

		//disable navobsticle
		doorNavObsacle.SetActive(false);

		//play animation
		doorAnimation.Rewind("DoorOpen");
		doorAnimation.CrossFade("DoorOpen", 0.2f);
		StopCoroutine("SampleLastFrameAfterAnimationCoroutine");
		StartCoroutine("SampleLastFrameAfterAnimationCoroutine", "DoorOpen");

		//play particle
		for (int i = 0; i < openParticleSystems.Length; i++) {
			openParticleSystems[i].Play();
		}
	}

	void Close() {
		doorIsOpen = false;

		//sound
		if (doorCloseAudioClip != null && doorCloseAudioClip != null) {
			SoundManager.instance.PlayDelayed3DSound(transform.position, doorCloseAudioClip, Random.Range(soundPitchRange.x, soundPitchRange.y), soundVolume, soundStartDelay, SoundManager.AudioMixerGroupType.fxSounds);
		}
		//disable ground collider
		if (groundCollisionObject != null) {
			groundCollisionObject.SetActive(false);
		}

		//enable navobsicle
		doorNavObsacle.SetActive(true);

		//play animation
		doorAnimation.Rewind("DoorClose");
		doorAnimation.CrossFade("DoorClose", 0.2f);
		StopCoroutine("SampleLastFrameAfterAnimationCoroutine");
		StartCoroutine("SampleLastFrameAfterAnimationCoroutine", "DoorClose");

		//play particle
		for (int i = 0; i < closeParticleSystems.Length; i++) {
			closeParticleSystems[i].Play();
		}
	}

	IEnumerator SampleLastFrameAfterAnimationCoroutine(string animationName) {
		// After the clip's length, the last frame is sampled so the door holds its end pose once
		// the clip stops.
		yield return new WaitForSeconds(doorAnimation[animationName].length);
		doorAnimation[animationName].normalizedTime = 1f;
		doorAnimation[animationName].enabled = true;
		doorAnimation[animationName].weight = 1f;
		doorAnimation.Sample();
	}
}
