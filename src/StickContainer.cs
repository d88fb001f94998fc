/*
 * Runs a container that holds a stick. While it is closed with the stick inside, Update spins and
 * bobs the stick, and OpenContainer messages open or close it with animation, key renderers and
 * sound. fullyOpen turns true only after OpenCoroutine finishes, or on loading an open container.
 * Save stores isOpen and containsStick, and OnDeserialized jumps the animations to their end and
 * reapplies stick visibility.
 */
using UnityEngine;
using System.Collections;
using ES2Types;

public class StickContainer : MonoBehaviour {
	public bool isOpen;
	public bool fullyOpen;
	public bool containsStick = true;
	public Transform StickParentTransform;
	public Transform stickTransform;
	public Animation containerAnimation;
	public ToggleRendererOnOff stickKeyRenderScript;
	public GameObject[] listenerObjects;
	public string[] funktionNames;
	float sineTime = 0f;
	///linking an audio source to stop
	private AudioSource linkedAudioSource;
	public AudioClip openSound, closeSound, grabStickSound;

	void Save(string saveId) {
		ES2.Save(isOpen, saveId+"isOpen");
		ES2.Save(containsStick, saveId+"containsStick");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "isOpen"))
			isOpen = ES2.Load<bool>(saveId + "isOpen");
		if (ES2.Exists(saveId + "containsStick"))
			containsStick = ES2.Load<bool>(saveId + "containsStick");
	}

	void OnDeserialized() {
		if (isOpen) {
			containerAnimation.Play("OpenContainer");
			containerAnimation["OpenContainer"].normalizedTime = 1f;
			fullyOpen = true;
			stickKeyRenderScript.ToggleRenderers(true);
		} else {
			containerAnimation.Play("CloseContainer");
			containerAnimation["CloseContainer"].normalizedTime = 1f;
			fullyOpen = false;
			stickKeyRenderScript.ToggleRenderers(false);
		}

		ShowHideStick(containsStick);
	}

	private void OpenContainer(int value) { 
		// Positive values open, negative values close, and zero does nothing.
		if (value > 0) {
			isOpen = true; //no push until the stick is there
			print ("OpenContainer!!!");
			stickKeyRenderScript.ToggleRenderers(true);
			containerAnimation.CrossFade("OpenContainer", 0.4f);
			StartCoroutine("OpenCoroutine");
			// linkedAudioSource holds the last sound started here. A still-playing opposite sound
			// is cut, so an open sound and a close sound don't play together.
			if (linkedAudioSource != null && linkedAudioSource.clip == closeSound)
				linkedAudioSource.Stop();
			linkedAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, openSound, 1f, 0.6f);
		}
		else if (value < 0) {
			isOpen = false;
			print ("CloseContainer!!!");
			stickKeyRenderScript.ToggleRenderers(false);
			containerAnimation.CrossFade("CloseContainer", 0.4f);
			// Stopping the coroutine keeps a cancelled opening from setting fullyOpen later.
			StopCoroutine("OpenCoroutine");

			// Restarts the bob phase: sin(5)/4 + 1.2 is about 0.96, close to the 0.95 height
			// OpenCoroutine moves the stick to.
			sineTime = 5f;
			fullyOpen = false;

			if (linkedAudioSource != null && linkedAudioSource.clip == openSound)
				linkedAudioSource.Stop();
			linkedAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, closeSound, 1f, 0.6f);
		}
	}

	public void ShowHideStick(bool value) {
		// Also keeps containsStick in step, so Save and Update see the change.
		stickTransform.gameObject.SetActive(value);
		containsStick = value;
	}

	public void PlayGrabStickSound() {
		SoundManager.instance.Play3DSound(transform.position, grabStickSound, 1f, 0.2f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
	}

	///<summary>
	///Called from grab detector object script. It tells this script on what it has to listen to.
	///</summary>
	public void TriggerSendMessage() {
		for(int a = 0; a < listenerObjects.Length; a++)
			listenerObjects[a].SendMessage(funktionNames[a], 1);
	} 

	IEnumerator OpenCoroutine() {
		float t = 0f;
		while (t <= 1f) {
			t += Time.deltaTime / 2f;
			// Each frame lerps from the current pose with a factor rising to 1 over about 2
			// seconds, so the last pass reaches identity rotation and height 0.95 exactly.
			StickParentTransform.localRotation  = Quaternion.Lerp(StickParentTransform.localRotation, Quaternion.identity, Mathf.SmoothStep(0f, 1f,  t));
			StickParentTransform.localPosition  = Vector3.Lerp(StickParentTransform.localPosition, new Vector3(0f, 0.95f, 0f), Mathf.SmoothStep(0f, 1f,  t));
			yield return null;   // Wait for next frame
		}

		yield return new WaitForSeconds(2f);
		fullyOpen = true; //after animation and sine is ready
	}

	void Update() {
		//only rotate while the container is closed and holds the stick
		if (containsStick && !isOpen) {
			// The stick turns 60 degrees per second and bobs between heights 0.95 and 1.45.
			sineTime += Time.deltaTime;
			StickParentTransform.Rotate(Vector3.up * Time.deltaTime * 60);
			StickParentTransform.localPosition = new Vector3(0f, Mathf.Sin(sineTime) / 4f + 1.2f, 0f);
		}
	}

	void OnDrawGizmos() {
		for (int a = 0; a < listenerObjects.Length; a++) {
			if (listenerObjects[a] != null) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, listenerObjects[a].transform.position);
			}
		}
	}
}
