using UnityEngine;

/// <summary>
/// Draws a yellow-by-default wireframe unit cube that follows this object's position, rotation and
/// scale.
/// </summary>
public class DrawBoxGizmo : MonoBehaviour {

    public Color gizmoColor = Color.yellow;


	private void OnDrawGizmos () {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = gizmoColor;
        Gizmos.DrawWireCube( Vector3.zero, Vector3.one );
	}
}
