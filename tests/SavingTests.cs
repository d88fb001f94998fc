/*
 * Checks saving through SaveLoadManager and the ES2 file store directly. Scene builds a crate
 * saved by transform and a lever saved by script; SaveGame writes them and HeadlessHost.Reset
 * starts a new run. LoadGame must then restore both and send OnDeserialized once. The second test
 * covers slot save times and loading from a deleted slot.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>UniqueId transform and script saves through SaveLoadManager and the real file store.</summary>
public class SavingTests : GameTest {

	/// <summary>
	/// Counts OnDeserialized messages on the lever, so a test can prove a load sends it exactly
	/// once.
	/// </summary>
	class DeserializedProbe : MonoBehaviour {
		public int calls;
		void OnDeserialized() { calls++; }
	}

	// A crate that saves its transform and a lever whose script saves its field, as a scene holds them.
	static (Transform crate, ScripObjectExample lever) Scene(Vector3 cratePosition, bool leverOn) {
		var crate = Obj("Crate", cratePosition, active: false);
		var crateId = Add<UniqueId>(crate);
		crateId.uniqueId = "crate-id";
		crateId.currentSaveType = UniqueId.saveType.ObjectTransform;
		crateId.listernerObject = crate;
		var lever = Obj("Lever", active: false);
		var leverId = Add<UniqueId>(lever);
		leverId.uniqueId = "lever-id";
		leverId.currentSaveType = UniqueId.saveType.ObjectScript;
		leverId.listernerObject = lever;
		var script = Add<ScripObjectExample>(lever);
		script.boolValue = leverOn;
		Add<DeserializedProbe>(lever);
		crate.SetActive(true);
		lever.SetActive(true);
		return (crate.transform, script);
	}

	[Fact]
	public void SavedTransformsAndFieldsComeBackInANewRunThenOnDeserialized() {
		var saved = Scene(new Vector3(3, 1, -2), true);
		saved.crate.eulerAngles = new Vector3(0, 90, 0);
		Singleton<SaveLoadManager>.Instance.SaveGame();
		Assert.True(ES2.Exists("PlayerData1.txt"));

		HeadlessHost.Reset(dataFolder);
		var fresh = Scene(Vector3.zero, false);
		var manager = Singleton<SaveLoadManager>.Instance;
		manager.LoadGame();
		Assert.Equal(new Vector3(3, 1, -2), fresh.crate.position);
		Assert.Equal(90, fresh.crate.eulerAngles.y, 3);
		Assert.True(fresh.lever.boolValue);
		Assert.Equal(1, fresh.lever.GetComponent<DeserializedProbe>().calls);
		// Loading is not reported done straight after LoadGame; it becomes done within 1.1
		// seconds.
		Assert.False(manager.allLoadingIsDone);
		HeadlessHost.Run(1.1f);
		Assert.True(manager.allLoadingIsDone);
	}

	[Fact]
	public void DeletedOrMissingSlotHasNoTimeLoadsNothingAndStillSendsOnDeserialized() {
		var scene = Scene(new Vector3(5, 0, 0), true);
		var manager = Singleton<SaveLoadManager>.Instance;
		// DateTimeSaved gives DateTime.MinValue for a slot with no save, and a time within a
		// minute of now once one is written.
		Assert.Equal(DateTime.MinValue, manager.DateTimeSaved(1));
		manager.SaveGame();
		Assert.True((DateTime.Now - manager.DateTimeSaved(1)).Duration() < TimeSpan.FromMinutes(1));
		Assert.Equal(DateTime.MinValue, manager.DateTimeSaved(2));

		manager.DeleteGame(1);
		Assert.Equal(DateTime.MinValue, manager.DateTimeSaved(1));
		// The fields are changed after the delete, so an unchanged result after LoadGame shows
		// nothing was loaded. OnDeserialized is still sent and loading is done at once.
		scene.crate.position = Vector3.zero;
		scene.lever.boolValue = false;
		manager.LoadGame();
		Assert.Equal(Vector3.zero, scene.crate.position);
		Assert.False(scene.lever.boolValue);
		Assert.Equal(1, scene.lever.GetComponent<DeserializedProbe>().calls);
		Assert.True(manager.allLoadingIsDone);
	}
}
