using UnityEngine;

/// <summary>
/// Draws a frustum for every grandchild transform, tilted 45 degrees down, to preview the cinematic
/// cameras.
/// </summary>
public class ShowEndCinematicSiquenceTransforms : MonoBehaviour {

    public bool displayHelpGizmos = true;


	private void OnDrawGizmos () {
        if( displayHelpGizmos ){
        	Gizmos.color = Color.blue;
        
        	foreach( Transform t1 in transform ){
        		foreach( Transform t2 in t1.transform ){
        			Gizmos.matrix = Matrix4x4.TRS( t2.position, t2.rotation * Quaternion.Euler( 45, 0, 0 ), Vector3.one );
        			// The matrix already places the frustum at the grandchild, so its centre is the
        			// origin. The grandchild's x scale times 7 sets the field of view shown.
        			Gizmos.DrawFrustum( Vector3.zero, t2.localScale.x*7, 5, 0.01f, 1.5f );
        		}
        	}
        }
	}
}
