/*
 * Opens a door when a running count of reported element changes reaches PuzzleElements, and closes
 * it again whenever the count moves away from that value. Awake looks up the DoorAnimation and
 * NavObstacle children of doorObject.
 */
using UnityEngine;

public class DoorPuzzle : MonoBehaviour {

	public GameObject doorObject;

	GameObject doorAnimationObject;
	Animation doorAnimationObjectAnimation;
	GameObject doorNavObsacle;

	public int PuzzleElements;
	int PuzzleElementsDone;
	bool doorIsOpen;

	void Awake () {
		doorAnimationObject = doorObject.transform.FindChild("DoorAnimation").gameObject;
		doorNavObsacle = doorObject.transform.FindChild("NavObstacle").gameObject;
		doorAnimationObjectAnimation = doorAnimationObject.GetComponent<Animation>();
	}

	void PuzzleProgress (int elementStatus) {
		// The value is added as it is, so callers send +1 or -1. With PuzzleElements 3, the counts
		// 1, 2 and 3 open the door, and a later -1 back to 2 closes it.
		PuzzleElementsDone += elementStatus;
		print("Active Buttons = " + PuzzleElementsDone);

		if(!doorIsOpen && PuzzleElementsDone == PuzzleElements) {
			print("open door");
			// The nav obstacle is off while the door is open, so agents can path through it.
			doorNavObsacle.SetActive(false);
			doorAnimationObjectAnimation.CrossFade("DoorOpen", 0.2f);
			doorIsOpen = true;
		}
		if(doorIsOpen && PuzzleElementsDone != PuzzleElements) {
			print("close door");
			doorNavObsacle.SetActive(true);
			doorAnimationObjectAnimation.CrossFade("DoorClose", 0.2f);
			doorIsOpen = false;
		}
	}
}
