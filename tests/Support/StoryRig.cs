using System.Linq;
using UnityEngine;
using static GameTest;

/// <summary>
/// The story's objects as the scenes wire them around a PlayerRig: the world (music, colour overlay, the crash intro and
/// SceneStartLoad), the start menu's music, the broken ship, the world credits and the credits scene.
/// </summary>
public sealed class StoryRig {
	public PlayerRig rig;
	public WorldMusicManager music;
	public WorldColorOverlay overlay;
	public CinematicCamera cinematic;
	public Transform cinematicAngle;
	public CrashingShip crash;
	public GameObject crashSiteMusicTrigger;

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

	/// <summary>
	/// The world around rig (menus added): SoundRig's music with a crash-site track and a wake-up stinger, the overlay's
	/// standard and shipCrash sets, the crash cinematic, stinger node and crash site, the crash-site music trigger around
	/// the player and SceneStartLoad. newGame is what the start menu leaves in SaveLoadManager.
	/// </summary>
	public static StoryRig World(PlayerRig rig, bool newGame) {
		if (rig.cameraFade == null) rig.AddMenus();
		var w = new StoryRig { rig = rig };
		Singleton<SaveLoadManager>.Instance.startNewGameSequence = newGame;
		w.music = SoundRig.Music();
		w.music.musicTypes = w.music.musicTypes.Append(
			new WorldMusicManager.MusicTypeClass { musicType = WorldMusicManager.MusicType.crashSite, musicAudioClip = SoundRig.Track("CrashSite") }).ToArray();
		w.music.stingerTypes = new[] { new WorldMusicManager.StingerTypeClass { stingerType = WorldMusicManager.StingerType.wakeUp, stingerAudioClip = Clip("WakeUpStinger", 2), stingerLength = 2 } };

		var overlayGo = Obj("WorldColorOverlay", active: false);
		w.overlay = Add<WorldColorOverlay>(overlayGo);
		w.overlay.vignetteGUI = Add<GUITexture>(overlayGo);
		w.overlay.skyPlaneRenderer = Add<Renderer>(Obj("SkyPlane", parent: overlayGo.transform));
		w.overlay.overlayColors = new[] {
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.standard, gradientColor = StandardSky, multiplyColor = Color.white, vignetteAlpha = 0.3f },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.shipCrash, gradientColor = CrashSky, multiplyColor = Color.black, vignetteAlpha = 0.8f } };
		overlayGo.SetActive(true);

		// One angle over the crash site, reached in 2 s and held 1 s; then 2 s back to the player.
		w.cinematic = CameraRig.Cinematic(rig, new CameraShakeType[0], CameraRig.Angle(new Vector3(60, 10, -200), 0, 30, 0, 2, 1));
		w.cinematicAngle = w.cinematic.cameraTransforms[0].camera;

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
		c.cinemaCameraNodeObject = w.cinematic.gameObject;
		c.cinemaNodeSendMesage = "StartCinematicCamera";
		c.musicStingerNode = Obj("WakeUpStingerNode");
		Add<MusicStingerNode>(c.musicStingerNode).stingerTypeToPlay = WorldMusicManager.StingerType.wakeUp;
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

		var start = Add<SceneStartLoad>(Obj("SceneStartLoad"));
		start.crashingShipScript = c;
		start.crashSiteMusicTriggerTransform = trigger.transform;
		return w;
	}

	/// <summary>The world music source now playing clip, or null.</summary>
	public AudioSource Playing(string clip) {
		return music.audioSource.FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	public Color Sky { get { return overlay.skyPlaneRenderer.material.GetColor("_GradientColor"); } }

	/// <summary>
	/// The broken ship (saved as "broken-ship"): static parts showing, moving ones hidden (FixStart 2 s), ladder link and
	/// entry collider off, the gas sound, the player's hiding spot and the world credits it starts.
	/// </summary>
	public static BrokenShip Ship(PlayerRig rig, GameFinishedWorldCredits credits = null) {
		var go = Obj("BrokenShip", new Vector3(0, 0, 30), active: false);
		var ship = Add<BrokenShip>(go);
		var t = go.transform;
		ship.staticShip = Obj("StaticShip", parent: t);
		ship.ship = Anim(Obj("Ship", parent: t), "FixStart:2", "FixHatchOpen", "FixHatchClose", "FixFlyAwayStart").gameObject;
		ship.staticTube = Obj("StaticTube", parent: t);
		ship.tube = Anim(Obj("Tube", parent: t), "DetachTube").gameObject;
		ship.staticConstruction = Obj("StaticConstruction", parent: t);
		ship.construction = Anim(Obj("Construction", parent: t), "FallApart").gameObject;
		ship.bottomSteamPS = Particles("BottomSteam", t);
		ship.bottomDustPS = Particles("BottomDust", t);
		ship.insideShipGroundPlane = Obj("InsideShipGround", parent: t);
		ship.hidePlayerGroundPlane = Obj("HidePlayerGround", parent: t);
		ship.hidePlayerTransform = Obj("HidePlayerSpot", new Vector3(0, -20, 30), t).transform;
		ship.shipLadder = Add<OffMeshLink>(Obj("ShipLadder", parent: t));
		ship.shipLadder.activated = false;
		ship.enterCollider = Add<BoxCollider>(Obj("EnterCollider", parent: t));
		ship.enterCollider.enabled = false;
		ship.navPlayerScript = rig.player;
		ship.cameraFadeScript = rig.cameraFade;
		ship.worldCreditsScript = credits;
		ship.fixGasAudioSource = Add<AudioSource>(go);
		ship.fixGasAudioSource.clip = SoundRig.Track("FixGas");
		ship.repairSound = Clip("Repair", 3);
		ship.flyAwaySound = Clip("FlyAway", 5);
		var id = Add<UniqueId>(go);
		id.uniqueId = "broken-ship";
		id.currentSaveType = UniqueId.saveType.ObjectScript;
		id.listernerObject = go;
		go.SetActive(true);
		return ship;
	}

	/// <summary>The credits scene with its default times: the ship (material blue) rising on a linear curve, "The End", the fade.</summary>
	public static GameCredits CreditsScene() {
		var go = Obj("GameCredits", active: false);
		var credits = Add<GameCredits>(go);
		credits.ship = Obj("CreditsShip", parent: go.transform);
		credits.shipRenderer = Add<Renderer>(credits.ship);
		credits.shipRenderer.material.color = Color.blue;
		credits.shipAnimationCurve = new AnimationCurve();
		credits.shipAnimationCurve.AddKey(0, 0);
		credits.shipAnimationCurve.AddKey(1, 1);
		credits.cameraFadeScript = Add<CameraFade>(go);
		credits.cameraFadeScript.fadeGUI = Add<GUITexture>(Obj("Fade", parent: go.transform));
		credits.cameraFadeScript.fadeGUI.color = new Color(0, 0, 0, 0);
		credits.TheEndText = Obj("TheEnd", parent: go.transform).transform;
		go.SetActive(true);
		return credits;
	}

	/// <summary>
	/// The credits music (two tracks) and world credits: entry 0 jumps to A and pans to B (1 s wait, 8 s pan, 1 s hold)
	/// with UI art, firing the egg creature's babies; entry 1 jumps to C and pans to D (6 s), then stays black 1 s.
	/// </summary>
	public static GameFinishedWorldCredits WorldCredits(PlayerRig rig, EggCreature egg) {
		var musicGo = Obj("CreditsMusic", active: false);
		var music = Add<CreditsMusic>(musicGo);
		music.creditsMusicSource = Add<AudioSource>(musicGo);
		music.creditsMusicClips = new[] { SoundRig.Track("Credits0"), SoundRig.Track("Credits1") };
		musicGo.SetActive(true);

		var babiesGo = Obj("CreditsEggCreatureBabies", active: false);
		var babies = Add<CreditsEggCreatureBabies>(babiesGo);
		babies.carryEggs = new[] { Obj("CarryEgg0", parent: babiesGo.transform).transform, Obj("CarryEgg1", parent: babiesGo.transform).transform };
		babies.babyGroup = Obj("Babies", parent: babiesGo.transform, active: false).transform;
		babies.babyAnimation = new[] { 0, 1, 2 }.Select(i => Anim(Obj("Baby" + i, parent: babies.babyGroup), "Scream:2")).ToArray();
		babies.eggCreatureScript = egg;
		babiesGo.SetActive(true);

		var go = Obj("GameFinishedWorldCredits", active: false);
		var credits = Add<GameFinishedWorldCredits>(go);
		credits.mouseCursor3dScript = rig.cursor;
		credits.cameraFadeScript = rig.cameraFade;
		credits.gameCameraScript = rig.gameCamera;
		Transform Angle(string name, Vector3 position) { return Obj(name, position, go.transform).transform; }
		credits.ixmevikCreditSequence = new[] {
			new GameFinishedWorldCredits.CreditsSequence { jumpToCameraTransform = Angle("A", new Vector3(100, 0, 0)), panToCameraTransform = Angle("B", new Vector3(120, 0, 0)),
				startDelay = 1, panTime = 8, endDelay = 1, uiGroup = Add<CanvasGroup>(Obj("CreditsArt", parent: go.transform, active: false)),
				triggerLogic = babiesGo.transform, functionName = "ActivateBabies" },
			new GameFinishedWorldCredits.CreditsSequence { jumpToCameraTransform = Angle("C", new Vector3(0, 0, 100)), panToCameraTransform = Angle("D", new Vector3(0, 0, 120)),
				panTime = 6, stayBlackTime = 1 } };
		go.SetActive(true);
		return credits;
	}
}
