/*
 * Drives four creature behaviours end to end in a headless world: each test builds a player rig
 * and a creature through the rig helpers, starts the world, then advances simulated time with Run,
 * RunUntil or Step. It checks behaviour states, playing animations, played clips, recorded
 * achievements and the message lines that MessageLog hooks received. The load tests save, reset
 * the host on the same data folder and rebuild the same scene, so that state restored on load can
 * be compared with the state set live. Played asks the host whether a clip was played at any point
 * in the run; Heard returns a hook's received lines; WalkTo clicks a spot and waits until the
 * player stands on it.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>Egg guardian, ship-repair creature, seed-bag creature, battery robot.</summary>
public class CreatureTests : GameTest {

	[Fact]
	public void EggCreatureWakesForAMissingEggCarriesItBackAndSleeps() {
		// The player starts at (20,0,20), about 28 units from the creature at the origin, so
		// nothing disturbs its sleep.
		var rig = PlayerRig.Build(new Vector3(20, 0, 20));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		var egg = creature.eggObjects[0].transform;
		CreatureRig.StartWorld(rig);
		// Two seconds are enough for the creature to settle into the sleeping state, with its
		// sleep sound playing.
		HeadlessHost.Run(2);
		Assert.Equal(EggCreature.BehaviorState.sleeping, creature.CurrentBehaviorState);
		Assert.True(creature.sleepAudioSource.isPlaying);

		// Moving the egg 8 units along +x takes it off its spot, and that wakes the creature.
		egg.position = new Vector3(8, 0, 0);
		// RunUntil returns true only if the condition holds before the time limit, so the creature
		// must start chasing within 3 seconds.
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.chasingEgg, 3));
		Assert.Contains("EGG_THIEF", SteamUserStats.AchievementsSet);
		// Woken facing +z, it has turned its head (by 0.6 of the 90 degrees) towards the egg.
		Assert.InRange(Vector3.Angle(creature.CreatureObject.transform.FindChild("Head").forward, Vector3.right), 30, 40);
		Assert.False(creature.sleepAudioSource.isPlaying);
		// While the creature carries the egg back, the egg is parented to its carry joint rather
		// than to the shared carry group.
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.puttingBackEgg, 10));
		Assert.Equal(creature.carryJointTransform, egg.parent);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.sleeping, 15));
		// Back asleep, the egg lies within 0.5 of (1.5,0,0) and has returned to the carry group,
		// so a player can pick it up again.
		Assert.True(Vector3.Distance(egg.position, new Vector3(1.5f, 0, 0)) < 0.5f);
		Assert.Equal(rig.carryObjectsGroup, egg.parent);
		Assert.True(creature.sleepAudioSource.isPlaying);
		// Setting the egg down plays the standard impact clip from the egg's own sound data.
		Assert.True(Played(creature.eggObjects[0].GetComponent<CarryObjectSoundFx>().CarryObjectsFxData.stdImpactAudioClip));
		// Single proves the achievement was recorded once, even though the creature went through
		// several states.
		Assert.Single(SteamUserStats.AchievementsSet, a => a == "EGG_THIEF");
	}

	[Fact]
	public void EggCreatureKeepsOffTheEggWhileThePlayerIsNearIt() {
		// The player stands at (8,0,1), one unit from the spot the egg is moved to.
		var rig = PlayerRig.Build(new Vector3(8, 0, 1));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		var egg = creature.eggObjects[0].transform;
		egg.position = new Vector3(8, 0, 0);
		// After 8 seconds the creature is still chasing but holds off about 2 units from the egg,
		// and the egg stays in the carry group.
		HeadlessHost.Run(8);
		Assert.Equal(EggCreature.BehaviorState.chasingEgg, creature.CurrentBehaviorState);
		Assert.Equal(rig.carryObjectsGroup, egg.parent);
		Assert.InRange(Vector3.Distance(creature.transform.position, egg.position), 1.9f, 2.1f);

		// Once the player walks far away, the creature takes the egg within 10 seconds.
		rig.Click(new Vector3(20, 0, 20));
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.puttingBackEgg, 10));
		Assert.Equal(creature.carryJointTransform, egg.parent);
	}

	[Fact]
	public void HitThroughTheHitColliderStunsTheCreatureDropsTheEggAndReportsTheFoe() {
		var rig = PlayerRig.Build(new Vector3(20, 0, 20));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		// Damage and Talk are sent to this child collider, not to the creature's root.
		var hitCollider = creature.transform.FindChild("HitCollider").gameObject;
		CreatureRig.FriendFoe(hitCollider.transform);
		var egg = creature.eggObjects[0].transform;
		// With the egg 14 units out, the return trip is long enough for the hit to land while the
		// creature is carrying the egg.
		egg.position = new Vector3(14, 0, 0);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.puttingBackEgg, 12));

		// The hit takes effect at once: the creature is smacked, its particles play and the egg
		// drops back into the carry group.
		hitCollider.SendMessage("Damage", 1);
		Assert.Equal(EggCreature.BehaviorState.smacked, creature.CurrentBehaviorState);
		Assert.True(creature.smackPS.isPlaying);
		Assert.Equal(rig.carryObjectsGroup, egg.parent);
		Assert.Contains("ALL_CREATURES_FOES", SteamUserStats.AchievementsSet);
		// One second later the dropped egg rests at ground height, more than 1 unit from the
		// creature, and the landing particles have played once.
		HeadlessHost.Run(1);
		Assert.Equal(0, egg.position.y, 3);
		Assert.True(Vector3.Distance(egg.position, creature.transform.position) > 1);
		Assert.Equal(1, creature.eggLandPS.playCount);

		hitCollider.SendMessage("Talk", rig.playerObject.transform);
		Assert.Contains("ALL_CREATURES_FRIENDS", SteamUserStats.AchievementsSet);
		// Down for smackedDownTime and the get-up clip, then after the dropped egg again.
		HeadlessHost.Run(creature.smackedDownTime - 1.2f);
		Assert.Equal(EggCreature.BehaviorState.smacked, creature.CurrentBehaviorState);
		// Worked timing: 1 s plus (smackedDownTime − 1.2) means smackedDownTime − 0.2 s since the
		// hit, and the creature is still down; it must be chasing again by smackedDownTime + 1.3.
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.chasingEgg, 1.5f));
	}

	/// <summary>
	/// Played is true for any clip played earlier in the run, even one that has finished.
	/// </summary>
	static bool Played(AudioClip clip) { return HeadlessHost.PlayedSounds.Contains(clip); }

	[Fact]
	public void TalkToTheShipRepairCreatureStartsItsCinematicAndMarksTheMissingPart() {
		// The player starts 3 units in front of the creature, along −z.
		var rig = PlayerRig.Build(new Vector3(0, 0, -3));
		var murmel = CreatureRig.Murmel(rig, Vector3.zero);
		CreatureRig.FriendFoe(murmel.transform);
		CreatureRig.StartWorld(rig);
		// Each hook logs its messages in order, so the one-element arrays show that each message
		// arrived exactly once, with argument 1.
		murmel.SendMessage("Talk", rig.playerObject.transform);
		Assert.Equal(new[] { "StartCinematicCamera 1" }, Heard(murmel.cinematicCameraTransform));
		Assert.Equal(new[] { "PlayStinger 1" }, Heard(murmel.musicStingerNode));
		Assert.True(murmel.bodyAnimation.IsPlaying("TalkStart"));
		Assert.Contains("ALL_CREATURES_FRIENDS", SteamUserStats.AchievementsSet);

		// Worked timing: the screw-point pose and the first explanation play by 2 s after the
		// talk, and the second explanation by 5.1 s.
		HeadlessHost.Run(2);
		Assert.True(murmel.bodyAnimation.IsPlaying("ScrewPoint"));
		Assert.True(Played(murmel.explainSound1));
		HeadlessHost.Run(3.1f);
		Assert.True(Played(murmel.explainSound2));
		// The selection ring is switched on and moved onto the ship part's drop location, which
		// shows the player where the missing part goes.
		var ring = rig.selectionGui.selectionGuiAnimationObject;
		Assert.True(ring.gameObject.activeSelf);
		Assert.Equal(murmel.shipPartDropLocation.position, ring.transform.position);
	}

	[Fact]
	public void ShipRepairCreatureReactsToHitsTheFirstEncounterAndAPlacedPart() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -3));
		var murmel = CreatureRig.Murmel(rig, Vector3.zero);
		CreatureRig.FriendFoe(murmel.transform);
		CreatureRig.StartWorld(rig);
		// A hit plays the face and stick hit animations and the stick sound at once.
		murmel.SendMessage("Damage", 1);
		Assert.True(murmel.faceAnimation.IsPlaying("Hit"));
		Assert.True(murmel.bodyAnimation.IsPlaying("StickHit1"));
		Assert.True(Played(murmel.stickHitSound));
		Assert.Contains("ALL_CREATURES_FOES", SteamUserStats.AchievementsSet);
		// Half a second later the hit voice has played and the creature is back at its computer
		// idle.
		HeadlessHost.Run(0.5f);
		Assert.True(Played(murmel.hitSounds[0]));
		Assert.True(murmel.bodyAnimation.IsPlaying("ComputerIdle"));

		// The first encounter: after its delay the creature looks up, alerted, and leaves its computer.
		murmel.SendMessage("PlayerAwakeTrigger");
		// 0.6 s is added on top of the alert delay so that the alert has fired by the time of the
		// checks.
		HeadlessHost.Run(murmel.firstEncounterAlertDelay + 0.6f);
		Assert.Equal(1, murmel.alertPS.playCount);
		Assert.True(murmel.faceAnimation.IsPlaying("Alert"));
		Assert.True(Played(murmel.alertSound));
		// The head-look effect is fully on, so the creature turns its head towards its look
		// target.
		Assert.Equal(1, murmel.headLookScript.effect);
		// About a second after the alert the creature has left its computer and stands in the
		// after-seed-bag idle.
		HeadlessHost.Run(1.1f);
		Assert.True(murmel.bodyAnimation.IsPlaying("AfterSeedBagIdle"));

		// With the part on its drop spot, talk only greets; taken off again, it goes back to its computer.
		murmel.SendMessage("ShipPartPlaced", 1);
		// Placing the part plays the alert particles a second time.
		Assert.Equal(2, murmel.alertPS.playCount);
		murmel.SendMessage("Talk", rig.playerObject.transform);
		HeadlessHost.Run(1.5f);
		Assert.True(murmel.bodyAnimation.IsPlaying("TalkWave"));
		Assert.True(Played(murmel.greetSound));
		// The empty log shows that, with the part placed, talking no longer starts the cinematic.
		Assert.Empty(Heard(murmel.cinematicCameraTransform));
		HeadlessHost.Run(1);
		// An argument of −1 takes the part off, and the creature goes straight back to its
		// computer idle.
		murmel.SendMessage("ShipPartPlaced", -1);
		Assert.True(murmel.bodyAnimation.IsPlaying("ComputerIdle"));
	}

	[Fact]
	public void ShipRepairCreatureWatchesTheRepairLiveNotOnLoadAndWavesTheShipOff() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -3));
		var murmel = CreatureRig.Murmel(rig, Vector3.zero);
		var ship = CreatureRig.ShipMurmels(murmel);
		CreatureRig.StartWorld(rig);
		// A repair seen live puts the creature in its idle pose, and after 1.5 s it looks 2 units
		// below the ship's look point.
		ship.SendMessage("ShipRepaired");
		Assert.True(murmel.bodyAnimation.IsPlaying("AfterSeedBagIdle"));
		HeadlessHost.Run(1.5f);
		Assert.Equal(murmel.shipLookTransform.position + new Vector3(0, -2, 0), murmel.lookAtTransform.position);
		Singleton<SaveLoadManager>.Instance.SaveGame();

		// Resetting on the same data folder makes the rebuilt scene load the save written just
		// before.
		HeadlessHost.Reset(dataFolder);
		rig = PlayerRig.Build(new Vector3(0, 0, -3));
		murmel = CreatureRig.Murmel(rig, Vector3.zero);
		ship = CreatureRig.ShipMurmels(murmel);
		CreatureRig.StartWorld(rig);
		// After loading, the idle pose comes back, but the look target is 1.5 above the player,
		// not at the ship; the repair is watched only when it happens live.
		Assert.True(murmel.bodyAnimation.IsPlaying("AfterSeedBagIdle"));
		HeadlessHost.Run(1.5f);
		Assert.Equal(rig.playerObject.transform.position + new Vector3(0, 1.5f, 0), murmel.lookAtTransform.position);

		// The ship lifts off: the creature follows it with its eyes, no higher than 5, and waves.
		ship.SendMessage("ShipFlyAway");
		// Worked clamp: the look point is raised to height 40, yet the look target stops at
		// (0,5,15), capped at 5.
		murmel.shipLookTransform.position = new Vector3(0, 40, 15);
		HeadlessHost.Run(1.1f);
		Assert.Equal(new Vector3(0, 5, 15), murmel.lookAtTransform.position);
		Assert.True(murmel.bodyAnimation.IsPlaying("ShipWave"));
	}

	[Fact]
	public void SeedBagCreatureOpensOnTheThirdDoorHitAndItsFirstTalkGivesTheBagAndASpore() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -3));
		var murmel = CreatureRig.SeedBagMurmel(rig, Vector3.zero);
		var door = CreatureRig.RuinDoor(murmel, new Vector3(0, 0, -1.5f));
		// The creature's first child is the object that takes Talk.
		var talk = murmel.transform.GetChild(0).gameObject;
		CreatureRig.FriendFoe(talk.transform);
		CreatureRig.StartWorld(rig);
		// Before any hit the creature stands in its lost idle, and the seed-throw object is
		// hidden.
		Assert.True(murmel.bodyAnimation.IsPlaying("LostIdle"));
		Assert.False(murmel.roomStuffScript.throwSeedAnimation.gameObject.activeSelf);

		// Hits count up: the first plays DoorAlert1, the second DoorAlert0 with the door's Smack
		// animation, and the third opens the door.
		door.SendMessage("Damage", 1);
		Assert.True(murmel.bodyAnimation.IsPlaying("DoorAlert1"));
		HeadlessHost.Run(1.1f);
		Assert.True(Played(door.murmelSmackReact1));
		Assert.True(murmel.bodyAnimation.IsPlaying("LostIdle"));
		door.SendMessage("Damage", 1);
		Assert.True(murmel.bodyAnimation.IsPlaying("DoorAlert0"));
		Assert.True(door.objectCollider.enabled && door.doorAnimation.IsPlaying("Smack"));
		// Up to the third hit the door's listener has been told nothing.
		Assert.Empty(Heard(door.listenerObject[0]));
		door.SendMessage("Damage", 1);
		Assert.True(murmel.bodyAnimation.IsPlaying("DoorOpen"));
		Assert.True(door.doorAnimation.IsPlaying("SmackOpen"));
		Assert.False(door.objectCollider.enabled || door.obstaclesTransform.gameObject.activeSelf);
		// Opening disables the door collider and its obstacles, and tells the listener once.
		Assert.Equal(new[] { "PuzzleProgress 1" }, Heard(door.listenerObject[0]));
		Assert.True(murmel.roomStuffScript.throwMapAnimation.IsPlaying("ThrowHoloMap"));
		// The hand map has been moved under the throw parent, so it leaves with the throw
		// animation.
		Assert.Equal(murmel.roomStuffScript.throwParentTransform, murmel.roomStuffScript.handMapTransform.parent);
		HeadlessHost.Run(4);
		// Four seconds after opening, the shadow has been raised to 0.7 and the creature waits in
		// its door-open idle.
		Assert.Equal(new Vector3(0, 0.7f, 0), murmel.shadowTransform.localPosition);
		Assert.True(murmel.bodyAnimation.IsPlaying("DoorOpenIdle"));

		talk.SendMessage("Talk", rig.playerObject.transform);
		Assert.True(murmel.bodyAnimation.IsPlaying("GiveSeedBag"));
		Assert.Equal(new[] { "PuzzleProgress 1" }, Heard(murmel.listenerObjects[0]));
		Assert.Contains("ALL_CREATURES_FRIENDS", SteamUserStats.AchievementsSet);
		// 6.2 s after the talk the player has the bag, and the creature's copy of the bag is
		// hidden.
		HeadlessHost.Run(6.2f);
		Assert.True(rig.infoHolder.hasSeedBag);
		Assert.True(rig.seedBag.seedBag.gameObject.activeSelf);
		Assert.False(murmel.roomStuffScript.murmelSeedBagTransform.gameObject.activeSelf);
		// The spore leaves the creature's hand at 13.96 s and flies into the player's bag.
		HeadlessHost.Run(9);
		Assert.Equal(1, rig.infoHolder.numberOfFuelSeeds);
		Assert.True(rig.seedBag.seedsInBag[0].gameObject.activeSelf);
		Assert.True(murmel.bodyAnimation.IsPlaying("AfterSeedBagIdle"));
	}

	[Fact]
	public void SeedBagCreatureIsRestoredOnLoadAndLaterTalksOnlyGreet() {
		var rig = PlayerRig.Build(new Vector3(0, 0, -3));
		var murmel = CreatureRig.SeedBagMurmel(rig, Vector3.zero);
		var door = CreatureRig.RuinDoor(murmel, new Vector3(0, 0, -1.5f));
		CreatureRig.FriendFoe(murmel.transform.GetChild(0));
		CreatureRig.StartWorld(rig);
		// Three hits open the door, and the talk hands over the bag, before the save.
		for (int i = 0; i < 3; i++) door.SendMessage("Damage", 1);
		murmel.transform.GetChild(0).SendMessage("Talk", rig.playerObject.transform);
		Singleton<SaveLoadManager>.Instance.SaveGame();

		HeadlessHost.Reset(dataFolder);
		rig = PlayerRig.Build(new Vector3(0, 0, -3));
		murmel = CreatureRig.SeedBagMurmel(rig, Vector3.zero);
		door = CreatureRig.RuinDoor(murmel, new Vector3(0, 0, -1.5f));
		CreatureRig.FriendFoe(murmel.transform.GetChild(0));
		CreatureRig.StartWorld(rig);
		// The door is shown open at once, and more hits no longer open it.
		Assert.Equal(1f, door.doorAnimation["SmackOpen"].normalizedTime);
		Assert.False(door.objectCollider.enabled || door.obstaclesTransform.gameObject.activeSelf);
		// A further hit after loading sends nothing to the door's listener.
		door.SendMessage("Damage", 1);
		Assert.Empty(Heard(door.listenerObject[0]));
		var room = murmel.roomStuffScript;
		Assert.True(murmel.bodyAnimation.IsPlaying("AfterSeedBagIdle"));
		Assert.False(room.murmelSeedBagTransform.gameObject.activeSelf);
		Assert.True(room.throwSeedAnimation.gameObject.activeSelf);
		Assert.Equal(room.throwParentTransform, room.handMapTransform.parent);
		// The map room is scaled to zero and the shadow is raised, matching the state after the
		// live scene.
		Assert.Equal(Vector3.zero, room.mapRoom.localScale);
		Assert.Equal(new Vector3(0, 0.7f, 0), murmel.shadowTransform.localPosition);

		// A talk after loading plays only the wave and the greeting: nothing goes to the
		// creature's listeners, and the rebuilt player gets no bag from it.
		murmel.transform.GetChild(0).SendMessage("Talk", rig.playerObject.transform);
		HeadlessHost.Run(1.1f);
		Assert.True(murmel.bodyAnimation.IsPlaying("TalkWave"));
		Assert.True(Played(murmel.greetSound));
		Assert.Empty(Heard(murmel.listenerObjects[0]));
		Assert.False(rig.infoHolder.hasSeedBag);

		// Hitting the talk child still plays the hit face and records the foe achievement.
		murmel.transform.GetChild(0).SendMessage("Damage", 1);
		Assert.True(murmel.faceAnimation.IsPlaying("Hit"));
		Assert.Contains("ALL_CREATURES_FOES", SteamUserStats.AchievementsSet);
	}

	/// <summary>
	/// Clicks a spot, fails if the player is not within 0.05 of it within 10 s, then steps twice
	/// more, so the caller's next check runs after the frames that follow the arrival.
	/// </summary>
	static void WalkTo(PlayerRig rig, Vector3 spot) {
		rig.Click(spot);
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, spot) < 0.05f, 10));
		HeadlessHost.Step(2);
	}

	/// <summary>
	/// Returns the hook's own list, so messages that arrive later also show up in a list already
	/// fetched.
	/// </summary>
	static List<string> Heard(GameObject hook) { return hook.GetComponent<MessageLog>().got; }

	[Fact]
	public void BatteryRobotWakesDigsItsTunnelsInOrderAndIsRestoredOnLoad() {
		// A slot saved by an earlier run, in which the player had taken the stick.
		ES2.Save(System.DateTime.Now.ToString(), "PlayerData1.txt?tag=DateTimeSaved");
		// With this flag saved, the player starts with the stick, which the crash trigger later
		// needs.
		ES2.Save(true, "PlayerData1.txt?tag=PlayerInfoHolderhasStickItem");
		var rig = PlayerRig.Build(Vector3.zero);
		var robot = CreatureRig.BatteryRobot(new Vector3(-10, 0, 0));
		var pit = CreatureRig.PitElevator(rig.carryObjectsGroup, new Vector3(-20, 0, 0));
		var tunnel = CreatureRig.TunnelTrigger(rig, robot, pit, new Vector3(0, 0, 8));
		var crash = CreatureRig.CrashTrigger(rig, robot, new Vector3(0, 0, 16));
		CreatureRig.StartWorld(rig);
		// The pit elevator is started before the robot is woken, which meets the tunnel trigger's
		// condition.
		pit.SendMessage("StartElevator");
		// Activation removes the obstacles at the robot's sleep spot at once; the wake animation,
		// the door opening and the eye switch are checked 5.1 s later.
		robot.SendMessage("Activate", 1);
		Assert.False(robot.robotSleepLocationObstacles.gameObject.activeSelf);
		HeadlessHost.Run(5.1f);
		Assert.True(robot.robotAnimation.IsPlaying("Activate"));
		Assert.True(robot.doorAnimation.IsPlaying("Open"));
		Assert.True(robot.eyeOn.enabled && !robot.eyeOff.enabled);

		// Reaching the tunnel trigger at z 8 starts its cinematic once.
		WalkTo(rig, new Vector3(0, 0, 8));
		Assert.Equal(new[] { "StartCinematicCamera 1" }, Heard(tunnel.listenerObjects[0]));
		HeadlessHost.Run(2.1f);
		Assert.True(robot.robotEngineAudioSource.isPlaying);
		// Digging the first tunnel shows its ground and art group 1 and hides art group 0.
		Assert.True(robot.digCollisionGrounds[1].gameObject.activeSelf);
		Assert.True(robot.digWorldArtGroups[1].gameObject.activeSelf && !robot.digWorldArtGroups[0].gameObject.activeSelf);
		Assert.True(robot.robotAnimation.IsPlaying("DigCentered"));

		// The crash trigger at z 16 fires now because the tunnel has been dug and the player holds
		// the stick.
		WalkTo(rig, new Vector3(0, 0, 16));
		Assert.Equal(new[] { "StartCinematicCamera 1" }, Heard(crash.listenerObject[0]));
		HeadlessHost.Run(3.1f);
		// After the crash the robot's animated object is hidden, and the crushed house and art
		// group 2 are shown.
		Assert.False(robot.robotAnimation.gameObject.activeSelf);
		Assert.True(robot.startCrushedHouseGroup.gameObject.activeSelf && robot.digWorldArtGroups[2].gameObject.activeSelf);
		Singleton<SaveLoadManager>.Instance.SaveGame();

		// Only the robot is rebuilt, without elevator or triggers, yet the loaded save restores
		// the crashed state, the tunnel 2 ground, and the tunnel 2 obstacles switched off.
		HeadlessHost.Reset(dataFolder);
		rig = PlayerRig.Build(Vector3.zero);
		robot = CreatureRig.BatteryRobot(new Vector3(-10, 0, 0));
		CreatureRig.StartWorld(rig);
		Assert.False(robot.robotAnimation.gameObject.activeSelf);
		Assert.True(robot.startCrushedHouseGroup.gameObject.activeSelf && robot.digWorldArtGroups[2].gameObject.activeSelf);
		Assert.True(robot.digCollisionGrounds[2].gameObject.activeSelf && !robot.tunnel2Obstacles.gameObject.activeSelf);
	}

	[Fact]
	public void BatteryRobotTunnelTriggersWaitForTheirConditionsAndItsColliderReportsFriendAndFoe() {
		var rig = PlayerRig.Build(Vector3.zero);
		var robot = CreatureRig.BatteryRobot(new Vector3(-10, 0, 0));
		var pit = CreatureRig.PitElevator(rig.carryObjectsGroup, new Vector3(-20, 0, 0));
		var tunnel = CreatureRig.TunnelTrigger(rig, robot, pit, new Vector3(0, 0, 8));
		var crash = CreatureRig.CrashTrigger(rig, robot, new Vector3(0, 0, 16));
		// The robot's first child is the collider that takes Talk and Damage.
		var hit = robot.transform.GetChild(0);
		CreatureRig.FriendFoe(hit);
		CreatureRig.StartWorld(rig);
		// Nudged while still asleep, the robot's door plays Nudge.
		robot.SendMessage("ColliderHit");
		Assert.True(robot.doorAnimation.IsPlaying("Nudge"));
		// Asleep, then awake without the pit elevator's key: the tunnel stays shut; nor does the crash come first.
		WalkTo(rig, new Vector3(0, 0, 8));
		WalkTo(rig, Vector3.zero);
		robot.SendMessage("Activate", 1);
		WalkTo(rig, new Vector3(0, 0, 8));
		WalkTo(rig, new Vector3(0, 0, 16));
		Assert.Empty(Heard(tunnel.listenerObjects[0]));
		Assert.Empty(Heard(crash.listenerObject[0]));
		// With the elevator started, the next visit to the tunnel trigger digs the tunnel and sets
		// puzzle2Done within 2.1 s.
		pit.SendMessage("StartElevator");
		WalkTo(rig, new Vector3(0, 0, 8));
		HeadlessHost.Run(2.1f);
		Assert.True(robot.puzzle2Done);
		// Without the stick the crash trigger does nothing; an awake robot's door no longer nudges.
		WalkTo(rig, new Vector3(0, 0, 16));
		// The robot is still visible 3.5 s later, so no crash took place.
		HeadlessHost.Run(3.5f);
		Assert.Empty(Heard(crash.listenerObject[0]));
		Assert.True(robot.robotAnimation.gameObject.activeSelf);
		robot.SendMessage("ColliderHit");
		Assert.False(robot.doorAnimation.IsPlaying("Nudge"));

		// Talk and Damage on the collider each record an achievement, and the hit plays the
		// robot's hit sound.
		hit.SendMessage("Talk", rig.playerObject.transform);
		Assert.Contains("ALL_CREATURES_FRIENDS", SteamUserStats.AchievementsSet);
		hit.SendMessage("Damage", 1);
		Assert.Contains("ALL_CREATURES_FOES", SteamUserStats.AchievementsSet);
		Assert.True(Played(hit.GetComponent<BatteryRobotTalkAndSmackLogic>().robotHitSound));
	}
}
