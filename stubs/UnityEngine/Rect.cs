// Stand-in for Unity's Rect (UnityEngine), for running the game's scripts headless on .NET.
using System.Globalization;

namespace UnityEngine {

	public struct Rect {
		readonly float xMin, yMin, w, h;

		public Rect(float x, float y, float width, float height) { xMin = x; yMin = y; w = width; h = height; }

		internal float x { get { return xMin; } }
		internal float y { get { return yMin; } }
		internal float width { get { return w; } }
		internal float height { get { return h; } }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", xMin, yMin, w, h); }
	}
}
