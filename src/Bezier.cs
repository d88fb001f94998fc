using UnityEngine;

/// <summary>
/// A cubic Bezier curve. The handles are offsets from their end points, so the control points are
/// p0 + handle0 and p3 + handle1.
/// </summary>
public class Bezier {

	private Vector3 p0;
	private Vector3 p1;
	private Vector3 p2;
	private Vector3 p3;

	public Bezier (Vector3 p0, Vector3 handle0, Vector3 handle1, Vector3 p3) {
		this.p0 = p0;
		this.p1 = p0 + handle0;
		this.p2 = p3 + handle1;
		this.p3 = p3;
	}

	// t is not clamped: 0 gives p0, 1 gives p3.
	public Vector3 GetPointAtTime (float t) {
		float u = 1f - t;
		return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
	}
}
