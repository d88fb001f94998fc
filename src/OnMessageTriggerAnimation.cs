/*
 * Plays an on or off animation according to the sign of an int message, with an optional delayed
 * 3D sound. The last value is saved so a load can restore the end pose. Save and Load use a key
 * built from saveId, and OnDeserialized jumps the matching clip straight to its last frame without
 * sound.
 */
using UnityEngine;

public class OnMessageTriggerAnimation : MonoBehaviour {

	[HideInInspector]
	public int lastMessageInt;
	public bool triggerOn = true;
	public bool triggerOff = true;
	public Animation animationObject;
	public string onAnimationName = "On animation name here";
	public string offAnimationName = "Off animation name here";
	public AudioClip triggerOnSound;
	public AudioClip triggerOffSound;
	public float onSoundDelay;
	public float offSoundDelay;
	public float soundVolume = 1f;


	//save & load
	void Save(string saveId) {
		ES2.Save(lastMessageInt, saveId + "lastMessageInt");
	}

	void Load(string saveId) {
		if (ES2.Exists(saveId + "lastMessageInt")) {
			lastMessageInt = ES2.Load<int>(saveId + "lastMessageInt");
		}
	}

	void OnDeserialized() {
		if (lastMessageInt != 0 && animationObject != null) {
			if (lastMessageInt > 0 && triggerOn) {
				animationObject.Play(onAnimationName);
				// A normalizedTime of 1 places the clip at its end, so restored state looks
				// finished at once.
				animationObject[onAnimationName].normalizedTime = 1f;
			}
			else if (lastMessageInt < 0 && triggerOff) {
				animationObject.Play(offAnimationName);
				animationObject[offAnimationName].normalizedTime = 1f;
			}
		}
	}


	void Trigger(int messageInt) {
		// The value is stored even when that direction is disabled or no animation is assigned, so
		// a later save keeps it.
		lastMessageInt = messageInt;
		if (animationObject != null) {
			if (lastMessageInt > 0 && triggerOn) {
				animationObject.Play(onAnimationName);
				if (triggerOnSound != null) {
					SoundManager.instance.PlayDelayed3DSound(transform.position, triggerOnSound, 1f, soundVolume, onSoundDelay, SoundManager.AudioMixerGroupType.fxSounds);
				}

			}
			else if (lastMessageInt < 0 && triggerOff) {
				animationObject.Play(offAnimationName);
				if (triggerOffSound != null) {
					SoundManager.instance.PlayDelayed3DSound(transform.position, triggerOffSound, 1f, soundVolume, offSoundDelay, SoundManager.AudioMixerGroupType.fxSounds);
				}
			}
		}
		else {
			print("<color=red>No Animation Object Assigned!</color>");
		}
	}
}
