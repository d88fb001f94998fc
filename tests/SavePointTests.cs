/*
 * Drives whole play sessions headlessly to check saving. Each test builds the world through World
 * or its own props. It plays forward with HeadlessHost steps and runs, then saves. It then calls
 * HeadlessHost.Reset with the data folder and rebuilds the scene, so only what reached the save
 * files can bring the state back. The test menu is worked by clicking its labelled buttons, the
 * standing save button through its confirm screen, and the falling save button through a trigger
 * zone. Assertions read visibility through Shown, file existence through ES2.Exists and sound
 * counts through Plays.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's saved info, the test menu's save, load, slot and delete buttons; save points.</summary>
public class SavePointTests : GameTest {

	/// <summary>
	/// Attaches a UniqueId that saves the script's object in ObjectScript mode. The rebuilt run
	/// passes the same id string, so a load there can match what was saved before the reset.
	/// </summary>
	static void SaveId(Component script, string id) {
		var uid = Add<UniqueId>(script.gameObject);
		uid.uniqueId = id;
		uid.listernerObject = script.gameObject;
		uid.currentSaveType = UniqueId.saveType.ObjectScript;
	}

	// The world as each run builds it: the player with its menus and item button, the fog of war saved too, and the test menu.
	static PlayerRig World(Vector3 position = default(Vector3)) {
		var rig = PlayerRig.Build(position);
		rig.AddMenus();
		rig.AddItemButton();
		// The fog of war gets its own id so its state is saved with the player's; the save button
		// test reads a fog pixel back after a reset.
		SaveId(rig.fogOfWar, "FogOfWar");
		// The test menu is handed the in-game GUI it works on. Its Save, Load, slot and delete
		// buttons are clicked by label through HeadlessHost.ClickButton.
		Add<SaveLoadTestMenu>(Obj("SaveLoadTestMenu")).inGameGuiScript = rig.inGameGui;
		return rig;
	}

	/// <summary>
	/// Uses activeInHierarchy, so an object counts as hidden when it or any parent is inactive.
	/// </summary>
	static bool Shown(Transform t) { return t.gameObject.activeInHierarchy; }

	// A stick container as its room holds it, tagged for the player to walk up to.
	static GameObject StickContainer(Vector3 position) {
		// The object is built inactive and switched on only at the end, so its components wake
		// with every field already filled.
		var go = Obj("StickContainer", position, active: false);
		go.tag = "StickContainer";
		go.layer = PlayerRig.Layer("MoveHere(Object)");
		Add<BoxCollider>(go);
		var container = Add<StickContainer>(go);
		container.containerAnimation = Anim(go, "OpenContainer", "CloseContainer");
		container.stickKeyRenderScript = Add<ToggleRendererOnOff>(go);
		// The empty arrays give the container no renderers to toggle and no listener objects or
		// function names to call.
		container.stickKeyRenderScript.onRenderObjects = new Renderer[0];
		container.stickKeyRenderScript.offRenderObjects = new Renderer[0];
		container.StickParentTransform = Obj("StickParent", parent: go.transform).transform;
		container.stickTransform = Obj("Stick", parent: container.StickParentTransform).transform;
		container.listenerObjects = new GameObject[0];
		container.funktionNames = new string[0];
		go.SetActive(true);
		return go;
	}

	// The seed-bag creature's room props that hand the bag over; the creature itself is a still placeholder.
	static SeedBagMurmelRoomStuff SeedBagRoom(PlayerRig rig) {
		var room = Add<SeedBagMurmelRoomStuff>(Obj("MurmelRoom"));
		room.playerScript = rig.player;
		room.murmelSeedBagTransform = Obj("MurmelSeedBag", parent: room.transform).transform;
		// The creature and its head-look script are disabled before activation so neither updates.
		// The test drives the handover through the room's TriggerGiveSeedBag instead.
		var murmel = Add<SeedBagMurmel>(Obj("SeedBagMurmel", active: false));
		murmel.enabled = false;
		murmel.headLookScript = Add<HeadLookController>(murmel.gameObject);
		murmel.headLookScript.enabled = false;
		murmel.gameObject.SetActive(true);
		room.seedBagMurmelScrip = murmel;
		return room;
	}

	/// <summary>
	/// The test menu's Save writes the player's slot. After a reset, a fresh world shows no stick
	/// until Load runs. After Load the player stands where it stopped and faces the same way, keeps
	/// its travelled distance, has the camera target on it, and shows all three items with one
	/// seed.
	/// </summary>
	[Fact]
	public void TheTestMenusSaveAndLoadPutThePlayerBackWithItsItemsSeedsAndDistanceInANewRun() {
		var rig = World();
		var container = StickContainer(new Vector3(0, 0, 6));
		var room = SeedBagRoom(rig);
		// Two frames let the world's components start before the container is opened.
		HeadlessHost.Step(2);
		container.SendMessage("OpenContainer", 1); // its puzzle link opens it
		HeadlessHost.Run(4.5f);
		rig.Click(container.transform.position);
		// RunUntil yields false if the condition is not met within the given limit, so a timeout
		// fails the assert rather than hanging.
		Assert.True(HeadlessHost.RunUntil(() => rig.infoHolder.hasStickItem, 20));
		rig.player.TriggerReciveProtopackAnimations(); // as the hidden mimic hands it over
		Assert.True(HeadlessHost.RunUntil(() => rig.infoHolder.hasProtopack, 15));
		room.TriggerGiveSeedBag(); // the creature's animation event
		Assert.True(HeadlessHost.RunUntil(() => rig.infoHolder.hasSeedBag, 25));
		HeadlessHost.Run(15);
		rig.player.AddFuelSeed(); // a spore reaches the bag
		var spot = new Vector3(-6, 0, 2);
		rig.Click(spot);
		// The walk must end within 0.05 of the spot. The check after loading allows a slightly
		// wider 0.06.
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, spot) < 0.05f, 5));
		HeadlessHost.Step(5);
		// Yaw and distance are read after the five settle frames and just before saving, so they
		// are the values Save writes.
		float yaw = rig.playerObject.transform.eulerAngles.y, distance = rig.player.distanceTravelledInWorld;
		HeadlessHost.ClickButton("Save");
		HeadlessHost.Step();

		// From here on, only what the save files kept can bring the player back.
		HeadlessHost.Reset(dataFolder);
		var run = World();
		HeadlessHost.Step(2);
		// The new run's stick is hidden before Load, so the later check proves Load restored it.
		Assert.False(Shown(run.stick.stick));
		HeadlessHost.ClickButton("Load");
		HeadlessHost.Step(4);
		Assert.True(Vector3.Distance(run.playerObject.transform.position, spot) < 0.06f);
		Assert.Equal(yaw, run.playerObject.transform.eulerAngles.y, 2);
		Assert.Equal(distance, run.player.distanceTravelledInWorld, 3);
		Assert.True(Vector3.Distance(run.followTarget.position, run.playerObject.transform.position) < 0.01f);
		Assert.True(Shown(run.stick.stick) && Shown(run.protopack.protopackGraphics) && Shown(run.seedBag.seedBag));
		Assert.True(Shown(run.inGameGui.itemButtonGroupTransform));
		// One fuel seed was added, so the bag's first seed shows and its second does not.
		Assert.True(Shown(run.seedBag.seedsInBag[0]));
		Assert.False(Shown(run.seedBag.seedsInBag[1]));
	}

	/// <summary>
	/// The switch button's label names the current slot, and each press moves 1 to 2, 2 to 3 and 3
	/// back to 1. Save writes PlayerData plus the slot number as a .txt file.
	/// </summary>
	[Fact]
	public void TheTestMenuCyclesTheSlotOneTwoThreeSavesEachToItsOwnFileAndDeletesTheChosenOne() {
		var rig = World(new Vector3(2, 0, 0));
		var manager = Singleton<SaveLoadManager>.Instance;
		HeadlessHost.Step(2);
		// Slot 1 is saved with the player at (2, 0, 0), before it walks to x 6.
		HeadlessHost.ClickButton("Save");
		HeadlessHost.Step();
		rig.Click(new Vector3(6, 0, 0));
		Assert.True(HeadlessHost.RunUntil(() => rig.playerObject.transform.position.x > 5.95f, 3));
		HeadlessHost.Step(5);
		HeadlessHost.ClickButton("Switch Player Number: 1");
		HeadlessHost.Step();
		Assert.Equal(2, manager.playerNumber);
		HeadlessHost.ClickButton("Save");
		HeadlessHost.Step();
		Assert.True(ES2.Exists("PlayerData1.txt") && ES2.Exists("PlayerData2.txt"));

		HeadlessHost.ClickButton("Switch Player Number: 2");
		HeadlessHost.Step();
		Assert.Equal(3, manager.playerNumber);
		HeadlessHost.ClickButton("Switch Player Number: 3");
		HeadlessHost.Step();
		Assert.Equal(1, manager.playerNumber);
		// Back on slot 1, Load returns the player to where slot 1 was saved, not where slot 2 was.
		HeadlessHost.ClickButton("Load");
		HeadlessHost.Step(4);
		Assert.True(Vector3.Distance(rig.playerObject.transform.position, new Vector3(2, 0, 0)) < 0.01f);

		// Deleting slot 1 removes only its file and leaves slot 2's in place.
		HeadlessHost.ClickButton("Delete data: 1");
		HeadlessHost.Step();
		Assert.False(ES2.Exists("PlayerData1.txt"));
		Assert.True(ES2.Exists("PlayerData2.txt"));
	}

	/// <summary>
	/// Like the container, the button is built inactive and activated last. The sound zone child
	/// carries the music, ambience and reverb crossfade triggers, and the button sound is what the
	/// test looks for in PlayedSounds.
	/// </summary>
	static StandingSaveButton SaveButton(PlayerRig rig, Vector3 position) {
		var go = Obj("StandingSaveButton", position, active: false);
		go.tag = "StandingButton";
		go.layer = PlayerRig.Layer("MoveHere(Object)");
		Add<BoxCollider>(go);
		var button = Add<StandingSaveButton>(go);
		button.inGameGUIScript = rig.inGameGui;
		var zone = Obj("SoundZone", parent: go.transform);
		button.musicTrigger = Add<MusicCrossfadeTrigger>(zone);
		button.ambienceTriggerScript = Add<AmbienceCrossfadeTrigger>(zone);
		button.reverbTriggerScript = Add<SoundReverbCrossfadeTrigger>(zone);
		button.buttonSound = HeadlessHost.Sound("SaveButton", 1);
		go.SetActive(true);
		return button;
	}

	[Fact]
	public void PushingASaveButtonAsksThenSavesThePlayerAndTheFogAndANewRunLoadsThem() {
		var rig = World();
		var button = SaveButton(rig, new Vector3(4, 0, 6));
		var gui = rig.inGameGui;
		rig.fogOfWar.renderTexture.Pixels[130] = Color.red; // what the fog camera has revealed, at (2, 1)
		HeadlessHost.Step(2);
		rig.Load();
		rig.Click(button.transform.position);
		// Walking onto the button opens the confirm screen and plays its sound, but nothing is
		// written to disk until DoSave.
		Assert.True(HeadlessHost.RunUntil(() => Shown(gui.saveConfirmScreen), 5));
		Assert.Contains(button.buttonSound, HeadlessHost.PlayedSounds);
		Assert.True(Shown(gui.confirmSaveButton) && !Shown(gui.saveDoneUiText));
		Assert.False(ES2.Exists("PlayerData1.txt"));
		rig.PressButton("DoSave");
		Assert.True(HeadlessHost.RunUntil(() => Shown(gui.saveDoneUiText), 1));
		Assert.True(Shown(gui.saveDoneButton) && !Shown(gui.loadingRing) && !Shown(gui.confirmSaveButton));
		// The position is read once the save is done, since that is where a load in the new run
		// must put the player.
		var standing = rig.playerObject.transform.position;
		rig.PressButton("SaveDone");
		Assert.False(Shown(gui.saveConfirmScreen));

		HeadlessHost.Reset(dataFolder);
		var run = World();
		SaveButton(run, new Vector3(4, 0, 6));
		HeadlessHost.Step(2);
		run.Load();
		Assert.True(Vector3.Distance(run.playerObject.transform.position, standing) < 0.01f);
		// The loaded fog is the texture on the loadFOW renderer's material. Pixel (2, 1) comes
		// back red while its neighbour (3, 1) is black, so just the revealed pixel carried over.
		var fog = (Texture2D)run.fogOfWar.loadFOW.GetComponent<Renderer>().material.GetTexture("_MainTex");
		Assert.Equal(Color.red, fog.GetPixel(2, 1));
		Assert.Equal(Color.black, fog.GetPixel(3, 1));
	}

	[Fact]
	public void DecliningSavesNothingReopeningAsksAgainAndTheDemoShowsItsOwnScreen() {
		var rig = World();
		var button = SaveButton(rig, new Vector3(4, 0, 6));
		var gui = rig.inGameGui;
		HeadlessHost.Step(2);
		rig.Load();
		button.SendMessage("PushButton"); // as NavPlayer does on reaching it
		// Declining closes the screen, and a second later still no file exists.
		rig.PressButton("DoNotSave");
		Assert.False(Shown(gui.saveConfirmScreen));
		HeadlessHost.Run(1);
		Assert.False(ES2.Exists("PlayerData1.txt"));
		button.SendMessage("PushButton");
		rig.PressButton("DoSave");
		Assert.True(HeadlessHost.RunUntil(() => Shown(gui.saveDoneButton), 1));
		rig.PressButton("SaveDone");
		// Pushing again after a finished save puts the screen back in its question state, with the
		// done text, done button and ring hidden.
		button.SendMessage("PushButton");
		Assert.True(Shown(gui.saveUiText) && Shown(gui.confirmSaveButton) && Shown(gui.cancelSaveButton));
		Assert.False(Shown(gui.saveDoneUiText) || Shown(gui.saveDoneButton) || Shown(gui.loadingRing));
		rig.PressButton("DoNotSave");

		// With forceDemoMode set, the push opens the demo confirm screen and leaves the normal one
		// shut.
		gui.forceDemoMode = true;
		button.SendMessage("PushButton");
		Assert.True(Shown(gui.saveConfirmScreen_demo) && Shown(gui.saveConfirmUiGroup_demo));
		Assert.False(Shown(gui.saveConfirmScreen));
	}

	/// <summary>
	/// The button, lid and animated lid all start hidden. A trigger box 4 units wide at (10, 0, -5)
	/// calls TriggerFalling on the button when a body enters it. The button's UniqueId lets its
	/// landed state be saved.
	/// </summary>
	static FallingStandingSaveButton FallingButton() {
		var go = Obj("FallingSaveButton", new Vector3(10, 0, 0), active: false);
		var fall = Add<FallingStandingSaveButton>(go);
		fall.animatedObject = Obj("FallingLid", parent: go.transform).transform;
		Anim(fall.animatedObject.gameObject, "Land:3");
		fall.saveButton = Obj("SaveButton", parent: go.transform).transform;
		fall.staticLid = Obj("Lid", parent: go.transform).transform;
		fall.landPS = Add<ParticleSystem>(Obj("LandPS", parent: go.transform));
		fall.fallSound = HeadlessHost.Sound("Fall", 2);
		fall.landSound = HeadlessHost.Sound("Land", 1);
		SaveId(fall, "FallingSaveButton");
		var zone = Obj("FallTrigger", new Vector3(10, 0, -5), active: false);
		var box = Add<BoxCollider>(zone);
		box.isTrigger = true;
		box.size = new Vector3(4, 4, 4);
		var trigger = Add<OnCollisionTrigger>(zone);
		trigger.listenerObject = new[] { go };
		trigger.funktionName = new[] { "TriggerFalling" };
		go.SetActive(true);
		zone.SetActive(true);
		return fall;
	}

	/// <summary>
	/// Counts how many times a clip appears in the host's record of played sounds.
	/// </summary>
	static int Plays(AudioClip clip) { return HeadlessHost.PlayedSounds.Count(c => c == clip); }

	[Fact]
	public void FallingSaveButtonLandsOnceWhenTriggeredAndIsLandedAfterALoad() {
		Sounds();
		var fall = FallingButton();
		var player = Body("Player", "Player", Vector3.zero);
		HeadlessHost.Step(2);
		Assert.False(Shown(fall.saveButton) || Shown(fall.staticLid) || Shown(fall.animatedObject));
		player.transform.position = new Vector3(10, 0, -5);
		HeadlessHost.Run(2.1f);
		Assert.True(fall.animatedObject.GetComponent<Animation>().IsPlaying("Land"));
		HeadlessHost.Run(1);
		Assert.True(fall.landPS.isPlaying);
		Assert.Equal(1, Plays(fall.landSound));
		// The player leaves and re-enters the zone. The button stays landed and no second fall or
		// land sound plays, so the fall happens once.
		player.transform.position = Vector3.zero;
		HeadlessHost.Step(2);
		player.transform.position = new Vector3(10, 0, -5);
		HeadlessHost.Run(2.1f);
		Assert.True(Shown(fall.saveButton) && Shown(fall.staticLid) && !Shown(fall.animatedObject));
		HeadlessHost.Run(5);
		Assert.Equal(1, Plays(fall.fallSound));
		Assert.Equal(1, Plays(fall.landSound));
		// SaveGame is called directly with no menu, so the landed state is saved through the
		// script's UniqueId.
		Singleton<SaveLoadManager>.Instance.SaveGame();

		HeadlessHost.Reset(dataFolder);
		Sounds();
		var run = FallingButton();
		HeadlessHost.Step(2);
		// After loading, eight seconds pass with the button shown landed and neither sound played,
		// so the restored state skips the fall.
		Singleton<SaveLoadManager>.Instance.LoadGame();
		HeadlessHost.Run(8);
		Assert.True(Shown(run.saveButton) && Shown(run.staticLid) && !Shown(run.animatedObject));
		Assert.Equal(0, Plays(run.fallSound) + Plays(run.landSound));
	}
}
