using UnityEngine;

/// <summary>
/// Debug toggle that hides the in-game GUI by moving its group.
/// </summary>
public class DebugHideInGameGUI : MonoBehaviour {

    public UnityEngine.Transform guiGroup;

	/// <summary>
	/// True means the GUI is shown; the name reads inverted.
	/// </summary>
	private bool toggleOff = true;


    private void Update () {
        if ( Input.GetKeyDown( KeyCode.Space ) ) {
            SetTo( !toggleOff );
        }
    }


	private void OnGUI () {
        GUI.Label( new Rect( Screen.width / 2 - 100, Screen.height - 100, 250, 30 ), "Press space to toggle" );

        if( toggleOff ){
            GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "GUI = ON" );
        }
        else{
            GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "GUI = OFF" );
        }
    }


    private void SetTo ( bool value ) {
        toggleOff = value;


        // When hidden the group is moved 100 units up instead of being deactivated.
        if( !toggleOff ){
		    guiGroup.localPosition = new Vector3( 0, 100, 0 );
        }
		else{		    
            guiGroup.localPosition = Vector3.zero;
        }
    }
}
