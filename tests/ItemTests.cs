/*
 * Exercises the stick container and item button, fuel spore shells, the seed bag and collectors,
 * and grass tufts in a headless world. Tests that involve the player build a player rig, add the
 * item setup with ItemRig.Items, place objects through ItemRig and load, then advance simulated
 * time and check transforms, active flags, counters and log lines. NewListener supplies a
 * MessageLog object that a container or collector is given as its listener, so its got list shows
 * what those objects sent. The save-and-reload tests save, reset the host on the same data folder,
 * rebuild only the saved object with the same name string and call LoadGame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Stick container, stick and item button; fuel spores, seed bag, seed collector; grass.</summary>
public class ItemTests : GameTest {

	/// <summary>
	/// A fresh MessageLog on its own object, whose got list records the messages a container or
	/// collector sends it.
	/// </summary>
	static MessageLog NewListener() { return Add<MessageLog>(Obj("Listener")); }

	/// <summary>
	/// Sends ButtonPressed to the item button directly, without a screen tap.
	/// </summary>
	static void PressItemButton(PlayerRig rig) { rig.inGameGui.itemButtonScript.SendMessage("ButtonPressed", "ItemButtonPressed"); }

	[Fact]
	public void TakingTheStickFromTheOpenedContainerGivesTheItemButtonThatSwitchesHandAndStick() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		var stick = rig.player.stickItemScript;
		var button = rig.inGameGui.itemButtonScript;
		var listener = NewListener();
		// The container stands 6 units along z; the same name string is passed again when it is
		// rebuilt after a reset.
		var container = ItemRig.StickContainer(new Vector3(0, 0, 6), listener.gameObject, "stick-container");
		rig.Load();
		// While the container is closed, the key render object is off.
		Assert.False(container.stickKeyRenderScript.onRenderObjects[0].enabled);
		container.SendMessage("OpenContainer", 1);
		// 4.2 s covers the roughly four-second opening, after which the container is fully open
		// and the key renders.
		HeadlessHost.Run(4.2f);
		Assert.True(container.fullyOpen);
		Assert.True(container.stickKeyRenderScript.onRenderObjects[0].enabled);

		// Walking up to it takes the stick: the listeners are told, the stick leaves the container for the player.
		rig.Click(container.transform.position + new Vector3(0, 0.5f, 0));
		// The listener gets one message within 3 s, then the stick in the container is hidden and
		// the player's own stick is shown.
		Assert.True(HeadlessHost.RunUntil(() => listener.got.Count == 1, 3));
		Assert.True(HeadlessHost.RunUntil(() => !container.stickTransform.gameObject.activeSelf, 4));
		Assert.True(stick.stick.gameObject.activeSelf);
		Assert.False(container.containsStick);
		// The item button appears within 10 s, and the stick hangs from the holster.
		Assert.True(HeadlessHost.RunUntil(() => button.gameObject.activeInHierarchy, 10));
		Assert.True(rig.infoHolder.hasStickItem);
		Assert.Equal(stick.holsterTransform, stick.transform.parent);
		// The button highlight plays Select within 1.5 s and is hidden 1.2 s later.
		Assert.True(HeadlessHost.RunUntil(() => button.highlightItemButton.IsPlaying("Select"), 1.5f));
		HeadlessHost.Run(1.2f);
		Assert.False(button.highlightItemButton.gameObject.activeSelf);

		// The item button takes the stick into the hand and puts it back.
		PressItemButton(rig);
		// Each press toggles: the first puts the stick in the hand at zero offset and shows the
		// stick art; the second returns it to the holster and shows the hand art.
		HeadlessHost.Run(1);
		Assert.Equal(stick.handTransform, stick.transform.parent);
		Assert.Equal(Vector3.zero, stick.transform.localPosition);
		Assert.True(button.stickArtTransform.gameObject.activeSelf);
		Assert.False(button.handArtTransform.gameObject.activeSelf);
		PressItemButton(rig);
		HeadlessHost.Run(1);
		Assert.Equal(stick.holsterTransform, stick.transform.parent);
		Assert.True(button.handArtTransform.gameObject.activeSelf);

		// A new run restores the container open and empty.
		Singleton<SaveLoadManager>.Instance.SaveGame();
		HeadlessHost.Reset(dataFolder);
		container = ItemRig.StickContainer(new Vector3(0, 0, 6), NewListener().gameObject, "stick-container");
		Singleton<SaveLoadManager>.Instance.LoadGame();
		Assert.True(container.isOpen && container.fullyOpen);
		Assert.False(container.containsStick);
		Assert.False(container.stickTransform.gameObject.activeSelf);
		Assert.True(container.stickKeyRenderScript.onRenderObjects[0].enabled);
		// The open animation is set to its end, so the container appears fully open at once.
		Assert.Equal(1, container.containerAnimation["OpenContainer"].normalizedTime);
	}

	[Fact]
	public void ClosedOrStillOpeningContainerKeepsItsStickAndClosingStopsTheOpening() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		var listener = NewListener();
		var container = ItemRig.StickContainer(new Vector3(0, 0, 6), listener.gameObject, "stick-container");
		// Counts exact matches of the refusal line in the host log, so each refused click adds
		// exactly one.
		System.Func<int> refusals = () => HeadlessHost.Log.Count(l => l == "Stick Container is closed, not ready or empty");
		rig.Load();
		rig.Click(container.transform.position + new Vector3(0, 0.5f, 0));
		// A click on a closed container is refused within 3 s.
		Assert.True(HeadlessHost.RunUntil(() => refusals() == 1, 3));

		// Opening takes four seconds; the stick cannot be had before.
		container.SendMessage("OpenContainer", 1);
		HeadlessHost.Run(1);
		rig.Click(container.transform.position + new Vector3(0, 0.5f, 0));
		// One second into the four-second opening, a second click is also refused.
		Assert.True(HeadlessHost.RunUntil(() => refusals() == 2, 1));
		// −1 reverses the opening: the close animation plays at once and the key render switches
		// off.
		container.SendMessage("OpenContainer", -1);
		Assert.True(container.containerAnimation.IsPlaying("CloseContainer"));
		Assert.False(container.stickKeyRenderScript.onRenderObjects[0].enabled);
		HeadlessHost.Run(4);
		Assert.False(container.isOpen || container.fullyOpen);
		// After 4 s the container is closed, its listener has heard nothing, and it still holds
		// the stick.
		Assert.Empty(listener.got);
		Assert.True(container.containsStick && container.stickTransform.gameObject.activeSelf);
		// Closed again, the stick bobs between 0.95 and 1.45 above the container.
		var heights = new System.Collections.Generic.List<float>();
		// 400 single steps sample the bobbing height; the asserted ranges allow for samples that
		// miss the exact low and high points.
		for (int i = 0; i < 400; i++) { HeadlessHost.Step(); heights.Add(container.StickParentTransform.localPosition.y); }
		Assert.InRange(heights.Min(), 0.95f, 1f);
		Assert.InRange(heights.Max(), 1.4f, 1.45f);
	}

	/// <summary>
	/// Lists every spore shell in the scene, so its length counts the shells grown so far.
	/// </summary>
	static FuelSporeShell[] Shells() { return Object.FindObjectsOfType<FuelSporeShell>(); }

	[Fact]
	public void FlowerGrowsAShellWhoseSporeFliesIntoTheBagWhenThePlayerTouchesIt() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		ItemRig.SporeAssets();
		var flower = ItemRig.Flower(new Vector3(0, 0, 6));
		rig.Load();
		// The player already has the bag, so a touched spore flies into it and does not follow the
		// player.
		rig.player.HasSeedBag(true);
		// Within 5.5 s the flower grows one full-size shell 0.1 above itself, with its collider
		// on.
		HeadlessHost.Run(5.5f);
		var shell = Assert.Single(Shells());
		Assert.Equal(flower.transform.position + new Vector3(0, 0.1f, 0), shell.transform.position);
		Assert.Equal(Vector3.one, shell.graphicsGroup.localScale);
		Assert.True(shell.GetComponent<Collider>().enabled);

		rig.Click(shell.transform.position);
		// Touching the shell releases one spore; two seconds later it is in the bag, and both the
		// seed count and the fuel stat are 1.
		Assert.True(HeadlessHost.RunUntil(() => Object.FindObjectsOfType<FuelSpore>().Length == 1, 3));
		HeadlessHost.Run(2);
		Assert.True(rig.player.seedBagScript.seedsInBag[0].gameObject.activeSelf);
		Assert.Equal(1, rig.infoHolder.numberOfFuelSeeds);
		Assert.Equal(1, Steamworks.SteamUserStats.Stats["fuel"]);
		// Three seconds more and the spore has gone.
		HeadlessHost.Run(3);
		Assert.Empty(Object.FindObjectsOfType<FuelSpore>());

		// The opened shell breaks up and goes; the flower then grows a new one.
		rig.Click(Vector3.zero);
		// Worked timing: once the player walks off, the opened shell goes within 6 s, and a new
		// one grows within a further 4.5 s.
		Assert.True(HeadlessHost.RunUntil(() => Shells().Length == 0, 6));
		Assert.True(HeadlessHost.RunUntil(() => Shells().Length == 1, 4.5f));
	}

	[Fact]
	public void WithoutTheBagSporesFollowThePlayerToACollectorThatCountsToItsTargetAndSavesIt() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		ItemRig.SporeAssets();
		var listener = NewListener();
		// The collector's target is 2 seeds; the player has no bag in this test.
		var collector = ItemRig.Collector(new Vector3(-3, 0, 0), 2, listener.gameObject, "collector");
		ItemRig.Flower(new Vector3(3, 0, 0));
		ItemRig.Flower(new Vector3(3, 0, 3));
		rig.Load();
		HeadlessHost.Run(5.5f);
		var shells = Shells();
		Assert.Equal(2, shells.Length);
		Assert.False(collector.seedEnergy.gameObject.activeSelf);

		// Each pass frees a spore, leads it to the collector and waits for the count to rise by
		// one.
		foreach (var shell in shells) {
			int before = collector.numberOfseedsCollected;
			rig.Click(shell.transform.position);
			Assert.True(HeadlessHost.RunUntil(() => Object.FindObjectsOfType<FuelSpore>().Length == 1, 3));
			rig.Click(collector.transform.position + new Vector3(0, 0.5f, 0));
			Assert.True(HeadlessHost.RunUntil(() => collector.numberOfseedsCollected == before + 1, 5));
			Assert.True(HeadlessHost.RunUntil(() => Object.FindObjectsOfType<FuelSpore>().Length == 0, 4));
			// Worked count: the first pass leaves 0 messages; the second makes 2 of 2 collected,
			// and by then the listener holds 1.
			Assert.Equal(before, listener.got.Count);
		}
		// Three seconds after the target is reached, the energy bar is at full scale, the antenna
		// light is on, and the player holds no seeds.
		HeadlessHost.Run(3);
		Assert.Equal(Vector3.one, collector.seedEnergy.localScale);
		Assert.True(collector.antennaLight.gameObject.activeSelf);
		Assert.Equal(0, rig.infoHolder.numberOfFuelSeeds);

		Singleton<SaveLoadManager>.Instance.SaveGame();
		HeadlessHost.Reset(dataFolder);
		listener = NewListener();
		collector = ItemRig.Collector(new Vector3(-3, 0, 0), 2, listener.gameObject, "collector");
		Singleton<SaveLoadManager>.Instance.LoadGame();
		Assert.Equal(2, collector.numberOfseedsCollected);
		Assert.True(collector.puzzleDone);
		// After loading, a completed collector tells its listener again, and its AllCollected
		// animation is set to its end.
		Assert.Equal(new[] { "PuzzleProgress 1" }, listener.got);
		Assert.Equal(1, collector.collectorAnimation["AllCollected"].normalizedTime);
	}

	[Fact]
	public void AHalfFilledCollectorComesBackWithItsCountAndBar() {
		var listener = NewListener();
		var collector = ItemRig.Collector(Vector3.zero, 3, listener.gameObject, "collector");
		Sounds();
		Singleton<SaveLoadManager>.Instance.LoadGame();
		// The seed is added straight to the collector, with no player or spore involved.
		collector.AddSeed();
		Singleton<SaveLoadManager>.Instance.SaveGame();

		HeadlessHost.Reset(dataFolder);
		listener = NewListener();
		collector = ItemRig.Collector(Vector3.zero, 3, listener.gameObject, "collector");
		Singleton<SaveLoadManager>.Instance.LoadGame();
		Assert.Equal(1, collector.numberOfseedsCollected);
		Assert.False(collector.puzzleDone);
		Assert.True(collector.seedEnergy.gameObject.activeSelf);
		// Worked scale: 1 seed of a target of 3 restores the bar height to 1/3, with suction still
		// playing and no completion message.
		Assert.Equal(1f / 3, collector.seedEnergy.localScale.y, 3);
		Assert.True(collector.suckPS.isPlaying);
		Assert.False(collector.antennaLight.gameObject.activeSelf);
		Assert.Empty(listener.got);
	}

	[Fact]
	public void UnloadingTheBagAtACollectorAddsOnlyWhatItStillNeeds() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		var listener = NewListener();
		var collector = ItemRig.Collector(new Vector3(0, 0, 6), 2, listener.gameObject, "collector");
		rig.Load();
		var bag = rig.player.seedBagScript;
		rig.player.HasSeedBag(true);
		// Three seeds go into the bag, and the fuel stat counts all 3.
		for (int i = 0; i < 3; i++) rig.player.AddFuelSeed();
		Assert.All(bag.seedsInBag, seed => Assert.True(seed.gameObject.activeSelf));
		Assert.Equal(3, Steamworks.SteamUserStats.Stats["fuel"]);

		rig.Click(collector.transform.position + new Vector3(0, 0.5f, 0));
		// Worked count: the collector needs 2 of the 3 seeds, so one stays in the bag and the
		// listener is told once.
		Assert.True(HeadlessHost.RunUntil(() => collector.numberOfseedsCollected == 2, 4));
		Assert.True(collector.puzzleDone);
		Assert.Equal(new[] { "PuzzleProgress 1" }, listener.got);
		Assert.Equal(1, rig.infoHolder.numberOfFuelSeeds);
		Assert.True(bag.seedsInBag[0].gameObject.activeSelf);
		Assert.Equal(1, bag.seedsInBag.Count(seed => seed.gameObject.activeSelf));
		HeadlessHost.Run(4);

		// Full, it takes no more.
		rig.Click(collector.transform.position + new Vector3(0, 0.5f, 0));
		// A second click at the full collector is refused, and neither count changes.
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.Log.Contains("Player has no seeds collected or the collector is full"), 2));
		Assert.Equal(1, rig.infoHolder.numberOfFuelSeeds);
		Assert.Equal(2, collector.numberOfseedsCollected);

		// A spore that fills another collector while the bag is unloaded there: its listener is told once.
		var other = NewListener();
		collector = ItemRig.Collector(new Vector3(6, 0, 6), 1, other.gameObject, "other");
		rig.Click(collector.transform.position + new Vector3(0, 0.5f, 0));
		// A second "Start to unload" line shows that unloading has begun at the new collector,
		// whose target is 1.
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.Log.Count(line => line == "Start to unload the seedbag") == 2, 4));
		// A seed added directly fills the new collector during the unload; its listener is told
		// once, and the player keeps the single remaining seed.
		collector.AddSeed();
		HeadlessHost.Run(3);
		Assert.Equal(new[] { "PuzzleProgress 1" }, other.got);
		Assert.Equal(1, rig.infoHolder.numberOfFuelSeeds);
	}

	[Fact]
	public void GrassSwaysAwayFromThePassingPlayerWithASoundPitchedAndLoudByItsSpeed() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		var swaySound = HeadlessHost.Sound("Sway", 1);
		var grass = ItemRig.Grass(new Vector3(0, 0, 5), swaySound);
		rig.Load();
		// The player walks from the origin through the tuft at z 5 to z 10.
		rig.Click(new Vector3(0, 0, 10));
		// Within 1 s the tuft has turned more than 1 degree away from the identity rotation.
		Assert.True(HeadlessHost.RunUntil(() => Quaternion.Angle(grass.grassObject.transform.localRotation, Quaternion.identity) > 1, 1));
		// The wave runs from where the player touched the tuft.
		Assert.InRange(grass.waveDirectionTransform.position.z, 3.5f, 4.5f);
		// Running at full speed (10) the sway sounds at full volume and half pitch.
		var source = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip == swaySound);
		Assert.Equal(1f, source.volume, 3);
		Assert.Equal(0.5f, source.pitch, 3);
		// After 2.1 s the tuft is back at the identity rotation.
		HeadlessHost.Run(2.1f);
		Assert.Equal(Quaternion.identity, grass.grassObject.transform.localRotation);
	}

	[Fact]
	public void GrassCutByTheStickShowsItsStubSometimesDropsASporeShellAndRegrows() {
		var rig = PlayerRig.Build(Vector3.zero);
		ItemRig.Items(rig);
		ItemRig.SporeAssets();
		// Twenty-four tufts stand one unit apart, from z 3 to z 26, all on the player's path to z
		// 28.
		var tufts = Enumerable.Range(0, 24).Select(i => ItemRig.Grass(new Vector3(0, 0, 3 + i), HeadlessHost.Sound("Sway", 1))).ToArray();
		rig.Load();
		// The player is given the stick and takes it into the hand before walking, so passing
		// tufts get cut.
		rig.player.HasStickItem(true);
		PressItemButton(rig);
		HeadlessHost.Run(0.5f);
		rig.Click(new Vector3(0, 0, 28));
		// The first tuft's collider switches off within a second, while the player plays
		// Swing1Item.
		Assert.True(HeadlessHost.RunUntil(() => !tufts[0].GetComponent<Collider>().enabled, 1));
		Assert.True(rig.animation.IsPlaying("Swing1Item"));
		HeadlessHost.Run(3.5f);
		foreach (var grass in tufts) {
			Assert.False(grass.grassObject.activeSelf);
			Assert.True(grass.cutGrassObject.activeSelf);
			// Every cut tuft shows its stub, has its blob shadow shrunk to 0.35 and its collider
			// off.
			Assert.True(new Vector3(0.35f, 0.35f, 0.35f) == grass.blobShadowTransform.localScale);
			Assert.False(grass.GetComponent<Collider>().enabled);
		}
		// Shell drops vary from run to run, so a range of 4 to 12 out of 24 tufts is asserted and
		// not an exact count.
		Assert.InRange(Shells().Length, 4, 12);

		// Twenty-one seconds later every tuft has regrown: the stub takes the grass's scale, the
		// shadow is back at full size and the collider is on again.
		HeadlessHost.Run(21);
		foreach (var grass in tufts) {
			Assert.True(grass.grassObject.activeSelf);
			Assert.False(grass.cutGrassObject.activeSelf);
			Assert.True(grass.cutGrassObject.transform.localScale == grass.grassObject.transform.localScale);
			Assert.True(Vector3.one == grass.blobShadowTransform.localScale);
			Assert.True(grass.GetComponent<Collider>().enabled);
		}
	}
}
