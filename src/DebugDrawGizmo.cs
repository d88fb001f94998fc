/*
 * Draws a solid gizmoColor sphere of radius size at this object's position.
 */
using UnityEngine;

public class DebugDrawGizmo : MonoBehaviour {

	public float size = 1;
	public Color gizmoColor = Color.yellow;

	void OnDrawGizmos() {
		Gizmos.color = gizmoColor;
		Gizmos.DrawSphere(transform.position, size);
	}

}
