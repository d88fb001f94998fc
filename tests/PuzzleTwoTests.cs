using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J36-J41 (issue 13): fruit tree and frog, gas-tank raft, water-tower crane, propeller cube, mimic creatures, carry crab.</summary>
public class PuzzleTwoTests : GameTest {

	static MessageLog Told() { return Add<MessageLog>(Obj("Listener")); }

	[Fact]
	public void WateredTreeDropsItsFruitWhenHitAndTheFrogEatsItAndOpensThePath() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -20));
		var told = Told();
		var (tree, frog, fruit, feed) = PuzzleTwoRig.FrogScene(rig, told.gameObject);
		rig.Load();

		// A dry tree only shakes when hit.
		tree.SendMessage("Damage", 1);
		Assert.True(tree.treeAnimation.IsPlaying("DrySmack"));
		HeadlessHost.Run(1);
		Assert.Empty(told.got);

		// Watered (the pot's water lands at its roots), it grows a fruit that ripens white.
		tree.SendMessage("GroundWaterTrigger", 1);
		Assert.True(tree.treeAnimation.IsPlaying("AppleTreeGrow"));
		HeadlessHost.Run(3.2f);
		Assert.Equal(Color.white, tree.appleRenderer.material.color);

		// Hit, it drops the fruit onto its landing spot, where it can be picked up.
		tree.SendMessage("Damage", 1);
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		HeadlessHost.Run(2);
		Assert.Equal(tree.fruitDropLandTransform.position, fruit.position);
		Assert.True(fruit.GetComponent<Collider>().enabled);
		Assert.False(tree.appleAnimation.gameObject.activeSelf);

		// The frog grows angrier, and its growl louder, as the player walks up.
		var angry = frog.frogObject.GetComponent<Animation>()["AngryIdle"];
		Assert.Equal(0, angry.weight);
		rig.Click(new Vector3(2, 0, 8));
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, new Vector3(2, 0, 8)) < 0.05f, 8));
		HeadlessHost.Step();
		Assert.InRange(angry.weight, 0.85f, 0.95f);
		Assert.Equal(angry.weight, frog.growlAudioSource.volume);

		// The fruit put down on its spot: the frog eats it, tells its listeners and opens the path.
		fruit.position = feed.transform.position;
		HeadlessHost.Step(2);
		Assert.Equal(new[] { "PuzzleProgress 1", "PuzzleProgress 1" }, told.got);
		HeadlessHost.Run(5.2f);
		Assert.False(frog.frogObject.activeSelf);
		Assert.True(frog.lidObject.activeSelf);
		Assert.False(frog.navObstacle.enabled);
		Assert.False(fruit.gameObject.activeSelf);
		Assert.Equal(0, angry.weight);

		// Both saved: a new run shows the bare tree and the fed frog.
		PuzzleTwoRig.SaveAndRestart(dataFolder);
		rig = PlayerRig.Build(new Vector3(0, 0, 7));
		(tree, frog, fruit, feed) = PuzzleTwoRig.FrogScene(rig, Told().gameObject);
		rig.Load();
		Assert.False(tree.appleAnimation.gameObject.activeSelf);
		Assert.False(tree.dropLocationPlaceBlocker.gameObject.activeSelf);
		Assert.Equal(1, tree.treeAnimation["AppleTreeSmackDrop2"].normalizedTime);
		Assert.False(frog.frogObject.activeSelf);
		Assert.True(frog.lidObject.activeSelf);
		Assert.False(frog.growlAudioSource.isPlaying);
	}
	[Fact]
	public void RaftWithTheTankOnBoardFloatsAcrossWhenThePlayerStepsOn() {
		Sounds();
		var told = Told();
		var raft = PuzzleTwoRig.Raft(Obj("CarryObjects").transform, told.gameObject);
		PuzzleTwoRig.StartScene();
		Assert.True(raft.raftStartCollisionGround.gameObject.activeSelf);
		Assert.False(raft.raftEndCollisionGround.gameObject.activeSelf);
		Assert.True(raft.bubblesPS.isPlaying);

		// The tank put on board, the player steps on: the raft sets off with the tank riding along.
		raft.gasTankCarryObject.position = new Vector3(0, 0, 1.5f);
		HeadlessHost.Step(2);
		var player = Body("Player", "Player", new Vector3(0, 0, -1.5f));
		HeadlessHost.Step(2);
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		Assert.Equal(raft.raftGroup, raft.gasTankCarryObject.parent);
		Assert.False(raft.gasTankCarryObject.GetComponent<Collider>().enabled);
		Assert.True(raft.raftShadowColliderTransform.gameObject.activeSelf);
		Assert.False(raft.raftStartCollisionGround.gameObject.activeSelf);
		Assert.True(raft.raftEndCollisionGround.gameObject.activeSelf);

		// After a 3 s wait it floats the 40 m across in 50 s, then lets the tank go.
		HeadlessHost.Run(5);
		Assert.True(raft.bubblesAudioSource.isPlaying);
		HeadlessHost.Run(23);
		Assert.InRange(raft.raftGroup.position.z, 19, 21);
		HeadlessHost.Run(25.1f);
		Assert.Equal(new Vector3(0, 0, 40), raft.raftGroup.position);
		Assert.Equal(90, raft.raftGroup.eulerAngles.y, 3);
		Assert.Equal(raft.carryObjectsGroup, raft.gasTankCarryObject.parent);
		Assert.True(raft.gasTankCarryObject.GetComponent<Collider>().enabled);
		Assert.False(raft.raftShadowColliderTransform.gameObject.activeSelf);
		Assert.False(raft.bubblesAudioSource.isPlaying);

		// Saved: a new run finds the raft across.
		PuzzleTwoRig.SaveAndRestart(dataFolder);
		raft = PuzzleTwoRig.Raft(Obj("CarryObjects").transform, Told().gameObject);
		PuzzleTwoRig.StartScene();
		Assert.Equal(new Vector3(0, 0, 40), raft.raftGroup.position);
		Assert.True(raft.raftEndCollisionGround.gameObject.activeSelf);
		Assert.False(raft.raftStartCollisionGround.gameObject.activeSelf);
	}
	static float Yaw(Transform t) { return Mathf.Round(t.localEulerAngles.y); }

	[Fact]
	public void CranePanelCyclesItsStatesAndTheCallTurnsCraneAndBridgeToIt() {
		Sounds();
		var crane = PuzzleTwoRig.Crane();
		var panel = crane.rightWaterTowerCranePanelScript;
		PuzzleTwoRig.StartScene();
		Assert.True(crane.leftBridgeNavStop.gameObject.activeSelf && crane.rightBridgeNavStop.gameObject.activeSelf);

		// Each press (the panel's standing button) moves it on: bridge 0, crane to the other side, bridge 90, and round.
		panel.SendMessage("ButtonInput", 1);
		panel.SendMessage("ButtonInput", 1);
		HeadlessHost.Run(1.1f);
		Assert.Equal(2, panel.panelState);
		Assert.Equal(180, Yaw(panel.craneRotGroup));
		panel.SendMessage("ButtonInput", 1);
		HeadlessHost.Run(1.1f);
		Assert.Equal(90, Yaw(panel.bridgeRotGroup));

		// Called from the right: the crane turns right and the bridge to 90, which opens the right bridge end.
		crane.SendMessage("CallCraneButtonAction", 1);
		HeadlessHost.Run(0.6f);
		Assert.True(crane.craneAnimation.IsPlaying("RotateCraneRight_copy"));
		Assert.True(crane.craneAudioSource.isPlaying);
		Assert.True(crane.rightBridgeNavStop.gameObject.activeSelf);
		HeadlessHost.Run(3);
		Assert.Equal(90, Yaw(crane.craneBridgeTransform));
		Assert.Equal(90, Yaw(crane.craneBridgeWaterTransform));
		Assert.False(crane.rightBridgeNavStop.gameObject.activeSelf);
		Assert.True(crane.leftBridgeNavStop.gameObject.activeSelf);

		// Saved: a new run shows the panel's models, the crane right and the bridge open to the right.
		PuzzleTwoRig.SaveAndRestart(dataFolder);
		Sounds();
		crane = PuzzleTwoRig.Crane();
		PuzzleTwoRig.StartScene();
		panel = crane.rightWaterTowerCranePanelScript;
		Assert.Equal(0, panel.panelState);
		Assert.Equal(180, Yaw(panel.craneRotGroup));
		Assert.Equal(90, Yaw(panel.bridgeRotGroup));
		Assert.Equal(1, crane.craneAnimation["RotateCraneRight_copy"].normalizedTime);
		Assert.Equal(90, Yaw(crane.craneBridgeTransform));
		Assert.False(crane.rightBridgeNavStop.gameObject.activeSelf);
		Assert.True(crane.leftBridgeNavStop.gameObject.activeSelf);
	}

	[Fact]
	public void CraneIgnoresCallsWhileTurningAndOpensTheLeftEndOnlyWithCraneLeftAndBridgeAtZero() {
		Sounds();
		var crane = PuzzleTwoRig.Crane();
		PuzzleTwoRig.StartScene();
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
		Assert.True(crane.leftBridgeNavStop.gameObject.activeSelf && crane.rightBridgeNavStop.gameObject.activeSelf);

		// Called from the left (any other value), whose panel wants the crane left and the bridge at 0: the left end opens.
		crane.leftWaterTowerCranePanelScript.SendMessage("ButtonInput", 1);
		crane.SendMessage("CallCraneButtonAction", 2);
		HeadlessHost.Run(0.6f);
		Assert.True(crane.craneAnimation.IsPlaying("RotateCraneLeft_copy"));
		HeadlessHost.Run(3);
		Assert.False(crane.leftBridgeNavStop.gameObject.activeSelf);
		Assert.True(crane.rightBridgeNavStop.gameObject.activeSelf);
	}
	static bool Near(Transform t, Vector3 point) { return Vector3.Distance(t.position, point) < 0.1f; }

	[Fact]
	public void PropellerCubeSwimsItsRoundAndPlatformTwoOpenedInItsWindowFlingsItAshore() {
		Sounds();
		var told = Told();
		var cube = PuzzleTwoRig.PropellerCube(Obj("CarryObjects").transform, told.gameObject);
		PuzzleTwoRig.StartScene();
		var swimmer = cube.underwaterCube;
		Assert.False(cube.propellerCarryCube.GetComponent<Collider>().enabled);
		Assert.True(cube.audioSource1.isPlaying);

		// It swims from waypoint to waypoint at 3 m/s.
		HeadlessHost.Run(1);
		Assert.True(Near(swimmer, new Vector3(3, -1, 0)));

		// Platform 1 goes up with its button, its ground and links with it, and down again.
		var platform = cube.platformScript1;
		cube.SendMessage("WaterPlatformButton", 1);
		Assert.True(platform.animationObject.IsPlaying("PlatformUp"));
		Assert.True(platform.collisionGround.gameObject.activeSelf);
		Assert.True(platform.offMeshLinks[0].activated);
		Assert.True(platform.upPsSystems[0].isPlaying);
		cube.SendMessage("WaterPlatformButton", 1);
		Assert.True(platform.animationObject.IsPlaying("PlatformDown"));
		Assert.False(platform.collisionGround.gameObject.activeSelf);
		Assert.False(platform.offMeshLinks[0].activated);
		Assert.Equal(new[] { "PlatformUp", "PlatformDown" }, HeadlessHost.PlayedSounds.Select(c => c.name).Where(n => n.StartsWith("Platform")));

		// Platform 2 opened just as the cube leaves waypoint 2: it flies out onto the bush ashore.
		Assert.True(HeadlessHost.RunUntil(() => Near(swimmer, PuzzleTwoRig.SwimPoints[2]), 4));
		HeadlessHost.Run(0.5f);
		cube.SendMessage("WaterPlatformButton", 2);
		Assert.Equal(new[] { "PuzzleProgress 1" }, told.got);
		Assert.False(swimmer.gameObject.activeSelf);
		Assert.True(cube.propellerCarryCube.GetComponent<Collider>().enabled);
		Assert.True(cube.propellerCarryCubeAudioSource.isPlaying);
		Assert.False(cube.audioSource1.isPlaying);
		HeadlessHost.Run(0.5f);
		Assert.True(cube.propellerCarryCube.position.y > 1);
		HeadlessHost.Run(0.6f);
		Assert.Equal(cube.landSpotTransform.position, cube.propellerCarryCube.position);
		Assert.True(cube.landOnBush.IsPlaying("LandOn"));

		// Saved: a new run finds it ashore and platform 2 up, set up without a sound.
		PuzzleTwoRig.SaveAndRestart(dataFolder);
		Sounds();
		cube = PuzzleTwoRig.PropellerCube(Obj("CarryObjects").transform, Told().gameObject);
		PuzzleTwoRig.StartScene();
		Assert.False(cube.underwaterCube.gameObject.activeSelf);
		Assert.Equal(1, cube.landOnBush["LandOn"].normalizedTime);
		Assert.True(cube.propellerCarryCubeAudioSource.isPlaying);
		Assert.True(cube.platformScript2.collisionGround.gameObject.activeSelf);
		Assert.False(cube.platformScript1.collisionGround.gameObject.activeSelf);
		Assert.DoesNotContain(HeadlessHost.PlayedSounds, c => c.name.StartsWith("Platform"));
	}

	[Fact]
	public void PlatformTwoOpenedOutsideTheWindowLeavesTheCubeSwimmingAndSendsItRoundTheDetour() {
		Sounds();
		var told = Told();
		var cube = PuzzleTwoRig.PropellerCube(Obj("CarryObjects").transform, told.gameObject);
		PuzzleTwoRig.StartScene();
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, PuzzleTwoRig.SwimPoints[2]), 5));
		HeadlessHost.Run(2);
		cube.SendMessage("WaterPlatformButton", 2);
		Assert.True(cube.platformScript2.collisionGround.gameObject.activeSelf);
		Assert.Empty(told.got);
		Assert.True(cube.isSwimming);

		// Next round, with platform 2 up, the cube goes from waypoint 1 round the detour point to waypoint 4.
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, PuzzleTwoRig.SwimPoints[1]), 10));
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, cube.detourPoint.position), 2));
		Assert.True(HeadlessHost.RunUntil(() => Near(cube.underwaterCube, PuzzleTwoRig.SwimPoints[4]), 3));
		Assert.Empty(told.got);
	}
	static string[] Played(string prefix) { return HeadlessHost.PlayedSounds.Select(c => c.name).Where(n => n.StartsWith(prefix)).ToArray(); }

	[Fact]
	public void MimicKeepsAwayTillThePadsAreHeldThenHidesAndHitItHandsOverTheProtopack() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -20));
		var forest = PuzzleTwoRig.HiddenForest();
		var told = Told();
		var (mimic, hidden) = PuzzleTwoRig.MimicScene(rig, told.gameObject);
		rig.Load();
		Assert.False(hidden.creatureTransform.gameObject.activeSelf);

		// The player walks into its area onto one pad: the creature keeps to the opposite side, onto the other pad.
		rig.Click(new Vector3(-4, 0, -4));
		Assert.True(HeadlessHost.RunUntil(() => mimic.puzzleDone, 5));
		Assert.True(Vector3.Distance(mimic.creatureTransform.position, new Vector3(4, 0, 4)) < 2);
		Assert.Equal(new[] { "MimicPad1", "MimicPad2" }, Played("MimicPad"));

		// Solved: the ladder opens, the creature runs off and hides, and its hidden self shows up.
		Assert.True(mimic.ladderAnimation.IsPlaying("LadderOpen"));
		Assert.True(mimic.ladderOffMeshLink.activated);
		Assert.False(mimic.GetComponent<Collider>().enabled);
		Assert.True(hidden.creatureTransform.gameObject.activeSelf);
		Assert.True(hidden.animationObject.IsPlaying("Hidden"));
		HeadlessHost.Run(4.4f);
		Assert.True(Vector3.Distance(mimic.creatureTransform.position, mimic.startTransform.position) < 0.1f);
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
		Assert.True(hidden.protopack.gameObject.activeSelf);
		HeadlessHost.Run(5);
		Assert.False(hidden.protopack.gameObject.activeSelf);
		Assert.True(rig.protopack.protopackGraphics.gameObject.activeSelf);
		Assert.Equal(rig.stick.holsterTransform, rig.stick.transform.parent);
		Assert.Equal("TalkToMe", hidden.tag);
		HeadlessHost.Run(3);
		Assert.True(rig.infoHolder.hasProtopack);

		// Saved: a new run finds the ladder open, the creature hidden and its hidden self found.
		PuzzleTwoRig.SaveAndRestart(dataFolder);
		rig = PlayerRig.Build(new Vector3(0, 0, -20));
		forest = PuzzleTwoRig.HiddenForest();
		(mimic, hidden) = PuzzleTwoRig.MimicScene(rig, Told().gameObject);
		rig.Load();
		Assert.Equal(1, mimic.ladderAnimation["LadderOpen"].normalizedTime);
		Assert.True(mimic.ladderOffMeshLink.activated);
		Assert.Equal(mimic.hideTransform.position, mimic.creatureTransform.position);
		Assert.True(hidden.creatureTransform.gameObject.activeSelf);
		Assert.True(hidden.animationObject.IsPlaying("Idle2"));
		Assert.Equal("TalkToMe", hidden.tag);
		Assert.Equal(WorldMusicManager.MusicType.forest_found, forest.musicCrossfadeTrigger1.musicType);
		Assert.Empty(Played("MimicPad"));
	}
}
