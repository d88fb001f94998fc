// Stand-in for Unity's Gradient (UnityEngine), for running the game's scripts headless on .NET.
using System;

namespace UnityEngine {

	public class Gradient {
		// Colour keys (rgb) and alpha keys, each sorted by time in 0..1. A new gradient is opaque white.
		Color[] colors = { Color.white, Color.white };
		float[] colorTimes = { 0f, 1f };
		float[] alphas = { 1f, 1f };
		float[] alphaTimes = { 0f, 1f };

		// Colour keys whose alpha also gives the alpha keys at the same times.
		internal void SetKeys(Color[] keyColors, float[] times) {
			float[] a = new float[keyColors.Length];
			for (int i = 0; i < a.Length; i++) a[i] = keyColors[i].a;
			SetKeys(keyColors, times, a, (float[])times.Clone());
		}

		internal void SetKeys(Color[] keyColors, float[] keyColorTimes, float[] keyAlphas, float[] keyAlphaTimes) {
			colors = (Color[])keyColors.Clone(); colorTimes = (float[])keyColorTimes.Clone();
			alphas = (float[])keyAlphas.Clone(); alphaTimes = (float[])keyAlphaTimes.Clone();
			Array.Sort((float[])colorTimes.Clone(), colors);
			Array.Sort(colorTimes);
			Array.Sort((float[])alphaTimes.Clone(), alphas);
			Array.Sort(alphaTimes);
		}

		public Color Evaluate(float time) {
			time = Mathf.Clamp01(time);
			Color c = Color.white;
			int i; float t;
			if (Find(colorTimes, time, out i, out t)) c = Color.Lerp(colors[i], colors[i + 1], t);
			else if (colors.Length > 0) c = colors[i];
			c.a = 1f;
			if (Find(alphaTimes, time, out i, out t)) c.a = Mathf.Lerp(alphas[i], alphas[i + 1], t);
			else if (alphas.Length > 0) c.a = alphas[i];
			return c;
		}

		// True when time lies between keys i and i+1 (t the fraction); false with i the key to hold.
		static bool Find(float[] times, float time, out int i, out float t) {
			t = 0f;
			int n = times.Length;
			if (n == 0 || time <= times[0]) { i = 0; return false; }
			if (time >= times[n - 1]) { i = n - 1; return false; }
			i = 0;
			while (times[i + 1] < time) i++;
			float span = times[i + 1] - times[i];
			t = span > 0f ? (time - times[i]) / span : 0f;
			return true;
		}
	}
}
