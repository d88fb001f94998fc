/*
 * Checks the visual world scripts in the headless host: colour overlay zones, the day and night
 * cycle with its rain, the fog-of-war reveal with its save and load, blob shadows, small looping
 * motions, UV scrolling, render queues, vertex gradients, shader lights, the wind trail and
 * LerpManager. Tests build objects directly, advance time with Run or Step, and compare material
 * colours, vectors, transforms and shader globals. The Near helpers allow a tolerance where frame
 * timing makes exact values unreliable. Assert.Equal is kept for values that a finished lerp or a
 * script sets exactly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Colour overlay, day and night, rain; fog of war; blob shadows; small motions and looks.</summary>
public class WorldLookTests : GameTest {

	/// <summary>
	/// A two-key curve from (0,0) to (1,1). The expected numbers in the tests treat it as linear,
	/// so output equals input and fractions can be worked out by hand.
	/// </summary>
	static AnimationCurve Linear() {
		var curve = new AnimationCurve();
		curve.AddKey(0, 0);
		curve.AddKey(1, 1);
		return curve;
	}

	/// <summary>
	/// Float check with a default tolerance of 0.02 that names both values in the failure message.
	/// </summary>
	static void Near(float expected, float actual, float tolerance = 0.02f) {
		Assert.True(Mathf.Abs(expected - actual) <= tolerance, "expected " + expected + " but was " + actual);
	}

	static void Near(Color expected, Color actual, float tolerance = 0.02f) {
		Near(expected.r, actual.r, tolerance); Near(expected.b, actual.b, tolerance); Near(expected.a, actual.a, tolerance);
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) {
		Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " but was " + actual);
	}

	/// <summary>
	/// Adds the vignette GUITexture and the sky-plane renderer as children of parent. The vignette
	/// comes back through out, so a caller can fill both script fields in one expression.
	/// </summary>
	static Renderer Sky(GameObject parent, out GUITexture vignette) {
		vignette = Add<GUITexture>(Obj("Vignette", parent: parent.transform));
		return Add<Renderer>(Obj("SkyPlane", parent: parent.transform));
	}

	/// <summary>
	/// The zone is made inactive so its trigger collider and colour set are in place before
	/// ColorOverlayTrigger enables. It is named after its set and placed at x on the line the
	/// player walks.
	/// </summary>
	static void Zone(WorldColorOverlay.ColorSet set, float x) {
		var zone = Obj(set + "Zone", new Vector3(x, 0, 0), active: false);
		Add<BoxCollider>(zone).isTrigger = true;
		Add<ColorOverlayTrigger>(zone).colorSet = set;
		zone.SetActive(true);
	}

	/// <summary>
	/// A crate tagged CarryObject stands in the cave zone, yet the sky stays white, so only the
	/// player's entry switches the set. The blend is half done after 1.5 s and complete by 3.5 s,
	/// timings that fit a lerp of about 3 s.
	/// </summary>
	[Fact]
	public void EnteringAColourZoneLerpsTheOverlayToItsSetFromWhereItIs() {
		var go = Obj("WorldColorOverlay", active: false);
		var overlay = Add<WorldColorOverlay>(go);
		overlay.skyPlaneRenderer = Sky(go, out overlay.vignetteGUI);
		overlay.overlayColors = new[] {
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.standard, gradientColor = Color.white, multiplyColor = Color.white },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.darkCave, gradientColor = Color.blue, multiplyColor = Color.black, vignetteAlpha = 2 },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest, gradientColor = Color.green } };
		go.SetActive(true);
		overlay.SetToColorSet(WorldColorOverlay.ColorSet.standard);
		var sky = overlay.skyPlaneRenderer.material;
		Zone(WorldColorOverlay.ColorSet.darkCave, 10);
		Zone(WorldColorOverlay.ColorSet.woodForrest, 20);
		Body("Crate", "CarryObject", new Vector3(10, 0, 0));
		var player = Body("Player", "Player", Vector3.zero);
		HeadlessHost.Run(1);
		Assert.Equal(Color.white, sky.GetColor("_GradientColor"));

		player.transform.position = new Vector3(10, 0, 0);
		HeadlessHost.Run(1.5f);
		Near(Color.Lerp(Color.white, Color.blue, 0.5f), sky.GetColor("_GradientColor"));
		HeadlessHost.Run(2f);
		Assert.Equal(Color.blue, sky.GetColor("_GradientColor"));

		// A zone entered mid-lerp carries on from the colours on screen, without a jump.
		player.transform.position = new Vector3(20, 0, 0);
		// The player enters the forest and returns to the cave halfway through that blend. The
		// next frame's colour is still near the half mix of blue and green, so the new lerp starts
		// from the colour on screen. After 3.1 s more it is back at blue.
		HeadlessHost.Run(1.5f);
		player.transform.position = new Vector3(10, 0, 0);
		HeadlessHost.Step();
		Near(Color.Lerp(Color.blue, Color.green, 0.5f), sky.GetColor("_GradientColor"), 0.03f);
		HeadlessHost.Run(3.1f);
		Assert.Equal(Color.blue, sky.GetColor("_GradientColor"));
	}

	static Gradient Fade(Color from, Color to) {
		var gradient = new Gradient();
		gradient.SetKeys(new[] { from, to }, new[] { 0f, 1f });
		return gradient;
	}

	/// <summary>
	/// The rain system, audio source and rain clip hang on the same object as the cycle, and the
	/// cycle reaches the weather only through whetherFxScript.
	/// </summary>
	[Fact]
	public void DayAndNightCycleDrivesTheSkyAndRainFallsOnlyAtNight() {
		var go = Obj("DayAndNight", active: false);
		var rain = Add<ParticleSystem>(Obj("RainPS", parent: go.transform));
		rain.SetEmissionRate(200);
		var whether = Add<WhetherFX>(go);
		whether.rainPS = rain;
		whether.audioSource = Add<AudioSource>(go);
		whether.rainAudioClip = HeadlessHost.Sound("Rain", 60);
		var cycle = Add<DayAndNightCycle>(go);
		cycle.whetherFxScript = whether;
		cycle.skyPlaneRenderer = Sky(go, out cycle.vignetteGUI);
		// Night lasts 4 s and each transition 1 s. The two gradient ranges run 0→1 and 1→0, and
		// the test expects white by day, blue at night, then white again.
		cycle.nightDuration = 4; cycle.dayNightTransitionDuration = 1;
		cycle.timeColors.gradientColors = Fade(Color.white, Color.blue);
		cycle.timeColors.multiplyColors = cycle.timeColors.vignetteColors = Fade(Color.white, Color.black);
		cycle.gradientStartEndTimes = new[] {
			new DayAndNightCycle.GradientStartEndTimes { normalizedStartTime = 0, normalizedEndTime = 1 },
			new DayAndNightCycle.GradientStartEndTimes { normalizedStartTime = 1, normalizedEndTime = 0 } };
		go.SetActive(true);
		var sky = cycle.skyPlaneRenderer.material;
		// At 2.9 s the sky is still day white. At 3.5 s it is near the mid mix, which fits dusk
		// starting at about 3 s and taking the 1 s transition.
		HeadlessHost.Run(2.9f);
		Assert.Equal(Color.white, sky.GetColor("_GradientColor"));

		// Day holds, then dusk runs the gradients through their span.
		HeadlessHost.Run(0.6f);
		Near(Color.Lerp(Color.white, Color.blue, 0.5f), sky.GetColor("_GradientColor"), 0.05f);
		Assert.False(rain.isPlaying);

		// Rain is drawn by lot each night: wait for a rainy one; it fades in to the full rate.
		Assert.True(HeadlessHost.RunUntil(() => rain.isPlaying, 60));
		Assert.Equal(Color.blue, sky.GetColor("_GradientColor"));
		// A little over 2 s into a rainy night, the emission has reached the 200 set on the system
		// and the rain audio is at volume 1.
		HeadlessHost.Run(2.1f);
		Assert.Equal(200, rain.GetEmissionRate());
		Assert.Equal(1, whether.audioSource.volume);

		// At the end of the night the rain fades out and stops while dawn brightens the sky.
		HeadlessHost.Run(2f);
		// Two seconds on, the rate lies between 1 and 199, partway through its fade. After 2.1 s
		// more, both the particles and the rain sound have stopped.
		Assert.InRange(rain.GetEmissionRate(), 1, 199);
		HeadlessHost.Run(2.1f);
		Assert.False(rain.isPlaying);
		Assert.False(whether.audioSource.isPlaying);
		Assert.Equal(Color.white, sky.GetColor("_GradientColor"));
	}

	/// <summary>
	/// Builds the fog of war: a render-texture camera 50 above the root, a world plane scaled 200
	/// by 200, a 128-square render texture, a cover renderer, and the UniqueId that the save and
	/// load in the test rely on. The root stays inactive while wiring, so enable sees every field.
	/// </summary>
	static FogOfWar Fog() {
		var go = Obj("FogOfWar", active: false);
		var fog = Add<FogOfWar>(go);
		fog.renderTextureCamera = Add<Camera>(Obj("FowCamera", new Vector3(0, 50, 0), go.transform));
		fog.gameCameraGroup = Obj("CameraGroup", new Vector3(3, 20, 4)).transform;
		fog.fowDrawObject = Obj("FowDraw", parent: go.transform, active: false).transform;
		fog.fowWorldPlane = Obj("FowPlane", new Vector3(40, 0, 60), go.transform).transform;
		fog.fowWorldPlane.localScale = new Vector3(200, 1, 200);
		fog.renderTexture = new RenderTexture(128, 128, 0);
		fog.loadFOW = Add<Renderer>(Obj("LoadFow", parent: go.transform)).transform;
		var id = Add<UniqueId>(go);
		id.uniqueId = "FogOfWar";
		id.currentSaveType = UniqueId.saveType.ObjectScript;
		id.listernerObject = go;
		go.SetActive(true);
		return fog;
	}

	/// <summary>
	/// After one frame the texture camera's orthographic size is 100, half the plane's 200 scale,
	/// and the cover still shows with the draw object off. Two frames later the cover is hidden and
	/// the draw object sits at the camera group's x and z at height 10. When the group moves, the
	/// draw object follows and switches on.
	/// </summary>
	[Fact]
	public void FogOfWarRevealFollowsTheCameraAndItsTextureComesBackAfterARestart() {
		var fog = Fog();
		var cover = fog.loadFOW.GetComponent<Renderer>();
		HeadlessHost.Step();
		Assert.Equal(100, fog.renderTextureCamera.orthographicSize);
		Assert.True(cover.enabled);
		Assert.False(fog.fowDrawObject.gameObject.activeSelf);
		HeadlessHost.Step(2);
		Assert.False(cover.enabled);
		Assert.Equal(new Vector3(3, 10, 4), fog.fowDrawObject.position);
		fog.gameCameraGroup.position = new Vector3(-7, 20, 9);
		HeadlessHost.Step();
		Assert.True(fog.fowDrawObject.gameObject.activeSelf);
		Assert.Equal(new Vector3(-7, 10, 9), fog.fowDrawObject.position);

		// What the reveal drew into the render texture is stored at a save, as InGameGUI.SaveGame does.
		fog.renderTexture.Pixels[20 * 128 + 10] = Color.white;
		fog.StoreFowTexture();
		Singleton<SaveLoadManager>.Instance.SaveGame();

		// After a host reset and rebuild, LoadGame puts the stored pixels on the cover material:
		// the drawn pixel is white and its unwritten neighbour black. The cover shows for the
		// first frames, then hides while keeping that same texture.
		HeadlessHost.Reset(dataFolder);
		fog = Fog();
		cover = fog.loadFOW.GetComponent<Renderer>();
		HeadlessHost.Step();
		Singleton<SaveLoadManager>.Instance.LoadGame();
		var shown = (Texture2D)cover.material.GetTexture("_MainTex");
		Assert.Equal(Color.white, shown.GetPixel(10, 20));
		Assert.Equal(Color.black, shown.GetPixel(11, 20));
		Assert.True(cover.enabled);
		HeadlessHost.Step(2);
		Assert.False(cover.enabled);
		Assert.Same(shown, cover.material.GetTexture("_MainTex"));
	}

	/// <summary>
	/// Shadow settings shared by both blob tests: shadow objects parked 50 below the origin, a base
	/// colour with alpha 0.6, a linear distance curve, rays against layer 10 only, and a maximum
	/// distance of 10.
	/// </summary>
	static BlobStencilShadowsSciptableObject ShadowData() {
		var data = HeadlessHost.ScriptableAsset<BlobStencilShadowsSciptableObject>();
		data.sphereShadowGameObject = Add<Renderer>(Obj("SphereShadow", new Vector3(0, -50, 0))).gameObject;
		data.boxShadowGameObject = Add<Renderer>(Obj("BoxShadow", new Vector3(0, -50, 0))).gameObject;
		data.shadowColor = new Color(0, 0, 0, 0.6f);
		data.distanceAnimationCurve = Linear();
		data.shadowLayerMask = 1 << 10;
		data.maxShadowDistance = 10;
		return data;
	}

	/// <summary>
	/// The ground top is at y 0 on layer 10, and the leaf at y 1 is on the default layer, so the
	/// shadow lands at 0.05, not on the leaf. At height 2 the fraction is 2/10 = 0.2, leaving 0.8
	/// of size 2 (1.6) and of alpha 0.6 (0.48). At height 7 the fraction of 0.7 gives 0.6 and 0.18.
	/// At 12, past the maximum, the scale is zero. The shadow keeps only the body's yaw of 30.
	/// </summary>
	[Fact]
	public void BlobShadowSitsOnTheGroundShrinkingAndFadingWithHeightAndFadesWhenTold() {
		Body("Ground", "Untagged", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100)).gameObject.layer = 10;
		Body("Leaf", "Untagged", new Vector3(0, 1, 0));
		var go = Obj("Spore", new Vector3(0, 2, 0), active: false);
		go.transform.rotation = Quaternion.Euler(20, 30, 0);
		var blob = Add<BlobStencilShadow>(go);
		blob.shadowSciptableObjectData = ShadowData();
		blob.shadowOffsetY = 0.05f;
		blob.shadowSize = 2;
		go.SetActive(true);
		var shadow = go.transform.GetChild(0);
		var material = shadow.GetComponent<Renderer>().material;
		HeadlessHost.Step();
		Near(new Vector3(0, 0.05f, 0), shadow.position);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0), shadow.rotation) < 0.01f);
		Near(1.6f, material.GetVector("_Scale").x);
		Near(new Color(0, 0, 0, 0.48f), material.color);

		go.transform.position = new Vector3(5, 7, 0);
		HeadlessHost.Step();
		Near(new Vector3(5, 0.05f, 0), shadow.position);
		Near(0.6f, material.GetVector("_Scale").x);
		Near(new Color(0, 0, 0, 0.18f), material.color);
		go.transform.position = new Vector3(5, 12, 0);
		HeadlessHost.Step();
		Assert.Equal(Vector4.zero, material.GetVector("_Scale"));

		// Faded out, it stays clear whatever the height until it is faded in again.
		go.transform.position = new Vector3(5, 2, 0);
		// Faded out over 1 s, the alpha stays 0 even after the height changes. Faded in over 0.5 s
		// at height 1, it is 0.6 × 0.9 = 0.54, and moving back to height 2 gives 0.48 again.
		blob.FadeShadow(false, 1f);
		HeadlessHost.Run(1.1f);
		go.transform.position = new Vector3(5, 1, 0);
		HeadlessHost.Run(0.5f);
		Assert.Equal(0, material.color.a);
		blob.FadeShadow(true, 0.5f);
		HeadlessHost.Run(0.6f);
		Near(new Color(0, 0, 0, 0.54f), material.color);
		go.transform.position = new Vector3(5, 2, 0);
		HeadlessHost.Step();
		Near(new Color(0, 0, 0, 0.48f), material.color);
	}

	/// <summary>
	/// With isStatic set and no ground present, the shadow is placed at the object's own pivot. It
	/// is scaled by shadowSize on every axis, marked static, and given alpha shadowAlpha.
	/// </summary>
	[Fact]
	public void SimpleBlobShadowIsPlacedOnceAtItsPivot() {
		var go = Obj("Rock", new Vector3(4, 3, 2), active: false);
		var blob = Add<SimpleBlobStencilShadow>(go);
		blob.shadowSciptableObjectData = ShadowData();
		blob.currentShadowShape = SimpleBlobStencilShadow.shadowShape.box;
		blob.shadowSize = 3;
		blob.shadowAlpha = 0.3f;
		blob.isStatic = true;
		go.SetActive(true);
		HeadlessHost.Step(2);
		var shadow = go.transform.GetChild(0);
		Assert.Equal(new Vector3(4, 3, 2), shadow.position);
		Assert.Equal(new Vector3(3, 3, 3), shadow.localScale);
		Assert.True(shadow.gameObject.isStatic);
		Assert.Equal(new Color(0, 0, 0, 0.3f), shadow.GetComponent<Renderer>().material.color);
	}

	/// <summary>
	/// Sine speeds of π/2 advance the phase a quarter turn each second. After 1 s: bob +2, swing
	/// 45°, pulse 1.5. After 2 s the pulse is at its middle, 1.25. After 3 s: bob −2, swing 315
	/// (−45), pulse 1. The bob's local position is set outright, replacing its start of (5,0,5).
	/// The fan starts at yaw 30 yet reads 90 after 1 s at 90°/s, while the wheel adds 90 to its
	/// starting 30.
	/// </summary>
	[Fact]
	public void SmallMotionsMoveSwingPulseAndTurnAtTheirSpeeds() {
		var mover = Add<SinMoveObject>(Obj("Bob", new Vector3(5, 0, 5)));
		mover.moveDistance = 2;
		mover.moveSpeed = Mathf.PI / 2;
		var swinger = Add<SinRotateObject>(Obj("Swing"));
		swinger.moveSpeed = Mathf.PI / 2;
		var pulser = Add<SinScaleObject>(Obj("Pulse"));
		pulser.maxSize = 1.5f;
		pulser.speed = Mathf.PI / 2;
		var absolute = Obj("Fan", active: false);
		absolute.transform.rotation = Quaternion.Euler(0, 30, 0);
		Add<RotateObjectInAxis>(absolute).speedInAxis = new Vector3(0, 90, 0);
		absolute.SetActive(true);
		var relative = Add<RotateObjects>(Obj("Wheel"));
		relative.transform.rotation = Quaternion.Euler(0, 30, 0);
		HeadlessHost.Run(1);
		Near(new Vector3(0, 2, 0), mover.transform.localPosition);
		Near(45, swinger.transform.localEulerAngles.y, 0.1f);
		Near(1.5f, pulser.transform.localScale.x, 0.01f);
		Near(90, absolute.transform.eulerAngles.y, 0.1f);
		Near(120, relative.transform.eulerAngles.y, 0.1f);
		HeadlessHost.Run(1);
		Near(1.25f, pulser.transform.localScale.y, 0.01f);
		HeadlessHost.Run(1);
		Near(new Vector3(0, -2, 0), mover.transform.localPosition);
		Near(315, swinger.transform.localEulerAngles.y, 0.1f);
		Near(1, pulser.transform.localScale.z, 0.01f);
	}

	/// <summary>
	/// The rate times 3.2 s is (0.8, −1.6), and the expected y of −0.6 shows the offset wrapping
	/// past a whole unit. Only material 1 scrolls, and with the renderer disabled the offset holds
	/// still.
	/// </summary>
	[Fact]
	public void ScrollingUVsScrollTheChosenMaterialWhileShown() {
		var go = Obj("River", active: false);
		var renderer = Add<Renderer>(go);
		renderer.materials = new[] { HeadlessHost.MaterialAsset("Bed"), HeadlessHost.MaterialAsset("Water") };
		var scroll = Add<ScrollingUVs>(go);
		scroll.materialIndex = 1;
		scroll.uvAnimationRate = new Vector2(0.25f, -0.5f);
		go.SetActive(true);
		HeadlessHost.Run(3.2f);
		var water = renderer.materials[1];
		Near(0.8f, water.GetTextureOffset("_MainTex").x, 0.001f);
		Near(-0.6f, water.GetTextureOffset("_MainTex").y, 0.001f);
		Assert.Equal(new Vector2(0, 0), renderer.materials[0].GetTextureOffset("_MainTex"));
		renderer.enabled = false;
		HeadlessHost.Run(0.5f);
		Near(0.8f, water.GetTextureOffset("_MainTex").x, 0.001f);
	}

	/// <summary>
	/// Vertex colours blend by height between the bottom and top colours: heights 0, 0.5 and 1 give
	/// black, the half mix and white. They go on the instance mesh and leave the shared asset
	/// without colours. A single queue sets only the first material, leaving the second at 2000,
	/// while the queues list sets the materials in order and its third entry goes unused. The lamp
	/// publishes its position as _Lamp_pos with w 0, and its scale of 4 as _Lamp_radius.
	/// </summary>
	[Fact]
	public void GradientVertexColoursQueuesAndShaderLightsAreSetUp() {
		var go = Obj("Crystal", active: false);
		var shared = HeadlessHost.MeshAsset("Crystal", new[] { new Vector3(0, 0, 0), new Vector3(1, 0.5f, 0), new Vector3(0, 1, 1) });
		Add<MeshFilter>(go).sharedMesh = shared;
		var gradient = Add<SetGradientVertexColors>(go);
		gradient.bottomGradienColor = Color.black;
		gradient.topGradienColor = Color.white;
		var renderer = Add<Renderer>(go);
		renderer.materials = new[] { HeadlessHost.MaterialAsset("Outer"), HeadlessHost.MaterialAsset("Inner") };
		Add<SetRenderQueue>(go).queue = 3100;
		var layered = Add<Renderer>(Obj("Layered", active: false));
		layered.materials = new[] { HeadlessHost.MaterialAsset("A"), HeadlessHost.MaterialAsset("B") };
		Add<SetRenderQueue>(layered.gameObject).queues = new[] { 3001, 3002, 3003 };
		var lamp = Add<ShaderLight>(Obj("Lamp", new Vector3(1, 2, 3)));
		lamp.transform.localScale = new Vector3(4, 4, 4);
		go.SetActive(true);
		layered.gameObject.SetActive(true);
		Assert.Equal(new[] { Color.black, Color.Lerp(Color.black, Color.white, 0.5f), Color.white }, go.GetComponent<MeshFilter>().mesh.colors);
		Assert.Empty(shared.colors);
		HeadlessHost.Step();
		Assert.Equal(new[] { 3100, 2000 }, renderer.materials.Select(m => m.renderQueue));
		Assert.Equal(new[] { 3001, 3002 }, layered.sharedMaterials.Select(m => m.renderQueue));
		Assert.Equal(new Vector4(1, 2, 3, 0), Shader.GetGlobalVector("_Lamp_pos"));
		Assert.Equal(5, Shader.GetGlobalFloat("_Lamp_falloff"));
		Assert.Equal(4, Shader.GetGlobalFloat("_Lamp_radius"));
	}

	/// <summary>
	/// Adds a BezierCurve under group with one child per point, in the given order.
	/// </summary>
	static void Curve(Transform group, params Vector3[] points) {
		var curve = Add<BezierCurve>(Obj("Curve", parent: group));
		foreach (var point in points) Obj("Point", point, curve.transform);
	}

	/// <summary>
	/// The curve group starts inactive, and the wind script switches it on when it enables.
	/// </summary>
	[Fact]
	public void WindTrailBlowsAlongADifferentCurveEachTime() {
		var go = Obj("Wind", active: false);
		var wind = Add<BezierWindTrail>(go);
		var trail = Add<TrailRenderer>(Obj("Trail", parent: go.transform));
		trail.time = 2;
		trail.startWidth = 0.5f;
		wind.trailTransform = trail.transform;
		wind.bezierCurveGroup = Obj("Curves", parent: go.transform, active: false).transform;
		Curve(wind.bezierCurveGroup, new Vector3(0, 5, 0), new Vector3(15, 5, 0), new Vector3(30, 5, 0));
		Curve(wind.bezierCurveGroup, new Vector3(0, 5, 0), new Vector3(0, 5, 15), new Vector3(0, 5, 30));
		wind.scaleAnimationCurve = Linear();
		go.SetActive(true);
		Assert.True(wind.bezierCurveGroup.gameObject.activeSelf);

		var alongX = new System.Collections.Generic.List<bool>();
		for (int run = 0; run < 3; run++) {
			// Each run waits for the trail to return to the curves' shared start (0,5,0). One
			// second later it is halfway, with x + z near 15, and its width is 0.25, half of 0.5
			// through the linear scale curve. It then finishes at the far end, 30, with a trail
			// time of 0.
			Assert.True(HeadlessHost.RunUntil(() => trail.transform.position.y == 5 && trail.transform.position.x + trail.transform.position.z < 1, 3.1f));
				HeadlessHost.Run(1);
			var p = trail.transform.position;
			Near(15, p.x + p.z, 0.5f);
			Near(0.25f, trail.startWidth);
			alongX.Add(p.x > p.z);
			Assert.True(HeadlessHost.RunUntil(() => trail.time == 0, 1.1f));
			Near(30, trail.transform.position.x + trail.transform.position.z, 0.01f);
		}
		// With only two curves, consecutive runs must differ, so the trail alternates between
		// them.
		Assert.NotEqual(alongX[0], alongX[1]);
		Assert.NotEqual(alongX[1], alongX[2]);
	}

	[Fact]
	public void LerpManagerEasesValuesToTheirTargets() {
		var managers = Obj("Managers", active: false);
		Add<LerpManager>(managers);
		var instances = Add<InstancesParent>(managers);
		// Enabling the managers object sets InstancesParent.instance and LerpManager.instance,
		// which the calls below use.
		managers.SetActive(true);
		Assert.Same(instances, InstancesParent.instance);
		var bar = Obj("LetterboxTop").transform;
		var body = Obj("Body").transform;
		var grass = Obj("Grass").transform;
		var lerp = LerpManager.instance;
		// The 0.8 s bar lerp uses type 1, the 1 s rotation type 2, and the grass scale
		// LoopType.once. After 0.2 s, linear lerps would be at 2.5, 18° and 0.8.
		lerp.LerpVector3(bar, Vector3.zero, new Vector3(0, 10, 0), 0.8f, 1, lerp.LerpLocalPosition);
		lerp.LerpRotation(body, Quaternion.identity, Quaternion.Euler(0, 90, 0), 1f, 2, lerp.LerpWorldRotation);
		lerp.LerpVector3(grass, Vector3.one, Vector3.zero, 1f, LerpManager.LoopType.once, lerp.LerpLocalScale);
		HeadlessHost.Run(0.2f);
		// Ease in-out starts behind a linear lerp, ease-in ahead of it, once is linear.
		Assert.InRange(bar.localPosition.y, 1f, 2.2f);
		Assert.InRange(body.eulerAngles.y, 22f, 30f);
		Near(0.8f, grass.localScale.x, 0.03f);
		// By 1.1 s every lerp has finished, and each value is exactly its target.
		HeadlessHost.Run(0.9f);
		Assert.Equal(new Vector3(0, 10, 0), bar.localPosition);
		Assert.Equal(Quaternion.Euler(0, 90, 0), body.rotation);
		Assert.Equal(Vector3.zero, grass.localScale);
	}
}
