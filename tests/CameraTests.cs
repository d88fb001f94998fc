/*
 * Drives the player camera rig in a headless host and checks what it does. Each test builds a
 * PlayerRig and feeds keys, mouse, wheel axis or touches through HeadlessHost. It then advances
 * frames or seconds and asserts on the yaw, on ProjectionSize and on mainCamera.orthographicSize,
 * which trails ProjectionSize after a change. It also checks the letterbox bars, cursor fade and
 * scale, and the audio listener. The cinematic tests call SaveLoadManager.LoadGame first, because
 * StartCinematicCamera sent before that leaves input unlocked.
 */
using UnityEngine;
using Xunit;

/// <summary>Camera follow, rotate and zoom, zoom button, 3D cursor; cinematics, shakes, letterbox.</summary>
public class CameraTests : GameTest {

	/// <summary>
	/// World-space yaw, which Unity reports in 0..360, so turns below zero read as wrapped values.
	/// </summary>
	static float Yaw(GameObject go) { return go.transform.rotation.eulerAngles.y; }

	/// <summary>
	/// The failure message carries both values, so a miss shows how far off it was; the default
	/// tolerance is 0.05 units.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float within = 0.05f) {
		Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", was " + actual);
	}

	static void Near(float expected, float actual, float within = 0.05f) {
		Assert.True(System.Math.Abs(expected - actual) < within, "expected " + expected + ", was " + actual);
	}

	/// <summary>
	/// Sets this frame's touches and steps once; calling it with no arguments steps a frame with no
	/// touches, which ends any swipe or pinch state.
	/// </summary>
	static void Touches(params (int, TouchPhase, Vector2)[] touches) { HeadlessHost.SetTouches(touches); HeadlessHost.Step(); }

	[Fact]
	public void RigFollowsThePlayerAndKeysDragAndScrollTurnAndZoomIt() {
		var rig = PlayerRig.Build(Vector3.zero);
		var cam = rig.gameCamera;
		// One second lets the letterbox and cursor settle into their resting state: bar at y 10,
		// full alpha, unit scale.
		HeadlessHost.Run(1);
		Near(new Vector3(0, 10, 0), cam.GUILetterboxTop.transform.localPosition);
		Near(1f, rig.cursor.cursorRenderer.material.GetFloat("_AlphaFade"));
		Assert.Equal(Vector3.one, rig.cursor.clickGroup.localScale);

		var spot = new Vector3(6, 0, 8);
		rig.Click(spot);
		// RunUntil gives up after 3 s and returns false, so a stuck walk fails here rather than
		// hanging.
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, spot) < 0.05f, 3));
		// Extra time for the camera, which trails the player, to catch up to the spot.
		HeadlessHost.Run(3);
		Near(spot, cam.transform.position);

		// D turns one way at 300 degrees a second, the left arrow back.
		HeadlessHost.PressKey(KeyCode.D);
		HeadlessHost.Run(0.5f);
		HeadlessHost.ReleaseKey(KeyCode.D);
		HeadlessHost.Run(1);
		// The rig starts at yaw 0; 0.5 s of D at 300 degrees a second is 150 degrees down, which
		// wraps to 210.
		Near(210f, Yaw(cam.CameraTransformTarget));
		// The group trails the target, so it is only checked after the second of settling.
		Near(210f, Yaw(cam.CameraTransformGroup));
		HeadlessHost.PressKey(KeyCode.LeftArrow);
		HeadlessHost.Run(0.25f);
		HeadlessHost.ReleaseKey(KeyCode.LeftArrow);
		HeadlessHost.Step();
		// 0.25 s of the left arrow is 75 degrees back: 210 + 75 = 285.
		Near(285f, Yaw(cam.CameraTransformTarget));

		// A right-drag of one GUI unit (72 pixels) right and up turns 10 degrees and zooms out 10%; the cursor follows the mouse.
		HeadlessHost.MousePosition = new Vector3(640, 360, 0);
		HeadlessHost.PressMouse(1);
		HeadlessHost.Step();
		HeadlessHost.MousePosition = new Vector3(712, 432, 0);
		HeadlessHost.Step();
		HeadlessHost.ReleaseMouse(1);
		HeadlessHost.Step();
		Near(295f, Yaw(cam.CameraTransformTarget));
		// Starting from size 20, zooming out 10% gives 22.
		Near(22f, cam.ProjectionSize);
		// The cursor sits where the GUI camera projects the mouse at depth 5, matched to within
		// 0.001.
		Near(rig.guiCamera.ScreenToWorldPoint(new Vector3(712, 432, 5)), rig.cursor.mousePositionGroup.position, 0.001f);

		// Each wheel notch zooms by a quarter.
		HeadlessHost.SetAxis("Mouse ScrollWheel", -1);
		HeadlessHost.Step();
		HeadlessHost.SetAxis("Mouse ScrollWheel", 1);
		HeadlessHost.Step();
		HeadlessHost.SetAxis("Mouse ScrollWheel", 0);
		// Notch -1 zooms out: 22 × 1.25 = 27.5; notch +1 zooms in: 27.5 × 0.75 = 20.625.
		Near(20.625f, cam.ProjectionSize);
		HeadlessHost.Run(1);
		// The real camera size eases to the target over the following second.
		Near(20.625f, rig.mainCamera.orthographicSize);

		// Told to (quitting, credits), the cursor scales away.
		rig.cursor.ScaleInOutMouseCursor(Vector3.zero);
		// The scale-out needs a little over half a second to reach zero.
		HeadlessHost.Run(0.6f);
		Assert.Equal(Vector3.zero, rig.cursor.clickGroup.localScale);
	}

	[Fact]
	public void ZoomStaysWithinItsLimitsAndRaisesTheListenerWithIt() {
		var rig = PlayerRig.Build(Vector3.zero);
		var cam = rig.gameCamera;
		HeadlessHost.SetAxis("Mouse ScrollWheel", -1);
		HeadlessHost.Run(1);
		HeadlessHost.SetAxis("Mouse ScrollWheel", 0);
		// A second of outward scrolling hits the cap exactly rather than overshooting it.
		Assert.Equal(cam.maxZoom, cam.ProjectionSize);
		HeadlessHost.Run(1);
		// At maxZoom the listener settles 14 units up; at minZoom it returns to 0.
		Near(14f, cam.worldAudioListener.localPosition.y);

		// Holding W zooms in; two seconds is enough to reach the lower limit.
		HeadlessHost.PressKey(KeyCode.W);
		HeadlessHost.Run(2);
		HeadlessHost.ReleaseKey(KeyCode.W);
		Assert.Equal(cam.minZoom, cam.ProjectionSize);
		HeadlessHost.Run(1);
		Near(0f, cam.worldAudioListener.localPosition.y);
	}

	[Fact]
	public void SwipeFromTheCatcherTurnsTheCameraAndPinchZoomsWithinLimits() {
		var rig = PlayerRig.Build(Vector3.zero);
		var cam = rig.gameCamera;
		HeadlessHost.Step(2);
		// The swipe catcher's position is converted to screen pixels through the GUI camera, so
		// the touch lands on it.
		Vector2 catcher = rig.guiCamera.WorldToScreenPoint(cam.SwipeCatchObject.transform.position);
		var left = new Vector2(catcher.x - 72, catcher.y);
		// One GUI unit (72 pixels) to the left turns 12 degrees.
		Touches((0, TouchPhase.Began, catcher));
		Assert.True(cam.isSwipeInput);
		Touches((0, TouchPhase.Moved, left));
		Touches((0, TouchPhase.Ended, left));
		Touches();
		// The left swipe is negative: 0 - 12 wraps to 348.
		Near(348f, Yaw(cam.CameraTransformTarget));
		Assert.False(cam.isSwipeInput);

		// A swipe that starts elsewhere is move input and leaves the camera alone.
		Touches((0, TouchPhase.Began, new Vector2(500, 300)));
		Assert.True(cam.isMoveInput);
		Touches((0, TouchPhase.Moved, new Vector2(400, 300)));
		Touches((0, TouchPhase.Ended, new Vector2(400, 300)));
		Touches();
		Near(348f, Yaw(cam.CameraTransformTarget));

		// Spreading two fingers one GUI unit further apart zooms in by a fifth of the size (20 -> 16); far apart, to minZoom.
		Touches((0, TouchPhase.Began, new Vector2(604, 360)), (1, TouchPhase.Began, new Vector2(676, 360)));
		// The fingers go from 72 to 144 pixels apart, one GUI unit more, so 20 shrinks by a fifth
		// to 16.
		Touches((0, TouchPhase.Moved, new Vector2(568, 360)), (1, TouchPhase.Moved, new Vector2(712, 360)));
		Near(16f, cam.ProjectionSize);
		// A spread of 1200 pixels would go past the limit; the size clamps at minZoom.
		Touches((0, TouchPhase.Moved, new Vector2(40, 360)), (1, TouchPhase.Moved, new Vector2(1240, 360)));
		Assert.Equal(cam.minZoom, cam.ProjectionSize);
		Touches((0, TouchPhase.Ended, new Vector2(40, 360)), (1, TouchPhase.Ended, new Vector2(1240, 360)));
		Touches();
	}

	[Fact]
	public void ZoomButtonTogglesNearAndFarAndItsSymbolFollowsTheZoom() {
		var rig = PlayerRig.Build(Vector3.zero);
		var cam = rig.gameCamera;
		var go = Obj("ZoomButton", parent: rig.guiCamera.transform, active: false);
		var button = Add<IosZoomButton>(go);
		button.gameCameraScript = cam;
		button.plusMinusLine = Obj("PlusMinusLine", parent: go.transform).transform;
		go.SetActive(true);
		HeadlessHost.Step(2);

		go.SendMessage("ButtonPressed", "ZoomButtonPressedMessage");
		Assert.Equal(cam.maxZoom, cam.ProjectionSize);
		HeadlessHost.Run(2);
		Near(cam.maxZoom, rig.mainCamera.orthographicSize);
		// The plus/minus line turns 90 degrees when far out and back to 0 when near.
		Near(90f, button.plusMinusLine.localRotation.eulerAngles.z);

		go.SendMessage("ButtonPressed", "ZoomButtonPressedMessage");
		Assert.Equal(cam.minZoom + 5, cam.ProjectionSize);
		// Only the zoom message toggles; any other message leaves the size at minZoom + 5.
		go.SendMessage("ButtonPressed", "OtherMessage");
		HeadlessHost.Run(2);
		Near(cam.minZoom + 5, rig.mainCamera.orthographicSize);
		Near(0f, button.plusMinusLine.localRotation.eulerAngles.z);
	}

	[Fact]
	public void CinematicOnceLoadingIsDoneLocksInputPansThroughItsAnglesWithShakesAndBack() {
		var rig = PlayerRig.Build(Vector3.zero);
		var cam = rig.gameCamera;
		var shakeGroup = cam.CameraTransformGroup.transform;
		rig.AddCameraShake();
		var a = CameraRig.Angle(new Vector3(20, 0, 0), 90, 10, 0.5f, 1, 1);
		var b = CameraRig.Angle(new Vector3(0, 0, 20), 180, 30, 0, 1, 0.5f);
		var cinematic = CameraRig.Cinematic(rig, new[] { new CameraShakeType { duration = 1, magnitude = 0.5f } }, a, b);
		HeadlessHost.Step(2);
		cinematic.SendMessage("StartCinematicCamera", 1);
		HeadlessHost.Step(2);
		// Before a game has loaded, the call does not lock input.
		Assert.True(cam.allowInput);

		Singleton<SaveLoadManager>.Instance.LoadGame();
		cinematic.SendMessage("StartCinematicCamera", 1);
		float start = Time.time;
		// Runs until the given number of seconds after the cinematic start, with that number as
		// the timeout.
		System.Action<float> at = seconds => HeadlessHost.RunUntil(() => Time.time >= start + seconds, seconds);
		Assert.False(cam.allowInput);
		Assert.True(HeadlessHost.RunUntil(() => shakeGroup.localPosition.magnitude > 0.1f, 0.5f));
		rig.Click(new Vector3(6, 0, 8));
		// A click during the cinematic does not move the follow target, because input is locked.
		Near(Vector3.zero, rig.followTarget.position);
		at(1);
		Near(new Vector3(0, 8, 0), cam.GUILetterboxTop.transform.localPosition);
		Near(new Vector3(0, -8, 0), cam.GUILetterboxBottom.transform.localPosition);
		Assert.False(rig.inGameGui.guiElements.gameObject.activeSelf);
		// At one second the bars are drawn in to ±8, the GUI is hidden and the cursor is faded to
		// 0.2.
		Near(0.2f, rig.cursor.cursorRenderer.material.GetFloat("_AlphaFade"));

		at(2.2f);  // at the first angle, shake over
		Near(a.camera.position, cam.transform.position);
		Near(90f, Yaw(cam.CameraTransformGroup));
		Near(10f, rig.mainCamera.orthographicSize);
		// By 2.2 s the one-second shake has ended and the shake group is back at its origin.
		Near(Vector3.zero, shakeGroup.localPosition, 0.001f);
		at(3.7f);  // at the second
		Near(b.camera.position, cam.transform.position);
		Near(180f, Yaw(cam.CameraTransformGroup));
		Near(30f, rig.mainCamera.orthographicSize);
		Assert.False(cam.allowInput);

		// The second angle is reached at 3.7 s; the camera is back at the player by 6.1 s.
		at(6.1f);  // back at the player after 2 s, input given back
		Assert.True(cam.allowInput);
		Near(Vector3.zero, cam.transform.position);
		Near(20f, rig.mainCamera.orthographicSize);
		HeadlessHost.Run(1);
		Near(new Vector3(0, 10, 0), cam.GUILetterboxTop.transform.localPosition);
		Assert.True(rig.inGameGui.guiElements.gameObject.activeSelf);
		Near(1f, rig.cursor.cursorRenderer.material.GetFloat("_AlphaFade"));
	}

	[Fact]
	public void CinematicRunsOnlyOnTheCallsItIsSetFor() {
		var rig = PlayerRig.Build(Vector3.zero);
		var cinematic = CameraRig.Cinematic(rig, new CameraShakeType[0], CameraRig.Angle(new Vector3(20, 0, 0), 90, 10, 0, 1, 0));
		cinematic.runOnEnableCall = false;
		Singleton<SaveLoadManager>.Instance.LoadGame();
		HeadlessHost.Step(2);
		cinematic.SendMessage("StartCinematicCamera", 1);
		// Values 1 and 0 leave input unlocked here; -1 starts the cinematic, and input returns
		// within 3.1 s.
		cinematic.SendMessage("StartCinematicCamera", 0);
		Assert.True(rig.gameCamera.allowInput);
		cinematic.SendMessage("StartCinematicCamera", -1);
		Assert.False(rig.gameCamera.allowInput);
		HeadlessHost.Run(3.1f);
		Assert.True(rig.gameCamera.allowInput);
	}

	[Fact]
	public void AShakeOfOneSwingEnds() {
		var rig = PlayerRig.Build(Vector3.zero);
		var shake = rig.AddCameraShake();
		HeadlessHost.Step();
		// 0.1 s at 5 swings a second: one x swing, and y's 1 / (1..2) came out as no swing at all.
		shake.ShakeCamera(0.1f, 5, 0.2f, 0.5f);
		HeadlessHost.Run(1);
		// Every shake coroutine has finished, including one for an axis that got no swing.
		Assert.Empty(shake.coroutines);
	}
}
