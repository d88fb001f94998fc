using UnityEngine;

public class SteamAchievmentWorldExplorerDetector : MonoBehaviour {

	//reference to achievment enum
	public SteamAchievementsManager.SteamAchievements achivement;

	//has triggers that track which world locations were visited
	public bool[] locationsVisited;



	/// <summary>
	/// Locations are stored as one bool array under a single key; the array length in the save
	/// replaces the inspector length on load.
	/// </summary>
	void Save (string saveId) {

		ES2.Save(locationsVisited, saveId + "achievementsLocationsVisited");
	}


	void Load (string saveId) {

		if(ES2.Exists(saveId + "achievementsLocationsVisited")) {
			locationsVisited = ES2.LoadArray<bool>(saveId + "achievementsLocationsVisited");
		}
	}


	/// <summary>
	/// Invoked by message with a location index; an index outside the array is only logged, yet the
	/// all-visited check still runs.
	/// </summary>
	void TriggerWorldLocationVisited(int value) {

		if(value >= 0 && value < locationsVisited.Length) {
			locationsVisited[value] = true;
		} else {
			print ("<color=red>Location message int is outside of the locationsVisited array length</color>");
		}

		//check to see if all have been visited
		if(AllLocationsVisited()) {
			// Storing stats directly with no delay, so the unlock is pushed at once.
			SteamAchievementsManager.instance.SetAchievement(achivement, true, 0);
		}
	}


	/// <summary>
	/// An empty array counts as fully explored and returns true.
	/// </summary>
	bool AllLocationsVisited() {

		bool worldWasExplored = true;

		//check to see if all locationsVisited elements are set to true, then set the achievment
		for(int i = 0; i < locationsVisited.Length; i++) {

			if(locationsVisited[i] == false) {

				worldWasExplored = false;
				break;
			}
		}

		return worldWasExplored;
	}


}
