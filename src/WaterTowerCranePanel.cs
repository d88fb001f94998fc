/*
 * Turns a crane and a bridge between fixed angles, one panel press at a time, and saves the panel
 * position. ButtonInput advances a three-step cycle, changes one target angle and starts
 * RotateCocoutine, which eases both groups toward the current targets. OnDeserialized snaps them
 * into place after a load, deriving craneRot from panelCraneIsRight.
 */
using UnityEngine;
using ES2Types;
using System.Collections;

public class WaterTowerCranePanel : MonoBehaviour {
	public int panelState;
	public bool panelCraneIsRight;
	public float bridgeRot;
	public float craneRot;
	public Transform craneRotGroup;
	public Transform bridgeRotGroup;

	public AudioClip turnSound;

	void Save(string saveId) {
		ES2.Save(panelState, saveId+"panelState");
		ES2.Save(panelCraneIsRight, saveId+"panelCraneIsRight");
		ES2.Save(bridgeRot, saveId+"bridgeRot");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "panelState"))
			panelState = ES2.Load<int>(saveId + "panelState");
		if (ES2.Exists(saveId + "panelCraneIsRight"))
			panelCraneIsRight = ES2.Load<bool>(saveId + "panelCraneIsRight");
		if (ES2.Exists(saveId + "bridgeRot"))
			bridgeRot = ES2.Load<float>(saveId + "bridgeRot");
	}

	void OnDeserialized() {
		craneRot = panelCraneIsRight  ? 180 : 0;
		craneRotGroup.localRotation = Quaternion.Euler(0f, craneRot, 0f);
		bridgeRotGroup.localRotation = Quaternion.Euler(0f, bridgeRot, 0f);
	}

	private void ButtonInput() {
		print ("water tower panel action");
		// Cycle from 0: a press gives 1 (bridge to 0°), the next gives 2 (crane flips between 0°
		// and 180°), and the next gives 0 (bridge to 90°).
		panelState = ++panelState % 3;

		switch (panelState) {
		case 0:
			bridgeRot = 90f;
			break;
		case 1:	
			bridgeRot = 0f;
			break;
		case 2:	
			panelCraneIsRight = !panelCraneIsRight;
			craneRot = panelCraneIsRight  ? 180 : 0;
			break;
		default:
			break;
		}

		StartCoroutine(RotateCocoutine(1f));
	}

	IEnumerator RotateCocoutine(float seconds) {
		SoundManager.instance.Play3DSound(transform.position, turnSound, 1f, 0.5f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		float t = 0f;
		// The targets are read every frame, so overlapping rotations from quick presses all head
		// for the newest angles.
		while (t <= 1f) {
			t += Time.deltaTime / seconds;
			craneRotGroup.localRotation = Quaternion.Lerp(craneRotGroup.localRotation, Quaternion.Euler(0f, craneRot, 0f), Mathf.SmoothStep(0f, 1f,  t));
			bridgeRotGroup.localRotation = Quaternion.Lerp(bridgeRotGroup.localRotation, Quaternion.Euler(0f, bridgeRot, 0f), Mathf.SmoothStep(0f, 1f,  t));
			yield return null;   // Wait for next frame
		}
	}
}
