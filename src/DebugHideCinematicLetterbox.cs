/*
 * Hides or shows the cinematic letterbox by moving its group 100 units up instead of deactivating
 * it, switched by one on-screen button.
 */
using UnityEngine;

public class DebugHideCinematicLetterbox : MonoBehaviour {

	private bool toggleOff;
	public UnityEngine.Transform letterBoxGroup;

	
	private void OnGUI () {
		if( !toggleOff ){
			if ( GUI.Button( new Rect( Screen.width-200, 10, 100, 50 ), "Toggle Off" ) ) {
				// The flag is set before the call because ToggleLetterOnOff reads it to choose the
				// position.
				toggleOff = true;
				ToggleLetterOnOff();
			}
			
			GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "Letterbox mode = ON" );
		}
		else{
			if ( GUI.Button( new Rect( Screen.width-200, 10, 100, 50 ), "Toggle On" ) ) {
				toggleOff = false;
				ToggleLetterOnOff();
			}
			
			GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "Letterbox mode = OFF" );
		}
	}


	private void ToggleLetterOnOff () {
		if( toggleOff ){
			letterBoxGroup.localPosition = new Vector3( 0, 100, 0 );
		}
		else{
			letterBoxGroup.localPosition = Vector3.zero;
		}
	}
}
