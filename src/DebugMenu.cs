/*
 * Debug menu that turns its child objects into selectable debug tools. Start collects and
 * deactivates every child. F1 opens or closes a list of buttons, one per child. Choosing a button
 * activates only that child and replaces the list with a Back button, and F2 toggles the hint text
 * shown while the menu is closed.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour {

    private bool showDebugMenu;
    private Transform[] debugScripTransforms;
    private Transform activeDebugScripTransform;
    private bool showDebugShortcutText = true;
    private bool enableDebugButtons = true;


	private void Start () {
        debugScripTransforms = new Transform[transform.childCount];
        for( int t = 0; t < transform.childCount; t++ ){
            debugScripTransforms[t] = transform.GetChild( t );
            debugScripTransforms[t].gameObject.SetActive( false );
        }
	}


    private void Update () {
        if( Input.GetKeyDown( KeyCode.F1 ) ){
            showDebugMenu = !showDebugMenu;

            if( !showDebugMenu ){
                // Closing deactivates every tool, but activeDebugScripTransform keeps the last
                // choice.
                ToggleDebugMenu( null );
            }
            else{
                if( enableDebugButtons ){
                    ToggleDebugMenu( null );
                }
                else{
                    // Reopening while a tool is selected brings that tool back instead of the
                    // button list.
                    ToggleDebugMenu( activeDebugScripTransform );
                }
            }
        }
        else if( Input.GetKeyDown( KeyCode.F2 ) ){
            showDebugShortcutText = !showDebugShortcutText;
        }
    }


    private void OnGUI () {
        if ( showDebugMenu ) {
            if( enableDebugButtons ){
                for ( int t = 0; t < debugScripTransforms.Length; t++ ) {
                    // Buttons stack 30 pixels apart, each 10 pixels wide per character of the
                    // child's name.
                    if ( GUI.Button( new Rect( 100, 10 * ( t * 3 ), debugScripTransforms[t].name.ToString().Length * 10, 30 ), debugScripTransforms[t].name.ToString() ) ) {
                        // activate the correct child for this transform
                        ToggleDebugMenu( debugScripTransforms[t] );
                        enableDebugButtons = false;
                    }
                }
            }
            else{
                if ( GUI.Button( new Rect( 100, 40, 40, 30 ), "Back" ) ) {
                    enableDebugButtons = true;
                    ToggleDebugMenu( null );
                }
            }
        }
        else{
            if( showDebugShortcutText ){
                GUI.Label( new Rect( Screen.width/2-50, 10, 300, 30 ), "Debug(F1), Hide Text(F2)" );
            }
        }
	}


    /// <summary>
    /// Activates the given child and deactivates all others; null deactivates all of them without
    /// clearing the remembered choice.
    /// </summary>
    private void ToggleDebugMenu ( Transform objectToSetActive ) {
        if ( objectToSetActive != null ) {
            activeDebugScripTransform = objectToSetActive;
        }

        for ( int t = 0; t < transform.childCount; t++ ) {
            if( ( objectToSetActive != null ) && ( debugScripTransforms[t].gameObject == objectToSetActive.gameObject ) ) {
                debugScripTransforms[t].gameObject.SetActive( true );
            }
            else{
                debugScripTransforms[t].gameObject.SetActive( false );
            }
        }
    }
}
