/*
 * Tests for floor pads, the gem plate, the gem sign, the battery plate with its cord connector and
 * the gas-tank indicator. Each object is built inactive, its fields and listeners are wired, and
 * only then is it activated, so its start-up code sees the complete setup. Cases that rely on
 * physics move bodies and step frames with HeadlessHost.Step, timed effects advance with
 * HeadlessHost.Run, and cases driven by messages call SendMessage directly. Door and DoorOpen are
 * shared by the first three tests: a pad or plate reports to a DoorPuzzle, and DoorOpen reads that
 * door's animation state.
 */
using UnityEngine;
using Xunit;

/// <summary>Floor button to door; gem plate, gem sign, battery plate and cord, gas tank indicator.</summary>
public class PadsAndPlatesTests : GameTest {

	/// <summary>
	/// Builds a DoorPuzzle whose DoorObject child holds a DoorAnimation with DoorOpen and DoorClose
	/// clips and a NavObstacle. elements becomes PuzzleElements; with 1, a single pressed pad opens
	/// the door, as the first test shows.
	/// </summary>
	static DoorPuzzle Door(int elements) {
		var go = Obj("Door", active: false);
		var door = Add<DoorPuzzle>(go);
		door.doorObject = Obj("DoorObject", parent: go.transform);
		Anim(Obj("DoorAnimation", parent: door.doorObject.transform), "DoorOpen", "DoorClose");
		Obj("NavObstacle", parent: door.doorObject.transform);
		door.PuzzleElements = elements;
		// Activated last so that the component's start-up runs with doorObject and PuzzleElements
		// already assigned.
		go.SetActive(true);
		return door;
	}

	/// <summary>
	/// Treats the door as open if the DoorOpen clip is playing or its animation state is enabled,
	/// so either signal from the animation counts.
	/// </summary>
	static bool DoorOpen(DoorPuzzle door) {
		var animation = door.doorObject.transform.FindChild("DoorAnimation").GetComponent<Animation>();
		return animation.IsPlaying("DoorOpen") || animation["DoorOpen"].enabled;
	}

	[Fact]
	public void PlayerOnFloorButtonOpensTheDoorAndLeavingClosesIt() {
		var door = Door(1);
		PuzzleRig.Pad(door.gameObject, new Vector3(5, 0, 0));
		var player = Body("Player", "Player", Vector3.zero);
		// The player starts 5 m from the pad. Two frames let physics settle before the first
		// check, so it sees no press.
		HeadlessHost.Step(2);
		Assert.False(DoorOpen(door));

		player.transform.position = new Vector3(5, 0, 0);
		// Two frames give the trigger time to register the player now standing on the pad.
		HeadlessHost.Step(2);
		Assert.True(DoorOpen(door));
		// An open door also switches off its NavObstacle, so the path through it is no longer
		// blocked.
		Assert.False(door.doorObject.transform.FindChild("NavObstacle").gameObject.activeSelf);

		player.transform.position = Vector3.zero;
		HeadlessHost.Step(2);
		// Leaving the pad plays DoorClose rather than just stopping DoorOpen, and the obstacle
		// comes back.
		Assert.True(door.doorObject.transform.FindChild("DoorAnimation").GetComponent<Animation>().IsPlaying("DoorClose"));
		Assert.True(door.doorObject.transform.FindChild("NavObstacle").gameObject.activeSelf);
	}

	[Fact]
	public void FloorButtonSendsZeroForTheWrongObjectAndValueForTheRightOne() {
		var door = Door(1);
		var pad = PuzzleRig.Pad(door.gameObject, new Vector3(5, 0, 0));
		// With listenForObjectID set, only a body whose ObjectID equals listenForID counts as the
		// right one. A CarryObject with another id still presses the pad, but it sends 0, which
		// the log shows as "Active Buttons = 0".
		pad.listenForObjectID = true;
		pad.listenForID = "Gem";
		var wrong = Body("Crate", "CarryObject", new Vector3(5, 0, 0));
		Add<ObjectID>(wrong.gameObject).objectID = "Crate";
		HeadlessHost.Step(2);
		Assert.False(DoorOpen(door));
		Assert.Contains("Active Buttons = 0", HeadlessHost.Log);

		// The wrong body is moved to -20 so it releases the pad before the right one arrives.
		wrong.transform.position = new Vector3(-20, 0, 0);
		HeadlessHost.Step(2);
		var right = Body("Gem", "CarryObject", new Vector3(5, 0, 0));
		Add<ObjectID>(right.gameObject).objectID = "Gem";
		HeadlessHost.Step(2);
		Assert.True(DoorOpen(door));

		// Untagged bodies do not press the pad at all.
		Body("Rock", "Untagged", new Vector3(5, 0, 0));
		HeadlessHost.Step(2);
		Assert.True(DoorOpen(door));
	}

	[Fact]
	public void GemPlateLightsWithTheColourOfTheGemOnIt() {
		// A door with 5 elements is only the receiver of the plate's PuzzleProgress; the door's
		// state is not checked here.
		var listener = Door(5);
		var go = Obj("GemPlate", active: false);
		var plate = Add<GemPlate>(go);
		plate.plateRenderer = Add<Renderer>(go);
		plate.offColor = Color.black;
		plate.gemColors = new[] { Color.red, Color.blue };
		// RedGem lies 10 m from the plate and BlueGem 0.2 m from it, so only BlueGem is on the
		// plate.
		plate.gems = new[] { Obj("RedGem", new Vector3(10, 0, 0)).transform, Obj("BlueGem", new Vector3(0.2f, 0, 0)).transform };
		plate.listenerObject = listener.gameObject;
		plate.funktionName = "PuzzleProgress";
		go.SetActive(true);
		Assert.Equal(Color.black, plate.plateRenderer.material.color);

		// PlateAction 1 colours the plate with gemColors[1], blue, the colour paired with BlueGem,
		// the gem lying on it.
		go.SendMessage("PlateAction", 1);
		Assert.Equal(Color.blue, plate.plateRenderer.material.color);
		// PlateAction -1 returns the plate to offColor.
		go.SendMessage("PlateAction", -1);
		Assert.Equal(Color.black, plate.plateRenderer.material.color);
	}

	[Fact]
	public void GemSignLightsWhenItsGemComesNearAndDimsWhenItLeaves() {
		var go = Obj("GemSign", active: false);
		var sign = Add<GemSign>(go);
		sign.onRenderer = Add<Renderer>(go);
		sign.gemTransform = Obj("Gem", new Vector3(20, 0, 0)).transform;
		sign.stencilLightTransform = Obj("Light", parent: go.transform).transform;
		// A linear light curve running from 0 to 1 over one second.
		sign.lightAnimationCurve = new AnimationCurve();
		sign.lightAnimationCurve.AddKey(0, 0);
		sign.lightAnimationCurve.AddKey(1, 1);
		sign.gemSoundAudioSource = Add<AudioSource>(go);
		sign.gemSoundAudioSource.clip = HeadlessHost.Sound("Hum", 10);
		go.SetActive(true);
		// For one second the gem stays 20 m away, so the sign stays dark.
		HeadlessHost.Run(1);
		Assert.Equal(Color.black, sign.onRenderer.material.color);

		// With the gem 2 m away, 1.5 s is longer than the one-second curve, so the sign is fully
		// lit and humming.
		sign.gemTransform.position = new Vector3(2, 0, 0);
		HeadlessHost.Run(1.5f);
		Assert.Equal(Color.white, sign.onRenderer.material.color);
		Assert.True(sign.gemSoundAudioSource.isPlaying);
		Assert.Equal(new Vector3(2, 2, 2), sign.stencilLightTransform.localScale);

		// Taking the gem back to 20 m fades the sign to black and stops the hum within 1.5 s.
		sign.gemTransform.position = new Vector3(20, 0, 0);
		HeadlessHost.Run(1.5f);
		Assert.Equal(Color.black, sign.onRenderer.material.color);
		Assert.False(sign.gemSoundAudioSource.isPlaying);
	}

	/// <summary>
	/// Adds up every EnergyUpdate value, so energy is the net power that has reached the end of the
	/// chain.
	/// </summary>
	class EnergyCounter : MonoBehaviour {
		public int energy;
		void EnergyUpdate(int value) { energy += value; }
	}

	/// <summary>
	/// A cord is a child object with a Renderer; the tests read its activeSelf as whether it
	/// carries power.
	/// </summary>
	static GameObject Cord(string name, Transform parent) {
		var cord = Obj(name, parent: parent);
		Add<Renderer>(cord);
		return cord;
	}

	[Fact]
	public void BatteryPowerRelaysDownACordOnlyWhileItHoldsAConnector() {
		Sounds();
		var end = Add<EnergyCounter>(Obj("Lamp"));

		var connectorGo = Obj("Connector", active: false);
		var connector = Add<BatteryCordConnector>(connectorGo);
		connector.outCord = Cord("ConnectorOutCord", connectorGo.transform);
		connector.listenerObject = new[] { end.gameObject };
		connector.funktionName = new[] { "EnergyUpdate" };

		var plateGo = Obj("BatteryPlate", active: false);
		var plate = Add<BatteryPlate>(plateGo);
		plate.outCord = Cord("PlateOutCord", plateGo.transform);
		plate.listenerObject = new[] { connectorGo };
		plate.funktionName = new[] { "EnergyUpdate" };
		// The connector's inCord is the plate's outCord, which ties the connector to the power
		// coming down that cord.
		connector.inCord = plate.outCord;
		plateGo.SetActive(true);
		connectorGo.SetActive(true);
		// One frame so that both components have started before the first message.
		HeadlessHost.Step();

		// Power 1 into the plate lights the plate's cord, passes through the connector, lights its
		// cord and adds 1 at the lamp.
		plateGo.SendMessage("EnergyUpdate", 1);
		HeadlessHost.Step();
		Assert.True(plate.outCord.activeSelf);
		Assert.True(connector.outCord.activeSelf);
		Assert.Equal(1, end.energy);

		// Taking power away turns the connector's cord off and brings the lamp's total back to 0.
		plateGo.SendMessage("EnergyUpdate", -1);
		HeadlessHost.Step();
		Assert.False(connector.outCord.activeSelf);
		Assert.Equal(0, end.energy);

		// Power that reaches a cord without its connector goes no further.
		connectorGo.SendMessage("EnergyUpdate", -1);
		plate.outCord.SetActive(true);
		HeadlessHost.Step(2);
		Assert.False(connector.outCord.activeSelf);
		// Energy stays at 0, not -1, so the -1 sent straight to the connector was not passed on to
		// the lamp either.
		Assert.Equal(0, end.energy);
	}

	[Fact]
	public void GasTankIndicatorBarRisesOnPlusAndFallsOnMinus() {
		var go = Obj("GasTank", active: false);
		var indicator = Add<GasTankIndicator>(go);
		indicator.barTransform = Obj("Bar", parent: go.transform).transform;
		indicator.onAnimationCurve = new AnimationCurve();
		indicator.onAnimationCurve.AddKey(0, 0);
		indicator.onAnimationCurve.AddKey(1, 1);
		// Rising and falling share the same linear curve from 0 to 1.
		indicator.offAnimationCurve = indicator.onAnimationCurve;
		go.SetActive(true);
		// Right after activation the bar sits at y -0.55, the empty position.
		Assert.Equal(new Vector3(0, -0.55f, 0), indicator.barTransform.localPosition);

		go.SendMessage("GasAction", 1);
		HeadlessHost.Run(0.5f);
		// GasAction 1 raises the bar all the way to 0 within half a second.
		Assert.Equal(Vector3.zero, indicator.barTransform.localPosition);

		go.SendMessage("GasAction", -1);
		HeadlessHost.Run(0.5f);
		// Half a second after GasAction -1 the bar is only partway down, so falling takes longer
		// than rising.
		Assert.True(indicator.barTransform.localPosition.y < -0.1f && indicator.barTransform.localPosition.y > -0.55f);
		HeadlessHost.Run(1.5f);
		// After two seconds in all, the bar is back at the empty y of -0.55.
		Assert.Equal(new Vector3(0, -0.55f, 0), indicator.barTransform.localPosition);
	}
}
