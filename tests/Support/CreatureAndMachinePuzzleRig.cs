using UnityEngine;
using static GameTest;

/// <summary>
/// The puzzles as the world scene wires them (placeholder art, clips with lengths), each saved through a UniqueId
/// and telling "PuzzleProgress" to the listener given. Load and save across a restart with PuzzleRig's (PlayerRig.Load where
/// the player is built).
/// </summary>
public static class CreatureAndMachinePuzzleRig {

	static AudioClip Clip(string name) { return HeadlessHost.Sound(name, 1); }
	static AudioSource Source(GameObject go, string clip) { var source = Add<AudioSource>(go); source.clip = HeadlessHost.Sound(clip, 600); return source; }
	static T Part<T>(string name, Transform parent, Vector3? position = null) where T : Component { return Add<T>(parent.gameObject.Child(name, position).gameObject); }

	/// <summary>Marks go's scripts as saved under id (PuzzleRig's) and activates it, as the scene's load does.</summary>
	static void Saved(GameObject go, string id) {
		PuzzleRig.Saved(go, id);
		go.SetActive(true);
	}

	/// <summary>A floor pad that tells listener's funktion, only for the carry object with that ID.</summary>
	static void Pad(GameObject listener, string funktion, Vector3 position, string id, Transform parent = null) {
		var pad = PuzzleRig.Pad(listener, position, parent);
		pad.funktionName = funktion;
		pad.listenForObjectID = true;
		pad.listenForID = id;
	}

	static Transform CarryObject(string id, Vector3 position, Transform group) {
		var carried = PlayerRig.CarryObject(id, position);
		carried.SetParent(group);
		return carried;
	}

	// The fruit tree at (10, 0, 0) with its fruit (a carry object) falling to (12, 0, 0), and the frog at (0, 0, 10)
	// with its feeding spot (a pad listening for the fruit) at (-3, 0, 8).
	public static (FrogFruitTreePuzzle tree, FrogMonster frog, Transform fruit) FrogScene(PlayerRig rig, GameObject listener) {
		var fruit = CarryObject("Fruit", new Vector3(10, 3, 0), rig.carryObjectsGroup);
		var go = Obj("FruitTree", new Vector3(10, 0, 0), active: false);
		var tree = Add<FrogFruitTreePuzzle>(go);
		tree.treeAnimation = Anim(Obj("Tree", parent: go.transform), "DryIdle", "AppleTreeGrow:2", "AppleTreeSmackDrop1:0.5", "AppleTreeSmackDrop2:0.5", "DrySmack", "GreenSmack");
		var apple = Obj("Apple", new Vector3(10, 3, 0), go.transform);
		tree.appleAnimation = Anim(apple, "DryIdle", "TreeAppleGrow:2");
		tree.appleRenderer = Add<Renderer>(apple);
		tree.fruitDropLandTransform = go.Child("FruitLand", new Vector3(12, 0, 0));
		tree.dropLocationPlaceBlocker = go.Child("PlaceBlocker", new Vector3(12, 0, 0));
		tree.fruitCarryObjectTransform = fruit;
		tree.fallAnimationCurve = PuzzleRig.Linear();
		tree.dropFruitSound = Clip("DropFruit");
		tree.listenerObject = new[] { listener };
		tree.funktionName = new[] { "PuzzleProgress" };
		Saved(go, "fruit-tree");

		var at = new Vector3(0, 0, 10);
		go = Obj("Frog", at, active: false);
		Add<BoxCollider>(go).size = new Vector3(3, 2, 3);
		var frog = Add<FrogMonster>(go);
		frog.frogObject = Obj("FrogModel", at, go.transform);
		Anim(frog.frogObject, "Idle", "AngryIdle", "AngryHit", "Eat:5");
		Add<HeadLookController>(frog.frogObject);
		frog.thoungJoint = Obj("Tongue", at + Vector3.up, frog.frogObject.transform);
		frog.lidObject = Obj("Lid", at, go.transform, active: false);
		frog.navObstacle = Part<NavMeshObstacle>("NavObstacle", go.transform, at);
		frog.frogFruitObject = fruit.gameObject;
		frog.frogFruitTargetPos = go.Child("Mouth", at + Vector3.up);
		frog.frogFruitFinnishedPos = go.Child("FruitEaten", at - Vector3.up);
		frog.playerTransform = rig.playerObject.transform;
		frog.navPlayerScript = rig.player;
		frog.growlAudioSource = Source(go, "Growl");
		frog.groakSounds = new[] { Clip("Groak") };
		frog.eatSound = Clip("Eat");
		frog.listenerObject = new[] { listener };
		frog.funktionName = new[] { "PuzzleProgress" };
		Saved(go, "frog");
		Pad(go, "Eat", new Vector3(-3, 0, 8), "Fruit");
		return (tree, frog, fruit);
	}

	// The raft at the origin, floating to (0, 0, 40) turned a quarter, with the tank's spot (a pad listening for the
	// gas tank) at (0, 0, 1.5) and the step-on trigger at (0, 0, -1.5) on board; the tank waits ashore at (6, 0, 0).
	public static GasTankRaftPuzzle Raft(GameObject listener) {
		var go = Obj("GasTankRaftPuzzle", active: false);
		var raft = Add<GasTankRaftPuzzle>(go);
		raft.carryObjectsGroup = Obj("CarryObjects").transform;
		raft.gasTankCarryObject = CarryObject("GasTank", new Vector3(6, 0, 0), raft.carryObjectsGroup);
		raft.raftGroup = go.Child("Raft");
		raft.raftStartTransform = go.Child("RaftStart");
		raft.raftEndTransform = go.Child("RaftEnd", new Vector3(0, 0, 40));
		raft.raftEndTransform.rotation = Quaternion.Euler(0, 90, 0);
		raft.raftStartCollisionGround = go.Child("StartGround");
		raft.raftEndCollisionGround = go.Child("EndGround", new Vector3(0, 0, 40));
		raft.raftShadowColliderTransform = raft.raftGroup.gameObject.Child("ShadowCollider", Vector3.zero, active: false);
		raft.floatAnimationCurve = PuzzleRig.Linear();
		raft.puzzleDoneMessageReciever = listener.transform;
		raft.puzzleDoneMessage = "PuzzleProgress";
		raft.bubblesPS = Part<ParticleSystem>("Bubbles", go.transform);
		raft.bubblesAudioSource = Source(go, "Bubbles");
		raft.loosingSound = Clip("Loosing");
		Pad(go, "RaftHasTank", new Vector3(0, 0, 1.5f), "GasTank", raft.raftGroup);
		PuzzleRig.Gate(new Vector3(0, 0, -1.5f), go, "TriggerEntered", parent: raft.raftGroup);
		Saved(go, "gas-tank-raft");
		return raft;
	}

	// The crane (its turns take 2 s) with its bridge and the bridge's reflection, the nav stops at both bridge ends,
	// and a panel on each side whose model crane and bridge show the panel's state.
	public static WaterTowerCranePuzzle Crane() {
		var go = Obj("WaterTowerCranePuzzle", active: false);
		var crane = Add<WaterTowerCranePuzzle>(go);
		crane.craneAnimation = Anim(Obj("Crane", parent: go.transform), "RotateCraneRight_copy:2", "RotateCraneLeft_copy:2");
		crane.craneBridgeTransform = go.Child("Bridge");
		crane.craneBridgeWaterTransform = go.Child("BridgeReflection");
		crane.leftBridgeNavStop = go.Child("LeftNavStop", new Vector3(-5, 0, 0));
		crane.rightBridgeNavStop = go.Child("RightNavStop", new Vector3(5, 0, 0));
		crane.craneAudioSource = Source(go, "CraneTurn");
		crane.bridgeTurnSound = Clip("BridgeTurn");
		crane.leftWaterTowerCranePanelScript = Panel("LeftPanel", new Vector3(-10, 0, 0));
		crane.rightWaterTowerCranePanelScript = Panel("RightPanel", new Vector3(10, 0, 0));
		Saved(go, "water-tower-crane");
		return crane;
	}

	static WaterTowerCranePanel Panel(string name, Vector3 position) {
		var go = Obj(name, position, active: false);
		var panel = Add<WaterTowerCranePanel>(go);
		panel.craneRotGroup = go.Child("ModelCrane", position);
		panel.bridgeRotGroup = go.Child("ModelBridge", position);
		panel.turnSound = Clip("PanelTurn");
		Saved(go, name);
		return panel;
	}

	/// <summary>The propeller cube's waypoints: a 6 m square 1 m under water and a fifth point; the detour point is the square's middle.</summary>
	public static readonly Vector3[] SwimPoints = { new Vector3(0, -1, 0), new Vector3(6, -1, 0), new Vector3(6, -1, 6), new Vector3(0, -1, 6), new Vector3(-3, -1, 3) };

	// The underwater cube with its propeller, its two water platforms, and the carry cube it becomes, flung onto the
	// bush ashore at (12, 0, 3).
	public static PropellerCubePuzzle PropellerCube(GameObject listener) {
		var go = Obj("PropellerCubePuzzle", active: false);
		var cube = Add<PropellerCubePuzzle>(go);
		cube.underwaterCube = go.Child("UnderwaterCube", SwimPoints[0]);
		cube.propellerJoint = cube.underwaterCube.gameObject.Child("Propeller", SwimPoints[0]);
		cube.audioSource1 = Source(cube.underwaterCube.gameObject, "PropellerSwim");
		cube.swimWaypoints = System.Array.ConvertAll(SwimPoints, p => go.Child("Waypoint", p));
		cube.detourPoint = go.Child("DetourPoint", new Vector3(3, -1, 3));
		var land = new Vector3(12, 0, 3);
		cube.landSpotTransform = go.Child("LandSpot", land);
		cube.propellerCarryCube = CarryObject("PropellerCube", land, Obj("CarryObjects").transform);
		cube.propellerCarryCubeAudioSource = Source(cube.propellerCarryCube.gameObject, "PropellerIdle");
		cube.propellerCarryCubeRotGroup = cube.propellerCarryCube.gameObject.Child("RotGroup", land);
		cube.propellerCarryCubeFlyPS = Part<ParticleSystem>("FlyPS", cube.propellerCarryCube);
		cube.landOnBush = Anim(Obj("Bush", land, go.transform), "LandOn");
		cube.landOnBushPS = Part<ParticleSystem>("BushPS", go.transform);
		cube.flipJumpAnimationCurve = PuzzleRig.Linear();
		cube.flyOutSound = Clip("FlyOut");
		cube.platformScript1 = Platform(go.transform, new Vector3(-4, 0, 0));
		cube.platformScript2 = Platform(go.transform, new Vector3(4, 0, 8));
		cube.listenerObject = new[] { listener };
		cube.funktionName = new[] { "PuzzleProgress" };
		Saved(go, "propeller-cube");
		return cube;
	}

	static PropellerCubeWaterPlatform Platform(Transform parent, Vector3 position) {
		var platform = Part<PropellerCubeWaterPlatform>("Platform", parent, position);
		platform.collisionGround = platform.transform.gameObject.Child("CollisionGround", position);
		var link = Part<OffMeshLink>("Link", platform.transform, position);
		link.startTransform = link.transform.gameObject.Child("LinkStart", position - new Vector3(0, 0, 2));
		link.endTransform = link.transform.gameObject.Child("LinkEnd", position);
		platform.offMeshLinks = new[] { link };
		platform.animationObject = Anim(Obj("PlatformModel", position, platform.transform), "PlatformUp", "PlatformDown");
		platform.upPsSystems = new[] { Part<ParticleSystem>("UpPS", platform.transform) };
		platform.downPsSystems = new[] { Part<ParticleSystem>("DownPS", platform.transform) };
		platform.upSound = Clip("PlatformUp");
		platform.downSound = Clip("PlatformDown");
		platform.audioSource1 = Add<AudioSource>(platform.gameObject);
		return platform;
	}

	/// <summary>The hidden forest: the world music, the colour overlay, and the two forest zones the manager retargets.</summary>
	public static HiddenForestMusicLightManager HiddenForest() {
		SoundRig.Music();
		var overlayGo = Obj("WorldColorOverlay", active: false);
		var overlay = Add<WorldColorOverlay>(overlayGo);
		overlay.vignetteGUI = Part<GUITexture>("Vignette", overlayGo.transform);
		overlay.skyPlaneRenderer = Part<Renderer>("SkyPlane", overlayGo.transform);
		overlay.overlayColors = new[] {
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest_light } };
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

	// The mimic's area (a 16 m trigger round the origin) with its pads at (-4, 0, -4) and (4, 0, 4), each relayed to the
	// link that solves it; the ladder it opens; the creature (tagged NPC, so it presses pads) fleeing to (0, 0, 6), then
	// (10, 0, 10), hiding at (12, 0, 12); and the hidden creature at (14, 0, -4), clickable, with the protopack it hands
	// over (and the player's item button, which its reveal presses).
	public static (MimicCreaturePuzzle mimic, MimicCreatureHiddenPuzzle hidden) MimicScene(PlayerRig rig, GameObject listener) {
		CreatureRig.FriendFoe();
		rig.AddItemButton();
		rig.soundFx.stickHitClips = new[] { Clip("StickHit") };
		var at = new Vector3(14, 0, -4);
		var go = Obj("MimicCreatureHidden", at, active: false);
		go.layer = PlayerRig.Layer("MoveHere(Object)");
		Add<BoxCollider>(go);
		var hidden = Add<MimicCreatureHiddenPuzzle>(go);
		hidden.itembuttonScript = rig.itemButton;
		hidden.navPlayerScript = rig.player;
		hidden.playerTransform = rig.playerObject.transform;
		hidden.creatureTransform = go.Child("HiddenCreature", at, active: false);
		hidden.animationObject = Anim(hidden.creatureTransform.gameObject, "Hidden", "LookOut", "Reviled:6", "AttachProtopack", "Idle2", "Smacked", "Greet");
		hidden.headLookControllerScript = Add<HeadLookController>(hidden.creatureTransform.gameObject);
		hidden.protopack = hidden.creatureTransform.gameObject.Child("HandedProtopack", at + Vector3.up, active: false);
		hidden.smackPS = Part<ParticleSystem>("SmackPS", go.transform);
		hidden.giveProtopackSound = Clip("GiveProtopack");
		hidden.listenerObject = new[] { listener };
		hidden.funktionName = new[] { "PuzzleProgress" };
		Saved(go, "mimic-hidden");

		go = Obj("MimicCreaturePuzzle", active: false);
		var area = Add<BoxCollider>(go);
		area.isTrigger = true;
		area.size = new Vector3(16, 4, 16);
		var mimic = Add<MimicCreaturePuzzle>(go);
		mimic.mimicCreatureHiddenPuzzleScript = hidden;
		mimic.agentTarget = go.Child("AgentTarget");
		mimic.mimicLowerLocalTarget = go.Child("PlayerMirror");
		var creature = Obj("MimicCreature", new Vector3(0, 0, 4), go.transform);
		creature.tag = "NPC";
		Add<BoxCollider>(creature);
		mimic.creatureTransform = creature.transform;
		mimic.agent = Add<NavMeshAgent>(creature);
		mimic.creatureAnimation = Anim(creature, "Idle", "Run");
		mimic.headLookController = Add<HeadLookController>(creature);
		mimic.startTransform = go.Child("FleeStart", new Vector3(0, 0, 6));
		mimic.hidingTransform = go.Child("HidingSpot", new Vector3(10, 0, 10));
		mimic.hideTransform = go.Child("Hide", new Vector3(12, 0, 12));
		mimic.ladderAnimation = Anim(Obj("Ladder", new Vector3(-8, 0, 0), go.transform), "LadderOpen");
		mimic.ladderSound = Clip("LadderOpen");
		var ladder = mimic.ladderOffMeshLink = Part<OffMeshLink>("LadderLink", go.transform, new Vector3(-8, 0, 0));
		ladder.startTransform = ladder.transform.gameObject.Child("LadderBottom", new Vector3(-8, 0, 1));
		ladder.endTransform = ladder.transform.gameObject.Child("LadderTop", new Vector3(-8, 4, -1));
		ladder.activated = false;
		var link = Part<PuzzleLink>("MimicPadsLink", go.transform);
		link.PuzzleElements = 2;
		link.listenerObject = new[] { go };
		link.funktionName = new[] { "CompletePuzzle" };
		foreach (var pad in new[] { new Vector3(-4, 0, -4), new Vector3(4, 0, 4) }) {
			var relay = Part<MimicPuzzleFloorButton>("MimicPadRelay", go.transform, pad);
			relay.puzzleLinkScript = link;
			relay.progressAudioClip = new[] { Clip("MimicPad1"), Clip("MimicPad2") };
			PuzzleRig.Pad(relay.gameObject, pad, go.transform);
		}
		Saved(go, "mimic");
		return (mimic, hidden);
	}

	// The crab puzzle with one crab (id 0) at the origin, the crab's scare zone (radius 5, its move collider) and hide
	// zone (radius 1.5) round it, each telling it who came, and its link "CrabOffMeshLink" from (0, 0, 5) to (0, 0, 12).
	public static (CarryCrabPuzzle puzzle, CarryCrabCreature crab) CrabScene() {
		var go = Obj("CarryCrabPuzzle", active: false);
		var puzzle = Add<CarryCrabPuzzle>(go);
		puzzle.carryCrabsGroup = go.Child("CarryCrabs");
		var link = puzzle.offMeshLink = Part<OffMeshLink>("CrabOffMeshLink", go.transform, new Vector3(0, 0, 5));
		link.startTransform = link.transform.gameObject.Child("LinkStart", new Vector3(0, 0, 5));
		link.endTransform = link.transform.gameObject.Child("LinkEnd", new Vector3(0, 0, 12));
		var crab = Part<CarryCrabCreature>("CarryCrab", puzzle.carryCrabsGroup);
		crab.carryCrabPuzzleObject = go.transform;
		crab.agent = Add<NavMeshAgent>(crab.gameObject);
		crab.animationObject = Anim(Obj("CrabModel", parent: crab.transform), "Idle", "Walk_copy", "Hide", "Reveal");
		crab.moveToRotGroup = crab.transform.gameObject.Child("MoveToRot");
		crab.moveHereTransform = crab.moveToRotGroup.gameObject.Child("MoveHere", Vector3.forward);
		crab.moveCollider = CrabZone(crab, "TriggerMove", 5);
		CrabZone(crab, "TriggerHide", 1.5f);
		crab.hideFX = Part<ParticleSystem>("HideFX", crab.transform);
		crab.alertFX = Part<ParticleSystem>("AlertFX", crab.transform);
		crab.walkDustFX = Part<ParticleSystem>("WalkDust", crab.transform);
		crab.hideSound = Clip("CrabHide");
		crab.revealSound = Clip("CrabReveal");
		crab.hitScared = Clip("CrabScared");
		Saved(go, "carry-crab");
		return (puzzle, crab);
	}

	static SphereCollider CrabZone(CarryCrabCreature crab, string message, float radius) {
		var zone = Part<SphereCollider>(message, crab.transform);
		zone.isTrigger = true;
		zone.radius = radius;
		var send = Add<OnCollisionSendObject>(zone.gameObject);
		send.listenerObject = new[] { crab.gameObject };
		send.funktionName = new[] { message };
		return zone;
	}
}
