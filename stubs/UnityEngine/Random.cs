// Stand-in for Unity's Random (UnityEngine), for running the game's scripts headless on .NET.
namespace UnityEngine {

	public static class Random {
		static System.Random rng = new System.Random();

		// The host sets a seed to make runs repeatable.
		internal static void Seed(int seed) { rng = new System.Random(seed); }

		// 0..1, both ends included.
		internal static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded; min when min == max; (max, min] when max < min.
		public static int Range(int min, int max) {
			if (min == max) return min;
			if (min < max) return (int)(min + rng.NextInt64((long)max - min));
			return (int)(min - rng.NextInt64((long)min - max));
		}
	}
}
