/*
 * Carries an object down a water channel: ActivateKanalMotion runs two coroutines side by side,
 * one parenting the object to the animated joint and timing its shadow, the other keeping bubbles
 * on that joint for about 9.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class DesertKanalCarryCube : MonoBehaviour {

	public Transform statueEyeCarryObject;


	public Animation cubeKanalAnimation;
	public Transform kanalMotionParentJoint;
	public Transform cubeShadow;
	public Transform carryObjectsGroup;
	public Transform cubeParticlesGroup;
	public ParticleSystem cubeBubblesPS;

	public void LoadCubeOnKanal() {
		cubeShadow.gameObject.SetActive(false);
	}

	public void ActivateKanalMotion() {
		StartCoroutine(KanalMotionCoroutine());
		StartCoroutine (ParticlesCoroutine());
	}

	IEnumerator KanalMotionCoroutine() {
		float shadowActivationTime = 10.2f;
		
		// While parented here the object rides the WaterKanalDrop animation, held 0.8 units below
		// the joint in its local space.
		statueEyeCarryObject.parent = kanalMotionParentJoint;
		statueEyeCarryObject.localRotation = Quaternion.identity;
		statueEyeCarryObject.localPosition = new Vector3(0,-0.8f,0);
		
		cubeShadow.gameObject.SetActive(false);
		
		cubeKanalAnimation.Play("WaterKanalDrop");
		
		yield return new WaitForSeconds(shadowActivationTime);
		cubeShadow.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(2);
		// At 12.2 seconds the object leaves the joint; assigning parent keeps its world pose, so
		// it stays where the drop ended.
		statueEyeCarryObject.parent = carryObjectsGroup;
	}

	IEnumerator ParticlesCoroutine() {
		Vector3 startPos = new Vector3(0,-0.2f,0);
		Vector3 endPos = new Vector3(0,-0.3f,0);
		Vector3 currentPos = startPos;
		cubeParticlesGroup.position = kanalMotionParentJoint.position;

		cubeBubblesPS.Play();
		

		float t = 0;
		while (t <= 1) {
			// t reaches 1 after about 9.5 seconds.
			t += Time.deltaTime / 9.5f;
			cubeParticlesGroup.position = kanalMotionParentJoint.position;
			currentPos = Vector3.Lerp(startPos, endPos, t);
			cubeBubblesPS.transform.localPosition = currentPos;
			yield return null;
		}

		cubeBubblesPS.Stop();
	}
}
