/*
 * Relays the player's talk and stick damage to SeedBagMurmel and records this creature as friend
 * or foe accordingly.
 */
using UnityEngine;

public class TalkToSeedBagMurmel : MonoBehaviour {
	public SeedBagMurmel seedBagMurmelScript;

	//Talk action
	void Talk(Transform playerTransform) {
		seedBagMurmelScript.TalkToPlayer();

		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFriend(transform);
	}

	void Damage() {
		print ("damage to murmel");
		seedBagMurmelScript.HitByStick();

		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFoe(transform);
	}
}
