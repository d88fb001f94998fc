/*
 * Builds the world scene's creatures in a headless test host from plain GameObjects, adding each
 * script and filling its fields by hand. Most builders create the root inactive, wire every field
 * and activate it last, so Unity's Awake and OnEnable see a fully wired object. Several take a
 * PlayerRig and pull the player, its carry-objects group, GUI or look target from it. Saved
 * creatures get a UniqueId through Saved. Creatures that message a camera, stinger or other node
 * are pointed at MessageLog hooks that record what arrives. StartWorld steps one frame and only
 * then loads the save slot.
 */
using UnityEngine;
using static GameTest;

/// <summary>
/// The creatures as the world scene wires them, each next to a PlayerRig: the egg guardian with its eggs and music,
/// the ship-repair and seed-bag creatures, the battery robot with its tunnel, and the friend-foe detector they report to.
/// </summary>
public static class CreatureRig {

	/// <summary>
	/// Every sound here is a named clip from HeadlessHost.Sound with length 1, so clips differ only
	/// by their name.
	/// </summary>
	static AudioClip Clip(string name) { return HeadlessHost.Sound(name, 1); }
	/// <summary>Adds looping clips (idles, walks, loops) to an animation, one second long.</summary>
	static Animation Loops(Animation animation, params string[] clips) {
		// Each name becomes a looping clip of length 1, added after the one-shot clips Anim
		// already put on the animation; the same Animation comes back, so calls nest as
		// Loops(Anim(...), ...).
		foreach (var clip in clips) HeadlessHost.AddClip(animation, clip, 1, true);
		return animation;
	}

	/// <summary>
	/// Every call makes a fresh child object under parent, even when the name repeats, and returns
	/// the ParticleSystem added to it.
	/// </summary>
	static ParticleSystem Particles(string name, Transform parent) { return Add<ParticleSystem>(Obj(name, parent: parent)); }

	/// <summary>The world's first frame: every object starts, then SceneStartLoad's first Update loads the slot.</summary>
	public static void StartWorld(PlayerRig rig) {
		// One step runs the first frame for the objects built so far; Load comes after it, so
		// their scripts have already started when the saved slot is applied.
		HeadlessHost.Step();
		rig.Load();
	}

	/// <summary>The achievement detector listing the given creature colliders.</summary>
	public static SteamAchievmentFriendFoeDetector FriendFoe(params Transform[] creatures) {
		var go = Obj("FriendFoeDetector", active: false);
		var detector = Add<SteamAchievmentFriendFoeDetector>(go);
		// With no arguments, params passes an empty array, so MimicScene's FriendFoe() call leaves
		// the detector with an empty creature list.
		detector.creatures = creatures;
		// Activated only after creatures is set, so the detector's Awake and OnEnable already see
		// the list.
		go.SetActive(true);
		return detector;
	}

	/// <summary>A head bone under the model, turned by a HeadLookController towards target.</summary>
	static HeadLookController HeadLook(GameObject model, Transform target) {
		// The head sits 1.5 m above the model's position and is parented to the model, so it moves
		// with it; a model at (10, 0, 0) gets its head at (10, 1.5, 0).
		var head = Obj("Head", model.transform.position + new Vector3(0, 1.5f, 0), model.transform);
		// The controller goes on the model itself, not on the head bone it turns.
		var look = Add<HeadLookController>(model);
		look.targetObject = target;
		// One segment whose first and last transform are both the head, so only that single bone
		// bends towards target; the unaffected-joints list below is set to an empty array instead
		// of being left unset.
		look.segments = new[] { new BendingSegment { firstTransform = head.transform, lastTransform = head.transform } };
		look.nonAffectedJoints = new NonAffectedJoints[0];
		return look;
	}

	/// <summary>An egg: a carry object with its place blocker, in the carry objects' group.</summary>
	static GameObject Egg(int index, Vector3 position, Transform group) {
		// The carry ID is "Egg" plus the index, so index 2 gives "Egg2"; EggCreature passes 0, 1
		// and 2, giving three distinct IDs.
		var egg = PlayerRig.CarryObject("Egg" + index, position);
		egg.SetParent(group);
		// The place blocker is parented to the egg at the egg's own position, so it travels with
		// the egg when carried.
		Obj("PlaceBlocker", position, egg);
		return egg.gameObject;
	}

	/// <summary>
	/// The egg guardian asleep at its safe zone (zone), its three eggs around it; the hit collider (tagged TalkToMe, with
	/// EggCreatureHitLogic) is the creature's first child.
	/// </summary>
	public static EggCreature EggCreature(PlayerRig rig, Vector3 zone) {
		// The NavMeshAgent sits on the root, so the agent moves the whole creature with its
		// children.
		var go = Obj("EggCreature", zone, active: false);
		Add<NavMeshAgent>(go);
		var egg = Add<EggCreature>(go);
		// Made as the root's first child; that position, which the summary promises, holds only
		// while no other object is parented to go.transform before this line.
		var hit = Obj("HitCollider", zone, go.transform);
		hit.tag = "TalkToMe";
		Add<BoxCollider>(hit).size = new Vector3(1, 2, 1);
		// The hit logic points back at the root, so hits on this child collider reach the
		// EggCreature script.
		Add<EggCreatureHitLogic>(hit).EggCreatureObject = go;
		var model = egg.CreatureObject = Obj("Model", zone, go.transform);
		// The six one-shot clips come first, PickupCarryObject with its ':1.2' length, then Loops
		// adds the six looping idles, runs and sleep states.
		Loops(Anim(model, "PickupCarryObject:1.2", "DropCarryObject", "Hit", "HitLoopEnd", "IdleToSleep", "WakeUp"),
			"Idle", "Run_copy", "CarryObjectIdle", "HitLoop", "SleepIdle", "CreditsIdle");
		var steps = Add<EggCreatureAnimationEvents>(model);
		steps.eggCreatureScript = egg;
		steps.footstepsPS = Particles("Footprints", go.transform);
		steps.footstepsSmokePS = Particles("FootSmoke", go.transform);
		// Both feet sit 0.3 m either side of the model's centre and 0.1 m up, parented to the
		// model so the footprints follow its steps.
		steps.leftFootTransform = Obj("LeftFoot", zone + new Vector3(-0.3f, 0.1f, 0), model.transform).transform;
		steps.rightFootTransform = Obj("RightFoot", zone + new Vector3(0.3f, 0.1f, 0), model.transform).transform;
		steps.footstepAudioClips = new[] { Clip("EggStep0"), Clip("EggStep1") };
		// The look-at, follow and egg targets below are made without a parent, so moving the
		// creature never drags them along.
		egg.headLookTransform = Obj("EggCreatureLookAt", zone).transform;
		HeadLook(model, egg.headLookTransform);
		egg.carryJointTransform = Obj("CarryJoint", zone + new Vector3(0, 1, 0), model.transform).transform;
		// The carried egg's spot hangs 1.5 m up and 0.3 m forward under the root, not the model,
		// so model animation does not move it.
		egg.carryEggTransform = Obj("CarryEgg", zone + new Vector3(0, 1.5f, 0.3f), go.transform).transform;
		egg.headPatchTransform = Obj("HeadPatch", zone, model.transform, active: false).transform;
		egg.dropCheckRotTrans = Obj("DropCheckRot", zone, go.transform).transform;
		// DropCheck sits 1 m up and 2 m ahead inside DropCheckRot, so turning DropCheckRot swings
		// it round the creature; for zone (0, 0, 0) it starts at (0, 1, 2).
		egg.dropCheckTrans = Obj("DropCheck", zone + new Vector3(0, 1, 2), egg.dropCheckRotTrans).transform;
		egg.followTargetTransform = Obj("EggCreatureFollowTarget", zone).transform;
		egg.eggTargetTransform = Obj("EggTarget", zone).transform;
		egg.eggsSafeZoneObject = Obj("EggsSafeZone", zone);
		egg.carryObjectsGroup = rig.carryObjectsGroup.gameObject;
		// The three eggs ring the safe zone: for zone (10, 0, 0) they lie at (11.5, 0, 0), (8.5,
		// 0, 0) and (10, 0, -1.5), all in the player's carry-objects group.
		egg.eggObjects = new[] { Egg(0, zone + new Vector3(1.5f, 0, 0), rig.carryObjectsGroup), Egg(1, zone + new Vector3(-1.5f, 0, 0), rig.carryObjectsGroup),
			Egg(2, zone + new Vector3(0, 0, -1.5f), rig.carryObjectsGroup) };
		egg.playerObject = rig.playerObject;
		egg.ignoreTransformOnGroundRayCheck = go.transform;
		// A single-bit mask for the ground layer; if that layer were 9, the mask would be 1 << 9 =
		// 512, so the ground raycast hits only that layer.
		egg.carryObjectRayLayerMask = 1 << PlayerRig.Layer("CollisionGround");
		egg.sleepZpS = Particles("SleepZ", go.transform);
		egg.smackPS = Particles("Smack", go.transform);
		egg.eggLandPS = Particles("EggLand", go.transform);
		// The snore source holds one clip and loops, so the sleep sound keeps going for as long as
		// it plays.
		egg.sleepAudioSource = Add<AudioSource>(go);
		egg.sleepAudioSource.clip = Clip("Snore");
		egg.sleepAudioSource.loop = true;

		// The music manager gets its own object at the zone, outside the creature's root, with one
		// child audio source per music role.
		var musicGo = Obj("EggCreatureMusic", zone);
		var music = egg.eggCreatureMusicManagerScript = Add<EggCreatureMusicManager>(musicGo);
		music.sleepMusicSource = Add<AudioSource>(Obj("SleepMusic", parent: musicGo.transform));
		music.knockedMusicSource = Add<AudioSource>(Obj("KnockedMusic", parent: musicGo.transform));
		music.transitionMusicSource = Add<AudioSource>(Obj("TransitionMusic", parent: musicGo.transform));
		music.chaseCueMusicSources = new[] { Add<AudioSource>(Obj("Cue0", parent: musicGo.transform)), Add<AudioSource>(Obj("Cue1", parent: musicGo.transform)) };
		music.transitionToChaseClip = Clip("ToChase");
		music.transitionToSleepClip = Clip("ToSleep");
		// Activation comes last, after the eggs, music and targets exist, so the creature starts
		// with every reference filled.
		go.SetActive(true);
		return egg;
	}

	/// <summary>A hook the creatures message (cinematic, stinger, link), recording what it gets.</summary>
	static MessageLog Hook(string name) { return Add<MessageLog>(Obj(name)); }

	/// <summary>Makes a scene object save its script under id, as its UniqueId does.</summary>
	public static void Saved(GameObject go, string id) {
		// The id given here is the key under which the object's script state is saved, as the
		// scene's UniqueId does.
		var unique = Add<UniqueId>(go);
		unique.uniqueId = id;
		// ObjectScript saving with the object itself as listener ties the saved state to the
		// scripts on go.
		unique.currentSaveType = UniqueId.saveType.ObjectScript;
		unique.listernerObject = go;
	}

	/// <summary>
	/// One Arm joint at the model's position, parented to the model, is the only joint the hit
	/// animation gets.
	/// </summary>
	static Transform[] HitJoints(Transform model) { return new[] { Obj("Arm", model.position, model).transform }; }

	/// <summary>
	/// The ship-repair creature at its computer, tagged TalkToMe, with its cinematic and stinger hooks, the ship it looks
	/// at and the drop spot of the missing part.
	/// </summary>
	public static MurmelCreature Murmel(PlayerRig rig, Vector3 position) {
		var go = Obj("Murmel", position, active: false);
		// Unlike the egg guardian, the talk tag and the collider sit on the root itself, not on a
		// child.
		go.tag = "TalkToMe";
		Add<BoxCollider>(go);
		var murmel = Add<MurmelCreature>(go);
		var model = Obj("Model", position, go.transform);
		// The body gets four one-shot clips and three looping idles; the face below gets its own
		// blink, hit and alert clips plus a looping idle.
		murmel.bodyAnimation = Loops(Anim(model, "ScrewPoint", "StickHit", "TalkStart", "TalkWave"), "ComputerIdle", "AfterSeedBagIdle", "ShipWave");
		murmel.faceAnimation = Loops(Anim(Obj("Face", position, model.transform), "Blink", "Hit", "Alert"), "BasicIdle");
		murmel.hitAnimationJoints = HitJoints(model.transform);
		murmel.lookAtTransform = Obj("MurmelLookAt", position).transform;
		murmel.headLookScript = HeadLook(model, murmel.lookAtTransform);
		murmel.playerTrans = rig.playerObject.transform;
		// The player's look spot is 5 m along x from the creature, and the ship 2 m up and 15 m
		// along z.
		murmel.playerLookHereTransform = Obj("PlayerLookHere", position + new Vector3(5, 0, 0)).transform;
		// The cinematic camera and the music stinger are MessageLog hooks, so a test can read
		// which messages the creature sent them.
		murmel.cinematicCameraTransform = Hook("CinematicCamera").gameObject;
		murmel.musicStingerNode = Hook("MusicStingerNode").gameObject;
		murmel.shipLookTransform = Obj("Ship", position + new Vector3(0, 2, 15)).transform;
		murmel.shipPartDropLocation = Obj("ShipPartDropLocation", position + new Vector3(6, 0, 6)).transform;
		murmel.alertPS = Particles("Alert", go.transform);
		murmel.worldGuiScript = rig.worldGui;
		murmel.explainSound1 = Clip("Explain1");
		murmel.explainSound2 = Clip("Explain2");
		murmel.greetSound = Clip("Greet");
		murmel.hitSounds = new[] { Clip("Ouch") };
		murmel.alertSound = Clip("Alert");
		murmel.stickHitSound = Clip("StickHit");
		// The creature's first-encounter alert delay is set to 1.
		murmel.firstEncounterAlertDelay = 1;
		go.SetActive(true);
		return murmel;
	}

	/// <summary>The ship's relay to the creatures around it (saved as "ship-murmels").</summary>
	public static BrokenShipMurmels ShipMurmels(params MurmelCreature[] murmels) {
		var go = Obj("BrokenShipMurmels", active: false);
		var ship = Add<BrokenShipMurmels>(go);
		// ConvertAll maps each creature to its GameObject in the given order; a call with no
		// creatures gives an empty array.
		ship.murmelObjects = System.Array.ConvertAll(murmels, m => m.gameObject);
		ship.functionName = "TriggerShipIsFixed";
		// The UniqueId is added while the object is still inactive, so it is in place before the
		// relay's scripts wake.
		Saved(go, "ship-murmels");
		go.SetActive(true);
		return ship;
	}

	/// <summary>The "FuelSpore" prefab the seed-bag creature hands over, registered as the asset store holds it.</summary>
	public static void FuelSporeAsset() {
		// The prefab lives under an inactive Assets object, so it stays inactive in the hierarchy
		// and its scripts do not run while it waits to be copied.
		var assets = Obj("Assets", active: false);
		var go = Obj("FuelSpore", parent: assets.transform);
		var spore = Add<FuelSpore>(go);
		spore.seedTransform = Obj("Seed", parent: go.transform).transform;
		// The seed's trigger sphere carries a child-trigger script that points back at the spore,
		// so contacts on the seed reach FuelSpore.
		Add<SphereCollider>(spore.seedTransform.gameObject).isTrigger = true;
		Add<FuelSporeChildTrigger>(spore.seedTransform.gameObject).fuelSporeScript = spore;
		spore.followTransform = Obj("Follow", parent: go.transform).transform;
		spore.seedBallTransform = Obj("SeedBall", parent: spore.seedTransform).transform;
		spore.seedTrail = Add<TrailRenderer>(spore.seedTransform.gameObject);
		// The seed curve runs from 0 at time 0 to 1 at time 1.
		spore.seedAnimCurve = new AnimationCurve();
		spore.seedAnimCurve.AddKey(0, 0);
		spore.seedAnimCurve.AddKey(1, 1);
		spore.SporeBurstPS = Particles("SporeBurst", go.transform);
		spore.seedAudioSource = Add<AudioSource>(go);
		// Registered under "FuelSpore", the name the asset store is asked for.
		HeadlessHost.RegisterAsset("FuelSpore", go);
	}

	/// <summary>
	/// The seed-bag creature in its room, saved as "seed-bag-murmel": its talk collider (TalkToSeedBagMurmel, tagged
	/// TalkToMe, the first child), the room props (map, thrown spore, its own seed bag), the ruin door whose hits alert it,
	/// and a hook told when it hands over the bag.
	/// </summary>
	public static SeedBagMurmel SeedBagMurmel(PlayerRig rig, Vector3 position) {
		// The spore prefab is built and registered before the creature that hands it over; each
		// call registers a new one.
		FuelSporeAsset();
		// An InstancesParent is created only when none exists yet, so a second call reuses the
		// first one.
		if (InstancesParent.instance == null) Add<InstancesParent>(Obj("Instances"));
		var go = Obj("SeedBagMurmel", position, active: false);
		var murmel = Add<SeedBagMurmel>(go);
		// The talk collider is the root's first child, tagged TalkToMe, with its script pointing
		// back at the creature.
		var talk = Obj("TalkCollider", position, go.transform);
		talk.tag = "TalkToMe";
		Add<BoxCollider>(talk);
		Add<TalkToSeedBagMurmel>(talk).seedBagMurmelScript = murmel;
		var model = Obj("Model", position, go.transform);
		murmel.bodyAnimation = Loops(Anim(model, "StickHit", "DoorAlert", "DoorOpen", "GiveSeedBag:3", "TalkWave"), "LostIdle", "DoorOpenIdle", "AfterSeedBagIdle");
		// The face gets only the one-shot blink and hit clips, with no looping idle.
		murmel.faceAnimation = Anim(Obj("Face", position, model.transform), "Blink", "Hit");
		murmel.hitAnimationJoints = HitJoints(model.transform);
		// The head turns towards the rig's look target rather than towards a target of its own.
		murmel.headLookScript = HeadLook(model, rig.lookTarget);
		murmel.shadowTransform = Obj("Shadow", position, go.transform).transform;
		// The single hook receives PuzzleProgress when the bag is handed over.
		murmel.listenerObjects = new[] { Hook("SeedBagGivenHook").gameObject };
		murmel.funktionNames = new[] { "PuzzleProgress" };
		murmel.greetSound = Clip("Greet");
		murmel.hitSounds = new[] { Clip("Ouch") };

		// The room stuff is its own object at the creature's position, not under the creature's
		// root, and it is not saved.
		var room = murmel.roomStuffScript = Add<SeedBagMurmelRoomStuff>(Obj("RoomStuff", position));
		room.seedBagMurmelScrip = murmel;
		room.playerScript = rig.player;
		room.throwMapAnimation = Anim(Obj("ThrowMap", position, room.transform), "ThrowHoloMap");
		// The throw parent sits 2 m along z under the map-throw animation, so that animation
		// carries it.
		room.throwParentTransform = Obj("ThrowParent", position + new Vector3(0, 0, 2), room.throwMapAnimation.transform).transform;
		room.handMapTransform = Obj("HandMap", position + new Vector3(0.5f, 1, 0), model.transform).transform;
		room.mapLight = Obj("MapLight", position, room.transform).transform;
		room.mapRoom = Obj("MapRoom", position, room.transform).transform;
		// The seed throw is a one-shot clip with a length of 15.
		room.throwSeedAnimation = Anim(Obj("ThrowSeed", position, room.transform), "ThrowMurmelSeed_copy:15");
		room.seedSpawnLocation = Obj("SeedSpawn", position + new Vector3(0, 1, -1), room.transform).transform;
		room.murmelSeedBagTransform = Obj("MurmelSeedBag", position, model.transform).transform;
		// The UniqueId goes on before activation, as with the other saved creatures.
		Saved(go, "seed-bag-murmel");
		go.SetActive(true);
		return murmel;
	}

	/// <summary>The ruin door in front of the seed-bag creature, saved as "ruin-door", its opening heard by a hook.</summary>
	public static BreakableDesertRuinDoor RuinDoor(SeedBagMurmel murmel, Vector3 position) {
		var go = Obj("RuinDoor", position, active: false);
		var door = Add<BreakableDesertRuinDoor>(go);
		// The door's collider and its animation both sit on the root object itself.
		door.objectCollider = Add<BoxCollider>(go);
		door.obstaclesTransform = Obj("Obstacles", position, go.transform).transform;
		door.doorAnimation = Anim(go, "Smack", "SmackOpen");
		door.seedBagMurmelScript = murmel;
		door.murmelSmackReact1 = Clip("React1");
		// A hook receives PuzzleProgress when the door opens.
		door.listenerObject = new[] { Hook("RuinDoorOpenedHook").gameObject };
		door.funktionName = new[] { "PuzzleProgress" };
		Saved(go, "ruin-door");
		go.SetActive(true);
		return door;
	}

	/// <summary>
	/// The sleeping battery robot behind its door (saved as "battery-robot"), with its hit collider
	/// (BatteryRobotTalkAndSmackLogic, tagged TalkToMe, its first child) and the world pieces its digging changes.
	/// </summary>
	public static BatteryRobot BatteryRobot(Vector3 position) {
		var go = Obj("BatteryRobot", position, active: false);
		var robot = Add<BatteryRobot>(go);
		// The hit collider is the root's first child, tagged TalkToMe, carrying the talk-and-smack
		// logic and its hit sound.
		var hit = Obj("RobotHitCollider", position, go.transform);
		hit.tag = "TalkToMe";
		Add<BoxCollider>(hit);
		Add<BatteryRobotTalkAndSmackLogic>(hit).robotHitSound = Clip("RobotHit");
		// Activate is the one one-shot clip; the two dig clips loop.
		robot.robotAnimation = Loops(Anim(Obj("Robot", position, go.transform), "Activate"), "Dig", "DigCentered");
		var events = Add<BatteryRobotAnimEvents>(robot.robotAnimation.gameObject);
		// Every foot and dig particle system becomes a child of the robot model, where the
		// animation-event relay lives.
		System.Func<string, ParticleSystem> ps = name => Particles(name, robot.robotAnimation.transform);
		events.lFootPS = ps("LFoot"); events.rFootPS = ps("RFoot"); events.lFootSandPS = ps("LFootSand"); events.rFootSandPS = ps("RFootSand");
		events.lDigPS = ps("LDig"); events.rDigPS = ps("RDig"); events.lDigWallPS = ps("LDigWall"); events.rDigWallPS = ps("RDigWall");
		events.lFootStdSound = Clip("LStep"); events.rFootStdSound = Clip("RStep");
		events.lFootSandSound = Clip("LSandStep"); events.rFootSandSound = Clip("RSandStep");
		events.lDigSound = Clip("LDig"); events.rDigSound = Clip("RDig");
		robot.doorAnimation = Anim(Obj("RobotDoor", position, go.transform), "Nudge", "Open");
		robot.backLightOn = Add<Renderer>(Obj("BackLightOn", position, go.transform));
		robot.backLightOff = Add<Renderer>(Obj("BackLightOff", position, go.transform));
		robot.eyeOn = Add<Renderer>(Obj("EyeOn", position, go.transform));
		robot.eyeOff = Add<Renderer>(Obj("EyeOff", position, go.transform));
		// Every world piece below is a plain child of the root at the robot's position; the three
		// dig grounds match the three dig art groups by index.
		System.Func<string, Transform> part = name => Obj(name, position, go.transform).transform;
		robot.robotSleepLocationObstacles = part("SleepObstacles");
		robot.robotDoorObstacles = part("DoorObstacles");
		robot.tunnel1EntranceObstacles = part("Tunnel1EntranceObstacles");
		robot.tunnel1ExitObstacles = part("Tunnel1ExitObstacles");
		robot.tunnel2Obstacles = part("Tunnel2Obstacles");
		robot.startHouseObstacles = part("StartHouseObstacles");
		robot.startHouseCrushedObstacles = part("StartHouseCrushedObstacles");
		robot.digCollisionGrounds = new[] { part("DigGround0"), part("DigGround1"), part("DigGround2") };
		robot.digWorldArtGroups = new[] { part("DigArt0"), part("DigArt1"), part("DigArt2") };
		robot.digWorldStartHouseGroup = part("StartHouse");
		robot.digParticlesCollisionPlane = part("DigParticlesPlane");
		robot.startCrushedHouseGroup = part("CrushedHouse");
		// The engine source loops but starts at volume 0, so it is silent until the robot raises
		// it.
		robot.robotEngineAudioSource = Add<AudioSource>(go);
		robot.robotEngineAudioSource.clip = Clip("Engine");
		robot.robotEngineAudioSource.loop = true;
		robot.robotEngineAudioSource.volume = 0;
		Saved(go, "battery-robot");
		go.SetActive(true);
		return robot;
	}

	/// <summary>The pit elevator whose key the robot's first tunnel waits for (saved as "pit-elevator").</summary>
	public static PitElevator PitElevator(Transform carryObjectsGroup, Vector3 position) {
		var go = Obj("PitElevator", position, active: false);
		var pit = Add<PitElevator>(go);
		// The stick key goes into the given carry-objects group, not under the elevator, so it is
		// handled like the other carry objects.
		pit.carryStickKeyTransform = Obj("StickKey", position, carryObjectsGroup).transform;
		Add<BoxCollider>(pit.carryStickKeyTransform.gameObject);
		pit.stickKeyStartTransform = Obj("StickKeyStart", position, go.transform).transform;
		pit.elevatorShadowCollider = Obj("ShadowCollider", position, go.transform).transform;
		pit.elevatorJoint = Obj("ElevatorJoint", position, go.transform).transform;
		pit.carryObjectsGroup = carryObjectsGroup;
		pit.elevatorNavGround = Obj("ElevatorNavGround", position, go.transform).transform;
		pit.elevatorNavObsacle = Obj("ElevatorNavObstacle", position, go.transform).transform;
		pit.onLight = Obj("OnLight", position, go.transform).transform;
		pit.offLight = Obj("OffLight", position, go.transform).transform;
		// The off-state material comes from the host's "Off" material asset.
		pit.offMaterial = HeadlessHost.MaterialAsset("Off");
		pit.outCord = Obj("OutCord", position, go.transform);
		Add<Renderer>(pit.outCord);
		pit.elevatorAnimation = Anim(go, "ElevatorUp");
		Saved(go, "pit-elevator");
		go.SetActive(true);
		return pit;
	}

	/// <summary>A box that sends TriggerEntered to target when the player walks into it, as the tunnel's OnCollisionTrigger does.</summary>
	static void EnterTrigger(GameObject target, Vector3 position) {
		// The trigger is named after its target, so a target called "TunnelTrigger" gives
		// "TriggerTunnelTrigger"; it is a separate object, not a child.
		var go = Obj("Trigger" + target.name, position, active: false);
		var box = Add<BoxCollider>(go);
		box.isTrigger = true;
		// A 2 m cube centred on position, set as a trigger so walking into it does not block the
		// player.
		box.size = new Vector3(2, 2, 2);
		var trigger = Add<OnCollisionTrigger>(go);
		trigger.listenerObject = new[] { target };
		trigger.funktionName = new[] { "TriggerEntered" };
		go.SetActive(true);
	}

	/// <summary>The first tunnel's trigger at position, with a cinematic hook.</summary>
	public static BatteryRobotTunnelTrigger TunnelTrigger(PlayerRig rig, BatteryRobot robot, PitElevator pit, Vector3 position) {
		var go = Obj("TunnelTrigger", position, active: false);
		var tunnel = Add<BatteryRobotTunnelTrigger>(go);
		tunnel.pitElevatorScript = pit;
		tunnel.batteryRobotScript = robot;
		tunnel.playerTransform = rig.playerObject.transform;
		// The cinematic point is made without a parent.
		tunnel.cinematicTransform = Obj("TunnelCinematicPoint").transform;
		tunnel.listenerObjects = new[] { Hook("TunnelCinematic").gameObject };
		tunnel.funktionNames = new[] { "StartCinematicCamera" };
		go.SetActive(true);
		// The tunnel is activated before its enter trigger is built, so it is awake before any
		// TriggerEntered can arrive.
		EnterTrigger(go, position);
		return tunnel;
	}

	/// <summary>The tunnel-crash trigger at position, with a cinematic hook and the birds it scares.</summary>
	public static BatteryRobotTunnelCrashTrigger CrashTrigger(PlayerRig rig, BatteryRobot robot, Vector3 position) {
		var go = Obj("CrashTrigger", position, active: false);
		var crash = Add<BatteryRobotTunnelCrashTrigger>(go);
		crash.batteryRobotScript = robot;
		crash.playerInfoScript = rig.infoHolder;
		crash.scareBirdsStart = Obj("BirdsStart", position, go.transform).transform;
		// The scared birds fly from the trigger's position to a point 5 m up and 5 m along z;
		// their object starts inactive.
		crash.scareBirdsEnd = Obj("BirdsEnd", position + new Vector3(0, 5, 5), go.transform).transform;
		crash.scareBirdsTransform = Obj("ScareBirds", position, go.transform, active: false).transform;
		crash.listenerObject = new[] { Hook("CrashCinematic").gameObject };
		crash.funktionName = new[] { "StartCinematicCamera" };
		go.SetActive(true);
		EnterTrigger(go, position);
		return crash;
	}

	/// <summary>
	/// The sphere goes on go itself and is returned, so a caller can keep it, as Crab does for its
	/// move collider.
	/// </summary>
	static SphereCollider Trigger(GameObject go, float radius) {
		var sphere = Add<SphereCollider>(go);
		sphere.isTrigger = true;
		sphere.radius = radius;
		return sphere;
	}

	/// <summary>
	/// A bird at home whose body carries a trigger (radius 4) sending message ("TriggerMove" or "TriggerFly") with the
	/// position of the player entering it, as its OnCollisionSendPosition does; its model holds the sound relay.
	/// </summary>
	public static EnvironmentBird Bird(Vector3 home, string message) {
		var go = Obj("Bird", home, active: false);
		var bird = Add<EnvironmentBird>(go);
		// The agent sits on the body child, so it moves the body while the root stays at home.
		var body = Obj("BirdObject", home, go.transform);
		bird.birdObject = body.transform;
		bird.agent = Add<NavMeshAgent>(body);
		bird.moveToRotGroup = Obj("MoveToRot", home, body.transform).transform;
		bird.moveHereTransform = Obj("MoveHere", home, bird.moveToRotGroup).transform;
		bird.flyGroup = Obj("FlyGroup", home, body.transform).transform;
		// The model hangs under the fly group, so the fly group carries the model in flight.
		var model = Obj("Model", home, bird.flyGroup);
		bird.animationObject = Loops(Anim(model, "FlyStart", "FlyLand"), "BasicIdle", "PickIdle", "Move_copy", "FlyLoop");
		var relay = Add<EnvironmentBirdAnimationEvents>(model);
		relay.environmentBirdScript = bird;
		relay.moveAudioClip = Clip("BirdStep");
		bird.flyAwayAudioClip = Clip("FlyAway");
		bird.moveAlertSounds = new[] { Clip("Chirp") };
		// The sense zone is a child of the body, so it follows the bird as it walks, and its
		// messages go to the root, which holds EnvironmentBird.
		var sense = Obj("Sense", home, body.transform);
		Trigger(sense, 4);
		var send = Add<OnCollisionSendPosition>(sense);
		send.listenerObject = new[] { go };
		send.funktionName = new[] { message };
		go.SetActive(true);
		return bird;
	}

	/// <summary>An owl on its perch watching player.</summary>
	public static EnvironmentOwl Owl(Vector3 position, Transform player) {
		var go = Obj("Owl", position, active: false);
		var owl = Add<EnvironmentOwl>(go);
		owl.playerTransform = player;
		owl.lookAtTransform = Obj("LookAt", position, go.transform).transform;
		owl.owlBodyTrans = Obj("OwlBody", position, go.transform).transform;
		// The eyes sit 0.5 m up and 0.2 m forward under the body, so they turn with it.
		owl.eyesTransform = Obj("Eyes", position + new Vector3(0, 0.5f, 0.2f), owl.owlBodyTrans).transform;
		owl.hooSounds = new[] { Clip("Hoo") };
		go.SetActive(true);
		return owl;
	}

	/// <summary>A worm wandering on the navmesh, with a trigger (radius 1) and its model's animation-event relay.</summary>
	public static EnvironmentWorm Worm(Vector3 position) {
		var go = Obj("Worm", position, active: false);
		var worm = Add<EnvironmentWorm>(go);
		worm.agent = Add<NavMeshAgent>(go);
		// The radius-1 trigger and the agent both sit on the root, so the trigger moves with the
		// worm.
		Trigger(go, 1);
		worm.walkHereRotGroup = Obj("WalkHereRot", position, go.transform).transform;
		worm.walkHereTransform = Obj("WalkHere", position, worm.walkHereRotGroup).transform;
		var model = Obj("Model", position, go.transform);
		worm.wormAnimation = Loops(Anim(model, "Hide"), "Walk");
		Add<EnvironmentWormAnimationEvents>(model).environmentWormScript = worm;
		// The back and front joints sit 0.2 m up and 0.3 m behind or ahead of the worm's position.
		worm.wormBackJoint = Obj("BackJoint", position + new Vector3(0, 0.2f, -0.3f), model.transform).transform;
		worm.wormFrontJoint = Obj("FrontJoint", position + new Vector3(0, 0.2f, 0.3f), model.transform).transform;
		worm.shadowTransform = Obj("Shadow", position, go.transform).transform;
		worm.shadowRenderer = Add<Renderer>(worm.shadowTransform.gameObject);
		worm.shadowBackJoint = Obj("ShadowBack", position, worm.shadowTransform).transform;
		worm.shadowFrontJoint = Obj("ShadowFront", position, worm.shadowTransform).transform;
		// The black box starts inactive.
		worm.blackBoxTransform = Obj("BlackBox", position, go.transform, active: false).transform;
		worm.groundHitPS = Particles("GroundHit", go.transform);
		worm.digPS = Particles("Dig", go.transform);
		worm.walkAudioClips = new[] { Clip("WormStep0"), Clip("WormStep1") };
		worm.hideSoundClip = Clip("WormHide");
		go.SetActive(true);
		return worm;
	}

	/// <summary>A cave cone in its trigger (radius 2).</summary>
	public static CaveConeCreature Cone(Vector3 position) {
		var go = Obj("CaveCone", position, active: false);
		// The radius-2 trigger is added before the creature script, on the same root.
		Trigger(go, 2);
		var cone = Add<CaveConeCreature>(go);
		cone.coneAnimation = Loops(Anim(Obj("Model", position, go.transform), "Hide"), "BreathIdle");
		cone.hidePS = Particles("Hide", go.transform);
		cone.hideSounds = new[] { Clip("ConeHide") };
		go.SetActive(true);
		return cone;
	}

	/// <summary>A firefly resting on the ground in its trigger (radius 1.5); parent null makes it a scene object.</summary>
	public static GroundFireFly FireFly(Vector3 position, Transform parent = null) {
		// With a parent, the firefly's own active flag is set from the start, so it wakes when its
		// parent does; without one it stays inactive until its fields are filled.
		var go = Obj("GroundFireFly", position, parent, active: parent == null ? false : true);
		Trigger(go, 1.5f);
		var fly = Add<GroundFireFly>(go);
		fly.fireFlyGroupTransform = Obj("FireFlyGroup", position, go.transform).transform;
		fly.stencilLightTransfom = Obj("StencilLight", position, fly.fireFlyGroupTransform).transform;
		fly.sphereTransform = Obj("Sphere", position, fly.fireFlyGroupTransform).transform;
		// The check mask holds only the Default layer's bit.
		fly.checkLayerMask = 1 << PlayerRig.Layer("Default");
		fly.flyAwaySounds = new[] { Clip("FireFlyAway") };
		if (parent == null) go.SetActive(true);
		return fly;
	}

	/// <summary>A crab wandering about, with its model's footstep relay.</summary>
	public static CarryCrabCreature Crab(Vector3 position) {
		var go = Obj("CarryCrab", position, active: false);
		var crab = Add<CarryCrabCreature>(go);
		crab.agent = Add<NavMeshAgent>(go);
		// Each call makes its own empty CarryCrabPuzzle object as the crab's puzzle reference,
		// with no component on it.
		crab.carryCrabPuzzleObject = Obj("CarryCrabPuzzle").transform;
		var model = Obj("Model", position, go.transform);
		crab.animationObject = Loops(Anim(model, "Hide", "Reveal"), "Idle", "Walk_copy");
		var relay = Add<CarryCrabCreatureAnimationEvents>(model);
		relay.carryCrabCreatureScript = crab;
		relay.footStepSounds = new[] { Clip("CrabStep") };
		crab.moveToRotGroup = Obj("MoveToRot", position, go.transform).transform;
		crab.moveHereTransform = Obj("MoveHere", position, crab.moveToRotGroup).transform;
		// The move collider is a radius-4 trigger on the crab's root, so it moves with the crab.
		crab.moveCollider = Trigger(go, 4);
		crab.hideFX = Particles("HideFX", go.transform);
		crab.alertFX = Particles("AlertFX", go.transform);
		crab.walkDustFX = Particles("WalkDust", go.transform);
		go.SetActive(true);
		return crab;
	}
}
