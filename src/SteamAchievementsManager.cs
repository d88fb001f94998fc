/*
 * Keeps a received flag for each achievement and forwards achievements and integer stats to the
 * Steamworks user stats API. Awake publishes the component through the static instance. If the
 * inspector left the array empty, Awake builds one entry per enum value in declaration order.
 * SetAchievement and SetStat both end in StoreStats, which either stores at once or starts a
 * coroutine that waits for the given delay. Each delayed call starts its own coroutine, so several
 * pending stores can run at the same time.
 */
using UnityEngine;
using System.Collections;
using Steamworks;

/// <summary>
/// Reports achievements and stats to Steam. Each achievement is reported once; the stats are stored
/// now or after a delay.
/// </summary>
public class SteamAchievementsManager : MonoBehaviour {

	// LONG_DISTANCE_TRAVELED must stay at index 6 (NavPlayer reads achivements[6]).
	public enum SteamAchievements {GAME_FINISHED, EGG_THIEF, HIDDEN_FOREST_FOUND, WORLD_EXPLORED, ALL_CREATURES_FRIENDS, ALL_CREATURES_FOES, LONG_DISTANCE_TRAVELED}
	/// <summary>
	/// The enum names are sent as the Steam API names through ToString, so renaming a value changes
	/// the name sent.
	/// </summary>
	public enum SteamStats {stick_hits, fuel}

	[System.Serializable]
	public class Achievement {
		public SteamAchievements achievementID;
		public bool received;
	}

	// One entry per achievement, in enum order.
	public Achievement[] achivements;

	public static SteamAchievementsManager instance;

	void Awake () {
		instance = this;

		if (achivements == null || achivements.Length == 0) {
			SteamAchievements[] ids = (SteamAchievements[])System.Enum.GetValues(typeof(SteamAchievements));
			achivements = new Achievement[ids.Length];
			for (int i = 0; i < ids.Length; i++) {
				achivements[i] = new Achievement();
				achivements[i].achievementID = ids[i];
			}
		}
	}

	/// <summary>
	/// Matches by achievementID rather than by index. An ID with no entry is logged and nothing is
	/// sent.
	/// </summary>
	public void SetAchievement (SteamAchievements achievement, bool storeStatsDirectly, float storeStatsDelay = 0) {
		for (int i = 0; i < achivements.Length; i++) {
			if (achivements[i].achievementID == achievement) {
				// A second call for the same achievement does nothing.
				if (achivements[i].received) {
					return;
				}
				achivements[i].received = true;
				SteamUserStats.SetAchievement(achievement.ToString());
				print("Steam achievement <color=lime>" + achievement + "</color>");
				StoreStats(storeStatsDirectly, storeStatsDelay);
				return;
			}
		}
		print("<color=red>Steam achievement " + achievement + " is not in the achivements array</color>");
	}

	/// <summary>
	/// increment may be negative. For example, a stored 5 with increment -2 sends 3.
	/// </summary>
	public void SetStat (SteamStats stat, int increment, bool storeStatsDirectly, float storeStatsDelay) {
		int value;
		// If GetStat reports failure, counting starts at 0, so an increment of 3 sends 3.
		if (!SteamUserStats.GetStat(stat.ToString(), out value)) {
			value = 0;
		}
		value += increment;
		SteamUserStats.SetStat(stat.ToString(), value);
		print("Steam stat <color=lime>" + stat + "</color> = " + value);
		StoreStats(storeStatsDirectly, storeStatsDelay);
	}

	void StoreStats (bool storeStatsDirectly, float storeStatsDelay) {
		if (storeStatsDirectly) {
			SteamUserStats.StoreStats();
		} else {
			StartCoroutine(StoreStatsDelayed(storeStatsDelay));
		}
	}

	IEnumerator StoreStatsDelayed (float delay) {
		// WaitForSeconds counts scaled game time, so the store waits longer while Time.timeScale
		// is below 1.
		yield return new WaitForSeconds(delay);
		SteamUserStats.StoreStats();
	}
}
