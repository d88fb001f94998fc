// Stand-in for Unity's UI graphics (UnityEngine.UI: Graphic, Text, RawImage), for running the game's scripts headless on .NET.
// Nothing is drawn: the components hold the values the scripts set.

namespace UnityEngine.UI {

	public class Graphic : Behaviour {
		internal Graphic() { }
		// The object's RectTransform (a plain Transform is swapped for one on first use).
		public RectTransform rectTransform { get { return RectTransform.Ensure(gameObject); } }
	}

	public class Text : Graphic {
		internal string content = "";
		internal Text() { }
		public string text { internal get { return content; } set { content = value ?? ""; } }
	}

	public class RawImage : Graphic {
		internal RawImage() { }
	}
}
