/*
 * Damage plays a hit sound at this object with a random 0.9–1.1 argument and marks the creature as
 * a foe with the shared detector; Talk marks it as a friend.
 */
using UnityEngine;

public class BatteryRobotTalkAndSmackLogic : MonoBehaviour {

	public AudioClip robotHitSound;



	void Damage () {

		print("hit battery robot");

		SoundManager.instance.Play3DSound(transform.position, robotHitSound, Random.Range(0.9f, 1.1f), 1f, SoundManager.AudioMixerGroupType.fxSounds);

		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFoe(transform);
	}


	void Talk () {

		print("talk to battery robot");

		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFriend(transform);
	}

}
