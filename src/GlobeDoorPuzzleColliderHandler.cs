/*
 * Keeps a saved done flag for the globe door puzzle. TurnOnCollider sets it and, like loading a
 * done state, enables the carry object's collider and removes the place blocker.
 */
using UnityEngine;

public class GlobeDoorPuzzleColliderHandler : MonoBehaviour {

	public bool puzzleDone;

	public Collider carryObjectCollider;
	public Transform globeDoorPlaceBlocker;

	private void Save(string saveId) {
		ES2.Save(puzzleDone, saveId + "puzzleDone");		
	}
	
	private void Load(string saveId) {
		if (ES2.Exists(saveId + "puzzleDone")) {
			puzzleDone = ES2.Load<bool>(saveId + "puzzleDone");
		}
	}

	private void OnDeserialized() {
		if (puzzleDone) {
			carryObjectCollider.enabled = true;
			globeDoorPlaceBlocker.gameObject.SetActive(false);
		} else {
			carryObjectCollider.enabled = false;
			globeDoorPlaceBlocker.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// There is no check of puzzleDone here, so repeat calls just reapply the same state.
	/// </summary>
	void TurnOnCollider() {
		puzzleDone = true;
		carryObjectCollider.enabled = true;
		globeDoorPlaceBlocker.gameObject.SetActive(false);
	}
}
