using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Fruit tree and frog, gas-tank raft, water-tower crane, propeller cube, mimic creatures, carry crab.</summary>
public class CreatureAndMachinePuzzleTests : GameTest {

	static bool Near(Transform t, Vector3 point, float within = 0.1f) { return Vector3.Distance(t.position, point) < within; }
	static float Yaw(Transform t) { return Mathf.Round(t.localEulerAngles.y); }
	static string[] Played(string prefix) { return HeadlessHost.PlayedSounds.Select(c => c.name).Where(n => n.StartsWith(prefix)).ToArray(); }

	[Fact]
	public void WateredTreeDropsItsFruitWhenHitAndTheFrogEatsItAndOpensThePath() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -20));
		var told = PuzzleRig.Log();
		var (tree, frog, fruit) = CreatureAndMachinePuzzleRig.FrogScene(rig, told.gameObject);
		rig.Load();

		// A dry tree only shakes when hit (as the stick's swing sends).
		tree.SendMessage("Damage", 1);
		Assert.True(tree.treeAnimation.IsPlaying("DrySmack"));

		// Watered (as the pot's water landing at its roots tells), it grows a fruit that ripens white.
		tree.SendMessage("GroundWaterTrigger", 1);
		Assert.True(tree.treeAnimation.IsPlaying("AppleTreeGrow"));
		HeadlessHost.Run(3.2f);
		Assert.Equal(Color.white, tree.appleRenderer.material.color);
		Assert.Empty(told.got);

		// Hit, it drops the fruit onto its landing spot, where it can be picked up; later hits only shake it.
		tree.SendMessage("Damage", 1);
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		HeadlessHost.Run(2);
		Assert.Equal(tree.fruitDropLandTransform.position, fruit.position);
		Assert.True(fruit.GetComponent<Collider>().enabled);
		Assert.False(tree.appleAnimation.IsOn());
		tree.SendMessage("Damage", 1);
		Assert.True(tree.treeAnimation.IsPlaying("GreenSmack"));
		Assert.Single(told.got);

		// The frog grows angrier, and its growl louder, as the player walks up.
		var angry = frog.frogObject.GetComponent<Animation>()["AngryIdle"];
		Assert.Equal(0, angry.weight);
		rig.Click(new Vector3(2, 0, 8));
		Assert.True(HeadlessHost.RunUntil(() => Near(rig.playerObject.transform, new Vector3(2, 0, 8)), 8));
		HeadlessHost.Step();
		Assert.InRange(angry.weight, 0.85f, 0.95f);
		Assert.Equal(angry.weight, frog.growlAudioSource.volume);

		// The fruit put down on its feeding spot: the frog eats it, tells its listeners and opens the path.
		fruit.position = new Vector3(-3, 0, 8);
		HeadlessHost.Step(2);
		Assert.Equal(2, told.got.Count);
		HeadlessHost.Run(5.2f);
		Assert.False(frog.frogObject.activeSelf || fruit.IsOn() || frog.navObstacle.enabled);
		Assert.True(frog.lidObject.activeSelf);
		Assert.Equal(0, angry.weight);

		// Both saved: a new run shows the bare tree and the fed frog.
		PuzzleRig.SaveAndReload(dataFolder, () => (tree, frog, fruit) = CreatureAndMachinePuzzleRig.FrogScene(PlayerRig.Build(new Vector3(0, 0, 7)), PuzzleRig.Log().gameObject));
		Assert.False(tree.appleAnimation.IsOn() || tree.dropLocationPlaceBlocker.IsOn());
		Assert.Equal(1, tree.treeAnimation["AppleTreeSmackDrop2"].normalizedTime);
		Assert.False(frog.frogObject.activeSelf || frog.growlAudioSource.isPlaying);
		Assert.True(frog.lidObject.activeSelf);
	}

	[Fact]
	public void RaftWithTheTankOnBoardFloatsAcrossWhenThePlayerStepsOn() {
		Sounds();
		var told = PuzzleRig.Log();
		var raft = CreatureAndMachinePuzzleRig.Raft(told.gameObject);
		PuzzleRig.Load();
		Assert.True(raft.raftStartCollisionGround.IsOn() && raft.bubblesPS.isPlaying);
		var player = Body("Player", "Player", new Vector3(0, 0, -1.5f));
		HeadlessHost.Step(2);
		Assert.Empty(told.got);

		// The tank put on board, the player steps on again: the raft sets off with the tank riding along.
		var tank = raft.gasTankCarryObject;
		tank.position = new Vector3(0, 0, 1.5f);
		player.transform.position = new Vector3(-10, 0, 0);
		HeadlessHost.Step(2);
		player.transform.position = new Vector3(0, 0, -1.5f);
		HeadlessHost.Step(2);
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		Assert.Equal(raft.raftGroup, tank.parent);
		Assert.False(tank.GetComponent<Collider>().enabled || raft.raftStartCollisionGround.IsOn());
		Assert.True(raft.raftShadowColliderTransform.IsOn() && raft.raftEndCollisionGround.IsOn());

		// After 3 s it floats the 40 m across in 50 s, bubbling at first, then lets the tank go.
		HeadlessHost.Run(5);
		Assert.True(raft.bubblesAudioSource.isPlaying);
		HeadlessHost.Run(23);
		Assert.InRange(raft.raftGroup.position.z, 19, 21);
		HeadlessHost.Run(25.1f);
		Assert.Equal(new Vector3(0, 0, 40), raft.raftGroup.position);
		Assert.Equal(90, Yaw(raft.raftGroup));
		Assert.Equal(raft.carryObjectsGroup, tank.parent);
		Assert.True(tank.GetComponent<Collider>().enabled);
		Assert.False(raft.raftShadowColliderTransform.IsOn() || raft.bubblesAudioSource.isPlaying);

		// Saved: a new run finds the raft across.
		PuzzleRig.SaveAndReload(dataFolder, () => raft = CreatureAndMachinePuzzleRig.Raft(PuzzleRig.Log().gameObject));
		Assert.Equal(new Vector3(0, 0, 40), raft.raftGroup.position);
		Assert.True(raft.raftEndCollisionGround.IsOn() && !raft.raftStartCollisionGround.IsOn());
	}

	[Fact]
	public void CranePanelCyclesItsStatesAndTheCallTurnsCraneAndBridgeToIt() {
		Sounds();
		var crane = CreatureAndMachinePuzzleRig.Crane();
		var panel = crane.rightWaterTowerCranePanelScript;
		PuzzleRig.Load();
		Assert.True(crane.leftBridgeNavStop.IsOn() && crane.rightBridgeNavStop.IsOn());

		// Each press (its standing button's message) moves the panel on: bridge 0, crane to the other side, bridge 90.
		panel.SendMessage("ButtonInput", 1);
		panel.SendMessage("ButtonInput", 1);
		HeadlessHost.Run(1.1f);
		Assert.Equal(180, Yaw(panel.craneRotGroup));
		panel.SendMessage("ButtonInput", 1);
		HeadlessHost.Run(1.1f);
		Assert.Equal(90, Yaw(panel.bridgeRotGroup));

		// Called from the right: the crane turns right and the bridge to 90, which opens the right bridge end.
		crane.SendMessage("CallCraneButtonAction", 1);
		HeadlessHost.Run(0.6f);
		Assert.True(crane.craneAnimation.IsPlaying("RotateCraneRight_copy") && crane.craneAudioSource.isPlaying);
		Assert.True(crane.rightBridgeNavStop.IsOn());
		HeadlessHost.Run(3);
		Assert.Equal(90, Yaw(crane.craneBridgeTransform));
		Assert.Equal(90, Yaw(crane.craneBridgeWaterTransform));
		Assert.False(crane.rightBridgeNavStop.IsOn());
		Assert.True(crane.leftBridgeNavStop.IsOn());

		// Saved: a new run shows the panel's models, the crane right and the bridge open to the right.
		PuzzleRig.SaveAndReload(dataFolder, () => { Sounds(); crane = CreatureAndMachinePuzzleRig.Crane(); });
		panel = crane.rightWaterTowerCranePanelScript;
		Assert.Equal(0, panel.panelState);
		Assert.Equal(new[] { 180f, 90f, 90f }, new[] { Yaw(panel.craneRotGroup), Yaw(panel.bridgeRotGroup), Yaw(crane.craneBridgeTransform) });
		Assert.Equal(1, crane.craneAnimation["RotateCraneRight_copy"].normalizedTime);
		Assert.True(crane.leftBridgeNavStop.IsOn() && !crane.rightBridgeNavStop.IsOn());
	}

	[Fact]
	public void CraneIgnoresCallsWhileTurningAndOpensTheLeftEndOnlyWithCraneLeftAndBridgeAtZero() {
		Sounds();
		var crane = CreatureAndMachinePuzzleRig.Crane();
		PuzzleRig.Load();
		var right = crane.rightWaterTowerCranePanelScript;
		right.SendMessage("ButtonInput", 1);
		right.SendMessage("ButtonInput", 1);
		crane.SendMessage("CallCraneButtonAction", 1);
		HeadlessHost.Run(1);

		// Crane right with the bridge at 0 opens neither end; a call while the crane turns is not heard.
		right.SendMessage("ButtonInput", 1);
		crane.SendMessage("CallCraneButtonAction", 1);
		HeadlessHost.Run(4);
		Assert.Equal(0, Yaw(crane.craneBridgeTransform));
		Assert.True(crane.leftBridgeNavStop.IsOn() && crane.rightBridgeNavStop.IsOn());

		// Called from the left (any other value), whose panel wants the crane left and the bridge at 0: the left end opens.
		crane.leftWaterTowerCranePanelScript.SendMessage("ButtonInput", 1);
		crane.SendMessage("CallCraneButtonAction", 2);
		HeadlessHost.Run(0.6f);
		Assert.True(crane.craneAnimation.IsPlaying("RotateCraneLeft_copy"));
		HeadlessHost.Run(3);
		Assert.True(crane.rightBridgeNavStop.IsOn() && !crane.leftBridgeNavStop.IsOn());
	}

	[Fact]
	public void PropellerCubeSwimsItsRoundAndPlatformTwoOpenedInItsWindowFlingsItAshore() {
		Sounds();
		var told = PuzzleRig.Log();
		var cube = CreatureAndMachinePuzzleRig.PropellerCube(told.gameObject);
		PuzzleRig.Load();
		var swimmer = cube.underwaterCube;
		var landed = cube.propellerCarryCube;
		Assert.False(landed.GetComponent<Collider>().enabled);
		Assert.True(cube.audioSource1.isPlaying);

		// It swims from waypoint to waypoint at 3 m/s.
		HeadlessHost.Run(1);
		Assert.True(Near(swimmer, new Vector3(3, -1, 0)));

		// Platform 1 goes up (as its button tells), its ground and links with it, and down again.
		var platform = cube.platformScript1;
		cube.SendMessage("WaterPlatformButton", 1);
		Assert.True(platform.animationObject.IsPlaying("PlatformUp") && platform.upPsSystems[0].isPlaying);
		Assert.True(platform.collisionGround.IsOn() && platform.offMeshLinks[0].activated);
		cube.SendMessage("WaterPlatformButton", 1);
		Assert.True(platform.animationObject.IsPlaying("PlatformDown"));
		Assert.False(platform.collisionGround.IsOn() || platform.offMeshLinks[0].activated);
		Assert.Equal(new[] { "PlatformUp", "PlatformDown" }, Played("Platform"));

		// Platform 2 opened just as the cube leaves waypoint 2: it flies out onto the bush ashore.
		Assert.True(HeadlessHost.RunUntil(() => Near(swimmer, CreatureAndMachinePuzzleRig.SwimPoints[2]), 4));
		HeadlessHost.Run(0.5f);
		cube.SendMessage("WaterPlatformButton", 2);
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		Assert.False(swimmer.IsOn() || cube.audioSource1.isPlaying);
		Assert.True(landed.GetComponent<Collider>().enabled && cube.propellerCarryCubeAudioSource.isPlaying);
		HeadlessHost.Run(0.5f);
		Assert.True(landed.position.y > 1);
		HeadlessHost.Run(0.6f);
		Assert.Equal(cube.landSpotTransform.position, landed.position);
		Assert.True(cube.landOnBush.IsPlaying("LandOn"));

		// Saved: a new run finds it ashore and platform 2 up, set up without a sound.
		PuzzleRig.SaveAndReload(dataFolder, () => { Sounds(); cube = CreatureAndMachinePuzzleRig.PropellerCube(PuzzleRig.Log().gameObject); });
		Assert.False(cube.underwaterCube.IsOn());
		Assert.Equal(1, cube.landOnBush["LandOn"].normalizedTime);
		Assert.True(cube.propellerCarryCubeAudioSource.isPlaying);
		Assert.True(cube.platformScript2.collisionGround.IsOn() && !cube.platformScript1.collisionGround.IsOn());
		Assert.Empty(Played("Platform"));
	}

	[Fact]
	public void PlatformTwoOpenedOutsideTheWindowLeavesTheCubeSwimmingAndSendsItRoundTheDetour() {
		Sounds();
		var told = PuzzleRig.Log();
		var cube = CreatureAndMachinePuzzleRig.PropellerCube(told.gameObject);
		PuzzleRig.Load();
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, CreatureAndMachinePuzzleRig.SwimPoints[2]), 5));
		HeadlessHost.Run(2);
		cube.SendMessage("WaterPlatformButton", 2);
		Assert.True(cube.platformScript2.collisionGround.IsOn() && cube.isSwimming);

		// Next round, with platform 2 up, the cube goes from waypoint 1 round the detour point to waypoint 4.
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, CreatureAndMachinePuzzleRig.SwimPoints[1]), 10));
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, cube.detourPoint.position), 2));
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, CreatureAndMachinePuzzleRig.SwimPoints[4]), 3));
		Assert.Empty(told.got);
	}

	[Fact]
	public void MimicKeepsAwayTillThePadsAreHeldThenHidesAndHitItHandsOverTheProtopack() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -20));
		var forest = CreatureAndMachinePuzzleRig.HiddenForest();
		var told = PuzzleRig.Log();
		var (mimic, hidden) = CreatureAndMachinePuzzleRig.MimicScene(rig, told.gameObject);
		rig.Load();
		hidden.SendMessage("Damage", 1); // before the mimic has fled, a hit finds nothing
		Assert.False(hidden.creatureTransform.IsOn() || hidden.isPuzzleDone);

		// The player walks into its area onto one pad: the creature keeps to the opposite side, onto the other pad.
		rig.Click(new Vector3(-4, 0, -4));
		Assert.True(HeadlessHost.RunUntil(() => mimic.puzzleDone, 5));
		Assert.True(Near(mimic.creatureTransform, new Vector3(4, 0, 4), 2));
		Assert.Equal(new[] { "MimicPad1", "MimicPad2" }, Played("MimicPad"));

		// Solved: the ladder opens, the creature runs off and hides, and its hidden self shows up.
		Assert.True(mimic.ladderAnimation.IsPlaying("LadderOpen") && mimic.ladderOffMeshLink.activated);
		Assert.False(mimic.GetComponent<Collider>().enabled);
		Assert.True(hidden.creatureTransform.IsOn() && hidden.animationObject.IsPlaying("Hidden"));
		HeadlessHost.Run(4.4f);
		Assert.True(Near(mimic.creatureTransform, mimic.startTransform.position));
		HeadlessHost.Run(4.2f);
		Assert.Equal(mimic.hideTransform.position, mimic.creatureTransform.position);

		// Hit with the stick where it hides, it shows itself, puts the stick away, turns the forest to its found music and
		// light and hands over the protopack.
		rig.player.HasStickItem(true); // as a load that had the stick restores it
		rig.itemButton.SendMessage("ButtonPressed", "ItemButtonPressed");
		rig.Click(hidden.transform.position + new Vector3(0, 0.5f, 0));
		Assert.True(HeadlessHost.RunUntil(() => told.got.Count > 0, 4));
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		Assert.True(hidden.animationObject.IsPlaying("Reviled"));
		Assert.Equal(WorldMusicManager.MusicType.forest_found, forest.musicCrossfadeTrigger2.musicType);
		Assert.Equal(WorldColorOverlay.ColorSet.woodForrest_light, forest.lightCrossfadeTrigger1.colorSet);
		HeadlessHost.Run(4);
		Assert.True(hidden.protopack.IsOn());
		HeadlessHost.Run(5);
		Assert.False(hidden.protopack.IsOn());
		Assert.True(rig.protopack.protopackGraphics.IsOn());
		Assert.Equal(rig.stick.holsterTransform, rig.stick.transform.parent);
		Assert.Equal("TalkToMe", hidden.tag);
		HeadlessHost.Run(3);
		Assert.True(rig.infoHolder.hasProtopack);

		// Saved: a new run finds the ladder open, the creature hidden and its hidden self found.
		PuzzleRig.SaveAndReload(dataFolder, () => {
			forest = CreatureAndMachinePuzzleRig.HiddenForest();
			(mimic, hidden) = CreatureAndMachinePuzzleRig.MimicScene(PlayerRig.Build(new Vector3(0, 0, -20)), PuzzleRig.Log().gameObject);
		});
		Assert.Equal(1, mimic.ladderAnimation["LadderOpen"].normalizedTime);
		Assert.True(mimic.ladderOffMeshLink.activated);
		Assert.Equal(mimic.hideTransform.position, mimic.creatureTransform.position);
		Assert.True(hidden.creatureTransform.IsOn() && hidden.animationObject.IsPlaying("Idle2"));
		Assert.Equal("TalkToMe", hidden.tag);
		Assert.Equal(WorldMusicManager.MusicType.forest_found, forest.musicCrossfadeTrigger1.musicType);
		Assert.Empty(Played("MimicPad"));
	}

	[Fact]
	public void CrabWandersHidesAndChasedAcrossItsLinkTellsThePuzzleWhichRestoresItThere() {
		Sounds();
		Add<LerpManager>(Obj("LerpManager"));
		var (puzzle, crab) = CreatureAndMachinePuzzleRig.CrabScene();
		PuzzleRig.Load();
		HeadlessHost.Run(6);
		Assert.True(crab.transform.position.magnitude > 2);

		// The player right next to it: it hides, and comes out once the player has gone.
		var player = Body("Player", "Player", crab.transform.position + Vector3.right);
		HeadlessHost.Step(2);
		Assert.True(crab.animationObject.IsPlaying("Hide") && crab.hideFX.isPlaying && !crab.agent.enabled);
		player.transform.position = new Vector3(30, 0, 0);
		HeadlessHost.Step(2);
		Assert.True(crab.animationObject.IsPlaying("Reveal") && crab.agent.enabled);

		// Chased from behind towards its link, it crosses over and tells the puzzle, which shuts the link.
		var link = puzzle.offMeshLink;
		player.transform.position = crab.transform.position + (crab.transform.position - link.startTransform.position).normalized * 4;
		Assert.True(HeadlessHost.RunUntil(() => puzzle.finishedCrabID == 0, 3));
		Assert.False(link.activated);
		HeadlessHost.Run(1.6f);
		Assert.Equal(link.endTransform.position + new Vector3(0, -0.2f, 0), crab.transform.position);

		// Across, it no longer flees.
		player.transform.position = crab.transform.position + new Vector3(0, 0, 4);
		HeadlessHost.Run(6);
		Assert.True(Near(crab.transform, link.endTransform.position, 0.3f));

		// Saved: a new run puts it across at once and keeps the link shut.
		PuzzleRig.SaveAndReload(dataFolder, () => { Sounds(); (puzzle, crab) = CreatureAndMachinePuzzleRig.CrabScene(); });
		Assert.Equal(puzzle.offMeshLink.endTransform.position, crab.transform.position);
		Assert.False(puzzle.offMeshLink.activated);
		HeadlessHost.Run(6);
		Assert.Equal(puzzle.offMeshLink.endTransform.position, crab.transform.position);
	}

	[Fact]
	public void CrabTakesItsLinkOnlyWhenChasedAndNoOtherLinkAtAll() {
		Sounds();
		var (puzzle, crab) = CreatureAndMachinePuzzleRig.CrabScene();
		PuzzleRig.Load();
		const string turnsBack = "crab Ignores Unsuported Off Mesh Link!";

		// Its link laid across the way it wanders: not chased, it turns back there.
		Assert.True(HeadlessHost.RunUntil(() => crab.transform.position != Vector3.zero, 6));
		var from = crab.transform.position;
		var way = (crab.moveHereTransform.position - from).normalized;
		puzzle.offMeshLink.startTransform.position = from + way * 2;
		puzzle.offMeshLink.endTransform.position = from + way * 9;
		HeadlessHost.Run(2);
		Assert.Single(HeadlessHost.Log, turnsBack);
		Assert.True(Near(crab.transform, puzzle.offMeshLink.startTransform.position, 0.5f));

		// Chased onto a link of another name, it turns back there too.
		from = crab.transform.position;
		var ladder = Add<OffMeshLink>(Obj("Ladder", from + Vector3.forward * 4));
		ladder.startTransform = ladder.transform;
		ladder.endTransform = Obj("LadderTop", from + Vector3.forward * 8).transform;
		Body("Player", "Player", from - Vector3.forward * 4);
		HeadlessHost.Run(3);
		Assert.Equal(2, HeadlessHost.Log.Count(line => line == turnsBack));
		Assert.InRange(crab.transform.position.z - from.z, 3, 4);
		Assert.True(puzzle.finishedCrabID == -1 && puzzle.offMeshLink.activated);
	}
}
