/*
 * Collects the buttons group's direct children at wake-up. On a positive message value it sends
 * each one a reset message and plays the optional 2D sound.
 */
using UnityEngine;

public class ResetChildFloorButtons : MonoBehaviour {

	public Transform buttonsGroup;
	Transform[] buttons;
	int index;
	public AudioClip resetSound;

	void Awake() {
		//get child buttonths
		buttons = new Transform[buttonsGroup.transform.childCount];
		// The array is sized by childCount and filled in child order by counting index up from
		// zero.
		foreach (Transform childButton in buttonsGroup) {
			buttons[index] = childButton.transform;
			index++;
		}
	}

	void Reset(int messageValue) {
		if (messageValue > 0) {
			foreach (Transform button in buttons) {
				button.gameObject.SendMessage("ResetFloorButton", true);
			}
			if (resetSound != null) {
				SoundManager.instance.Play2DSound(resetSound, 1f, 1f);
			}
		}
	}

	void OnDrawGizmos() {

	}
}
