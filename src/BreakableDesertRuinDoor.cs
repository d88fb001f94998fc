/*
 * Counts hits on a closed door and opens it on the third, driving the door animation, blocking
 * collider, obstacle object, sounds and the SeedBagMurmel reaction. Damage is the entry point:
 * each call adds one hit and tells SeedBagMurmel.DoorHit whether the door opened. On opening,
 * SmackOpenDoor messages the listeners. Only DoorIsOpen is saved, and OnDeserialized rebuilds the
 * opened state from it.
 */
using ES2Types;
using UnityEngine;

public class BreakableDesertRuinDoor : MonoBehaviour {
	public bool DoorIsOpen;
	public Collider objectCollider;
	public Transform obstaclesTransform;
	public Animation doorAnimation;
	public SeedBagMurmel seedBagMurmelScript;
	public GameObject[] listenerObject;
	public string[] funktionName;

	//sounds
	public AudioClip smackOpenDoorSound;
	public AudioClip smackDoorSound;
	public AudioClip murmelSmackReact1;
	public AudioClip murmelSmackReact2;

	/// <summary>
	/// Not saved, so a door reloaded while closed starts again from zero hits.
	/// </summary>
	int currentHitCount;
	int maxNumberOfHits = 3;

	void Save(string saveId) {
		ES2.Save(DoorIsOpen, saveId+"DoorIsOpen");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "DoorIsOpen"))
			DoorIsOpen = ES2.Load<bool>(saveId + "DoorIsOpen");
	}

	void OnDeserialized() {
		if (DoorIsOpen) {
			doorAnimation.Play("SmackOpen");
			// Setting normalizedTime to 1 jumps the clip to its last frame, so a loaded door shows
			// fully open without replaying the animation.
			doorAnimation["SmackOpen"].normalizedTime = 1;

			objectCollider.enabled = false;
			obstaclesTransform.gameObject.SetActive(false);
		}
	}

	void Damage(int damage) {
		// The damage amount is ignored and every call counts as one hit: hits 1 and 2 smack and
		// queue reaction clip 1 or 2, hit 3 opens, and later calls do nothing.
		if (!DoorIsOpen && currentHitCount < maxNumberOfHits) {

			currentHitCount++;

			if (currentHitCount == maxNumberOfHits) {
				DoorIsOpen = true;
				SmackOpenDoor();
				seedBagMurmelScript.DoorHit(true);
				SoundManager.instance.Play3DSound(transform.position, smackOpenDoorSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			} else {
				SmackDoor();
				seedBagMurmelScript.DoorHit(false);
				SoundManager.instance.Play3DSound(transform.position, smackDoorSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);

				if (currentHitCount == 1)
					SoundManager.instance.PlayDelayed3DSound(seedBagMurmelScript.transform.position, murmelSmackReact1, 1f, 1f, 0.5f, SoundManager.AudioMixerGroupType.fxSounds);
				else if (currentHitCount == 2)
					SoundManager.instance.PlayDelayed3DSound(seedBagMurmelScript.transform.position, murmelSmackReact2, 1f, 1f, 0.5f, SoundManager.AudioMixerGroupType.fxSounds);
			}
		}
	}

	void SmackDoor() {
		doorAnimation.Rewind("Smack");
		doorAnimation.Play("Smack");
	}

	void SmackOpenDoor() {
		doorAnimation.Play("SmackOpen");
		objectCollider.enabled = false;
		obstaclesTransform.gameObject.SetActive(false);
		// funktionName needs at least as many entries as listenerObject, matched by index.
		for (int a = 0; a < listenerObject.Length; a++)
			listenerObject[a].SendMessage(funktionName[a], 1);
	}

	void OnDrawGizmos() {
		for (int a = 0; a < listenerObject.Length; a++) {
			if (listenerObject[a] != null) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, listenerObject[a].transform.position);
			}
		}
	}
}
