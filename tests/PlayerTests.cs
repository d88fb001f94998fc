/*
 * Drives a full player built by PlayerRig.Build. A click on a world point walks the nav agent
 * there, a click on a tagged object triggers an action when the player arrives, off-mesh links
 * tagged Ladder or ProtopackJump are climbed or jumped, a trigger sphere marks interactables
 * nearby, and animation events play footsteps. Most tests add extra parts, call rig.Load() and
 * then click, running frames with RunUntil under a time limit before checking positions, sounds,
 * messages and Steam stats. Clickable and Link create objects on the tags and layer the player
 * reacts to, and WalkUpTo clicks one and waits for a result.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Walk where clicked, act on what was clicked, ladders and protopack jumps, looking at things, footsteps.</summary>
public class PlayerTests : GameTest {

	[Fact]
	public void ClickOnGroundWalksThePlayerThereAndCountsTheDistance() {
		var rig = PlayerRig.Build(Vector3.zero);
		HeadlessHost.Step(2);
		var spot = new Vector3(6, 0, 8);
		// The click moves followTarget to the clicked point at once (checked next); the body then
		// has up to 3 s to reach it.
		rig.Click(spot);
		Assert.True(Vector3.Distance(rig.followTarget.position, spot) < 0.01f);
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, spot) < 0.05f, 3));
		// A few extra frames let the distance counter catch up. The walk from the origin to (6, 0,
		// 8) is sqrt(36 + 64) = 10 m, hence the range 9.9 to 10.1.
		HeadlessHost.Step(5);
		Assert.InRange(rig.player.distanceTravelledInWorld, 9.9f, 10.1f);
	}

	[Fact]
	public void GuiBlocksTheClickAndGroundTypeFlyerTailAndDistanceAchievementFollowTheWalk() {
		// A save left by a run that had walked 9995 m (the rig's PlayerInfoHolder has the id "PlayerInfoHolder").
		ES2.Save(System.DateTime.Now.ToString(), "PlayerData1.txt?tag=DateTimeSaved");
		// The key is the file name plus a tag made of the holder's id and "distanceTraveled". It
		// is saved before the rig is built so that rig.Load() reads 9995 back.
		ES2.Save(9995f, "PlayerData1.txt?tag=PlayerInfoHolderdistanceTraveled");
		var rig = PlayerRig.Build(Vector3.zero);
		// A collider tagged GUICollider 10 units in front of the GUI camera. The click at (1, 0,
		// 1) is blocked by it, which is why followTarget stays at zero below.
		var button = Obj("MenuButton", rig.guiCamera.transform.position + new Vector3(0, 0, 10), rig.guiCamera.transform);
		button.tag = "GUICollider";
		Add<BoxCollider>(button);
		// A nav area at z -8 with mask 1 << 4; the assertion after the walk shows that the player
		// reads it as desert ground.
		HeadlessHost.AddNavMeshArea(new Vector3(0, 0, -8), new Vector3(4, 4, 4), 1 << 4);
		rig.Load();
		rig.Click(new Vector3(1, 0, 1));
		HeadlessHost.Step(2);
		Assert.Equal(Vector3.zero, rig.followTarget.position);
		Assert.Equal(NavPlayer.GroundType.standard, rig.player.currentGroundType);
		// The blocked click moved nothing, so no distance was added and no achievement was set.
		Assert.Empty(Steamworks.SteamUserStats.AchievementsSet);

		// Far from its target the flyer trails and shows its sphere; the tail follows half a metre behind.
		rig.Click(new Vector3(0, 0, -8));
		Assert.Equal(0.2f, rig.playerTarget.trailRenderer.time);
		Assert.Equal(Vector3.one, rig.playerTarget.followSphereTransform.localScale);
		Assert.True(HeadlessHost.RunUntil(() => rig.playerObject.transform.position.z < -7.99f, 2));
		HeadlessHost.Step(2);
		Assert.Equal(NavPlayer.GroundType.desert, rig.player.currentGroundType);
		Assert.Equal(0.01f, rig.playerTarget.trailRenderer.time, 3);
		Assert.Equal(Vector3.zero, rig.playerTarget.followSphereTransform.localScale);
		// The player walked toward -z and stopped at z -8, so half a metre behind is z -7.5.
		Assert.True(Vector3.Distance(rig.putdownTail.position, new Vector3(0, 0, -7.5f)) < 0.01f);
		Assert.Equal(new[] { "LONG_DISTANCE_TRAVELED" }, Steamworks.SteamUserStats.AchievementsSet);
	}

	/// <summary>
	/// Creates an object named and tagged with tag, on the MoveHere(Object) layer. Its collider
	/// centre is raised 0.5 m, so a click 0.5 m above the base hits it. The got list of its
	/// MessageLog is read back as the messages the object received.
	/// </summary>
	static MessageLog Clickable(string tag, Vector3 position) {
		var go = Obj(tag, position);
		go.tag = tag;
		go.layer = PlayerRig.Layer("MoveHere(Object)");
		Add<BoxCollider>(go).center = new Vector3(0, 0.5f, 0);
		return Add<MessageLog>(go);
	}

	/// <summary>
	/// Clicks the object at its raised centre and waits up to 4 s for done. One more second lets
	/// the effects of arriving finish before the next click.
	/// </summary>
	static void WalkUpTo(PlayerRig rig, Component target, System.Func<bool> done) {
		rig.Click(target.transform.position + new Vector3(0, 0.5f, 0));
		Assert.True(HeadlessHost.RunUntil(done, 4));
		HeadlessHost.Run(1);
	}

	[Fact]
	public void WalkingUpToAClickedObjectTalksPushesEndsTheGameOrDenies() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.soundFx.voiceGreetSounds = new[] { HeadlessHost.Sound("Greet", 1) };
		rig.soundFx.voiceDenySounds = new[] { HeadlessHost.Sound("Deny", 1) };
		var endLink = Add<MessageLog>(Obj("EndGamePuzzleLink"));
		rig.player.endGamePuzzleLink = endLink.transform;
		rig.Load();
		// A TalkToMe target gets Talk on arrival, and the greeting voice plays first.
		var creature = Clickable("TalkToMe", new Vector3(0, 0, 6));
		WalkUpTo(rig, creature, () => creature.got.Count > 0);
		Assert.Equal(new[] { "Talk" }, creature.got);
		Assert.Equal("Greet", HeadlessHost.PlayedSounds[0].name);
		var button = Clickable("StandingButton", new Vector3(6, 0, 6));
		WalkUpTo(rig, button, () => button.got.Count > 0);
		Assert.Equal(new[] { "PushButton" }, button.got);
		// An EndOfGame target does not receive the message itself: PuzzleProgress 1 goes to the
		// player's endGamePuzzleLink.
		var end = Clickable("EndOfGame", new Vector3(6, 0, 0));
		WalkUpTo(rig, end, () => endLink.got.Count > 0);
		Assert.Equal(new[] { "PuzzleProgress 1" }, endLink.got);
		// An untagged target gets no message; the deny voice plays as the second sound.
		var rock = Clickable("Untagged", new Vector3(0, 0, 0));
		WalkUpTo(rig, rock, () => HeadlessHost.PlayedSounds.Count > 1);
		Assert.Equal("Deny", HeadlessHost.PlayedSounds[1].name);
		Assert.Empty(rock.got);
	}

	[Fact]
	public void WithTheStickOutWalkingUpSwingsHitsCountsAndWobblesACarryObject() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.soundFx.stickHitClips = new[] { HeadlessHost.Sound("StickHit", 1) };
		rig.Load();
		rig.player.HasStickItem(true); // as a load that had the stick restores it
		rig.player.ItemButtonPressed(1); // the item button: stick out
		var crate = PlayerRig.CarryObject("Crate", new Vector3(0, 0, 6));
		var log = Add<MessageLog>(crate.gameObject);
		var smack = Add<SmackCarryObject>(crate.gameObject);
		smack.waveTransform = Obj("Wave", crate.position, crate).transform;
		smack.stickSmackData = HeadlessHost.ScriptableAsset<StickSmackScriptableObject>();
		// The wobble curve starts and ends at 0.5, peaks at 1 at time 0.3 and drops to 0 at time
		// 0.7.
		var wave = smack.stickSmackData.waveAnimationCurve = new AnimationCurve();
		wave.AddKey(0, 0.5f);
		wave.AddKey(0.3f, 1);
		wave.AddKey(0.7f, 0);
		wave.AddKey(1, 0.5f);
		crate.GetComponent<CarryObjectSoundFx>().uniqueStickHitSound = HeadlessHost.Sound("CrateKnock", 1);
		HeadlessHost.Run(0.5f);

		rig.Click(crate.position + new Vector3(0, 0.5f, 0));
		Assert.True(HeadlessHost.RunUntil(() => log.got.Count == 2, 3));
		// With the stick out, reaching the crate delivers Damage 1 before HitByStick.
		Assert.Equal(new[] { "Damage 1", "HitByStick" }, log.got);
		Assert.Equal(1, Steamworks.SteamUserStats.Stats["stick_hits"]);
		// The generic stick hit sound plays first, then the crate's own uniqueStickHitSound.
		Assert.Equal(new[] { "StickHit", "CrateKnock" }, HeadlessHost.PlayedSounds.Select(c => c.name));
		// The crate is left unparented; the stick hit does not pick it up.
		Assert.Null(crate.parent);
		HeadlessHost.Run(0.5f);
		// Half a second after the hit the wave transform is turned more than 10 degrees. Three
		// seconds later both its rotation and its position are back at rest.
		Assert.True(Quaternion.Angle(smack.waveTransform.localRotation, Quaternion.identity) > 10);
		HeadlessHost.Run(3);
		Assert.Equal(Quaternion.identity, smack.waveTransform.localRotation);
		Assert.Equal(Vector3.zero, smack.waveTransform.localPosition);
	}

	/// <summary>
	/// Builds an inactive OffMeshLink whose start and end are child transforms, so both are set
	/// before the link is enabled. Only the Ladder tag adds a Ladder component.
	/// </summary>
	static OffMeshLink Link(string tag, Vector3 start, Vector3 end) {
		var go = Obj(tag, start, active: false);
		go.tag = tag;
		var link = Add<OffMeshLink>(go);
		link.startTransform = Obj("Start", start, go.transform).transform;
		link.endTransform = Obj("End", end, go.transform).transform;
		if (tag == "Ladder") Add<Ladder>(go);
		go.SetActive(true);
		return link;
	}

	[Fact]
	public void ClickedLadderIsClimbedToTheTopAndTheLinkCompleted() {
		var rig = PlayerRig.Build(new Vector3(0, 0, 3.3f));
		rig.Load();
		Link("Ladder", new Vector3(0, 0, 4.5f), new Vector3(0, 4, 5.5f));
		// The player stands at z 3.3, the ladder runs from (0, 0, 4.5) up to (0, 4, 5.5), and the
		// click lands halfway up the ladder at y 2.
		rig.Click(new Vector3(0, 2, 4.9f));
		Assert.True(HeadlessHost.RunUntil(() => rig.player.IsOnLadder, 2));
		Assert.True(rig.animation.IsPlaying("LadderLoop_copy"));
		// The climb counts as finished once the agent is no longer on the off-mesh link.
		Assert.True(HeadlessHost.RunUntil(() => !rig.agent.isOnOffMeshLink, 4));
		HeadlessHost.Run(0.5f);
		// The player ends 0.2 m past the link's end in z, at (0, 4, 5.7), and is no longer on the
		// ladder.
		Assert.True(Vector3.Distance(rig.playerObject.transform.position, new Vector3(0, 4, 5.7f)) < 0.01f);
		Assert.False(rig.player.IsOnLadder);
	}

	[Fact]
	public void ProtopackJumpLinkIsJumpedAlongAnArcOnlyWithTheProtopack() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.Load();
		Link("ProtopackJump", new Vector3(0, 0, 4), new Vector3(0, 0, 9));
		// Runs frames until done (or the time is up), noting the highest the player got.
		float highest = 0;
		System.Func<System.Func<bool>, float, bool> runUntil = (done, seconds) => HeadlessHost.RunUntil(() => {
			highest = System.Math.Max(highest, rig.playerObject.transform.position.y);
			return done();
		}, seconds);

		// Without the protopack the link is completed at once and the player walks on along the ground.
		rig.Click(new Vector3(0, 0, 12));
		// The walk from 0 to 12 crosses the link between z 4 and 9, yet the highest point stays at
		// 0: no arc was flown.
		Assert.True(runUntil(() => rig.playerObject.transform.position.z > 11.99f, 3));
		Assert.Equal(0, highest, 3);
		Assert.Contains("ignore off mesh link", HeadlessHost.Log);

		// With it the player jumps the link back in an arc, the pack firing its particles and smoke trail.
		rig.player.HasProtopack(true);
		Assert.True(rig.protopack.protopackGraphics.gameObject.activeSelf);
		// Clicking the origin from z 12 crosses the link from its end back to its start.
		rig.Click(new Vector3(0, 0, 0));
		// The smoke trail switching on marks the start of the jump; at that moment jumpPS plays
		// and the ground burst has emitted 10 particles.
		Assert.True(runUntil(() => rig.protopack.smokeTrailScript.enabled, 2));
		Assert.True(rig.protopack.jumpPS.isPlaying);
		Assert.Equal(10, rig.protopack.jumpGroundPS.particleCount);
		// Runs half a second only to keep recording the height during the jump.
		runUntil(() => false, 0.5f);
		var line = rig.protopack.lineRenderer;
		Assert.Equal(line.transform.position, line.positions[0]);
		// The line starts at the renderer's own position and reaches more than 0.5 m toward +z by
		// its sixth point, so it trails back toward where the player came from.
		Assert.True(line.positions[0].z < line.positions[5].z - 0.5f);
		Assert.True(runUntil(() => rig.playerObject.transform.position.z < 0.01f, 4));
		// The arc peaks between 0.3 and 1 m. On landing the smoke trail is switched off and the
		// line's width is set to zero.
		Assert.InRange(highest, 0.3f, 1);
		Assert.False(rig.protopack.smokeTrailScript.enabled);
		Assert.Equal(0, rig.protopack.lineRenderer.startWidth);
	}

	[Fact]
	public void NearbyInteractablesGetAMarkerTheHeadTurnsToThemAndTheHairLags() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.Load();
		// The marker prefab sits at y -50, away from the play area, and is registered as the
		// HighlightObject asset that the trigger creates markers from.
		var prefab = Obj("HighlightObject", new Vector3(0, -50, 0));
		var data = Add<HighlightObject>(prefab).objectData;
		data.rotGroup = Obj("Rotation", prefab.transform.position, prefab.transform).transform;
		data.artGroup = Obj("Art", prefab.transform.position, data.rotGroup).transform;
		data.objectRenderer = Add<Renderer>(Obj("Marker", prefab.transform.position, data.artGroup));
		// The marker grows in along a linear curve over one second.
		data.inAnimationCurve.AddKey(0, 0);
		data.inAnimationCurve.AddKey(1, 1);
		HeadlessHost.RegisterAsset("HighlightObject", prefab);
		var near = Obj("InteractionTrigger", parent: rig.playerObject.transform, active: false);
		var sphere = Add<SphereCollider>(near);
		sphere.radius = 6;
		sphere.isTrigger = true;
		var trigger = Add<ObjectInteractionHighlightTrigger>(near);
		trigger.navPlayerScript = rig.player;
		// The trigger reacts only to colliders on the MoveHere(Object) layer, the layer the sign
		// is put on.
		trigger.interactionLayerMask = 1 << PlayerRig.Layer("MoveHere(Object)");
		trigger.sendHighlightMessageToObjects = true;
		near.SetActive(true);
		HeadlessHost.Step(2);

		// A sign comes within reach: it gets a marker half a metre up, and the head turns to it while the look lasts.
		var sign = Obj("Sign", new Vector3(4, 0.5f, 3));
		sign.layer = PlayerRig.Layer("MoveHere(Object)");
		Add<BoxCollider>(sign);
		HeadlessHost.Run(0.5f);
		// The marker is the sign's first child, created from the registered prefab.
		var marker = sign.transform.GetChild(0).GetComponent<HighlightObject>().objectData;
		Assert.Equal(new Vector3(0, 0.5f, 0), sign.transform.GetChild(0).localPosition);
		Assert.Equal(1, rig.headLook.effect);
		var head = rig.headLook.segments[1].lastTransform;
		Assert.True(Vector3.Angle(head.forward, new Vector3(4, 0, 3)) < 15);
		// One second later the look has ended: the effect is back at 0 and the head rotation at
		// identity.
		HeadlessHost.Run(1);
		Assert.Equal(0, rig.headLook.effect);
		Assert.Equal(Quaternion.identity, head.rotation);

		// Turning to walk away the hair lags behind, then settles; far away the marker shrinks out.
		rig.Click(new Vector3(0, 0, -12));
		HeadlessHost.Step(3);
		Assert.True(Quaternion.Angle(rig.hair.transform.localRotation, Quaternion.identity) > 30);
		HeadlessHost.Run(2);
		Assert.True(Quaternion.Angle(rig.hair.transform.localRotation, Quaternion.identity) < 1);
		// From about z -12 the sign is sqrt(16 + 225), about 15.5 m away, outside the 6 m sphere,
		// so its marker's art group has been switched off.
		Assert.False(marker.artGroup.gameObject.activeSelf);

		// A warp turns and moves the player at once; the hair starts again from the new pose.
		rig.player.WarpPlayer(new Vector3(50, 0, 50), 90, true);
		HeadlessHost.Step();
		// Right after the instant 90 degree warp the hair is within 1 degree of rest, so a warp
		// does not cause the lag that a walking turn does.
		Assert.True(Quaternion.Angle(rig.hair.transform.localRotation, Quaternion.identity) < 1);
	}

	[Fact]
	public void FootstepsPlayTheClipAndParticlesOfTheGroundBelowScaledBySpeed() {
		var rig = PlayerRig.Build(Vector3.zero);
		var model = rig.animation.gameObject;
		var steps = Add<PlayerAnimationEvents>(model);
		steps.navPlayerScript = rig.player;
		steps.footstepsPS = Add<ParticleSystem>(Obj("FootprintPS"));
		steps.footstepsSmokePS = Add<ParticleSystem>(Obj("FootSmokePS"));
		steps.footstepWaterPS = Add<ParticleSystem>(Obj("FootWaterPS"));
		// The feet are 0.2 m to either side of the model, 0.1 m up.
		steps.leftFootTransform = Obj("LeftFoot", new Vector3(-0.2f, 0.1f, 0), model.transform).transform;
		steps.rightFootTransform = Obj("RightFoot", new Vector3(0.2f, 0.1f, 0), model.transform).transform;
		steps.desertFootprintColor = Color.yellow;
		steps.stdFootSounds = new[] { HeadlessHost.Sound("Step", 0.3f) };
		steps.desertFootSounds = new[] { HeadlessHost.Sound("SandStep", 0.3f) };
		// A sand area at z 8 with mask 1 << 4; the yellow footprint below shows that it counts as
		// desert.
		HeadlessHost.AddNavMeshArea(new Vector3(0, 0, 8), new Vector3(4, 4, 4), 1 << 4);
		rig.Load();

		// Slowing down on sand, near the end of a short walk: a quieter sand step, a footprint and smoke on the ground.
		rig.Click(new Vector3(0, 0, 8));
		// Past z 7.5 the player is near the end of an 8 m walk and slowing down.
		Assert.True(HeadlessHost.RunUntil(() => rig.playerObject.transform.position.z > 7.5f, 2));
		model.SendMessage("Footstep", 1);
		var source = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null);
		Assert.Equal("SandStep", source.clip.name);
		// The volume is currentPlayerSpeed * 0.1 + 0.2; at speed 3, for example, it would be 0.5.
		Assert.Equal(rig.player.currentPlayerSpeed * 0.1f + 0.2f, source.volume, 3);
		Assert.InRange(source.volume, 0.3f, 0.9f);
		Assert.Equal(1, steps.footstepsPS.particleCount);
		Assert.Equal(2, steps.footstepsSmokePS.particleCount);
		Assert.Equal(Color.yellow, steps.footstepsPS.startColor);
		// The footprint is placed at y 0.01, just above the ground.
		Assert.Equal(0.01f, steps.footstepsPS.transform.position.y, 3);

		// Standing on plain ground a step makes nothing; a forced one plays at full volume.
		rig.Click(new Vector3(0, 0, 15));
		HeadlessHost.Run(1.5f);
		model.SendMessage("Footstep", 2);
		// Still only the sand step recorded: the ordinary Footstep event made no sound.
		Assert.Single(HeadlessHost.PlayedSounds);
		model.SendMessage("ForcedFootstep", 2);
		Assert.Equal("Step", HeadlessHost.PlayedSounds[1].name);
		source = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip == HeadlessHost.PlayedSounds[1]);
		Assert.Equal(1, source.volume);
		Assert.Equal(1, source.pitch);
		Assert.Equal(Color.black, steps.footstepsPS.startColor);
		// The forced step uses the standard clip and a black footprint, and the smoke count is
		// still 2, so it added no smoke.
		Assert.Equal(2, steps.footstepsSmokePS.particleCount);
	}
}
