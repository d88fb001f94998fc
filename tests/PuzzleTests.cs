/*
 * Tests standing buttons, puzzle links, collision triggers with the animations they drive, floor
 * pad resets and a locked door, using PuzzleRig helpers brought in with using static. Each builder
 * creates its object inactive, registers it with Saved under an id and then activates it. Load and
 * SaveAndReload can then store its state and rebuild it through the same builder, so the restored
 * state can be checked. A Log object records the messages each listener receives as strings such
 * as "PuzzleProgress 1". Tell sends the named message once for each value listed.
 */
using UnityEngine;
using static PuzzleRig;
using Xunit;

/// <summary>Standing buttons, links, message triggers, resets; locked door.</summary>
public class PuzzleTests : GameTest {

	/// <summary>
	/// Builds a StandingButton with On and Off child groups that reports PuzzleProgress to one
	/// listener. toggle selects between a button that toggles and a button that presses for a
	/// moment. It is saved under id so that a reload can find it.
	/// </summary>
	static StandingButton Button(string id, Component listener, bool toggle) {
		var go = Obj(id, active: false);
		var button = Add<StandingButton>(go);
		button.onGroup = go.Child("On").gameObject;
		button.offGroup = go.Child("Off").gameObject;
		button.listenerObject = new[] { listener.gameObject };
		button.funktionName = new[] { "PuzzleProgress" };
		button.toggleOnOff = toggle;
		Saved(go, id);
		go.SetActive(true);
		return button;
	}

	[Fact]
	public void StandingButtonTogglesOrPressesTellsItsListenersAndIsRestoredPressed() {
		Sounds();
		var listener = Log();
		var toggle = Button("ToggleButton", listener, true);
		var press = Button("PressButton", listener, false);
		Load();
		toggle.gameObject.SendMessage("PushButton");
		Assert.True(toggle.onGroup.activeSelf && !toggle.offGroup.activeSelf);
		// The second push toggles it back off; that is the -1 in the log below.
		toggle.gameObject.SendMessage("PushButton");

		// A press shows the on group for half a second; pressing again restarts the half second.
		press.gameObject.SendMessage("PushButton");
		HeadlessHost.Run(0.3f);
		press.gameObject.SendMessage("PushButton");
		HeadlessHost.Run(0.3f);
		Assert.True(press.onGroup.activeSelf);
		HeadlessHost.Run(0.3f);
		Assert.True(!press.onGroup.activeSelf && press.offGroup.activeSelf);
		// Trace: toggle on gives 1, toggle off gives -1, the press gives 1 and the re-press at 0.3
		// s gives 1 again. The re-press moves the end of the half second from 0.5 s to 0.8 s, so
		// the on group is still shown at 0.6 s and gone at 0.9 s. Going back to off sends no -1.
		Assert.Equal(new[] { "PuzzleProgress 1", "PuzzleProgress -1", "PuzzleProgress 1", "PuzzleProgress 1" }, listener.got);

		// The toggle is left on before saving; after the reload it is restored pressed with its on
		// group shown.
		toggle.gameObject.SendMessage("PushButton");
		SaveAndReload(dataFolder, () => toggle = Button("ToggleButton", Log(), true));
		Assert.True(toggle.buttonPressed && toggle.onGroup.activeSelf && !toggle.offGroup.activeSelf);
	}

	/// <summary>
	/// Every listener is given the same function name, PuzzleProgress, one entry per listener.
	/// </summary>
	static PuzzleLink Link(int elements, bool stayComplete, params GameObject[] listeners) {
		var go = Obj("PuzzleLink", active: false);
		var link = Add<PuzzleLink>(go);
		link.PuzzleElements = elements;
		link.stayComplete = stayComplete;
		link.listenerObject = listeners;
		link.funktionName = System.Array.ConvertAll(listeners, l => "PuzzleProgress");
		Saved(go, "PuzzleLink");
		go.SetActive(true);
		return link;
	}

	[Fact]
	public void PuzzleLinkTellsItsListenersAtItsTotalAndBelowIt() {
		var bridge = Obj("Bridge", active: false);
		var hideShow = Add<HideShowObjects>(bridge);
		// The bridge starts down: BridgeUp inactive, BridgeDown active.
		hideShow.onGroup = bridge.Child("BridgeUp", active: false).gameObject;
		hideShow.offGroup = bridge.Child("BridgeDown").gameObject;
		bridge.SetActive(true);
		var lamps = Add<ToggleRendererOnOff>(Obj("Lamps"));
		lamps.onRenderObjects = new[] { lamps.gameObject.Part<Renderer>("Lit") };
		lamps.offRenderObjects = new[] { lamps.gameObject.Part<Renderer>("Dark") };
		// InvertValueLink passes each value on, inverted, to the lamps' ToggleRenderersMessage.
		var invert = Add<InvertValueLink>(Obj("Invert"));
		invert.listenerObject = lamps.transform;
		invert.funktionName = "ToggleRenderersMessage";

		var link = Link(2, false, bridge, invert.gameObject);
		// One of two elements: below the total, so the bridge stays down.
		link.Tell("PuzzleProgress", 1);
		Assert.False(hideShow.onGroup.activeSelf);
		link.Tell("PuzzleProgress", 1);
		Assert.True(hideShow.onGroup.activeSelf && !hideShow.offGroup.activeSelf);
		// Reaching 2 raises the bridge, and the inverted value switches the lamps to Dark.
		Assert.True(!lamps.onRenderObjects[0].enabled && lamps.offRenderObjects[0].enabled);
		link.Tell("PuzzleProgress", 1, -1); // an extra press at the total is clamped, so one release leaves it
		// Dropping below the total lowers the bridge again and relights the lamps.
		Assert.True(!hideShow.onGroup.activeSelf && hideShow.offGroup.activeSelf);
		Assert.True(lamps.onRenderObjects[0].enabled && !lamps.offRenderObjects[0].enabled);
	}

	[Fact]
	public void StayCompleteLinkTellsOnceAndIsRestoredComplete() {
		var listener = Log();
		var link = Link(1, true, listener.gameObject);
		link.Tell("PuzzleProgress", 1, -1, 1);
		// Once complete, the link stays complete: the later -1 and 1 produce no messages.
		Assert.Equal(new[] { "PuzzleProgress 1" }, listener.got);

		SaveAndReload(dataFolder, () => link = Link(1, true, (listener = Log()).gameObject));
		link.Tell("PuzzleProgress", 1);
		// Restored complete, the link sends nothing even when an element reports again.
		Assert.Empty(listener.got);
	}

	/// <summary>
	/// A trigger box at x 5. OnCollisionTrigger sends PuzzleProgress to the listener and Trigger to
	/// the gate itself, which plays Open or Shut, and it also reports when a body leaves.
	/// OnCollisionSendObject sends the entering object, and OnCollisionSendPosition sends positions
	/// only for CarryObject bodies.
	/// </summary>
	static OnMessageTriggerAnimation AnimatedGate(Component listener) {
		var go = Obj("Gate", new Vector3(5, 0, 0), active: false);
		Add<BoxCollider>(go).isTrigger = true;
		var animated = Add<OnMessageTriggerAnimation>(go);
		animated.animationObject = Anim(go.Child("GateMesh").gameObject, "Open", "Shut");
		animated.onAnimationName = "Open";
		animated.offAnimationName = "Shut";
		Saved(go, "Gate");
		var trigger = Add<OnCollisionTrigger>(go);
		trigger.listenerObject = new[] { listener.gameObject, go };
		trigger.funktionName = new[] { "PuzzleProgress", "Trigger" };
		trigger.sendMessageOnTriggerExit = true;
		var sendObject = Add<OnCollisionSendObject>(go);
		sendObject.listenerObject = new[] { listener.gameObject };
		sendObject.funktionName = new[] { "GotObject" };
		var sendPosition = Add<OnCollisionSendPosition>(go);
		sendPosition.listenerObject = new[] { listener.gameObject };
		sendPosition.funktionName = new[] { "GotPosition" };
		sendPosition.collidingObjectTag = "CarryObject";
		go.SetActive(true);
		return animated;
	}

	[Fact]
	public void CollisionTriggersSendValueObjectAndPositionAndTheAnimationTheyTriggerIsRestored() {
		var listener = Log();
		var gate = AnimatedGate(listener);
		Load();
		var player = Body("Player", "Player", new Vector3(5, 0, 0));
		var crate = Body("Crate", "CarryObject", new Vector3(-5, 0, 0));
		HeadlessHost.Step(2);
		// The player starts inside the gate, so Open is already playing after two frames.
		Assert.True(gate.animationObject.IsPlaying("Open"));
		player.transform.position = Vector3.zero;
		// In the same step the player leaves and the crate enters at (5, 0.5, 0).
		crate.transform.position = new Vector3(5, 0.5f, 0);
		HeadlessHost.Step(2);
		Assert.True(gate.animationObject.IsPlaying("Shut"));
		// The crate's entry adds only its position: no PuzzleProgress and no GotObject line
		// appears for it.
		Assert.Equal(new[] { "PuzzleProgress 1", "GotObject Player", "PuzzleProgress -1", "GotPosition " + new Vector3(5, 0.5f, 0) }, listener.got);

		HeadlessHost.Run(2);
		// Two seconds let Shut finish before saving. After the reload Shut is held at its end
		// (normalizedTime 1) rather than replayed from the start.
		SaveAndReload(dataFolder, () => gate = AnimatedGate(Log()));
		Assert.True(gate.animationObject.IsPlaying("Shut") && !gate.animationObject.IsPlaying("Open"));
		Assert.Equal(1f, gate.animationObject["Shut"].normalizedTime);
	}

	[Fact]
	public void ResetTriggerRaisesStayDownPadsAndAnyColliderFiresAFloorButtonReset() {
		var listener = Log();
		var pads = Obj("Pads");
		// Two stay-down pads at x 5 and x 10 under one Pads group.
		foreach (var x in new[] { 5, 10 }) Pad(listener.gameObject, new Vector3(x, 0, 0), pads.transform).stayDown = true;
		var reset = Obj("PadsReset", active: false);
		Add<ResetChildFloorButtons>(reset).buttonsGroup = pads.transform;
		reset.SetActive(true);
		// The gate at x 20 sends Reset to the reset object, and it also sends when a body leaves.
		Gate(new Vector3(20, 0, 0), reset, "Reset").sendMessageOnTriggerExit = true;
		var player = Body("Player", "Player", Vector3.zero);
		foreach (var x in new[] { 5, 10, 0, 20, 0 }) {
			player.transform.position = new Vector3(x, 0, 0);
			HeadlessHost.Step(2);
		}
		// Trace: x 5 presses the first pad (1), x 10 presses the second (1), x 0 leaves both but
		// stay-down pads send nothing, x 20 and back fire the reset, which raises both pads (-1,
		// -1).
		Assert.Equal(new[] { "PuzzleProgress 1", "PuzzleProgress 1", "PuzzleProgress -1", "PuzzleProgress -1" }, listener.got);

		var sweeper = Obj("Sweeper", new Vector3(-10, 0, 0), active: false);
		Add<BoxCollider>(sweeper).isTrigger = true;
		var floorReset = Add<FloorButtonReset>(sweeper);
		var target = Obj("Target");
		var child = Log("Child", target.transform);
		floorReset.listenerObject = new[] { target };
		floorReset.funktionName = new[] { "Ping" };
		// objectAndChildrenScripts lets Ping reach the MessageLog on Target's child.
		floorReset.SendMessageTo = FloorButtonReset.messageTypes.objectAndChildrenScripts;
		sweeper.SetActive(true);
		Body("Rock", "Untagged", new Vector3(-10, 0, 0));
		HeadlessHost.Step(2);
		// An untagged rock is enough to fire the reset.
		Assert.Equal(new[] { "Ping" }, child.got);
	}

	[Fact]
	public void FloorButtonReleaseSendsWhatItsPressSentWhicheverObjectLeavesLast() {
		var listener = Log();
		var pad = Pad(listener.gameObject, new Vector3(5, 0, 0));
		pad.listenForObjectID = true;
		pad.listenForID = "Gem";
		var gem = Body("Gem", "CarryObject", new Vector3(-10, 0, 0));
		Add<ObjectID>(gem.gameObject).objectID = "Gem";
		var crate = Body("Crate", "CarryObject", new Vector3(-10, 0, 0));
		Add<ObjectID>(crate.gameObject).objectID = "Crate";
		// Gem then crate, and crate then gem; in each order both bodies enter at x 5 and then
		// leave to x -10.
		foreach (var order in new[] { new[] { gem, crate }, new[] { crate, gem } })
			foreach (var x in new[] { 5, -10 })
				foreach (var body in order) {
					body.transform.position = new Vector3(x, 0, 0);
					HeadlessHost.Step(2);
				}
		// Only the first body to arrive presses and only the last to leave releases, and the
		// release mirrors the press. With the gem first this gives 1 and then -1; with the crate
		// first it gives 0 and then 0, even though the gem was on the pad too.
		Assert.Equal(new[] { "PuzzleProgress 1", "PuzzleProgress -1", "PuzzleProgress 0", "PuzzleProgress 0" }, listener.got);
	}

	/// <summary>
	/// A LockedDoor of 2 elements with door clips, a nav obstacle and a ground collider, saved as
	/// LockedDoor.
	/// </summary>
	static LockedDoor Door() {
		var go = Obj("LockedDoor", active: false);
		var door = Add<LockedDoor>(go);
		door.doorAnimationObject = go.Child("DoorMesh").gameObject;
		Anim(door.doorAnimationObject, "DoorOpen", "DoorClose");
		door.doorNavObsacle = go.Child("NavObstacle").gameObject;
		door.groundCollisionObject = go.Child("Ground").gameObject;
		door.PuzzleElements = 2;
		Saved(go, "LockedDoor");
		go.SetActive(true);
		return door;
	}

	/// <summary>
	/// Open means doorIsOpen, obstacle off, ground on and DoorOpen playing; closed is the reverse,
	/// with DoorClose playing.
	/// </summary>
	static void AssertOpen(LockedDoor door, bool open) {
		Assert.Equal(open, door.doorIsOpen);
		Assert.Equal(!open, door.doorNavObsacle.activeSelf);
		Assert.Equal(open, door.groundCollisionObject.activeSelf);
		Assert.True(door.doorAnimationObject.GetComponent<Animation>().IsPlaying(open ? "DoorOpen" : "DoorClose"));
	}

	[Fact]
	public void LockedDoorOpensAtItsTotalClosesBelowStaysOpenWhenForcedAndIsRestoredOpen() {
		var door = Door();
		Load();
		door.Tell("PuzzleProgress", 1);
		Assert.False(door.doorIsOpen || door.groundCollisionObject.activeSelf);
		door.Tell("PuzzleProgress", 1);
		AssertOpen(door, true);
		door.Tell("PuzzleProgress", -1);
		AssertOpen(door, false);
		// At 1 of 2, ForceDoor 1 opens the door, and dropping to 0 does not close it while it is
		// forced.
		door.Tell("ForceDoor", 1);
		door.Tell("PuzzleProgress", -1);
		AssertOpen(door, true);
		door.Tell("ForceDoor", -1);
		AssertOpen(door, false);

		door.Tell("PuzzleProgress", 1, 1);
		// 1.5 s lets DoorOpen finish, so the reload can check that it was restored at its end.
		HeadlessHost.Run(1.5f);
		SaveAndReload(dataFolder, () => door = Door());
		AssertOpen(door, true);
		Assert.Equal(1f, door.doorAnimationObject.GetComponent<Animation>()["DoorOpen"].normalizedTime);
		// An element's message after the load, such as a pad pressed again, keeps it open.
		door.Tell("PuzzleProgress", 1);
		AssertOpen(door, true);

		// A forced door is restored forced: progress leaves it open until ForceDoor(-1).
		door.Tell("ForceDoor", 1);
		door.Tell("PuzzleProgress", -1, -1);
		SaveAndReload(dataFolder, () => door = Door());
		door.Tell("PuzzleProgress", 1);
		AssertOpen(door, true);
		door.Tell("ForceDoor", -1);
		// Once force is lifted, the door closes after this reload.
		Assert.False(door.doorIsOpen);
	}
}
