/*
 * Takes a water drop point, moves the optional target there, and sends 1 to each listener's
 * function at the same index.
 */
using UnityEngine;

public class PotWaterMessageReceiver : MonoBehaviour {

	public Transform objectToMove;
	public GameObject[] listenerObject;
	public string[] funktionName;

	void PotWaterDropMessageTrigger(Vector3 waterDropPos) {
		if (objectToMove != null) {
			objectToMove.position = waterDropPos;
		}
		for (int i = 0; i < listenerObject.Length; i++) {
			// With DontRequireReceiver, a listener that lacks the function is skipped without an
			// error.
			listenerObject[i].SendMessage(funktionName[i], 1, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDrawGizmos() {
		for (int i = 0; i < listenerObject.Length; i++) {
			if (listenerObject[i] != null) {
				Gizmos.color = Color.blue;
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}
	}
}
