/*
 * Makes a creature wander on a NavMeshAgent until the Player touches it, then play a dig-in and
 * disappear. Each frame, Update measures how far the worm really moved, scales the walk animation
 * to that speed, keeps the shadow joints flat on the ground and picks a new random destination
 * when the worm arrives or stalls. EnvironmentWormAnimationEvents forwards animation events here
 * to trigger early turns and footstep effects. Once isHidden is set, Update, SetNewWalkLocation
 * and AnimationGroundHit stop acting, and HideCoroutine fades the shadow and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnvironmentWorm : MonoBehaviour {

	public NavMeshAgent agent;
	public Transform walkHereRotGroup;
	public Transform walkHereTransform;
	public Animation wormAnimation;
	public Transform shadowTransform;
	public Renderer shadowRenderer;
	public Transform blackBoxTransform;
	public Transform wormBackJoint;
	public Transform wormFrontJoint;
	public Transform shadowBackJoint;
	public Transform shadowFrontJoint;
	private float currentSpeed;
	private Vector3 lastPosition;
	private Vector3 walkHerePosition;
	private float distanceToTarget;
	private float walkSpeed;
	private float walkTimer;
	public ParticleSystem groundHitPS;
	public ParticleSystem digPS;
	public AudioClip[] walkAudioClips;
	public AudioClip hideSoundClip;
	private bool isHidden;

	// Use this for initialization
	void Start () {
		lastPosition = transform.position;
		wormAnimation.Play("Walk");
		// A random start phase keeps several worms from stepping in sync.
		wormAnimation["Walk"].normalizedTime = Random.Range(0.0f,1.0f);
		SetNewWalkLocation();
	}

	void Update () {
		if(isHidden == false){

			// Speed comes from the distance moved since the last frame: 0.02 units in 0.02 s gives
			// 1 unit per second.
			currentSpeed = (transform.position - lastPosition).magnitude / Time.deltaTime;
			lastPosition = transform.position;

			// This is the measured speed as a fraction of the agent's target speed, so 1 means
			// full speed. The lerp at rate deltaTime*5 eases the animation toward it.
			walkSpeed = currentSpeed / agent.speed;
			wormAnimation["Walk"].speed = Mathf.Lerp(wormAnimation["Walk"].speed,walkSpeed,Time.deltaTime * 5);

			// The shadow joints follow the body joints horizontally but keep the root's height, so
			// the shadow stays flat on the ground.
			shadowBackJoint.position = new Vector3(wormBackJoint.position.x,transform.position.y,wormBackJoint.position.z);
			shadowFrontJoint.position = new Vector3(wormFrontJoint.position.x,transform.position.y,wormFrontJoint.position.z);

			distanceToTarget = Vector3.Distance(transform.position,walkHerePosition);
			if(distanceToTarget < 0.1f){
				SetNewWalkLocation();
			}
			else if (walkTimer > 1 && walkSpeed < 0.2f){
				SetNewWalkLocation();
			}
			walkTimer += Time.deltaTime;

			// Off-mesh links are not crossed; the worm abandons them and picks a new target.
			if(agent.isOnOffMeshLink == true){
				IgnoreOffMeshLink();
			}
		}
	}

	void OnTriggerEnter(Collider other){
		// The isHidden check makes the hide sequence start only once.
		if(other.transform.gameObject.tag == "Player" && isHidden == false){
			isHidden = true;
			StartCoroutine(HideCoroutine());
		}
	}

	IEnumerator HideCoroutine(){
		SoundManager.instance.Play3DSound (transform.position,hideSoundClip,Random.Range(0.85f,1.15f),0.2f,SoundManager.AudioMixerGroupType.fxSounds);

		digPS.Play();
		// The agent is disabled so it no longer moves the transform while the worm digs in.
		agent.Stop();
		agent.enabled = false;
		agent.updatePosition = false;
		agent.updateRotation = false;

		wormAnimation.CrossFade("Hide",0.2f);

		blackBoxTransform.gameObject.SetActive(true);

		float t = 0;
		Color startColor = shadowRenderer.material.color;
		// t rises by 1/0.8 per second, so the shadow fades to transparent over about 0.8 s.
		while(t <= 1){
			t += Time.deltaTime / 0.8f;
			shadowRenderer.material.color = Color.Lerp(startColor,new Color(0,0,0,0),t);
			yield return null;
		}

		shadowTransform.gameObject.SetActive(false);

		yield return new WaitForSeconds(5f);
		Destroy(gameObject);
	}

	void SetNewWalkLocation(){
		if(isHidden == false){
			// A random yaw on the pivot, plus a forward local offset on its child, gives a target
			// 2 to 6 units away in any direction.
			walkHereRotGroup.rotation = Quaternion.Euler(0,Random.Range(0.0f,360.0f),0);
			float goToDistance = Random.Range(2,6.0f);
			walkHereTransform.localPosition = new Vector3(0,0,goToDistance);
			walkHerePosition = walkHereTransform.position;
			agent.SetDestination(walkHerePosition);
			agent.speed = Random.Range(0.5f,1.8f);
			// Resetting the timer gives each new route the 1 s grace before the stall check
			// applies.
			walkTimer = 0;
		}
	}

	void IgnoreOffMeshLink(){
		// Position and rotation syncing is turned off while the link is completed. Warp then puts
		// the agent back at the worm's current spot, so the worm does not jump across the link.
		agent.updatePosition = false;
		agent.updateRotation = false;
		agent.CompleteOffMeshLink();
		agent.Warp(transform.position);
		agent.updatePosition = true;
		agent.updateRotation = true;
		SetNewWalkLocation();
	}

	public void AnimationTurnFrame(){
		// This runs on the walk animation's turn frame. Within 1.5 units of the target, the next
		// destination is chosen early.
		if(distanceToTarget < 1.5f){
			SetNewWalkLocation();
		}
	}

	public void AnimationGroundHit(int value){
		if(isHidden == false){
			groundHitPS.Play();
			// Pitch is walkSpeed ±0.1, clamped to 0.8–1.1. For example, a walkSpeed of 0.5 gives
			// 0.4–0.6, which clamps to 0.8. value indexes walkAudioClips, so it must be in range.
			float clampedWalkSpeed = Mathf.Clamp(Random.Range(walkSpeed - 0.1f,walkSpeed + 0.1f),0.8f,1.1f);
			SoundManager.instance.Play3DSound (transform.position,walkAudioClips[value],clampedWalkSpeed,0.5f,SoundManager.AudioMixerGroupType.footsteps,2,5);
		}
	}

	void OnDrawGizmos () {
	}

}
