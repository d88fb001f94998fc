// Stand-in for Unity's Input, KeyCode and Touch (UnityEngine), for running the game's scripts headless on .NET. The host sets the input.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum KeyCode { None = 0, Space = 32, A = 97, D = 100, J = 106, N = 110, S = 115, U = 117, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F1 = 282, F2 = 283,
		Mouse0 = 323 }

	public enum TouchPhase { Began, Moved, Ended = 3 }

	public struct Touch {
		internal int id; internal TouchPhase touchPhase; internal Vector2 pos;
		public int fingerId { get { return id; } }
		public TouchPhase phase { get { return touchPhase; } }
		public Vector2 position { get { return pos; } }
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressNext = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mouse;
		internal static Touch[] touchList = new Touch[0];

		internal static void Reset() {
			held.Clear(); down.Clear(); up.Clear(); pressNext.Clear(); releaseNext.Clear(); axes.Clear();
			mouse = Vector3.zero; touchList = new Touch[0];
		}
		internal static void Press(KeyCode key) { pressNext.Add(key); }
		internal static void Release(KeyCode key) { releaseNext.Add(key); }
		internal static void SetTouches(params Touch[] touches) { touchList = touches; }
		internal static Touch MakeTouch(int fingerId, TouchPhase phase, Vector2 position) { return new Touch { id = fingerId, touchPhase = phase, pos = position }; }

		internal static void BeginFrame() {
			foreach (var k in pressNext) if (held.Add(k)) down.Add(k);
			foreach (var k in releaseNext) if (held.Remove(k)) up.Add(k);
			pressNext.Clear(); releaseNext.Clear();
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// An axis that was never set reads 0 here, where Unity throws for an axis not defined in
		/// its input settings; set values come back as they are, with no smoothing.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
	}
}
