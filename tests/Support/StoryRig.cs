using UnityEngine;
using static GameTest;

/// <summary>
/// The story's world objects as the world scene wires them around a PlayerRig (with its menus): the world music (a
/// crash-site track and a wake-up stinger on the menus' mixer), the colour overlay (standard and shipCrash sets), the
/// crash intro's cinematic camera node, stinger node and crashing ship with its crash site, the crash-site music trigger
/// around the player, and SceneStartLoad. The start menu's music manager is built by MenuMusic.
/// </summary>
public sealed class StoryRig {
	public PlayerRig rig;
	public SaveLoadManager saves;
	public WorldMusicManager music;
	public WorldColorOverlay overlay;
	public CinematicCamera cinematic;
	public Transform cinematicAngle;
	public MusicStingerNode stinger;
	public CrashingShip crash;
	public GameObject crashSiteMusicTrigger;
	public SceneStartLoad sceneStart;

	public static readonly Color StandardSky = Color.white, CrashSky = Color.red;

	static AudioClip Clip(string name, float length = 1) { return HeadlessHost.Sound(name, length); }
	static ParticleSystem Particles(string name, Transform parent) { return Add<ParticleSystem>(Obj(name, parent: parent)); }

	/// <summary>The start menu's music manager, playing its music (kept into the world scene).</summary>
	public static StartMenuMusicManager MenuMusic() {
		var go = Obj("StartMenuMusicManager", active: false);
		var manager = Add<StartMenuMusicManager>(go);
		manager.menuMusicSource = Add<AudioSource>(go);
		manager.menuMusicSource.clip = Clip("MenuMusic", 120);
		manager.menuMusicSource.loop = true;
		go.SetActive(true);
		return manager;
	}

	/// <summary>The world around rig; newGame is what the start menu leaves in SaveLoadManager (a new game or a continued one).</summary>
	public static StoryRig World(PlayerRig rig, bool newGame) {
		if (rig.cameraFade == null) rig.AddMenus();
		var w = new StoryRig { rig = rig };
		w.saves = Singleton<SaveLoadManager>.Instance;
		w.saves.startNewGameSequence = newGame;

		var musicGo = Obj("WorldMusicManager", active: false);
		w.music = Add<WorldMusicManager>(musicGo);
		w.music.audioSource = new[] { Add<AudioSource>(Obj("Music0", parent: musicGo.transform)), Add<AudioSource>(Obj("Music1", parent: musicGo.transform)) };
		w.music.musicTypes = new[] { new WorldMusicManager.MusicTypeClass { musicType = WorldMusicManager.MusicType.crashSite, musicAudioClip = Clip("CrashSite", 60) } };
		w.music.musicAudioMixer = rig.mixer;
		w.music.stingerAudioSource = Add<AudioSource>(Obj("Stinger", parent: musicGo.transform));
		w.music.stingerTypes = new[] { new WorldMusicManager.StingerTypeClass { stingerType = WorldMusicManager.StingerType.wakeUp, stingerAudioClip = Clip("WakeUpStinger", 2), stingerLength = 2 } };
		musicGo.SetActive(true);

		var overlayGo = Obj("WorldColorOverlay", active: false);
		w.overlay = Add<WorldColorOverlay>(overlayGo);
		w.overlay.vignetteGUI = Add<GUITexture>(overlayGo);
		w.overlay.skyPlaneRenderer = Add<Renderer>(Obj("SkyPlane", parent: overlayGo.transform));
		w.overlay.overlayColors = new[] {
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.standard, gradientColor = StandardSky, multiplyColor = Color.white, vignetteAlpha = 0.3f },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.shipCrash, gradientColor = CrashSky, multiplyColor = Color.black, vignetteAlpha = 0.8f } };
		overlayGo.SetActive(true);

		// One angle over the crash site, reached in 2 s and held 1 s; then 2 s back to the player.
		var cinematicGo = Obj("CrashCinematic", active: false);
		w.cinematic = Add<CinematicCamera>(cinematicGo);
		w.cinematic.playerCameraGroup = rig.gameCamera.gameObject;
		w.cinematicAngle = Obj("CrashAngle", new Vector3(60, 10, -200)).transform;
		w.cinematicAngle.localScale = new Vector3(30, 1, 1);
		w.cinematic.cameraTransforms = new[] { new CameraAnglesType { camera = w.cinematicAngle, panTime = 2, endDelay = 1 } };
		w.cinematic.cameraShakes = new CameraShakeType[0];
		cinematicGo.SetActive(true);

		var stingerGo = Obj("WakeUpStingerNode", active: false);
		w.stinger = Add<MusicStingerNode>(stingerGo);
		w.stinger.stingerTypeToPlay = WorldMusicManager.StingerType.wakeUp;
		stingerGo.SetActive(true);

		// The crash site: the ship (a 3 s crash), rock wall, crater and grounds; the regular ground shows until the crash.
		var crashGo = Obj("CrashingShip", new Vector3(80, 0, -220), active: false);
		var c = w.crash = Add<CrashingShip>(crashGo);
		var t = crashGo.transform;
		c.ship = Anim(Obj("Ship", parent: t), "Crash:3", "CrashHatchOpen").transform;
		c.rockWall = Anim(Obj("RockWall", parent: t, active: false), "Crash").transform;
		c.crater = Anim(Obj("Crater", parent: t, active: false), "Crash").transform;
		c.craterRenderer = Add<Renderer>(c.crater.gameObject);
		c.craterGround = Obj("CraterGround", parent: t, active: false).transform;
		c.crashGround = Obj("CrashGround", parent: t, active: false).transform;
		c.regularGroundGroup = Obj("RegularGround", parent: t).transform;
		c.navPlayerScript = rig.player;
		c.cinematicCameraScript = w.cinematic;
		c.cinemaCameraNodeObject = cinematicGo;
		c.cinemaNodeSendMesage = "StartCinematicCamera";
		c.musicStingerNode = stingerGo;
		c.cameraFadeScript = rig.cameraFade;
		c.inGameGuiScript = rig.inGameGui;
		c.playerFireFlyCollider = Obj("PlayerFireFlyCollider", parent: rig.playerObject.transform, active: false).transform;
		c.fireFlyGroup = Obj("FireFlies", parent: t, active: false).transform;
		c.darkSmokePS = Particles("DarkSmoke", t);
		c.impactSmokePS = Particles("ImpactSmoke", t);
		c.impactRocksSmokePS = Particles("ImpactRocks", t);
		c.wallImpactSmokePS = Particles("WallImpact", t);
		c.shipCrashSound = Clip("ShipCrash", 5);
		c.wakeUpSound = Clip("WakeUp");
		crashGo.SetActive(true);

		var trigger = w.crashSiteMusicTrigger = Obj("CrashSiteMusicTrigger", rig.playerObject.transform.position, active: false);
		var box = Add<BoxCollider>(trigger);
		box.isTrigger = true;
		box.size = new Vector3(40, 10, 40);
		Add<MusicCrossfadeTrigger>(trigger).musicType = WorldMusicManager.MusicType.crashSite;

		var startGo = Obj("SceneStartLoad", active: false);
		w.sceneStart = Add<SceneStartLoad>(startGo);
		w.sceneStart.crashingShipScript = c;
		w.sceneStart.crashSiteMusicTriggerTransform = trigger.transform;
		startGo.SetActive(true);
		return w;
	}

	/// <summary>The world music source now playing clip, or null.</summary>
	public AudioSource Playing(string clip) {
		return System.Array.Find(music.audioSource, s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	public Color Sky { get { return overlay.skyPlaneRenderer.material.GetColor("_GradientColor"); } }
}
