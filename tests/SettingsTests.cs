/*
 * Covers settings from storage to screen. StartScene assembles the start menu's loaders under a
 * chosen device language. SettingsMenu builds the menu that tests drive by mouse clicks or
 * ButtonPressed messages, and after ApplySettings a reset and a second StartScene read the saved
 * values back. Other tests set the device type or screen size on HeadlessHost to check platform
 * layout and screen-anchored GUI, or click the debug language buttons.
 */
using System;
using System.Globalization;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Stored settings at start, settings menu, platform layout, debug language buttons.</summary>
public class SettingsTests : GameTest {

	// Runs start with the device's UI language set to culture (the host's part), then puts the host's back.
	static void OnDevice(string culture, Action start) {
		var was = CultureInfo.CurrentUICulture;
		CultureInfo.CurrentUICulture = new CultureInfo(culture);
		// The finally puts the host culture back even if start throws, so later tests see the
		// original culture.
		try { start(); } finally { CultureInfo.CurrentUICulture = was; }
	}

	static string Language() { return LanguageManager.Instance.CurrentlyLoadedCulture.languageCode; }

	/// <summary>
	/// Reads an exposed mixer parameter in decibels; GetFloat's success result is dropped.
	/// </summary>
	static float Db(AudioMixer mixer, string channel) { float db; mixer.GetFloat(channel, out db); return db; }

	// The start menu's settings objects as its scene holds them; its Starts have run and the fades are done.
	static AudioMixer StartScene(string device = "en-US") {
		// The root stays inactive until OnDevice switches it on and steps once, so every component
		// starts under the chosen culture.
		var go = Obj("StartMenu", active: false);
		var mixer = HeadlessHost.Mixer("Mixer");
		Add<AudioMixerManager>(go).audioMixer = mixer;
		Add<LoadStoredGraphicsSettings>(go);
		Add<LoadStoredSoundSettings>(go);
		Add<LoadStoredLanguageSettings>(go);
		Add<KeepLanguageManagerBetweenScenes>(go);
		Add<TargetFPS>(go);
		Add<PrintPersistentDataPath>(go);
		Add<UiVersionNumber>(go).text = HeadlessHost.CreateUI<Text>("Version", go.transform);
		OnDevice(device, () => { go.SetActive(true); HeadlessHost.Step(); });
		HeadlessHost.Run(1);
		return mixer;
	}

	[Fact]
	public void NothingSavedLeavesTheDefaultsAndTheDeviceLanguageStaysOverSceneLoads() {
		var mixer = StartScene("sv-SE");
		Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
		Assert.Equal((0, 1), (QualitySettings.antiAliasing, QualitySettings.vSyncCount));
		Assert.Equal(0f, Db(mixer, "masterMusicVolume"));
		Assert.False(AudioMixerManager.instance.muteMusic);
		Assert.Equal(60, Application.frameRate);
		Assert.Equal("v1.0", UnityEngine.Object.FindObjectsOfType<UiVersionNumber>()[0].text.text);
		Assert.Contains(Application.persistentDataPath, HeadlessHost.DrawnGui);
		Assert.Equal("sv", Language());

		// The language picked at start must survive loading the World scene.
		SceneManager.LoadScene("World");
		HeadlessHost.Step(2);
		Assert.Equal("sv", Language());
	}

	/// <summary>
	/// Adds T on a fresh object under the device culture and steps once so it can pick a language,
	/// then returns the loaded language code.
	/// </summary>
	static string LanguageAtStart<T>(string device) where T : MonoBehaviour {
		OnDevice(device, () => { Add<T>(Obj(typeof(T).Name)); HeadlessHost.Step(); });
		return Language();
	}

	[Fact]
	public void LanguageAtStartIsTheSavedOneElseTheDevicesIfSupportedElseEnglish() {
		Assert.Equal("ko", LanguageAtStart<LoadStoredLanguageSettings>("ko-KR"));
		Assert.Equal("en", LanguageAtStart<LoadStoredLanguageSettings>("fr-FR"));
		Assert.Equal("ko", LanguageAtStart<SetLanguageToSystemLanguage>("ko-KR"));
		Assert.Equal("en", LanguageAtStart<SetLanguageToSystemLanguage>("fr-FR"));
		ES2.Save("ja", "GameSettings.txt?tag=Settings_currentLanguageCode");
		Assert.Equal("ja", LanguageAtStart<LoadStoredLanguageSettings>("ko-KR"));
	}

	// The settings menu of the start menu: tabs, step buttons and toggles, and the language tab with its template button.
	static SettingsMenuGUI SettingsMenu() {
		var camera = Add<Camera>(Obj("GUICamera"));
		// The camera is orthographic; Click turns a button's world position into a screen point
		// through it.
		camera.orthographic = true;
		var root = Obj("SettingsMenu", active: false);
		var menu = Add<SettingsMenuGUI>(root);
		var active = Add<SettingsMenuActiveButtons>(root);
		active.settingsMenuGUIScript = menu;
		Transform Part(string name, Transform parent = null) { return Obj(name, parent: parent ?? root.transform).transform; }
		Renderer Highlight(string name) { return Add<Renderer>(Part(name).gameObject); }
		Text Label(string name, Transform parent) { return HeadlessHost.CreateUI<Text>(name, parent); }
		// Each button gets a collider for the mouse to hit and sends its own name as the message
		// to the receiver. For the step buttons the receiver is the menu root.
		MessageButtonBehavior Button(string message, Vector3 at, Transform parent, GameObject receiver) {
			var go = Obj(message, at, parent);
			Add<BoxCollider>(go).size = new Vector3(1.5f, 0.6f, 0.2f);
			var button = Add<MessageButtonBehavior>(go);
			button.GUICamera = camera;
			button.sentMessage = message;
			button.receiverObject = receiver;
			return button;
		}
		menu.videoSettingsGroup = Part("Video");
		menu.videoSettingsUiGroup = Part("VideoUi");
		menu.videoSettingsButtonHighlight = Highlight("VideoTab");
		menu.audioSettingsGroup = Part("Audio");
		menu.audioSettingsUiGroup = Part("AudioUi");
		menu.audioSettingsButtonHighlight = Highlight("AudioTab");
		menu.languageSettingsGroup = Part("Language");
		menu.languageSettingsUiGroup = Part("LanguageUi");
		menu.languageSettingsButtonHighlight = Highlight("LanguageTab");
		// Only the video tab starts open. The audio and language groups are switched off before
		// the menu activates.
		foreach (var group in new[] { "Audio", "AudioUi", "Language", "LanguageUi" }) root.transform.FindChild(group).gameObject.SetActive(false);

		menu.resUiText = Label("Resolution", menu.videoSettingsUiGroup);
		menu.aaUiText = Label("AntiAliasing", menu.videoSettingsUiGroup);
		menu.aaDisabledText = Label("AntiAliasingOff", menu.videoSettingsUiGroup);
		// The AA steps are 0, 2, 4 and 8. The menu starts at 0 with the AA down button disabled,
		// and two AaUp presses reach 4.
		menu.aaValues = new[] { 0, 2, 4, 8 };
		// Each tuple holds a name and an x and y. Up buttons sit at x 5 and down buttons at -5,
		// resolution on row 3.5 and AA on 2.5, all 10 units in front of the camera.
		var steps = new[] { ("ResUp", 5f, 3.5f), ("ResDown", -5f, 3.5f), ("AaUp", 5f, 2.5f), ("AaDown", -5f, 2.5f) }
			.Select(s => Button(s.Item1, new Vector3(s.Item2, s.Item3, 10), menu.videoSettingsGroup, root)).ToArray();
		menu.resUpButton = steps[0].transform;
		menu.resDownButton = steps[1].transform;
		active.resButtonUpCollider = steps[0].GetComponent<Collider>();
		active.resButtonDownCollider = steps[1].GetComponent<Collider>();
		active.aaButtonUpCollider = steps[2].GetComponent<Collider>();
		active.aaButtonDownCollider = steps[3].GetComponent<Collider>();
		active.resButtonUpRenderer = Add<Renderer>(steps[0].gameObject);
		active.resButtonDownRenderer = Add<Renderer>(steps[1].gameObject);
		active.aaButtonUpRenderer = Add<Renderer>(steps[2].gameObject);
		active.aaButtonDownRenderer = Add<Renderer>(steps[3].gameObject);
		menu.fullscreenToggleArt = Part("FullscreenOn");
		menu.vSyncToggleArt = Part("VSyncOn");
		menu.musicToggleArt = Part("MusicOn");
		menu.soundFxToggleArt = Part("SoundFxOn");

		var language = Add<SettingsLanguageMenuGUI>(menu.languageSettingsGroup.gameObject);
		menu.languageMenuScript = language;
		language.settingsMenuScript = menu;
		language.uiTextGroup = menu.languageSettingsUiGroup;
		language.tmlLanguageUiText = Label("LanguageName", language.uiTextGroup);
		// The template button carries the AnimationGroup/ArtGroup/SelectedDot path that the test
		// looks up later. It is parented to the language group, where the language buttons are
		// found once the tab opens.
		language.tmpButtonScript = Button("LanguageButton", new Vector3(2, 1, 10), language.transform, language.gameObject);
		Part("SelectedDot", Part("ArtGroup", Part("AnimationGroup", language.tmpButtonScript.transform)));
		root.SetActive(true);
		return menu;
	}

	// The player clicks a GUI button with the mouse.
	static void Click(Transform button) {
		// Moves the mouse to the button's screen point on its own camera and presses for one
		// frame. After the release, two more frames let the click be handled.
		HeadlessHost.MousePosition = button.GetComponent<MessageButtonBehavior>().GUICamera.WorldToScreenPoint(button.position);
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		HeadlessHost.ReleaseMouse(0);
		HeadlessHost.Step(2);
	}

	// What a menu button sends, one a frame.
	static void Press(SettingsMenuGUI menu, params string[] messages) {
		// Steps one frame per message so each change is processed before the next.
		foreach (var message in messages) { menu.SendMessage("ButtonPressed", message); HeadlessHost.Step(); }
	}

	static MessageButtonBehavior[] LanguageButtons(SettingsMenuGUI menu) {
		// Counts only buttons directly under the language group, which leaves out the step buttons
		// in the video group.
		return UnityEngine.Object.FindObjectsOfType<MessageButtonBehavior>().Where(b => b.transform.parent == menu.languageSettingsGroup).ToArray();
	}

	[Fact]
	public void SettingsMenuChangesAreSavedAndAppliedAndTheNextStartReadsThemBack() {
		StartScene();
		var menu = SettingsMenu();
		var active = menu.GetComponent<SettingsMenuActiveButtons>();
		// LoadActiveSettings fills the menu from the current settings. At 1280x720 with AA 0, the
		// AA down button is faded to 0.2 alpha and its collider is off.
		menu.LoadActiveSettings();
		HeadlessHost.Step();
		Assert.Equal("1280 x 720", menu.resUiText.text);
		Assert.True(menu.aaDisabledText.enabled);
		Assert.False(active.aaButtonDownCollider.enabled);
		Assert.Equal(0.2f, active.aaButtonDownRenderer.material.GetFloat("_AlphaFade"));
		Assert.True(active.resButtonDownCollider.enabled);

		// Two resolution steps up from 1280x720 reach 1920x1080, the top step, where the up button
		// is disabled and faded.
		Click(menu.resUpButton);
		Click(menu.resUpButton);
		Assert.Equal("1920 x 1080", menu.resUiText.text);
		Assert.False(active.resButtonUpCollider.enabled);
		Assert.Equal(0.2f, active.resButtonUpRenderer.material.GetFloat("_AlphaFade"));
		// Fullscreen turns on, while vSync and music toggle off from their defaults.
		Press(menu, "AaUp", "AaUp", "Fullscreen", "vSync", "ToggleMusic");
		Assert.Equal("4 x", menu.aaUiText.text);
		Assert.Equal(1f, active.aaButtonDownRenderer.material.GetFloat("_AlphaFade"));
		Assert.True(menu.fullscreenToggleArt.gameObject.activeSelf);
		Assert.False(menu.vSyncToggleArt.gameObject.activeSelf || menu.musicToggleArt.gameObject.activeSelf);

		Press(menu, "LanguageSettings");
		Assert.False(menu.videoSettingsGroup.gameObject.activeSelf);
		Assert.True(menu.languageSettingsGroup.gameObject.activeSelf && menu.languageSettingsButtonHighlight.enabled);
		var buttons = LanguageButtons(menu);
		Assert.Equal(new[] { "en", "ja", "sv", "ko" }, buttons.Select(b => b.sentMessage));
		Assert.Equal(new[] { "English", "日本語", "Svenska", "한국어" },
			UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.transform.parent == menu.languageSettingsUiGroup).Select(t => t.text));
		Func<string[]> dotted = () => buttons.Where(b => b.transform.FindChild("AnimationGroup/ArtGroup/SelectedDot").gameObject.activeSelf).Select(b => b.sentMessage).ToArray();
		Assert.Equal(new[] { "en" }, dotted());
		// Clicking the third button, Swedish, moves the dot, but the loaded language stays English
		// until ApplySettings.
		Click(buttons[2].transform);
		Assert.Equal(new[] { "sv" }, dotted());
		Assert.Equal("en", Language());

		Press(menu, "ApplySettings");
		HeadlessHost.Run(1);
		Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
		Assert.Equal((4, 0), (QualitySettings.antiAliasing, QualitySettings.vSyncCount));
		Assert.True(AudioMixerManager.instance.muteMusic);
		Assert.Equal("sv", Language());

		// The new run's start scene reads back the saved resolution, AA and vsync, music muted at
		// -80 dB, and Swedish. Sound effects stay at 0 dB.
		HeadlessHost.Reset(dataFolder);
		var mixer = StartScene();
		Assert.Equal((1920, 1080), (Screen.width, Screen.height));
		Assert.Equal((4, 0), (QualitySettings.antiAliasing, QualitySettings.vSyncCount));
		Assert.Equal(-80f, Db(mixer, "masterMusicVolume"));
		Assert.Equal(0f, Db(mixer, "masterFxVolume"));
		Assert.True(AudioMixerManager.instance.muteMusic);
		Assert.Equal("sv", Language());
	}

	[Fact]
	public void DesktopHidesTouchControlsAndHandheldEnlargesTheItemButton() {
		Add<Camera>(Obj("Main Camera")).tag = "MainCamera";
		// Builds the in-game GUI for the chosen device type with every part filled before
		// activation, so the platform adjustment sees them all.
		InGameGuiPlatformAdjustments Gui(DeviceType device) {
			HeadlessHost.DeviceType = device;
			var root = Obj("InGameGUI", active: false);
			var gui = Add<InGameGuiPlatformAdjustments>(root);
			gui.GUISwipeLine = Obj("SwipeLine", parent: root.transform);
			Add<DeviceManager>(root).GUISwipeLine = gui.GUISwipeLine;
			gui.iosZoomButtonGroup = Obj("ZoomButtons", parent: root.transform).transform;
			gui.itemsPopupArt = Obj("ItemsPopup", new Vector3(4, -3, 1), root.transform).transform;
			gui.itemButton = Obj("ItemButton", new Vector3(6, -3, 1), root.transform).transform;
			Add<BoxCollider>(gui.itemButton.gameObject);
			gui.itemButtonHighlight = Obj("ItemHighlight", parent: root.transform).transform;
			gui.itemButtonArtGroup = Obj("ItemArt", parent: root.transform).transform;
			root.SetActive(true);
			return gui;
		}
		var desktop = Gui(DeviceType.Desktop);
		Assert.False(desktop.GUISwipeLine.activeSelf || desktop.iosZoomButtonGroup.gameObject.activeSelf);
		Assert.True(desktop.itemButtonArtGroup.gameObject.activeSelf && desktop.itemButton.GetComponent<BoxCollider>().enabled);

		// A portrait 720x1280 screen is set before the handheld build.
		HeadlessHost.SetScreen(720, 1280);
		var handheld = Gui(DeviceType.Handheld);
		Assert.True(handheld.GUISwipeLine.activeSelf && handheld.iosZoomButtonGroup.gameObject.activeSelf);
		// On handheld the swipe line is scaled to 5 in x and the box collider gives way to a
		// trigger capsule of radius 0.9 and height 5. The item button moves from (6, -3, 1) to (4,
		// 2, 1), with its highlight at z -1.
		Assert.Equal(5, handheld.GUISwipeLine.transform.localScale.x);
		Assert.False(handheld.itemButtonArtGroup.gameObject.activeSelf || handheld.itemButton.GetComponent<BoxCollider>().enabled);
		var capsule = handheld.itemButton.GetComponent<CapsuleCollider>();
		Assert.True(capsule.isTrigger && capsule.radius == 0.9f && capsule.height == 5);
		Assert.Equal(new Vector3(4, 2, 1), handheld.itemButton.localPosition);
		Assert.Equal(new Vector3(4, 2, -1), handheld.itemButtonHighlight.localPosition);
	}

	[Fact]
	public void GuiStaysPinnedToItsScreenAnchorWhenTheScreenChanges() {
		var camera = Add<Camera>(Obj("GUICamera"));
		camera.orthographic = true;
		ScreenRelativeGUIPosition Pin(ScreenRelativeGUIPosition.RelativeTo anchor, ScreenRelativeGUIPosition.Units units, Vector2 offset, bool updateY = true) {
			var go = Obj(anchor.ToString(), new Vector3(0, 3, 10), active: false);
			var pin = Add<ScreenRelativeGUIPosition>(go);
			pin.objectsCamera = camera;
			pin.relativeTo = anchor;
			pin.units = units;
			pin.objectOffset = offset;
			pin.updateYPos = updateY;
			go.SetActive(true);
			return pin;
		}
		var corner = Pin(ScreenRelativeGUIPosition.RelativeTo.TopRight, ScreenRelativeGUIPosition.Units.Percentage, new Vector2(-0.1f, -0.2f));
		var side = Pin(ScreenRelativeGUIPosition.RelativeTo.BottomLeft, ScreenRelativeGUIPosition.Units.WorldUnits, new Vector2(1, 1), false);
		// The corner pin must sit at 95% of the width and 90% of the height on screen. The side
		// pin's x is 1 - 5·width/height: at 1280x720 that is 1 - 8.889 = -7.889, and at 720x1280
		// it is 1 - 2.8125 = -1.8125.
		Action<float, float> pinned = (width, height) => {
			var screen = camera.WorldToScreenPoint(corner.transform.position);
			Assert.Equal(width * 0.95f, screen.x, 2);
			Assert.Equal(height * 0.9f, screen.y, 2);
			Assert.Equal(1 - 5 * width / height, side.transform.position.x, 3);
		};
		pinned(1280, 720);
		// The side pin was built with updateYPos off, so its y stays at the 3 it was placed at,
		// before and after the screen change.
		Assert.Equal(3f, side.transform.position.y, 3);

		HeadlessHost.SetScreen(720, 1280);
		// Sixty frames run before the pins are checked again on the portrait screen.
		HeadlessHost.Step(60);
		pinned(720, 1280);
		Assert.Equal(3f, side.transform.position.y, 3);
	}

	[Fact]
	public void DebugLanguageButtonsChangeTheLanguage() {
		Add<DebugChangeLocalizationLanguage>(Obj("DebugLanguage"));
		HeadlessHost.Step();
		// DrawnGui lists drawn labels in order, and the four language buttons follow the first
		// three entries.
		Assert.Equal(new[] { "English", "Japanese", "Swedish", "Korean" }, HeadlessHost.DrawnGui.Skip(3).Take(4));
		HeadlessHost.ClickButton("Korean");
		HeadlessHost.Step();
		Assert.Equal("ko", Language());
		Assert.Contains("Current Language is: Korean", HeadlessHost.DrawnGui);
	}
}
