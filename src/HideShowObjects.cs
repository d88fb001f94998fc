/*
 * Shows the on group for value 1 and the off group for -1. Any other value changes nothing.
 */
using UnityEngine;

public class HideShowObjects : MonoBehaviour {

	public GameObject onGroup;
	public GameObject offGroup;

	void PuzzleProgress(int value) {
		if (value == 1) {
			onGroup.SetActive(true);
			offGroup.SetActive(false);
		}
		else if (value == -1) {
			onGroup.SetActive(false);
			offGroup.SetActive(true);
		}
	}
}
