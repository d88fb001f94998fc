/*
 * Runs the wildlife creature scripts in the headless host and checks how each reacts when a
 * Player- or NPC-tagged body comes near: the animations played, sounds, particles, movement and
 * removal. Creatures come from the CreatureRig builders, and the tests move the player's transform
 * directly between frames. Footstep tests call the animation-event relays by SendMessage or
 * directly, then read volume and pitch from the audio source that played the clip.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Birds, owl, worms, cave cones, fireflies, and footsteps through the creatures' animation-event relays.</summary>
public class WildlifeTests : GameTest {

	/// <summary>
	/// True when the host has recorded the clip among the sounds played so far in the test.
	/// </summary>
	static bool Played(AudioClip clip) { return HeadlessHost.PlayedSounds.Contains(clip); }

	/// <summary>The pooled source that last played clip.</summary>
	static AudioSource SourceOf(AudioClip clip) { return Object.FindObjectsOfType<AudioSource>().Last(s => s.clip == clip); }

	/// <summary>
	/// Distance in the ground plane. Both heights are zeroed, so a body that is raised or dug in
	/// still measures by its horizontal offset alone.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }

	/// <summary>
	/// The player starts 20 m from the hopper and 60 m from the flyer, so nothing is near at first.
	/// The hopper at 0 hops away when the player reaches −3 and settles 7 to 13 m off. The flyer at
	/// 40 takes off when the player reaches 37, rises more than 1 m in half a second, and lands 18
	/// to 20 m further on.
	/// </summary>
	[Fact]
	public void BirdsHopOrFlyAwayFromThePlayerAndSettleAgain() {
		Sounds();
		var hopper = CreatureRig.Bird(new Vector3(0, 0, 0), "TriggerMove");
		var flyer = CreatureRig.Bird(new Vector3(40, 0, 0), "TriggerFly");
		var player = Body("Player", "Player", new Vector3(-20, 0, 0));
		HeadlessHost.Step(2);

		player.transform.position = new Vector3(-3, 0, 0);
		HeadlessHost.Step(3);
		Assert.True(hopper.animationObject.IsPlaying("Move_copy"));
		Assert.True(Played(hopper.moveAlertSounds[0]));
		// Its step sound at 6 m/s: full volume (reached at 5 m/s), pitch 0.5.
		var relay = hopper.animationObject.GetComponent<EnvironmentBirdAnimationEvents>();
		relay.SendMessage("MoveSound");
		Assert.Equal(1, SourceOf(relay.moveAudioClip).volume, 3);
		Assert.Equal(0.5f, SourceOf(relay.moveAudioClip).pitch, 3);
		HeadlessHost.Run(3);
		Assert.True(hopper.animationObject.IsPlaying("BasicIdle") || hopper.animationObject.IsPlaying("PickIdle"));
		Assert.InRange(hopper.birdObject.position.x, 7, 13);

		player.transform.position = new Vector3(37, 0, 0);
		HeadlessHost.Step(3);
		Assert.True(flyer.animationObject.IsPlaying("FlyStart"));
		Assert.True(Played(flyer.flyAwayAudioClip));
		HeadlessHost.Run(0.5f);
		Assert.True(flyer.flyGroup.localPosition.y > 1);
		Assert.True(HeadlessHost.RunUntil(() => flyer.animationObject.IsPlaying("FlyLand"), 2));
		Assert.InRange(flyer.birdObject.position.x, 58, 60);
	}

	/// <summary>
	/// The owl is at the origin. With the player 50 m off along x, it still blinks within 4 s and
	/// turns to yaw 90, but never hoots in 20 s. With the player 10 m off along −z, it hoots within
	/// 16 s and turns to yaw 180.
	/// </summary>
	[Fact]
	public void OwlTurnsToThePlayerBlinksAndHootsOnlyWhenNear() {
		Sounds();
		var player = Body("Player", "Player", new Vector3(50, 0, 0));
		var owl = CreatureRig.Owl(Vector3.zero, player.transform);
		Assert.True(HeadlessHost.RunUntil(() => owl.eyesTransform.localScale.y < 0.5f, 4));
		HeadlessHost.Run(20);
		Assert.False(Played(owl.hooSounds[0]));
		Assert.InRange(owl.owlBodyTrans.eulerAngles.y, 85, 95);

		player.transform.position = new Vector3(0, 0, -10);
		HeadlessHost.Run(16);
		Assert.True(Played(owl.hooSounds[0]));
		Assert.InRange(owl.owlBodyTrans.eulerAngles.y, 175, 185);
	}

	[Fact]
	public void WormWandersAndDigsAwayWhenThePlayerComes() {
		Sounds();
		var worm = CreatureRig.Worm(Vector3.zero);
		var player = Body("Player", "Player", new Vector3(30, 0, 0));
		HeadlessHost.Run(2);
		Assert.InRange(Flat(worm.transform.position, Vector3.zero), 0.3f, 6);
		Assert.True(worm.wormAnimation.IsPlaying("Walk"));

		player.transform.position = worm.transform.position;
		HeadlessHost.Step(2);
		Assert.True(worm.wormAnimation.IsPlaying("Hide"));
		Assert.True(worm.digPS.isPlaying);
		Assert.True(Played(worm.hideSoundClip));
		Assert.False(worm.agent.enabled);
		HeadlessHost.Run(1);
		Assert.False(worm.shadowTransform.gameObject.activeSelf);
		Assert.True(worm.blackBoxTransform.gameObject.activeSelf);
		HeadlessHost.Run(5);
		// Unity's overloaded equality makes a destroyed component compare equal to null.
		Assert.True(worm == null);
	}

	/// <summary>
	/// The cone breathes while the player is 10 m off. It hides, with particles and a sound, when
	/// the player stands 1 m off inside its trigger, and returns to BreathIdle once the player
	/// leaves.
	/// </summary>
	[Fact]
	public void CaveConeHidesWhileThePlayerIsInItsTrigger() {
		Sounds();
		var cone = CreatureRig.Cone(Vector3.zero);
		var player = Body("Player", "Player", new Vector3(10, 0, 0));
		HeadlessHost.Step(2);
		Assert.True(cone.coneAnimation.IsPlaying("BreathIdle"));
		player.transform.position = new Vector3(1, 0, 0);
		HeadlessHost.Step(2);
		Assert.True(cone.coneAnimation.IsPlaying("Hide"));
		Assert.True(cone.hidePS.isPlaying);
		Assert.True(Played(cone.hideSounds[0]));
		player.transform.position = new Vector3(10, 0, 0);
		HeadlessHost.Step(2);
		Assert.True(cone.coneAnimation.IsPlaying("BreathIdle"));
	}

	/// <summary>
	/// With the player 0.5 m off, within 2.5 s the group is scaled to zero, raised to y 3 and has
	/// its collider off, and it stays that way while the player is near. Once the player leaves, 5
	/// s bring back scale one, the origin and the collider.
	/// </summary>
	[Fact]
	public void FireFlyScattersAndReturnsOnlyOnceNobodyIsNear() {
		Sounds();
		var fly = CreatureRig.FireFly(Vector3.zero);
		var player = Body("Player", "Player", new Vector3(10, 0, 0));
		HeadlessHost.Step(2);
		player.transform.position = new Vector3(0.5f, 0, 0);
		HeadlessHost.Run(2.5f);
		Assert.Equal(Vector3.zero, fly.fireFlyGroupTransform.localScale);
		Assert.Equal(3, fly.fireFlyGroupTransform.localPosition.y, 3);
		Assert.False(fly.GetComponent<SphereCollider>().enabled);
		HeadlessHost.Run(5);
		Assert.Equal(Vector3.zero, fly.fireFlyGroupTransform.localScale);

		player.transform.position = new Vector3(10, 0, 0);
		HeadlessHost.Run(5);
		Assert.Equal(Vector3.one, fly.fireFlyGroupTransform.localScale);
		Assert.Equal(Vector3.zero, fly.fireFlyGroupTransform.localPosition);
		Assert.True(fly.GetComponent<SphereCollider>().enabled);

		// Scattered by a creature (NPC), it does not come back.
		var npc = Body("Crab", "NPC", new Vector3(0.5f, 0, 0));
		HeadlessHost.Run(2.5f);
		npc.transform.position = new Vector3(10, 0, 0);
		HeadlessHost.Run(8);
		Assert.Equal(Vector3.zero, fly.fireFlyGroupTransform.localScale);
	}

	/// <summary>
	/// The ground box spans x −10 to 0 on CollisionGround, and the rock spans 0 to 10 on the
	/// default layer, both with tops at y 0. The mask accepts every layer, yet every spawn must lie
	/// at x ≤ 0 on the ground box. Of 20 attempts over a 16 by 16 rect, 4 to 16 fireflies land,
	/// each as a child of the spawner carrying GroundFireFly. The prefab sits under an inactive
	/// parent.
	/// </summary>
	[Fact]
	public void FireFlySpawnerPlacesFirefliesOnlyOnCollisionGround() {
		Sounds();
		var ground = Add<BoxCollider>(Obj("Ground", new Vector3(-5, -0.5f, 0)));
		ground.size = new Vector3(10, 1, 20);
		ground.gameObject.layer = PlayerRig.Layer("CollisionGround");
		Add<BoxCollider>(Obj("Rock", new Vector3(5, -0.5f, 0))).size = new Vector3(10, 1, 20);
		var prefab = CreatureRig.FireFly(Vector3.zero, Obj("Assets", active: false).transform);
		var go = Obj("FireFlySpawner", active: false);
		var spawner = Add<GroundFireFlyMassSpawner>(go);
		spawner.fireFlyObject = prefab.gameObject;
		spawner.spawnRect = new Vector2(16, 16);
		spawner.rayCastLayermask = ~0;
		spawner.spawnAttempts = 20;
		go.SetActive(true);
		HeadlessHost.Step(2);
		var spawned = go.transform.Cast<Transform>().ToList();
		Assert.InRange(spawned.Count, 4, 16);
		Assert.All(spawned, f => Assert.True(f.position.x <= 0 && f.position.y == 0 && f.GetComponent<GroundFireFly>() != null));
	}

	/// <summary>
	/// A footstep while the creature stands still plays none of its clips. Once an egg 12 m away
	/// sets it moving faster than 3, a footstep emits one print particle and three smoke particles
	/// at y 0.01.
	/// </summary>
	[Fact]
	public void CreatureFootstepsPlayTheirSoundAndPrintsScaledBySpeed() {
		var rig = PlayerRig.Build(new Vector3(20, 0, 20));
		var creature = CreatureRig.EggCreature(rig, Vector3.zero);
		var steps = creature.CreatureObject.GetComponent<EggCreatureAnimationEvents>();
		CreatureRig.StartWorld(rig);
		steps.SendMessage("Footstep", 1);
		Assert.DoesNotContain(HeadlessHost.PlayedSounds, c => steps.footstepAudioClips.Contains(c));

		creature.eggObjects[0].transform.position = new Vector3(12, 0, 0);
		Assert.True(HeadlessHost.RunUntil(() => creature.currentMoveSpeed > 3, 4));
		steps.SendMessage("Footstep", 1);
		Assert.Equal(1, steps.footstepsPS.particleCount);
		Assert.Equal(3, steps.footstepsSmokePS.particleCount);
		Assert.Equal(0.01f, steps.footstepsPS.transform.position.y, 3);
		// Speed 3.5 gives 0.55: the volume, and the scale of a pitch drawn from 0.8..1.2.
		var source = SourceOf(steps.footstepAudioClips[0]);
		Assert.Equal(0.55f, source.volume, 3);
		Assert.InRange(source.pitch, 0.44f, 0.66f);

		var worm = CreatureRig.Worm(new Vector3(-10, 0, -10));
		HeadlessHost.Run(1);
		// The worm's ground-hit event plays its particles and its second walk clip at volume 0.5,
		// with pitch between 0.8 and 1.1.
		worm.wormAnimation.SendMessage("GroundHitFrame", 1);
		Assert.True(worm.groundHitPS.isPlaying);
		Assert.Equal(0.5f, SourceOf(worm.walkAudioClips[1]).volume, 3);
		Assert.InRange(SourceOf(worm.walkAudioClips[1]).pitch, 0.8f, 1.1f);
	}

	[Fact]
	public void CrabFootstepPitchFollowsItsSpeed() {
		Sounds();
		var crab = CreatureRig.Crab(Vector3.zero);
		Assert.True(HeadlessHost.RunUntil(() => crab.currentSpeed > 1, 6));
		crab.animationObject.SendMessage("OnFootstep");
		var source = SourceOf(crab.animationObject.GetComponent<CarryCrabCreatureAnimationEvents>().footStepSounds[0]);
		// 1.5 m/s gives 0.75, clamped to 0.7.
		Assert.Equal(0.7f, source.pitch, 3);
		Assert.Equal(1, source.volume, 3);
	}

	/// <summary>
	/// Two calls of FeetDown(0) put 10 particles in each foot's system and play both standard
	/// sounds, so consecutive calls alternate feet. Dig events 0, 3 and 4 together give 6 left dig
	/// particles, the right wall particles playing, and the left dig sound at 0.15.
	/// </summary>
	[Fact]
	public void BatteryRobotFeetAlternateAndItsDigEventsPlayTheirEffects() {
		Sounds();
		var robot = CreatureRig.BatteryRobot(Vector3.zero);
		var events = robot.robotAnimation.GetComponent<BatteryRobotAnimEvents>();
		HeadlessHost.Step();
		events.FeetDown(0);
		events.FeetDown(0);
		Assert.Equal(10, events.lFootPS.particleCount);
		Assert.Equal(10, events.rFootPS.particleCount);
		Assert.True(Played(events.lFootStdSound) && Played(events.rFootStdSound));
		// Sand: both feet on one event.
		events.FeetDown(1);
		Assert.Equal(10, events.lFootSandPS.particleCount);
		Assert.Equal(10, events.rFootSandPS.particleCount);
		events.Dig(0);
		events.Dig(3);
		events.Dig(4);
		Assert.Equal(6, events.lDigPS.particleCount);
		Assert.True(events.rDigWallPS.isPlaying);
		Assert.Equal(0.15f, SourceOf(events.lDigSound).volume, 3);
	}
}
