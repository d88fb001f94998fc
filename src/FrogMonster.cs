/*
 * Runs a frog puzzle: until fed, the frog grows angrier and growls louder as the player nears, and
 * hits play a hit layer that fades back out. An Eat message with a positive value marks the puzzle
 * done, notifies listeners and runs an eat sequence ending in PuzzleDone, which swaps the frog for
 * a lid and frees the path; a loaded save goes straight to PuzzleDone. Fades that a newer call
 * must cancel are started by name.
 */
using UnityEngine;
using System.Collections;

public class FrogMonster : MonoBehaviour {
	
	public bool puzzleDone = false;

	public GameObject frogObject;
	Animation frogAnimation;
	public GameObject lidObject;
	
	public NavMeshObstacle navObstacle;
	
	public GameObject frogFruitObject;
	public Transform frogFruitTargetPos;
	public Transform frogFruitFinnishedPos;

	GameObject carryParent;
	public GameObject thoungJoint;

    public Transform playerTransform;
    public NavPlayer navPlayerScript;

	HeadLookController headLookControllerScript;

	// ANGRY SOUND STUFF
	public AudioSource growlAudioSource;
	public AudioClip hitSound;
	public AudioClip[] groakSounds;
	float currentGroakTime, timeToNextgroak;
	float growlMasterVolume = 1;

	// FINISHED SOUND STUFF
	public AudioClip eatSound;

	// TRIGGER SOMETHING ELSE WHEN FROG IS DONE
	public GameObject[] listenerObject;
	public string[] funktionName;

	// BACK UP IF FROG SOMETHIMGIS WRONG
	float safetyAngryWeightCounter = 0f;


	// SAVE & LOAD
	void Save(string saveId){
		ES2.Save<bool>(puzzleDone, saveId + "puzzleDone");
	}

	void Load(string saveId){
		// Load only overwrites when the key exists, so an unsaved puzzle keeps its inspector
		// value.
		if (ES2.Exists(saveId + "puzzleDone")) {
			this.puzzleDone = ES2.Load<bool>(saveId + "puzzleDone");
		}
	}

	void OnDeserialized() {
		if (puzzleDone) {
			PuzzleDone();
		}else{
			growlAudioSource.Play();
		}
	}

	// Use this for initialization
	void Awake () {
		frogAnimation = frogObject.GetComponent<Animation>();
		headLookControllerScript = frogObject.GetComponent<HeadLookController>();
		carryParent = frogFruitObject.transform.parent.gameObject;

		// enable the angry animations
		frogAnimation.Play("Idle");

		// AngryIdle plays on layer 2 and AngryHit on layer 3 above the base Idle, both at weight
		// 0, so Update and HitCoroutine can blend them in by weight alone.
		frogAnimation["AngryIdle"].layer = 2;
		frogAnimation.Play("AngryIdle");
		frogAnimation["AngryIdle"].weight = 0f;

		frogAnimation["AngryHit"].layer = 3;
		frogAnimation["AngryHit"].weight = 0f;
	}

	void Eat(int message) {
		if (!puzzleDone && message > 0) {
			puzzleDone = true;

			// funktionName is read at the same index as listenerObject, so it needs at least as
			// many entries.
			for (int i = 0; i < listenerObject.Length; i++ ){
				listenerObject[i].SendMessage(funktionName[i], 1);
			}

			StartCoroutine(EatObject());
			StartCoroutine(LerpOutAngryAnimation(1f));
		}
	}

	void Update () {
		if (!puzzleDone) {
			float distanceToPlayer = Vector3.Distance(playerTransform.position, transform.position);
			// growl noises
			if (distanceToPlayer > 10 && distanceToPlayer < 30) {
				GroakUpdate();
			}

			// Angry animation
			distanceToPlayer = Mathf.Clamp01((distanceToPlayer-2)/(8));
			float angryWeight = Mathf.Lerp(1,0,distanceToPlayer);
			frogAnimation["AngryIdle"].weight = angryWeight;

			// growl sound volume
			growlAudioSource.volume = angryWeight * growlMasterVolume;
		} else if (puzzleDone && frogAnimation["AngryIdle"].weight > 0) {
			// Saftey trigger! if something whent wrong
			safetyAngryWeightCounter += Time.deltaTime;
			if (safetyAngryWeightCounter > 1.1f) {
				print ("something whent wrong with the frog AngryIdle weight lerp out. safty fix it!");
				frogAnimation["AngryHit"].weight = 0f;
				frogAnimation["AngryIdle"].weight = 0f;
			}
		}
	}

	// GROAK
	void GroakUpdate() {
		currentGroakTime+= Time.deltaTime;
		if (currentGroakTime >= timeToNextgroak) {
			SoundManager.instance.Play3DSound(transform.position, groakSounds[Random.Range(0,groakSounds.Length)], Random.Range(0.9f,1.1f), 1.0f, SoundManager.AudioMixerGroupType.fxSounds,0,0);
			timeToNextgroak = Random.Range(3f,6f);
			currentGroakTime = 0f;
		}
	}

	// DAMAGE
	void Damage(int value) {
		// Started by name so a new hit can stop the running one and restart the clip from the
		// beginning.
		StopCoroutine("HitCoroutine");
		StartCoroutine("HitCoroutine");
		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFoe(transform);
	}
	
	IEnumerator HitCoroutine(){
		float lerpOutTime = 0.3f;
		frogAnimation["AngryHit"].weight = 1f;
		frogAnimation.Rewind("AngryHit");
		frogAnimation.Play("AngryHit");
		// Growl master volume dips to 0 over 0.2 seconds during the hit and climbs back over 2
		// seconds once the fade below begins.
		LerpGrowlMasterVolume(0f);
		
		SoundManager.instance.Play3DSound(transform.position, hitSound, Random.Range(0.8f,1.2f), 1f, SoundManager.AudioMixerGroupType.fxSounds,0,0);

		// Waits until 0.3 seconds before the clip ends, then fades the hit weight from 1 to 0
		// across those last 0.3 seconds.
		yield return new WaitForSeconds(frogAnimation["AngryHit"].length-lerpOutTime);
		LerpGrowlMasterVolume(1f);
		float t = 0;
		while(t<=1f){
			t+= Time.deltaTime/lerpOutTime;
			frogAnimation["AngryHit"].weight = Mathf.Lerp(1,0,t);
			yield return null;
		}
		frogAnimation["AngryHit"].weight = 0f;
	}
	
	// TALK
	void Talk() {
		navPlayerScript.LookHere(transform.position + transform.forward*4f, 2f, false);
		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFriend(transform);
	}

	IEnumerator EatObject() {
		float dropWaitTime = 0.2f;
		float parentWaitTime = 4f;
		
		SoundManager.instance.PlayDelayed3DSound(transform.position, eatSound, 1f, 1f, 0.85f, SoundManager.AudioMixerGroupType.fxSounds);

		StartCoroutine(LerpOutGrouwlSound());
		frogAnimation.Play("Eat");
		StartCoroutine(LerpOutHeadlook(0.3f));

		yield return new WaitForSeconds(dropWaitTime);

		LerpManager.instance.LerpVector3( frogFruitObject.transform, frogFruitObject.transform.position, frogFruitTargetPos.position, 0.5f, 1, LerpManager.instance.LerpWorldPosition);

		yield return new WaitForSeconds(parentWaitTime);
		print ("PARENT!!!");
		frogFruitObject.transform.parent = thoungJoint.transform;

		// The three waits add up to the Eat clip length: 0.2 before the fruit moves, 4 more before
		// it joins the tongue joint, then the rest, so an Eat length of 6 leaves 1.8 here.
		yield return new WaitForSeconds(frogAnimation["Eat"].length - dropWaitTime - parentWaitTime);
		frogFruitObject.transform.parent = carryParent.transform;
		PuzzleDone();
	}

	void PuzzleDone() {
		// PuzzleDone also serves loading, so it sets every end state directly instead of relying
		// on the eat sequence having run.
		growlAudioSource.Stop();

		frogAnimation["AngryHit"].weight = 0f;
		frogAnimation["AngryIdle"].weight = 0f;
		headLookControllerScript.effect = 0;
		
		frogObject.SetActive(false);
		lidObject.SetActive(true);
		
		navObstacle.enabled = false;
		
		frogFruitObject.transform.position = frogFruitFinnishedPos.position;
		frogFruitObject.transform.rotation = frogFruitFinnishedPos.rotation;
		frogFruitObject.SetActive(false); 
		
		transform.GetComponent<Collider>().enabled = false;
	}


	// CREDITS
	void TriggerEndingCredits() {
		StartCoroutine(EndingCreditsCoroutine());
	}

	IEnumerator EndingCreditsCoroutine() {
		// Four and a half seconds after the credits trigger, the frog reappears in place of the
		// lid.
		yield return new WaitForSeconds(4.5f);

		frogObject.SetActive(true);
		lidObject.SetActive(false);
		
		frogAnimation.Play("CreditsLook");
	}

	// LERPS
	IEnumerator LerpOutHeadlook(float overTime) {
		float t = 1f; 
		while(t>=0){
			t -= Time.deltaTime / overTime;
			headLookControllerScript.effect = t;
			yield return null;
		}
		headLookControllerScript.effect = 0f;
	}
	
	IEnumerator LerpOutAngryAnimation(float overTime) {
		float startAngryWeight = frogAnimation["AngryIdle"].weight;

		float t = 0; 
		while(t<=1){
			t += Time.deltaTime / overTime;
			frogAnimation["AngryIdle"].weight = Mathf.Lerp(startAngryWeight,0,t);
			yield return null;
		}
		frogAnimation["AngryIdle"].weight = 0f;
	}

	void LerpGrowlMasterVolume(float targetVolume) {
		StopCoroutine("LerpGrowlMasterVolumeCoroutine");
		StartCoroutine("LerpGrowlMasterVolumeCoroutine", targetVolume);
	}

	IEnumerator LerpGrowlMasterVolumeCoroutine(float targetVolume) {
		float duration = 2f;
		if (targetVolume == 0) {
			duration = 0.2f;
		}
		float startVol = growlMasterVolume;
	

		float t = 0; 
		while(t <= 1){
			t += Time.deltaTime / duration;
			growlMasterVolume = Mathf.Lerp(startVol,targetVolume,t);
			yield return null;
		}
	}

	IEnumerator LerpOutGrouwlSound() {
		// Update stops writing growlAudioSource.volume once the puzzle is done, so this 1 second
		// fade is what lowers it before PuzzleDone stops the source.
		StopCoroutine("LerpGrowlMasterVolumeCoroutine");
		float startVol = growlAudioSource.volume;
		
		float t = 0; 
		while(t <= 1f){
			t += Time.deltaTime / (1f);
			growlAudioSource.volume = Mathf.Lerp(startVol, 0f, t);
			yield return null;
		}
	}


	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position,"PuzzleGizmo.png",true);
		Gizmos.color = Color.green;

		for (int i = 0; i < listenerObject.Length; i++ ){
			if (listenerObject[i] != null) {
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}
	}
}
