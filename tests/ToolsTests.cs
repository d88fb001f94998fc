using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J53 (debug menu and tools), J54 (screenshots), J55 (cursor and promo tools).</summary>
public class ToolsTests : GameTest {

	static void Press(KeyCode key) {
		HeadlessHost.PressKey(key);
		HeadlessHost.Step();
		HeadlessHost.ReleaseKey(key);
		HeadlessHost.Step();
	}

	static void Click(string button) {
		HeadlessHost.ClickButton(button);
		HeadlessHost.Step();
	}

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
		Assert.False(cursorTool.activeSelf);
		Assert.False(guiTool.activeSelf);
		Assert.Contains("Debug(F1), Hide Text(F2)", HeadlessHost.DrawnGui);

		Press(KeyCode.F1);
		Assert.Contains("DebugHideMouseCursor", HeadlessHost.DrawnGui);
		Assert.Contains("DebugHideInGameGUI", HeadlessHost.DrawnGui);
		Click("DebugHideMouseCursor");
		Assert.True(cursorTool.activeSelf);
		Assert.False(guiTool.activeSelf);

		// Space goes to the open tool only.
		Press(KeyCode.Space);
		Assert.False(Cursor.visible);
		Assert.Equal(Vector3.zero, guiGroup.localPosition);
		Assert.Contains("Mouse cursor = OFF", HeadlessHost.DrawnGui);

		// F1 closes everything; opened again it goes straight back to that tool.
		Press(KeyCode.F1);
		Assert.False(cursorTool.activeSelf);
		Press(KeyCode.F1);
		Assert.True(cursorTool.activeSelf);
		Assert.Contains("Back", HeadlessHost.DrawnGui);
		Click("Back");
		Assert.False(cursorTool.activeSelf);
		Click("DebugHideInGameGUI");
		Assert.True(guiTool.activeSelf);
		Assert.False(cursorTool.activeSelf);

		Press(KeyCode.F1);
		Press(KeyCode.F2);
		Assert.DoesNotContain("Debug(F1), Hide Text(F2)", HeadlessHost.DrawnGui);
	}

	[Fact]
	public void DebugTimeStepsTheGameSpeedAndNeverStopsIt() {
		Add<DebugTime>(Obj("DebugTime"));
		Press(KeyCode.U);
		Click("Speed Up (u)");
		Assert.Equal(1.5f, Time.timeScale);
		Assert.Contains("Game speed = 1.5", HeadlessHost.DrawnGui);
		for (int i = 0; i < 7; i++) Press(KeyCode.J);
		Assert.Equal(0.1f, Time.timeScale);
		Click("Speed Down (j)");
		Assert.Equal(0.1f, Time.timeScale);
		Press(KeyCode.N);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("Game speed = 1", HeadlessHost.DrawnGui);
	}

	[Fact]
	public void DebugHideTogglesMoveTheLetterboxAndTheGuiAway() {
		var letterbox = Obj("Letterbox", active: false);
		var bars = Obj("Bars", parent: letterbox.transform).transform;
		Add<DebugHideCinematicLetterbox>(letterbox).letterBoxGroup = bars;
		letterbox.SetActive(true);
		var gui = Obj("GuiElements").transform;
		Add<DebugHideInGameGUI>(Obj("DebugHideInGameGUI")).guiGroup = gui;
		HeadlessHost.Step();
		Assert.Contains("Letterbox mode = ON", HeadlessHost.DrawnGui);
		Assert.Contains("GUI = ON", HeadlessHost.DrawnGui);

		Click("Toggle Off");
		Press(KeyCode.Space);
		Assert.Equal(new Vector3(0, 100, 0), bars.localPosition);
		Assert.Equal(new Vector3(0, 100, 0), gui.localPosition);
		Assert.Contains("Letterbox mode = OFF", HeadlessHost.DrawnGui);
		Assert.Contains("GUI = OFF", HeadlessHost.DrawnGui);
		Click("Toggle On");
		Press(KeyCode.Space);
		Assert.Equal(Vector3.zero, bars.localPosition);
		Assert.Equal(Vector3.zero, gui.localPosition);
	}

	[Fact]
	public void DebugStartUpHidesTheListedObjectsAndTheTemporaryGroup() {
		var rock = Obj("Rock");
		var tree = Obj("Tree");
		var hider = Obj("DebugHideObjectsOnStart", active: false);
		Add<DebugHideObjectsOnStart>(hider).objectsToHide = new[] { rock, tree };
		hider.SetActive(true);
		var tmp = Obj("TmpPrefabs", active: false);
		Add<DebugHideTmpPrefabGroup>(tmp);
		var kept = Obj("KeptPrefabs", active: false);
		Add<DebugHideTmpPrefabGroup>(kept).debugHideOnStart = false;
		tmp.SetActive(true);
		kept.SetActive(true);
		Assert.False(tmp.activeSelf);
		Assert.True(kept.activeSelf);
		Assert.True(rock.activeSelf);
		HeadlessHost.Step();
		Assert.False(rock.activeSelf);
		Assert.False(tree.activeSelf);
	}

	class ProgressCounter : MonoBehaviour {
		public int progress;
		void PuzzleDone(int value) { progress += value; }
	}

	static PuzzleLink Link(string name, int elements, ProgressCounter listener) {
		var go = Obj(name, active: false);
		var link = Add<PuzzleLink>(go);
		link.PuzzleElements = elements;
		link.listenerObject = new[] { listener.gameObject };
		link.funktionName = new[] { "PuzzleDone" };
		go.SetActive(true);
		return link;
	}

	[Fact]
	public void DebugEndingButtonsCompleteTheShipAndEndGameLinks() {
		var ship = Add<ProgressCounter>(Obj("BrokenShip"));
		var end = Add<ProgressCounter>(Obj("EndGame"));
		var tool = Obj("DebugTriggerEndingSequence", active: false);
		var trigger = Add<DebugTriggerEndingSequence>(tool);
		trigger.brokenShipPuzzleLink = Link("BrokenShipLink", 5, ship).transform;
		trigger.endGamePuzzleLink = Link("EndGameLink", 1, end).transform;
		tool.SetActive(true);
		Click("Trigger Fix Ship Sequence");
		Assert.Equal(1, ship.progress);
		Assert.Equal(0, end.progress);
		Click("Trigger Ending Sequence");
		Assert.Equal(1, end.progress);
	}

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
		Assert.Equal(new Vector3(30, 0, 40), rig.followTarget.position);
	}

	[Fact]
	public void DebugPlayerStartPosWarpsThePlayerToTheDebugStart() {
		var rig = PlayerRig.Build(Vector3.zero);
		var go = Obj("DebugPlayerStartPos", active: false);
		var start = Add<DebugPlayerStartPos>(go);
		start.navPlayerScript = rig.player;
		start.debugStartTransform = Obj("DebugStart", new Vector3(12, 0, -8)).transform;
		start.debugStartTransform.rotation = Quaternion.Euler(10, 180, 0);
		start.cameraGroup = Obj("CameraGroup", new Vector3(5, 5, 5)).transform;
		start.cameraObjectsGroup = Obj("CameraObjects", new Vector3(0, 3, 0)).transform;
		go.SetActive(true);
		Assert.False(start.debugStartTransform.gameObject.activeSelf);
		Assert.Same(start.cameraObjectsGroup, start.cameraGroup.parent);
		Assert.Equal(new Vector3(0, 3, 0), start.cameraGroup.position);
		HeadlessHost.Step(3);
		Assert.Equal(new Vector3(12, 0, -8), rig.playerObject.transform.position);
		Assert.Equal(Quaternion.Euler(0, 180, 0).eulerAngles, rig.playerObject.transform.eulerAngles);
		Assert.Equal(new Vector3(12, 0, -8), rig.gameCamera.transform.position);

		// Out of debug mode the player stays where the game put it.
		HeadlessHost.Reset(dataFolder);
		rig = PlayerRig.Build(Vector3.zero);
		go = Obj("DebugPlayerStartPos", active: false);
		start = Add<DebugPlayerStartPos>(go);
		start.navPlayerScript = rig.player;
		start.debugStartTransform = Obj("DebugStart", new Vector3(12, 0, -8)).transform;
		start.cameraGroup = Obj("CameraGroup").transform;
		start.cameraObjectsGroup = Obj("CameraObjects").transform;
		start.debugMode = false;
		go.SetActive(true);
		HeadlessHost.Step(3);
		Assert.Equal(Vector3.zero, rig.playerObject.transform.position);
	}

	[Fact]
	public void DebugCameraSpeedStepsBothSpeedsAndStepsOnFromTheDefault() {
		var rig = PlayerRig.Build(Vector3.zero);
		Add<DebugGameCameraRotationSpeed>(Obj("DebugGameCameraRotationSpeed")).gameCameraScript = rig.gameCamera;
		HeadlessHost.Step(2);
		Press(KeyCode.U);
		Click("SPEED UP (u)");
		Assert.Equal(16, rig.gameCamera.cameraRotationLerpSpeed);
		Assert.Equal(21, rig.gameCamera.cameraZoomLerpSpeed);
		Assert.Contains("Rotation speed = 16  Zoom speed = 21", HeadlessHost.DrawnGui);
		Press(KeyCode.N);
		Assert.Equal(15, rig.gameCamera.cameraRotationLerpSpeed);
		Assert.Equal(20, rig.gameCamera.cameraZoomLerpSpeed);
		Press(KeyCode.J);
		Assert.Equal(14.5f, rig.gameCamera.cameraRotationLerpSpeed);
		Assert.Equal(19.5f, rig.gameCamera.cameraZoomLerpSpeed);
		Press(KeyCode.Space);
		Click("SLOW DOWN (j)");
		Click("SLOW DOWN (j)");
		Assert.Equal(0.01f, rig.gameCamera.cameraRotationLerpSpeed);
		Assert.Equal(0.01f, rig.gameCamera.cameraZoomLerpSpeed);
	}

	/// <summary>The screenshot scripts write beside the data folder: its path less its last 12 characters.</summary>
	static string ScreenshotFolder(string sub) {
		string folder = Application.dataPath.Remove(Application.dataPath.Length - 12) + "Screenshots";
		Directory.CreateDirectory(folder + sub);
		return folder;
	}

	static Texture2D Png(string file) {
		var image = new Texture2D(1, 1, TextureFormat.RGB24, false);
		Assert.True(image.LoadImage(File.ReadAllBytes(file)));
		return image;
	}

	[Fact]
	public void SpaceGrabsAScreenshotWithTheGuiHidden() {
		string folder = ScreenshotFolder("");
		try {
			HeadlessHost.SetScreen(64, 36);
			var gui = Obj("GuiGroup");
			var grab = Add<GrabScreenshot>(Obj("GrabScreenshot"));
			grab.superSize = 2;
			grab.guiGroup = gui.transform;
			HeadlessHost.PressKey(KeyCode.Space);
			HeadlessHost.Step();
			Assert.False(gui.activeSelf);
			var files = Directory.GetFiles(folder, "Screenshot_*.png");
			Assert.Single(files);
			Assert.Equal(128, Png(files[0]).width);
			Assert.Equal(72, Png(files[0]).height);
			HeadlessHost.Step();
			Assert.True(gui.activeSelf);
			Assert.Contains("Press space to grab screenshot", HeadlessHost.DrawnGui);
		} finally {
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void SpaceGrabsAHighResScreenshotWithoutTheGuiLayer() {
		string folder = ScreenshotFolder("/HighRes");
		try {
			HeadlessHost.SetScreen(64, 36);
			var go = Obj("GrabCamera", active: false);
			var grab = Add<GrabHighResScreenshot>(go);
			grab.grabCamera = Add<Camera>(go);
			var guiLayer = Add<GUILayer>(go);
			grab.sizeMultiplyer = 3;
			go.SetActive(true);
			HeadlessHost.PressKey(KeyCode.Space);
			HeadlessHost.Step(2);
			var files = Directory.GetFiles(folder + "/HighRes", "screen_192x108_*.png");
			Assert.Single(files);
			Assert.Equal(192, Png(files[0]).width);
			Assert.Contains(files[0], Application.openedUrls);
			Assert.True(guiLayer.enabled);
			Assert.Null(grab.grabCamera.targetTexture);
		} finally {
			Directory.Delete(folder, true);
		}
	}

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

	[Fact]
	public void PromotionOrbitCameraTurnsWithTheArrowsAndPitchStaysInRange() {
		var go = Obj("Promotion", active: false);
		var orbit = Add<PromotionOrbitCamera>(go);
		orbit.orbitGroup = Obj("OrbitGroup", parent: go.transform).transform;
		orbit.orbitGroup.localRotation = Quaternion.Euler(20, 10, 0);
		orbit.hideRenderers = new[] { Add<Renderer>(Obj("Hud")) };
		go.SetActive(true);
		HeadlessHost.Step();
		Assert.False(orbit.hideRenderers[0].enabled);
		Assert.Equal(Quaternion.Euler(20, 10, 0).eulerAngles, orbit.orbitGroup.localEulerAngles);

		HeadlessHost.PressKey(KeyCode.RightArrow);
		HeadlessHost.PressKey(KeyCode.UpArrow);
		HeadlessHost.Run(0.5f);
		HeadlessHost.ReleaseKey(KeyCode.RightArrow);
		HeadlessHost.ReleaseKey(KeyCode.UpArrow);
		HeadlessHost.Run(0.2f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(65, 70, 0), orbit.orbitGroup.localRotation) < 0.5f);
		HeadlessHost.PressKey(KeyCode.UpArrow);
		HeadlessHost.Run(1);
		Assert.True(Quaternion.Angle(Quaternion.Euler(90, 70, 0), orbit.orbitGroup.localRotation) < 0.5f);
		HeadlessHost.ReleaseKey(KeyCode.UpArrow);
		HeadlessHost.PressKey(KeyCode.DownArrow);
		HeadlessHost.PressKey(KeyCode.LeftArrow);
		HeadlessHost.Run(2);
		HeadlessHost.ReleaseKey(KeyCode.LeftArrow);
		HeadlessHost.Run(0.2f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, -170, 0), orbit.orbitGroup.localRotation) < 0.5f);
	}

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

	static Camera TopCamera() {
		var go = Obj("MainCamera", new Vector3(0, 20, 0));
		go.tag = "MainCamera";
		go.transform.rotation = Quaternion.Euler(90, 0, 0);
		var camera = Add<Camera>(go);
		camera.orthographic = true;
		camera.orthographicSize = 20;
		return camera;
	}

	[Fact]
	public void PlayerNavigationMovesToWhereTheMouseOrATouchHits() {
		var camera = TopCamera();
		Body("Ground", "Untagged", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
		var walker = Add<PlayerNavigation>(Obj("Walker"));
		HeadlessHost.MousePosition = camera.WorldToScreenPoint(new Vector3(3, 0, 4));
		HeadlessHost.Step();
		Assert.Equal(Vector3.zero, walker.transform.position);
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		Assert.True(Vector3.Distance(new Vector3(3, 0, 4), walker.transform.position) < 0.01f);
		HeadlessHost.ReleaseMouse(0);
		HeadlessHost.SetTouches((0, TouchPhase.Began, (Vector2)camera.WorldToScreenPoint(new Vector3(-6, 0, 2))));
		HeadlessHost.Step();
		Assert.True(Vector3.Distance(new Vector3(-6, 0, 2), walker.transform.position) < 0.01f);
	}

	[Fact]
	public void MoveObjectOnPressThrowsTheClickedObjectToARandomSpot() {
		var camera = TopCamera();
		Add<MoveObjectOnPress>(Obj("Mover"));
		var cube = Body("Cube", "Untagged", new Vector3(10, 0, 10));
		HeadlessHost.MousePosition = camera.WorldToScreenPoint(new Vector3(-10, 0, -10));
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		HeadlessHost.ReleaseMouse(0);
		HeadlessHost.Step();
		Assert.Equal(new Vector3(10, 0, 10), cube.transform.position);

		HeadlessHost.MousePosition = camera.WorldToScreenPoint(new Vector3(10, 0, 10));
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		var p = cube.transform.position;
		Assert.InRange(p.x, -2f, 2f);
		Assert.InRange(p.y, -3f, 3f);
		Assert.Equal(0, p.z);
		Assert.NotEqual(Quaternion.identity, cube.transform.rotation);
	}
}
