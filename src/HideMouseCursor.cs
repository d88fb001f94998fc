/*
 * Hides the system mouse cursor on any frame where it is visible.
 */
using UnityEngine;

public class HideMouseCursor : MonoBehaviour {

	void Update () {
		if(Cursor.visible == true){
			Cursor.visible = false;
		}
	}
}
