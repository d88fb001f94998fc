/*
 * Unity component that lets a creature guard a set of eggs around a safe zone. It sleeps there,
 * and every two seconds it checks whether any egg has left the zone's radius; if one has, it
 * wakes, steers its NavMeshAgent toward the nearest such egg, picks it up, carries it back to
 * where that egg started and puts it down, then walks home and falls asleep. A player hitting it
 * with a stick knocks it down for a while and, if it was carrying, throws the egg along an arc to
 * nearby ground. Update drives steering and state checks each frame, while coroutines own the
 * pickup, put-down, sleep and knock-down sequences. While any of those runs, the shared
 * inTransition flag stops Update from steering and stops the egg search.
 */
using UnityEngine;
using System.Collections;

public class EggCreature : MonoBehaviour {

	// start behavior

	public enum BehaviorState {idleing, chasingEgg, puttingBackEgg, smacked, sleeping};
	public GameObject CreatureObject;
	private Animation creatureAnimation;	// animation component
	/// <summary>
	/// Set only by this class; most transitions wait for a coroutine to finish before changing it.
	/// </summary>
	public BehaviorState CurrentBehaviorState;
	private NavMeshAgent Agent;
	/// <summary>
	/// The agent's destination, set every Update while no coroutine is running; it is moved near
	/// the chased egg, near the egg's start point, onto the creature itself when knocked down, or
	/// onto the safe zone.
	/// </summary>
	public Transform followTargetTransform;
	/// <summary>
	/// Kept one unit from the chased egg on the side facing the creature; pickup starts once the
	/// creature stands within 0.1 of it.
	/// </summary>
	public Transform eggTargetTransform;
	/// <summary>
	/// Index shared by eggObjects and initEggPositions for the egg being chased or carried.
	/// </summary>
	private int selectedEggIndex;
	/// <summary>
	/// Egg being chased, carried or thrown; null when there is none, and the egg search only runs
	/// while it is null.
	/// </summary>
	[HideInInspector]
	public Transform carryObjectTransform;
	/// <summary>
	/// Start positions of the first three eggs, used as put-back targets and as the fallback
	/// landing spot for a thrown egg.
	/// </summary>
	private Vector3[] initEggPositions = new Vector3[3];
	public GameObject[] eggObjects;
	public GameObject eggsSafeZoneObject;
	/// <summary>
	/// How far from the chased egg the follow target sits: 1 normally, 2 or 4 when the player is
	/// close.
	/// </summary>
	float followPosOffset = 1;
	/// <summary>
	/// Radius of the safe zone; an egg at this distance or more from its centre counts as missing.
	/// </summary>
	float eggsSafeZoneScale = 5;
	private Vector3 previousPosition;
	[HideInInspector]
	public float currentMoveSpeed;
	/// <summary>
	/// True while a coroutine owns the creature's movement and animation.
	/// </summary>
	bool inTransition;
	bool isCarryingObject;
	public GameObject carryObjectsGroup;
	public GameObject playerObject;
	private NavPlayer navPlayerScript;
	/// <summary>
	/// Cleared while the player is too close, which blocks the pickup check in Update.
	/// </summary>
	bool isAllowedToPickup = true;
	/// <summary>
	/// Updated only during the chase, so the offset checks in Update use the value from the last
	/// chase frame.
	/// </summary>
	float distanceToPlayer;
	public Transform carryJointTransform;
	/// <summary>
	/// While true, Update advances the thrown egg along its arc each frame.
	/// </summary>
	bool eggIsFlying;
	public Transform carryEggTransform;

	// end behavior

	// start head look stuff

	HeadLookController headLookScrip;
	/// <summary>
	/// Current head-look blend, stepped toward targetHeadLookEffect (0 or 1) in Update and copied
	/// to the controller.
	/// </summary>
	float headLookEffect;
	float targetHeadLookEffect;
	public Transform headLookTransform;
	public Transform headPatchTransform;

	// end head look stuff

	// start FX

	public EggCreatureMusicManager eggCreatureMusicManagerScript;
	public ParticleSystem sleepZpS;
	public ParticleSystem smackPS;
	public ParticleSystem eggLandPS;

	// end FX

	// start SFX

	public AudioClip pickUpSound;       
	public AudioClip putDownSound;       
	public AudioClip dropEggSound;       
	public AudioClip stickHitSound;        
	public AudioClip hitSound;
	public AudioClip fallAsleepSound;
	public AudioClip wakeupFromSleep;
	public AudioClip wakupFromKnocked;
	public AudioSource sleepAudioSource;
	float voiceVolume = 1.0f;
	float voiceSleepVolume = 0.2f;
	// end SFX

	// start animation

	string runAnimationName = "Run_copy";

	// end animation

	// start find eggs

	bool foundMissingEgg;
	int foundMissingEggIndex;
	float prevDistFromCreatureToMissingEgg;
	float distFromCreatureToMissingEgg;

	// end find eggs

	// start carry
	public Transform dropCheckRotTrans;
	public Transform dropCheckTrans;

	Vector3 eggLandingPos;
	bool foundLandingPos;
	/// <summary>
	/// Each try turns the probe by 360 / landCheckCount degrees, so 20 tries sample a full circle
	/// in 18 degree steps.
	/// </summary>
	int landCheckCount = 20; // how many times to check for a place to drop egg

	Bezier eggJumpBezier;
	/// <summary>
	/// Arc parameter from 0 to 1; set to exactly 1 on landing.
	/// </summary>
	float FlyOutTimer;
	bool FlyOutTimerIsDone;

	Vector3 putdownRayPos;
	float [] rayForwardOffset;
	float [] rayRightOffset;
	Vector3 carryObjectPutdownPos;
	Quaternion carryObjectPutDownRot;
	public LayerMask carryObjectRayLayerMask;
	/// <summary>
	/// Layer index for "CollisionGround"; only ground on this layer is accepted as a landing spot.
	/// </summary>
	int CollisionGroundLayer;
	bool canPlaceCarryObject;
	Quaternion newPutdownPlayerRotation;
	public Transform ignoreTransformOnGroundRayCheck;
	// end carry

	// start sleep particle stuff

	float sleepParticleCountdown;

	/// <summary>
	/// Buffer for reading and rewriting the sleep particles while they fade out.
	/// </summary>
	private ParticleSystem.Particle[] m_Particles;
	/// <summary>
	/// Remaining lifetimes captured on the first fade frame; each later frame scales from these
	/// values.
	/// </summary>
	private float[] particlesTimes;

	// end sleep particle stuff

	public float smackedDownTime = 6; // amount of time the creature stays down when the player hits it
	
	/// <summary>
	/// Caches components, starts the repeating egg search, records where the eggs start, sets up
	/// animation layers and leaves the creature asleep.
	/// </summary>
	void Start (){
		creatureAnimation = CreatureObject.GetComponent<Animation> ();
		Agent = this.GetComponent< NavMeshAgent >();

		navPlayerScript = playerObject.GetComponent<NavPlayer>();

		previousPosition = this.transform.position;

		headLookScrip = CreatureObject.GetComponent<HeadLookController>();
		headLookScrip.effect = 0;

		//Get collision layers
		CollisionGroundLayer = LayerMask.NameToLayer("CollisionGround");

		// The first search runs after 1 second, then one every 2 seconds.
		InvokeRepeating ("SeachForMissingEggs", 1, 2);


		// get inital egg positions
		for (int i = 0; i < initEggPositions.Length; i ++){
			initEggPositions[i] = eggObjects[i].transform.position;
		}


		// Animation:

		// set animation speed and blend between idle and run.
		creatureAnimation["Idle"].weight = 1;
		// Run sits on a higher layer than Idle, so the weight Update gives it blends it over the
		// idle pose.
		creatureAnimation[runAnimationName].layer = 2;
		// Clip speed follows agent speed; for example, an agent speed of 4 plays the run clip at
		// 0.6.
		creatureAnimation[runAnimationName].speed = Agent.speed * .15f;

		creatureAnimation["CarryObjectIdle"].layer = 3;
		// Limits the carry pose to carryJointTransform and its children, so the legs keep running
		// while the arms hold the egg.
		creatureAnimation["CarryObjectIdle"].AddMixingTransform(carryJointTransform);

		// One-shot actions share layer 4, above carry and run, so they override both while they
		// play.
		creatureAnimation["PickupCarryObject"].layer = 4;
		creatureAnimation["DropCarryObject"].layer = 4;

		creatureAnimation["Hit"].layer = 4;
		creatureAnimation["HitLoop"].layer = 4;
		creatureAnimation["HitLoopEnd"].layer = 4;
		creatureAnimation["IdleToSleep"].layer = 4;
		creatureAnimation["SleepIdle"].layer = 4;
		creatureAnimation["WakeUp"].layer = 4;

		// The credits pose goes on the highest layer so it overrides every other clip.
		creatureAnimation["CreditsIdle"].layer = 5;

		// All three start together; each sits on its own layer, so the SleepIdle clip on layer 4
		// is what shows at first.
		creatureAnimation.Play("Idle");
		creatureAnimation.Play(runAnimationName);
		creatureAnimation.Play("SleepIdle");

		CurrentBehaviorState = BehaviorState.sleeping;
		sleepAudioSource.volume = voiceSleepVolume;
		PlayOrStopSleepLoop(true);
		SetCreatureAwakeState(false);

	} // Start()
    
	/// <summary>
	/// Measures speed, blends the run clip, steers, runs the chase and put-back checks, starts
	/// sleep at home, and blends the head look.
	/// </summary>
	void Update(){
		// calculate moveing speed			
		Vector3 velocity  = this.transform.position - previousPosition;
        // Speed comes from the actual position change; for example, 0.05 units in a 0.016 s frame
        // gives about 3.1 units per second.
        currentMoveSpeed = velocity.magnitude / Time.deltaTime;

		previousPosition = this.transform.position;

		// Ratio of measured speed to agent top speed; for example, 3.1 / 3.5 gives about 0.89, and
		// the value is not clamped.
		float animationWeight = currentMoveSpeed / Agent.speed;

		// A factor of deltaTime * 20 is about 0.33 per frame at 60 fps, which smooths out jitter
		// in the measured speed.
		creatureAnimation[runAnimationName].weight = Mathf.Lerp (creatureAnimation[runAnimationName].weight, animationWeight, Time.deltaTime * 20);

		if ( !inTransition ){
			// set the nav agent destination
				Agent.SetDestination(followTargetTransform.position);
			        
		} // !inTransition
        

		if(carryObjectTransform != null){
			// The creature hangs back when the player is near: 2 units if the player is within 3
			// and carries nothing, 4 if the player is within 5 and carries something, and in both
			// cases it may not pick up.
			if (distanceToPlayer < 3 && (navPlayerScript.carryObjectTransform == null)) {
				followPosOffset = 2f;
				isAllowedToPickup = false;
			} else if (distanceToPlayer < 5 && (navPlayerScript.carryObjectTransform != null)) {
				followPosOffset = 4;
				isAllowedToPickup = false;
			} else {
				followPosOffset = 1;
				isAllowedToPickup = true;
			}
        
			if (!inTransition && (CurrentBehaviorState == BehaviorState.chasingEgg)){
				distanceToPlayer = Vector3.Distance(playerObject.transform.position, this.gameObject.transform.position);
            
            	
				// MoveTowards from the egg toward the creature gives the point followPosOffset
				// units from the egg on that line, or the creature's own position if it is closer.
				followTargetTransform.position = Vector3.MoveTowards(carryObjectTransform.position, this.transform.position, followPosOffset);
            
            
				eggTargetTransform.position = Vector3.MoveTowards(carryObjectTransform.position, this.transform.position, 1.0f);

            
				float distToEgg = Vector3.Distance(this.transform.position, eggTargetTransform.position);
            
				// Pickup needs the creature to be at the 1-unit point and almost stopped; with an
				// offset of 2 or 4 it halts farther away, so this check fails until the player
				// leaves.
				if ((distToEgg < 0.1f) && ( currentMoveSpeed < .01f ) && ( isCarryingObject == false) && isAllowedToPickup == true ){

              		// If the player has the egg in hand or as a move target, the player script is
              		// given the egg's position before the egg is taken.
              		if ((carryObjectTransform == navPlayerScript.carryObjectTransform ) || (carryObjectTransform == navPlayerScript.moveToLocationTransform)) {
              			print("egg creature trigger GroundHitUpdate on player before pickup coroutine");
              			navPlayerScript.GroundHitUpdate(carryObjectTransform.position);
              		} 

					// The coroutine sets isCarryingObject and inTransition before its first yield,
					// so this check cannot start a second pickup on the next frame.
					StartCoroutine(CarryObjectPickup());

				} // if
			}

			else if (!inTransition && (CurrentBehaviorState == BehaviorState.puttingBackEgg)){
            
				// Stands one unit short of the egg's start point, on the side facing the creature.
				followTargetTransform.position = Vector3.MoveTowards(initEggPositions[selectedEggIndex], this.transform.position, 1.0f);
            
				float distToEggPutBack = Vector3.Distance(this.transform.position, followTargetTransform.position);
            
				if ( (distToEggPutBack < 0.1f) && ( currentMoveSpeed < .01f ) && isCarryingObject == true ){


					// Cleared here so this branch fires once; the ground check then sets
					// inTransition.
					isCarryingObject = false;
                
					CarryObjectPutDownGroundCheck();
                

				} // if
                
			} 

			// The arc ends by clearing carryObjectTransform, which also ends this whole block.
			if (eggIsFlying == true) {
				EggArcUpdate();
			}
            
		}// != null
        

		if(!inTransition && (CurrentBehaviorState == BehaviorState.idleing)) { 
            
			// go into sleeping state once back at the egg safe zone.
            
			var distToEggSafeZone = Vector3.Distance(this.transform.position, eggsSafeZoneObject.transform.position);
            
			// GoToSleepCorutine sets inTransition before it yields, so arriving home triggers
			// sleep only once.
			if ((distToEggSafeZone < 0.1f) && ( currentMoveSpeed < .01f ) ){


				SetCreatureAwakeState(false);
                eggCreatureMusicManagerScript.GoToSleep();
				StartCoroutine(GoToSleepCorutine());
			} // if
		}

		if(carryObjectTransform != null ){
			// head and eye look at missing egg
			headLookTransform.position = carryObjectTransform.position;
		}

		// head look at missing egg blend
		if(headLookEffect > 0 && targetHeadLookEffect == 0){
			headLookEffect -= 0.1f;
			headLookScrip.effect = headLookEffect;
		} 

		else if (headLookEffect < 1 && targetHeadLookEffect == 1) {
			
			headLookEffect += 0.1f;
			headLookScrip.effect = headLookEffect;
		}

		// Stops the snore loop whenever the creature is in any state other than sleeping.
		if ( (CurrentBehaviorState != BehaviorState.sleeping) && sleepAudioSource.isPlaying  ){

			sleepAudioSource.Stop();;
		}


	} // Update()
    
    
	/// <summary>
	/// Runs on the repeating timer and after each knock-down or put-down; it picks the nearest egg
	/// outside the safe zone or, if none, sends the creature home.
	/// </summary>
	void SeachForMissingEggs(){

		foundMissingEggIndex = -1;
		prevDistFromCreatureToMissingEgg = 100000.0f;
        
		// Skipped while an egg is targeted or held, during any coroutine, and while knocked down.
		if ((carryObjectTransform == null) && (isCarryingObject == false) && (!inTransition) && (CurrentBehaviorState != BehaviorState.smacked) ){
			foundMissingEgg = false;
			for (int i = 0; i < eggObjects.Length; i ++){
				float dist = Vector3.Distance(eggObjects[i].transform.position, eggsSafeZoneObject.transform.position);
				if (dist >= eggsSafeZoneScale) {

					foundMissingEgg = true;

					distFromCreatureToMissingEgg = Vector3.Distance(eggObjects[i].transform.position, this.transform.position);										

					// Of all missing eggs, keeps the one nearest the creature; the 100000 start
					// value lets the first missing egg always win.
					if (distFromCreatureToMissingEgg < prevDistFromCreatureToMissingEgg){
						foundMissingEggIndex = i;
						prevDistFromCreatureToMissingEgg = distFromCreatureToMissingEgg;				
					}
				}

				else if (foundMissingEggIndex == -1){
					foundMissingEgg = false;
				}
                
                
			}
            
			if (foundMissingEgg){
				print("found missing egg!");

				SelectEgg(foundMissingEggIndex);



				targetHeadLookEffect = 1;

				SteamAchievementsManager.instance.SetAchievement(SteamAchievementsManager.SteamAchievements.EGG_THIEF, true);

			}

			else if ((followTargetTransform.position != eggsSafeZoneObject.transform.position) || ( targetHeadLookEffect != 0) ){
				print("all eggs are ok! Return to idle position");

				eggCreatureMusicManagerScript.ReturnHome();

				followTargetTransform.position = eggsSafeZoneObject.transform.position;
				targetHeadLookEffect = 0;
			} // if else
            
		} // if
        
	} // if
    
    
	/// <summary>
	/// Targets an egg and wakes the creature: from sleep through the wake-up clip, otherwise
	/// straight into the chase.
	/// </summary>
	void SelectEgg(int eggIndex){

		selectedEggIndex = eggIndex;
		carryObjectTransform = eggObjects[selectedEggIndex].transform;
		// Keeps the creature animating while off screen during the chase; GoToSleepCorutine
		// restores renderer-based culling.
		creatureAnimation.cullingType = AnimationCullingType.AlwaysAnimate;

        if (CurrentBehaviorState == BehaviorState.sleeping)
        {
            SetCreatureAwakeState(true);
            eggCreatureMusicManagerScript.WakeUpAndChaseEgg(true);

            StartCoroutine(WakeUpCorutine());

            SoundManager.instance.Play3DSound(this.transform.position, wakeupFromSleep, 1.0f, voiceVolume, SoundManager.AudioMixerGroupType.fxSounds);
        }

        else {
            eggCreatureMusicManagerScript.WakeUpAndChaseEgg(false);
            CurrentBehaviorState = BehaviorState.chasingEgg;

            SoundManager.instance.Play3DSound(this.transform.position, wakupFromKnocked, 1.0f, voiceVolume, SoundManager.AudioMixerGroupType.fxSounds);

        }
        
		// Also starts the sleep-particle fade through SetCreatureAwakeState.
		PlayOrStopSleepLoop(false);

	}
    
    
	IEnumerator WakeUpCorutine() {
		creatureAnimation.Play("WakeUp");
        // The state stays sleeping until the wake-up clip ends, so Update does not start the chase
        // early. A hit during the clip leaves the creature smacked.
        yield return new WaitForSeconds(creatureAnimation["WakeUp"].length);

		if (CurrentBehaviorState == BehaviorState.sleeping) {
			CurrentBehaviorState = BehaviorState.chasingEgg;
		}
	}
    
    
	/// <summary>
	/// Holds inTransition for the length of the IdleToSleep clip, then enters sleeping with the
	/// snore loop on.
	/// </summary>
	IEnumerator GoToSleepCorutine() {
        
		inTransition = true;
		creatureAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
		creatureAnimation.Play("IdleToSleep");
		// SleepIdle is queued so it takes over when IdleToSleep ends.
		creatureAnimation.PlayQueued("SleepIdle");

		SoundManager.instance.Play3DSound(this.transform.position, fallAsleepSound, 1.0f, voiceVolume, SoundManager.AudioMixerGroupType.fxSounds);

		yield return new WaitForSeconds(creatureAnimation["IdleToSleep"].length);

		CurrentBehaviorState = BehaviorState.sleeping;
		PlayOrStopSleepLoop(true);
		inTransition = false;
		
	}

	/// <summary>
	/// A hit counts only outside coroutines, or during a knock-down, where it restarts the timer;
	/// hits during pickup, put-down or falling asleep are ignored.
	/// </summary>
	public void HitWithStick(){
		if (!inTransition){
			if (isCarryingObject) {

				// animate dropping egg along with being hit.
				// play drop egg FX audio and egg on ground particles.
				SelectEmptyEggDropLocation();

				// The coroutine is started by name so it can be stopped by name; restarting resets
				// the knock-down time.
				StopCoroutine("SmackedCoroutine");
				StartCoroutine("SmackedCoroutine");
				SoundManager.instance.Play3DSound(this.transform.position, dropEggSound, 1.0f, 0.8f, SoundManager.AudioMixerGroupType.fxSounds);
			} else {
				// let creature know  that no object is being held
				carryObjectTransform = null;

				StopCoroutine("SmackedCoroutine");
				StartCoroutine("SmackedCoroutine");

				// Fades out any sleep particles.
				SetCreatureAwakeState(true);
			}
			eggCreatureMusicManagerScript.PlayerHitCreature();
			// play hit clips:
			SoundManager.instance.Play3DSound(this.transform.position, stickHitSound, 1.0f, 1.0f, SoundManager.AudioMixerGroupType.fxSounds);
			// The voice clip follows the stick impact after 0.4 seconds.
			SoundManager.instance.PlayDelayed3DSound(this.transform.position, hitSound, 1.0f, voiceVolume, 0.4f, SoundManager.AudioMixerGroupType.fxSounds);
		}

		else if (CurrentBehaviorState == BehaviorState.smacked) {
			StopCoroutine("SmackedCoroutine");
			StartCoroutine("SmackedCoroutine");
			// play hit clips:
			SoundManager.instance.Play3DSound(this.transform.position, stickHitSound, 1.0f, 1.0f, SoundManager.AudioMixerGroupType.fxSounds);
			SoundManager.instance.PlayDelayed3DSound(this.transform.position, hitSound, 1.0f, voiceVolume, 0.4f, SoundManager.AudioMixerGroupType.fxSounds);
		}
	}
    
	/// <summary>
	/// Holds the creature down for smackedDownTime plus the HitLoopEnd clip, for example 6 s plus
	/// the clip length, then leaves it idle and searches again.
	/// </summary>
	IEnumerator SmackedCoroutine(){

		inTransition = true;
		CurrentBehaviorState = BehaviorState.smacked;
		// Moving the follow target onto the creature means the agent has nowhere to go once
		// steering resumes.
		followTargetTransform.position = this.transform.position;
		Agent.updatePosition = false;
		Agent.updateRotation = false;
		// With agent updates off, the animation owns the transform; Warp keeps the agent's
		// internal position on the creature.
		Agent.Warp(this.transform.position);
		creatureAnimation.Play("Hit");
		creatureAnimation.PlayQueued("HitLoop");

		// turn on smack particle
		smackPS.Play();

		yield return new WaitForSeconds(smackedDownTime);
		creatureAnimation.Play("HitLoopEnd");
		yield return new WaitForSeconds(creatureAnimation["HitLoopEnd"].length);

		Agent.updatePosition = true;
		Agent.updateRotation = true;
		// Warp again so the agent resumes from wherever the creature ended up.
		Agent.Warp(this.transform.position);
		inTransition = false;
		CurrentBehaviorState = BehaviorState.idleing;
		// Searching at once, instead of waiting for the next timer tick, lets the creature go
		// straight after an egg that was thrown outside the zone.
		SeachForMissingEggs();

	} // SmackedCoroutine

	public void PlayerTalksToMe(){
		// look at player while player is chating
		navPlayerScript.LookHere(this.transform.position + new Vector3(0, 1.5f, 0), 2.0f, false);
	}


	/// <summary>
	/// Releases the carried egg and picks where it lands: the first ground hit around the creature,
	/// or else the egg's start point.
	/// </summary>
	void SelectEmptyEggDropLocation() {
		isCarryingObject = false;
		creatureAnimation.Stop("CarryObjectIdle");

		carryObjectTransform.parent = carryObjectsGroup.transform;


		foundLandingPos = false;
		// A random start angle varies which direction is tried first.
		dropCheckRotTrans.localRotation = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);

		// check for valid drop point				
		for (int j = 0; j < landCheckCount; j ++){
			// 360 / landCheckCount is integer division; with 20 tries it gives 18 degrees, and the
			// probe point is read after each turn.
			dropCheckRotTrans.localRotation *= Quaternion.Euler(0, 360/landCheckCount, 0);
			RaycastHit hitGround;
			
			// Casts 4 units straight down from the probe and accepts only a hit on the
			// CollisionGround layer.
			if(Physics.Raycast(dropCheckTrans.position, -Vector3.up, out hitGround, 4.0f, carryObjectRayLayerMask)){
				if (hitGround.transform.gameObject.layer == CollisionGroundLayer){
					Debug.DrawRay(dropCheckTrans.position, -Vector3.up * 4.0f, Color.green, 4.0f, false);
					eggLandingPos = hitGround.point;
					foundLandingPos = true;
					break;
				}
				
			}
		}
		
		
		// if no drop point is found just put egg back to where it was
		if (!foundLandingPos) {
			eggLandingPos = initEggPositions[selectedEggIndex];
		}
		
		// Arc from the egg's current position to the landing point, with upward (0, 2, 0) vectors
		// as the two middle arguments.
		eggJumpBezier = new Bezier(carryObjectTransform.position, new Vector3(0f, 2.0f, 0.0f), new Vector3(0f, 2.0f, 0.0f), eggLandingPos);
		FlyOutTimer = 0;
		FlyOutTimerIsDone = false;
		eggIsFlying = true;
		navPlayerScript.SetLockMoveToLocationTransformTo(null);
	}
	
	/// <summary>
	/// Advances the thrown egg each frame and, on landing, makes it a resting object again.
	/// </summary>
	void EggArcUpdate() {
		float animationSpeed = 1.8f;
		
		if ( FlyOutTimerIsDone == false ) {
			
			// At 1.8 per second the flight lasts about 0.56 seconds.
			FlyOutTimer += animationSpeed * Time.deltaTime;
			
			Vector3 vec = eggJumpBezier.GetPointAtTime(FlyOutTimer);
			carryObjectTransform.position = vec;
			// Uses the arc parameter as the blend, so the egg is fully upright, keeping only its
			// yaw, by the end.
			carryObjectTransform.localRotation = Quaternion.Lerp(
				carryObjectTransform.localRotation, 
				Quaternion.Euler(0, carryObjectTransform.localEulerAngles.y, 0), 
				FlyOutTimer
			);
			
			if ( FlyOutTimer > 1.0f ) {
				FlyOutTimer = 1.0f;
				FlyOutTimerIsDone = true;
				eggLandPS.transform.position = eggLandingPos;
				eggLandPS.Play();
				
				carryObjectTransform.position = eggLandingPos;
				carryObjectTransform.localRotation = Quaternion.Euler(0, carryObjectTransform.localEulerAngles.y, 0);
				eggIsFlying = false;
				// Turns the nav obstacle and collider back on so the landed egg blocks agents and
				// can be clicked again.
				CarryObjectSetActive(true, true);

				// play put down effect and sound from carryObject
				CarryObjectSoundFx carryObjectSoundFxScript = carryObjectTransform.GetComponent<CarryObjectSoundFx>();
				if (carryObjectSoundFxScript != null){
					carryObjectSoundFxScript.PlayPutDownImpactSound(NavPlayer.GroundType.standard, 0f);
				}				

				// Clearing this ends the arc and lets the next egg search see the egg as free.
				carryObjectTransform = null;
				
				
			}
			
		} // FlyOutTimerIsDone
		
	} // EggArcUpdate()

	/// <summary>
	/// Freezes the agent, turns toward the egg, and after the pickup clip moves the egg into the
	/// carry position and parents it to the carry joint.
	/// </summary>
	IEnumerator CarryObjectPickup(){

		isCarryingObject = true;
		inTransition = true;

		Agent.updatePosition = false;
		Agent.updateRotation = false;
		
		navPlayerScript.SetLockMoveToLocationTransformTo(carryObjectTransform);
		Vector3 LookPosition = carryObjectTransform.position - this.transform.position;
        // Flattened so the creature only turns around the vertical axis.
        LookPosition.y = 0;
        Quaternion rotation = Quaternion.LookRotation(LookPosition);

		Quaternion TargetCarryObjectRotation = rotation;


		float animationLength = creatureAnimation["PickupCarryObject"].length;
		float pickupLerpTime = 0.43f;

		creatureAnimation.Play("PickupCarryObject");
		creatureAnimation.PlayQueued("CarryObjectIdle");

		// blend head look off while carrying object.
		targetHeadLookEffect = 0;

		LerpManager.instance.LerpRotation(
			this.transform, 
			this.transform.rotation,
			TargetCarryObjectRotation,
			0.1f,
			1,
			LerpManager.instance.LerpWorldRotation
		);

		SoundManager.instance.Play3DSound(this.transform.position, pickUpSound, 1.0f, 0.6f, SoundManager.AudioMixerGroupType.fxSounds);

		// The egg starts moving 0.43 s before the clip ends; for example, with a 1.2 s clip it
		// moves at 0.77 s.
		yield return new WaitForSeconds(animationLength - pickupLerpTime);
		// Nav obstacle off but input collider on while the egg is in motion.
		CarryObjectSetActive(false, true);

		
		Bezier carryObjectBezier = new Bezier(carryObjectTransform.position, new Vector3(0f, 0.1f, 0.0f), this.transform.forward, carryEggTransform.position);

		// The 0.29 s flight ends before the 0.43 s wait does, so the egg is in place before it is
		// parented.
		StartCoroutine(CarryObjectBezierCoroutine(carryObjectTransform, carryObjectTransform.position, carryEggTransform.position, 0.29f, carryObjectBezier));
		yield return new WaitForSeconds(pickupLerpTime);
		
		// Both colliders off while the egg is held.
		CarryObjectSetActive(false, false);

		
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		Agent.Warp(this.transform.position);

		carryObjectTransform.parent = carryJointTransform;
		
		inTransition = false;
		CurrentBehaviorState = BehaviorState.puttingBackEgg;


	}
    
    
	/// <summary>
	/// Turns the creature to the chosen facing, flies the egg to the put-down point with the drop
	/// clip, then restores agent and colliders and goes idle.
	/// </summary>
	IEnumerator CarryObjectPutdown(){
        
		inTransition = true;

		Agent.updatePosition = false;
		Agent.updateRotation = false;


		// rotate player to egg put back location 
		float playerRotTime = Mathf.DeltaAngle(this.transform.eulerAngles.y, newPutdownPlayerRotation.eulerAngles.y);
		playerRotTime /= 360.0f;
		playerRotTime = Mathf.Abs(playerRotTime);
        
		LerpManager.instance.LerpRotation(
			this.transform, 
			this.transform.rotation,
			newPutdownPlayerRotation,
			playerRotTime,
			1,
			LerpManager.instance.LerpWorldRotation
		);


		yield return new WaitForSeconds(playerRotTime);	
        
		float animationLength = creatureAnimation["DropCarryObject"].length;

		// reparent carryObjectTransform to carryObjectsGroup
		carryObjectTransform.parent = carryObjectsGroup.transform;

		// rotate egg to center of ground tile
		LerpManager.instance.LerpRotation(
			carryObjectTransform, 
			carryObjectTransform.rotation,
			carryObjectPutDownRot,
			0.3f,
			1,
			LerpManager.instance.LerpWorldRotation
		);

		Bezier carryObjectBezier = new Bezier(carryObjectTransform.position, this.transform.forward, new Vector3(0f, 0.2f, 0.0f), carryObjectPutdownPos);
        
		StartCoroutine(CarryObjectBezierCoroutine(carryObjectTransform, carryObjectTransform.position, carryObjectPutdownPos, 0.3f, carryObjectBezier));
        
		creatureAnimation.Stop("CarryObjectIdle");
		creatureAnimation.Play("DropCarryObject");
		creatureAnimation.PlayQueued("Idle");
		CarryObjectSetActive(false, true);


		SoundManager.instance.Play3DSound(this.transform.position, putDownSound, 1.0f, 0.6f, SoundManager.AudioMixerGroupType.fxSounds);

		// play put down effect and sound from carryObject
		CarryObjectSoundFx carryObjectSoundFxScript = carryObjectTransform.GetComponent<CarryObjectSoundFx>();
		if (carryObjectSoundFxScript != null){
			carryObjectSoundFxScript.PlayPutDownImpactSound(NavPlayer.GroundType.standard, 0.3f);
		}
        
		// Waits for almost the whole drop clip before handing control back to the agent.
		yield return new WaitForSeconds(animationLength - 0.01f );
        
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		Agent.Warp(this.transform.position);
        
		// Egg at rest again: nav obstacle and collider both on.
		CarryObjectSetActive(true, true);
        	
		navPlayerScript.SetLockMoveToLocationTransformTo(null);
		carryObjectTransform = null;
        
		CurrentBehaviorState = BehaviorState.idleing;
        
		inTransition = false;
		isCarryingObject = false;

		// Looks for another missing egg at once rather than on the next tick.
		SeachForMissingEggs();
	}
    
    
	/// <summary>
	/// Moves the object along the curve over the given seconds, eased by SmoothStep.
	/// </summary>
	IEnumerator CarryObjectBezierCoroutine(Transform objectTransform, Vector3 startPos, Vector3 endPos, float seconds, Bezier carryObjectBezier){
		float t = 0;
		while(t <= 1.0) {

			t += Time.deltaTime/ seconds; 
			
			// SmoothStep clamps its parameter, so on the frame where t passes 1 the object lands
			// exactly on the curve's end.
			Vector3 vec = carryObjectBezier.GetPointAtTime (Mathf.SmoothStep(0f, 1f, t));
			objectTransform.position = vec;


			yield return null;
		}
		
	}
    
    
	/// <summary>
	/// Searches for a valid put-down spot by turning the creature and asking the ground helper;
	/// either way it then starts CarryObjectPutdown.
	/// </summary>
	void CarryObjectPutDownGroundCheck(){
		inTransition = true;

		Agent.updatePosition = false;
		Agent.updateRotation = false;

		canPlaceCarryObject = false;
        
		Quaternion playerStartRot = this.transform.rotation;
		// Expects the egg's collider to be a BoxCollider; its size is the footprint passed to the
		// ground check.
		BoxCollider objectCollider = carryObjectTransform.GetComponent<Collider>() as BoxCollider;
		Vector3 objectBounds = objectCollider.size;
        
		Collider placeBlockerCollider = null;
		// An optional "PlaceBlocker" child collider is passed to the ground check when present.
		if (carryObjectTransform.FindChild("PlaceBlocker") != null) {
			placeBlockerCollider = carryObjectTransform.FindChild("PlaceBlocker").GetComponent<Collider>();
		} else {
			print ("<color=red>PlaceBlocker was not found on CarryObjcet</color>");
		}
		
		
        
		int numberOfSpotsToCheck = 20;
		float angleDelta = (360 / numberOfSpotsToCheck);
        
		float rayRotationOffset = 0;
		float mult = 1f;

		GroundRayCheckHelper.RayHelperInfo rayInfo = new GroundRayCheckHelper.RayHelperInfo();
        
		for (int i = 0; i < numberOfSpotsToCheck; i ++) {
			rayInfo = GroundRayCheckHelper.instance.GroundInfo(this.transform, carryObjectTransform, objectBounds, 6, 1.0f, ignoreTransformOnGroundRayCheck, placeBlockerCollider);
			if (rayInfo.groundIsOk == true){
				// good ground position was found rotate to that position and lerp both into place over time
				
				canPlaceCarryObject = true;
				// rotate to player position
				carryObjectPutdownPos = rayInfo.groudPosition;

				carryObjectPutDownRot = Quaternion.Euler(0, carryObjectTransform.eulerAngles.y, 0);
				// Keeps the facing that worked, then restores the start rotation so
				// CarryObjectPutdown can turn there smoothly.
				newPutdownPlayerRotation = this.transform.rotation;
				this.transform.rotation = playerStartRot;
				break;
				
			} else {
				rayRotationOffset += angleDelta;
				mult *= (-1f);
				// Each failure sweeps the other way by 18 degrees more, so the tried facings run
				// -18, +18, -36, +36 and so on, reaching -180 on the 20th check.
				this.transform.rotation = this.transform.rotation * Quaternion.Euler(0, rayRotationOffset * mult, 0);
			}
            
		}
        

		if (canPlaceCarryObject) {
			HandleDropSpotLogic();
            
		} else if (!canPlaceCarryObject) {
			// player put back to starting rotation
			newPutdownPlayerRotation = playerStartRot;
			this.transform.rotation = playerStartRot;
            
			// carry object put down in front of player
			carryObjectPutdownPos = this.transform.position + (this.transform.forward * 1.0f);
			carryObjectPutDownRot = Quaternion.Euler(0, carryObjectTransform.eulerAngles.y, 0);

			DoNotPutDownCarryObject();
            
		}
        
	}
    
    
	void HandleDropSpotLogic(){
		// put down carry object on tile
		print("<color=green> found ok putdown location </color>"); 
		StartCoroutine (CarryObjectPutdown ());
        
	}
    
    
	void DoNotPutDownCarryObject(){
		// put down carry object anyway
		print("<color=red> no ok putdown location putting it down anyway</color>"); 
		StartCoroutine (CarryObjectPutdown ());
        
	}


	/// <summary>
	/// Asleep starts the Z particles; awake fades the live ones out and stops emission.
	/// </summary>
	void SetCreatureAwakeState(bool isAwake){
		if (!isAwake) {
			sleepZpS.Play();
		} else {
			ScaleDownSleepParticleSystem();
			sleepZpS.Stop();
		}
	}

	/// <summary>
	/// Starts a one-second countdown that LateUpdate uses to shrink particle lifetimes; clearing
	/// particlesTimes makes LateUpdate capture fresh lifetimes.
	/// </summary>
	void ScaleDownSleepParticleSystem() {

		m_Particles = new ParticleSystem.Particle[sleepZpS.maxParticles];

		particlesTimes = null;

		sleepParticleCountdown = 1.0f;
	
	}

	/// <summary>
	/// Runs only while a fade is in progress; the buffer is always allocated by then.
	/// </summary>
	void LateUpdate () {

		if (sleepParticleCountdown > 0) {
			int count = sleepZpS.GetParticles(m_Particles);

		    if (particlesTimes == null) {
		        particlesTimes = new float[sleepZpS.maxParticles];

		        for (int i = 0; i < particlesTimes.Length; ++i) {
		            particlesTimes[i] = m_Particles[i].lifetime;
		        }
		    }

		    for (int i = 0; i < count; ++i) {
		        // Scales each particle's saved remaining lifetime by the countdown, so at 0.5 a
		        // particle has half of the lifetime it had when the fade began.
		        m_Particles[i].lifetime = Mathf.Lerp(0, particlesTimes[i], sleepParticleCountdown);
		    }

		    sleepZpS.SetParticles(m_Particles, count);

			// Falling by 2 per second, the fade ends after about 0.5 s.
			sleepParticleCountdown = Mathf.Clamp(sleepParticleCountdown - Time.deltaTime * 2, 0, 1);
		} // if sleepParticleCountdown > 0
	} // LateUpdate()


	/// <summary>
	/// First flag toggles the egg's "NavObstacle" child obstacle, second its own collider; (false,
	/// true) is used while moving, (false, false) while held, (true, true) at rest.
	/// </summary>
	void CarryObjectSetActive(bool navColliderStatus, bool inputColliderStatus){
		NavMeshObstacle objNav = carryObjectTransform.FindChild( "NavObstacle" ).gameObject.GetComponent<NavMeshObstacle>();
		objNav.enabled = navColliderStatus;
        
        Collider objInput = carryObjectTransform.GetComponent<Collider> ();
        if (objInput.enabled != inputColliderStatus)
        {
            objInput.enabled = inputColliderStatus;
        }
	}
    
    /// <summary>
    /// The credits clip is on the top layer, so it overrides whatever else is playing.
    /// </summary>
    public void TriggerEndCreditsState(){
		headPatchTransform.gameObject.SetActive(true);
		creatureAnimation.Play("CreditsIdle");
		PlayOrStopSleepLoop(false);
    }

	/// <summary>
	/// Restarts the snore loop from the beginning; stopping it also fades out the sleep particles.
	/// </summary>
	void PlayOrStopSleepLoop(bool doPlay){
		if (doPlay){
			sleepAudioSource.time = 0;
			sleepAudioSource.Play();
		} else {
			sleepAudioSource.Stop();
			SetCreatureAwakeState(true);
		}
	}

	/// <summary>
	/// Draws the safe-zone radius in the editor.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.DrawWireSphere(eggsSafeZoneObject.transform.position, eggsSafeZoneScale);
	}


}
