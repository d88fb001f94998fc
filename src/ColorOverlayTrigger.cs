/*
 * Fades the shared WorldColorOverlay to colorSet when a Player-tagged collider enters this
 * trigger, and marks the zone in the editor with an icon and box.
 */
using UnityEngine;

public class ColorOverlayTrigger : MonoBehaviour {

	public WorldColorOverlay.ColorSet colorSet;

	void OnTriggerEnter (Collider other) {
		if (other.gameObject.tag == "Player") {
			WorldColorOverlay.instance.LerpToColorSet(colorSet);
		}
	}

	void OnDrawGizmos() {
		Gizmos.DrawIcon (transform.position + new Vector3(0, 1, 0), "LightZoneGizmo.png", true);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
	}

}
