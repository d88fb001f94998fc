/*
 * Space toggles the in-game GUI group, which is hidden by moving it 100 units up and shown by
 * returning it to its local origin; the state is shown as a label.
 */
using UnityEngine;

public class DebugHideInGameGUI : MonoBehaviour {

    public UnityEngine.Transform guiGroup;

	/// <summary>
	/// True means the GUI is shown.
	/// </summary>
	private bool showGui = true;


    private void Update () {
        if ( Input.GetKeyDown( KeyCode.Space ) ) {
            // Each press flips the state, so the GUI starts shown and the first press hides it.
            SetTo( !showGui );
        }
    }


	private void OnGUI () {
        GUI.Label( new Rect( Screen.width / 2 - 100, Screen.height - 100, 250, 30 ), "Press space to toggle" );

        if( showGui ){
            GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "GUI = ON" );
        }
        else{
            GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "GUI = OFF" );
        }
    }


    private void SetTo ( bool value ) {
        showGui = value;


        if( !showGui ){
		    guiGroup.localPosition = new Vector3( 0, 100, 0 );
        }
		else{		    
            guiGroup.localPosition = Vector3.zero;
        }
    }
}
