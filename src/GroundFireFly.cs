/*
 * Makes a ground firefly light pulse and spin until a Player or NPC enters its trigger, then flies
 * it upward along random wiggling curves while it shrinks to nothing. While it is away, Update
 * checks every 2 seconds whether the ground is clear of Players and NPCs; if so, it flies the
 * group back and re-arms the trigger. Only a flight caused by a Player can return, because an NPC
 * leaves playerTransform null. canFlyAway, tryToFlyBack and playerTransform hold the state shared
 * by the trigger, Update and both coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundFireFly : MonoBehaviour {

	public Transform fireFlyGroupTransform;
	public Transform stencilLightTransfom;
	public Transform sphereTransform;
	public float lightSize;
	public LayerMask checkLayerMask;
	private AnimationCurve xAnimationCurve;
	private AnimationCurve zAnimationCurve;
	private Transform playerTransform;
	private bool tryToFlyBack;
	private float sinTime;
	private float currentSize;
	private Vector3 axisAngles;
	/// <summary>
	/// This is true while the firefly rests with its trigger armed, and false from take-off until
	/// the return starts.
	/// </summary>
	private bool canFlyAway = true;
	private float minSize = 1;
	private float maxSize = 1.3f;
	private float scaleSpeed = 2;
	private Vector3 speedInAxis = new Vector3(3,1,8);
	private float flyBackTimer;
	private SphereCollider objectCollider;
	public AudioClip[] flyAwaySounds;

	void Start () {
		objectCollider = transform.GetComponent<SphereCollider>();

		sinTime = Random.Range(0.0f,5.0f);
		float sizeMultiplier;
		// A lightSize of 0 picks a random multiplier from 0.5 to 2.5. With 2, for example, the
		// light pulses between scale 2 and 2.6.
		if(lightSize == 0){
			sizeMultiplier = Random.Range(0.5f,2.5f);
		}
		else {
			sizeMultiplier = lightSize;
		}
		minSize *= sizeMultiplier;
		maxSize *= sizeMultiplier;

		float scaleRandom = Random.Range(0.4f,0.6f);
		sphereTransform.localScale = new Vector3(scaleRandom,scaleRandom,scaleRandom);
		axisAngles = new Vector3(Random.Range(0,360.0f),Random.Range(0,360.0f),Random.Range(0,360.0f));

		transform.rotation = Quaternion.Euler(0,Random.Range(0,360.0f),0);

	}

	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player" || other.gameObject.tag == "NPC"){
			if(canFlyAway == true){
				// A Player is remembered. An NPC, or a repeat while a Player is still stored,
				// clears it, and that blocks the return in Update.
				if(playerTransform == null && other.gameObject.tag == "Player"){
					playerTransform = other.transform;
				}
				else{
					playerTransform = null;
				}
				// The collider is disabled so later entries cannot restart the flight.
				objectCollider.enabled = false;
				canFlyAway = false;
				flyBackTimer = 0;
				xAnimationCurve = GenerateAnimationCurves(4);
				zAnimationCurve = GenerateAnimationCurves(3);
				// This stops a return flight that was started by name, so take-off overrides it.
				StopCoroutine("FlyBackCoroutine");
				StartCoroutine(FlyAwayCoroutine());

				SoundManager.instance.PlayDelayedRandom3DSound (transform.position,flyAwaySounds,Random.Range(0.9f,1.1f),0.1f,Random.Range(0.0f,0.3f),SoundManager.AudioMixerGroupType.fxSounds);
			}
		}
	}

	void Update () {
		if(canFlyAway == true){
			sinTime += Time.deltaTime * scaleSpeed;
			currentSize = Mathf.Sin(sinTime);
			// The sine's range of -1..1 is mapped to 0..1 for the scale lerp. At scaleSpeed 2, one
			// pulse takes about π seconds.
			currentSize = (currentSize / 2) + 0.5f;
			stencilLightTransfom.localScale = Vector3.Lerp(new Vector3(minSize,minSize,minSize),new Vector3(maxSize,maxSize,maxSize),currentSize);		
			axisAngles.x += Time.deltaTime * speedInAxis.x;
			axisAngles.y += Time.deltaTime * speedInAxis.y;
			axisAngles.z += Time.deltaTime * speedInAxis.z;
			stencilLightTransfom.rotation = Quaternion.Euler(axisAngles.x,axisAngles.y,axisAngles.z);
		}
		else if(tryToFlyBack == true && playerTransform != null){

			flyBackTimer += Time.deltaTime;
			// The ground is probed every 2 seconds, and an occupied spot restarts the wait.
			if(flyBackTimer > 2){
				if(IsGroundEmpty() == true){
					objectCollider.enabled = true;
					canFlyAway = true;
					tryToFlyBack = false;
					playerTransform = null;
					StartCoroutine("FlyBackCoroutine");
				}
				else{
					flyBackTimer = 0;
				}
			}
		}
	}

	IEnumerator FlyAwayCoroutine(){
		float waveAmount = 0.7f;
		float flyDuration = Random.Range(0.8f,2.0f);
		Vector3 startPos = fireFlyGroupTransform.localPosition;
		Vector3 startLocalScale = fireFlyGroupTransform.localScale;
		float t = 0;
		while(t <= 1){
			t += Time.deltaTime / flyDuration;
			Vector3 currentPos;
			// The curves stay within 0..1 around 0.5, so x and z wiggle within ±0.7 of the start
			// while y eases up by 3 units.
			currentPos.x = startPos.x + Mathf.Lerp(-waveAmount,waveAmount,xAnimationCurve.Evaluate(t));
			currentPos.z = startPos.z + Mathf.Lerp(-waveAmount,waveAmount,zAnimationCurve.Evaluate(t));
			currentPos.y = Mathf.Lerp(startPos.y,startPos.y + 3,Mathf.SmoothStep(0,1,t));
			fireFlyGroupTransform.localPosition = currentPos;
			fireFlyGroupTransform.localScale = Vector3.Lerp(startLocalScale,Vector3.zero,t);
			yield return null;
		}
		// This is set only after the flight ends, so a return cannot begin mid-flight.
		tryToFlyBack = true;
	}

	IEnumerator FlyBackCoroutine(){
		Vector3 startPos = fireFlyGroupTransform.localPosition;

		float t = 0;
		while(t <= 1){
			t += Time.deltaTime / 2.0f;
			// Over 2 seconds, the group eases back to its local origin and grows back to unit
			// scale.
			fireFlyGroupTransform.localPosition = Vector3.Lerp(startPos,Vector3.zero,Mathf.SmoothStep(0,1,t));
			fireFlyGroupTransform.localScale = Vector3.Lerp(Vector3.zero,Vector3.one,t);
			yield return null;
		}
	}

	bool IsGroundEmpty(){
		bool isGroundEmpty = true;
		// The probe uses the trigger's own radius, matching the area that caused the take-off.
		Collider[] foundColliders = Physics.OverlapSphere(transform.position,objectCollider.radius,checkLayerMask);
		for (int i = 0; i < foundColliders.Length; i++) {
			if(foundColliders[i].gameObject.tag == "Player" || foundColliders[i].gameObject.tag == "NPC"){
				isGroundEmpty = false;
				break;
			}
		}
		return isGroundEmpty;
	}

	/// <summary>
	/// Builds a curve with a key of 0.5 at time 0, then numberOfKeys keys evenly spaced up to time
	/// 1. The keys alternate below and above 0.5 by 0.1–0.5, and the first one is below. With 4
	/// keys, they fall at 0.25, 0.5, 0.75 and 1.
	/// </summary>
	AnimationCurve GenerateAnimationCurves (int numberOfKeys) {
		AnimationCurve animationCurve = new AnimationCurve();
		float leftRightFactor = 1;
		float keyIndexSize = 1.0f / numberOfKeys;
		animationCurve.AddKey(0,0.5f);
		for (int i = 0; i < numberOfKeys; i++) {
			leftRightFactor *= -1;
			float randomValue = (Random.Range(0.1f,0.5f) * leftRightFactor) + 0.5f;
			animationCurve.AddKey(keyIndexSize * (i + 1),randomValue);
		}
		return animationCurve;
	}

}
