using UnityEngine;
using static GameTest;

/// <summary>
/// Issue 13's puzzles as the world scene wires them (placeholder art, clips with lengths), each saved through a UniqueId;
/// the scene start's load (for scenes without the player; PlayerRig.Load otherwise) and a save across a restart.
/// </summary>
public static class PuzzleTwoRig {

	public static AnimationCurve Linear() {
		var curve = new AnimationCurve();
		curve.AddKey(0, 0);
		curve.AddKey(1, 1);
		return curve;
	}

	static AudioClip Clip(string name) { return HeadlessHost.Sound(name, 1); }
	static Transform Part(string name, Transform parent, Vector3 position, bool active = true) { return Obj(name, position, parent, active).transform; }
	static T Part<T>(string name, Transform parent, Vector3 position = default(Vector3)) where T : Component { return Add<T>(Obj(name, position, parent)); }

	/// <summary>Marks go's scripts as saved under id, as the editor's id tool leaves a UniqueId.</summary>
	static void Saved(GameObject go, string id) {
		var unique = Add<UniqueId>(go);
		unique.uniqueId = id;
		unique.currentSaveType = UniqueId.saveType.ObjectScript;
		unique.listernerObject = go;
	}

	/// <summary>The world scene's first frame loads the slot; with none saved OnDeserialized still comes.</summary>
	public static void StartScene() {
		Singleton<SaveLoadManager>.Instance.LoadGame();
		HeadlessHost.Step();
	}

	/// <summary>Saves the slot and starts a new run on the same save folder (the caller builds the scene again).</summary>
	public static void SaveAndRestart(string dataFolder) {
		Singleton<SaveLoadManager>.Instance.SaveGame();
		HeadlessHost.Reset(dataFolder);
	}

	/// <summary>A trigger pad that tells listener's funktion, only for the carry object with that ID when one is given.</summary>
	public static FloorButton Pad(GameObject listener, string funktion, Vector3 position, string id = null, Transform parent = null) {
		var go = Obj("Pad " + funktion, position, parent, active: false);
		var box = Add<BoxCollider>(go);
		box.isTrigger = true;
		box.size = new Vector3(2, 1, 2);
		var pad = Add<FloorButton>(go);
		pad.listenerObject = listener;
		pad.funktionName = funktion;
		pad.listenForObjectID = id != null;
		pad.listenForID = id;
		go.SetActive(true);
		return pad;
	}

	/// <summary>A carry object (PlayerRig's) in the scene's carry-objects group.</summary>
	public static Transform CarryObject(string id, Vector3 position, Transform group) {
		var carried = PlayerRig.CarryObject(id, position);
		carried.SetParent(group);
		return carried;
	}

	// J36: the fruit tree at (10, 0, 0), its fruit (a carry object landing at (12, 0, 0)) and the frog at (0, 0, 10) with the
	// drop spot beside it (at (-3, 0, 8)) that feeds it the fruit.
	public static (FrogFruitTreePuzzle tree, FrogMonster frog, Transform fruit, FloorButton feed) FrogScene(PlayerRig rig, GameObject listener) {
		var fruit = CarryObject("Fruit", new Vector3(10, 3, 0), rig.carryObjectsGroup);
		var go = Obj("FruitTree", new Vector3(10, 0, 0), active: false);
		var tree = Add<FrogFruitTreePuzzle>(go);
		tree.treeAnimation = Anim(Obj("Tree", parent: go.transform), "DryIdle", "AppleTreeGrow:2", "AppleTreeSmackDrop1:0.5", "AppleTreeSmackDrop2:0.5", "DrySmack", "GreenSmack");
		var apple = Obj("Apple", new Vector3(10, 3, 0), go.transform);
		tree.appleAnimation = Anim(apple, "DryIdle", "TreeAppleGrow:2");
		tree.appleRenderer = Add<Renderer>(apple);
		tree.fruitDropLandTransform = Part("FruitLand", go.transform, new Vector3(12, 0, 0));
		tree.fruitCarryObjectTransform = fruit;
		tree.fallAnimationCurve = Linear();
		tree.dropLocationPlaceBlocker = Part("PlaceBlocker", go.transform, new Vector3(12, 0, 0));
		tree.listenerObject = new[] { listener };
		tree.funktionName = new[] { "PuzzleProgress" };
		tree.dropFruitSound = Clip("DropFruit");
		Saved(go, "fruit-tree");
		go.SetActive(true);

		var at = new Vector3(0, 0, 10);
		var frogGo = Obj("Frog", at, active: false);
		Add<BoxCollider>(frogGo).size = new Vector3(3, 2, 3);
		var frog = Add<FrogMonster>(frogGo);
		frog.frogObject = Obj("FrogModel", at, frogGo.transform);
		Anim(frog.frogObject, "Idle", "AngryIdle", "AngryHit", "Eat:5", "CreditsLook");
		Add<HeadLookController>(frog.frogObject);
		frog.thoungJoint = Obj("Tongue", at + Vector3.up, frog.frogObject.transform);
		frog.lidObject = Obj("Lid", at, frogGo.transform, active: false);
		frog.navObstacle = Part<NavMeshObstacle>("NavObstacle", frogGo.transform, at);
		frog.frogFruitObject = fruit.gameObject;
		frog.frogFruitTargetPos = Part("Mouth", frogGo.transform, at + Vector3.up);
		frog.frogFruitFinnishedPos = Part("FruitEaten", frogGo.transform, at + new Vector3(0, -1, 0));
		frog.playerTransform = rig.playerObject.transform;
		frog.navPlayerScript = rig.player;
		frog.growlAudioSource = Add<AudioSource>(frogGo);
		frog.growlAudioSource.clip = HeadlessHost.Sound("Growl", 600);
		frog.hitSound = Clip("FrogHit");
		frog.groakSounds = new[] { Clip("Groak") };
		frog.eatSound = Clip("Eat");
		frog.listenerObject = new[] { listener };
		frog.funktionName = new[] { "PuzzleProgress" };
		Saved(frogGo, "frog");
		frogGo.SetActive(true);
		return (tree, frog, fruit, Pad(frogGo, "Eat", new Vector3(-3, 0, 8), "Fruit"));
	}
	// J37: the raft at the origin floating to (0, 0, 40), turned a quarter, with the tank's spot (a pad listening for the gas
	// tank, at (0, 0, 1.5)) and the step-on trigger (at (0, 0, -1.5)) on board; the tank waits ashore at (6, 0, 0).
	public static GasTankRaftPuzzle Raft(Transform carryObjectsGroup, GameObject listener) {
		var go = Obj("GasTankRaftPuzzle", active: false);
		var raft = Add<GasTankRaftPuzzle>(go);
		raft.carryObjectsGroup = carryObjectsGroup;
		raft.gasTankCarryObject = CarryObject("GasTank", new Vector3(6, 0, 0), carryObjectsGroup);
		raft.raftGroup = Part("Raft", go.transform, Vector3.zero);
		raft.raftStartTransform = Part("RaftStart", go.transform, Vector3.zero);
		raft.raftEndTransform = Part("RaftEnd", go.transform, new Vector3(0, 0, 40));
		raft.raftEndTransform.rotation = Quaternion.Euler(0, 90, 0);
		raft.raftStartCollisionGround = Part("StartGround", go.transform, Vector3.zero);
		raft.raftEndCollisionGround = Part("EndGround", go.transform, new Vector3(0, 0, 40));
		raft.floatAnimationCurve = Linear();
		raft.raftShadowColliderTransform = Part("ShadowCollider", raft.raftGroup, Vector3.zero, active: false);
		raft.puzzleDoneMessageReciever = listener.transform;
		raft.puzzleDoneMessage = "PuzzleProgress";
		raft.bubblesPS = Part<ParticleSystem>("Bubbles", go.transform);
		raft.loosingSound = Clip("Loosing");
		raft.bubblesAudioSource = Add<AudioSource>(go);
		raft.bubblesAudioSource.clip = HeadlessHost.Sound("Bubbles", 600);
		Pad(go, "RaftHasTank", new Vector3(0, 0, 1.5f), "GasTank", raft.raftGroup);
		var step = Obj("StepOnTrigger", new Vector3(0, 0, -1.5f), raft.raftGroup);
		var box = Add<BoxCollider>(step);
		box.isTrigger = true;
		box.size = new Vector3(2, 1, 2);
		var trigger = Add<OnCollisionTrigger>(step);
		trigger.listenerObject = new[] { go };
		trigger.funktionName = new[] { "TriggerEntered" };
		Saved(go, "gas-tank-raft");
		go.SetActive(true);
		return raft;
	}
	// J38: the crane with its bridge (and the bridge's reflection on the water), the nav stops at both bridge ends, and a
	// panel on each side whose model crane and bridge show the panel's state; the crane's turns take 2 s.
	public static WaterTowerCranePuzzle Crane() {
		var go = Obj("WaterTowerCranePuzzle", active: false);
		var crane = Add<WaterTowerCranePuzzle>(go);
		crane.craneAnimation = Anim(Obj("Crane", parent: go.transform), "RotateCraneRight_copy:2", "RotateCraneLeft_copy:2");
		crane.craneBridgeTransform = Part("Bridge", go.transform, Vector3.zero);
		crane.craneBridgeWaterTransform = Part("BridgeReflection", go.transform, Vector3.zero);
		crane.leftBridgeNavStop = Part("LeftNavStop", go.transform, new Vector3(-5, 0, 0));
		crane.rightBridgeNavStop = Part("RightNavStop", go.transform, new Vector3(5, 0, 0));
		crane.craneAudioSource = Add<AudioSource>(go);
		crane.craneAudioSource.clip = Clip("CraneTurn");
		crane.bridgeTurnSound = Clip("BridgeTurn");
		crane.leftWaterTowerCranePanelScript = Panel("LeftPanel", new Vector3(-10, 0, 0));
		crane.rightWaterTowerCranePanelScript = Panel("RightPanel", new Vector3(10, 0, 0));
		Saved(go, "water-tower-crane");
		go.SetActive(true);
		return crane;
	}

	static WaterTowerCranePanel Panel(string name, Vector3 position) {
		var go = Obj(name, position, active: false);
		var panel = Add<WaterTowerCranePanel>(go);
		panel.craneRotGroup = Part("ModelCrane", go.transform, position);
		panel.bridgeRotGroup = Part("ModelBridge", go.transform, position);
		panel.turnSound = Clip("PanelTurn");
		Saved(go, name);
		go.SetActive(true);
		return panel;
	}
	/// <summary>J39's waypoints: a 6 m square at water depth 1 and a fifth point; the detour point sits inside the square.</summary>
	public static readonly Vector3[] SwimPoints = { new Vector3(0, -1, 0), new Vector3(6, -1, 0), new Vector3(6, -1, 6), new Vector3(0, -1, 6), new Vector3(-3, -1, 3) };

	// J39: the underwater cube with its propeller, its two water platforms, and the carry cube it becomes, flung onto the
	// bush ashore at (12, 0, 3).
	public static PropellerCubePuzzle PropellerCube(Transform carryObjectsGroup, GameObject listener) {
		var go = Obj("PropellerCubePuzzle", active: false);
		var cube = Add<PropellerCubePuzzle>(go);
		cube.underwaterCube = Part("UnderwaterCube", go.transform, new Vector3(0, -1, 0));
		cube.propellerJoint = Part("Propeller", cube.underwaterCube, new Vector3(0, -1, -0.5f));
		cube.swimWaypoints = System.Array.ConvertAll(SwimPoints, p => Part("Waypoint", go.transform, p));
		cube.detourPoint = Part("DetourPoint", go.transform, new Vector3(3, -1, 3));
		cube.landSpotTransform = Part("LandSpot", go.transform, new Vector3(12, 0, 3));
		cube.propellerCarryCube = CarryObject("PropellerCube", new Vector3(12, 0, 3), carryObjectsGroup);
		cube.propellerCarryCubeAudioSource = Add<AudioSource>(cube.propellerCarryCube.gameObject);
		cube.propellerCarryCubeAudioSource.clip = HeadlessHost.Sound("PropellerIdle", 600);
		cube.propellerCarryCubeRotGroup = Part("RotGroup", cube.propellerCarryCube, new Vector3(12, 0, 3));
		cube.propellerCarryCubeFlyPS = Part<ParticleSystem>("FlyPS", cube.propellerCarryCube);
		cube.landOnBush = Anim(Obj("Bush", new Vector3(12, 0, 3), go.transform), "LandOn");
		cube.landOnBushPS = Part<ParticleSystem>("BushPS", go.transform);
		cube.flipJumpAnimationCurve = Linear();
		cube.flyOutSound = Clip("FlyOut");
		cube.audioSource1 = Add<AudioSource>(cube.underwaterCube.gameObject);
		cube.audioSource1.clip = HeadlessHost.Sound("PropellerSwim", 600);
		cube.platformScript1 = Platform("Platform1", go.transform, new Vector3(-4, 0, 0));
		cube.platformScript2 = Platform("Platform2", go.transform, new Vector3(4, 0, 8));
		cube.listenerObject = new[] { listener };
		cube.funktionName = new[] { "PuzzleProgress" };
		Saved(go, "propeller-cube");
		go.SetActive(true);
		return cube;
	}

	static PropellerCubeWaterPlatform Platform(string name, Transform parent, Vector3 position) {
		var platform = Part<PropellerCubeWaterPlatform>(name, parent, position);
		platform.collisionGround = Part("CollisionGround", platform.transform, position);
		var link = Part<OffMeshLink>("Link", platform.transform, position);
		link.startTransform = Part("LinkStart", link.transform, position + new Vector3(0, 0, -2));
		link.endTransform = Part("LinkEnd", link.transform, position);
		platform.offMeshLinks = new[] { link };
		platform.animationObject = Anim(Obj("PlatformModel", position, platform.transform), "PlatformUp", "PlatformDown");
		platform.upPsSystems = new[] { Part<ParticleSystem>("UpPS", platform.transform) };
		platform.downPsSystems = new[] { Part<ParticleSystem>("DownPS", platform.transform) };
		platform.upSound = Clip("PlatformUp");
		platform.downSound = Clip("PlatformDown");
		platform.audioSource1 = Add<AudioSource>(platform.gameObject);
		return platform;
	}
	/// <summary>
	/// The hidden forest's music and light: the world music, the colour overlay, and the forest's two zone triggers that
	/// HiddenForestMusicLightManager retargets.
	/// </summary>
	public static HiddenForestMusicLightManager HiddenForest() {
		SoundRig.Music();
		var overlayGo = Obj("WorldColorOverlay", active: false);
		var overlay = Add<WorldColorOverlay>(overlayGo);
		overlay.vignetteGUI = Part<GUITexture>("Vignette", overlayGo.transform);
		overlay.skyPlaneRenderer = Part<Renderer>("SkyPlane", overlayGo.transform);
		overlay.overlayColors = new[] {
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest, multiplyColor = Color.black },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest_light, multiplyColor = Color.white } };
		overlayGo.SetActive(true);
		var go = Obj("HiddenForestMusicLightManager", active: false);
		var forest = Add<HiddenForestMusicLightManager>(go);
		forest.musicCrossfadeTrigger1 = Part<MusicCrossfadeTrigger>("ForestZone1", go.transform);
		forest.musicCrossfadeTrigger2 = Part<MusicCrossfadeTrigger>("ForestZone2", go.transform);
		forest.lightCrossfadeTrigger1 = Add<ColorOverlayTrigger>(forest.musicCrossfadeTrigger1.gameObject);
		forest.lightCrossfadeTrigger2 = Add<ColorOverlayTrigger>(forest.musicCrossfadeTrigger2.gameObject);
		go.SetActive(true);
		return forest;
	}

	// J40: the mimic's area (a 16 m trigger round the origin) with its two pads at (-4, 0, -4) and (4, 0, 4), each relayed
	// to the link that completes the puzzle; the ladder it opens; the creature (tagged NPC, so that it presses pads) and
	// its flight to (0, 0, 6), then (10, 0, 10), hiding at (12, 0, 12); and the hidden creature at (14, 0, -4) with the
	// protopack it hands over (and the player's item button, which its reveal presses).
	public static (MimicCreaturePuzzle mimic, MimicCreatureHiddenPuzzle hidden) MimicScene(PlayerRig rig, GameObject listener) {
		Add<SteamAchievmentFriendFoeDetector>(Obj("FriendFoeDetector"));
		if (rig.itemButton == null) rig.AddItemButton();
		rig.soundFx.stickHitClips = new[] { Clip("StickHit") };
		var hiddenGo = Obj("MimicCreatureHidden", new Vector3(14, 0, -4), active: false);
		hiddenGo.layer = PlayerRig.Layer("MoveHere(Object)");
		Add<BoxCollider>(hiddenGo).enabled = false;
		var hidden = Add<MimicCreatureHiddenPuzzle>(hiddenGo);
		hidden.itembuttonScript = rig.itemButton;
		hidden.navPlayerScript = rig.player;
		hidden.playerTransform = rig.playerObject.transform;
		var model = Obj("HiddenCreature", new Vector3(14, 0, -4), hiddenGo.transform, active: false);
		hidden.creatureTransform = model.transform;
		hidden.animationObject = Anim(model, "Hidden", "LookOut", "Reviled:6", "AttachProtopack", "Idle2", "Smacked", "Greet");
		hidden.headLookControllerScript = Add<HeadLookController>(model);
		hidden.protopack = Part("HandedProtopack", model.transform, new Vector3(14, 1, -4), active: false);
		hidden.smackPS = Part<ParticleSystem>("SmackPS", hiddenGo.transform);
		hidden.giveProtopackSound = Clip("GiveProtopack");
		hidden.characterHitSounds = new[] { Clip("MimicHit") };
		hidden.greetSound = Clip("MimicGreet");
		hidden.stickHitSound = Clip("StickHit");
		hidden.listenerObject = new[] { listener };
		hidden.funktionName = new[] { "PuzzleProgress" };
		Saved(hiddenGo, "mimic-hidden");
		hiddenGo.SetActive(true);

		var go = Obj("MimicCreaturePuzzle", active: false);
		var area = Add<BoxCollider>(go);
		area.isTrigger = true;
		area.size = new Vector3(16, 4, 16);
		var mimic = Add<MimicCreaturePuzzle>(go);
		mimic.mimicCreatureHiddenPuzzleScript = hidden;
		mimic.agentTarget = Part("AgentTarget", go.transform, Vector3.zero);
		mimic.mimicLowerLocalTarget = Part("PlayerMirror", go.transform, Vector3.zero);
		var creature = Obj("MimicCreature", new Vector3(0, 0, 4), go.transform);
		creature.tag = "NPC";
		Add<BoxCollider>(creature);
		mimic.creatureTransform = creature.transform;
		mimic.agent = Add<NavMeshAgent>(creature);
		mimic.creatureAnimation = Anim(creature, "Idle", "Run");
		mimic.headLookController = Add<HeadLookController>(creature);
		mimic.startTransform = Part("FleeStart", go.transform, new Vector3(0, 0, 6));
		mimic.hidingTransform = Part("HidingSpot", go.transform, new Vector3(10, 0, 10));
		mimic.hideTransform = Part("Hide", go.transform, new Vector3(12, 0, 12));
		mimic.ladderAnimation = Anim(Obj("Ladder", new Vector3(-8, 0, 0), go.transform), "LadderOpen");
		mimic.ladderOffMeshLink = Part<OffMeshLink>("LadderLink", go.transform, new Vector3(-8, 0, 0));
		mimic.ladderOffMeshLink.startTransform = Part("LadderBottom", mimic.ladderOffMeshLink.transform, new Vector3(-8, 0, 1));
		mimic.ladderOffMeshLink.endTransform = Part("LadderTop", mimic.ladderOffMeshLink.transform, new Vector3(-8, 4, -1));
		mimic.ladderOffMeshLink.activated = false;
		mimic.ladderSound = Clip("LadderOpen");
		var link = Part<PuzzleLink>("MimicPadsLink", go.transform);
		link.PuzzleElements = 2;
		link.listenerObject = new[] { go };
		link.funktionName = new[] { "CompletePuzzle" };
		foreach (var at in new[] { new Vector3(-4, 0, -4), new Vector3(4, 0, 4) }) {
			var relay = Part<MimicPuzzleFloorButton>("MimicPadRelay", go.transform, at);
			relay.puzzleLinkScript = link;
			relay.progressAudioClip = new[] { Clip("MimicPad1"), Clip("MimicPad2") };
			Pad(relay.gameObject, "PuzzleProgress", at, parent: go.transform);
		}
		Saved(go, "mimic");
		go.SetActive(true);
		return (mimic, hidden);
	}
}
