using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J08 (in-game menus), J09 (world start and crash intro), J10 (ship repair, fly-away and credits).</summary>
public class StoryTests : GameTest {

	static float Db(PlayerRig rig) { float db; rig.mixer.GetFloat("masterMusicVolume", out db); return db; }
	static bool Shown(Transform screen) { return screen.gameObject.activeSelf; }

	[Fact]
	public void MenuButtonsOpenAndCloseTheQuitAndSaveScreensStoppingThePlayerAndDuckingTheMusic() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.AddMenus();
		var gui = rig.inGameGui;
		HeadlessHost.Step(2);
		rig.Click(new Vector3(0, 0, 20));
		HeadlessHost.Run(0.5f);
		rig.PressButton("quit");
		Assert.True(Shown(gui.quitConfirmScreen) && Shown(gui.quitConfirmUiGroup) && Shown(gui.gameCameraInputBlocker));
		Assert.False(Shown(gui.saveConfirmScreen) || Shown(gui.ingameButtons) || Shown(gui.swipeCatcherGroup));
		Assert.True(rig.agent.isStopped);
		var stoppedAt = rig.playerObject.transform.position;
		HeadlessHost.Run(0.6f);
		Assert.Equal(stoppedAt, rig.playerObject.transform.position);
		Assert.Equal(-0.915f, Db(rig), 2);

		// The blocker behind the buttons keeps a click from reaching the world.
		rig.Click(new Vector3(10, 0, 0));
		Assert.Equal(0, rig.followTarget.position.x);

		rig.PressButton("DoNotQuit");
		Assert.False(Shown(gui.quitConfirmScreen) || Shown(gui.quitConfirmUiGroup) || Shown(gui.gameCameraInputBlocker));
		Assert.True(Shown(gui.ingameButtons) && Shown(gui.swipeCatcherGroup));
		Assert.True(HeadlessHost.RunUntil(() => rig.playerObject.transform.position.z > 19.9f, 8));
		Assert.Equal(0f, Db(rig));

		// A save button opens the save screen as it was before a save; its cancel button closes it.
		gui.ShowConfirmSaveScreen();
		Assert.True(Shown(gui.saveConfirmScreen) && Shown(gui.saveConfirmUiGroup) && Shown(gui.confirmSaveButton) && Shown(gui.saveUiText));
		Assert.False(Shown(gui.saveDoneButton) || Shown(gui.saveDoneUiText) || Shown(gui.quitConfirmScreen));
		rig.PressButton("DoNotSave");
		Assert.False(Shown(gui.saveConfirmScreen) || Shown(gui.saveConfirmUiGroup));
	}

	[Fact]
	public void DoQuitFadesMusicAndScreenThenLoadsTheStartMenu() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.AddMenus();
		HeadlessHost.RegisterScene("StartMenu", () => Program.BuildStartMenu(TranslateStartMenuText.Language.english));
		HeadlessHost.Step(2);
		rig.PressButton("quit");
		rig.PressButton("DoQuit");
		float quitAt = Time.time;
		// A second press during the fade is ignored.
		rig.PressButton("DoNotQuit");
		Assert.Contains("button input not allowed!", HeadlessHost.Log);
		HeadlessHost.Run(0.45f);
		Assert.InRange(rig.cameraFade.fadeGUI.color.a, 0.3f, 0.7f);
		Assert.InRange(Db(rig), -12f, -2f);
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.LoadedScenes.Contains("StartMenu"), 2));
		Assert.InRange(Time.time - quitAt, 0.95f, 1.1f);
		Assert.Equal(1f, rig.cameraFade.fadeGUI.color.a);
		Assert.Equal(-80f, Db(rig));
		Assert.Empty(Object.FindObjectsOfType<NavPlayer>());
	}

	// The start menu's music plays, then the start menu loads the world scene, which keeps the music manager.
	static (StoryRig, StartMenuMusicManager) EnterWorld(bool newGame) {
		var menuMusic = StoryRig.MenuMusic();
		HeadlessHost.Run(1.1f);
		Assert.Equal(1f, menuMusic.menuMusicSource.volume);
		StoryRig world = null;
		HeadlessHost.RegisterScene("World", () => world = StoryRig.World(PlayerRig.Build(new Vector3(10, 0, -100)), newGame));
		SceneManager.LoadScene("World");
		HeadlessHost.Step(3);
		return (world, menuMusic);
	}

	[Fact]
	public void NewGameRunsTheCrashIntroAndFadesTheMenuMusicOverTwoSeconds() {
		var (world, menuMusic) = EnterWorld(true);
		var rig = world.rig;
		float start = Time.time;
		Assert.Equal(new Vector3(89.5f, 0, -225.4f), rig.playerObject.transform.position);
		Assert.Equal(StoryRig.CrashSky, world.Sky);
		Assert.Contains(world.crash.shipCrashSound, HeadlessHost.PlayedSounds);
		Assert.False(rig.gameCamera.allowInput);
		HeadlessHost.Run(1);
		Assert.InRange(menuMusic.menuMusicSource.volume, 0.4f, 0.6f);
		HeadlessHost.Run(1.1f);
		Assert.False(menuMusic.menuMusicSource.isPlaying);
		Assert.True(Vector3.Distance(rig.gameCamera.transform.position, world.cinematicAngle.position) < 0.1f);

		Assert.True(world.crash.ship.GetComponent<Animation>().IsPlaying("Crash"));
		Assert.False(world.crash.craterRenderer.enabled);
		Assert.True(HeadlessHost.RunUntil(() => world.crash.craterRenderer.enabled, 3));
		Assert.InRange(Time.time - start, 3.9f, 4.1f);
		Assert.False(world.crash.regularGroundGroup.gameObject.activeSelf);

		// The hatch opens 5 s after the crash clip and the player climbs out.
		Assert.True(HeadlessHost.RunUntil(() => rig.animation.IsPlaying("CrashStartIdle"), 7));
		Assert.InRange(Time.time - start, 9.9f, 10.1f);
		Assert.True(world.crash.ship.GetComponent<Animation>().IsPlaying("CrashHatchOpen"));
		Assert.Equal(new Vector3(7.5f, 0, -229), rig.playerObject.transform.position);
		Assert.True(rig.gameCamera.allowInput);

		// Faded to black, the game is saved, the crash site gives way to the regular ground, colours and crash-site music.
		Assert.True(HeadlessHost.RunUntil(() => ES2.Exists("PlayerData1.txt"), 25));
		Assert.InRange(Time.time - start, 31.4f, 31.6f);
		Assert.InRange(rig.cameraFade.fadeGUI.color.a, 0.99f, 1f);
		Assert.False(world.crash.ship.gameObject.activeSelf || world.crash.crashGround.gameObject.activeSelf);
		Assert.True(world.crash.regularGroundGroup.gameObject.activeSelf);
		Assert.Equal(StoryRig.StandardSky, world.Sky);
		Assert.NotNull(world.Playing("CrashSite"));
		Assert.True(HeadlessHost.RunUntil(() => rig.animation.IsPlaying("WakeUp"), 3));
		Assert.Contains(world.crash.wakeUpSound, HeadlessHost.PlayedSounds);
		Assert.Contains(world.music.stingerTypes[0].stingerAudioClip, HeadlessHost.PlayedSounds);
		Assert.InRange(rig.cameraFade.fadeGUI.color.a, 0.2f, 0.5f);
	}

	[Fact]
	public void ContinuedGameStartsTheCrashSiteMusicAndFadesTheMenuMusicOverOneSecond() {
		var (world, menuMusic) = EnterWorld(false);
		Assert.True(world.crashSiteMusicTrigger.activeSelf);
		Assert.NotNull(world.Playing("CrashSite"));
		Assert.Equal(new Vector3(10, 0, -100), world.rig.playerObject.transform.position);
		Assert.Equal(0f, world.Sky.a);
		HeadlessHost.Run(1.1f);
		Assert.False(menuMusic.menuMusicSource.isPlaying);

		// The debug button starts the crash intro.
		Add<TestTriggerCrashSequence>(Obj("TestTriggerCrashSequence")).crashingShipScript = world.crash;
		HeadlessHost.ClickButton("Trigger Crash Sequence");
		HeadlessHost.Step(2);
		Assert.Equal(new Vector3(89.5f, 0, -225.4f), world.rig.playerObject.transform.position);
		Assert.Equal(StoryRig.CrashSky, world.Sky);
	}
}
