/*
 * Exercises SteamAchievementsManager and three detectors on the headless host: each test builds
 * its objects with the GameTest helpers, drives time with HeadlessHost.Run or Step, and checks the
 * achievement names, stat values and store count that SteamUserStats records. The explorer test
 * also saves, resets the host and loads again, so detector progress must survive a save.
 */
using UnityEngine;
using Steamworks;
using Xunit;
using A = SteamAchievementsManager.SteamAchievements;

/// <summary>Achievements and stats reported to the Steam client, and the detectors that set them.</summary>
public class AchievementTests : GameTest {

	static SteamAchievementsManager Steam() { return Add<SteamAchievementsManager>(Obj("SteamAchievementsManager")); }

	[Fact]
	public void EachAchievementIsReportedOnceNowOrAfterItsDelayAndStatsAddUp() {
		var steam = Steam();
		steam.SetAchievement(A.EGG_THIEF, true);
		// Setting an achievement that is already set adds neither a name nor a store.
		steam.SetAchievement(A.EGG_THIEF, true);
		Assert.Equal(new[] { "EGG_THIEF" }, SteamUserStats.AchievementsSet);
		Assert.Equal(1, SteamUserStats.StoreCount);

		// As the ship's fly-away reports it: stored 12 s later.
		steam.SetAchievement(A.GAME_FINISHED, false, 12);
		// With a 12 s delay, 11.9 s is not enough; the next 0.2 s reach 12.1 s, so the second
		// store happens.
		HeadlessHost.Run(11.9f);
		Assert.Equal(1, SteamUserStats.StoreCount);
		HeadlessHost.Run(0.2f);
		Assert.Equal(2, SteamUserStats.StoreCount);
		Assert.Equal(new[] { "EGG_THIEF", "GAME_FINISHED" }, SteamUserStats.AchievementsSet);

		// NavPlayer reads LONG_DISTANCE_TRAVELED at index 6.
		steam.SetAchievement(A.LONG_DISTANCE_TRAVELED, true, 0);
		Assert.True(steam.achivements[6].received);

		// Each true call stores at once: two hits of 1 sum to 2 and take StoreCount from 3 to 5.
		steam.SetStat(SteamAchievementsManager.SteamStats.stick_hits, 1, true, 0);
		steam.SetStat(SteamAchievementsManager.SteamStats.stick_hits, 1, true, 0);
		// With false and a delay of 6, fuel is set at once but its store waits until the next 6.1
		// s have run.
		steam.SetStat(SteamAchievementsManager.SteamStats.fuel, 1, false, 6);
		Assert.Equal(2, SteamUserStats.Stats["stick_hits"]);
		Assert.Equal(1, SteamUserStats.Stats["fuel"]);
		Assert.Equal(5, SteamUserStats.StoreCount);
		HeadlessHost.Run(6.1f);
		Assert.Equal(6, SteamUserStats.StoreCount);
	}

	static SteamAchievmentWorldExplorerDetector Explorer() {
		// Built inactive and switched on only once its fields are set.
		var go = Obj("WorldExplorer", active: false);
		var explorer = Add<SteamAchievmentWorldExplorerDetector>(go);
		explorer.achivement = A.WORLD_EXPLORED;
		explorer.locationsVisited = new bool[3];
		var id = Add<UniqueId>(go);
		id.uniqueId = "WorldExplorer";
		id.listernerObject = go;
		id.currentSaveType = UniqueId.saveType.ObjectScript;
		for (int i = 0; i < 3; i++) {
			// Zones at x = 10, 20 and 30 send indices 0, 1 and 2, one per locationsVisited slot.
			var location = SoundRig.Zone<OnCollisionTrigger>(new Vector3(10 * (i + 1), 0, 0));
			location.listenerObject = new[] { go };
			location.funktionName = new[] { "TriggerWorldLocationVisited" };
			location.valueToSend = i;
		}
		go.SetActive(true);
		return explorer;
	}

	[Fact]
	public void WorldExplorerSetsItsAchievementWhenAllLocationsAreVisitedAndSavesThem() {
		Steam();
		Explorer();
		var player = Body("Player", "Player", Vector3.zero);
		// Visiting x = 10, 20, 10 reaches only locations 0 and 1; the repeat adds nothing.
		foreach (var x in new[] { 10, 20, 10 }) {
			player.transform.position = new Vector3(x, 0, 0);
			HeadlessHost.Step(2);
		}
		Assert.Empty(SteamUserStats.AchievementsSet);
		Singleton<SaveLoadManager>.Instance.SaveGame();

		// After the reset, LoadGame restores locations 0 and 1, so reaching x = 30 completes the
		// set.
		HeadlessHost.Reset(dataFolder);
		Steam();
		Explorer();
		player = Body("Player", "Player", Vector3.zero);
		Singleton<SaveLoadManager>.Instance.LoadGame();
		player.transform.position = new Vector3(30, 0, 0);
		HeadlessHost.Step(2);
		Assert.Equal(new[] { "WORLD_EXPLORED" }, SteamUserStats.AchievementsSet);
	}

	[Fact]
	public void FriendFoeDetectorSetsItsAchievementsWhenAllCreaturesAreFriendsOrAllFoes() {
		Sounds();
		Steam();
		var go = Obj("FriendFoeDetector", active: false);
		var detector = Add<SteamAchievmentFriendFoeDetector>(go);
		var robots = new[] { Add<BatteryRobotTalkAndSmackLogic>(Obj("RobotA")), Add<BatteryRobotTalkAndSmackLogic>(Obj("RobotB")) };
		detector.creatures = new[] { robots[0].transform, robots[1].transform };
		go.SetActive(true);
		var player = Obj("Player").transform;

		// As these asserts require, a creature's latest Talk or Damage decides its side: B's Talk
		// after its Damage makes both friends.
		robots[0].SendMessage("Talk", player);
		robots[1].SendMessage("Damage", 1);
		robots[1].SendMessage("Talk", player);
		Assert.Equal(new[] { "ALL_CREATURES_FRIENDS" }, SteamUserStats.AchievementsSet);

		// A as foe and B as friend sets neither achievement; B's Damage then makes both foes.
		robots[0].SendMessage("Damage", 1);
		Assert.Single(SteamUserStats.AchievementsSet);
		robots[1].SendMessage("Damage", 1);
		Assert.Equal(new[] { "ALL_CREATURES_FRIENDS", "ALL_CREATURES_FOES" }, SteamUserStats.AchievementsSet);
	}

	[Fact]
	public void TriggerNodeSetsItsAchievementOnAPositiveValueOnly() {
		Steam();
		var node = Add<SteamAchivementTriggerNode>(Obj("AchievementNode"));
		node.achivement = A.HIDDEN_FOREST_FOUND;
		node.SendMessage("TriggerSteamAchivement", -1);
		Assert.Empty(SteamUserStats.AchievementsSet);
		node.SendMessage("TriggerSteamAchivement", 1);
		Assert.Equal(new[] { "HIDDEN_FOREST_FOUND" }, SteamUserStats.AchievementsSet);
	}
}
