/*
 * Turns player trigger entry into an int message for each listener's function at the same index,
 * and optionally does the same for exit. In the editor it also draws lines to the listeners.
 */
using UnityEngine;

public class OnCollisionTrigger : MonoBehaviour {

	public bool sendMessageOnTriggerExit;
	public GameObject[] listenerObject;
	public string[] funktionName;
	public bool drawDebugLine = true;
	public int valueToSend = 1;

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player") {
			SendMessageToListeners(valueToSend);
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.gameObject.tag == "Player" && sendMessageOnTriggerExit) {
			// Exit sends the negated value, so a receiver that adds up values returns to its
			// earlier count.
			SendMessageToListeners(-valueToSend);
		}
	}

	void SendMessageToListeners(int value) {
		for (int i = 0; i < listenerObject.Length; i++) {
			listenerObject[i].SendMessage(funktionName[i], value);
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = new Color(0.7f, 1f, 0.7f);
		// Lines are drawn only in the editor, and empty listener slots are skipped.
		if (listenerObject.Length > 0 && drawDebugLine) {
			for (int i = 0; i < listenerObject.Length; i++) {
				if (listenerObject[i] != null) {
					Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
				}
            }
		}
	}
}
