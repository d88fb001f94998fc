/*
 * Animates a bird whose state follows how fast birdObject actually moves rather than what the
 * agent reports. TriggerMove and TriggerFly only set a destination, a speed and, for flight, the
 * startFlying flag. Update then sees the motion and switches between idle, ground move and flight,
 * with matching animations. While idle the bird plays random pecking bouts. During flight,
 * flyGroup rises with speed and lowers again on landing. Any off-mesh link is treated as a cue to
 * fly.
 */
using UnityEngine;

public class EnvironmentBird : MonoBehaviour
{
	private enum state {idle, move, fly}
	private state currentState;

	public NavMeshAgent agent;
	public Animation animationObject;
	private string moveAnimationName = "Move_copy";
	private string PickIdleAnimationName = "PickIdle";
	public Transform birdObject;
	private bool startFlying;
	private AnimationState storedAnimationState;
	private float timeToNextPick;
	private bool isPicking;
	private float timeToStopPicking;
	[HideInInspector]
	public float currentSpeed;
	private Vector3 lastPosition;
	public Transform moveToRotGroup;
	public Transform moveHereTransform;
	private Vector3 moveHereWorldPos;
	public Transform flyGroup;
	private float groundDistance;

	private float minPickDelay = 0.5f;
	private float maxPickDelay = 6f;
	private float minPickTime = 0.4f;
	private float maxPickTime = 1f;

	public AudioClip flyAwayAudioClip;
	public AudioClip[] moveAlertSounds;

	//stuff in here to be tweaked
	private float moveSpeed = 6f;
	private float flySpeed = 16f;
	private float minMoveDist = 7f;
	private float maxMoveDist = 13f;
	private float minFlyDist = 18f;
	private float maxFlyDist = 20f;
	private float flyBackDist = 20f;

	private void Start() {
		currentState = state.idle;
		lastPosition = birdObject.position;
		animationObject.Play("BasicIdle");
		animationObject["BasicIdle"].normalizedTime = Random.Range(0f, 1f);
		birdObject.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
		timeToNextPick = Time.time + Random.Range(minPickDelay, maxPickDelay);
	}
	
	private void Update() {
		// Per-frame displacement over deltaTime; 0.01 is the threshold used throughout for moving
		// versus still.
		currentSpeed = (birdObject.position - lastPosition).magnitude / Time.deltaTime;
		lastPosition = birdObject.position;
		
		//check to see if we have started flying
		if((currentState == state.idle && currentSpeed > 0.01f && startFlying) || (currentState == state.move && currentSpeed > 0.01f && startFlying)) {
			startFlying = false;
			currentState = state.fly;
			animationObject.Play("FlyStart");
			// The looping state is kept so its playback speed can follow flight speed below.
			storedAnimationState = animationObject.PlayQueued("FlyLoop");
			
			SoundManager.instance.Play3DSound(agent.transform.position, flyAwayAudioClip, Random.Range(0.8f, 1.2f), 0.25f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		}

		//check to see if we've arrived in our fly destination
		if(currentState == state.fly && currentSpeed < 0.01f) {
			currentState = state.idle;
			isPicking = false;
			animationObject.Play("FlyLand");
			animationObject.PlayQueued("BasicIdle");
			timeToNextPick = Time.time + Random.Range(minPickDelay, maxPickDelay);
		}

		//check to see if we have started moving on the ground
		if((currentState == state.idle && currentSpeed > 0.01f && !startFlying)) {
			currentState = state.move;
			animationObject.CrossFade(moveAnimationName, 0.2f);
			// 6 / 5 gives a move clip speed of 1.2.
			animationObject[moveAnimationName].speed = moveSpeed/5f;
		}

		if(currentState == state.move && currentSpeed < 0.01f) {
			currentState = state.idle;
			isPicking = false;
			animationObject.CrossFade("BasicIdle", 0.2f);
			timeToNextPick = Time.time + Random.Range(minPickDelay, maxPickDelay);
		}

		//if the bird is idle, handle idle picking animation
		if(currentState == state.idle) {
			// The zero checks skip timers that were never scheduled; Start sets timeToNextPick, so
			// pecking can begin from the first idle.
			if(timeToNextPick < Time.time && timeToNextPick != 0f && !isPicking) {
				isPicking = true;
				animationObject.CrossFade(PickIdleAnimationName, 0.2f);
				timeToStopPicking = Time.time + Random.Range(minPickTime, maxPickTime);
			}
			if(timeToStopPicking < Time.time && timeToStopPicking != 0f && isPicking) {
				isPicking = false;
				animationObject.CrossFade("BasicIdle", 0.2f);
				timeToNextPick = Time.time + Random.Range(minPickDelay, maxPickDelay);
			}
		}

		//blend fly animation with speed
		if(currentState == state.fly) {
			// At flySpeed 16 this gives clip speed 1.6 and a height of 1.6; the clamp keeps the
			// clip between 0.2 and 2.
			float easeSpeed = currentSpeed/10f;
			
			easeSpeed = Mathf.Clamp(easeSpeed, 0.2f, 2f);
			storedAnimationState.speed = easeSpeed;
			groundDistance = currentSpeed/10f;
		}
		else {
			groundDistance = 0f;
		}
		// Eases flyGroup toward the target height at rate 6 per second, so landing and take-off
		// glide rather than jump.
		float reposY = Mathf.Lerp(flyGroup.localPosition.y, groundDistance, Time.deltaTime * 6f);
		flyGroup.localPosition = new Vector3(0f, reposY, 0f);


		//links!!!!
		if(agent.isOnOffMeshLink) {
			// The link is abandoned: the agent is put back at its start and sent to this object's
			// position at flight speed. startFlying makes the next moving frame play the flight
			// animation.
			Vector3 startPosLink = agent.currentOffMeshLinkData.startPos;
			
			//drop it!
			agent.CompleteOffMeshLink();
			agent.Warp(startPosLink);
			moveHereWorldPos = transform.position;

			agent.speed = flySpeed;
			agent.SetDestination (moveHereWorldPos);
			startFlying = true;
		}
	}

	private void TriggerMove(Vector3 playerPos) {
		// Float Random.Range, so any distance from 7 to 13 units away from the player.
		UpdateGoToPosition(playerPos, Random.Range(minMoveDist, maxMoveDist));

		agent.speed = moveSpeed;
		agent.SetDestination (moveHereWorldPos);
		
		SoundManager.instance.PlayRandom3DSound(agent.transform.position, moveAlertSounds, Random.Range(0.85f, 1.1f), 0.05f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
	}

	private void TriggerFly(Vector3 playerPos) {
		// When the bird has strayed more than flyBackDist (20) from this object, it flies back
		// there instead of farther away. For example, at 25 units away it returns to the origin.
		float bdist = Vector3.Distance(birdObject.position, transform.position);
		//cap the fly destination
		if(bdist > flyBackDist) {
			moveHereWorldPos = transform.position;
		}
		else {
			UpdateGoToPosition(playerPos, Random.Range(minFlyDist, maxFlyDist));
		}

		agent.speed = flySpeed;
		agent.SetDestination (moveHereWorldPos);
		startFlying = true;
	}

	/// <summary>
	/// Same as the crab's helper: the target is distance units on the side of moveToRotGroup
	/// opposite the flattened playerPos.
	/// </summary>
	private void UpdateGoToPosition(Vector3 playerPos, float distance) {
		playerPos = new Vector3(playerPos.x, moveToRotGroup.position.y, playerPos.z);
		moveToRotGroup.LookAt(playerPos, Vector3.up);
		moveToRotGroup.localRotation = moveToRotGroup.localRotation * Quaternion.Euler(0f, 180f, 0f);
		moveHereTransform.localPosition = new Vector3(0f, 0f, distance);
		moveHereWorldPos = moveHereTransform.position;
	}
}
