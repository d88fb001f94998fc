using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh engine whose saves go to a folder of its own. Scene objects are built
/// inactive, wired, then activated, so that Awake sees the wired fields as it would after a scene load.
/// </summary>
public abstract class GameTest : IDisposable {
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest() {
		HeadlessHost.Reset(dataFolder);
		Steamworks.SteamUserStats.Reset();
	}

	/// <summary>A script that throws fails the test, though the engine, like Unity's, only logs it.</summary>
	public void Dispose() {
		var thrown = new System.Collections.Generic.List<Exception>(HeadlessHost.Exceptions);
		HeadlessHost.Reset();
		Assert.True(thrown.Count == 0, "a script threw: " + string.Join("\n", thrown));
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	protected static void ExpectException<T>() where T : Exception {
		Assert.Contains(HeadlessHost.Exceptions, e => e is T);
		HeadlessHost.Exceptions.Clear();
	}

	internal static GameObject Obj(string name, Vector3 position = default(Vector3), Transform parent = null, bool active = true) {
		var go = new GameObject(name);
		if (!active) go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.position = position;
		return go;
	}

	internal static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>A collider on its own object: a body the host moves around (the player, a carried object).</summary>
	protected static BoxCollider Body(string name, string tag, Vector3 position, Vector3 size = default(Vector3)) {
		var box = Add<BoxCollider>(Obj(name, position));
		box.gameObject.tag = tag;
		box.size = size == default(Vector3) ? Vector3.one : size;
		return box;
	}

	/// <summary>An Animation holding clips of the given names, each one second long unless given as "name:length".</summary>
	internal static Animation Anim(GameObject go, params string[] clips) {
		var animation = Add<Animation>(go);
		foreach (var clip in clips) {
			var parts = clip.Split(':');
			HeadlessHost.AddClip(animation, parts[0], parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 1f);
		}
		return animation;
	}

	/// <summary>SoundManager as the world scene holds it: one 3D and one 2D template source.</summary>
	internal static SoundManager Sounds() {
		var go = Obj("SoundManager", active: false);
		var sounds = Add<SoundManager>(go);
		sounds.std3DSource = Add<AudioSource>(Obj("Std3D", parent: go.transform));
		sounds.std2DSource = Add<AudioSource>(Obj("Std2D", parent: go.transform));
		var mixer = HeadlessHost.Mixer("Mixer");
		sounds.fxSoundsAudioMixer = HeadlessHost.MixerGroup(mixer, "Fx");
		sounds.footstepsAudioMixer = HeadlessHost.MixerGroup(mixer, "Footsteps");
		Add<AudioListener>(Obj("Listener"));
		go.SetActive(true);
		return sounds;
	}
}
