/*
 * Debug control for the global time scale, by keys U, J and N or matching buttons; the label shows
 * the tracked value.
 */
using UnityEngine;

public class DebugTime : MonoBehaviour {

	private float newTimeScale = 1f;


	private void Update () {
        if( Input.GetKeyDown( KeyCode.U ) ){
            SpeedUp();
        }
        else if( Input.GetKeyDown( KeyCode.J ) ) {
            SpeedDown();
        }
        else if ( Input.GetKeyDown( KeyCode.N ) ) {
            NormalSpeed();
        }
    }


    private void OnGUI () {
        if ( GUI.Button( new Rect( Screen.width-200, 10, 130, 50 ), "Speed Up (u)" ) ) {
            SpeedUp();
        }
        if ( GUI.Button( new Rect( Screen.width-200, 70, 130, 50 ), "Speed Down (j)" ) ) {
            SpeedDown();
        }
        if ( GUI.Button( new Rect( Screen.width-200, 130, 130, 50 ), "Normal Speed (n)" ) ) {
            NormalSpeed();
        }

        GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 400, 30 ), "Game speed = " + newTimeScale.ToString() );
    }


    private void SpeedUp () {
        // No upper bound; each press adds 0.25.
        newTimeScale += 0.25f;

        Time.timeScale = newTimeScale;
    }


    private void SpeedDown () {
        newTimeScale -= 0.25f;
        // Keeps time running: from 0.25 a step gives 0, which becomes 0.1, and from 0.1 it stays
        // 0.1.
        if( newTimeScale <= 0 ){
            newTimeScale = 0.1f;
        }

        Time.timeScale = newTimeScale;
    }


    private void NormalSpeed () {
        newTimeScale = 1f;

        Time.timeScale = 1f;
    }
}
