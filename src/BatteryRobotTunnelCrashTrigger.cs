using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatteryRobotTunnelCrashTrigger : MonoBehaviour {

	//reference to Battery Robot Script
	public BatteryRobot batteryRobotScript;

	//check if player has scrape item
	public PlayerInfoHolder playerInfoScript;

	//reference to scre birds stuff
	public Transform scareBirdsStart;
	public Transform scareBirdsEnd;
	public Transform scareBirdsTransform;



	//array of objects (hooks) to activate
	public GameObject[] listenerObject;

	//array of messages to send to the objects (hooks)
	public string[] funktionName;

	//set once the crash is on its way, so entering again during its wait does nothing
	bool hasTriggered;


	void TriggerEntered () {

		// Only fires between the first tunnel dig and the crash, and only while the player holds
		// the stick item.
		if(batteryRobotScript.puzzle1Done && batteryRobotScript.puzzle2Done && !batteryRobotScript.puzzle3Done && !hasTriggered) {
			if(playerInfoScript.hasStickItem) {
				hasTriggered = true;
				StartCoroutine(TriggerCoroutine());
			}
		}
	}


	IEnumerator TriggerCoroutine () {
		
		//broadcast funktioncall to all objects (hooks)
		for(int i = 0; i < listenerObject.Length; i++) {

			// listenerObject and funktionName are paired by index; funktionName must be at least
			// as long as listenerObject.
			listenerObject[i].SendMessage(funktionName[i], 1);

		}

		StartCoroutine(ScareBirdsCoroutine());

		yield return new WaitForSeconds(3);
		// Marks puzzle 3 done and switches the world to the crashed state 3 seconds after the
		// hooks fire.
		batteryRobotScript.TriggerTunnelDig2();
	}


	IEnumerator ScareBirdsCoroutine () {

		// Birds appear 6 seconds after the trigger, 3 seconds after the crash state is set.
		yield return new WaitForSeconds(6);

		scareBirdsTransform.gameObject.SetActive(true);

		float t = 0f;

		while(t <= 1) {
			// Dividing by 0.1 makes the birds cross from start to end in about a tenth of a
			// second.
			t += Time.deltaTime / 0.1f;
			scareBirdsTransform.localPosition = Vector3.Lerp(scareBirdsStart.localPosition, scareBirdsEnd.localPosition, t);
			yield return null;
		}
		scareBirdsTransform.gameObject.SetActive(false);

	}

	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "PuzzleGizmo.png", true);

		Gizmos.color = Color.green;

		for(int i = 0; i < listenerObject.Length; i++) {
			if(listenerObject[i] != null) {
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}
	}


}
