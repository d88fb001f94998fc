// The start: plays the host's part for the splash scene and the start menu, then prints what the player sees.
// Usage: dotnet run --project example [english|japanese|swedish|korean]
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds both scenes in code, registers them with the host by name, runs the splash until the
/// start menu is loaded, then prints the menu texts and the applied settings. It returns 0 on
/// success, 1 if the menu never loads within the run, and 2 on a bad argument.
/// </summary>
static class Program {

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// worldPositionStays is false, so the label keeps its local position, rotation and scale under
	/// the parent.
	/// </summary>
	static Text Label(string name, Transform parent) {
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<Text>();
	}

	// The splash scene, wired as the scene file would wire it; the root is activated once wired, so Awake sees the fields.
	internal static void BuildSplash() {
		var root = new GameObject("Splash");
		root.SetActive(false);
		var cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.SetParent(root.transform, false);
		var camera = Add<Camera>(cameraObject);
		var fade = Add<CameraFade>(cameraObject);
		fade.fadeGUI = Add<GUITexture>(new GameObject("FadeOverlay"));
		fade.fadeGUI.transform.SetParent(root.transform, false);
		// Fully transparent to start: CameraFade lerps from the overlay's current alpha, so the
		// first fade begins here.
		fade.fadeGUI.color = new Color(0, 0, 0, 0);

		var menu = Add<CompanyLogosMenu>(root);
		menu.sceneCamera = camera;
		menu.cameraFadeScript = fade;
		menu.devCanvasGroup = Add<CanvasGroup>(new GameObject("DeveloperLogo"));
		menu.pubCanvasGroup = Add<CanvasGroup>(new GameObject("PublisherLogo"));
		menu.devBgColor = new Color(0.1f, 0.1f, 0.1f);
		menu.pubBgColor = Color.white;
		menu.publisherLogo = Add<RawImage>(new GameObject("PublisherLogoImage"));
		menu.publishedText = Label("PublishedText", root.transform);
		menu.collaborationText = Label("CollaborationText", root.transform);
		root.SetActive(true);
	}

	internal static void BuildStartMenu(TranslateStartMenuText.Language language) {
		var root = new GameObject("StartMenu");
		root.SetActive(false);
		Add<TargetFPS>(root);
		// The stored settings (GameSettings.txt in the data folder) are applied at start; the language manager is kept.
		Add<AudioMixerManager>(root).audioMixer = HeadlessHost.Mixer("Mixer");
		Add<LoadStoredGraphicsSettings>(root);
		Add<LoadStoredSoundSettings>(root);
		Add<LoadStoredLanguageSettings>(root);
		Add<KeepLanguageManagerBetweenScenes>(root);
		var version = Add<UiVersionNumber>(root);
		version.text = Label("Version", root.transform);

		var translate = Add<TranslateStartMenuText>(root);
		// Set while the root is still inactive, so the language is in place before the component
		// first runs.
		translate.currentLanguage = language;
		translate.selectFile_text = Label("SelectFile", root.transform);
		translate.deleteFile_text = Label("DeleteFile", root.transform);
		translate.continue_text = Label("Continue", root.transform);
		translate.newGame_text = Label("NewGame", root.transform);
		translate.delete_text = Label("Delete", root.transform);
		translate.cancelDelete_text = Label("CancelDelete", root.transform);
		translate.empty1_text = Label("Empty1", root.transform);
		translate.empty2_text = Label("Empty2", root.transform);
		translate.empty3_text = Label("Empty3", root.transform);
		translate.languageData = new[] {
			Entry(TranslateStartMenuText.Language.english, "SELECT FILE", "DELETE FILE", "CONTINUE", "NEW GAME", "DELETE", "CANCEL", "EMPTY"),
			Entry(TranslateStartMenuText.Language.japanese, "ファイル選択", "ファイル削除", "つづける", "はじめから", "削除", "キャンセル", "空き"),
			Entry(TranslateStartMenuText.Language.swedish, "VÄLJ FIL", "RADERA FIL", "FORTSÄTT", "NYTT SPEL", "RADERA", "AVBRYT", "TOM"),
			Entry(TranslateStartMenuText.Language.korean, "파일 선택", "파일 삭제", "계속하기", "새 게임", "삭제", "취소", "비어 있음"),
		};
		root.SetActive(true);
	}

	/// <summary>
	/// The texts are taken by position in the field order shown. Fewer than seven strings throws
	/// IndexOutOfRangeException.
	/// </summary>
	static TranslateStartMenuText.LanguageData Entry(TranslateStartMenuText.Language language, params string[] texts) {
		return new TranslateStartMenuText.LanguageData { language = language, selectFile_text = texts[0], deleteFile_text = texts[1],
			continue_text = texts[2], newGame_text = texts[3], delete_text = texts[4], cancelDelete_text = texts[5], empty_text = texts[6] };
	}

	static int Main(string[] args) {
		// UTF-8 output lets the Japanese, Swedish and Korean texts print correctly.
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		var language = TranslateStartMenuText.Language.english;
		// Parsing ignores case, so "Swedish" works, and TryParse also accepts numeric strings such
		// as "2". With no argument the language stays English.
		if (args.Length > 0 && !Enum.TryParse(args[0], true, out language)) {
			Console.Error.WriteLine("usage: Example [english|japanese|swedish|korean]");
			return 2;
		}
		HeadlessHost.Reset();
		HeadlessHost.RegisterScene("Splash", BuildSplash);
		// The lambda captures language, so the start menu is built in the chosen language whenever
		// the host loads it.
		HeadlessHost.RegisterScene("StartMenu", () => BuildStartMenu(language));
		HeadlessHost.LoadScene("Splash");

		// First() throws InvalidOperationException if the splash scene holds no CompanyLogosMenu.
		var splash = UnityEngine.Object.FindObjectsOfType<CompanyLogosMenu>().First();
		// The -1 starting values make the first call print. After that, a line is written only
		// when a rounded alpha changes.
		float lastDev = -1, lastPub = -1, lastOverlay = -1;
		bool started = HeadlessHost.RunUntil(() => {
			// Unity's object test is false once the component is destroyed, so nothing is read
			// from it after that.
			if (splash) {
				float dev = Round(splash.devCanvasGroup.alpha), pub = Round(splash.pubCanvasGroup.alpha), overlay = Round(splash.cameraFadeScript.fadeGUI.color.a);
				if (dev != lastDev || pub != lastPub || overlay != lastOverlay) Console.WriteLine($"t={Time.time:0.00}s developer logo {dev:0.0}, publisher logo {pub:0.0}, black overlay {overlay:0.0}");
				lastDev = dev; lastPub = pub; lastOverlay = overlay;
			}
			return HeadlessHost.LoadedScenes.Contains("StartMenu");
		}, 30f);
		if (!started) { Console.WriteLine("the start menu never came up"); return 1; }

		// One more step gives the start menu's components a frame before their texts are read.
		HeadlessHost.Step();
		Console.WriteLine($"t={Time.time:0.00}s start menu up ({language}):");
		foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>()) Console.WriteLine($"  {text.name}: {text.text}");
		// A second of run time lets the stored settings be applied before they are printed.
		HeadlessHost.Run(1f);
		float music, fx;
		var mixer = AudioMixerManager.instance.audioMixer;
		// GetFloat returns decibels, which the line below prints with no decimals.
		mixer.GetFloat("masterMusicVolume", out music);
		mixer.GetFloat("masterFxVolume", out fx);
		Console.WriteLine($"t={Time.time:0.00}s settings applied: resolution {Screen.width} x {Screen.height}{(Screen.fullScreen ? " fullscreen" : "")}, " +
			$"anti-aliasing {QualitySettings.antiAliasing}, vSync {QualitySettings.vSyncCount}, music {music:0} dB, fx {fx:0} dB, " +
			$"language {SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode}");
		return 0;
	}

	/// <summary>
	/// Snaps alpha to the nearest 0.5 so that small per-frame changes don't print. For example, 0.3
	/// doubles to 0.6, rounds to 1 and gives 0.5; 0.2 doubles to 0.4, rounds to 0 and gives 0; 0.25
	/// doubles to 0.5, rounds away from zero to 1 and gives 0.5.
	/// </summary>
	static float Round(float alpha) { return (float)Math.Round(alpha * 2, MidpointRounding.AwayFromZero) / 2f; }
}
