/*
 * Serializable settings for one segment between two transforms, with public tunables for the
 * Inspector and internal runtime fields that Unity does not serialize.
 */
using UnityEngine;



[System.Serializable]
public class BendingSegment {
	public Transform firstTransform;
	public Transform lastTransform;
	public float bendingMultiplier = 0.6f;
	public float thresholdAngleDifference = 0;
	public float maxAngleDifference = 30;
	public float maxBendingAngle = 80;
	public float responsiveness = 5;
	
	internal float angleH;
	internal float angleV;
	internal Vector3 dirUp;
	internal Vector3 referenceLookDir;
	internal Vector3 referenceUpDir;
	internal int chainLength;
	internal Quaternion[] origRotations;
}
