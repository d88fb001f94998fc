/*
 * Relays messages sent to this object to the EggCreature on EggCreatureObject: Destroy and Damage
 * count as stick hits, Damage also marks a foe, Talk marks a friend, and Sway does nothing.
 */
using UnityEngine;

public class EggCreatureHitLogic : MonoBehaviour {

	public GameObject EggCreatureObject;
	EggCreature eggCreatureScrip;

	// Use this for initialization
	void Awake () {
		eggCreatureScrip = EggCreatureObject.GetComponent<EggCreature>();
	}
	
	void Destroy(){
		eggCreatureScrip.HitWithStick();
	}

	void Damage(int damage){
		eggCreatureScrip.HitWithStick();
		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFoe(transform);
	}
	
	void Talk(){
		eggCreatureScrip.PlayerTalksToMe();
		SteamAchievmentFriendFoeDetector.instance.SetCreatureAsFriend(transform);
	}
	
	void Sway() {
	}
}
