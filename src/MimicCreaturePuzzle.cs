/*
 * Runs the mimic creature's puzzle: while the player stands in the trigger, a nav agent moves the
 * creature to the mirrored spot, and Update sets agent speed and blends the run animation from
 * measured movement. CompletePuzzle opens a ladder, enables its off-mesh link and activates the
 * hidden puzzle while the creature flees to a hide point; a loaded save skips to the final state.
 * The credits coroutine brings the creature back and steers its head look.
 */
using UnityEngine;
using System.Collections;

public class MimicCreaturePuzzle : MonoBehaviour {

	// SAVE & LOAD
	public bool puzzleDone = false;

	// FOR NAVMESH FOLLOWING
	public NavMeshAgent agent;
	public Transform agentTarget;
	public Transform mimicLowerLocalTarget;

	Transform tmpPlayerTransform;
	bool playerInside;
	public Animation creatureAnimation;
	
	float agentMaxSpeed = 10;
	float agentMaxSpeedAfterDistance = 2;
	float agentMinSpeed = 2;
	float creatureSpeed;
	Vector3 previousPosition;

	public OffMeshLink ladderOffMeshLink;
	public Animation ladderAnimation;

	public AudioClip ladderSound;

	public MimicCreatureHiddenPuzzle mimicCreatureHiddenPuzzleScript;
	public Transform creatureTransform;
	public HeadLookController headLookController;
	public Transform startTransform;
	public Transform hidingTransform;
	public Transform hideTransform;

	// Use this for initialization
	void Start () {
		// Run sits on layer 2 at weight 0 above Idle, so Update can fade it in by weight.
		creatureAnimation["Idle"].weight = 1;
		creatureAnimation["Run"].layer = 2; 

		creatureAnimation.Play("Idle");
		creatureAnimation.Play("Run");
		creatureAnimation["Run"].weight = 0f;

		previousPosition = creatureTransform.position;
	}

	void Save(string saveId){
		ES2.Save<bool>(puzzleDone, saveId + "puzzleDone");
	}
	
	void Load(string saveId){
		if (ES2.Exists(saveId + "puzzleDone")) {
			this.puzzleDone = ES2.Load<bool>(saveId + "puzzleDone");
		}
	} 

	void OnDeserialized() {
		if (puzzleDone) {
			CompletePuzzleLogic(false,false);
		}
	} 

	void CompletePuzzle() {
		if (!puzzleDone) {
			puzzleDone = true;
			CompletePuzzleLogic(true,true);
		}
	}

	void CompletePuzzleLogic(bool showLadderAnimation, bool showCreatureFleeing) {
		ladderAnimation.Play("LadderOpen");
		// On load the ladder clip jumps to its end with no sound, so the scene matches the open
		// state at once.
		if (!showLadderAnimation) {
			ladderAnimation["LadderOpen"].normalizedTime = 1;
		}else{
			SoundManager.instance.Play3DSound(ladderAnimation.transform.position, ladderSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds,0,0);
		}
		ladderOffMeshLink.activated = true;
		transform.GetComponent<Collider>().enabled = false;
		// Clearing playerInside stops OnTriggerStay from steering the agent toward the mirrored
		// spot.
		playerInside = false;

		if (showCreatureFleeing) {
			StartCoroutine(CreatureFleeingCoroutine());
			mimicCreatureHiddenPuzzleScript.ActivateHidePuzzle();
		}else{
			HideCharacter();
		}
	}

	IEnumerator CreatureFleeingCoroutine() {
		yield return new WaitForSeconds(2);
		
		StartCoroutine(LerpHeadLookCoroutine(0, 1));
		print ("set destination to start pos");
		// Destinations are skipped when the agent is off the nav mesh, but HideCharacter still
		// runs after the full 8.5 seconds.
		if (agent.isOnNavMesh == true) {
			agent.SetDestination(startTransform.position);
		}
		yield return new WaitForSeconds(2.5f);
		print ("set destination to hide pos");
		if (agent.isOnNavMesh == true) {
			agent.SetDestination(hidingTransform.position);
		}
		yield return new WaitForSeconds(4f);

		print ("hide mimmic creature");
		HideCharacter();
	}



	// NAV MESH 
	void Update () {
		Vector3 dif = creatureTransform.position - previousPosition;
		// Speed from the creature's own movement; zero deltaTime would divide by zero.
		creatureSpeed = dif.magnitude / Time.deltaTime;
		previousPosition = creatureTransform.position;
		
		float movementMaxSpeed;
		if (agent.remainingDistance > agentMaxSpeedAfterDistance) {
			movementMaxSpeed = agentMaxSpeed;
		}else{
			// Within 2 units of the destination the speed drops linearly toward 2; with 1 unit
			// left it is Lerp(2, 10, 0.5) = 6.
			movementMaxSpeed = Mathf.Lerp(agentMinSpeed, agentMaxSpeed, agent.remainingDistance/agentMaxSpeedAfterDistance);
		}
		
		agent.speed = movementMaxSpeed;
		// Measured speed 5 targets weight 0.5 and speed 10 full weight; the weight moves toward
		// that target by deltaTime*20 of the gap each frame, about a third at 60 frames per
		// second.
		float runBlendWeight = creatureSpeed/10;
		creatureAnimation["Run"].weight = Mathf.Lerp(creatureAnimation["Run"].weight, runBlendWeight, Time.deltaTime*20f);
	}
	
	void OnTriggerEnter(Collider other){
		if (other.gameObject.tag == "Player"){
			print("Enter mimic creature collider");
			tmpPlayerTransform = other.transform;
			playerInside = true;
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		if (playerInside) {
			mimicLowerLocalTarget.position = tmpPlayerTransform.position;
			// Negates the player's local x and z and drops y, so a player at local (3, y, -2)
			// sends the creature toward (-3, 0, 2).
			agentTarget.localPosition = new Vector3(mimicLowerLocalTarget.localPosition.x * -1, 0 , mimicLowerLocalTarget.localPosition.z*-1);
			agent.SetDestination(agentTarget.position);
		}
	}
	
	void OnTriggerExit(Collider other){
		if (other.gameObject.tag == "Player"){
			print("Exit mimic creature collider");
			playerInside = false;
		}
	}

	IEnumerator LerpHeadLookCoroutine(float targetVal, float lerpTime) {
		float startVal = headLookController.effect;
		float t = 0;
		while ( t<= 1) {
			t += Time.deltaTime / lerpTime;
			headLookController.effect = Mathf.Lerp(startVal,targetVal,Mathf.SmoothStep(0,1,t));
			yield return null;
		}
	}

	void HideCharacter() {
		agent.Warp(hideTransform.position);
		// With position and rotation updates off, the agent no longer moves the creature, which is
		// placed at the hide point by hand.
		agent.updatePosition = false;
		agent.updateRotation = false;
		agent.Stop();
		
		creatureTransform.position = hideTransform.position;
		headLookController.effect = 0;
	}

	// CREDITS
	public Transform creditsWarpTransform;
	public Transform creditsTargetTransform;

	public Transform creditsHeadLookTarget;
	public Transform[] creditsHeadLookPositions;

	void TriggerEndingCreditsBehavior() {
		StartCoroutine(EndingCreditsCoroutine());
	}

	IEnumerator EndingCreditsCoroutine() {
		// AlwaysAnimate keeps the creature animating even when not rendered.
		creatureAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		agent.Warp(creditsWarpTransform.position);
		agent.updatePosition = true;
		agent.updateRotation = true;
		// Resetting previousPosition keeps Update from reading the warp jump as speed.
		previousPosition = creatureTransform.position;
		// A wider 5 unit slowdown range makes the creature ease in sooner near the credits target.
		agentMaxSpeedAfterDistance = 5;

		headLookController.targetObject = creditsHeadLookTarget;
		headLookController.effect = 1;

		yield return new WaitForSeconds(4);
		agent.SetDestination(creditsTargetTransform.position);
		agent.Resume();

		yield return new WaitForSeconds(4);
		// creditsHeadLookPositions needs at least three entries; the head look target hops through
		// them, then rises 5 units over 2 seconds.
		creditsHeadLookTarget.position = creditsHeadLookPositions[0].position;

		yield return new WaitForSeconds(1);
		creditsHeadLookTarget.position = creditsHeadLookPositions[1].position;

		yield return new WaitForSeconds(1.5f);
		creditsHeadLookTarget.position = creditsHeadLookPositions[2].position;

		yield return new WaitForSeconds(1);
		LerpManager.instance.LerpVector3( creditsHeadLookTarget, creditsHeadLookTarget.position, creditsHeadLookTarget.position + new Vector3(0,5,0), 2f, 1, LerpManager.instance.LerpWorldPosition);
	}
	
}
