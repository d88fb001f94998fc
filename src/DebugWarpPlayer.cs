/*
 * Offers one button per child transform and warps the player to the chosen child's position and
 * yaw.
 */
using UnityEngine;

public class DebugWarpPlayer : MonoBehaviour {

    public NavPlayer navPlayerScript;
    private Transform[] spawnPoints;


	private void Start () {
	    spawnPoints = new Transform[transform.childCount];
	    for( int t = 0; t < transform.childCount; t++ ){
	        spawnPoints[t] = transform.GetChild( t );
        }
	}


    private void OnGUI () {
        for ( int t = 0; t < spawnPoints.Length; t++ ) {
            // Buttons are placed 30 pixels apart, 400 pixels from the right edge, and are 10
            // pixels wide per character of the name.
            if ( GUI.Button( new Rect( Screen.width-400, 10 * ( t * 3 ), spawnPoints[t].name.ToString().Length * 10, 30 ), spawnPoints[t].name.ToString() ) ) {
                WarpPlayer( spawnPoints[t] );
            }
        }
    }


    private void WarpPlayer ( Transform warpTransform ) {
        navPlayerScript.WarpPlayer( warpTransform.position, warpTransform.eulerAngles.y, true );
    }
}
