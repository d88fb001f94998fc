using UnityEngine;
using static GameTest;

/// <summary>
/// The items as the world scene holds them: what the player's item actions need beyond PlayerRig, the stick container,
/// the fuel spore prefabs in the asset store, spore flowers, seed collectors and grass. Art is blank placeholders; clips
/// and sounds have lengths.
/// </summary>
public static class ItemRig {
	static int Layer(string name) { return LayerMask.NameToLayer(name); }
	static AudioClip Sound(string name) { return HeadlessHost.Sound(name, 0.5f); }
	static ParticleSystem Particles(string name, Transform parent) { return Add<ParticleSystem>(Child(name, parent)); }
	static AnimationCurve Ramp() { var curve = new AnimationCurve(); curve.AddKey(0, 0); curve.AddKey(1, 1); return curve; }

	static GameObject Child(string name, Transform parent, Vector3 local = default(Vector3), bool active = true) {
		var go = Obj(name, parent: parent, active: active);
		go.transform.localPosition = local;
		return go;
	}

	/// <summary>
	/// What the item tests need on the player beyond the rig: the item button, the sounds the item actions play (grass
	/// cut, deny) and the stick collect clip as long as the game's (the stick goes to the holster 9 s into it).
	/// </summary>
	public static void Items(PlayerRig rig) {
		rig.AddItemButton();
		rig.soundFx.grassCutClips = new[] { Sound("GrassCut") };
		rig.soundFx.voiceDenySounds = new[] { Sound("Deny") };
		HeadlessHost.AddClip(rig.animation, "CollectStick", 10);
	}

	/// <summary>The stick container holding the stick, closed; taking the stick tells listener "PuzzleProgress" 1.</summary>
	public static StickContainer StickContainer(Vector3 position, GameObject listener, string id) {
		var go = Obj("StickContainer", position, active: false);
		go.tag = "StickContainer";
		go.layer = Layer("MoveHere(Object)");
		Add<BoxCollider>(go).size = new Vector3(1.5f, 2, 1.5f);
		var container = Add<StickContainer>(go);
		container.containerAnimation = Anim(Child("Model", go.transform), "OpenContainer", "CloseContainer");
		container.StickParentTransform = Child("StickParent", go.transform).transform;
		container.stickTransform = Child("Stick", container.StickParentTransform).transform;
		container.stickKeyRenderScript = Add<ToggleRendererOnOff>(go);
		container.stickKeyRenderScript.onRenderObjects = new[] { Add<Renderer>(Child("KeyLight", go.transform)) };
		container.listenerObjects = new[] { listener };
		container.funktionNames = new[] { "PuzzleProgress" };
		container.openSound = Sound("ContainerOpen");
		container.closeSound = Sound("ContainerClose");
		container.grabStickSound = Sound("GrabStick");
		PuzzleRig.Saved(go, id);
		go.SetActive(true);
		return container;
	}

	/// <summary>
	/// The "FuelSporeShell" prefab as the asset store holds it (kept under an inactive root, so only its copies live), with
	/// the "FuelSpore" one (CreatureRig's) and the scene's InstancesParent they are put under.
	/// </summary>
	public static void SporeAssets() {
		if (InstancesParent.instance == null) Add<InstancesParent>(Obj("Instances"));
		var assets = Obj("Assets", active: false).transform;

		var shellGo = Child("FuelSporeShell", assets);
		shellGo.tag = "FuelSporeShell";
		shellGo.layer = Layer("MoveHere(Object)");
		var trigger = Add<SphereCollider>(shellGo);
		trigger.isTrigger = true;
		trigger.radius = 0.7f;
		trigger.enabled = false;
		var shell = Add<FuelSporeShell>(shellGo);
		shell.graphicsGroup = Child("Graphics", shellGo.transform).transform;
		shell.shell = Anim(Child("Shell", shell.graphicsGroup), "Start", "Open", "Destroy", "Bounce", "FirstBounce");
		shell.seedTransform = Child("Seed", shell.graphicsGroup, new Vector3(0, 0.5f, 0)).transform;
		var shadowData = HeadlessHost.ScriptableAsset<BlobStencilShadowsSciptableObject>();
		shadowData.sphereShadowGameObject = shadowData.boxShadowGameObject = Child("BlobShadow", assets);
		Add<Renderer>(shadowData.sphereShadowGameObject);
		shadowData.distanceAnimationCurve = Ramp();
		shadowData.shadowLayerMask = 1 << Layer("CollisionGround");
		shell.stencilShadowScript = Add<BlobStencilShadow>(Child("Shadow", shellGo.transform));
		shell.stencilShadowScript.shadowSciptableObjectData = shadowData;
		shell.landSmokePS = Particles("LandSmoke", shellGo.transform);
		shell.destructionShardsPS = Particles("Shards", shellGo.transform);
		shell.destructionSmokePS = Particles("Smoke", shellGo.transform);
		shell.playerCollisionPS = Particles("PlayerHit", shellGo.transform);
		shell.bounceSound = Sound("ShellBounce");
		shell.spawnSound = Sound("ShellSpawn");
		shell.unSpawnSound = Sound("ShellUnspawn");
		shell.spawnGrowSound = Sound("ShellGrow");
		shell.spawnFromGrassSound = Sound("ShellFromGrass");
		HeadlessHost.RegisterAsset("FuelSporeShell", shellGo);

		CreatureRig.FuelSporeAsset();
	}

	public static FuelSporeFlower Flower(Vector3 position) {
		var go = Obj("FuelSporeFlower", position, active: false);
		var flower = Add<FuelSporeFlower>(go);
		flower.flower = Anim(Child("Flower", go.transform), "SpawnShake");
		go.SetActive(true);
		return flower;
	}

	/// <summary>A seed collector needing target seeds, which tells listener "PuzzleProgress" 1 when full; its trigger reaches 5 m up.</summary>
	public static FuelSeedCollector Collector(Vector3 position, int target, GameObject listener, string id) {
		var go = Obj("FuelSeedCollector", position, active: false);
		go.tag = "FuelSeedCollector";
		go.layer = Layer("MoveHere(Object)");
		var trigger = Add<BoxCollider>(go);
		trigger.isTrigger = true;
		trigger.center = new Vector3(0, 3, 0);
		trigger.size = new Vector3(2, 6, 2);
		var collector = Add<FuelSeedCollector>(go);
		collector.targetNumberOfSeeds = target;
		collector.collectorAnimation = Anim(Child("Model", go.transform), "Collect", "AllCollected");
		collector.holeLight = Child("HoleLight", go.transform).transform;
		collector.seedEnergy = Child("SeedEnergy", go.transform).transform;
		collector.antennaLight = Child("AntennaLight", go.transform).transform;
		collector.listenerObject = listener;
		collector.funktionName = "PuzzleProgress";
		collector.collectSeedSound = Sound("CollectSeed");
		collector.allCollectedSound = Sound("AllCollected");
		collector.seedDiveSound = Sound("SeedDive");
		collector.suckPS = Particles("Suck", go.transform);
		PuzzleRig.Saved(go, id);
		go.SetActive(true);
		return collector;
	}

	/// <summary>A tuft of grass, tagged Grass with a trigger, swaying with sounds of swaySound.</summary>
	public static Grass Grass(Vector3 position, AudioClip swaySound) {
		var go = Obj("Grass", position, active: false);
		go.tag = "Grass";
		var trigger = Add<BoxCollider>(go);
		trigger.isTrigger = true;
		trigger.center = new Vector3(0, 0.5f, 0);
		var grass = Add<Grass>(go);
		grass.swayGroup = Child("SwayGroup", go.transform).transform;
		grass.grassObject = Child("GrassObject", grass.swayGroup);
		Add<MeshFilter>(Child("Grass", grass.grassObject.transform));
		grass.cutGrassObject = Child("CutGrass", go.transform, active: false);
		Add<MeshFilter>(grass.cutGrassObject);
		grass.blobShadowTransform = Child("BlobShadow", go.transform).transform;
		grass.grassData = HeadlessHost.ScriptableAsset<GrassScriptableObject>();
		grass.grassData.waveAnimationCurve = Ramp();
		grass.waveDirectionTransform = Child("WaveDirection", go.transform).transform;
		grass.grassDestroyPS = Particles("GrassDestroy", go.transform);
		grass.grassLeafPS = Particles("GrassLeaf", go.transform);
		grass.grassColor1 = Color.green;
		grass.grassColor2 = Color.yellow;
		grass.swaySounds = new[] { swaySound };
		go.SetActive(true);
		return grass;
	}
}
