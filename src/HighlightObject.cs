/*
 * Holds one inspector-serialized bundle of art, rotation, renderer, curve and particle references.
 */
using UnityEngine;

public class HighlightObject : MonoBehaviour {

	[System.Serializable]
	public class ObjectData{
		public Transform artGroup;
		public Transform rotGroup;
		public Renderer objectRenderer;
		public AnimationCurve inAnimationCurve;
		public ParticleSystem enterPS;
	}

	public ObjectData objectData;

}
