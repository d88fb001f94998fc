/*
 * Draws an editor icon, named after gizmoTexture plus .png, at position plus offset when a texture
 * is set.
 */
using UnityEngine;

public class DebugDrawGizmoIcon : MonoBehaviour {

	public Texture2D gizmoTexture;
	public Vector3 offset = new Vector3(0, 0, 0);

	void OnDrawGizmos() {
		if (gizmoTexture != null) {
			Gizmos.DrawIcon(transform.position + offset, (gizmoTexture.name).ToString() +".png", true);
		}
	}
	
}
