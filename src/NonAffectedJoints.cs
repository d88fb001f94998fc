/*
 * Serializable pair of a joint transform and an effect weight that defaults to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



[System.Serializable]
public class NonAffectedJoints {
	public Transform joint;
	public float effect = 0;
}
