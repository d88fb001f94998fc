/*
 * Space toggles the system mouse cursor's visibility and shows the current state as a label; the
 * cursor counts as shown until the first press.
 */
using UnityEngine;

public class DebugHideMouseCursor : MonoBehaviour {

    private bool showCursor = true;


    private void Update () {
        if ( Input.GetKeyDown( KeyCode.Space ) ) {
            SetTo( !showCursor );
        }
    }


    private void OnGUI () {
        GUI.Label( new Rect( Screen.width / 2 - 100, Screen.height - 100, 250, 30 ), "Press space to toggle" );

        if ( showCursor ){
            GUI.Label( new Rect( Screen.width / 2 - 100, Screen.height - 50, 250, 30 ), "Mouse cursor = ON" );
        }
        else{
            GUI.Label( new Rect( Screen.width / 2 - 100, Screen.height - 50, 250, 30 ), "Mouse cursor = OFF" );
        }
    }


    private void SetTo ( bool value ) {
        showCursor = value;

        Cursor.visible = showCursor;
    }
}
