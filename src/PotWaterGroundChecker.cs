/*
 * At start, casts a ray down against the mask. If it hits an object tagged WaterDropTrigger, it
 * sends that object the hit point.
 */
using UnityEngine;

public class PotWaterGroundChecker : MonoBehaviour {

	public LayerMask checkLayerMask;

	void Start() {
		// The ray starts 1.5 units up and is 2 long, so it reaches 0.5 below the pivot.
		Vector3 pos = transform.position + new Vector3(0f, 1.5f, 0f);
		RaycastHit hit;
		if (Physics.Raycast(pos, Vector3.down, out hit, 2f, checkLayerMask)) {
			if (hit.transform.gameObject.tag == "WaterDropTrigger") {
				print("found water drop spot");
				Debug.DrawRay(pos, Vector3.down, Color.blue, 2f, false);
				hit.transform.gameObject.SendMessage("PotWaterDropMessageTrigger", hit.point, SendMessageOptions.DontRequireReceiver);
			}
			else {
				Debug.DrawRay(pos, Vector3.down, Color.red, 2f, false);
			}
		}
	}
}
