/*
 * Each frame, moves this object to the point where a ray from the main camera hits, under a touch
 * or under the held left mouse button. Touch input takes precedence over the mouse.
 */
using UnityEngine;

public class PlayerNavigation : MonoBehaviour {

	void Update () {
		RaycastHit hit;
		
		if (Input.touchCount > 0) {
			// With several touches, each hit overwrites the previous one, so the highest-index
			// touch that hits decides the position.
			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				if (Physics.Raycast(ray, out hit)) {
					transform.position = hit.point;
				}
			}
		}
		else if (Input.GetMouseButton(0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit)) {
				transform.position = hit.point;
			}
		}
	}
}
