/*
 * Turns an owl's body toward the player, bobs it faster while its head swings, blinks at random
 * and hoots now and then when the player is within 30 units. Update caches the player distance
 * that the hoot coroutine reads.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentOwl : MonoBehaviour
{
	public Transform playerTransform;
	public Transform lookAtTransform;
	public Transform owlBodyTrans;
	public Transform eyesTransform;
	private float sinTime;
	private float lastAngleY;
	private float rotSpeedY;
	private float distanceToPlayer;

	public AudioClip[] hooSounds;

	private void Start() {
		StartCoroutine(BlinkCoroutine());
		StartCoroutine(HooCoroutine());

		lastAngleY = lookAtTransform.eulerAngles.y;
	}

	private void Update() {
		lookAtTransform.LookAt(playerTransform);
		// The body takes a fifth of the look pitch and the full yaw, with no roll.
		Quaternion targetRotAtPlayer = Quaternion.Euler(lookAtTransform.eulerAngles.x/5f, lookAtTransform.eulerAngles.y, 0f);
		
		owlBodyTrans.rotation = Quaternion.Lerp(owlBodyTrans.rotation, targetRotAtPlayer, Time.deltaTime * 1f);

		//head bob - get y speed
		float ySpeed = Mathf.Abs (lookAtTransform.eulerAngles.y - lastAngleY);
		//cap off the ySpeed if we lerp the rotation too fast
		if(ySpeed < 40f) {
			rotSpeedY = ySpeed;
		}

		lastAngleY = lookAtTransform.eulerAngles.y;

		// Bob frequency is 1.5 rad/s at rest plus three times the per-frame yaw change; height
		// swings 0.05 units.
		sinTime += Time.deltaTime * (rotSpeedY * 3f + 1.5f);
		owlBodyTrans.localPosition = new Vector3(0f, Mathf.Sin(sinTime) * 0.05f, 0f);

		//find dist
		distanceToPlayer = Vector3.Distance(transform.position, playerTransform.position);
	}

	//blinking coroutine which is executed in a while loop
	private IEnumerator BlinkCoroutine() {
		// Each blink squashes the eyes to zero height over 0.1 s and reopens them over 0.2 s, with
		// smoothstep easing.
		while(true) {
			yield return new WaitForSeconds(Random.Range(0.5f, 3f));

			//close
			float t = 0.0f;
			while( t <= 1.0f) {		
				t += Time.deltaTime/0.1f;
				eyesTransform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f, 0.0f, 1f), Mathf.SmoothStep(0.0f, 1.0f, t));
				yield return null;
			}

			//open
			t = 0.0f;
			while( t <= 1.0f) {		
				t += Time.deltaTime/0.2f;
				eyesTransform.localScale = Vector3.Lerp(new Vector3(1f, 0.0f, 1f), Vector3.one, Mathf.SmoothStep(0.0f, 1.0f, t));
				yield return null;
			}
		}
	}

	private IEnumerator HooCoroutine() {
		while(true) {
			yield return new WaitForSeconds(Random.Range(6f, 15f));

			//play hoo sounds if we're in distance!
			if(distanceToPlayer < 30f) {
				SoundManager.instance.PlayRandom3DSound(transform.position, hooSounds, 1f, 0.2f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			}
		}
	}
}
