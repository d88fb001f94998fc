// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout), for running the game's scripts headless on .NET: it records what OnGUI drew and answers the host's clicks.
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GUILayoutOption { internal GUILayoutOption() { } }

	public static class GUI {
		internal static readonly List<string> drawn = new List<string>();
		internal static List<string> lastFrame = new List<string>();
		internal static readonly List<string> clicks = new List<string>();

		internal static void BeginFrame() { drawn.Clear(); }
		internal static void EndFrame() { lastFrame = new List<string>(drawn); }

		internal static bool Draw(string text, bool button) {
			drawn.Add(text);
			if (!button || !clicks.Contains(text)) return false;
			clicks.Remove(text);
			return true;
		}

		public static void Label(Rect position, string text) { Draw(text, false); }
		public static bool Button(Rect position, string text) { return Draw(text, true); }
	}

	public static class GUILayout {
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text, false); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Draw(text, true); }
	}
}
