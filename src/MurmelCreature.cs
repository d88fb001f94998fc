/*
 * Drives a creature that idles at a task, follows a look target with its head and reacts to the
 * player, ship parts, the ship's repair and departure, and stick hits. Update moves
 * lookAtTransform each frame to the ship, the talking player or the player's head height, unless a
 * coroutine has claimed it through lookTargetInCoroutine. Talk runs either the explanation
 * sequence (cinematic camera, stinger, pointing, showing the drop spot) or a short greeting once a
 * part is placed or the ship is fixed. currentIdleAnimationName records the idle each reaction
 * returns to, and LerpHeadLookTo fades how strongly the head follows the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MurmelCreature : MonoBehaviour {

	public float animationStartOffset;
	private string currentIdleAnimationName;
	public string idleAnimationName = "ComputerIdle";
	private string normalIdleAnimationName = "AfterSeedBagIdle";
	public string pointAnimationName = "ScrewPoint";
	public float pointWaitTime = 3;
	public Animation bodyAnimation;
	public Animation faceAnimation;
	public Transform lookAtTransform;
	private Vector3 lookAtOffset = new Vector3(0,1.9f,0);
	public HeadLookController headLookScript;
	public Transform playerTrans;
	public Transform playerLookHereTransform;
	public GameObject cinematicCameraTransform;
	public GameObject musicStingerNode;
	public string musicStingerNodeMessage = "PlayStinger";
	private NavPlayer playerScript;
	private bool lookTargetInCoroutine;
	private bool isTalking;
	private bool lookAtShip;
	private bool allShipPiecesAreFound;
	private bool shipPartIsPlacedOnDropSpot;
	public Transform[] hitAnimationJoints;
	private AnimationClip StickHit0;
	private AnimationClip StickHit1;
	public Transform shipLookTransform;
	private Vector3 shipLookOffset = new Vector3(0,-2,0);
	private float clampedLookHeight = 5;
	public ParticleSystem alertPS;
	public Transform shipPartDropLocation;
	public float shipLookDelay = 1;
	public WorldGUI worldGuiScript;
	public AudioClip explainSound1;
	public AudioClip explainSound2;
	public AudioClip greetSound;
	public AudioClip[] hitSounds;
	public AudioClip alertSound;
	public AudioClip stickHitSound;
	public float firstEncounterAlertDelay;
	private float lerpHeadLookToDuration;
	private int stickHitAnimationNumber;
	
	void Start () {

		// Registering the StickHit clip under two names gives two states, so a new hit can
		// crossfade from the previous one. The non-recursive mixing transforms limit these states
		// to exactly the listed joints.
		StickHit0 = bodyAnimation.GetClip("StickHit");
		StickHit1 = bodyAnimation.GetClip("StickHit");
		bodyAnimation.AddClip(StickHit0,"StickHit0");
		bodyAnimation.AddClip(StickHit1,"StickHit1");
		for (int i = 0; i < hitAnimationJoints.Length; i++) {
			bodyAnimation["StickHit0"].AddMixingTransform(hitAnimationJoints[i],false);
			bodyAnimation["StickHit1"].AddMixingTransform(hitAnimationJoints[i],false);		
		}
		
		currentIdleAnimationName = idleAnimationName;
		bodyAnimation.Play(currentIdleAnimationName);
		bodyAnimation[currentIdleAnimationName].time = animationStartOffset;
		faceAnimation.Play("BasicIdle");
		StartCoroutine(BlinkCoroutine());
	}

	private void Talk (Transform playerTransform) {
		// playerTrans keeps the first transform it receives, but the look target below uses the
		// argument.
		if(playerTrans == null){
			playerTrans = playerTransform;
		}

		if(isTalking == false){
			
			// Once a part is placed or the ship is fixed, talking plays the greeting instead, and
			// restarting it by name begins it afresh.
			if(shipPartIsPlacedOnDropSpot == true || allShipPiecesAreFound == true){
				print("talk to murmel with correct ship part found");
				StopCoroutine("PartFoundTalkCoroutine");
				StartCoroutine("PartFoundTalkCoroutine");
			}
			else if(shipPartIsPlacedOnDropSpot == false){
				print (transform.name + " talk to " + playerTransform.name);
				lookAtTransform.position = playerTransform.position + lookAtOffset;
				StartCoroutine(TalkCoroutine());
				playerScript = playerTrans.GetComponent<NavPlayer>();
				if(playerScript != null){
					playerScript.LookHere(transform.position + new Vector3(0,1,0),2,false);
				}
				StartCoroutine(ShowMissingShipPartCoroutine());
			}
			
			// Every accepted talk marks this creature as a friend.
			SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFriend(transform);
		}
	}

	IEnumerator ShowMissingShipPartCoroutine () {
		// explainSound1 plays at 1.5 s, explainSound2 at 4 s, and the selection marker appears at
		// the drop spot at 5 s.
		yield return new WaitForSeconds(1.5f);
		SoundManager.instance.Play3DSound (transform.position,explainSound1,1,1,SoundManager.AudioMixerGroupType.fxSounds);
		yield return new WaitForSeconds(2.5f);
		SoundManager.instance.Play3DSound (transform.position,explainSound2,1,1,SoundManager.AudioMixerGroupType.fxSounds);
		yield return new WaitForSeconds(1);
		worldGuiScript.SpawnSelectionWorldGUI(shipPartDropLocation.position);
	}

	void Update () {
		if(lookTargetInCoroutine == false){
			
			if(lookAtShip){
				Vector3 shipLookPos = shipLookTransform.position + shipLookOffset;
				// The ship point is lowered by 2 and its height clamped to 0–5.
				shipLookPos.y = Mathf.Clamp(shipLookPos.y,0,clampedLookHeight);
				lookAtTransform.position = shipLookPos;
			}
			else if(isTalking){
				lookAtTransform.position = playerTrans.position + lookAtOffset;
			}
			else{
				// Outside the ship and talking cases, this dereferences playerTrans every frame,
				// so playerTrans must already be set.
				lookAtTransform.position = playerTrans.position + new Vector3(0,1.5f,0);
			}
		}
	}
	
	void PlayerAwakeTrigger(){
		print("PlayerAwakeTrigger");
		StartCoroutine(PlayerAwakeTriggerCoroutine());
	}
	
	void TriggerShipIsFixed(bool lookAtShipRepair){
		allShipPiecesAreFound = true;
		LerpHeadLookTo(1,0.2f);
		
		currentIdleAnimationName = normalIdleAnimationName;
		bodyAnimation.Play(currentIdleAnimationName);
		if(lookAtShipRepair){
			StartCoroutine(LookAtShipRepairCoroutine());
		}
	}

	void ShipPartPlaced(int value){
		// Placement changes are ignored once the ship is fixed. A value above 0 means a part was
		// placed; anything else means it was removed, and the creature returns to its task idle
		// and looks away over 0.5 s.
		if(allShipPiecesAreFound == false){
			if(value > 0){
				shipPartIsPlacedOnDropSpot = true;
				alertPS.Play();
				LerpHeadLookTo(1,0.2f);
				currentIdleAnimationName = normalIdleAnimationName;
				faceAnimation.Play("Alert");
				// Rewinding restarts the reaction even if StickHit is already playing, and the
				// queued idle follows when it ends.
				bodyAnimation.Rewind("StickHit");
				bodyAnimation.CrossFade("StickHit",0.2f);
				bodyAnimation.PlayQueued(currentIdleAnimationName);
				SoundManager.instance.Play3DSound (transform.position,alertSound,1,1,SoundManager.AudioMixerGroupType.fxSounds);
			}
			else{
				shipPartIsPlacedOnDropSpot = false;
				LerpHeadLookTo(0,0.5f);
				currentIdleAnimationName = idleAnimationName;
				bodyAnimation.CrossFade(currentIdleAnimationName,0.5f);
			}
		}
	}

	void ShipFlyAwayTriggered(){
		lookAtShip = true;
		StartCoroutine(StartShipWaveCoroutine());
	}

	IEnumerator StartShipWaveCoroutine(){
		// The random delay keeps several creatures from waving in unison.
		yield return new WaitForSeconds(Random.Range(0.1f,1.0f));
		bodyAnimation.CrossFade("ShipWave",0.5f);

	}

	IEnumerator LookAtShipRepairCoroutine(){
		yield return new WaitForSeconds(shipLookDelay);
		Vector3 lookAtStartPos = lookAtTransform.position;
		// The flag is set only after the delay, so Update steers the target until then. The target
		// then glides to the ship in 0.3 s, holds for 8 s, returns in 1 s and goes back to Update.
		lookTargetInCoroutine = true;
		float t = 0;
		while(t <= 1.0f){
			t += Time.deltaTime / 0.3f;
			lookAtTransform.position = Vector3.Lerp(lookAtStartPos,shipLookTransform.position + shipLookOffset,t);
			yield return null;
		}
		yield return new WaitForSeconds(8);
		t = 0;
		while(t <= 1.0f){
			t += Time.deltaTime / 1.0f;
			lookAtTransform.position = Vector3.Lerp(shipLookTransform.position + shipLookOffset,lookAtStartPos,t);
			yield return null;
		}
		lookTargetInCoroutine = false;
	}

	IEnumerator PlayerAwakeTriggerCoroutine () {
		// After the delay, head look reaches full in 0.2 s, and the alert follows half a second
		// later.
		yield return new WaitForSeconds(firstEncounterAlertDelay);
		LerpHeadLookTo(1,0.2f);
		yield return new WaitForSeconds(0.5f);
		
		alertPS.Play();
		currentIdleAnimationName = normalIdleAnimationName;
		faceAnimation.Play("Alert");
		bodyAnimation.CrossFade("StickHit",0.2f);
		bodyAnimation.PlayQueued(currentIdleAnimationName);
		SoundManager.instance.Play3DSound (transform.position,alertSound,1,1,SoundManager.AudioMixerGroupType.fxSounds);
	}

	IEnumerator BlinkCoroutine(){
		while(true){
			yield return new WaitForSeconds(Random.Range(1.0f,4.0f));
			// The blink is skipped while the hit or alert face animation plays, so it cannot cut
			// them off.
			if(faceAnimation.IsPlaying("Hit") == false && faceAnimation.IsPlaying("Alert") == false){
				faceAnimation.Play("Blink");
			}
		}
	}

	void LerpHeadLookTo(float toValue,float duration){
		lerpHeadLookToDuration = duration;
		// The duration travels through a field because StartCoroutine by name passes a single
		// argument. Stopping first leaves only the newest fade running.
		StopCoroutine("LerpHeadLookToCoroutine");
		StartCoroutine("LerpHeadLookToCoroutine",toValue);
	}
	
	IEnumerator LerpHeadLookToCoroutine(float toValue){
		float duration = lerpHeadLookToDuration;
		float startHeadLookEffect = headLookScript.effect;
		float t = 0;
		while(t <= 1){
			t += Time.deltaTime / duration;
			// t can pass 1 on the last frame, but Mathf.Lerp clamps it, so the effect ends exactly
			// at toValue.
			headLookScript.effect = Mathf.Lerp(startHeadLookEffect,toValue,t);
			yield return null;
		}
	}

	IEnumerator TalkCoroutine () {
		isTalking = true;
		cinematicCameraTransform.SendMessage ("StartCinematicCamera", 1);
		musicStingerNode.SendMessage(musicStingerNodeMessage,1);
		bodyAnimation.CrossFade("TalkStart",0.3f);
		float t = 0;
		float duration = 0.5f;
		while(t <= 1){
			t += Time.deltaTime / duration;
			// Lerping from the current value with an eased t brings the effect to 1 by the end of
			// the 0.5 s.
			headLookScript.effect = Mathf.Lerp(headLookScript.effect,1,Mathf.SmoothStep(0,1,t));
			yield return null;
		}

		yield return new WaitForSeconds(1);
		bodyAnimation.Play(pointAnimationName);
		// Talk assigns playerScript right after starting this coroutine, and the first yield
		// happens earlier, so it is set by this point.
		playerScript.LookHere (playerLookHereTransform.position,8,false);
		t = 0;
		while(t <= 1){
			t += Time.deltaTime / duration;
			headLookScript.effect = Mathf.Lerp(1,0,Mathf.SmoothStep(0,1,t));
			yield return null;
		}
		// This pins the effect to exactly 0 after the fade.
		headLookScript.effect = 0;
		yield return new WaitForSeconds(pointWaitTime);

		currentIdleAnimationName = idleAnimationName;
		bodyAnimation.CrossFade(currentIdleAnimationName,0.5f);
		isTalking = false;
	}

	IEnumerator PartFoundTalkCoroutine () {
		isTalking = true;
		yield return new WaitForSeconds(1);
		bodyAnimation.Rewind ("TalkWave");
		bodyAnimation.CrossFade ("TalkWave", 0.2f);
		SoundManager.instance.PlayDelayed3DSound (transform.position,greetSound,1,1,0.4f,SoundManager.AudioMixerGroupType.fxSounds);
		// The wait lasts the wave clip's full length before the idle resumes.
		yield return new WaitForSeconds (bodyAnimation["TalkWave"].length);
		bodyAnimation.Play (currentIdleAnimationName);
		isTalking = false;
	}

	void Damage(){
		StopCoroutine("HitByStickCoroutine");
		// Restarting by name makes a repeat hit start over. 0.3 s is how long the hit pose holds
		// before the 1 s crossfade back to idle.
		StartCoroutine("HitByStickCoroutine",0.3f);
		SoundManager.instance.PlayDelayedRandom3DSound (transform.position,hitSounds,1,1,0.3f,SoundManager.AudioMixerGroupType.fxSounds);
		SoundManager.instance.Play3DSound (transform.position,stickHitSound,Random.Range(0.9f,1.1f),1,SoundManager.AudioMixerGroupType.fxSounds);

		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFoe(transform);

	}

	IEnumerator HitByStickCoroutine(float duration){
		faceAnimation.Rewind("Hit");
		faceAnimation.Play("Hit");
		// The index alternates 1, 0, 1 and so on, so each hit crossfades into the other StickHit
		// copy, starting with StickHit1.
		stickHitAnimationNumber = (stickHitAnimationNumber + 1) % 2;
		string stickHitAnimationName = "StickHit" + stickHitAnimationNumber.ToString();
		bodyAnimation.CrossFade(stickHitAnimationName,0.1f);

		yield return new WaitForSeconds(duration);
		bodyAnimation.CrossFade(currentIdleAnimationName,1);
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.green;
		// Editor lines link the creature to its cinematic camera and music stinger objects.
		if(cinematicCameraTransform != null){
			Gizmos.DrawLine (transform.position,cinematicCameraTransform.transform.position);
		}
		if(musicStingerNode != null){
			Gizmos.DrawLine (transform.position,musicStingerNode.transform.position);
		}
	}



}
