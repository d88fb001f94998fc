using UnityEngine;
using Xunit;

/// <summary>Carry and put down.</summary>
public class CarryTests : GameTest {

	// A drop spot as the world places them, on DropAtLocation; a precise one holds a floor button listening for an ID.
	static Transform Spot(string tag, Vector3 position, GameObject listener = null, string id = null) {
		var go = Obj(tag, position, active: false);
		go.tag = tag;
		go.layer = PlayerRig.Layer("DropAtLocation");
		var box = Add<BoxCollider>(go);
		box.isTrigger = true;
		box.size = new Vector3(0.6f, 0.2f, 0.6f);
		if (id != null) {
			var pad = Add<FloorButton>(go);
			pad.listenerObject = listener;
			pad.funktionName = "PuzzleProgress";
			pad.listenForObjectID = true;
			pad.listenForID = id;
		}
		go.SetActive(true);
		return go.transform;
	}

	static void PickUp(PlayerRig rig, Transform carryObject) {
		rig.Click(carryObject.position + new Vector3(0, 0.5f, 0));
		Assert.True(HeadlessHost.RunUntil(() => carryObject.parent == rig.carryMix, 3));
	}

	static bool Landed(PlayerRig rig, Transform carryObject) {
		return carryObject.parent == rig.carryObjectsGroup && carryObject.FindChild("NavObstacle").GetComponent<NavMeshObstacle>().enabled;
	}

	[Fact]
	public void CarryObjectIsCarriedAndPutDownOnFreeGroundWithTheGroundsImpactSound() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.Load();
		HeadlessHost.AddNavMeshArea(new Vector3(0, 0, 3), new Vector3(6, 4, 10), 1 << 4);
		var crate = PlayerRig.CarryObject("Crate", new Vector3(0, 0, 6));
		PickUp(rig, crate);
		Assert.False(crate.GetComponent<Collider>().enabled);
		Assert.True(rig.releaseCollider.gameObject.activeSelf);

		// Carried along overhead, then a tap on the release collider puts it down on the free ground in front.
		rig.Click(new Vector3(0, 0, 1));
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, new Vector3(0, 0, 1)) < 0.01f, 2));
		Assert.True(Vector3.Distance(crate.position, rig.playerObject.transform.position + new Vector3(0, 2.5f, 0)) < 0.6f);
		HeadlessHost.Step(2);
		rig.Click(rig.releaseCollider.position);
		Assert.True(HeadlessHost.RunUntil(() => Landed(rig, crate), 3));
		Assert.True(Vector3.Distance(crate.position, new Vector3(0, 0, 0)) < 0.01f);
		Assert.True(crate.GetComponent<Collider>().enabled);
		Assert.False(rig.releaseCollider.gameObject.activeSelf);
		Assert.Contains(HeadlessHost.PlayedSounds, clip => clip.name == "DesertImpact");
		Assert.True(crate.GetChild(crate.childCount - 1).GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void DropSpotsTakeAnyObjectOrOnlyTheOneTheirButtonListensFor() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.soundFx.voiceDenySounds = new[] { HeadlessHost.Sound("Deny", 1) };
		rig.Load();
		var door = Add<MessageLog>(Obj("Door"));
		var precise = Spot("preciseDropSpot", new Vector3(-5, 0, 3), door.gameObject, "Gem");
		var regular = Spot("regularDropSpot", new Vector3(5, 0, 3));
		var crate = PlayerRig.CarryObject("Crate", new Vector3(0, 0, 6));
		PickUp(rig, crate);

		// The gem's spot refuses the crate: the player shakes its head and keeps it.
		rig.Click(precise.position);
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.PlayedSounds.Count > 0, 3));
		Assert.Equal("Deny", HeadlessHost.PlayedSounds[0].name);
		HeadlessHost.Run(1.5f);
		Assert.Equal(rig.carryMix, crate.parent);

		// A regular spot takes it, turned to a quarter turn.
		rig.Click(regular.position);
		Assert.True(HeadlessHost.RunUntil(() => Landed(rig, crate), 4));
		Assert.True(Vector3.Distance(crate.position, regular.position) < 0.01f);
		Assert.Equal(0, Mathf.Round(crate.eulerAngles.y) % 90);

		// The gem lands exactly on its spot, whose button tells the door.
		var gem = PlayerRig.CarryObject("Gem", new Vector3(0, 0, -3));
		PickUp(rig, gem);
		rig.Click(precise.position);
		Assert.True(HeadlessHost.RunUntil(() => Landed(rig, gem), 4));
		Assert.True(Vector3.Distance(gem.position, precise.position) < 0.01f);
		Assert.Equal(new[] { "PuzzleProgress 1" }, door.got);
	}
}
