/*
 * Forwards a floor button's progress value to the linked puzzle and, for positive values, plays a
 * sound chosen by that puzzle's done count.
 */
using UnityEngine;

public class MimicPuzzleFloorButton : MonoBehaviour {
	
	public PuzzleLink puzzleLinkScript;
	
	public AudioClip[] progressAudioClip;
	
	private string messageToSend = "PuzzleProgress";
	
	void PuzzleProgress(int value) {
		puzzleLinkScript.gameObject.SendMessage(messageToSend, value);
		if (value > 0) {
			// The index is PuzzleElementsDone minus one, clamped to the array: with three clips a
			// count of 5 plays clip 2 and a count of 0 plays clip 0.
			SoundManager.instance.Play3DSound (transform.position, progressAudioClip[Mathf.Clamp(puzzleLinkScript.PuzzleElementsDone-1 ,0 , progressAudioClip.Length-1)], 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.black;
		
		if (puzzleLinkScript != null) {
			Gizmos.DrawLine (transform.position, puzzleLinkScript.gameObject.transform.position);
		}
	}
}
