/*
 * Debug control that changes the game camera's rotation and zoom lerp speeds together, from keys
 * or on-screen buttons, and shows the current values. The speeds are tracked in local fields, and
 * every change is written from those fields to the camera. The next step therefore starts from
 * these fields, not from whatever the camera currently holds.
 */
using UnityEngine;

public class DebugGameCameraRotationSpeed : MonoBehaviour {

    public GameCamera gameCameraScript;

    private float currentRotSpeed;
    private float currentZoomSpeed;
    private float defaultRotSpeed = 15f;
    private float defaultZoomSpeed = 20f;


    private void Start () {
        currentRotSpeed = defaultRotSpeed;
        currentZoomSpeed = defaultZoomSpeed;
    }


    /// <summary>
    /// Only one key is handled per frame; U wins over J, N and Space.
    /// </summary>
    private void Update () {
        if ( Input.GetKeyDown( KeyCode.U ) ) {
            AddToRotSpeed( 0.5f );
        }
        else if ( Input.GetKeyDown( KeyCode.J ) ) {
            AddToRotSpeed( -0.5f );
        }
        else if ( Input.GetKeyDown( KeyCode.N ) ) {
            SetToDefault();
        }
        else if ( Input.GetKeyDown( KeyCode.Space ) ) {
            SetToValue( 1f );
        }
    }


    private void OnGUI () {
        if ( GUI.Button( new Rect( Screen.width - 300, 10, 230, 30 ), "SPEED UP (u)" ) ) {
            AddToRotSpeed( 0.5f );
        }

        if ( GUI.Button( new Rect( Screen.width - 300, 70, 200, 30 ), "SLOW DOWN (j)" ) ) {
            AddToRotSpeed( -0.5f );
        }

        if ( GUI.Button( new Rect( Screen.width - 300, 130, 200, 30 ), "SET DEFAULT SPEED (n)" ) ) {
            SetToDefault();
        }

        if ( GUI.Button( new Rect( Screen.width - 300, 190, 200, 30 ), "SET TO SLOW (space)" ) ) {
            SetToValue( 1f );
        }

        // Reads the speeds back from the camera, so the label shows what the camera holds.
        GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 250, 30 ), "Rotation speed = " + gameCameraScript.cameraRotationLerpSpeed.ToString() + "  Zoom speed = " + gameCameraScript.cameraZoomLerpSpeed.ToString() );
    }


    /// <summary>
    /// Rotation and zoom move by the same step and are clamped to 0.01..300 each; at 0.3, a step of
    /// -0.5 gives -0.2, which clamps to 0.01.
    /// </summary>
    private void AddToRotSpeed ( float value ) {
        currentRotSpeed += value;
        currentRotSpeed = Mathf.Clamp( currentRotSpeed, 0.01f, 300 );
        gameCameraScript.cameraRotationLerpSpeed = currentRotSpeed;

        currentZoomSpeed += value;
        currentZoomSpeed = Mathf.Clamp( currentZoomSpeed, 0.01f, 300 );
        gameCameraScript.cameraZoomLerpSpeed = currentZoomSpeed;
    }

    /// <summary>
    /// The current values are reset with the camera, so the next step continues from the defaults.
    /// </summary>
    private void SetToDefault () {
        currentRotSpeed = defaultRotSpeed;
        currentZoomSpeed = defaultZoomSpeed;
        gameCameraScript.cameraRotationLerpSpeed = defaultRotSpeed;
        gameCameraScript.cameraZoomLerpSpeed = defaultZoomSpeed;
    }


    /// <summary>
    /// Space and its button use this with 1, giving both speeds the same value.
    /// </summary>
    private void SetToValue ( float value ) {
        currentRotSpeed = value;
        currentZoomSpeed = value;
        gameCameraScript.cameraRotationLerpSpeed = currentRotSpeed;
        gameCameraScript.cameraZoomLerpSpeed = currentZoomSpeed;
    }
}
