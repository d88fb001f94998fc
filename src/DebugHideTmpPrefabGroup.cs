/*
 * Deactivates its own object in Awake when the flag is set.
 */
using UnityEngine;

public class DebugHideTmpPrefabGroup : MonoBehaviour {

    public bool debugHideOnStart = true;


	private void Awake () {
        if( debugHideOnStart ){
            transform.gameObject.SetActive( false );
        }
	}
}
