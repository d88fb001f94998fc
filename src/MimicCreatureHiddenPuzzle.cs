/*
 * Drives a creature hidden after the mimic puzzle through three states taken from two saved flags:
 * off while inactive, hidden and peeking while active, revealed and talkable once done.
 * OnDeserialized applies the state both after loading and from ActivateHidePuzzle. A hit while
 * hidden marks it done, notifies listeners, calls the music and light manager and plays a reveal
 * that hands the player a protopack; later hits and talks only play reactions.
 */
using UnityEngine;
using System.Collections;

public class MimicCreatureHiddenPuzzle : MonoBehaviour {

	public bool isPuzzleActive = false;
	public bool isPuzzleDone = false;
	public ItemButton itembuttonScript;
	public NavPlayer navPlayerScript;
	public HeadLookController headLookControllerScript;

	public Transform creatureTransform;
	public Animation animationObject;
	public Transform playerTransform;
	public Transform protopack;
	public ParticleSystem smackPS;
	Collider objectCollider;

	public AudioClip giveProtopackSound;
	public AudioClip[] characterHitSounds;
	public AudioClip greetSound;
	public AudioClip stickHitSound;

	// TRIGGER SOMETHING WHEN CREATURE IS DONE
	public GameObject[] listenerObject;
	public string[] funktionName;



	// Use this for initialization
	void Awake () {
		objectCollider = gameObject.GetComponent<Collider>();
	}
	
	public void ActivateHidePuzzle(){
		isPuzzleActive = true;
		OnDeserialized();
	}

	void Save(string saveId){
		ES2.Save<bool>(isPuzzleActive, saveId + "isPuzzleActive");
		ES2.Save<bool>(isPuzzleDone, saveId + "isPuzzleDone");
	}
	
	void Load(string saveId){
		if (ES2.Exists(saveId + "isPuzzleActive")) {
			this.isPuzzleActive = ES2.Load<bool>(saveId + "isPuzzleActive");
		}
		if (ES2.Exists(saveId + "isPuzzleDone")) {
			this.isPuzzleDone = ES2.Load<bool>(saveId + "isPuzzleDone");
		}
	} 

	void OnDeserialized() {
		// The protopack is only shown during the reveal, so every state starts with it hidden.
		protopack.gameObject.SetActive(false);
		if (isPuzzleActive && !isPuzzleDone) {
			creatureTransform.gameObject.SetActive(true);
			objectCollider.enabled = true;
			animationObject.Play("Hidden");

			// Stopped before starting, both by name, so repeated calls never leave two peek loops
			// running.
			StopCoroutine("LookOutCoroutine"); 
			StartCoroutine("LookOutCoroutine"); 
		}else if (isPuzzleActive && isPuzzleDone) {
			creatureTransform.gameObject.SetActive(true);
			objectCollider.enabled = true;
			animationObject.Play("Idle2");

			headLookControllerScript.enabled = true;
			StartCoroutine(LerpHeadLookCoroutine(1, 1));
			transform.tag = "TalkToMe";

			HiddenForestMusicLightManager.instance.SwitchMusicLightTriggersToLight();
		}else{
			creatureTransform.gameObject.SetActive(false);
			objectCollider.enabled = false;
		}
	}
	
	void HideInEndingCredits() {
		creatureTransform.gameObject.SetActive(false);
	}

	void Damage() {
		if (isPuzzleActive && !isPuzzleDone) {
			print ("Reveal Wood Creature!");
			isPuzzleDone = true;
			itembuttonScript.SpecificItemPress(0);

			// funktionName is read at the same index as listenerObject and needs at least as many
			// entries.
			for (int i = 0; i < listenerObject.Length; i++ ){
				listenerObject[i].SendMessage(funktionName[i], 1);
			}

			HiddenForestMusicLightManager.instance.TriggerMusicLightSwitchToLight();
			HiddenForestMusicLightManager.instance.SwitchMusicLightTriggersToLight();

			StopCoroutine("LookOutCoroutine"); 
			StartCoroutine(RevealCoroutine()); 
		}else if (isPuzzleActive && isPuzzleDone) {
			SoundManager.instance.Play3DSound(transform.position, stickHitSound, Random.Range(0.9f,1.1f),1, SoundManager.AudioMixerGroupType.fxSounds,0,0);
			SoundManager.instance.PlayDelayed3DSound(transform.position, characterHitSounds[Random.Range(0,characterHitSounds.Length)], 1f, 1f, 0.2f, SoundManager.AudioMixerGroupType.fxSounds);

			// A hit during Smacked rewinds it to restart at once; otherwise a 0.1 second crossfade
			// starts it, and Idle2 is queued to follow either way.
			if (animationObject.IsPlaying("Smacked")) {
				animationObject.Rewind("Smacked");
				animationObject.Play("Smacked");
				animationObject.PlayQueued("Idle2");
			}else{
				animationObject.CrossFade("Smacked", 0.1f);
				animationObject.PlayQueued("Idle2");
			}
		}
		// The foe mark is sent on every hit, whatever the puzzle state.
		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFoe(transform);
	}
	
	void Talk() {
		SoundManager.instance.PlayDelayed3DSound(transform.position, greetSound, 1f, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds);

		// Greet uses the same restart-or-crossfade pattern with a 0.2 second fade.
		if (animationObject.IsPlaying("Greet")) {
			animationObject.Rewind("Greet");
			animationObject.Play("Greet");
			animationObject.PlayQueued("Idle2");
		}else{
			animationObject.CrossFade("Greet", 0.2f);
			animationObject.PlayQueued("Idle2");
		}
		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFriend(transform);
	}
	
	IEnumerator LookOutCoroutine() {
		while(true){
			// Every 5 to 10 seconds the creature peeks out, but only while the player is more than
			// 25 units away.
			yield return new WaitForSeconds(Random.Range(5f,10f));
			float distance = Vector3.Distance(creatureTransform.position, playerTransform.position);
			if (distance > 25) {
				animationObject.Play("LookOut");
			}
		}
	}
	
	IEnumerator RevealCoroutine() {
		float ppRevealTime = 2.25f;
		float ppAttachAnimeStartDelay = 0.5f;
		float playerWaveTriggerDelay = 1f;

		SoundManager.instance.Play3DSound(transform.position, giveProtopackSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds,0,0);
		animationObject.Play("Reviled");
		smackPS.Play();

		yield return new WaitForSeconds(playerWaveTriggerDelay);
		navPlayerScript.TriggerReciveProtopackAnimations();

		// Times the protopack to appear 2.25 seconds before Reviled ends; with a 5 second clip
		// this wait is 1.75, so it shows at 2.75 seconds and the attach clip starts at 5.5.
		yield return new WaitForSeconds(animationObject["Reviled"].length-ppRevealTime - playerWaveTriggerDelay);
		protopack.gameObject.SetActive(true);

		yield return new WaitForSeconds(ppRevealTime + ppAttachAnimeStartDelay);
		animationObject.Play("AttachProtopack");
		animationObject.PlayQueued("Idle2");
		// After the 2.33 second attach, the protopack model is hidden and the player is marked as
		// carrying it.
		yield return new WaitForSeconds(2.33f);
		protopack.gameObject.SetActive(false);
		navPlayerScript.HasProtopack(true);

		headLookControllerScript.enabled = true;

		StartCoroutine(LerpHeadLookCoroutine(1, 1));
		transform.tag = "TalkToMe";
	}

	IEnumerator LerpHeadLookCoroutine(float targetVal, float lerpTime) {
		float startVal = headLookControllerScript.effect;
		float t = 0;
		while ( t<= 1) {
			t += Time.deltaTime / lerpTime;
			// SmoothStep eases the blend, and since SmoothStep and Lerp both clamp their t, the
			// frame where t passes 1 lands exactly on targetVal.
			headLookControllerScript.effect = Mathf.Lerp(startVal,targetVal,Mathf.SmoothStep(0,1,t));
			yield return null;
		}
	}


	void OnDrawGizmos() {
		for (int i = 0; i < listenerObject.Length; i++ ){
			if (listenerObject[i] != null) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}
	}
}
