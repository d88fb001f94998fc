using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BatteryRobotTunnelTrigger : MonoBehaviour {

	//reference to Pit Elevator Script, to check whether the elevetor is in the right position
	public PitElevator pitElevatorScript;

	//reference to Battery Robot Script
	public BatteryRobot batteryRobotScript;

	//reference to player transform for camera cinamatic and position
	public Transform playerTransform;
	public Transform cinematicTransform;

	//array of objects (hooks) to activate
	public GameObject[] listenerObjects;

	//array of messages to send to the objects (hooks)
	public string[] funktionNames;


	void TriggerEntered () {

		// Requires the pit elevator puzzle done and the robot awake, and fires only before the
		// first tunnel dig.
		if(pitElevatorScript.puzzleDone && batteryRobotScript.puzzle1Done && !batteryRobotScript.puzzle2Done) {

			print("Battery Robot Tunnel Dig Trigger");
			// Puts the cinematic point 12 units above the player for the camera.
			cinematicTransform.position = playerTransform.position + new Vector3(0, 12, 0);
			StartCoroutine(TriggerTunnelCoroutine());
		}

	}


	IEnumerator TriggerTunnelCoroutine () {

		//broadcast funktioncall to all objects (hooks)
		for(int i = 0; i < listenerObjects.Length; i++) {

			listenerObjects[i].SendMessage(funktionNames[i], 1);
		}

		yield return new WaitForSeconds(2);
		// Checked again after the wait because the trigger can be entered several times during the
		// 2 seconds.
		if(!batteryRobotScript.puzzle2Done) {
			batteryRobotScript.TriggerTunnelDig1();
		}
	}


	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "PuzzleGizmo.png", true);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, pitElevatorScript.transform.position);
		Gizmos.DrawLine(transform.position, batteryRobotScript.transform.position);

		for(int i = 0; i < listenerObjects.Length; i++) {
			Gizmos.DrawLine(transform.position, listenerObjects[i].transform.position);
		}
	}

}
