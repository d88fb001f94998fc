/*
 * Persists one puzzle-done flag and recolours two rock materials to match it. On load the colours
 * snap to their final state, while the first PuzzleProgress call fades them instead. The big rock
 * fades from black to white over one second; the small rock waits one second, then fades from
 * white to black over half a second.
 */
using UnityEngine;
using System.Collections;

public class FuseFallingRocksArtPimp : MonoBehaviour {

	public bool isPuzzleDone;

	public Renderer smallRockRenderer;
	public Renderer bigRockRenderer;


	private void Save(string saveId) {
		ES2.Save(isPuzzleDone, saveId + "isPuzzleDone");
	}

	private void Load(string saveId) {
		if (ES2.Exists(saveId + "isPuzzleDone")) {
			isPuzzleDone = ES2.Load<bool>(saveId + "isPuzzleDone");
		}
	}
	
	private void OnDeserialized() {
		if (isPuzzleDone) {
			smallRockRenderer.material.color = Color.black;
			// Only the material at index 1 is recoloured, so the big rock renderer needs at least
			// two materials.
			bigRockRenderer.materials[1].color = Color.white;
		} else {
			smallRockRenderer.material.color = Color.white;
			bigRockRenderer.materials[1].color = Color.black;
		}
	}
	

	private void PuzzleProgress() {
		if (!isPuzzleDone) {
			isPuzzleDone = true;
			
			StartCoroutine("BigRockCoroutine", 1f);
			StartCoroutine("SmallRockCoroutine", .5f);
		}
	}

	IEnumerator BigRockCoroutine(float duration) {
		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / duration;
			bigRockRenderer.materials[1].color = Color.Lerp(Color.black, Color.white, t);
			yield return null;
		}
	}

	IEnumerator SmallRockCoroutine(float duration) {
		yield return new WaitForSeconds(1f);

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / duration;
			smallRockRenderer.material.color = Color.Lerp(Color.white, Color.black, t);
			yield return null;
		}
	}
	
}
