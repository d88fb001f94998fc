// Stand-in for Unity's Ray (UnityEngine), for running the game's scripts headless on .NET.
namespace UnityEngine {

	public struct Ray {
		readonly Vector3 o, d;

		// Made by the engine (Camera.ScreenPointToRay); the direction is normalized.
		internal Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }

		public Vector3 origin { get { return o; } }
		internal Vector3 direction { get { return d; } }
	}
}
