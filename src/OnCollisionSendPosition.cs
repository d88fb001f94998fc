/*
 * When an object with the set tag enters, sends its world position to each listener's function at
 * the same index.
 */
using UnityEngine;

public class OnCollisionSendPosition : MonoBehaviour {

	public GameObject[] listenerObject;
	public string[] funktionName;
	public string collidingObjectTag = "Player";
	Vector3 objectPosition;

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == collidingObjectTag) {
			objectPosition = other.transform.position;
			for (int i = 0; i < listenerObject.Length; i++) {
				listenerObject[i].SendMessage(funktionName[i], objectPosition);
			}
		}
	}
}
