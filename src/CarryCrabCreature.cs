/*
 * Drives a crab that wanders on a NavMesh, flees when startled, hides while the player is near and
 * reveals itself once they back off. Update runs the awake/hidden state machine, measures real
 * speed from frame-to-frame motion to blend the walk animation, and filters off-mesh links.
 * TriggerMove opens a 2.5 s chase window (isBeingChased) during which the one link named
 * "CrabOffMeshLink" may be crossed. Crossing it notifies carryCrabPuzzleObject once. After
 * hasCrossedOffMeshLink is set, by a crossing or by LoadFinished, idle wandering and fleeing both
 * stop.
 */
using UnityEngine;
using System.Collections;

public class CarryCrabCreature : MonoBehaviour
{
	private enum state {awake, hidden}
	private state currentState;

	public int id;

	public Transform carryCrabPuzzleObject;

	/// <summary>
	/// Kept active while awake; NavAgentStatus disables it on hide and re-enables it on reveal.
	/// </summary>
	public NavMeshAgent agent;
	public Animation animationObject;
	private string walkAnimationName = "Walk_copy";
	[HideInInspector]
	public float currentSpeed;
	private Vector3 lastPosition;
	public Transform moveToRotGroup;
	public Transform moveHereTransform;
	private Vector3 moveHereWorldPos;
	
	public SphereCollider moveCollider;
	private GameObject playerGameObject;
	private bool timeToWakeUp;
	private float timeToNextIdleMove;

	public ParticleSystem hideFX;
	public ParticleSystem alertFX;
	public ParticleSystem walkDustFX;

	private AudioSource linkedAudioSource;
	public AudioClip hideSound;
	public AudioClip revealSound;
	public AudioClip hitScared;

	//link variables
	[HideInInspector]
	public bool hasCrossedOffMeshLink;
	private bool isBeingChased;

	private void Start() {
		currentState = state.awake;
		animationObject["Idle"].weight = 1f;

		// Walk sits on the highest layer, so its weight (set from speed in Update) decides how
		// much it covers the layer-0 Idle; Hide and Reveal on layer 1 sit between them.
		animationObject[walkAnimationName].layer = 2;
		animationObject.Play("Idle");
		// A random start phase keeps several crabs from idling in step.
		animationObject["Idle"].normalizedTime = Random.Range(0f, 1f);
		animationObject.Play(walkAnimationName);
		animationObject[walkAnimationName].speed = 1.4f;
		
		animationObject["Hide"].layer = 1;
		animationObject["Reveal"].layer = 1;
		
		//randomize start rotation
		transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);	
		
		lastPosition = transform.position;

		timeToNextIdleMove = Time.time + Random.Range(1f, 5f);
	}

	/// <summary>
	/// Puts the crab straight into the crossed state at pos. Agent position and rotation updates
	/// are switched off, and the set flag blocks wandering and fleeing from then on.
	/// </summary>
	private void LoadFinished (Vector3 pos){
		hasCrossedOffMeshLink = true;
		walkDustFX.Stop ();
		
		agent.Warp(pos);

		agent.updatePosition = false;
		agent.updateRotation = false;

	}

	private void Update() {
		ParticleSystem.EmissionModule emission = walkDustFX.emission;

		if(currentState == state.awake) {
			// Speed is measured rather than read from the agent, so warps and lerped link
			// crossings also count: 0.05 units in a 0.02 s frame gives 2.5.
			currentSpeed = (transform.position - lastPosition).magnitude / Time.deltaTime;
			lastPosition = transform.position;

			// Ratio of actual to intended speed; at agent.speed 1.5 a measured 1.5 maps to a full
			// walk weight of 1.
			float mappedSpeed = currentSpeed/agent.speed;
			//blend walk animation with speed
			animationObject[walkAnimationName].weight = Mathf.Lerp(animationObject[walkAnimationName].weight, mappedSpeed, Time.deltaTime * 30f);
			
			//rand dust
			emission.rate = new ParticleSystem.MinMaxCurve(currentSpeed * 2f);

			//moving state
			if(Time.time > timeToNextIdleMove && !hasCrossedOffMeshLink) {
				// Wandering uses Random.Range with ints, so the angle is a whole degree and the
				// distance is 4, 5 or 6 units.
				timeToNextIdleMove = Time.time + Random.Range(3f, 8f);
				moveToRotGroup.localRotation = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
				// Passing the current target point makes UpdateGoToPosition face it and flip 180
				// degrees, so combined with the random rotation above the crab heads off in a
				// random direction.
				UpdateGoToPosition(moveHereTransform.position, Random.Range(4, 7));
				if(agent.enabled) {
					agent.SetDestination (moveHereWorldPos);
				}
				agent.speed = 1.5f;
				// 1.5 / 2.16 gives a walk clip speed of about 0.69, scaling the stride to the
				// agent speed.
				animationObject[walkAnimationName].speed = agent.speed/2.16f;
			}
		}
		else if(currentState == state.hidden) {
			//so the navmesh doesnt find a path
			float dist = Vector3.Distance(transform.position, playerGameObject.transform.position); 
			// Wakes only once the player is farther than the trigger radius minus one unit; with a
			// radius of 5 that is beyond 4 units.
			if(timeToWakeUp && playerGameObject != null && dist > moveCollider.radius - 1) {
			
				//crossfade from move to idle, then back to move
				timeToWakeUp = false;
				currentState = state.awake;
				NavAgentStatus(true);
				animationObject.Play("Reveal");
				animationObject["Idle"].normalizedTime = 0.6675f;
				animationObject.PlayQueued("Idle");

				timeToNextIdleMove = Time.time + Random.Range(3f, 8f);

				//audio
				if(linkedAudioSource != null && linkedAudioSource.clip == hideSound) {
					linkedAudioSource.Stop();
				}
				linkedAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, revealSound, 1f, 0.2f);
			}

			//fade out the footsteps if avaiable
			if(emission.rate.constantMax > 0.0f) {
				emission.rate = new ParticleSystem.MinMaxCurve(0.0f);
			}
		}

		// Only the link named "CrabOffMeshLink" is ever crossed, only during the chase window and
		// only once. Any other link is dropped at once. A named link met after the crossing gets
		// neither branch.
		if( agent.isOnOffMeshLink ) {
			//if fixed offMeshLink
			if(agent.currentOffMeshLinkData.offMeshLink != null && agent.currentOffMeshLinkData.offMeshLink.name == "CrabOffMeshLink") {
				if(!hasCrossedOffMeshLink && isBeingChased) {
					//ok to cross the link
					CrossOffMeshLink();
				}
				//if its not ok to cross the link
				else if(!hasCrossedOffMeshLink) {
					//Dont cross off mesh link
					IgnoreOffMeshLink();
				}
			}
			//if its a normal link, dont allow it
			else {
				IgnoreOffMeshLink();
			}
		}
	}

	//lets crab cross off mesh link
	private void CrossOffMeshLink() {
		print("Crab Cross Off Mesh Link");
		// Set before the coroutine starts so later frames still on the link do not start a second
		// crossing.
		hasCrossedOffMeshLink = true;
		StartCoroutine(OffMeshLinkCoroutine(1.5f));
		carryCrabPuzzleObject.SendMessage("CrabMessage", id);
		
	}

	//traverses the off mesh link link with a duration of time
	private IEnumerator OffMeshLinkCoroutine(float time) {
		if(!agent.enabled) {
			agent.enabled = true;
		}

		// With agent updates off, LerpManager moves the transform itself across the link while the
		// agent keeps its link state.
		agent.updatePosition = false;
		agent.updateRotation = false;
		animationObject[walkAnimationName].speed = agent.speed/2.5f;

		OffMeshLinkData linkData = agent.currentOffMeshLinkData;

		moveHereWorldPos = linkData.endPos;
		agent.SetDestination (moveHereWorldPos);
		
		//turn to look at target
		Vector3 LookPosition = linkData.endPos - linkData.startPos;
		LookPosition.y = 0f;
		Quaternion targetRotation = Quaternion.LookRotation (LookPosition);
		StartCoroutine(RotateObject(gameObject, transform.rotation, targetRotation, 0.5f));


		// Ends 0.2 units below the link end point, over the same time the coroutine then waits.
		LerpManager.instance.LerpVector3(transform, transform.position, linkData.endPos + new Vector3(0f, -.2f, 0f), time, 1, LerpManager.instance.LerpWorldPosition);


		//wait until end to disable the off mesh link
		yield return new WaitForSeconds(time);
		agent.CompleteOffMeshLink ();
	}

	private void IgnoreOffMeshLink() {
		print("crab Ignores Unsuported Off Mesh Link!");
		// Stops the crab where it stands: the destination becomes its own position, the link is
		// completed, the agent is warped onto the transform and updates are turned back on.
		moveHereWorldPos = transform.position;
		if(!agent.enabled) {
			agent.enabled = true;
		}
		agent.SetDestination (moveHereWorldPos);

		agent.updatePosition = false;
		agent.updateRotation = false;
		agent.CompleteOffMeshLink ();
		agent.Warp(transform.position);
		agent.updatePosition = true;
		agent.updateRotation = true;

	}

	/// <summary>
	/// Flees straight away from the player, 7 to 9 units (integer range), at 3.5 speed, which gives
	/// a walk clip speed of about 1.62.
	/// </summary>
	private void TriggerMove(GameObject playerGO) {
		if(playerGameObject == null) {
			playerGameObject = playerGO;
		}

		if(!hasCrossedOffMeshLink) {
			UpdateGoToPosition(playerGameObject.transform.position, Random.Range(7, 10));
			if(agent.enabled) {
				agent.SetDestination (moveHereWorldPos);
			}
			
			agent.speed = 3.5f;
			animationObject[walkAnimationName].speed = agent.speed/2.16f;
			alertFX.Emit(4);

			SoundManager.instance.Play3DSound(transform.position, hitScared, Random.Range(0.85f, 1.15f), 0.3f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			
			// Started by name so StopCoroutine(string) can cancel a running window; each new
			// fright restarts the full 2.5 s.
			StopCoroutine("OkToTreverseLinkCoroutine");
			StartCoroutine("OkToTreverseLinkCoroutine", 2.5f);
		}
	}

	//used to fix off mesh link bug
	private IEnumerator OkToTreverseLinkCoroutine(float t) {
		isBeingChased = true;
		yield return new WaitForSeconds(t);
		isBeingChased = false;
	}

	private void TriggerHide(GameObject playerGO) {
		if(playerGameObject == null) {
			playerGameObject = playerGO;
		}
		
		// Sets the hidden state that Update polls to reveal the crab later; the agent is disabled
		// so it stops pathing while hidden.
		currentState = state.hidden;
		NavAgentStatus(false);
		animationObject.Play("Hide");
		timeToWakeUp = true;
			
		hideFX.Play();

		//audio
		if(linkedAudioSource != null && linkedAudioSource.clip == revealSound) {
			linkedAudioSource.Stop();
		}
		linkedAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, hideSound, Random.Range(0.8f, 1.2f), 0.4f);
	}
	
	//toggles navAgent active or inactive and sets it's behaviours in relation to it
	private void NavAgentStatus(bool value) {
		//if its set to active
		if(agent.enabled) {
			//make sure the nav mesh has a place to go
			agent.SetDestination (transform.position);
		}

		//warp to position and set the update to separate position
		agent.Warp(transform.position);
		agent.updatePosition = value;
		agent.updateRotation = value;

		//stop animation
		animationObject[walkAnimationName].weight = 0f;
		currentSpeed = 0f;
		// Resetting lastPosition stops the first awake frame from reading the warp as a burst of
		// speed.
		lastPosition = transform.position;

		//toggle
		agent.enabled = value;
	}

	/// <summary>
	/// Places moveHereWorldPos distance units directly away from playerPos. The group looks at the
	/// point on its own height, then turns 180 degrees. moveHereTransform's local z offset then
	/// gives the world target; with the player due north and distance 5, the target is 5 units
	/// south of the group.
	/// </summary>
	private void UpdateGoToPosition(Vector3 playerPos, float distance) {
		playerPos = new Vector3(playerPos.x, moveToRotGroup.position.y, playerPos.z);
		moveToRotGroup.LookAt(playerPos, Vector3.up);
		moveToRotGroup.localRotation = moveToRotGroup.localRotation * Quaternion.Euler(0f, 180f, 0f);
		moveHereTransform.localPosition = new Vector3(0f, 0f, distance);
		moveHereWorldPos = moveHereTransform.position;
	}
	
	//order a object to rotate to a new rotation over time
	private IEnumerator RotateObject(GameObject objectToRotate, Quaternion source, Quaternion target, float overTime) {
		// Interpolates by elapsed fraction of overTime, then snaps to target because the last
		// frame's fraction is below 1.
		float startTime = Time.time;
		while (Time.time < startTime + overTime) {
			objectToRotate.transform.rotation = Quaternion.Lerp (source, target, (Time.time - startTime) / overTime);
			yield return null;
		}
		
		objectToRotate.transform.rotation = target;
	}
}
