// Stand-in for Unity's Time, Debug, Application, Screen, QualitySettings, SystemInfo, Cursor, Resources and SceneManager, for running the game's scripts headless on .NET.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public static class Time {
		static float scale = 1f;
		internal static float time_, delta, unscaled, step = 1f / 60f;
		public static float deltaTime { get { return delta; } }
		public static float time { get { return time_; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
		internal static float unscaledTime { get { return unscaled; } }
		/// <summary>
		/// Each call moves time by a fixed 1/60 s times timeScale, unlike Unity, whose deltaTime is
		/// the measured frame time.
		/// </summary>
		internal static void Advance() { delta = step * scale; time_ += delta; unscaled += step; }
		internal static void Reset() { scale = 1f; time_ = delta = unscaled = 0f; step = 1f / 60f; }
	}

	public static class Debug {
		internal static readonly List<string> lines = new List<string>();
		public static void Log(object message) { lines.Add("" + message); Console.WriteLine(message); }
		internal static void LogError(object message) { Log("Error: " + message); }
		/// <summary>
		/// These DrawLine and DrawRay overloads draw nothing, unlike Unity, which shows them in the
		/// Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
	}

	public static class Application {
		internal static string dataFolder = Path.Combine(Path.GetTempPath(), "headless-game-data");
		internal static readonly List<string> openedUrls = new List<string>();
		internal static int frameRate = -1;
		/// <summary>
		/// A folder under the system temp path, created on each read, rather than Unity's platform
		/// data folder.
		/// </summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { set { frameRate = value; } }
		/// <summary>
		/// Only records the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); }
		/// <summary>
		/// Writes a new, unrendered texture of the screen size times superSize, not the rendered
		/// frame that Unity captures.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) {
			var tex = new Texture2D(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize));
			File.WriteAllBytes(filename, tex.EncodeToPNG());
		}
	}

	public struct Resolution {
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public static class Screen {
		internal static int w = 1280, h = 720;
		internal static bool full;
		internal static Resolution[] all = {
			new Resolution { w = 1024, h = 768 }, new Resolution { w = 1280, h = 720 },
			new Resolution { w = 1600, h = 900 }, new Resolution { w = 1920, h = 1080 } };
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static bool fullScreen { get { return full; } }
		public static Resolution currentResolution { get { return new Resolution { w = w, h = h }; } }
		public static Resolution[] resolutions { get { return (Resolution[])all.Clone(); } }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; full = fullscreen; }
	}

	public static class QualitySettings {
		internal static int vSync = 1;
		public static int antiAliasing { get; set; }
		public static int vSyncCount { internal get { return vSync; } set { vSync = value; } }
	}

	public enum DeviceType { Handheld = 1, Desktop = 3 }

	public static class SystemInfo {
		internal static DeviceType type = DeviceType.Desktop;
		public static DeviceType deviceType { get { return type; } }
	}

	public enum CursorMode { Auto }

	public static class Cursor {
		internal static Texture2D texture;
		public static bool visible { get; set; } = true;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
	}

	public static class Resources {
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) && o ? o : null; }
		public static Object Load(string path, Type systemTypeInstance) { var o = Load(path); return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null; }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		internal static readonly List<string> buildScenes = new List<string>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<string> loaded = new List<string>();
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		internal static int BuildIndex(string scene) { return buildScenes.IndexOf(scene); }
		internal static void Loaded(string scene) {
			Action build;
			if (builders.TryGetValue(scene, out build)) build();
			loaded.Add(scene);
			Debug.Log("[engine] scene loaded: " + scene);
		}
	}
}
