using UnityEngine;

/// <summary>
/// Keeps the last positions of its transform, newest first, and draws them with the LineRenderer on
/// its object. The array is allocated here so it can be written before the trail is first enabled.
/// </summary>
public class SmokeTrail : MonoBehaviour {

	public Vector3[] positions = new Vector3[20];

	private LineRenderer lineRenderer;

	void Awake () {
		lineRenderer = GetComponent<LineRenderer>();
	}

	void LateUpdate () {
		// Shift every position one step back and put the current one in front.
		for (int i = positions.Length - 1; i > 0; i--) {
			positions[i] = positions[i - 1];
		}
		if (positions.Length > 0) {
			positions[0] = transform.position;
		}

		lineRenderer.SetVertexCount(positions.Length);
		for (int i = 0; i < positions.Length; i++) {
			lineRenderer.SetPosition(i, positions[i]);
		}
	}
}
