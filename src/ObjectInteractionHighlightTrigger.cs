/*
 * Reacts to colliders entering this trigger by sorting them into three kinds. When
 * sendHighlightMessageToObjects is set, it attaches a highlight marker to the object and sends it
 * a message carrying the player's transform. Objects far from the player also make the player look
 * at them.
 */
using UnityEngine;

public class ObjectInteractionHighlightTrigger : MonoBehaviour {
	public NavPlayer navPlayerScript;
	public LayerMask interactionLayerMask;
	public bool sendHighlightMessageToObjects = false;
	string messageString = "InteractionHighlightTrigger";

	void OnTriggerEnter (Collider other) {
		// CarryObject-tagged objects need no layer check. Other objects must be in
		// interactionLayerMask: StandingButton-tagged ones get type 2 and the rest get type 0.
		if(other.tag == "CarryObject") {
			TriggerObjectInteractionHighlight(other.gameObject, 1);
		} else if (other.tag == "StandingButton" && IsInLayerMask(other.transform, interactionLayerMask)) {
			TriggerObjectInteractionHighlight(other.gameObject, 2);
		}else if(IsInLayerMask(other.transform, interactionLayerMask)){
			TriggerObjectInteractionHighlight(other.gameObject, 0);
		}
	}

	void TriggerObjectInteractionHighlight(GameObject objectToCall, int objectType) {
		if(sendHighlightMessageToObjects) {
			var objectTest = objectToCall.GetComponent<HighlightObjectSpawner>();
			// A spawner is added only the first time, so its offset is fixed on first entry. For
			// example, a box collider with size.y 1 gives a height of 1.5.
			if(objectTest == null) {
				Vector3 offsetVector = Vector3.zero;
				if(objectType == 1) {
					BoxCollider objectColl = objectToCall.GetComponent<BoxCollider>();
					if(objectColl != null) {
						offsetVector = new Vector3(0,objectColl.size.y + 0.5f,0);
					} else {
						offsetVector = new Vector3(0, 1.5f,0);
					}
				} else if(objectType == 2) {
					offsetVector = new Vector3(0, 2.3f, 1.0f);
				} else {
					offsetVector = new Vector3(0, 0.5f, 0);
				}

				HighlightObjectSpawner highlightScript = objectToCall.AddComponent<HighlightObjectSpawner>();
				highlightScript.highlightOffset = offsetVector;
			}

			objectToCall.SendMessage(messageString, navPlayerScript.transform, SendMessageOptions.DontRequireReceiver);
		}

		float distanceDiff = (Vector3.Distance(objectToCall.transform.position, navPlayerScript.transform.position));
		// This runs whether or not messages are sent, and the look point is 1 unit above the
		// object's pivot.
		if(distanceDiff > 3.0f) {
			navPlayerScript.LookHere(objectToCall.transform.position + new Vector3(0, 1.0f, 0), 1.0f, false);
		}
	}

	bool IsInLayerMask(Transform myTransform, LayerMask myLayerMask) {
		// Shifting 1 by the object's layer gives that layer's bit; layer 8, for example, tests the
		// bit worth 256.
		return ((myLayerMask.value & (1 << myTransform.gameObject.layer)) > 0);
	}
}
