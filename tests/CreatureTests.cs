using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>J43 (egg guardian), J44 (ship-repair creature), J45 (seed-bag creature), J46 (battery robot).</summary>
public class CreatureTests : GameTest {

	[Fact]
	public void EggCreatureWakesForAMissingEggCarriesItBackAndSleeps() {
		var rig = PlayerRig.Build(new Vector3(20, 0, 20));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		var egg = creature.eggObjects[0].transform;
		HeadlessHost.Run(2);
		Assert.Equal(EggCreature.BehaviorState.sleeping, creature.CurrentBehaviorState);
		Assert.True(creature.sleepAudioSource.isPlaying);

		egg.position = new Vector3(8, 0, 0);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.chasingEgg, 3));
		Assert.Contains("EGG_THIEF", SteamUserStats.AchievementsSet);
		// Woken facing +z, it has turned its head (by 0.6 of the 90 degrees) towards the egg.
		Assert.InRange(Vector3.Angle(creature.CreatureObject.transform.FindChild("Head").forward, Vector3.right), 30, 40);
		Assert.False(creature.sleepAudioSource.isPlaying);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.puttingBackEgg, 10));
		Assert.Equal(creature.carryJointTransform, egg.parent);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.sleeping, 15));
		Assert.True(Vector3.Distance(egg.position, new Vector3(1.5f, 0, 0)) < 0.5f);
		Assert.Equal(rig.carryObjectsGroup, egg.parent);
		Assert.True(creature.sleepAudioSource.isPlaying);
		Assert.Single(SteamUserStats.AchievementsSet, a => a == "EGG_THIEF");
	}

	[Fact]
	public void EggCreatureKeepsOffTheEggWhileThePlayerIsNearIt() {
		var rig = PlayerRig.Build(new Vector3(8, 0, 1));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		var egg = creature.eggObjects[0].transform;
		egg.position = new Vector3(8, 0, 0);
		HeadlessHost.Run(8);
		Assert.Equal(EggCreature.BehaviorState.chasingEgg, creature.CurrentBehaviorState);
		Assert.Equal(rig.carryObjectsGroup, egg.parent);
		Assert.InRange(Vector3.Distance(creature.transform.position, egg.position), 1.9f, 2.1f);

		rig.Click(new Vector3(20, 0, 20));
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.puttingBackEgg, 10));
		Assert.Equal(creature.carryJointTransform, egg.parent);
	}

	[Fact]
	public void HitThroughTheHitColliderStunsTheCreatureDropsTheEggAndReportsTheFoe() {
		var rig = PlayerRig.Build(new Vector3(20, 0, 20));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		var hitCollider = creature.transform.FindChild("HitCollider").gameObject;
		CreatureRig.FriendFoe(hitCollider.transform);
		var egg = creature.eggObjects[0].transform;
		egg.position = new Vector3(14, 0, 0);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.puttingBackEgg, 12));

		hitCollider.SendMessage("Damage", 1);
		Assert.Equal(EggCreature.BehaviorState.smacked, creature.CurrentBehaviorState);
		Assert.True(creature.smackPS.isPlaying);
		Assert.Equal(rig.carryObjectsGroup, egg.parent);
		Assert.Contains("ALL_CREATURES_FOES", SteamUserStats.AchievementsSet);
		HeadlessHost.Run(1);
		Assert.Equal(0, egg.position.y, 3);
		Assert.True(Vector3.Distance(egg.position, creature.transform.position) > 1);
		Assert.Equal(1, creature.eggLandPS.playCount);

		hitCollider.SendMessage("Talk", rig.playerObject.transform);
		Assert.Contains("ALL_CREATURES_FRIENDS", SteamUserStats.AchievementsSet);
		// Down for smackedDownTime and the get-up clip, then after the dropped egg again.
		HeadlessHost.Run(creature.smackedDownTime - 1.2f);
		Assert.Equal(EggCreature.BehaviorState.smacked, creature.CurrentBehaviorState);
		Assert.True(HeadlessHost.RunUntil(() => creature.CurrentBehaviorState == EggCreature.BehaviorState.chasingEgg, 1.5f));
	}
}
