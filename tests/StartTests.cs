using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Splash to start menu and start-menu labels, through the start's own scene builders.</summary>
public class StartTests : GameTest {

	// Reads the overlay after each frame's scripts and coroutines, the last time in the frame that loads the next scene.
	class OverlayProbe : MonoBehaviour {
		public static float alpha;
		void LateUpdate() { alpha = GetComponent<GUITexture>().color.a; }
	}

	// Runs the splash until "StartMenu" loads; returns the load time and the overlay's alpha in the splash's last frame.
	static (float time, float overlay) RunSplash(bool pressKeys) {
		HeadlessHost.RegisterScene("Splash", Program.BuildSplash);
		HeadlessHost.RegisterScene("StartMenu", () => Program.BuildStartMenu(TranslateStartMenuText.Language.english));
		HeadlessHost.LoadScene("Splash");
		Object.FindObjectsOfType<CameraFade>().Single().fadeGUI.gameObject.AddComponent<OverlayProbe>();
		int frame = 0;
		Assert.True(HeadlessHost.RunUntil(() => {
			if (pressKeys && frame++ % 2 == 0) HeadlessHost.PressKey(KeyCode.Space); else HeadlessHost.ReleaseKey(KeyCode.Space);
			return HeadlessHost.LoadedScenes.Contains("StartMenu");
		}, 20f));
		return (Time.time, OverlayProbe.alpha);
	}

	[Fact]
	public void SplashFadesToBlackAndLoadsTheStartMenuByItsTimers() {
		var (time, overlay) = RunSplash(false);
		Assert.True(overlay == 1f, "overlay " + overlay);
		Assert.InRange(time, 5f, 8f);
		Assert.Empty(Object.FindObjectsOfType<CompanyLogosMenu>());
		Assert.Equal("NEW GAME", Object.FindObjectsOfType<Text>().Single(t => t.name == "NewGame").text);
	}

	[Fact]
	public void KeyPressesSkipTheLogosSooner() {
		float byTimers = RunSplash(false).time;
		HeadlessHost.Reset(dataFolder);
		var (time, overlay) = RunSplash(true);
		Assert.True(overlay == 1f, "overlay " + overlay);
		Assert.True(time < byTimers - 0.5f, "with keys " + time + " s, by timers " + byTimers + " s");
	}

	static string Label(string name) { return Object.FindObjectsOfType<Text>().Single(t => t.name == name).text; }

	[Fact]
	public void StartMenuLabelsComeFromTheChosenLanguageElseTheFirstEntry() {
		Program.BuildStartMenu(TranslateStartMenuText.Language.swedish);
		Assert.Equal("NYTT SPEL", Label("NewGame"));
		Assert.Equal("TOM", Label("Empty3"));

		// A language with no entry falls back to the first entry.
		HeadlessHost.Reset(dataFolder);
		Program.BuildStartMenu((TranslateStartMenuText.Language)7);
		Assert.Equal("SELECT FILE", Label("SelectFile"));
	}
}
