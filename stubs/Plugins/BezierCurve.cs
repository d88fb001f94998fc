// Stand-in for a curve-editor plugin's curve component, as BezierWindTrail uses it: the object's children, in order,
// are the points the curve passes through; between them it bends smoothly (a Catmull-Rom spline, sampled finely).
// length is the curve's world arc length and GetPointAt(t) the world point at fraction t of it. Both follow the
// children's current positions.
using System.Collections.Generic;
using UnityEngine;

public class BezierCurve : MonoBehaviour {
	const int SamplesPerSegment = 32;

	// The world arc length of the curve (0 with fewer than two points).
	public float length {
		get {
			List<Vector3> samples = Samples();
			float total = 0f;
			for (int i = 1; i < samples.Count; i++) total += Vector3.Distance(samples[i - 1], samples[i]);
			return total;
		}
	}

	// The world point at fraction t (0..1, clamped) of the curve's length: the first point at 0, the last at 1 and over.
	public Vector3 GetPointAt(float t) {
		List<Vector3> samples = Samples();
		if (samples.Count == 0) return transform.position;
		if (samples.Count == 1 || t <= 0f) return samples[0];
		if (t >= 1f) return samples[samples.Count - 1];

		var cumulative = new float[samples.Count];
		for (int i = 1; i < samples.Count; i++) cumulative[i] = cumulative[i - 1] + Vector3.Distance(samples[i - 1], samples[i]);
		float target = t * cumulative[samples.Count - 1];
		for (int i = 1; i < samples.Count; i++) {
			if (cumulative[i] < target) continue;
			float span = cumulative[i] - cumulative[i - 1];
			return span <= 0f ? samples[i] : Vector3.Lerp(samples[i - 1], samples[i], (target - cumulative[i - 1]) / span);
		}
		return samples[samples.Count - 1];
	}

	// The children's world positions, and SamplesPerSegment points of the spline along each span between them.
	List<Vector3> Samples() {
		var points = new List<Vector3>();
		for (int i = 0; i < transform.childCount; i++) points.Add(transform.GetChild(i).position);
		if (points.Count < 2) return points;

		var samples = new List<Vector3> { points[0] };
		for (int i = 0; i < points.Count - 1; i++) {
			Vector3 p0 = points[i == 0 ? 0 : i - 1], p1 = points[i], p2 = points[i + 1], p3 = points[i + 2 < points.Count ? i + 2 : i + 1];
			for (int s = 1; s <= SamplesPerSegment; s++) samples.Add(CatmullRom(p0, p1, p2, p3, (float)s / SamplesPerSegment));
		}
		return samples;
	}

	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
		float t2 = t * t, t3 = t2 * t;
		return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
