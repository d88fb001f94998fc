using System;
using UnityEngine;
using static GameTest;

/// <summary>
/// Shared set-up of the puzzle tests: placeholder parts, pads and message triggers as the scenes wire them, a
/// message log, saved objects, the start-of-scene load and a save and reload across a restart.
/// </summary>
public static class PuzzleRig {

	/// <summary>A placeholder part of parent: a child object at parent's place (or at position).</summary>
	public static Transform Child(this GameObject parent, string name, Vector3? position = null, bool active = true) {
		var go = Obj(name, active: active);
		go.transform.SetParent(parent.transform, false);
		if (position.HasValue) go.transform.position = position.Value;
		return go.transform;
	}

	public static T Part<T>(this GameObject parent, string name) where T : Component { return Add<T>(parent.Child(name).gameObject); }

	public static bool IsOn(this Component c) { return c.gameObject.activeSelf; }

	public static MessageLog Log(string name = "Listener", Transform parent = null) { return Add<MessageLog>(Obj(name, parent: parent)); }

	/// <summary>A floor pad (trigger) that tells listener's PuzzleProgress.</summary>
	public static FloorButton Pad(GameObject listener, Vector3 position, Transform parent = null) {
		var go = Obj("FloorButton", position, parent, false);
		var trigger = Add<BoxCollider>(go);
		trigger.isTrigger = true;
		trigger.size = new Vector3(2, 1, 2);
		var pad = Add<FloorButton>(go);
		pad.listenerObject = listener;
		pad.funktionName = "PuzzleProgress";
		go.SetActive(true);
		return pad;
	}

	/// <summary>A trigger that sends value to listener's funktion when the player walks in (OnCollisionTrigger).</summary>
	public static OnCollisionTrigger Gate(Vector3 position, GameObject listener, string funktion, int value = 1, Transform parent = null) {
		var go = Obj("Trigger " + funktion, position, parent, false);
		Add<BoxCollider>(go).isTrigger = true;
		var gate = Add<OnCollisionTrigger>(go);
		gate.listenerObject = new[] { listener };
		gate.funktionName = new[] { funktion };
		gate.valueToSend = value;
		go.SetActive(true);
		return gate;
	}

	/// <summary>Sends message with each value in turn, as the pads and links wired to c would.</summary>
	public static void Tell(this Component c, string message, params int[] values) {
		foreach (var value in values) c.gameObject.SendMessage(message, value);
	}

	/// <summary>Marks go's scripts as saved under id, as the editor's id tool leaves a UniqueId.</summary>
	public static void Saved(GameObject go, string id) {
		var unique = Add<UniqueId>(go);
		unique.uniqueId = id;
		unique.currentSaveType = UniqueId.saveType.ObjectScript;
		unique.listernerObject = go;
	}

	/// <summary>What the world scene does first: load the slot (with no file, OnDeserialized still comes).</summary>
	public static void Load() { Singleton<SaveLoadManager>.Instance.LoadGame(); }

	/// <summary>Saves, restarts the engine on the same save folder, builds the scene again and loads it.</summary>
	public static void SaveAndReload(string dataFolder, Action build) {
		Singleton<SaveLoadManager>.Instance.SaveGame();
		HeadlessHost.Reset(dataFolder);
		build();
		Load();
	}

	public static AnimationCurve Linear() {
		var curve = new AnimationCurve();
		curve.AddKey(0, 0);
		curve.AddKey(1, 1);
		return curve;
	}
}
