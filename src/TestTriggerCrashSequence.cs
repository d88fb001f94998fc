using UnityEngine;

/// <summary>
/// A button that calls the crashing ship's crash sequence directly, for testing.
/// </summary>
public class TestTriggerCrashSequence : MonoBehaviour {

    public CrashingShip crashingShipScript;

	private void OnGUI () {
        if ( GUI.Button( new Rect( Screen.width / 2, 10, 200, 50 ), "Trigger Crash Sequence" ) ) {
            crashingShipScript.RunCrachSequence();
        }
	}
}
