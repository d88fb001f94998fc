/*
 * Drives a pit elevator. Once started, it resets the stick key to its start spot, waits 8.5
 * seconds, switches lights and cord to their on state, and plays ElevatorUp with the key parented
 * to the joint. After the animation the key returns to the carry group and the nav ground replaces
 * the obstacle. Awake makes a copy of the cord using offMaterial for the off state, and
 * SetPuzzleOnOffObjects shows one of each on/off pair.
 */
using UnityEngine;
using System.Collections;

public class PitElevator : MonoBehaviour {

	public bool puzzleDone;

	public Transform carryStickKeyTransform;
	public Transform stickKeyStartTransform;

	public Transform elevatorShadowCollider;
	public Transform elevatorJoint;
	public Transform carryObjectsGroup;

	public Transform elevatorNavGround;
	public Transform elevatorNavObsacle;

	public Transform onLight;
	public Transform offLight;

	public Material offMaterial;

	public GameObject outCord;
	private GameObject outCordInstance;

	public Animation elevatorAnimation;

	public AudioClip elevatorUpSound;

	void Awake() {
		// The copy shares the original's parent and pose, so swapping their active states looks
		// like the same cord changing material.
		outCordInstance = Instantiate(outCord, outCord.transform.position, outCord.transform.rotation) as GameObject;
		outCordInstance.transform.parent = outCord.transform.parent;
		outCordInstance.GetComponent<Renderer>().material = offMaterial;
		// A cord that already scrolls its UVs passes that to the copy, and the off copy keeps still.
		if (outCordInstance.GetComponent<ScrollingUVs>() != null) {
			outCordInstance.GetComponent<ScrollingUVs>().enabled = false;
		}
		if (outCord.GetComponent<ScrollingUVs>() == null) {
			outCord.AddComponent<ScrollingUVs>();
		}
	}

	private void Save(string saveId) {
		ES2.Save(puzzleDone, saveId + "puzzleDone");
	}

	private void Load(string saveId) {
		if (ES2.Exists(saveId + "puzzleDone")) {
			puzzleDone = ES2.Load<bool>(saveId + "puzzleDone");
		}
	}

	private void OnDeserialized() {
		if (puzzleDone) {
			SetPuzzleOnOffObjects(true);
			elevatorAnimation.Play("ElevatorUp");
			// Setting normalizedTime to 1 after Play jumps the animation to its end, so a loaded
			// done state shows the elevator already up.
			elevatorAnimation["ElevatorUp"].normalizedTime = 1f;
			carryStickKeyTransform.GetComponent<Collider>().enabled = true;
		} else {
			SetPuzzleOnOffObjects(false);
			carryStickKeyTransform.GetComponent<Collider>().enabled = false;
		}
	}

	void StartElevator() {
		if (!puzzleDone) {
			puzzleDone = true;
			StartCoroutine(ElevatorCoroutine());
		}
	}

	void SetPuzzleOnOffObjects(bool isOn) {
		elevatorNavGround.gameObject.SetActive(isOn);
		elevatorNavObsacle.gameObject.SetActive(!isOn);
		onLight.gameObject.SetActive(isOn);
		offLight.gameObject.SetActive(!isOn);
		outCord.SetActive(isOn);
		outCordInstance.SetActive(!isOn);
		elevatorShadowCollider.gameObject.SetActive(false);
	}
	
	IEnumerator ElevatorCoroutine() {
		elevatorShadowCollider.gameObject.SetActive(true);
		carryStickKeyTransform.position = stickKeyStartTransform.position;
		carryStickKeyTransform.GetComponent<Collider>().enabled = true;
		yield return new WaitForSeconds(8.5f);
		outCord.SetActive(true);
		outCordInstance.SetActive(false);
		onLight.gameObject.SetActive(true);
		offLight.gameObject.SetActive(false);
		carryStickKeyTransform.parent = elevatorJoint;
		elevatorAnimation.Play("ElevatorUp");
		SoundManager.instance.Play3DSound (transform.position, elevatorUpSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);

		// Waiting the clip length plus 0.1 seconds lets the animation finish before the key is
		// unparented from the joint.
		yield return new WaitForSeconds(elevatorAnimation["ElevatorUp"].length + 0.1f);
		carryStickKeyTransform.parent = carryObjectsGroup;

		elevatorNavGround.gameObject.SetActive(true);
		elevatorNavObsacle.gameObject.SetActive(false);
		elevatorShadowCollider.gameObject.SetActive(false);

		print("Elevator framme"); 
	}
}
