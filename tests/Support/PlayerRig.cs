using UnityEngine;
using static GameTest;

/// <summary>
/// The player (NavPlayer) as the world scene wires it: the player with its agent, animation, head look, hair and
/// release collider, the follow target with LookTarget, the camera group with main and GUI cameras, the world and
/// in-game GUI, the 3D cursor, the scene singletons it calls (SoundManager, LerpManager, SteamAchievementsManager,
/// GroundRayCheckHelper) and a large ground on CollisionGround whose top is at y = 0.
/// The items (stick, protopack, seed bag) are wired but hidden until the game shows them; Load() delivers the slot's load
/// as the world scene's start does (which also unmutes the 3D sounds PlayerInfoHolder muted).
/// Not wired (story tests add it): endGamePuzzleLink.
/// </summary>
public sealed class PlayerRig {
	public NavPlayer player;
	public GameObject playerObject;
	public NavMeshAgent agent;
	public Animation animation;
	public Transform followTarget, lookTarget, carryMix, releaseCollider, carryObjectsGroup, putdownTail;
	public HeadLookController headLook;
	public JiggleBone hair;
	public PlayerSoundFX soundFx;
	public PlayerTarget playerTarget;
	public CarryObjectPlaceChecker placeChecker;
	public PlayerInfoHolder infoHolder;
	public NavGroundTypeChecker groundTypeChecker;
	public GameCamera gameCamera;
	public Camera mainCamera, guiCamera;
	public WorldGUI worldGui;
	public ShowSelectionGUI selectionGui;
	public GroundHitGUI groundHitGui;
	public InGameGUI inGameGui;
	public MouseCursor3D cursor;
	public SoundManager sounds;
	public BoxCollider ground;
	public StickItem stick;
	public Protopack protopack;
	public SeedBag seedBag;
	// Added by AddMenus.
	public CameraFade cameraFade;
	public AudioMixerManager mixerManager;
	public UnityEngine.Audio.AudioMixer mixer;
	public FogOfWar fogOfWar;
	// Added by AddItemButton.
	public ItemButton itemButton;

	/// <summary>Every clip NavPlayer (and CrashingShip through PlayAnimation) plays, one second long.</summary>
	public static readonly string[] Clips = {
		"Idle", "Run_copy", "LadderLoop_copy", "ProtopackJump_copy", "CarryObjectIdle", "NoDropCarryObject", "PickupCarryObject",
		"DropCarryObject", "StandingButtonPress", "CrashStartIdle", "CrashExit", "WakeUp", "ItemIdle", "TakeOutItem", "PutAwayItem",
		"Swing1Item", "Swing2Item", "FullSwingItem", "LadderBottomStart", "LadderTopEnd", "DoNothing", "TalkWave", "TurnAround",
		"LookBack", "ProtopackTestJump", "CollectStick", "CollectSeedBag", "SeedBagUnloadEnter", "SeedBagUnloadExit" };

	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	/// <summary>The layers a click or tap can hit.</summary>
	public static int InputLayers {
		get {
			return (1 << Layer("CollisionGround")) | (1 << Layer("MoveHere(Object)")) | (1 << Layer("MoveHere(ExactPos)"))
				| (1 << Layer("DropAtLocation")) | (1 << Layer("LadderCollider"));
		}
	}

	public static PlayerRig Build(Vector3 position) {
		var rig = new PlayerRig();
		rig.sounds = Sounds();
		Add<LerpManager>(Obj("LerpManager"));
		Add<SteamAchievementsManager>(Obj("SteamAchievementsManager"));
		var rayHelper = Add<GroundRayCheckHelper>(Obj("GroundRayCheckHelper", active: false));
		rayHelper.carryObjectRayLayerMask = 1 << Layer("CollisionGround");
		rayHelper.edgeLineCastLayerMask = 1 << Layer("Default");
		rayHelper.gameObject.SetActive(true);

		var groundObject = Obj("Ground", new Vector3(0, -0.5f, 0));
		groundObject.layer = Layer("CollisionGround");
		rig.ground = Add<BoxCollider>(groundObject);
		rig.ground.size = new Vector3(2000, 1, 2000);

		// The follow target the agent walks to, with the head-look target above it.
		var follow = Obj("FollowTarget", active: false);
		rig.followTarget = follow.transform;
		rig.lookTarget = Obj("LookTarget", new Vector3(0, 1.5f, 0), follow.transform).transform;

		var go = rig.playerObject = Obj("Player", active: false);
		go.tag = "Player";
		var body = Add<CapsuleCollider>(go);
		body.center = new Vector3(0, 1, 0);
		body.height = 2;
		rig.agent = Add<NavMeshAgent>(go);
		rig.soundFx = Add<PlayerSoundFX>(go);
		var model = Obj("Model", parent: go.transform);
		rig.animation = Anim(model, Clips);
		rig.carryMix = Obj("Spine", new Vector3(0, 1, 0), model.transform).transform;
		var neck = Obj("Neck", new Vector3(0, 1.5f, 0), rig.carryMix);
		var head = Obj("Head", new Vector3(0, 1.7f, 0), neck.transform);
		rig.hair = Add<JiggleBone>(Obj("Hair", new Vector3(0, 1.9f, 0), head.transform));
		rig.headLook = Add<HeadLookController>(model);
		rig.headLook.rootNode = go.transform;
		rig.headLook.targetObject = rig.lookTarget;
		rig.headLook.segments = new[] {
			new BendingSegment { firstTransform = rig.carryMix, lastTransform = rig.carryMix, maxBendingAngle = 30 },
			new BendingSegment { firstTransform = neck.transform, lastTransform = head.transform, maxBendingAngle = 80 } };
		rig.headLook.nonAffectedJoints = new NonAffectedJoints[0];
		// Shown while carrying; tapping it puts the carried object down.
		var release = Obj("ReleaseCollider", new Vector3(0, 0.5f, 1), go.transform, active: false);
		release.layer = Layer("LadderCollider");
		Add<BoxCollider>(release).size = new Vector3(1.5f, 1, 1.5f);
		rig.releaseCollider = release.transform;
		var checker = Obj("PlaceChecker", parent: go.transform);
		rig.placeChecker = Add<CarryObjectPlaceChecker>(checker);
		rig.placeChecker.rayTransform = Obj("Ray", new Vector3(0, 2, 0), checker.transform).transform;
		rig.placeChecker.rayLayerMask = 1 << Layer("DropAtLocation");
		rig.groundTypeChecker = Add<NavGroundTypeChecker>(go);
		rig.groundTypeChecker.playerTransform = go.transform;
		rig.carryObjectsGroup = Obj("CarryObjects").transform;
		var tail = Obj("PlayerPutdownPosTail", active: false);
		rig.putdownTail = tail.transform;
		Add<PlayerPutdownPosTail>(tail).player = go.transform;
		var info = Obj("PlayerInfoHolder", active: false);
		rig.infoHolder = Add<PlayerInfoHolder>(info);
		var infoId = Add<UniqueId>(info);
		infoId.uniqueId = "PlayerInfoHolder";
		infoId.listernerObject = info;
		infoId.currentSaveType = UniqueId.saveType.ObjectScript;
		AddItems(rig);

		// The follow flyer that shows where the player is heading.
		var flyerGroup = Obj("PlayerTarget", active: false);
		rig.playerTarget = Add<PlayerTarget>(flyerGroup);
		rig.playerTarget.followTarget = follow.transform;
		rig.playerTarget.playerObject = go;
		rig.playerTarget.followFlyer = Obj("FollowFlyer", parent: flyerGroup.transform);
		rig.playerTarget.followSphereTransform = Obj("FollowSphere", parent: rig.playerTarget.followFlyer.transform).transform;
		rig.playerTarget.trailRenderer = Add<TrailRenderer>(Obj("Trail", parent: rig.playerTarget.followFlyer.transform));
		rig.playerTarget.flyerTrailObjectRenderer = rig.playerTarget.trailRenderer;
		rig.playerTarget.stencilLightRenderer = Add<Renderer>(Obj("StencilLight", parent: flyerGroup.transform));

		// The GUI camera looks at the screen-space GUI, far below the world.
		var guiCam = Obj("GUICamera", active: false);
		rig.guiCamera = Add<Camera>(guiCam);
		rig.guiCamera.orthographic = true;
		var swipe = Obj("SwipeCatcher", new Vector3(8, 0, 10), guiCam.transform);
		Add<BoxCollider>(swipe).size = new Vector3(2, 10, 1);
		var letterboxTop = Obj("LetterboxTop", parent: guiCam.transform);
		var letterboxBottom = Obj("LetterboxBottom", parent: guiCam.transform);
		var cursorGo = Obj("MouseCursor3D", parent: guiCam.transform);
		rig.cursor = Add<MouseCursor3D>(cursorGo);
		rig.cursor.mouseCamera = rig.guiCamera;
		rig.cursor.mousePositionGroup = Obj("MousePosition", parent: cursorGo.transform).transform;
		rig.cursor.mouseTiltScaleGroup = Obj("TiltScale", parent: rig.cursor.mousePositionGroup).transform;
		rig.cursor.clickGroup = Obj("Click", parent: rig.cursor.mouseTiltScaleGroup).transform;
		rig.cursor.cursorRenderer = Add<Renderer>(rig.cursor.clickGroup.gameObject);
		rig.cursor.clickRotAnimCurve = new AnimationCurve();
		rig.cursor.clickPosAnimCurve = new AnimationCurve();
		var inGame = Obj("InGameGUI", parent: guiCam.transform);
		rig.inGameGui = Add<InGameGUI>(inGame);
		rig.inGameGui.guiElements = Obj("GuiElements", parent: inGame.transform).transform;
		rig.inGameGui.itemButtonGroupTransform = Obj("ItemButtonGroup", parent: inGame.transform, active: false).transform;
		rig.inGameGui.allMenuScreens = new Transform[0];

		// The camera group follows the player; the main camera looks down on it from 45 degrees.
		var group = Obj("PlayerCameraGroup", active: false);
		rig.gameCamera = Add<GameCamera>(group);
		var rotationGroup = Obj("CameraTransformGroup", parent: group.transform);
		var mainCam = Obj("MainCamera", parent: rotationGroup.transform);
		mainCam.tag = "MainCamera";
		mainCam.transform.localPosition = new Vector3(0, 50, -50);
		mainCam.transform.localRotation = Quaternion.Euler(45, 0, 0);
		rig.mainCamera = Add<Camera>(mainCam);
		rig.mainCamera.orthographic = true;
		rig.mainCamera.orthographicSize = 20;
		rig.gameCamera.playerObject = go;
		rig.gameCamera.followTargetObject = follow;
		rig.gameCamera.CameraTransformGroup = rotationGroup;
		rig.gameCamera.CameraTransformTarget = Obj("CameraTransformTarget", parent: group.transform);
		rig.gameCamera.cinematicTransformTarget = Obj("CinematicTarget").transform;
		rig.gameCamera.mainCamera = rig.mainCamera;
		rig.gameCamera.GUICamera = rig.guiCamera;
		rig.gameCamera.SwipeCatchObject = swipe;
		rig.gameCamera.GUILetterboxTop = letterboxTop;
		rig.gameCamera.GUILetterboxBottom = letterboxBottom;
		rig.gameCamera.inGameGuiScrip = rig.inGameGui;
		rig.gameCamera.mouseCursor3dScript = rig.cursor;
		rig.gameCamera.worldAudioListener = Obj("WorldAudioListener", parent: group.transform).transform;

		// Selection rings, drop rings, the drop-object marker and the ground-hit puff.
		var worldGuiGo = Obj("WorldGUI", active: false);
		rig.worldGui = Add<WorldGUI>(worldGuiGo);
		rig.selectionGui = Add<ShowSelectionGUI>(Obj("SelectionGUI", parent: worldGuiGo.transform));
		rig.selectionGui.selectionGuiAnimationObject = Anim(Obj("SelectionRing", parent: rig.selectionGui.transform), "Select");
		rig.selectionGui.dropGuiAnimationObject = Anim(Obj("DropRing", parent: rig.selectionGui.transform), "Select");
		rig.selectionGui.dropObjectAnimationObject = Anim(Obj("DropObjectMarker", parent: rig.selectionGui.transform, active: false), "Active", "Deactivate", "ActiveAction");
		rig.groundHitGui = Add<GroundHitGUI>(Obj("GroundHitGUI", parent: worldGuiGo.transform));
		rig.groundHitGui.smokePS = Add<ParticleSystem>(Obj("Smoke", parent: rig.groundHitGui.transform));
		rig.worldGui.selectionCircleGUIScript = rig.selectionGui;
		rig.worldGui.groundHitGUIScript = rig.groundHitGui;

		var p = rig.player = Add<NavPlayer>(go);
		p.playerAnimation = rig.animation;
		p.followTargetTransform = follow.transform;
		p.headLookScript = rig.headLook;
		p.mainCamera = rig.mainCamera;
		p.GUICamera = rig.guiCamera;
		p.playerCameraGroup = group.transform;
		p.inputCompatibleLayerMask = InputLayers;
		p.carryMixTransform = rig.carryMix;
		p.releaseColliderTransform = rig.releaseCollider;
		p.carryObjectsGroup = rig.carryObjectsGroup;
		p.placeCheckerScript = rig.placeChecker;
		p.hairJiggleBoneScript = rig.hair;
		p.playerTargetScript = rig.playerTarget;
		p.soundFxScript = rig.soundFx;
		p.worldGuiScrip = rig.worldGui;
		p.inGameGuiScrip = rig.inGameGui;
		p.PlayerPutdownPosTail = rig.putdownTail;
		p.ignoreTransformOnGroundRayCheck = go.transform;
		p.playerInfoHolderScript = rig.infoHolder;
		rig.placeChecker.navPlayerScript = p;
		rig.groundTypeChecker.navPlayerScript = p;
		rig.infoHolder.navPlayerScript = p;
		rig.inGameGui.navPlayerScript = p;
		rig.inGameGui.gameCameraScript = rig.gameCamera;
		rig.inGameGui.mouseCursor3dScript = rig.cursor;
		p.stickItemScript = rig.stick;
		p.protopackScript = rig.protopack;
		p.seedBagScript = rig.seedBag;

		// Built at the origin, then the player's parts are moved to where it stands.
		foreach (var root in new[] { follow, go, tail, group }) root.transform.position = position;
		guiCam.transform.position = new Vector3(0, -500, 0);
		foreach (var root in new[] { follow, go, tail, info, flyerGroup, guiCam, group, worldGuiGo }) root.SetActive(true);
		return rig;
	}

	// The stick (holstered on the back, taken to the right hand), the protopack with its smoke trail, line and jump
	// particles, and the seed bag with its seeds; each shown by the game when the player has it.
	static void AddItems(PlayerRig rig) {
		var handHold = Obj("RightHand", new Vector3(0.5f, 1.2f, 0), rig.carryMix).transform;
		var backHold = Obj("Back", new Vector3(0, 1.3f, -0.3f), rig.carryMix).transform;
		rig.stick = Add<StickItem>(Obj("StickItem", parent: backHold));
		rig.stick.stick = Obj("Stick", parent: rig.stick.transform, active: false).transform;
		rig.stick.handTransform = handHold;
		rig.stick.holsterTransform = backHold;

		var pack = Obj("Protopack", active: false);
		pack.transform.SetParent(rig.carryMix, false);
		rig.protopack = Add<Protopack>(pack);
		rig.protopack.protopackGraphics = Obj("ProtopackGraphics", parent: pack.transform, active: false).transform;
		var trail = Obj("SmokeTrail", parent: pack.transform);
		rig.protopack.lineRenderer = Add<LineRenderer>(trail);
		rig.protopack.smokeTrailScript = Add<SmokeTrail>(trail);
		rig.protopack.jumpGroundPS = Add<ParticleSystem>(Obj("JumpGroundPS", parent: pack.transform));
		rig.protopack.jumpPS = Add<ParticleSystem>(Obj("JumpPS", parent: pack.transform));
		pack.SetActive(true);

		rig.seedBag = Add<SeedBag>(Obj("SeedBagItem", parent: rig.carryMix));
		rig.seedBag.seedBag = Obj("SeedBag", parent: rig.seedBag.transform, active: false).transform;
		rig.seedBag.stencilLight = Obj("SeedLight", parent: rig.seedBag.seedBag).transform;
		rig.seedBag.glassFlashRenderer = Add<Renderer>(Obj("GlassFlash", parent: rig.seedBag.seedBag, active: false));
		rig.seedBag.seedsInBag = new[] { Obj("Seed1", parent: rig.seedBag.seedBag).transform, Obj("Seed2", parent: rig.seedBag.seedBag).transform };
		rig.seedBag.handTransform = Obj("LeftHand", new Vector3(-0.5f, 1.2f, 0), rig.carryMix).transform;
		rig.seedBag.holsterTransform = Obj("Hip", new Vector3(0, 1, -0.3f), rig.carryMix).transform;
		rig.seedBag.playerSoundFxScript = rig.soundFx;
	}

	/// <summary>
	/// A carry object as the world places them, standing on the ground at position: tagged CarryObject on MoveHere(Object),
	/// a unit box, its nav obstacle, its ObjectID and its sounds (impact clips "StdImpact", "DesertImpact").
	/// </summary>
	public static Transform CarryObject(string id, Vector3 position) {
		var go = Obj(id, position, active: false);
		go.tag = "CarryObject";
		go.layer = Layer("MoveHere(Object)");
		Add<BoxCollider>(go).center = new Vector3(0, 0.5f, 0);
		Add<NavMeshObstacle>(Obj("NavObstacle", position, go.transform));
		Add<ObjectID>(go).objectID = id;
		var fx = HeadlessHost.ScriptableAsset<CarryObjectsFxScriptableObject>();
		fx.stdImpactAudioClip = HeadlessHost.Sound("StdImpact", 1);
		fx.desertImpactAudioClip = HeadlessHost.Sound("DesertImpact", 1);
		fx.impactPS = Obj("ImpactPS", new Vector3(0, -100, 0));
		Add<ParticleSystem>(fx.impactPS);
		Add<CarryObjectSoundFx>(go).CarryObjectsFxData = fx;
		go.SetActive(true);
		return go.transform;
	}

	/// <summary>The world scene's first frame loads the slot (none saved: the player keeps its place, items hidden).</summary>
	public void Load() {
		Singleton<SaveLoadManager>.Instance.LoadGame();
		HeadlessHost.Step(4);
	}

	/// <summary>Clicks a world point as the player does: the mouse over it on the main camera, pressed for a frame and released.</summary>
	public void Click(Vector3 worldPoint) {
		HeadlessHost.MousePosition = mainCamera.WorldToScreenPoint(worldPoint);
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		HeadlessHost.ReleaseMouse(0);
		HeadlessHost.Step();
	}

	/// <summary>
	/// Optional: the in-game GUI's menus as the world scene wires them. The in-game buttons (the quit button), the quit,
	/// save and demo screens with their message buttons (GUI colliders in front of the GUI camera, sending to InGameGUI),
	/// the input blocker behind them, the swipe catcher's group, and what the menus call: the camera fade (clear), the
	/// audio mixer manager with its mixer, and the fog of war a save stores. Screens start hidden.
	/// </summary>
	public void AddMenus() {
		var gui = inGameGui;
		var root = gui.transform;
		var fadeGo = Obj("CameraFade", active: false);
		cameraFade = Add<CameraFade>(fadeGo);
		cameraFade.fadeGUI = Add<GUITexture>(fadeGo);
		cameraFade.fadeGUI.color = new Color(0, 0, 0, 0);
		fadeGo.SetActive(true);
		var mixerGo = Obj("AudioMixerManager", active: false);
		mixerManager = Add<AudioMixerManager>(mixerGo);
		mixerManager.audioMixer = mixer = HeadlessHost.Mixer("MasterMixer");
		mixerGo.SetActive(true);
		var fogGo = Obj("FogOfWar", active: false);
		fogOfWar = Add<FogOfWar>(fogGo);
		fogOfWar.renderTextureCamera = Add<Camera>(Obj("FowCamera", new Vector3(0, 50, 0), fogGo.transform));
		fogOfWar.gameCameraGroup = gameCamera.transform;
		fogOfWar.fowDrawObject = Obj("FowDraw", parent: fogGo.transform, active: false).transform;
		fogOfWar.fowWorldPlane = Obj("FowPlane", parent: fogGo.transform).transform;
		fogOfWar.renderTexture = new RenderTexture(128, 128, 0);
		fogOfWar.loadFOW = Obj("LoadFow", parent: fogGo.transform).transform;
		Add<Renderer>(fogOfWar.loadFOW.gameObject);
		fogGo.SetActive(true);

		gui.cameraFadeScript = cameraFade;
		gui.fogOfWarScript = fogOfWar;
		gui.ingameButtons = Obj("IngameButtons", parent: root).transform;
		MenuButton("quit", new Vector3(-7, 4, 10), gui.ingameButtons);
		var blocker = Obj("InputBlocker", parent: root, active: false);
		blocker.transform.localPosition = new Vector3(0, 0, 12);
		blocker.tag = "GUICollider";
		Add<BoxCollider>(blocker).size = new Vector3(20, 12, 0.1f);
		gui.gameCameraInputBlocker = blocker.transform;
		gui.swipeCatcherGroup = Obj("SwipeCatcherGroup", parent: root).transform;
		gameCamera.SwipeCatchObject.transform.SetParent(gui.swipeCatcherGroup);
		Transform MenuScreen(string name) { return Obj(name, parent: root, active: false).transform; }
		gui.quitConfirmScreen = MenuScreen("QuitConfirmScreen");
		gui.quitConfirmUiGroup = MenuScreen("QuitConfirmUi");
		MenuButton("DoQuit", new Vector3(-2, 0, 10), gui.quitConfirmUiGroup);
		MenuButton("DoNotQuit", new Vector3(2, 0, 10), gui.quitConfirmUiGroup);
		gui.saveConfirmScreen = MenuScreen("SaveConfirmScreen");
		gui.saveConfirmUiGroup = MenuScreen("SaveConfirmUi");
		var save = gui.saveConfirmUiGroup;
		gui.saveUiText = Obj("SaveText", parent: save).transform;
		gui.saveDoneUiText = Obj("SaveDoneText", parent: save).transform;
		gui.confirmSaveButton = MenuButton("DoSave", new Vector3(-2, -2, 10), save).transform;
		gui.cancelSaveButton = MenuButton("DoNotSave", new Vector3(2, -2, 10), save).transform;
		gui.saveDoneButton = MenuButton("SaveDone", new Vector3(0, -3, 10), save).transform;
		gui.loadingRing = Obj("LoadingRing", parent: save).transform;
		gui.saveConfirmScreen_demo = MenuScreen("DemoSaveScreen");
		gui.saveConfirmUiGroup_demo = MenuScreen("DemoSaveUi");
		gui.demoDoneScreen_demo = MenuScreen("DemoDoneScreen");
		gui.demoDoneUiGroup_demo = MenuScreen("DemoDoneUi");
		gui.allMenuScreens = new[] { gui.quitConfirmScreen, gui.quitConfirmUiGroup, gui.saveConfirmScreen, gui.saveConfirmUiGroup,
			gui.saveConfirmScreen_demo, gui.saveConfirmUiGroup_demo, gui.demoDoneScreen_demo, gui.demoDoneUiGroup_demo };
	}

	MessageButtonBehavior MenuButton(string message, Vector3 localPosition, Transform parent) {
		var go = Obj(message + "Button", parent: parent, active: false);
		go.transform.localPosition = localPosition;
		go.tag = "GUICollider";
		Add<BoxCollider>(go).size = new Vector3(1.5f, 0.8f, 0.5f);
		var button = Add<MessageButtonBehavior>(go);
		button.GUICamera = guiCamera;
		button.sentMessage = message;
		button.receiverObject = inGameGui.gameObject;
		go.SetActive(true);
		return button;
	}

	/// <summary>
	/// Optional: the item button in the in-game GUI's item button group (shown once the player has the stick): the switch
	/// panel with hand and stick art, its pointing circle and its highlight ("Select").
	/// </summary>
	public void AddItemButton() {
		var go = Obj("ItemButton", parent: inGameGui.itemButtonGroupTransform, active: false);
		itemButton = inGameGui.itemButtonScript = Add<ItemButton>(go);
		itemButton.navPlayerScript = player;
		itemButton.switchTransform = Obj("Switch", parent: go.transform).transform;
		itemButton.handArtTransform = Obj("HandArt", parent: itemButton.switchTransform).transform;
		itemButton.stickArtTransform = Obj("StickArt", parent: itemButton.switchTransform).transform;
		itemButton.downAnimationCurve = new AnimationCurve();
		itemButton.upAnimationCurve = new AnimationCurve();
		itemButton.pointingCircleLookAtTarget = Obj("PointingTarget", new Vector3(0, 5, 0), go.transform).transform;
		itemButton.buttonPointingCircleTransform = Obj("PointingCircle", parent: go.transform).transform;
		itemButton.highlightItemButton = Anim(Obj("Highlight", parent: go.transform, active: false), "Select");
		go.SetActive(true);
	}

	/// <summary>Clicks the menu button that sends message, as the player does: the mouse over it on the GUI camera, pressed and released.</summary>
	public void PressButton(string message) {
		var button = System.Array.Find(Object.FindObjectsOfType<MessageButtonBehavior>(), b => b.sentMessage == message);
		HeadlessHost.MousePosition = guiCamera.WorldToScreenPoint(button.transform.position);
		HeadlessHost.PressMouse(0);
		HeadlessHost.Step();
		HeadlessHost.ReleaseMouse(0);
		HeadlessHost.Step();
	}

	public CameraShake cameraShake;

	/// <summary>Optional: the CameraShake on the camera group (cinematics shake through it), shaking the camera's rotation group.</summary>
	public CameraShake AddCameraShake() {
		cameraShake = Add<CameraShake>(gameCamera.gameObject);
		cameraShake.shakeTransform = gameCamera.CameraTransformGroup.transform;
		return cameraShake;
	}
}

/// <summary>Records the messages game objects send it (a listener or a clicked object standing in for a creature or a door).</summary>
public sealed class MessageLog : MonoBehaviour {
	public readonly System.Collections.Generic.List<string> got = new System.Collections.Generic.List<string>();
	void Talk() { got.Add("Talk"); }
	void PushButton() { got.Add("PushButton"); }
	void PuzzleProgress(int value) { got.Add("PuzzleProgress " + value); }
	void Damage(int value) { got.Add("Damage " + value); }
	void HitByStick(Transform player) { got.Add("HitByStick"); }
	void StartCinematicCamera(int value) { got.Add("StartCinematicCamera " + value); }
	void GotObject(GameObject value) { got.Add("GotObject " + value.name); }
	void GotPosition(Vector3 value) { got.Add("GotPosition " + value); }
	void Ping() { got.Add("Ping"); }
	void PlayStinger(int value) { got.Add("PlayStinger " + value); }
}
