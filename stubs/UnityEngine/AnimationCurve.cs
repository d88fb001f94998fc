// Stand-in for Unity's AnimationCurve (UnityEngine), for running the game's scripts headless on .NET.
using System.Collections.Generic;

namespace UnityEngine {

	public class AnimationCurve {
		class Key { public float time, value, inTangent, outTangent; public bool auto; }

		readonly List<Key> keys = new List<Key>();

		public AnimationCurve() { }

		// Adds a key with smooth tangents; returns its index, or -1 if a key already sits at that time.
		public int AddKey(float time, float value) { return Insert(new Key { time = time, value = value, auto = true }); }

		int Insert(Key k) {
			int i = 0;
			while (i < keys.Count && keys[i].time < k.time) i++;
			if (i < keys.Count && keys[i].time == k.time) return -1;
			keys.Insert(i, k);
			for (int j = 0; j < keys.Count; j++) if (keys[j].auto) Smooth(j);
			return i;
		}

		// Smooth tangent: the slope between the neighbours; an end key takes the slope to its one neighbour.
		void Smooth(int i) {
			int a = i > 0 ? i - 1 : i, b = i < keys.Count - 1 ? i + 1 : i;
			float slope = a == b ? 0f : (keys[b].value - keys[a].value) / (keys[b].time - keys[a].time);
			keys[i].inTangent = keys[i].outTangent = slope;
		}

		// Cubic Hermite between keys; held at the end values outside them; 0 with no keys.
		public float Evaluate(float time) {
			int n = keys.Count;
			if (n == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[n - 1].time) return keys[n - 1].value;
			int i = 0;
			while (keys[i + 1].time < time) i++;
			Key k0 = keys[i], k1 = keys[i + 1];
			float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
