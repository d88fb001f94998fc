// Part of the stand-in for Unity: the host's side, which is not a Unity API. The example and the tests use it to do
// what the Unity editor and player would: build and load scenes, register assets, set input and step frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public static class HeadlessHost {
		// A fresh engine: no objects, time 0, no input, no scenes, assets or clicks; saves go to dataFolder.
		public static void Reset(string dataFolder = null) {
			Engine.Reset(); Time.Reset(); Input.Reset(); GUI.clicks.Clear(); GUI.lastFrame.Clear();
			Resources.assets.Clear(); SceneManager.builders.Clear(); SceneManager.buildScenes.Clear(); SceneManager.loaded.Clear();
			Debug.lines.Clear(); Shader.Reset(); AudioSource.Reset(); Random.Seed(1); Physics.Reset(); NavMesh.Reset();
			Screen.w = 1280; Screen.h = 720; Screen.full = false; SystemInfo.type = DeviceType.Desktop; Cursor.visible = true;
			QualitySettings.vSync = 1; QualitySettings.antiAliasing = 0; Application.frameRate = -1;
			if (dataFolder != null) Application.dataFolder = dataFolder;
		}

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Step(); }
		public static void Run(float seconds) { int n = (int)Math.Ceiling(seconds / Time.step - 1e-4); Step(Math.Max(1, n)); }
		public static bool RunUntil(Func<bool> condition, float maxSeconds) {
			for (float t = 0; t <= maxSeconds; t += Time.step) { if (condition()) return true; Engine.Step(); }
			return condition();
		}

		public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; if (!SceneManager.buildScenes.Contains(name)) SceneManager.buildScenes.Add(name); }
		public static void LoadScene(string name) { SceneManager.Loaded(name); }
		public static IList<string> LoadedScenes { get { return SceneManager.loaded; } }
		public static void RegisterAsset(string path, Object asset) { Resources.assets[path] = asset; }

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void ReleaseKey(KeyCode key) { Input.Release(key); }
		public static void PressMouse(int button) { Input.Press(KeyCode.Mouse0 + button); }
		public static void ReleaseMouse(int button) { Input.Release(KeyCode.Mouse0 + button); }
		public static Vector3 MousePosition { set { Input.mouse = value; } }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetTouches(params (int fingerId, TouchPhase phase, Vector2 position)[] touches) {
			Input.SetTouches(touches.Select(t => Input.MakeTouch(t.fingerId, t.phase, t.position)).ToArray());
		}

		public static void ClickButton(string text) { GUI.clicks.Add(text); }
		public static IList<string> DrawnGui { get { return GUI.lastFrame; } }
		public static IList<string> Log { get { return Debug.lines; } }
		public static IList<Exception> Exceptions { get { return Engine.exceptions; } }

		public static void SetScreen(int width, int height) { Screen.w = width; Screen.h = height; }
		// A box of navmesh area: NavMesh.SamplePosition inside it (or nearest within its maxDistance) gives areaMask as hit.mask.
		public static void AddNavMeshArea(Vector3 center, Vector3 size, int areaMask) { NavMesh.RegisterArea(center - size * 0.5f, center + size * 0.5f, areaMask); }
		public static DeviceType DeviceType { set { SystemInfo.type = value; } }

		// Media assets (their constructors are internal in the stand-in): animation clips, sounds, materials, meshes, audio mixers.
		public static AnimationClip AddClip(Animation animation, string name, float length, bool loop = false) { return animation.AddClip(name, length, loop); }
		public static AudioClip Sound(string name, float length, int frequency = 44100) { return AudioClip.Make(name, length, frequency); }
		public static Material MaterialAsset(string name, Color? color = null) { return Material.Make(name, color); }
		public static Mesh MeshAsset(string name, Vector3[] vertices, Color[] colors = null) { return Mesh.Make(name, vertices, colors); }
		public static Audio.AudioMixer Mixer(string name) { return Audio.AudioMixer.Make(name); }
		public static Audio.AudioMixerGroup MixerGroup(Audio.AudioMixer mixer, string name) { return Audio.AudioMixerGroup.Make(name); }
		public static T ScriptableAsset<T>() where T : ScriptableObject { return ScriptableObject.CreateInstance<T>(); }
		// Every clip that started playing on an AudioSource (Play, PlayScheduled, PlayOneShot) since Reset.
		public static IList<AudioClip> PlayedSounds { get { return AudioSource.played; } }

		// A UI object: its transform is a RectTransform from the start.
		public static T CreateUI<T>(string name, Transform parent = null) where T : Component {
			var go = new GameObject(name);
			RectTransform.Ensure(go);
			if (parent != null) go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		public static T Create<T>(string name, Vector3 position = default(Vector3), Transform parent = null) where T : Component {
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.position = position;
			return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
		}
	}
}
