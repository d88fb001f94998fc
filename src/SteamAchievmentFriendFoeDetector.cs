using UnityEngine;

public class SteamAchievmentFriendFoeDetector : MonoBehaviour {

	//reference to achievment enums
	public SteamAchievementsManager.SteamAchievements friendAchivement = SteamAchievementsManager.SteamAchievements.ALL_CREATURES_FRIENDS;
	public SteamAchievementsManager.SteamAchievements foeAchivement = SteamAchievementsManager.SteamAchievements.ALL_CREATURES_FOES;

	//the creatures to befriend or hit
	public Transform[] creatures;

	//each creature's latest standing
	private bool[] creaturesFriend = new bool[0];
	private bool[] creaturesFoe = new bool[0];

	public static SteamAchievmentFriendFoeDetector instance;



	void Awake () {
		instance = this;
	}


	void Save (string saveId) {

		ES2.Save(creaturesFriend, saveId + "achievementsCreaturesFriend");
		ES2.Save(creaturesFoe, saveId + "achievementsCreaturesFoe");
	}


	void Load (string saveId) {

		if(ES2.Exists(saveId + "achievementsCreaturesFriend")) {
			creaturesFriend = ES2.LoadArray<bool>(saveId + "achievementsCreaturesFriend");
		}
		if(ES2.Exists(saveId + "achievementsCreaturesFoe")) {
			creaturesFoe = ES2.LoadArray<bool>(saveId + "achievementsCreaturesFoe");
		}
	}


	public void SetCreatureAsFriend(Transform creature) {

		SetCreatureStanding(creature, true);
	}


	public void SetCreatureAsFoe(Transform creature) {

		SetCreatureStanding(creature, false);
	}


	/// <summary>
	/// A creature that is not in the list is only logged.
	/// </summary>
	void SetCreatureStanding(Transform creature, bool friend) {

		int index = System.Array.IndexOf(creatures, creature);
		if(index < 0) {
			print ("<color=red>" + creature.name + " is not in the creatures array</color>");
			return;
		}

		//the standings follow the creatures array length (a loaded save may differ)
		if(creaturesFriend.Length != creatures.Length) {
			System.Array.Resize(ref creaturesFriend, creatures.Length);
		}
		if(creaturesFoe.Length != creatures.Length) {
			System.Array.Resize(ref creaturesFoe, creatures.Length);
		}

		creaturesFriend[index] = friend;
		creaturesFoe[index] = !friend;

		//check to see if all are friends, or all are foes
		if(AllSet(creaturesFriend)) {
			SteamAchievementsManager.instance.SetAchievement(friendAchivement, true, 0);
		}
		if(AllSet(creaturesFoe)) {
			SteamAchievementsManager.instance.SetAchievement(foeAchivement, true, 0);
		}
	}


	bool AllSet(bool[] standings) {

		for(int i = 0; i < standings.Length; i++) {

			if(standings[i] == false) {
				return false;
			}
		}

		return true;
	}


}
