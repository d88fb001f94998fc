/*
 * Plays through the game's menus and story sequences in the headless host: in-game quit and save
 * screens, the demo time limit, entering the world from the start menu, the crash intro, repairing
 * and flying off in the ship, and the credits. PlayerRig, StoryRig and CreatureRig build each
 * scene, and HeadlessHost registers scene builders by name and advances time. Each test asserts on
 * screen visibility, animations, fade alpha and the master music level at measured times. Scene
 * loads are checked by name in the host's list of loaded scenes, and saves through ES2, so the
 * repair test saves, resets the host and rebuilds to check what loading restores.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>In-game menus; world start and crash intro; ship repair, fly-away and credits.</summary>
public class StoryTests : GameTest {

	/// <summary>
	/// Reads masterMusicVolume in decibels: 0 is full, -80 is silent, and an open menu ducks it to
	/// about -0.915.
	/// </summary>
	static float Db(PlayerRig rig) { float db; rig.mixer.GetFloat("masterMusicVolume", out db); return db; }
	static bool Shown(Transform screen) { return screen.gameObject.activeSelf; }
	static Animation Anim(GameObject go) { return go.GetComponent<Animation>(); }
	/// <summary>
	/// Positions count as equal within 0.1 units, and a failure message shows both vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.1f, expected + " != " + actual); }

	[Fact]
	public void MenuButtonsOpenAndCloseTheQuitAndSaveScreensStoppingThePlayerAndDuckingTheMusic() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.AddMenus();
		var gui = rig.inGameGui;
		HeadlessHost.Step(2);
		// A click ahead sends the player walking toward z = 20 before the quit screen stops it.
		rig.Click(new Vector3(0, 0, 20));
		HeadlessHost.Run(0.5f);
		rig.PressButton("quit");
		Assert.True(Shown(gui.quitConfirmScreen) && Shown(gui.quitConfirmUiGroup) && rig.agent.isStopped);
		Assert.False(Shown(gui.saveConfirmScreen) || Shown(gui.ingameButtons) || Shown(gui.swipeCatcherGroup));
		HeadlessHost.Run(0.6f);
		// After 0.6 s the open menu has ducked the music to about -0.915 dB.
		Assert.Equal(-0.915f, Db(rig), 2);

		// The blocker behind the buttons keeps a click from reaching the world.
		rig.Click(new Vector3(10, 0, 0));
		// followTarget still at x = 0 shows the click at x = 10 never set a new target.
		Assert.Equal(0, rig.followTarget.position.x);

		rig.PressButton("DoNotQuit");
		Assert.False(Shown(gui.quitConfirmScreen) || Shown(gui.gameCameraInputBlocker));
		// Closing the quit screen releases the agent, so the player resumes walking and reaches z
		// ≈ 20 within 8 s, and the music is back at 0 dB.
		Assert.True(Shown(gui.ingameButtons) && HeadlessHost.RunUntil(() => rig.playerObject.transform.position.z > 19.9f, 8));
		Assert.Equal(0f, Db(rig));

		// A save button opens the save screen as it was before a save; its cancel button closes it.
		gui.ShowConfirmSaveScreen();
		// The save screen opens on its confirm button, with the done button hidden.
		Assert.True(Shown(gui.saveConfirmScreen) && Shown(gui.confirmSaveButton) && !Shown(gui.saveDoneButton));
		rig.PressButton("DoNotSave");
		Assert.False(Shown(gui.saveConfirmScreen));
	}

	[Fact]
	public void DoQuitFadesMusicAndScreenThenLoadsTheStartMenu() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.AddMenus();
		HeadlessHost.RegisterScene("StartMenu", () => Program.BuildStartMenu(TranslateStartMenuText.Language.english));
		HeadlessHost.Step(2);
		rig.PressButton("quit");
		rig.PressButton("DoQuit");
		// quitAt marks the start of the roughly 1 s fade; the scene load lands 0.95 to 1.1 s
		// later.
		float quitAt = Time.time;
		// A second press during the fade is ignored.
		rig.PressButton("DoNotQuit");
		// The ignored press leaves this message in the host log.
		Assert.Contains("button input not allowed!", HeadlessHost.Log);
		HeadlessHost.Run(0.45f);
		// About halfway, the overlay alpha and the music level are both partway along their fades.
		Assert.InRange(rig.cameraFade.fadeGUI.color.a, 0.3f, 0.7f);
		Assert.InRange(Db(rig), -12f, -2f);
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.LoadedScenes.Contains("StartMenu"), 2));
		Assert.InRange(Time.time - quitAt, 0.95f, 1.1f);
		// When StartMenu loads, the screen is fully black and the music is at -80 dB.
		Assert.Equal(1f, rig.cameraFade.fadeGUI.color.a);
		Assert.Equal(-80f, Db(rig));
	}

	[Fact]
	public void DemoEndScreensShowOnceTheTimeIsUpAndInputIsAllowedLeavingMutedMusicAlone() {
		// Music is stored as off before the rig is built, so LoadStoredSoundSettings starts muted.
		// The -80 dB at the end shows the demo end screen left it there rather than moving it to
		// the menu's ducked level.
		ES2.Save(false, "GameSettings.txt?tag=Settings_musicOnOff");
		var rig = PlayerRig.Build(Vector3.zero);
		rig.AddMenus();
		Add<LoadStoredSoundSettings>(Obj("LoadStoredSoundSettings"));
		var gui = rig.inGameGui;
		gui.forceDemoMode = true;
		// 0.05 minutes is 3 s of play before the demo is over.
		gui.demoPlayTimeInMinutes = 0.05f;
		StoryRig.MenuMusic();
		var world = StoryRig.World(rig, false);
		HeadlessHost.Step(2);
		float start = Time.time;
		gui.ShowConfirmSaveScreen();
		// In demo mode the save point shows the demo save screen instead of the regular one.
		Assert.True(Shown(gui.saveConfirmScreen_demo) && !Shown(gui.saveConfirmScreen));

		// A 5 s cinematic holds the end screen back past the 3 s demo time.
		world.cinematic.SendMessage("StartCinematicCamera", 1);
		HeadlessHost.Run(4);
		Assert.False(Shown(gui.demoDoneScreen_demo));
		Assert.True(HeadlessHost.RunUntil(() => Shown(gui.demoDoneScreen_demo), 2));
		// The end screen waits for the cinematic and shows about 5 s after start, not at 3 s.
		Assert.InRange(Time.time - start, 4.9f, 5.2f);
		Assert.True(Shown(gui.demoDoneUiGroup_demo) && rig.agent.isStopped && !Shown(gui.saveConfirmScreen_demo));
		HeadlessHost.Run(0.6f);
		Assert.Equal(-80f, Db(rig));

		// Once the demo is done, a save point shows the real save screen.
		gui.ShowConfirmSaveScreen();
		// After the demo end screen, the same call opens the regular save screen and hides the
		// demo one.
		Assert.True(Shown(gui.saveConfirmScreen) && !Shown(gui.demoDoneScreen_demo));
	}

	// The start menu's music plays, then the start menu loads the world scene, which keeps the music manager.
	static (StoryRig, StartMenuMusicManager) EnterWorld(bool newGame) {
		var menuMusic = StoryRig.MenuMusic();
		// The menu music fades in to full within 1.1 s before the world loads.
		HeadlessHost.Run(1.1f);
		Assert.Equal(1f, menuMusic.menuMusicSource.volume);
		StoryRig world = null;
		// The builder fills world when the host builds the scene, and the steps after LoadScene
		// give it time to do so; the menu music manager from before carries over.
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
		// A new game places the player at the crash start and uses the crash sky, with camera
		// input off.
		Assert.Equal(new Vector3(89.5f, 0, -225.4f), rig.playerObject.transform.position);
		Assert.Equal(StoryRig.CrashSky, world.Sky);
		Assert.False(rig.gameCamera.allowInput);
		HeadlessHost.Run(1);
		// Halfway through the 2 s fade the menu music is near 0.5; by 2.1 s it has stopped.
		Assert.InRange(menuMusic.menuMusicSource.volume, 0.4f, 0.6f);
		HeadlessHost.Run(1.1f);
		Assert.False(menuMusic.menuMusicSource.isPlaying);
		Near(world.cinematicAngle.position, rig.gameCamera.transform.position);
		Assert.True(Anim(world.crash.ship.gameObject).IsPlaying("Crash") && !world.crash.regularGroundGroup.gameObject.activeSelf);

		// The hatch opens 5 s after the crash clip and the player climbs out.
		Assert.True(HeadlessHost.RunUntil(() => rig.animation.IsPlaying("CrashStartIdle"), 9));
		// The climb-out idle starts about 10 s after entering, together with the hatch opening and
		// camera input returning.
		Assert.InRange(Time.time - start, 9.9f, 10.1f);
		Assert.True(Anim(world.crash.ship.gameObject).IsPlaying("CrashHatchOpen") && rig.gameCamera.allowInput);
		Assert.Equal(new Vector3(7.5f, 0, -229), rig.playerObject.transform.position);

		// Faded to black, the game is saved, the crash site gives way to the regular ground, colours and crash-site music.
		Assert.True(HeadlessHost.RunUntil(() => ES2.Exists("PlayerData1.txt"), 25));
		// The save file appears about 31.5 s in, with the screen fully black.
		Assert.InRange(Time.time - start, 31.4f, 31.6f);
		Assert.InRange(rig.cameraFade.fadeGUI.color.a, 0.99f, 1f);
		Assert.True(world.crash.regularGroundGroup.gameObject.activeSelf && !world.crash.ship.gameObject.activeSelf);
		Assert.Equal(StoryRig.StandardSky, world.Sky);
		Assert.NotNull(world.Playing("CrashSite"));
		Assert.True(HeadlessHost.RunUntil(() => rig.animation.IsPlaying("WakeUp"), 3));
		Assert.Contains(world.crash.wakeUpSound, HeadlessHost.PlayedSounds);
		Assert.Contains(world.music.stingerTypes[0].stingerAudioClip, HeadlessHost.PlayedSounds);
		// By the wake-up, the wake-up sound and the first stingerTypes clip have played and the
		// screen is fading back in.
		Assert.InRange(rig.cameraFade.fadeGUI.color.a, 0.2f, 0.5f);
	}

	[Fact]
	public void ContinuedGameStartsTheCrashSiteMusicAndFadesTheMenuMusicOverOneSecond() {
		var (world, menuMusic) = EnterWorld(false);
		// Without a new game, the crash-site music trigger is active and its music plays at once.
		Assert.True(world.crashSiteMusicTrigger.activeSelf);
		Assert.NotNull(world.Playing("CrashSite"));
		// The menu music is gone within 1.1 s, against 2.1 s for a new game.
		HeadlessHost.Run(1.1f);
		Assert.False(menuMusic.menuMusicSource.isPlaying);

		// The debug button starts the crash intro.
		Add<TestTriggerCrashSequence>(Obj("TestTriggerCrashSequence")).crashingShipScript = world.crash;
		// The debug button moves the player to the crash start and sets the crash sky, as a new
		// game does.
		HeadlessHost.ClickButton("Trigger Crash Sequence");
		HeadlessHost.Step(2);
		Assert.Equal(new Vector3(89.5f, 0, -225.4f), world.rig.playerObject.transform.position);
		Assert.Equal(StoryRig.CrashSky, world.Sky);
	}

	[Fact]
	public void RepairShipPlaysTheRepairOpensTheHatchAndIsRestoredOnLoad() {
		var rig = PlayerRig.Build(Vector3.zero);
		var ship = StoryRig.Ship(rig);
		HeadlessHost.Step();
		// Before the repair, the ship, tube, ladder and entry collider are all off.
		rig.Load();
		Assert.False(ship.ship.activeSelf || ship.tube.activeSelf || ship.shipLadder.activated || ship.enterCollider.enabled);
		ship.SendMessage("RepairShip", 1);
		float start = Time.time;
		// After the message, the tube detaches by 2.6 s and the ship appears playing FixStart by
		// 4.6 s. The ladder activates at about 7.5 s.
		HeadlessHost.Run(2.6f);
		Assert.True(ship.tube.activeSelf && Anim(ship.tube).IsPlaying("DetachTube") && !ship.staticTube.activeSelf);
		HeadlessHost.Run(2);
		Assert.True(ship.ship.activeSelf && Anim(ship.ship).IsPlaying("FixStart") && !ship.staticShip.activeSelf);
		Assert.True(ship.fixGasAudioSource.isPlaying && HeadlessHost.PlayedSounds.Contains(ship.repairSound));
		Assert.True(HeadlessHost.RunUntil(() => ship.shipLadder.activated, 4));
		Assert.InRange(Time.time - start, 7.45f, 7.6f);
		Assert.True(Anim(ship.ship).IsPlaying("FixHatchOpen") && ship.enterCollider.enabled && ship.bottomSteamPS.isPlaying);
		// By then the gas loop has been lowered to 0.25.
		Assert.Equal(0.25f, ship.fixGasAudioSource.volume);
		Singleton<SaveLoadManager>.Instance.SaveGame();

		// After the save, a fresh host and rig must restore the repaired state on load. The hatch
		// animation is placed at its end, normalizedTime 1, rather than replayed.
		HeadlessHost.Reset(dataFolder);
		rig = PlayerRig.Build(Vector3.zero);
		ship = StoryRig.Ship(rig);
		HeadlessHost.Step();
		rig.Load();
		Assert.True(ship.tube.activeSelf && !ship.staticShip.activeSelf && ship.shipLadder.activated && ship.enterCollider.enabled);
		Assert.Equal(1f, Anim(ship.ship)["FixHatchOpen"].normalizedTime);
		Assert.True(ship.fixGasAudioSource.isPlaying);
	}

	[Fact]
	public void FlyAwayStartsTheCreditsMusicAndWorldCreditsWhichMoveTheCameraFireTheirMessagesAndLoadTheCredits() {
		var rig = PlayerRig.Build(Vector3.zero);
		rig.AddMenus();
		// The egg creature goes to the world credits so the first credit entry can pose it, and
		// the ship gets the credits so that flying away starts them.
		var egg = CreatureRig.EggCreature(rig, new Vector3(-30, 0, 0));
		var credits = StoryRig.WorldCredits(rig, egg);
		var ship = StoryRig.Ship(rig, credits);
		HeadlessHost.RegisterScene("Credits", () => StoryRig.CreditsScene());
		HeadlessHost.RegisterScene("StartMenu", () => { });
		HeadlessHost.Step();
		rig.Load();
		// Reads the camera's position, which is compared against each credit angle's transforms.
		Vector3 Camera() { return rig.gameCamera.transform.position; }
		var angles = credits.ixmevikCreditSequence;

		ship.SendMessage("FlyAway", 1);
		float start = Time.time;
		HeadlessHost.Step();
		var music = CreditsMusic.instance.creditsMusicSource;
		// The credits music uses the second clip in creditsMusicClips, and camera input is off at
		// once.
		Assert.True(music.isPlaying && music.clip == CreditsMusic.instance.creditsMusicClips[1]);
		Assert.True(Anim(ship.ship).IsPlaying("FixHatchClose") && !rig.gameCamera.allowInput);
		Near(angles[0].jumpToCameraTransform.position, Camera());
		// The first entry's message swaps the carried eggs for screaming babies and puts the creature in its credits pose.
		var babies = angles[0].triggerLogic.GetComponent<CreditsEggCreatureBabies>();
		Assert.True(!babies.carryEggs[0].gameObject.activeSelf && babies.babyAnimation[2].IsPlaying("Scream"));
		Assert.True(egg.CreatureObject.GetComponent<Animation>().IsPlaying("CreditsIdle") && egg.headPatchTransform.gameObject.activeSelf);
		HeadlessHost.Run(2.1f);
		// The credits music reaches full volume by 2.1 s, when the ship's construction falls
		// apart; the first angle's art shows at full alpha by 4.5 s.
		Assert.Equal(1f, music.volume);
		Assert.True(ship.construction.activeSelf && Anim(ship.construction).IsPlaying("FallApart"));
		var art = angles[0].uiGroup;
		Assert.False(art.gameObject.activeSelf);
		HeadlessHost.Run(2.4f);
		Assert.True(art.gameObject.activeSelf && art.alpha == 1);

		// Once the ship has closed and shaken off its construction, the player hides, the ship rises and the game is finished.
		Assert.True(HeadlessHost.RunUntil(() => Steamworks.SteamUserStats.AchievementsSet.Contains("GAME_FINISHED"), 5));
		// GAME_FINISHED is set about 6 s after the fly-away, with the player at the ship's hide
		// point.
		Assert.InRange(Time.time - start, 5.95f, 6.1f);
		Near(ship.hidePlayerTransform.position, rig.playerObject.transform.position);
		float shipY = ship.ship.transform.position.y;
		HeadlessHost.Run(3.1f);
		// About 3 s later the ship has risen over a unit, and the camera has panned to the first
		// angle's end with its art hidden again.
		Assert.True(ship.ship.transform.position.y > shipY + 1);
		Near(angles[0].panToCameraTransform.position, Camera());
		Assert.False(art.gameObject.activeSelf);
		HeadlessHost.Run(1);
		Near(angles[1].jumpToCameraTransform.position, Camera());
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.LoadedScenes.Contains("Credits"), 8));
		// The Credits scene loads about 17 s after the fly-away, with the camera at the second
		// angle's pan target and the screen black.
		Assert.InRange(Time.time - start, 16.95f, 17.1f);
		Near(angles[1].panToCameraTransform.position, Camera());
		Assert.Equal(1f, rig.cameraFade.fadeGUI.color.a);

		// The credits scene shows "The End"; a key once exiting is allowed goes back to the start menu.
		var scene = Object.FindObjectsOfType<GameCredits>()[0];
		// 14.1 s into the credits scene The End is shown, and a key then leads back to the start
		// menu within 1.1 s.
		HeadlessHost.Run(14.1f);
		Assert.True(scene.TheEndText.gameObject.activeSelf);
		HeadlessHost.PressKey(KeyCode.Space);
		HeadlessHost.Step();
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.LoadedScenes.Contains("StartMenu"), 1.1f));
	}

	[Fact]
	public void CreditsSceneRaisesTheShipShowsTheEndAndReturnsToTheStartMenuByItself() {
		HeadlessHost.RegisterScene("StartMenu", () => { });
		var credits = StoryRig.CreditsScene();
		HeadlessHost.Step();
		Assert.False(credits.TheEndText.gameObject.activeSelf);
		// The ship starts at y = -28 and has risen to y = 10 by the end.
		Assert.Equal(new Vector3(0, -28, 0), credits.ship.transform.position);
		Assert.True(HeadlessHost.RunUntil(() => credits.TheEndText.gameObject.activeSelf, 11));
		// The End appears about 10 s in.
		Assert.InRange(Time.time, 9.9f, 10.1f);
		// A key before exiting is allowed does nothing.
		HeadlessHost.PressKey(KeyCode.Space);
		HeadlessHost.Step();
		HeadlessHost.ReleaseKey(KeyCode.Space);
		// Without further input the scene loads StartMenu about 25 s in, fully faded, with the
		// ship at y = 10 and tinted blue.
		Assert.True(HeadlessHost.RunUntil(() => HeadlessHost.LoadedScenes.Contains("StartMenu"), 16));
		Assert.InRange(Time.time, 24.9f, 25.2f);
		Assert.Equal(1f, credits.cameraFadeScript.fadeGUI.color.a);
		Assert.Equal(new Vector3(0, 10, 0), credits.ship.transform.position);
		Assert.Equal(Color.blue, credits.shipRenderer.material.color);
	}
}
