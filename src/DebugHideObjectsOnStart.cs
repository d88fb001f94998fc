/*
 * Deactivates each listed object once when the scene starts.
 */
using UnityEngine;

public class DebugHideObjectsOnStart : MonoBehaviour {

    public GameObject[] objectsToHide;


    private void Start () {
        foreach( GameObject go in objectsToHide ){
            go.SetActive( false );
        }
    }
}
