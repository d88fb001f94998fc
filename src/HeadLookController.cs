using UnityEngine;

/// <summary>
/// Turns bone chains (neck, head...) towards targetObject on top of the animated pose. Each segment
/// takes its share of the remaining angle, eased by its responsiveness and limited by its angles;
/// effect blends between the animated pose (0) and the full look (1).
/// </summary>
public class HeadLookController : MonoBehaviour {

	public Transform rootNode;
	public BendingSegment[] segments;
	public NonAffectedJoints[] nonAffectedJoints;
	public Vector3 headLookVector = Vector3.forward;
	public Vector3 headUpVector = Vector3.up;
	public Transform targetObject;
	public float effect = 1;

	// Each segment's chain, first to last transform, and the local rotations written last frame (an
	// unchanged value means nothing animated the bone since).
	private Transform[][] segmentChains;
	private Quaternion[][] writtenRotations;
	private Quaternion[] jointAnimatedRotations;
	private Quaternion[] jointWrittenRotations;
	private Quaternion[] jointWorldRotations;

	void Start () {
		if (rootNode == null) {
			rootNode = transform;
		}

		segmentChains = new Transform[segments.Length][];
		writtenRotations = new Quaternion[segments.Length][];
		for (int i = 0; i < segments.Length; i++) {
			BendingSegment segment = segments[i];

			// Walk the parents from the last transform up to the first.
			segment.chainLength = 1;
			Transform t = segment.lastTransform;
			while (t != segment.firstTransform && t.parent != null) {
				t = t.parent;
				segment.chainLength++;
			}
			if (t != segment.firstTransform) {
				print("<color=red>HeadLookController: firstTransform is not a parent of lastTransform</color>");
				segment.chainLength = 1;
				segment.firstTransform = segment.lastTransform;
			}

			segmentChains[i] = new Transform[segment.chainLength];
			segment.origRotations = new Quaternion[segment.chainLength];
			writtenRotations[i] = new Quaternion[segment.chainLength];
			t = segment.lastTransform;
			for (int j = segment.chainLength - 1; j >= 0; j--) {
				segmentChains[i][j] = t;
				segment.origRotations[j] = t.localRotation;
				writtenRotations[i][j] = t.localRotation;
				t = t.parent;
			}

			// The reference directions are kept in the space of the chain's parent, so they follow the
			// animated body.
			Quaternion toParentSpace = Quaternion.Inverse(ParentRotation(segment.firstTransform));
			segment.referenceLookDir = toParentSpace * (rootNode.rotation * headLookVector);
			segment.referenceLookDir.Normalize();
			segment.referenceUpDir = toParentSpace * (rootNode.rotation * headUpVector);
			segment.referenceUpDir.Normalize();
			segment.angleH = 0;
			segment.angleV = 0;
		}

		jointAnimatedRotations = new Quaternion[nonAffectedJoints.Length];
		jointWrittenRotations = new Quaternion[nonAffectedJoints.Length];
		jointWorldRotations = new Quaternion[nonAffectedJoints.Length];
		for (int i = 0; i < nonAffectedJoints.Length; i++) {
			jointAnimatedRotations[i] = nonAffectedJoints[i].joint.localRotation;
			jointWrittenRotations[i] = jointAnimatedRotations[i];
		}
	}

	void LateUpdate () {
		// Start from the animated pose.
		for (int i = 0; i < segments.Length; i++) {
			for (int j = 0; j < segments[i].chainLength; j++) {
				Transform t = segmentChains[i][j];
				if (t.localRotation != writtenRotations[i][j]) {
					segments[i].origRotations[j] = t.localRotation;
				}
				t.localRotation = segments[i].origRotations[j];
			}
		}
		for (int i = 0; i < nonAffectedJoints.Length; i++) {
			Transform joint = nonAffectedJoints[i].joint;
			if (joint.localRotation != jointWrittenRotations[i]) {
				jointAnimatedRotations[i] = joint.localRotation;
			}
			joint.localRotation = jointAnimatedRotations[i];
			jointWorldRotations[i] = joint.rotation;
		}

		if (targetObject != null) {
			float weight = Mathf.Clamp01(effect);
			for (int i = 0; i < segments.Length; i++) {
				BendSegment(segments[i], segmentChains[i], weight);
			}
		}

		// Non-affected joints keep their animated world rotation by their effect.
		for (int i = 0; i < nonAffectedJoints.Length; i++) {
			Transform joint = nonAffectedJoints[i].joint;
			joint.rotation = Quaternion.Lerp(joint.rotation, jointWorldRotations[i], nonAffectedJoints[i].effect);
			jointWrittenRotations[i] = joint.localRotation;
		}

		for (int i = 0; i < segments.Length; i++) {
			for (int j = 0; j < segments[i].chainLength; j++) {
				writtenRotations[i][j] = segmentChains[i][j].localRotation;
			}
		}
	}

	void BendSegment (BendingSegment segment, Transform[] chain, float weight) {
		// The neutral look and up directions in world space, taken before this segment bends but after
		// the segments above it have.
		Quaternion parentRotation = ParentRotation(segment.firstTransform);
		Vector3 lookDir = parentRotation * segment.referenceLookDir;
		Vector3 upDir = parentRotation * segment.referenceUpDir;
		Vector3 rightDir = Vector3.Cross(upDir, lookDir);
		rightDir.Normalize();
		// Make up square to look, in case the reference directions were not.
		upDir = Vector3.Cross(lookDir, rightDir);
		upDir.Normalize();

		Vector3 targetDir = targetObject.position - segment.lastTransform.position;
		float x = Vector3.Dot(targetDir, rightDir);
		float y = Vector3.Dot(targetDir, upDir);
		float z = Vector3.Dot(targetDir, lookDir);

		// Horizontal and vertical angles to the target, less the threshold.
		float targetH = Mathf.Atan2(x, z) * Mathf.Rad2Deg;
		float targetV = Mathf.Atan2(y, Mathf.Sqrt(x * x + z * z)) * Mathf.Rad2Deg;
		targetH = ApplyThreshold(targetH, segment.thresholdAngleDifference);
		targetV = ApplyThreshold(targetV, segment.thresholdAngleDifference);

		// Ease towards the target, never lagging more than maxAngleDifference behind it.
		float ease = Time.deltaTime * segment.responsiveness;
		segment.angleH = Mathf.Lerp(segment.angleH, targetH, ease);
		segment.angleV = Mathf.Lerp(segment.angleV, targetV, ease);
		segment.angleH = Mathf.Clamp(segment.angleH, targetH - segment.maxAngleDifference, targetH + segment.maxAngleDifference);
		segment.angleV = Mathf.Clamp(segment.angleV, targetV - segment.maxAngleDifference, targetV + segment.maxAngleDifference);

		float bendH = Mathf.Clamp(segment.angleH * segment.bendingMultiplier, -segment.maxBendingAngle, segment.maxBendingAngle);
		float bendV = Mathf.Clamp(segment.angleV * segment.bendingMultiplier, -segment.maxBendingAngle, segment.maxBendingAngle);

		// Turn around up first, then raise around the turned right axis.
		Quaternion turn = Quaternion.AngleAxis(bendH, upDir);
		Quaternion bend = Quaternion.AngleAxis(-bendV, turn * rightDir) * turn;

		// Share the weighted bend out evenly along the chain, turning the short way.
		float angle;
		Vector3 axis;
		bend.ToAngleAxis(out angle, out axis);
		angle = Mathf.DeltaAngle(0, angle);
		Quaternion step = Quaternion.AngleAxis(angle * weight / chain.Length, axis);
		for (int j = 0; j < chain.Length; j++) {
			chain[j].rotation = step * chain[j].rotation;
		}
	}

	static float ApplyThreshold (float angle, float threshold) {
		if (Mathf.Abs(angle) <= threshold) {
			return 0;
		}
		return angle > 0 ? angle - threshold : angle + threshold;
	}

	static Quaternion ParentRotation (Transform t) {
		return t.parent != null ? t.parent.rotation : Quaternion.identity;
	}
}
