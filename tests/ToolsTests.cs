/*
 * Runs the debug tools, screenshot grabbers, cursor scripts, promotion cameras and click-to-move
 * scripts inside a headless host, with one Fact per behaviour. Each test builds its scene from
 * bare game objects. Many are created inactive, so fields are wired before the component's enable
 * runs. Frames are then advanced with HeadlessHost.Step or Run, and the test reads back
 * transforms, Time, Cursor and the text the host records as drawn GUI. Press, Click and ClickAt
 * wrap input so that a press and a release each get a frame of their own.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Debug menu and tools, screenshots, cursor and promo tools.</summary>
public class ToolsTests : GameTest {

	/// <summary>
	/// Steps once after the press and once after the release, so a script polling key-down and
	/// key-up sees each edge in a separate frame.
	/// </summary>
	static void Press(KeyCode key) {
		HeadlessHost.PressKey(key);
		HeadlessHost.Step();
		HeadlessHost.ReleaseKey(key);
		HeadlessHost.Step();
	}

	/// <summary>
	/// One frame after the click lets the tool's GUI pass handle the button before the test reads
	/// any state.
	/// </summary>
	static void Click(string button) {
		HeadlessHost.ClickButton(button);
		HeadlessHost.Step();
	}

	/// <summary>
	/// The menu starts inactive, so both tools are parented under it before it enables. After the
	/// first frame neither tool is active and only the hint label is drawn.
	/// </summary>
	[Fact]
	public void DebugMenuOpensOnF1AndOneToolAtATime() {
		var menu = Obj("DebugMenu", active: false);
		Add<DebugMenu>(menu);
		var cursorTool = Obj("DebugHideMouseCursor", parent: menu.transform);
		Add<DebugHideMouseCursor>(cursorTool);
		var guiTool = Obj("DebugHideInGameGUI", parent: menu.transform);
		var guiGroup = Obj("GuiElements").transform;
		Add<DebugHideInGameGUI>(guiTool).guiGroup = guiGroup;
		menu.SetActive(true);
		HeadlessHost.Step();
		Assert.False(cursorTool.activeSelf || guiTool.activeSelf);
		Assert.Contains("Debug(F1), Hide Text(F2)", HeadlessHost.DrawnGui);

		// F1 lists each child tool by its object name, and clicking a name activates that tool
		// alone.
		Press(KeyCode.F1);
		Assert.Contains("DebugHideMouseCursor", HeadlessHost.DrawnGui);
		Assert.Contains("DebugHideInGameGUI", HeadlessHost.DrawnGui);
		Click("DebugHideMouseCursor");
		Assert.True(cursorTool.activeSelf && !guiTool.activeSelf);

		// Space goes to the open tool only.
		Press(KeyCode.Space);
		// The cursor tool took the Space press and hid the cursor. The inactive GUI tool left its
		// group at the origin.
		Assert.False(Cursor.visible);
		Assert.Equal(Vector3.zero, guiGroup.localPosition);

		// F1 closes everything; opened again it goes straight back to that tool.
		Press(KeyCode.F1);
		Assert.False(cursorTool.activeSelf);
		Press(KeyCode.F1);
		Assert.True(cursorTool.activeSelf);
		// Reopened on the last tool, the menu offers Back, which deactivates the tool and returns
		// to the list.
		Assert.Contains("Back", HeadlessHost.DrawnGui);
		Click("Back");
		Assert.False(cursorTool.activeSelf);
		Click("DebugHideInGameGUI");
		Assert.True(guiTool.activeSelf && !cursorTool.activeSelf);

		// F1 closes the menu, and F2 then removes the hint label from the drawn GUI.
		Press(KeyCode.F1);
		Press(KeyCode.F2);
		Assert.DoesNotContain("Debug(F1), Hide Text(F2)", HeadlessHost.DrawnGui);
	}

	/// <summary>
	/// From the default scale of 1, the U key plus one button press give 1.5, so if steps are equal
	/// each is 0.25. Seven J presses and a click are eight steps down, which would pass zero, yet
	/// the expected value is the floor of 0.1. N then restores 1.
	/// </summary>
	[Fact]
	public void DebugTimeStepsTheGameSpeedAndNeverStopsIt() {
		Add<DebugTime>(Obj("DebugTime"));
		Press(KeyCode.U);
		Click("Speed Up (u)");
		Assert.Equal(1.5f, Time.timeScale);
		Assert.Contains("Game speed = 1.5", HeadlessHost.DrawnGui);
		for (int i = 0; i < 7; i++) Press(KeyCode.J);
		Click("Speed Down (j)");
		Assert.Equal(0.1f, Time.timeScale);
		Press(KeyCode.N);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// Both hide tools start ON. After Toggle Off, a Space press lifts each group to a local y of
	/// 100. After Toggle On, Space returns it to the origin.
	/// </summary>
	[Fact]
	public void DebugHideTogglesMoveTheLetterboxAndTheGuiAway() {
		var bars = Obj("Bars").transform;
		Add<DebugHideCinematicLetterbox>(Obj("DebugHideCinematicLetterbox")).letterBoxGroup = bars;
		var gui = Obj("GuiElements").transform;
		Add<DebugHideInGameGUI>(Obj("DebugHideInGameGUI")).guiGroup = gui;
		HeadlessHost.Step();
		Assert.Contains("Letterbox mode = ON", HeadlessHost.DrawnGui);
		Assert.Contains("GUI = ON", HeadlessHost.DrawnGui);

		Click("Toggle Off");
		Press(KeyCode.Space);
		Assert.Equal(new Vector3(0, 100, 0), bars.localPosition);
		Assert.Equal(new Vector3(0, 100, 0), gui.localPosition);
		Click("Toggle On");
		Press(KeyCode.Space);
		Assert.Equal(Vector3.zero, bars.localPosition);
		Assert.Equal(Vector3.zero, gui.localPosition);
	}

	[Fact]
	public void DebugStartUpHidesTheListedObjectsAndTheTemporaryGroup() {
		var rock = Obj("Rock");
		var tree = Obj("Tree");
		// Inactive until its list is filled, so the list is set before it enables.
		var hider = Obj("DebugHideObjectsOnStart", active: false);
		Add<DebugHideObjectsOnStart>(hider).objectsToHide = new[] { rock, tree };
		hider.SetActive(true);
		var tmp = Obj("TmpPrefabs", active: false);
		Add<DebugHideTmpPrefabGroup>(tmp);
		var kept = Obj("KeptPrefabs", active: false);
		Add<DebugHideTmpPrefabGroup>(kept).debugHideOnStart = false;
		tmp.SetActive(true);
		kept.SetActive(true);
		// The temporary group hides itself as soon as it is enabled, without any frame passing,
		// unless debugHideOnStart is cleared as it is on the kept group.
		Assert.False(tmp.activeSelf);
		Assert.True(kept.activeSelf);
		// The listed objects are still shown here and are hidden only once a frame has run.
		Assert.True(rock.activeSelf);
		HeadlessHost.Step();
		Assert.False(rock.activeSelf);
		Assert.False(tree.activeSelf);
	}

	/// <summary>
	/// Builds a puzzle link that needs the given number of elements.
	/// </summary>
	static PuzzleLink Link(string name, int elements) {
		var link = Add<PuzzleLink>(Obj(name));
		link.PuzzleElements = elements;
		return link;
	}

	/// <summary>
	/// Fix Ship fills the ship link to all 5 of its elements and leaves the end link at 0. The
	/// ending button then completes the end link's single element.
	/// </summary>
	[Fact]
	public void DebugEndingButtonsCompleteTheShipAndEndGameLinks() {
		var trigger = Add<DebugTriggerEndingSequence>(Obj("DebugTriggerEndingSequence"));
		var ship = Link("BrokenShipLink", 5);
		var end = Link("EndGameLink", 1);
		trigger.brokenShipPuzzleLink = ship.transform;
		trigger.endGamePuzzleLink = end.transform;
		Click("Trigger Fix Ship Sequence");
		Assert.Equal(5, ship.PuzzleElementsDone);
		Assert.Equal(0, end.PuzzleElementsDone);
		Click("Trigger Ending Sequence");
		Assert.Equal(1, end.PuzzleElementsDone);
	}

	/// <summary>
	/// Each child of the tool is a warp spot listed by its name, and two frames let the list be
	/// drawn. Clicking Cave puts both the player and the game camera at its position, and turns the
	/// player to its 90° yaw.
	/// </summary>
	[Fact]
	public void DebugWarpPlayerWarpsThePlayerAndCameraToTheChosenSpot() {
		var rig = PlayerRig.Build(Vector3.zero);
		var tool = Obj("DebugWarpPlayer", active: false);
		Add<DebugWarpPlayer>(tool).navPlayerScript = rig.player;
		Obj("Beach", new Vector3(-20, 0, 5), tool.transform);
		var cave = Obj("Cave", new Vector3(30, 0, 40), tool.transform);
		cave.transform.rotation = Quaternion.Euler(0, 90, 0);
		tool.SetActive(true);
		HeadlessHost.Step(2);
		Assert.Contains("Beach", HeadlessHost.DrawnGui);
		Click("Cave");
		Assert.Equal(new Vector3(30, 0, 40), rig.playerObject.transform.position);
		Assert.Equal(90, rig.playerObject.transform.eulerAngles.y, 2);
		Assert.Equal(new Vector3(30, 0, 40), rig.gameCamera.transform.position);
	}

	/// <summary>
	/// Shared setup for the start-position tests: the debug start is tilted 10° in pitch and turned
	/// 180°. On enable, the marker is hidden and the camera group jumps to the camera objects
	/// group's position before any frame runs. Three frames then give the warp time to happen.
	/// </summary>
	static PlayerRig StartPos(bool debugMode) {
		var rig = PlayerRig.Build(Vector3.zero);
		var go = Obj("DebugPlayerStartPos", active: false);
		var start = Add<DebugPlayerStartPos>(go);
		start.navPlayerScript = rig.player;
		start.debugStartTransform = Obj("DebugStart", new Vector3(12, 0, -8)).transform;
		start.debugStartTransform.rotation = Quaternion.Euler(10, 180, 0);
		start.cameraGroup = Obj("CameraGroup", new Vector3(5, 5, 5)).transform;
		start.cameraObjectsGroup = Obj("CameraObjects", new Vector3(0, 3, 0)).transform;
		start.debugMode = debugMode;
		go.SetActive(true);
		Assert.False(start.debugStartTransform.gameObject.activeSelf);
		Assert.Equal(new Vector3(0, 3, 0), start.cameraGroup.position);
		HeadlessHost.Step(3);
		return rig;
	}

	/// <summary>
	/// In debug mode the player lands on the marker keeping only its yaw, so (10,180,0) becomes
	/// (0,180,0), and the camera follows. After a host reset, the same setup without debug mode
	/// leaves the player at the origin.
	/// </summary>
	[Fact]
	public void DebugPlayerStartPosWarpsThePlayerToTheDebugStartInDebugMode() {
		var rig = StartPos(true);
		Assert.Equal(new Vector3(12, 0, -8), rig.playerObject.transform.position);
		Assert.Equal(new Vector3(0, 180, 0), rig.playerObject.transform.eulerAngles);
		Assert.Equal(new Vector3(12, 0, -8), rig.gameCamera.transform.position);
		HeadlessHost.Reset(dataFolder);
		Assert.Equal(Vector3.zero, StartPos(false).playerObject.transform.position);
	}

	/// <summary>
	/// U plus one click give 16 and 21. After N, a single J gives 14.5 and 19.5. This fits defaults
	/// of 15 and 20 and a step of 0.5 for both speeds. After Space, two slow-down clicks reach the
	/// floor of 0.01 for both.
	/// </summary>
	[Fact]
	public void DebugCameraSpeedStepsBothSpeedsAndStepsOnFromTheDefault() {
		var rig = PlayerRig.Build(Vector3.zero);
		Add<DebugGameCameraRotationSpeed>(Obj("DebugGameCameraRotationSpeed")).gameCameraScript = rig.gameCamera;
		HeadlessHost.Step(2);
		Press(KeyCode.U);
		Click("SPEED UP (u)");
		Assert.Contains("Rotation speed = 16  Zoom speed = 21", HeadlessHost.DrawnGui);
		Press(KeyCode.N);
		Press(KeyCode.J);
		Assert.Equal(14.5f, rig.gameCamera.cameraRotationLerpSpeed);
		Assert.Equal(19.5f, rig.gameCamera.cameraZoomLerpSpeed);
		Press(KeyCode.Space);
		Click("SLOW DOWN (j)");
		Click("SLOW DOWN (j)");
		Assert.Equal(0.01f, rig.gameCamera.cameraRotationLerpSpeed);
		Assert.Equal(0.01f, rig.gameCamera.cameraZoomLerpSpeed);
	}

	[Fact]
	public void SpaceWritesTheScreenshotWithTheGuiHiddenAndTheHighResShot() {
		// Both write beside the data folder: its path less its last 12 characters.
		string folder = Application.dataPath.Remove(Application.dataPath.Length - 12) + "Screenshots";
		// The HighRes subfolder is made beforehand. The finally block deletes the whole
		// Screenshots folder, so files from one run cannot satisfy the Single checks of the next.
		Directory.CreateDirectory(folder + "/HighRes");
		try {
			// On a 64×36 screen, superSize 2 gives a 128×72 screenshot and sizeMultiplyer 3 gives
			// a 192×108 camera shot, which is the size the high-res file pattern expects.
			HeadlessHost.SetScreen(64, 36);
			var gui = Obj("GuiGroup");
			var grab = Add<GrabScreenshot>(Obj("GrabScreenshot"));
			grab.superSize = 2;
			grab.guiGroup = gui.transform;
			var go = Obj("GrabCamera", active: false);
			var hiRes = Add<GrabHighResScreenshot>(go);
			hiRes.grabCamera = Add<Camera>(go);
			var guiLayer = Add<GUILayer>(go);
			hiRes.sizeMultiplyer = 3;
			go.SetActive(true);
			// The GUI group is off in the frame that captures and back on in the frame after.
			HeadlessHost.PressKey(KeyCode.Space);
			HeadlessHost.Step();
			Assert.False(gui.activeSelf);
			HeadlessHost.Step();
			Assert.True(gui.activeSelf);
			var image = new Texture2D(1, 1, TextureFormat.RGB24, false);
			Assert.True(image.LoadImage(File.ReadAllBytes(Directory.GetFiles(folder, "Screenshot_*.png").Single())));
			Assert.Equal(new[] { 128, 72 }, new[] { image.width, image.height });
			string hiResFile = Directory.GetFiles(folder + "/HighRes", "screen_192x108_*.png").Single();
			Assert.True(image.LoadImage(File.ReadAllBytes(hiResFile)));
			Assert.Equal(192, image.width);
			// The high-res file is passed on to be opened, as Application.openedUrls records, and
			// the GUILayer is enabled again after the render.
			Assert.Contains(hiResFile, Application.openedUrls);
			Assert.True(guiLayer.enabled);
		} finally {
			Directory.Delete(folder, true);
		}
	}

	/// <summary>
	/// The custom texture is set as the cursor on enable. HideMouseCursor hides the cursor and
	/// hides it again on the next frame after something else has shown it.
	/// </summary>
	[Fact]
	public void CustomCursorIsSetAndHiddenCursorStaysHidden() {
		var texture = new Texture2D(32, 32, TextureFormat.RGB24, false);
		var go = Obj("Cursor", active: false);
		Add<SetCustomMouseCursor>(go).cursorTexture = texture;
		go.SetActive(true);
		Assert.Same(texture, Cursor.texture);
		Add<HideMouseCursor>(Obj("HideMouseCursor"));
		HeadlessHost.Step();
		Assert.False(Cursor.visible);
		Cursor.visible = true;
		HeadlessHost.Step();
		Assert.False(Cursor.visible);
	}

	/// <summary>
	/// The group starts at pitch 20 and yaw 10. Half a second of Right and Up ends at (65,70),
	/// which fits 90°/s of pitch and 120°/s of yaw. A further second of Up would reach 155 but
	/// stops at 90. Two seconds of Down and Left stop pitch at 0 while yaw runs 70 − 240 = −170.
	/// Each hold adds 0.2 s without keys, so the group settles before the check.
	/// </summary>
	[Fact]
	public void PromotionOrbitCameraTurnsWithTheArrowsAndPitchStaysInRange() {
		var go = Obj("Promotion", active: false);
		var orbit = Add<PromotionOrbitCamera>(go);
		var group = orbit.orbitGroup = Obj("OrbitGroup", parent: go.transform).transform;
		group.localRotation = Quaternion.Euler(20, 10, 0);
		orbit.hideRenderers = new[] { Add<Renderer>(Obj("Hud")) };
		go.SetActive(true);
		System.Action<float, KeyCode[]> hold = (seconds, keys) => {
			foreach (var key in keys) HeadlessHost.PressKey(key);
			HeadlessHost.Run(seconds);
			foreach (var key in keys) HeadlessHost.ReleaseKey(key);
			HeadlessHost.Run(0.2f);
		};
		hold(0.5f, new[] { KeyCode.RightArrow, KeyCode.UpArrow });
		// Arrow input has switched off the listed HUD renderer.
		Assert.False(orbit.hideRenderers[0].enabled);
		Assert.True(Quaternion.Angle(Quaternion.Euler(65, 70, 0), group.localRotation) < 0.5f);
		hold(1, new[] { KeyCode.UpArrow });
		Assert.True(Quaternion.Angle(Quaternion.Euler(90, 70, 0), group.localRotation) < 0.5f);
		hold(2, new[] { KeyCode.DownArrow, KeyCode.LeftArrow });
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, -170, 0), group.localRotation) < 0.5f);
	}

	/// <summary>
	/// After a second of play the clip is still Wave and its time is still 1.2, so the pose holds
	/// the clip at animationTime rather than letting it run.
	/// </summary>
	[Fact]
	public void PromotionPoseFreezesTheClipAtItsTime() {
		var go = Obj("Model", active: false);
		var animation = Anim(go, "Idle", "Wave:2");
		var pose = Add<PromotionPoseAnimation>(go);
		pose.animationObject = animation;
		pose.animationName = "Wave";
		pose.animationTime = 1.2f;
		go.SetActive(true);
		HeadlessHost.Run(1);
		Assert.True(animation.IsPlaying("Wave"));
		Assert.Equal(1.2f, animation["Wave"].time);
	}

	/// <summary>
	/// An orthographic camera 20 units above the origin looking straight down, tagged MainCamera so
	/// that scripts looking up the main camera by tag find it.
	/// </summary>
	static Camera TopCamera() {
		var go = Obj("MainCamera", new Vector3(0, 20, 0));
		go.tag = "MainCamera";
		go.transform.rotation = Quaternion.Euler(90, 0, 0);
		var camera = Add<Camera>(go);
		camera.orthographic = true;
		camera.orthographicSize = 20;
		return camera;
	}

	/// <summary>
	/// Moves the host mouse to the screen point of a world point, then presses and releases button
	/// 0 with a frame after each.
	/// </summary>
	static void ClickAt(Camera camera, Vector3 point) {
		HeadlessHost.MousePosition = camera.WorldToScreenPoint(point);
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		HeadlessHost.ReleaseMouse(0);
		HeadlessHost.Step();
	}

	/// <summary>
	/// The ground's top is at y 0. A click puts the walker on the hit point. Then a touch that
	/// began at (−6,0,2) moves it there in one frame, even though the mouse hovers over (9,0,9).
	/// </summary>
	[Fact]
	public void PlayerNavigationMovesToWhereTheMouseOrATouchHits() {
		var camera = TopCamera();
		Body("Ground", "Untagged", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
		var walker = Add<PlayerNavigation>(Obj("Walker"));
		ClickAt(camera, new Vector3(3, 0, 4));
		Assert.True(Vector3.Distance(new Vector3(3, 0, 4), walker.transform.position) < 0.01f);
		HeadlessHost.MousePosition = camera.WorldToScreenPoint(new Vector3(9, 0, 9));
		HeadlessHost.SetTouches((0, TouchPhase.Began, (Vector2)camera.WorldToScreenPoint(new Vector3(-6, 0, 2))));
		HeadlessHost.Step();
		Assert.True(Vector3.Distance(new Vector3(-6, 0, 2), walker.transform.position) < 0.01f);
	}

	/// <summary>
	/// A click that hits nothing leaves the cube where it is. A click on it moves it to a point
	/// with |x| ≤ 2, |y| ≤ 3 and z = 0, and gives it a rotation other than identity.
	/// </summary>
	[Fact]
	public void MoveObjectOnPressThrowsTheClickedObjectToARandomSpot() {
		var camera = TopCamera();
		Add<MoveObjectOnPress>(Obj("Mover"));
		var cube = Body("Cube", "Untagged", new Vector3(10, 0, 10));
		ClickAt(camera, new Vector3(-10, 0, -10));
		Assert.Equal(new Vector3(10, 0, 10), cube.transform.position);
		ClickAt(camera, new Vector3(10, 0, 10));
		var p = cube.transform.position;
		Assert.True(Mathf.Abs(p.x) <= 2 && Mathf.Abs(p.y) <= 3 && p.z == 0, "moved to " + p);
		Assert.NotEqual(Quaternion.identity, cube.transform.rotation);
	}
}
