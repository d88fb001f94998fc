/*
 * Sets up the camera for a debug start. Awake hides the start marker and parents the camera group
 * under the camera objects group with zero local position and rotation. In debug mode it then
 * warps the player to the marker's position and yaw.
 */
using UnityEngine;
using System.Collections;

public class DebugPlayerStartPos : MonoBehaviour {

    public NavPlayer navPlayerScript;
    public Transform debugStartTransform;
    public Transform cameraGroup;
    public Transform cameraObjectsGroup;

    public bool debugMode = true;


	private void Awake () {
        debugStartTransform.gameObject.SetActive( false );

        cameraGroup.transform.parent = cameraObjectsGroup;
        cameraGroup.transform.localPosition = Vector3.zero;
        cameraGroup.transform.localRotation = Quaternion.identity;

        if( debugMode ){
            StartCoroutine( WarpCourutine() );
        }
    }


    private IEnumerator WarpCourutine () {
        // wait for the game camera script to move, to prevent from warping offset
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Only the yaw is used; the marker's pitch and roll are ignored.
        float yRoy = debugStartTransform.eulerAngles.y;

        navPlayerScript.WarpPlayer( debugStartTransform.position, yRoy, true );
    }
}
