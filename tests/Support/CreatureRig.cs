using UnityEngine;
using static GameTest;

/// <summary>
/// The creatures as the world scene wires them, each next to a PlayerRig: the egg guardian with its eggs and music,
/// the ship-repair and seed-bag creatures, the battery robot with its tunnel, and the friend-foe detector they report to.
/// </summary>
public static class CreatureRig {

	static AudioClip Clip(string name) { return HeadlessHost.Sound(name, 1); }
	static ParticleSystem Particles(string name, Transform parent) { return Add<ParticleSystem>(Obj(name, parent: parent)); }

	/// <summary>The achievement detector listing the given creature colliders.</summary>
	public static SteamAchievmentFriendFoeDetector FriendFoe(params Transform[] creatures) {
		var go = Obj("FriendFoeDetector", active: false);
		var detector = Add<SteamAchievmentFriendFoeDetector>(go);
		detector.creatures = creatures;
		go.SetActive(true);
		return detector;
	}

	/// <summary>A head bone under the model, turned by a HeadLookController towards target.</summary>
	static HeadLookController HeadLook(GameObject model, Transform target) {
		var head = Obj("Head", model.transform.position + new Vector3(0, 1.5f, 0), model.transform);
		var look = Add<HeadLookController>(model);
		look.targetObject = target;
		look.segments = new[] { new BendingSegment { firstTransform = head.transform, lastTransform = head.transform } };
		look.nonAffectedJoints = new NonAffectedJoints[0];
		return look;
	}

	/// <summary>An egg the player can carry: a box on the ground with its nav obstacle and place blocker.</summary>
	static GameObject Egg(int index, Vector3 position, Transform group) {
		var egg = Obj("Egg" + index, position, group);
		egg.tag = "CarryObject";
		egg.layer = PlayerRig.Layer("MoveHere(Object)");
		var box = Add<BoxCollider>(egg);
		box.center = new Vector3(0, 0.5f, 0);
		Add<NavMeshObstacle>(Obj("NavObstacle", position, egg.transform));
		Obj("PlaceBlocker", position, egg.transform);
		return egg;
	}

	/// <summary>
	/// The egg guardian asleep at its safe zone (zone), its three eggs around it; the hit collider (tagged TalkToMe, with
	/// EggCreatureHitLogic) is the creature's first child.
	/// </summary>
	public static EggCreature EggCreature(PlayerRig rig, Vector3 zone) {
		var go = Obj("EggCreature", zone, active: false);
		Add<NavMeshAgent>(go);
		var egg = Add<EggCreature>(go);
		var hit = Obj("HitCollider", zone, go.transform);
		hit.tag = "TalkToMe";
		Add<BoxCollider>(hit).size = new Vector3(1, 2, 1);
		Add<EggCreatureHitLogic>(hit).EggCreatureObject = go;
		var model = egg.CreatureObject = Obj("Model", zone, go.transform);
		Anim(model, "Idle", "Run_copy", "CarryObjectIdle", "PickupCarryObject:1.2", "DropCarryObject", "Hit", "HitLoop", "HitLoopEnd",
			"IdleToSleep", "SleepIdle", "WakeUp", "CreditsIdle");
		egg.headLookTransform = Obj("EggCreatureLookAt", zone).transform;
		HeadLook(model, egg.headLookTransform);
		egg.carryJointTransform = Obj("CarryJoint", zone + new Vector3(0, 1, 0), model.transform).transform;
		egg.carryEggTransform = Obj("CarryEgg", zone + new Vector3(0, 1.5f, 0.3f), go.transform).transform;
		egg.headPatchTransform = Obj("HeadPatch", zone, model.transform, active: false).transform;
		egg.dropCheckRotTrans = Obj("DropCheckRot", zone, go.transform).transform;
		egg.dropCheckTrans = Obj("DropCheck", zone + new Vector3(0, 1, 2), egg.dropCheckRotTrans).transform;
		egg.followTargetTransform = Obj("EggCreatureFollowTarget", zone).transform;
		egg.eggTargetTransform = Obj("EggTarget", zone).transform;
		egg.eggsSafeZoneObject = Obj("EggsSafeZone", zone);
		egg.carryObjectsGroup = rig.carryObjectsGroup.gameObject;
		egg.eggObjects = new[] { Egg(0, zone + new Vector3(1.5f, 0, 0), rig.carryObjectsGroup), Egg(1, zone + new Vector3(-1.5f, 0, 0), rig.carryObjectsGroup),
			Egg(2, zone + new Vector3(0, 0, -1.5f), rig.carryObjectsGroup) };
		egg.playerObject = rig.playerObject;
		egg.ignoreTransformOnGroundRayCheck = go.transform;
		egg.carryObjectRayLayerMask = 1 << PlayerRig.Layer("CollisionGround");
		egg.sleepZpS = Particles("SleepZ", go.transform);
		egg.smackPS = Particles("Smack", go.transform);
		egg.eggLandPS = Particles("EggLand", go.transform);
		egg.pickUpSound = Clip("PickUp");
		egg.putDownSound = Clip("PutDown");
		egg.dropEggSound = Clip("DropEgg");
		egg.stickHitSound = Clip("StickHit");
		egg.hitSound = Clip("Hit");
		egg.fallAsleepSound = Clip("FallAsleep");
		egg.wakeupFromSleep = Clip("WakeUp");
		egg.wakupFromKnocked = Clip("WakeUpKnocked");
		egg.sleepAudioSource = Add<AudioSource>(go);
		egg.sleepAudioSource.clip = Clip("Snore");
		egg.sleepAudioSource.loop = true;

		var musicGo = Obj("EggCreatureMusic", zone);
		var music = egg.eggCreatureMusicManagerScript = Add<EggCreatureMusicManager>(musicGo);
		music.sleepMusicSource = Add<AudioSource>(Obj("SleepMusic", parent: musicGo.transform));
		music.knockedMusicSource = Add<AudioSource>(Obj("KnockedMusic", parent: musicGo.transform));
		music.transitionMusicSource = Add<AudioSource>(Obj("TransitionMusic", parent: musicGo.transform));
		music.chaseCueMusicSources = new[] { Add<AudioSource>(Obj("Cue0", parent: musicGo.transform)), Add<AudioSource>(Obj("Cue1", parent: musicGo.transform)) };
		music.transitionToChaseClip = Clip("ToChase");
		music.transitionToSleepClip = Clip("ToSleep");
		go.SetActive(true);
		return egg;
	}
}
