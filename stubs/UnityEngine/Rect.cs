// Stand-in for Unity's Rect (UnityEngine), for running the game's scripts headless on .NET.
namespace UnityEngine {

	public struct Rect {
		readonly float xMin, yMin, w, h;

		public Rect(float x, float y, float width, float height) { xMin = x; yMin = y; w = width; h = height; }

		internal float x { get { return xMin; } }
		internal float y { get { return yMin; } }
		internal float width { get { return w; } }
		internal float height { get { return h; } }
	}
}
