/*
 * Tests room-specific puzzles: an eye-totem maze, a mouthpiece that rises while two keys sink, a
 * draining room, a canal that fills a waterfall and a pot, a pit elevator, breakable blocks, a
 * globe door and falling-rock colours. Each builder wires a component's children with PuzzleRig
 * helpers such as Part, Child, Gate and Linear, registers the object with Saved where its state is
 * reloaded, and returns the component. The same builder is passed to SaveAndReload, so the rebuilt
 * object can be checked for its restored state. Timed effects are checked after HeadlessHost.Run
 * has covered their full length.
 */
using System.Linq;
using UnityEngine;
using static PuzzleRig;
using Xunit;

/// <summary>Eye maze, mouthpiece, room-1 drain, canal and pot, pit elevator, breakables, globe door, rock colours.</summary>
public class RoomPuzzleTests : GameTest {

	/// <summary>
	/// Uses Vector3's == operator, which compares approximately, so small float error passes; the
	/// message shows both vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, "expected " + expected + ", got " + actual); }

	/// <summary>
	/// Moves the player on the ground plane, then two frames so triggers register the move.
	/// </summary>
	static void Walk(Collider player, float x, float z) {
		player.transform.position = new Vector3(x, 0, z);
		HeadlessHost.Step(2);
	}

	// Row r's path p lies at (10r, 5p), its evaluate trigger at (10r, 20); the end trigger at z 40, the restart at z 50.
	static EyeLaburinthPuzzle Maze(Component correct, Component wrong) {
		var go = Obj("EyeMaze", active: false);
		var maze = Add<EyeLaburinthPuzzle>(go);
		// The right path in each of the four rows is 2, 1, 2, 1.
		maze.correctPuzzlePathInfo = new[] { 2, 1, 2, 1 };
		maze.correctListenerObjects = new[] { correct.transform };
		maze.incorrectListenerObjects = new[] { wrong.transform };
		maze.correctFunktionNames = maze.incorrectFunktionNames = new[] { "PuzzleProgress" };
		maze.totemRows = Enumerable.Range(0, 4).Select(r => {
			var totem = go.Part<EyeTotem>("Totem");
			totem.totemAnimation = Anim(totem.gameObject.Child("TotemMesh").gameObject, "TotemUp", "TotemDown");
			totem.openRenderer = totem.gameObject.Part<Renderer>("Open");
			totem.closedRenderer = totem.gameObject.Part<Renderer>("Closed");
			totem.totemUpSounds = totem.totemDownSounds = new[] { HeadlessHost.Sound("Totem", 1) };
			// Each row has one totem with TotemUp and TotemDown clips, two path gates sending
			// PathN with the path number, and an evaluate gate sending EvaluatePath with the row
			// number.
			return new EyeLaburinthPuzzle.TotemRow {
				totems = new[] { totem },
				pathTriggers = new[] { 1, 2 }.Select(p => Gate(new Vector3(10 * r, 0, 5 * p), go, "Path" + (r + 1), p, go.transform).transform).ToArray(),
				pathEvaluateTriggers = new[] { Gate(new Vector3(10 * r, 0, 20), go, "EvaluatePath", r, go.transform).transform },
			};
		}).ToArray();
		// The gate at z 40 ends the run and the gate at z 50 restarts it.
		Gate(new Vector3(0, 0, 40), go, "EvaluatePuzzle", 1, go.transform);
		Gate(new Vector3(0, 0, 50), go, "RestartPuzzle", 1, go.transform);
		Saved(go, "EyeMaze");
		go.SetActive(true);
		return maze;
	}

	static void WalkMaze(Collider player, params int[] paths) {
		// For path 2 in row 0 the walk is (0, 10), then the other path at (0, 5), then the
		// evaluate gate at (0, 20); after all rows comes the end gate at z 40.
		for (int r = 0; r < 4; r++) {
			Walk(player, 10 * r, 5 * paths[r]);
			Walk(player, 10 * r, 5 * (3 - paths[r])); // only the first path walked in a row counts
			Walk(player, 10 * r, 20);
		}
		Walk(player, 0, 40);
	}

	[Fact]
	public void EyeMazeTellsTheWrongListenersRestartsAndIsSolvedByTheRightPaths() {
		Sounds();
		var correct = Log();
		var wrong = Log();
		var maze = Maze(correct, wrong);
		Load();
		var player = Body("Player", "Player", new Vector3(0, 0, 50));
		// Starting on the restart gate, two seconds let the totems rise.
		HeadlessHost.Run(2);
		var totem = maze.totemRows[3].totems[0];
		Assert.True(!totem.isTotemDown && totem.totemAnimation.IsOn());

		// Row 2 is walked on path 1 where path 2 is right.
		WalkMaze(player, 2, 1, 1, 1);
		HeadlessHost.Run(2);
		Assert.True(totem.isTotemDown && !totem.totemAnimation.IsOn() && !maze.totemRows[3].pathEvaluateTriggers[0].IsOn());
		// The wrong run tells only the wrong listeners, once. It also lowers the totems and
		// switches off the evaluate gates.
		Assert.Equal(new[] { "PuzzleProgress -1" }, wrong.got);
		Assert.Empty(correct.got);

		Walk(player, 0, 50);
		// The restart raises the totems again and switches the path gates back on.
		Assert.True(!totem.isTotemDown && maze.totemRows[3].pathTriggers[1].IsOn());
		WalkMaze(player, 2, 1, 2, 1);
		Assert.Equal(new[] { "PuzzleProgress 1" }, correct.got);
		Assert.Single(wrong.got);

		SaveAndReload(dataFolder, () => maze = Maze(correct = Log(), wrong = Log()));
		player = Body("Player", "Player", new Vector3(0, 0, 50));
		HeadlessHost.Run(2);
		Walk(player, 0, 40);
		// After the reload, walking straight to the end gate finds the puzzle done with its totems
		// down, and neither listener hears anything.
		Assert.True(maze.puzzleIsDone && maze.totemRows[0].totems[0].isTotemDown);
		Assert.Empty(correct.got.Concat(wrong.got));
	}

	/// <summary>
	/// The keys start at plus and minus keysAt and their drop spots are at plus and minus 2, so
	/// with keysAt 8 the reload shows that the keys are placed from the saved state, not from where
	/// they start.
	/// </summary>
	static EyeStatueMouthPiecePuzzle MouthPiece(float keysAt) {
		var go = Obj("MouthPiecePuzzle", new Vector3(0, 3, 0), active: false);
		var puzzle = Add<EyeStatueMouthPiecePuzzle>(go);
		puzzle.eyeStatueKey1 = Body("Key1", "CarryObject", new Vector3(keysAt, 1, 0)).transform;
		puzzle.eyeStatueKey2 = Body("Key2", "CarryObject", new Vector3(-keysAt, 1, 0)).transform;
		puzzle.eyeStatueKey1DropSpot = Obj("KeySpot1", new Vector3(2, 1, 0)).transform;
		puzzle.eyeStatueKey2DropSpot = Obj("KeySpot2", new Vector3(-2, 1, 0)).transform;
		puzzle.mouthPieceCarryObject = Body("MouthPiece", "CarryObject", Vector3.zero).transform;
		puzzle.upAnimationCurve = puzzle.downAnimationCurve = Linear();
		puzzle.dustPS = go.Part<ParticleSystem>("Dust");
		Saved(go, "MouthPiecePuzzle");
		go.SetActive(true);
		return puzzle;
	}

	static void AssertKeysDown(EyeStatueMouthPiecePuzzle puzzle) {
		// The keys end 0.9 m below their drop spots, at y 0.1.
		Near(new Vector3(2, 0.1f, 0), puzzle.eyeStatueKey1.position);
		Near(new Vector3(-2, 0.1f, 0), puzzle.eyeStatueKey2.position);
		Assert.False(puzzle.eyeStatueKey1.GetComponent<Collider>().enabled || puzzle.eyeStatueKey2.GetComponent<Collider>().enabled);
		Assert.True(puzzle.mouthPieceCarryObject.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void MouthPieceRisesAndTheKeysSinkAndAreRestoredOnLoad() {
		Sounds();
		var puzzle = MouthPiece(2);
		Load();
		// The mouthpiece cannot be picked up before the puzzle starts.
		Assert.False(puzzle.mouthPieceCarryObject.GetComponent<Collider>().enabled);
		puzzle.Tell("ActivatePuzzle", 1);
		HeadlessHost.Run(2.1f);
		Assert.True(puzzle.mouthPieceCarryObject.GetComponent<Collider>().enabled && puzzle.dustPS.isPlaying);
		HeadlessHost.Run(6.5f);
		// After 8.6 s in all, the mouthpiece has risen to the puzzle's own position, (0, 3, 0).
		Near(new Vector3(0, 3, 0), puzzle.mouthPieceCarryObject.position);
		AssertKeysDown(puzzle);

		SaveAndReload(dataFolder, () => puzzle = MouthPiece(8));
		AssertKeysDown(puzzle);
	}

	static Room1WaterPuzzle Room1(GameObject cinematicCamera) {
		var go = Obj("Room1Water", active: false);
		var room = Add<Room1WaterPuzzle>(go);
		room.waterRenderer = go.Part<Renderer>("Water");
		room.waterObject = room.waterRenderer.gameObject;
		room.waterChannel1 = go.Child("Channel").gameObject;
		room.Ladder1Link = go.Part<OffMeshLink>("Ladder1");
		room.Ladder2Link = go.Part<OffMeshLink>("Ladder2");
		// Both ladder links start switched off, so draining has to switch them on.
		room.Ladder1Link.activated = room.Ladder2Link.activated = false;
		room.cinemathicCameraTransform = cinematicCamera.transform;
		room.waterBottomGroundCollision = go.Child("BottomGround");
		room.bottomPsGroup = go.Child("BottomParticles");
		// All four stripe fields share one particle system.
		room.horizontalStripesPS = room.verticalStripesPS = room.edgePS = room.ripplesPS = room.bottomPsGroup.gameObject.Part<ParticleSystem>("Stripes");
		room.endWaterColor = Color.blue;
		room.bigAudioSource = go.Part<AudioSource>("BigWater");
		room.smallAudioSource = go.Part<AudioSource>("SmallWater");
		room.bigAudioSource.clip = room.smallAudioSource.clip = HeadlessHost.Sound("Water", 60);
		Saved(go, "Room1Water");
		go.SetActive(true);
		return room;
	}

	static void AssertDrained(Room1WaterPuzzle room) {
		Near(new Vector3(0, -3.2f, 0), room.waterObject.transform.localPosition);
		// Drained means water at y -3.2, the channel squeezed to 0.1 in x, both ladders on, the
		// small water sound playing and the water coloured endWaterColor.
		Near(new Vector3(0.1f, 1, 1), room.waterChannel1.transform.localScale);
		Assert.True(room.Ladder1Link.activated && room.Ladder2Link.activated && room.smallAudioSource.isPlaying);
		Assert.Equal(Color.blue, room.waterRenderer.material.color);
	}

	[Fact]
	public void Room1WaterDrainsAfterItsCinematicStartsAndIsRestoredDrained() {
		Sounds();
		Add<LerpManager>(Obj("LerpManager"));
		var cinematic = Log("CinematicCamera");
		var room = Room1(cinematic.gameObject);
		Load();
		// Before completion the bottom ground collider is off and the big water sound plays.
		Assert.True(!room.waterBottomGroundCollision.IsOn() && room.bigAudioSource.isPlaying);

		room.Tell("CompletePuzzle", 1);
		// CompletePuzzle starts the cinematic with 1 at once and switches on the first ladder and
		// the bottom ground.
		Assert.Equal(new[] { "StartCinematicCamera 1" }, cinematic.got);
		Assert.True(room.Ladder1Link.activated && room.waterBottomGroundCollision.IsOn());
		HeadlessHost.Run(14);
		AssertDrained(room);
		Assert.False(room.bigAudioSource.isPlaying);
		room.Tell("CompletePuzzle", 1);
		// A second CompletePuzzle does not start the cinematic again.
		Assert.Single(cinematic.got);

		SaveAndReload(dataFolder, () => room = Room1(Log().gameObject));
		AssertDrained(room);
	}

	static DesertKanalPuzzle Canal() {
		var go = Obj("Canal", active: false);
		var canal = Add<DesertKanalPuzzle>(go);
		// The canal water starts at y 5.
		canal.kanalWaterTransform = go.Child("CanalWater", new Vector3(0, 5, 0));
		canal.raiseAnimationCurve = Linear();
		canal.waterStripesPS1 = go.Part<ParticleSystem>("Stripes1");
		canal.waterStripesPS2 = go.Part<ParticleSystem>("Stripes2");
		canal.kanalEndDropBlocker = go.Child("DropBlocker");

		var waterfall = canal.waterfallScript = go.Part<DesertKanalWaterfall>("Waterfall");
		var fall = waterfall.gameObject;
		fall.transform.position = new Vector3(0, 5, 0);
		waterfall.waterLayerMask = LayerMaskExtensions.Create(0, 10);
		waterfall.waterJoints = new[] { fall.Child("WaterJoint") };
		waterfall.waterParticles = new[] { fall.Part<ParticleSystem>("Spray") };
		waterfall.waterfallOffsetJoint = fall.Child("OffsetJoint", new Vector3(0, 5, 1));
		waterfall.waterRenderer = waterfall.waterfallOffsetJoint.gameObject.AddComponent<Renderer>();
		waterfall.waterfallAudioSource = Add<AudioSource>(fall);
		waterfall.waterfallAudioSource.clip = HeadlessHost.Sound("Waterfall", 60);

		var cube = canal.kanalCarryCubeScript = go.Part<DesertKanalCarryCube>("CanalCube");
		cube.statueEyeCarryObject = Body("StatueEye", "CarryObject", new Vector3(0, 5, -10)).transform;
		cube.kanalMotionParentJoint = cube.gameObject.Child("CubeJoint");
		cube.cubeKanalAnimation = Anim(cube.kanalMotionParentJoint.gameObject, "WaterKanalDrop:12");
		cube.cubeShadow = cube.gameObject.Child("CubeShadow");
		cube.carryObjectsGroup = Obj("CarryObjects").transform;
		cube.cubeParticlesGroup = cube.gameObject.Child("CubeParticles");
		cube.cubeBubblesPS = cube.cubeParticlesGroup.gameObject.Part<ParticleSystem>("Bubbles");
		Saved(go, "Canal");
		go.SetActive(true);
		return canal;
	}

	static WaterfallFillableObject Pot(DesertKanalWaterfall waterfall) {
		var go = Obj("Pot", active: false);
		go.tag = "CarryObject";
		// The pot is a CarryObject with its collider raised 0.5 m, tied to the canal's waterfall.
		Add<BoxCollider>(go).center = new Vector3(0, 0.5f, 0);
		var pot = Add<WaterfallFillableObject>(go);
		pot.localWaterRenderer = go.Part<Renderer>("LocalWater");
		pot.waterRenderer = go.Part<Renderer>("PotWater");
		pot.waterStreamRenderer = go.Part<Renderer>("Stream");
		pot.waterStreamTransform = pot.waterStreamRenderer.transform;
		pot.waterStreamJoint = new[] { pot.waterStreamTransform.gameObject.Child("StreamTop"), pot.waterStreamTransform.gameObject.Child("StreamEnd") };
		pot.ripplePS = go.Part<ParticleSystem>("Ripples");
		pot.dropsPS = go.Part<ParticleSystem>("Drops");
		pot.desertKanalWaterfallScript = waterfall;
		go.SetActive(true);
		return pot;
	}

	[Fact]
	public void CanalFillsItsWaterfallFillsThePotAndThePotsSpillReachesTheDropTrigger() {
		Sounds();
		Add<InstancesParent>(Obj("Instances"));
		// A 40 by 40 ground whose top is at y 0, on the CollisionGround layer.
		var ground = Add<BoxCollider>(Obj("Ground", new Vector3(0, -0.5f, 0)));
		ground.size = new Vector3(40, 1, 40);
		ground.gameObject.layer = LayerMask.NameToLayer("CollisionGround");
		// The stream's impact prefab, kept out of the running scene as an asset is.
		var prefab = Obj("Assets", active: false).Part<PotWaterGroundChecker>("PotWaterStreamPS");
		// The stream's impact checks for the Water layer, the layer of the drop spot.
		prefab.checkLayerMask = 1 << LayerMask.NameToLayer("Water");
		HeadlessHost.RegisterAsset("PotWaterStreamPS", prefab.gameObject);
		// A Water-layer target tagged WaterDropTrigger at x 1.5 that moves WetSand and reports
		// PuzzleProgress when water reaches it.
		var dropGo = Obj("WaterDropSpot", new Vector3(1.5f, 0, 0), active: false);
		dropGo.tag = "WaterDropTrigger";
		dropGo.layer = LayerMask.NameToLayer("Water");
		Add<BoxCollider>(dropGo).size = new Vector3(2, 0.2f, 2);
		var drop = Add<PotWaterMessageReceiver>(dropGo);
		drop.objectToMove = Obj("WetSand").transform;
		var listener = Log();
		drop.listenerObject = new[] { listener.gameObject };
		drop.funktionName = new[] { "PuzzleProgress" };
		dropGo.SetActive(true);
		var canal = Canal();
		var cube = canal.kanalCarryCubeScript;
		var pot = Pot(canal.waterfallScript);
		Load();
		// Before completion the cube has no shadow and the waterfall is not drawn.
		Assert.False(cube.cubeShadow.IsOn() || canal.waterfallScript.waterRenderer.enabled);
		canal.Tell("CompletePuzzle", 1);
		HeadlessHost.Run(4.1f);
		// After 4.1 s the canal water is at y 6.1, the waterfall runs and the pot under it is full
		// (white).
		Near(new Vector3(0, 6.1f, 0), canal.kanalWaterTransform.localPosition);
		Assert.True(canal.waterfallScript.waterRenderer.enabled && canal.waterfallScript.waterfallAudioSource.isPlaying && canal.waterStripesPS2.isPlaying);
		Assert.Equal(Color.white, pot.waterRenderer.material.color);
		HeadlessHost.Run(2);
		// Two seconds later the statue eye rides the cube's joint while WaterKanalDrop plays; 12.5
		// s after that it is back in the carry group and the cube shows its shadow.
		Assert.True(cube.statueEyeCarryObject.parent == cube.kanalMotionParentJoint && cube.cubeKanalAnimation.IsPlaying("WaterKanalDrop"));
		HeadlessHost.Run(12.5f);
		Assert.True(cube.statueEyeCarryObject.parent == cube.carryObjectsGroup && cube.cubeShadow.IsOn());

		var player = Body("Player", "Player", new Vector3(-1.5f, 0, 0));
		// The player stands 1.5 m on the -x side of the pot, turned 90 degrees to face +x, toward
		// the drop spot.
		player.transform.rotation = Quaternion.Euler(0, 90, 0);
		pot.gameObject.SendMessage("HitByStick", player.transform);
		HeadlessHost.Step(2);
		Assert.Equal(new[] { "PuzzleProgress 1" }, listener.got);
		// The spill lands 1.5 m ahead of the pot, which reports 1 and moves WetSand to the drop
		// spot, 0.1 m up.
		Near(new Vector3(1.5f, 0.1f, 0), drop.objectToMove.position);
		Assert.True(HeadlessHost.RunUntil(() => pot.waterRenderer.material.color == Color.black, 1.5f));
		HeadlessHost.Run(1); // emptied under the waterfall, it fills again
		Assert.Equal(Color.white, pot.waterRenderer.material.color);

		SaveAndReload(dataFolder, () => canal = Canal());
		Near(new Vector3(0, 6.1f, 0), canal.kanalWaterTransform.localPosition);
		// After the reload the canal is still full, the waterfall active and the end drop blocker
		// off.
		Assert.True(canal.waterfallScript.active && canal.waterStripesPS1.isPlaying && !canal.kanalEndDropBlocker.IsOn());
	}

	static PitElevator Elevator() {
		var go = Obj("PitElevator", active: false);
		var elevator = Add<PitElevator>(go);
		elevator.carryStickKeyTransform = Body("StickKey", "CarryObject", new Vector3(20, 0, 0)).transform;
		// The key starts at x 20, and its start spot in the pit is at y -5.
		elevator.stickKeyStartTransform = go.Child("KeyStart", new Vector3(0, -5, 0));
		elevator.elevatorShadowCollider = go.Child("ShadowCollider");
		elevator.elevatorJoint = go.Child("ElevatorJoint");
		elevator.elevatorAnimation = Anim(elevator.elevatorJoint.gameObject, "ElevatorUp:3");
		elevator.carryObjectsGroup = Obj("CarryObjects").transform;
		elevator.elevatorNavGround = go.Child("NavGround");
		elevator.elevatorNavObsacle = go.Child("NavObstacle");
		elevator.onLight = go.Child("OnLight");
		elevator.offLight = go.Child("OffLight");
		elevator.outCord = go.Part<Renderer>("OutCord").gameObject;
		elevator.offMaterial = HeadlessHost.MaterialAsset("CordOff");
		Saved(go, "PitElevator");
		go.SetActive(true);
		return elevator;
	}

	static void AssertPowered(PitElevator elevator, bool on) {
		// Picks out the child named OutCord that is not elevator.outCord. When powered the live
		// cord and the on light show and the key can be picked up; when unpowered the other cord
		// and the off light show.
		var deadCord = elevator.transform.Cast<Transform>().Single(t => t.name == "OutCord" && t.gameObject != elevator.outCord);
		Assert.Equal(new[] { on, !on, on, !on }, new[] { elevator.outCord.activeSelf, deadCord.IsOn(), elevator.onLight.IsOn(), elevator.offLight.IsOn() });
		Assert.Equal(on, elevator.carryStickKeyTransform.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void PitElevatorPowersUpAndLiftsTheKeyOnceAndIsRestoredUp() {
		Sounds();
		var elevator = Elevator();
		Load();
		AssertPowered(elevator, false);

		elevator.gameObject.SendMessage("StartElevator");
		// StartElevator moves the key to its spot in the pit at once.
		Near(new Vector3(0, -5, 0), elevator.carryStickKeyTransform.position);
		HeadlessHost.Run(8.6f);
		AssertPowered(elevator, true);
		// After 8.6 s the elevator is powered, and the key rides the elevator joint while
		// ElevatorUp plays.
		Assert.True(elevator.carryStickKeyTransform.parent == elevator.elevatorJoint && elevator.elevatorAnimation.IsPlaying("ElevatorUp"));
		HeadlessHost.Run(3.2f);
		Assert.Equal(elevator.carryObjectsGroup, elevator.carryStickKeyTransform.parent);
		// 3.2 s later the key is back in the carry group, and the elevator top is walkable with no
		// obstacle.
		Assert.True(elevator.elevatorNavGround.IsOn() && !elevator.elevatorNavObsacle.IsOn());
		elevator.carryStickKeyTransform.position = new Vector3(20, 0, 0);
		elevator.gameObject.SendMessage("StartElevator");
		// A second StartElevator leaves the moved key where it is: the elevator runs only once.
		Near(new Vector3(20, 0, 0), elevator.carryStickKeyTransform.position);

		SaveAndReload(dataFolder, () => elevator = Elevator());
		AssertPowered(elevator, true);
		// After the reload the elevator is powered again with ElevatorUp at its end.
		Assert.True(elevator.elevatorAnimation["ElevatorUp"].normalizedTime == 1f && elevator.elevatorNavGround.IsOn());
	}

	static BreakableBlock Block() {
		var go = Obj("Block", active: false);
		Add<BoxCollider>(go);
		var block = Add<BreakableBlock>(go);
		block.blockObject = go.Child("Whole").gameObject;
		// The cracked and rubble groups start hidden.
		block.blockCrackedObject = go.Child("Cracked", active: false).gameObject;
		block.offGroup = go.Child("Rubble", active: false).gameObject;
		block.navObstacle = Add<NavMeshObstacle>(go);
		block.hitPS = Add<ParticleSystem>(go);
		go.SetActive(true);
		return block;
	}

	static void AssertBroken(BreakableBlock block) {
		// Broken means only the rubble shows and neither the collider nor the nav obstacle blocks.
		Assert.True(!block.blockObject.activeSelf && !block.blockCrackedObject.activeSelf && block.offGroup.activeSelf);
		Assert.False(block.GetComponent<Collider>().enabled || block.navObstacle.enabled);
	}

	[Fact]
	public void BreakableBlockCracksOnTheFirstHitAndBreaksOnTheSecond() {
		var block = Block();
		block.SendMessage("Damage", 1);
		// The first hit swaps in the cracked block and plays hitPS, but the collider still blocks.
		Assert.True(!block.blockObject.activeSelf && block.blockCrackedObject.activeSelf && block.hitPS.isPlaying && block.GetComponent<Collider>().enabled);
		block.SendMessage("Damage", 1);
		AssertBroken(block);

		// A hit past the maximum breaks a whole block at once.
		block = Block();
		block.SendMessage("Damage", 3);
		AssertBroken(block);
	}

	static GlobeDoorPuzzleColliderHandler Globe() {
		var go = Obj("GlobeDoor", active: false);
		var globe = Add<GlobeDoorPuzzleColliderHandler>(go);
		globe.carryObjectCollider = Body("Globe", "CarryObject", new Vector3(3, 0, 0));
		globe.globeDoorPlaceBlocker = go.Child("PlaceBlocker");
		Saved(go, "GlobeDoor");
		go.SetActive(true);
		return globe;
	}

	[Fact]
	public void GlobeDoorFreesItsCarryObjectAndIsRestoredFreed() {
		var globe = Globe();
		Load();
		// At load the globe cannot be picked up and the place blocker is on.
		Assert.True(!globe.carryObjectCollider.enabled && globe.globeDoorPlaceBlocker.IsOn());
		globe.Tell("TurnOnCollider", 1);
		Assert.True(globe.carryObjectCollider.enabled && !globe.globeDoorPlaceBlocker.IsOn());

		SaveAndReload(dataFolder, () => globe = Globe());
		Assert.True(globe.carryObjectCollider.enabled && !globe.globeDoorPlaceBlocker.IsOn());
	}

	static FuseFallingRocksArtPimp Rocks() {
		var go = Obj("FallingRocks", active: false);
		var rocks = Add<FuseFallingRocksArtPimp>(go);
		rocks.smallRockRenderer = go.Part<Renderer>("SmallRock");
		rocks.bigRockRenderer = go.Part<Renderer>("BigRock");
		// The big rock's second material is RockGlow, the one whose colour is checked.
		rocks.bigRockRenderer.sharedMaterials = new[] { HeadlessHost.MaterialAsset("Rock"), HeadlessHost.MaterialAsset("RockGlow") };
		Saved(go, "FallingRocks");
		go.SetActive(true);
		return rocks;
	}

	static void AssertColours(FuseFallingRocksArtPimp rocks, Color small, Color big) {
		Assert.Equal(small, rocks.smallRockRenderer.material.color);
		// Reads the small rock's colour and the big rock's second material.
		Assert.Equal(big, rocks.bigRockRenderer.materials[1].color);
	}

	[Fact]
	public void FallingRockColoursFadeWhenSolvedAndAreRestoredOnLoad() {
		var rocks = Rocks();
		Load();
		AssertColours(rocks, Color.white, Color.black);
		rocks.Tell("PuzzleProgress", 1);
		HeadlessHost.Run(0.5f);
		// Half a second in, the big rock's glow is partway (red between 0.3 and 0.7) while the
		// small rock is still white.
		Assert.InRange(rocks.bigRockRenderer.materials[1].color.r, 0.3f, 0.7f);
		Assert.Equal(Color.white, rocks.smallRockRenderer.material.color);
		HeadlessHost.Run(1.2f);
		// After 1.7 s in all, the small rock is black and the big rock's glow white, and the
		// reload restores these colours.
		AssertColours(rocks, Color.black, Color.white);

		SaveAndReload(dataFolder, () => rocks = Rocks());
		AssertColours(rocks, Color.black, Color.white);
	}
}
