/*
 * Runs a raft puzzle. A trigger completes it only after RaftHasTank has reported the tank aboard;
 * it then tells a receiver and floats the raft from its start to its end transform with the tank
 * parented to it. The done flag is saved, and on load the raft is either placed at the end or left
 * at the start with bubbles playing. ForceDoneTriggerEntered cuts a running float short and leaves
 * the same end state the coroutine would.
 */
using UnityEngine;
using System.Collections;

public class GasTankRaftPuzzle : MonoBehaviour {

	public bool puzzleDone;
	private bool raftHasTank;

	public Transform carryObjectsGroup;
	public Transform gasTankCarryObject;
	public Transform raftGroup;
	public Transform raftStartTransform;
	public Transform raftEndTransform;

	public Transform raftStartCollisionGround;
	public Transform raftEndCollisionGround;

	public AnimationCurve floatAnimationCurve;

	public Transform raftShadowColliderTransform;

	public Transform puzzleDoneMessageReciever;
	public string puzzleDoneMessage;


	public ParticleSystem bubblesPS;
	public AudioClip loosingSound;
	public AudioSource bubblesAudioSource;
	public float bubblesVolume = 1f;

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
			ActivateRaftCollisionGrounds(false, true);
			raftGroup.position = raftEndTransform.position;
			raftGroup.rotation = raftEndTransform.rotation;
		} else {
			ActivateRaftCollisionGrounds (true, false);
			bubblesPS.Play();
		}
	}

	void TriggerEntered() {
		if (!puzzleDone && raftHasTank) {
			puzzleDone = true;
			puzzleDoneMessageReciever.gameObject.SendMessage(puzzleDoneMessage, 1);
			StartCoroutine("RaftFloatCoroutine");
		}
	}

	void ForceDoneTriggerEntered() {
		if (puzzleDone) {
			StopCoroutine("RaftFloatCoroutine");
			bubblesPS.Stop();

			raftGroup.position = raftEndTransform.position;
			raftGroup.rotation = raftEndTransform.rotation;
			gasTankCarryObject.parent = carryObjectsGroup;
			gasTankCarryObject.GetComponent<Collider>().enabled = true;
			raftShadowColliderTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Positive values mark the tank as aboard and negative ones as removed; zero leaves the flag
	/// as it is.
	/// </summary>
	void RaftHasTank(int value) {
		if (value > 0) {
			raftHasTank = true;
		}
		else if (value < 0) {
			raftHasTank = false;
		}
	}


	IEnumerator RaftFloatCoroutine() {
		ActivateRaftCollisionGrounds(false, true);
		raftShadowColliderTransform.gameObject.SetActive(true);
		gasTankCarryObject.GetComponent<Collider>().enabled = false;
		gasTankCarryObject.parent = raftGroup;

		// The float waits three seconds after the tank is attached, then plays the sound and
		// starts the bubble fade alongside the movement.
		yield return new WaitForSeconds(3f);

		SoundManager.instance.Play3DSound (transform.position, loosingSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		StartCoroutine(StartBubblesSoundCoroutine());
		
		float t = 0;
		while (t <= 1) {
			// Dividing by 50 makes the crossing last about 50 seconds; position follows
			// floatAnimationCurve while rotation eases with SmoothStep.
			t += Time.deltaTime / 50f;
			raftGroup.position = Vector3.Lerp(raftStartTransform.position, raftEndTransform.position, floatAnimationCurve.Evaluate(t));
			raftGroup.rotation = Quaternion.Lerp(raftStartTransform.rotation, raftEndTransform.rotation, Mathf.SmoothStep(0,1,t));

			yield return null;
		}

		gasTankCarryObject.parent = carryObjectsGroup;
		gasTankCarryObject.GetComponent<Collider>().enabled = true;
		raftShadowColliderTransform.gameObject.SetActive(false);

	}



	/// <summary>
	/// Each end shows either its marker transform or its collision ground, never both: passing true
	/// activates the ground and hides the marker.
	/// </summary>
	void ActivateRaftCollisionGrounds(bool isStartActive, bool isEndActive) {
		raftStartTransform.gameObject.SetActive(!isStartActive);
		raftStartCollisionGround.gameObject.SetActive(isStartActive);

		raftEndTransform.gameObject.SetActive(!isEndActive);
		raftEndCollisionGround.gameObject.SetActive(isEndActive);
	}

	IEnumerator StartBubblesSoundCoroutine() {
		bubblesAudioSource.Play();

		// Bubble volume rises to bubblesVolume over half a second, holds for eight seconds and
		// falls to zero over four before the source stops.
		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / 0.5f;
			bubblesAudioSource.volume = Mathf.Lerp(0f, bubblesVolume, t);
			yield return null;
		}

		yield return new WaitForSeconds(8);

		t = 0;
		while (t <= 1) {
			t += Time.deltaTime / 4f;
			bubblesAudioSource.volume = Mathf.Lerp(bubblesVolume, 0, t);

			yield return null;
		}

		bubblesAudioSource.Stop();
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.green;

		if (puzzleDoneMessageReciever != null) {
			Gizmos.DrawLine (transform.position, puzzleDoneMessageReciever.position);
		}
	}


}
