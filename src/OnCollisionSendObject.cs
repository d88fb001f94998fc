/*
 * When an object with the set tag enters, calls each listener's function at the same index,
 * passing it the entering object.
 */
using UnityEngine;

public class OnCollisionSendObject : MonoBehaviour {

	public GameObject[] listenerObject;
	public string[] funktionName;
	public string collidingObjectTag = "Player";

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == collidingObjectTag) {
			for (int i = 0; i < listenerObject.Length; i++) {
				listenerObject[i].SendMessage(funktionName[i], other.gameObject);
			}
		}
	}
}
