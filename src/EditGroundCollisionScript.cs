/*
 * Prepares each direct child as ground collision. UpdateCollisionComponents moves each child to
 * the layer named collisionLayerName, adds a MeshCollider if it has none, logs each change, then
 * hides every child's renderer. ShowHideCollision toggles those renderers.
 */
using UnityEngine;

public class EditGroundCollisionScript : MonoBehaviour {

	public string collisionLayerName;

	public void ShowHideCollision(bool value) {
		foreach (Transform child in gameObject.transform) {
			child.GetComponent<Renderer>().enabled = value;
		}
	}

	public void UpdateCollisionComponents() {
		foreach (Transform child in gameObject.transform) {
			child.GetComponent<Renderer>().enabled = true;
			// Both values become single-bit masks, so comparing them matches comparing the layer
			// numbers.
			int currentLayer = 1 << child.gameObject.layer;
			int toLayer = 1 << LayerMask.NameToLayer(collisionLayerName);
			if (currentLayer != toLayer) {
				child.gameObject.layer = LayerMask.NameToLayer(collisionLayerName);
				print ("Set "+ child.gameObject.name +" to CollsionGround layer");
			}
			if (child.gameObject.transform.GetComponent<MeshCollider>() == null) {
				child.gameObject.AddComponent<MeshCollider>();
				print ("Add MeshCollider to "+ child.gameObject.name);
			}
			if (!child.gameObject.isStatic) {
				print ("Set ("+ child.gameObject.name +") to static");
			}
		}
		foreach (Transform child in gameObject.transform) {
			child.GetComponent<Renderer>().enabled = false;
		}
		print ("NAV MESH UPDATED SUCCESSFULLY!");
	}

}
