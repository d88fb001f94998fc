/*
 * Drains the water in this room once a completion message arrives, running a timed sequence of
 * sound, camera, particle, scale, position and colour changes. CompletePuzzle starts
 * doPuzzleStuff, which hands the longer changes to LerpManager and to the two fade coroutines.
 * After a load, OnDeserialized applies either the drained end values or the full-water setup.
 * puzzleComplete is the only saved field.
 */
using ES2Types;
using UnityEngine;

public class Room1WaterPuzzle : MonoBehaviour {
	public bool puzzleComplete;
	public GameObject waterObject;
	public GameObject waterChannel1;
	public OffMeshLink Ladder1Link;
	public OffMeshLink Ladder2Link;
	public Transform cinemathicCameraTransform;
	public Transform waterBottomGroundCollision;
	public Transform bottomPsGroup;
	public ParticleSystem horizontalStripesPS;
	public ParticleSystem verticalStripesPS;
	public ParticleSystem edgePS;
	public ParticleSystem ripplesPS;
	public Renderer waterRenderer;
	public Color endWaterColor;
	public AudioSource bigAudioSource;
	public AudioSource smallAudioSource;
	public AudioClip waterDrainSound;

	private Vector3 waterChannel1TargetSize = new Vector3(0.1f, 1f, 1f);
	private Vector3 waterObjectTargetPos = new Vector3(0f, -3.2f, 0f);

	void Save(string saveId) {
		ES2.Save(puzzleComplete, saveId + "puzzleComplete");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "puzzleComplete"))
			puzzleComplete = ES2.Load<bool>(saveId + "puzzleComplete");
	}

	void OnDeserialized() {
		if (puzzleComplete) {
			waterChannel1.transform.localScale = waterChannel1TargetSize;
			waterObject.transform.localPosition = waterObjectTargetPos;
			bottomPsGroup.localPosition = waterObjectTargetPos;
			Ladder1Link.activated = true;
			Ladder2Link.activated = true;
			ScaleDownParticles1();
			ScaleDownParticles2();
			waterRenderer.material.color = endWaterColor;
			smallAudioSource.Play();
		} else {
			// With full water the bottom ground collision stays off until the puzzle completes.
			waterBottomGroundCollision.gameObject.SetActive(false);
			waterRenderer.material.color = Color.white;
			bigAudioSource.Play();
		}
	}

	//ripple switch script sends all listener gameobjects this message
	void CompletePuzzle(int number) {
		// Non-positive numbers and repeated messages are ignored, so the sequence runs once.
		if (number > 0 && !puzzleComplete) {
			puzzleComplete = true;

			StartCoroutine(doPuzzleStuff());
		}
	}

	/// <summary>
	/// Timeline from the start: ladders and ground collision at once, and the drain sound at 4.5 s.
	/// At 5 s come the second particle change, a 4 s sound crossfade and the channel shrink. At 8 s
	/// the water and bottom particles sink over 5 s, and the colour fade begins 2 s later and lasts
	/// about 3 s.
	/// </summary>
	System.Collections.IEnumerator doPuzzleStuff() {
		SoundManager.instance.PlayDelayed3DSound(transform.position, waterDrainSound, 1f, 0.5f, 4.5f, SoundManager.AudioMixerGroupType.fxSounds);
		cinemathicCameraTransform.gameObject.SendMessage("StartCinematicCamera", 1);
		Ladder1Link.activated = true;
		Ladder2Link.activated = true;
		waterBottomGroundCollision.gameObject.SetActive(true);

		ScaleDownParticles1();

		yield return new WaitForSeconds(5f);

		ScaleDownParticles2();
		StartCoroutine(lerpToSmallWaterSoundCoroutine());
		LerpManager.instance.LerpVector3(waterChannel1.transform, Vector3.one, waterChannel1TargetSize, 4f, 1, LerpManager.instance.LerpLocalScale);

		yield return new WaitForSeconds(3f);

		LerpManager.instance.LerpVector3(waterObject.transform, Vector3.zero, waterObjectTargetPos, 5f, 1, LerpManager.instance.LerpLocalPosition);
		LerpManager.instance.LerpVector3(bottomPsGroup, Vector3.zero, waterObjectTargetPos, 5f, 1, LerpManager.instance.LerpLocalPosition);
		StartCoroutine(waterAlpaLerp());
	}

	private void ScaleDownParticles1() {
		horizontalStripesPS.transform.localScale = Vector3.zero;
		horizontalStripesPS.SetEmissionRate(0.5f, 1.5f);
	}

	private void ScaleDownParticles2() {
		edgePS.transform.localScale = new Vector3(0.3f, 1f, 1f);
		edgePS.SetEmissionRate(5f);

		verticalStripesPS.transform.localScale = Vector3.zero;
		verticalStripesPS.SetEmissionRate(2f);
		ripplesPS.startSize = 4f;
	}

	System.Collections.IEnumerator waterAlpaLerp() {
		yield return new WaitForSeconds(2f);

		float t = 0.0f;
		// t grows by deltaTime/3 per frame, so the fade takes about 3 seconds. On the last pass t
		// is just over 1 and SmoothStep clamps it, leaving exactly endWaterColor.
		while (t <= 1.0f) {
			t += Time.deltaTime / 3f;
			Color waterColor = Color.Lerp(Color.white, endWaterColor, Mathf.SmoothStep(0f, 1f, t));

			waterRenderer.material.color = waterColor;
			yield return null;   // Wait for next frame
		}
	}

	System.Collections.IEnumerator lerpToSmallWaterSoundCoroutine() {
		smallAudioSource.volume = 0f;
		smallAudioSource.Play();

		float t = 0.0f;
		// Mathf.Lerp clamps t, so after about 4 seconds the small source ends at volume 1 and the
		// big one at 0 before it is stopped.
		while (t <= 1.0f) {
			t += Time.deltaTime / 4f;
			smallAudioSource.volume = Mathf.Lerp(0f, 1f, t);
			bigAudioSource.volume = Mathf.Lerp(1f, 0f, t) ;
			yield return null;   // Wait for next frame
		}

		bigAudioSource.Stop();
	}
}
