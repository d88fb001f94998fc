/*
 * Buttons that send PuzzleProgress messages to two puzzle objects, to jump straight to the
 * fix-ship or ending sequence.
 */
using UnityEngine;

public class DebugTriggerEndingSequence : MonoBehaviour {

    public Transform brokenShipPuzzleLink;
    public Transform endGamePuzzleLink;


	private void OnGUI () {
        if ( GUI.Button( new Rect( Screen.width / 2, 10, 200, 50 ), "Trigger Fix Ship Sequence" ) ) {
            // trigger puzzle success
            brokenShipPuzzleLink.gameObject.SendMessage( "PuzzleProgress", 5 );
        }

        if ( GUI.Button( new Rect( Screen.width / 2, 80, 200, 50 ), "Trigger Ending Sequence" ) ) {
            endGamePuzzleLink.gameObject.SendMessage( "PuzzleProgress", 1 );
        }
	}
}
