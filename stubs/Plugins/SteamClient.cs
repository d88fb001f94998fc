// Stand-in for the Steam client's user stats, as the game's achievement manager reports to it: no network and no
// account. It records each achievement set, the stats' values and how often stats were stored, for tests to read back.
using System.Collections.Generic;

namespace Steamworks {

	public static class SteamUserStats {
		static readonly List<string> achievementsSet = new List<string>();
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();

		// Every SetAchievement call's name, in order (a repeat is listed again).
		public static IReadOnlyList<string> AchievementsSet { get { return achievementsSet; } }
		// Each stat's current value.
		public static IReadOnlyDictionary<string, int> Stats { get { return stats; } }
		// How many times StoreStats was called.
		public static int StoreCount { get; private set; }

		public static bool SetAchievement(string name) {
			if (string.IsNullOrEmpty(name)) return false;
			achievementsSet.Add(name);
			return true;
		}

		public static bool SetStat(string name, int value) {
			if (string.IsNullOrEmpty(name)) return false;
			stats[name] = value;
			return true;
		}

		// A stat never set reads 0, as a stat the game defines but has not changed yet.
		public static bool GetStat(string name, out int value) {
			value = 0;
			if (string.IsNullOrEmpty(name)) return false;
			stats.TryGetValue(name, out value);
			return true;
		}

		public static bool StoreStats() { StoreCount++; return true; }

		// Forgets everything recorded (for tests).
		public static void Reset() { achievementsSet.Clear(); stats.Clear(); StoreCount = 0; }
	}
}
