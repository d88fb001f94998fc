/*
 * Once activated, plays a sound and, after two seconds, raises a mouth-piece carry object to this
 * object's position over about six seconds. At the same time it sinks two keys 0.9 units below
 * where they stand. Only puzzleIsDone is saved. OnDeserialized either places the keys, already
 * sunk, at their drop spots with colliders off, or keeps the mouth piece's collider off until
 * completion.
 */
using UnityEngine;
using System.Collections;

public class EyeStatueMouthPiecePuzzle : MonoBehaviour {

	public bool puzzleIsDone;

	public Transform eyeStatueKey1;
	public Transform eyeStatueKey2;
	public Transform eyeStatueKey1DropSpot;
	public Transform eyeStatueKey2DropSpot;
	public Transform mouthPieceCarryObject;
	Vector3 downOffset = new Vector3(0, -0.9f, 0);

	public AnimationCurve downAnimationCurve;
	public AnimationCurve upAnimationCurve;

	public ParticleSystem dustPS;
	public AudioClip puzzleDoneSound;

	void Save (string saveId) {
		ES2.Save(puzzleIsDone, saveId + "puzzleIsDone");
	}
	
	void Load (string saveId) {
		if(ES2.Exists(saveId + "puzzleIsDone")) {
			puzzleIsDone = ES2.Load<bool>(saveId + "puzzleIsDone");
		}
	}

	void OnDeserialized () {
		if(puzzleIsDone == true) {
			// After loading, the keys are placed relative to their drop spots, not to their
			// current positions.
			eyeStatueKey1.position = eyeStatueKey1DropSpot.position + downOffset;
			eyeStatueKey2.position = eyeStatueKey2DropSpot.position + downOffset;
			eyeStatueKey1.rotation = eyeStatueKey1DropSpot.rotation;
			eyeStatueKey2.rotation = eyeStatueKey2DropSpot.rotation;

			eyeStatueKey1.GetComponent<Collider>().enabled = false;
			eyeStatueKey2.GetComponent<Collider>().enabled = false;
		}
		else {
			mouthPieceCarryObject.GetComponent<Collider>().enabled = false;
		}
	}

	void ActivatePuzzle (int value) {
		// Any positive value activates the puzzle.
		if(value > 0) {
			// Setting the flag before the animation means a save taken during it already records
			// completion.
			puzzleIsDone = true;
			StartCoroutine(LerpCoroutine());
		}
	}

	IEnumerator LerpCoroutine () {
		SoundManager.instance.PlayDelayed3DSound (transform.position, puzzleDoneSound, 1, 1, 1, SoundManager.AudioMixerGroupType.fxSounds);
		yield return new WaitForSeconds(2);
		// The mouth piece's collider comes on as it starts to rise.
		mouthPieceCarryObject.GetComponent<Collider>().enabled = true;
		dustPS.Play();

		float t = 0;
		// Start positions are taken after the two-second wait, so the lerp starts from wherever
		// the objects are at that moment.
		Vector3 startPos = mouthPieceCarryObject.position;
		Vector3 eyeStatueKey1StartPos = eyeStatueKey1.position;
		Vector3 eyeStatueKey1EndPos = eyeStatueKey1.position + downOffset;
		Vector3 eyeStatueKey2StartPos = eyeStatueKey2.position;
		Vector3 eyeStatueKey2EndPos = eyeStatueKey2.position + downOffset;
		while(t <= 1) {
			// Dividing by 6 spreads the movement over about six seconds.
			t += Time.deltaTime/6f;
			// The same t drives both curves, the up curve for the mouth piece and the down curve
			// for the keys.
			mouthPieceCarryObject.position = Vector3.Lerp(startPos, transform.position, upAnimationCurve.Evaluate(t));
			eyeStatueKey1.position = Vector3.Lerp(eyeStatueKey1StartPos, eyeStatueKey1EndPos, downAnimationCurve.Evaluate(t));
			eyeStatueKey2.position = Vector3.Lerp(eyeStatueKey2StartPos, eyeStatueKey2EndPos, downAnimationCurve.Evaluate(t));
			yield return null;
		}
		eyeStatueKey1.GetComponent<Collider>().enabled = false;
		eyeStatueKey2.GetComponent<Collider>().enabled = false;
	}
}
