/*
 * Drives the player character on a NavMeshAgent from touch or mouse input. Each frame Update casts
 * the pointer into the world and moves a follow target that the agent paths toward. When the
 * player comes close enough and slow enough to a selected "move here" object, an action is chosen
 * by that object's tag: pick up or put down a carried object, press a button, swing the stick,
 * unload seeds or talk. Off-mesh links tagged Ladder or ProtopackJump are moved through by hand
 * with agent position updates off, then the agent is warped back. Coroutines share the
 * inTransition flag, which suspends pathing and most new actions, and CurrentPlayerState, which
 * decides whether the run blend follows speed or fades out.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Start fetches a NavMeshAgent from the same GameObject, and most inspector references below are
/// used without a null check, so they must all be assigned in the scene.
/// </summary>
public class NavPlayer : MonoBehaviour {

	public Animation playerAnimation;

	/// <summary>
	/// idle and running are switched by measured speed in Update. animationDriven is set by the
	/// scripted coroutines, and only they return it to idle; while it holds, HandleRunSpeed fades
	/// the run clip weight toward zero.
	/// </summary>
	private enum PlayerState {
		idle,
		running,
		animationDriven,
	}
	/// <summary>
	/// Read by Update and HandleRunSpeed each frame; any coroutine that sets animationDriven must
	/// set idle again at its end, or the run blend stays faded out.
	/// </summary>
	private PlayerState CurrentPlayerState;
	/// <summary>
	/// Position from the last Update, used to measure speed and distance travelled; WarpPlayer
	/// overwrites it so a teleport is not counted as movement.
	/// </summary>
	private Vector3 previousPosition;
	/// <summary>
	/// Measured from frame-to-frame displacement divided by Time.deltaTime, not read from the
	/// agent, so scripted lerps and ladder climbing also count as speed.
	/// </summary>
	[HideInInspector]public float currentPlayerSpeed;
	private UnityEngine.NavMeshAgent Agent;
	public Transform followTargetTransform;
	/// <summary>
	/// Reusable path buffer, filled only when the agent's current path is partial and a fresh path
	/// has to be computed by hand.
	/// </summary>
	private UnityEngine.NavMeshPath navPath;

	/// <summary>
	/// Extra 0 to 1 factor applied on top of targetHeadLookEffect in Update;
	/// HeadLookTargetWeightCoroutine animates it so a pickup can mute the head look and then bring
	/// it back.
	/// </summary>
	private float targetHeadLookEffectLerpWeight = 1.0f;
	/// <summary>
	/// While true, Update pushes targetHeadLookEffect up or down from the distance to the follow
	/// target; LookHereCoroutine sets it false so it can drive the effect itself.
	/// </summary>
	private bool isInWalkHeadLookMode = true; //true when player is not talking to an object
	public HeadLookController headLookScript;
	/// <summary>
	/// Wanted head look strength, kept between 0 and 1 by the distance logic in Update or set
	/// directly by LookHereCoroutine.
	/// </summary>
	private float targetHeadLookEffect;
	/// <summary>
	/// Child of the follow target. It is detached while a LookHere is running, then parented back
	/// with the offset saved in Start.
	/// </summary>
	private Transform lookTarget;
	private Vector3 lookTargetLocalOffset;

	/// <summary>
	/// Set true by every scripted action (pickup, putdown, button, swing, jump, seed unload,
	/// refusals). While true, Update clears the agent path instead of recalculating it, and the
	/// move-here trigger and item switching are skipped.
	/// </summary>
	private bool inTransition = false;
	/// <summary>
	/// True from the frame an off-mesh link is entered until its handling ends; it stops Update
	/// from starting the same link branch again each frame and holds back move-here triggers.
	/// </summary>
	private bool IsTraversingLink = false;
	private bool IsLadderGoingUp = false;
	/// <summary>
	/// Climb speed in units per second. Its sign is kept in currentLadderSpeed: positive climbs up,
	/// negative climbs down.
	/// </summary>
	private float ladderSpeed = 3f;
	[HideInInspector]public bool IsOnLadder = false;
	private float currentLadderSpeed;
	/// <summary>
	/// Copy of the link being climbed, kept because later frames read its start and end points
	/// after the agent's own link data may have changed.
	/// </summary>
	private UnityEngine.OffMeshLinkData CurrLinkData;
	/// <summary>
	/// Flat facing from the link start to its end; a descent uses it turned by 180 degrees so the
	/// player faces the ladder.
	/// </summary>
	private Quaternion TargetLadderRotation;
	/// <summary>
	/// Lerp goal for entering or leaving the ladder. EndClimbingLadder reuses it as the point the
	/// agent is warped to.
	/// </summary>
	private Vector3 TargetLadderPosition;
	/// <summary>
	/// The endpoint that stops the climb. It can be swapped between start and end when the climb
	/// direction reverses mid-ladder.
	/// </summary>
	private Vector3 ladderLinkEndPosition;
	/// <summary>
	/// Subtracted from link points on ladders and jumps; at zero it leaves every height unchanged.
	/// </summary>
	private Vector3 NavMeshHeight = new Vector3(0f, 0f, 0f); //can be used to move the Nav mesh player higher/lower if needed

	public Camera mainCamera;
	public Transform playerCameraGroup;
	/// <summary>
	/// Layer index (not a mask) compared with hit.gameObject.layer to tell plain ground hits apart.
	/// </summary>
	private int CollisionGroundLayer;
	public LayerMask inputCompatibleLayerMask;
	private GameCamera gameCameraScript;
	/// <summary>
	/// Measured between GUICamera world points at depth 10. If the press drifts further than this,
	/// it cancels a pending drop on the release collider.
	/// </summary>
	private float allowedDistanceFromInitInput = 0.3f;
	/// <summary>
	/// True only from the press until the first raycast hit in inputUpdate clears it, so actions
	/// meant for the start of a press run once.
	/// </summary>
	private bool initInput = false;
	/// <summary>
	/// Tells the release-collider drift check whether to read the mouse or the first touch.
	/// </summary>
	private bool isTouchInput = true;
	/// <summary>
	/// Set when a press starts on a GUICollider; it blocks world raycasts in inputUpdate and
	/// ExitInputUpdate, and ExitInputUpdate clears it on release.
	/// </summary>
	private bool GUICollisionHit = false;

	public Transform carryMixTransform;
	public Transform releaseColliderTransform;
	[HideInInspector]public Transform carryObjectTransform; // the transform that is beeing placed in front of the player
	private bool isCarryingObject = false; //true if player have pick up an object, false if its only placed in front of player
	private Transform carryTransitionTransform; // carryTransitionTransform saves the transform from carryObjectTransform so we can deactivate it after the carry anim has ended
	private Vector3 putdownRayPos;
	private float[] rayForwardOffset;
	private float[] rayRightOffset;
	/// <summary>
	/// Set by CarryObjectRayCheck when a free placement was found, and cleared again by
	/// PutDownCarryObject.
	/// </summary>
	private bool canPlaceCarryObject = false;
	/// <summary>
	/// True while a press that started on the release collider (carrying, standing still) is held.
	/// Releasing within the allowed distance starts the drop.
	/// </summary>
	private bool releaseColliderHit = false;
	/// <summary>
	/// GUICamera world point where that press started; currentReleaseColliderInputPos is compared
	/// against it each frame.
	/// </summary>
	private Vector3 releaseColliderInputPos;
	private Vector3 currentReleaseColliderInputPos;
	private float distanceFromInitInput;
	public Camera GUICamera;
	/// <summary>
	/// Player rotation at which CarryObjectRayCheck found a free spot; a ground putdown turns the
	/// player to it.
	/// </summary>
	private Quaternion newPutdownPlayerRotation;
	/// <summary>
	/// Ground position and object rotation recorded by the successful probe, used when the drop
	/// type is ground.
	/// </summary>
	private Vector3 carryObjectPutdownPos;
	private Quaternion carryObjectPutDownRot;

	public Transform carryObjectsGroup;

	/// <summary>
	/// Read by the putdown and drop-spot logic to choose how the object is placed; this class only
	/// reads these three fields, which are assigned from outside it.
	/// </summary>
	[HideInInspector]public CarryDropSpotType currentCarryDropSpotType;
	[HideInInspector]public Vector3 currentCarryDropSpotPos;
	[HideInInspector]public Quaternion currentCarryDropSpotRot;
	public CarryObjectPlaceChecker placeCheckerScript;

	/// <summary>
	/// True from a swipe-mode touch until the finger moves more than 0.1 from swipeTapInitPos; if
	/// still true on release, the touch is treated as a tap.
	/// </summary>
	private bool swipeTapMove = false;
	private Vector3 swipeTapInitPos;
	private Vector3 swipeTapCurrentPos;
	private float swipeTapDistanceFromInitInput;
	private bool isCarryingStickItem = false;
	/// <summary>
	/// True while the stick is being taken out or put away; it blocks new item switches and the
	/// move-here trigger until the motion ends.
	/// </summary>
	private bool movableTransition = false;
	/// <summary>
	/// 0 means the stick is holstered and 1 means it is out. Update starts TakeOutItem or
	/// PutDownItem when newCarryItemNumber differs from the current value, then copies it over.
	/// </summary>
	private int currentCarryItemNumber = 0;
	private int newCarryItemNumber = 0;
	public JiggleBone hairJiggleBoneScript;
	/// <summary>
	/// Captured in Start and restored on putdown; a pickup sets the hair bone axis y to 2 while the
	/// object is carried.
	/// </summary>
	private float startHairJiggleBoneAxisY;
	/// <summary>
	/// Bit mask of both MoveHere layers, built in Start for IsInLayerMask.
	/// </summary>
	private LayerMask moveToLocationLayerMask;
	/// <summary>
	/// Holds a layer index despite its LayerMask type; it is compared directly with
	/// gameObject.layer.
	/// </summary>
	private LayerMask dropAtLocationLayer;
	[HideInInspector]public Transform moveToLocationTransform;
	/// <summary>
	/// A transform that can't become the move target: SetMoveToLocationTransformTo turns it into
	/// null, and CarryObjectSetActive refuses to touch it.
	/// </summary>
	private Transform lockedMoveToLocationTransform;
	/// <summary>
	/// Arrival distance and top speed that trigger the move-here action; both are picked per target
	/// on the first frame after the target changes.
	/// </summary>
	private float triggerDistance = 0.0f;
	private float triggerPlayerSpeed = 0.0f;
	public Transform endGamePuzzleLink;

	public PlayerTarget playerTargetScript;
	public StickItem stickItemScript;
	private bool hasStickItem = false;
	public Protopack protopackScript;
	private Bezier protopackJumpBezier;
	private string protopackJumpAnimation = "ProtopackJump_copy"; // this is just a old animation that has got its root bone removed, the animation file was imported as legacy, that is why it has the extra _copy in the name
	private bool hasProtopack = false;
	public SeedBag seedBagScript;
	private bool hasSeedBag = false;
	public PlayerSoundFX soundFxScript;
	[HideInInspector]public GroundType currentGroundType;
	public WorldGUI worldGuiScrip;
	public InGameGUI inGameGuiScrip;
	/// <summary>
	/// Adds up per-frame movement below 2 units; checked against 10000 for an achievement and saved
	/// by StorePlayerInfo.
	/// </summary>
	[HideInInspector]public float distanceTravelledInWorld = 0;
	/// <summary>
	/// Passed from LookHere to LookHereCoroutine through this field, because the coroutine is
	/// started by name and takes only the look position.
	/// </summary>
	private float lookHereDuration;
	private bool headLookWhenCarryingObject;
	private string RunAnimation = "Run_copy"; // this is just a old animation that has got its root bone removed, the animation file was imported as legacy, that is why it has the extra _copy in the name
	private string ladderLoopAnimation = "LadderLoop_copy"; // this is just a old animation that has got its root bone removed, the animation file was imported as legacy, that is why it has the extra _copy in the name
	private AudioSource linkedItemAudioSource = null;
	public Transform PlayerPutdownPosTail;
	private float voiceSoundVolume = 0.8f; // the global voice sound volume

	/// <summary>
	/// Max bending angles for the first two head look segments: the defaults are captured in Start,
	/// and the carry values (50, 20) are used while a look happens during carrying.
	/// </summary>
	private float[] defaultHeadLookMaxBendAngles = new float[2];
	private float[] carryHeadLookMaxBendAngles = new float[2]{50, 20};

	/// <summary>
	/// Speed ramp for HandleRunSpeed: paths longer than agentMaxSpeedAfterDistance run at 10,
	/// shorter ones lerp from 2 up to 10.
	/// </summary>
	private float agentMaxSpeed = 10.0f;  // this is hard coded in update, should be the same as running animation speed
	private float agentMaxSpeedAfterDistance = 2.0f;  // how far should player travel before starting to walk
	private float agentMinSpeed = 2.0f;
	public Transform ignoreTransformOnGroundRayCheck;  // ignore the transform listed here on groundRay cast, set it to only the py objects
	private ObjectID objectIdScript;

	/// <summary>
	/// Arguments for PlayAnimationCoroutine, which is started by name without parameters; the
	/// coroutine copies them on its first line, so a later PlayAnimation call does not change a run
	/// already in progress.
	/// </summary>
	private string playAnimationName;
	private bool playAnimationDoCrossfade;
	private bool playAnimationAsTransition;

	public PlayerInfoHolder playerInfoHolderScript;

	private bool initMoveToLocationFrame = true; // used to set the move here transforms off, to fix un sync issus when you recive a move here object in onetick and you are carrying an object, update the status of MoveHere Obj after one tick
	private float moveToLocationOffset = 1.0f; // used to offset the moveTransform Gizmo, exact location objects put the nav mesh agent target at the exact pos/rot of MoveHere Obj otherwise we offset it by 1 meter

	public enum GroundType {
		standard, //CollisionGround
		cave, // RockGround
		desert, // DesertGround
		dirt, // DirtGround
		stone, // StoneGround
		water, // WaterGround
	}

	/// <summary>
	/// ground means a free spot found by the ray probe; regularDropSpot snaps the object's yaw to
	/// 90 degree steps; preciseDropSpot uses the spot's rotation and needs a matching object ID.
	/// </summary>
	public enum CarryDropSpotType {
		ground,
		regularDropSpot,
		preciseDropSpot,
	}
	/// <summary>
	/// Next path corner ahead of the agent (or the one after it, if the first is very close);
	/// ladder climbing compares the player height against it to choose a direction.
	/// </summary>
	private Vector3 nextCorner;



	void Start () {
		// Every later agent call assumes this component exists; a missing agent would throw in the
		// first Update.
		Agent = GetComponent<UnityEngine.NavMeshAgent>();
		navPath = new UnityEngine.NavMeshPath();
		lookTarget = followTargetTransform.FindChild("LookTarget"); // a child to the move target that is used for head look
		lookTargetLocalOffset = lookTarget.localPosition;  // we adjust the vertical height of the player here so we save the local pos and applys it every update
		CurrentPlayerState = PlayerState.idle;
		playerAnimation.Play("Idle");
		// The run clip stays enabled on its own layer from the start, and HandleRunSpeed blends
		// idle and running only through its weight.
		playerAnimation[RunAnimation].enabled = true;
		previousPosition = transform.position;
		CollisionGroundLayer = LayerMask.NameToLayer("CollisionGround");
		gameCameraScript = playerCameraGroup.GetComponent<GameCamera>();
		// Shifts each layer index into a bit, so hits on either MoveHere layer pass IsInLayerMask.
		moveToLocationLayerMask =  (1 << LayerMask.NameToLayer("MoveHere(Object)")) | (1 << LayerMask.NameToLayer("MoveHere(ExactPos)"));
		dropAtLocationLayer = LayerMask.NameToLayer("DropAtLocation");

		// Layers set precedence: 0 idle, 1 run, 2 carry and one-shot actions, 3 item and jump
		// clips. A higher layer overrides lower ones, and AddMixingTransform limits a clip to
		// carryMixTransform and its children so the other bones keep their lower-layer motion.
		playerAnimation["Idle"].weight = 1.0f;
		playerAnimation["Idle"].layer = 0;
		playerAnimation[RunAnimation].layer = 1;
		playerAnimation["CarryObjectIdle"].layer = 2;
		playerAnimation["CarryObjectIdle"].AddMixingTransform(carryMixTransform);
		playerAnimation["NoDropCarryObject"].layer = 2;
		playerAnimation["NoDropCarryObject"].AddMixingTransform(carryMixTransform);
		playerAnimation["PickupCarryObject"].layer = 2;
		playerAnimation["DropCarryObject"].layer = 2;
		playerAnimation["StandingButtonPress"].layer = 2;
		playerAnimation["CrashStartIdle"].layer = 2;
		playerAnimation["CrashExit"].layer = 2;
		playerAnimation["WakeUp"].layer = 2;
		playerAnimation["ItemIdle"].layer = 2;
		playerAnimation["ItemIdle"].AddMixingTransform(carryMixTransform);
		playerAnimation["TakeOutItem"].layer = 3;
		playerAnimation["TakeOutItem"].AddMixingTransform(carryMixTransform);
		playerAnimation["PutAwayItem"].layer = 3;
		playerAnimation["PutAwayItem"].AddMixingTransform(carryMixTransform);
		playerAnimation["Swing1Item"].layer = 3;
		playerAnimation["Swing1Item"].AddMixingTransform(carryMixTransform);
		playerAnimation["Swing2Item"].layer = 3;
		playerAnimation["Swing2Item"].AddMixingTransform(carryMixTransform);
		playerAnimation["FullSwingItem"].layer = 3;
		playerAnimation[protopackJumpAnimation].layer = 3;

		// Saved so CarryObjectPutdown can undo the stiffer hair axis that CarryObjectPickup sets.
		startHairJiggleBoneAxisY = hairJiggleBoneScript.boneAxis.y;

		// Default bend limits for the two head look segments, restored whenever LookHereCoroutine
		// ends or a non-carry look starts.
		defaultHeadLookMaxBendAngles[0] = headLookScript.segments[0].maxBendingAngle;
		defaultHeadLookMaxBendAngles[1] = headLookScript.segments[1].maxBendingAngle;

	}

	/// <summary>
	/// Moves the follow target to a ground hit, which makes the agent path there on the next
	/// Update. It also drops a hovered carry object that was never picked up and clears any
	/// move-here target, so an earlier hit in the same drag is not acted on later.
	/// </summary>
	public void GroundHitUpdate(Vector3 rayHitPos) {
		followTargetTransform.position = rayHitPos;
		// Only a selection is cleared; a held object (isCarryingObject) or one mid-animation
		// (inTransition) is kept.
		if(carryObjectTransform != null && !isCarryingObject && !inTransition){ // This is to solve an issu where we hit a carry object with our raycast and then hit something else or nothing with the same raycast- we "forget" carry object
			carryObjectTransform = null;
		}
		if(moveToLocationTransform != null) {
			SetMoveToLocationTransformTo(null);  // This is to solve an issu where we hit a interacible object with our raycast and then hit nothing or another collider - we "forget" interaction object
		}
	}

	/// <summary>
	/// Called once when a press begins. The GUI raycast must come first so GUICollisionHit is
	/// already set when inputUpdate runs, and initInput is raised so that call can run its
	/// press-only branches.
	/// </summary>
	private void InitInputUpdate(Vector2 inputPosition) {
		Ray guiRay = GUICamera.ScreenPointToRay(inputPosition);
		RaycastHit guiHit;
		if(Physics.Raycast(guiRay, out guiHit)) {
			if(guiHit.collider.tag == "GUICollider"){
				GUICollisionHit = true;
			}
		}

		initInput = true; // this resets so this is only set on the first hit after button was pressed
		// Depth 10 gives a fixed plane in GUICamera space, so later drift checks compare like with
		// like.
		releaseColliderInputPos = GUICamera.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, 10f));
		inputUpdate(mainCamera.ScreenPointToRay(inputPosition));

	}

	/// <summary>
	/// Handles a pointer ray for both the first frame and held frames. The first hit on the input
	/// layers selects ground, move-here objects, carry objects, drop locations or ladders;
	/// press-only actions are gated by initInput, which is cleared after any hit.
	/// </summary>
	private void inputUpdate(Ray ray) {
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, inputCompatibleLayerMask) && !GUICollisionHit) { // checks a ray on all objects on the input compatible layer
			if(hit.transform.gameObject.layer == CollisionGroundLayer && initInput) {
				worldGuiScrip.SpawnGroundHitGUI(hit.point); // The actual method checks so we can only run the method on object that is part of the layer CollisionGround
			}
			// A drop preview needs a fresh press on the release collider while carrying an object,
			// standing still and not mid-action.
			if(hit.collider.gameObject.name == "ReleaseCollider" && !inTransition && isCarryingObject && currentPlayerSpeed < 0.01f && initInput) {
				releaseColliderHit = true;
				// The false argument makes the probe restore the player rotation and agent control
				// and just return what it found, so the preview can be shown without dropping
				// anything.
				GroundRayCheckHelper.RayHelperInfo rayHelperInfo = CarryObjectRayCheck(false);
				if(rayHelperInfo.groundIsOk){
					worldGuiScrip.SetDropObjectGuiToState(ShowSelectionGUI.DropObjectGuiState.show, rayHelperInfo.groudPosition);
					LookHere(rayHelperInfo.groudPosition, 1.0f, true);
				}
			}
			// Pressing anything other than the release collider hides it and the drop GUI;
			// ExitInputUpdate shows the collider again on release while carrying.
			if(hit.collider.gameObject.name != "ReleaseCollider" && releaseColliderTransform.gameObject.activeSelf && initInput){
				releaseColliderTransform.gameObject.SetActive(false);
				worldGuiScrip.SetDropObjectGuiToState(ShowSelectionGUI.DropObjectGuiState.hide, new Vector3(0,0,0));
			}
			if(hit.transform.gameObject.layer == CollisionGroundLayer) {
				GroundHitUpdate(hit.point);
			} else if (IsInLayerMask(hit.transform, moveToLocationLayerMask) && !IsObjectSameAsCarryTransitionObject(hit.transform)) { // hit is ON moveToLocationTransform layer and not carry transition object
				// Selecting a new move-here object (or the first one) spawns selection GUI;
				// pressing the current one again only respawns the GUI when no carry animation is
				// using an object.
				if(initInput) { // this only gets executs when you press down the inputs - so you can move to a completly new moveToLocationTransform and then update it while input is still down
					if(moveToLocationTransform == null){
						SetMoveToLocationTransformTo(hit.transform);
						worldGuiScrip.SpawnSelectionWorldGUI(hit.transform.position);
					}else if(moveToLocationTransform != null && hit.transform != moveToLocationTransform){
						SetMoveToLocationTransformTo(hit.transform);
						worldGuiScrip.SpawnSelectionWorldGUI(hit.transform.position);
					}else if(carryTransitionTransform == null){
						worldGuiScrip.SpawnSelectionWorldGUI(hit.transform.position);
					}
				}
				// A hovered carry object is recorded only while nothing is carried or animating,
				// so a held object can't be replaced by hovering another.
				if(hit.transform.gameObject.tag == "CarryObject" && !isCarryingObject && !inTransition && carryTransitionTransform == null){
					if(carryObjectTransform != hit.transform && carryObjectTransform != null){
						carryObjectTransform = hit.transform;
					}else if(carryObjectTransform == null){ // this stops carryObjectTransform from being overwritten if you keep hitting carry object
						carryObjectTransform = hit.transform;
					}
				}
			} else if (hit.transform.gameObject.layer == dropAtLocationLayer) {
				GroundHitUpdate(hit.point);
			} else if (hit.transform.gameObject.layer == LayerMask.NameToLayer("LadderCollider") && initInput) {
				LadderColliderHit(hit.transform, hit.point);
			}
			initInput = false;
		}
	}

	/// <summary>
	/// True only for the object currently flying to or from the player, so it can't be selected as
	/// a move target during its own animation.
	/// </summary>
	private bool IsObjectSameAsCarryTransitionObject (Transform hitTrans) {
		bool sameAsCarryTransitionObj = false;
		if(hitTrans == carryTransitionTransform && carryTransitionTransform != null) {
			sameAsCarryTransitionObj = true;  // this makes the script ignore the hit from CarryObjectTransform
		}
		return sameAsCarryTransitionObj;
	}

	private void LadderColliderHit(Transform hitTransform, Vector3 hitPoint) {
		Ladder ladderScript = hitTransform.GetComponent<Ladder>();
		if(ladderScript != null) {
			ladderScript.LadderColliderHit(this.transform, followTargetTransform, hitPoint);
		}
	}

	/// <summary>
	/// Runs on release. A pending release-collider press with little drift triggers
	/// CarryObjectRayCheck with a real drop and switches the drop GUI to activate; otherwise the
	/// drop GUI is hidden.
	/// </summary>
	private void ExitInputUpdate(Ray ray) {
		GUICollisionHit = false;
		if(releaseColliderHit && distanceFromInitInput <= allowedDistanceFromInitInput){ // check so player has not changed the position from input down - else reset releaseColliderHit to false
			releaseColliderHit = false;
			CarryObjectRayCheck();
			worldGuiScrip.SetDropObjectGuiToState(ShowSelectionGUI.DropObjectGuiState.activate, new Vector3(0,0,0));
		} else {
			releaseColliderHit = false;
			worldGuiScrip.SetDropObjectGuiToState(ShowSelectionGUI.DropObjectGuiState.hide, new Vector3(0,0,0));
		}
		// The release collider is shown again after every release while carrying, so the next
		// press can start another drop.
		if(isCarryingObject){
			releaseColliderTransform.gameObject.SetActive(true);
		}
		RaycastHit hit;
		// Only a DropAtLocation hit while carrying sets a move target here, so carried objects are
		// taken to marked spots on release and not on press.
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, inputCompatibleLayerMask) && !GUICollisionHit) {
			if(hit.transform.gameObject.layer == dropAtLocationLayer && isCarryingObject) {
				if(moveToLocationTransform == null){
					SetMoveToLocationTransformTo(hit.transform);
					//spawn gui
					worldGuiScrip.SpawnDropWorlGUI(hit.transform.position);
				}else if(moveToLocationTransform != null && hit.transform != moveToLocationTransform){
					SetMoveToLocationTransformTo(hit.transform);
					worldGuiScrip.SpawnDropWorlGUI(hit.transform.position);
				}
			}
		}
	}

	/// <summary>
	/// Sends the agent to the follow target. After a partial path it computes a full path by hand
	/// instead, and does not hand that path over while on an off-mesh link, so link traversal is
	/// not broken off.
	/// </summary>
	public void CalculateAgenPath() {
			if (Agent.enabled) {
				if (Agent.path.status != UnityEngine.NavMeshPathStatus.PathPartial) {
					Agent.SetDestination(followTargetTransform.position);
				} else {
					UnityEngine.NavMesh.CalculatePath(transform.position, followTargetTransform.position, UnityEngine.NavMesh.AllAreas, navPath);
					if (!Agent.isOnOffMeshLink) {
						Agent.SetPath(navPath);
					}
				}
			}
	}

	void Update () {

		// Pathing runs only outside scripted actions and not while a path is pending; during a
		// transition any existing path is cleared so the agent does not drift.
		if(!inTransition){
			if(!Agent.pathPending){
				CalculateAgenPath();
			}
		}else if(inTransition && Agent.hasPath){
			Agent.ResetPath();
		}
		
		// Must run before the ladder code below, which reads nextCorner.
		SetNextNavCorner();

        Vector3 vel = (transform.position - previousPosition);
        // Example: moving 0.2 units in a 0.02 second frame gives a speed of 10.
        currentPlayerSpeed = vel.magnitude / Time.deltaTime;
		// A jump of 2 units or more in one frame counts as a teleport and is not added to the
		// distance.
		if(Vector3.Distance(transform.position, previousPosition) < 2.0f){ // safeguard for the players teleport to planet transition to make the distance travelled high
			distanceTravelledInWorld += Vector3.Distance(transform.position, previousPosition);
		}
		// The achievements manager's entry 6 is checked so the achievement is set only once.
		if(distanceTravelledInWorld >= 10000.0f && !SteamAchievementsManager.instance.achivements[6].received){
			SteamAchievementsManager.instance.SetAchievement(SteamAchievementsManager.SteamAchievements.LONG_DISTANCE_TRAVELED, true, 0.0f);
		}
		previousPosition = transform.position;

		if(gameCameraScript.allowInput){
			// Single touch only. In move mode Began starts a press; in swipe mode it only records
			// a possible tap, Ended releases, and any other phase continues a move-mode drag.
			if(Input.touchCount == 1){  // if player is using finger
				if(Input.GetTouch(0).phase == TouchPhase.Began && !gameCameraScript.isSwipeInput && gameCameraScript.isMoveInput){
					InitInputUpdate(Input.GetTouch(0).position);
					isTouchInput = true;
				}else if(Input.GetTouch(0).phase == TouchPhase.Began && gameCameraScript.isSwipeInput){
					print("SwiptTapTouch");
					swipeTapMove = true;
					swipeTapInitPos = GUICamera.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 10f));
				}else if(Input.GetTouch(0).phase == TouchPhase.Ended){ // when ended the touch = leave
					ExitInputUpdate(mainCamera.ScreenPointToRay(Input.GetTouch(0).position));
					// A swipe-mode touch that never moved more than 0.1 counts as a tap: the press
					// is replayed on release as an initial input.
					if(swipeTapMove){
						initInput = true;
						inputUpdate(mainCamera.ScreenPointToRay(Input.GetTouch(0).position));
					}
				}else if(!gameCameraScript.isSwipeInput && gameCameraScript.isMoveInput){ // when phase is not began or ended but moved
					inputUpdate(mainCamera.ScreenPointToRay(Input.GetTouch(0).position));
				}
			}
			// this is not inside if touch count statement so we can use both methods at the same time on busniss mode
			if(Input.GetMouseButtonDown(0) && Input.touchCount == 0){  // when mouse clicks we run init then input
				InitInputUpdate(Input.mousePosition);
				isTouchInput = false;
			}else if(Input.GetMouseButtonUp(0) && Input.touchCount == 0){ // when mouse released
				ExitInputUpdate(mainCamera.ScreenPointToRay(Input.mousePosition));
			}else if(Input.GetMouseButton(0) && Input.touchCount == 0){ // when mouse button is pressed and held
				inputUpdate(mainCamera.ScreenPointToRay(Input.mousePosition));
			}

			// check if input is moved from initInput, when released release collider delete input - so we wont carry object when inout is deleted
			if(releaseColliderHit){
				if(!isTouchInput){
					currentReleaseColliderInputPos = GUICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f));
				}else{
					currentReleaseColliderInputPos = GUICamera.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 10f));
				}
				distanceFromInitInput = Vector2.Distance(releaseColliderInputPos, currentReleaseColliderInputPos);
				if(distanceFromInitInput > allowedDistanceFromInitInput){
					releaseColliderTransform.gameObject.SetActive(false);  // when releaseDistance is longer that allowed - set collider off
					releaseColliderHit = false;
					worldGuiScrip.SetDropObjectGuiToState(ShowSelectionGUI.DropObjectGuiState.hide, new Vector3(0,0,0));
				}
			}

			//if we are on swipe/tap mode
			if(Input.touchCount > 0 && swipeTapMove){
				swipeTapCurrentPos = GUICamera.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 10f));
				swipeTapDistanceFromInitInput = Vector2.Distance(swipeTapInitPos, swipeTapCurrentPos);
				if(swipeTapDistanceFromInitInput > 0.1f){ //  just a low number here
					swipeTapMove = false;
				}
			}
		}

		// Move-here handling: the follow target is kept near the selected object, and the tag
		// action fires when the player is close and nearly stopped.
		if(moveToLocationTransform != null && !inTransition) {
			// Trigger settings are read once per target, on the first frame after
			// SetMoveToLocationTransformTo raises the flag.
			if(initMoveToLocationFrame) { // we init the triggered settings here, this is stopping an issue with updating movers while moving
				initMoveToLocationFrame = false;
				if(moveToLocationTransform.GetComponent<EggCreatureHitLogic>() != null) { // player triggers move here trigger on distance instead of on collission
					triggerDistance = 0.5f;
					triggerPlayerSpeed = 10f;
				} else if(moveToLocationTransform.GetComponent<BatteryRobotTalkAndSmackLogic>() != null) {
					triggerDistance = 3f;
					triggerPlayerSpeed = 0.5f;
				} else {
					triggerDistance = 0.1f;
					triggerPlayerSpeed = 0.01f;
				}
				// Exact-position targets put the agent on the object's own point; others stop 1
				// unit short of it.
				if (moveToLocationTransform.gameObject.layer == LayerMask.NameToLayer ("MoveHere(ExactPos)")) {
					moveToLocationOffset = 0.0f;
				} else {
					moveToLocationOffset = 1.0f;
				}
			}

			// MoveTowards goes from the object toward the player by the offset. Example: object at
			// (0,0,0), player at (5,0,0), offset 1 gives a follow target at (1,0,0).
			followTargetTransform.position = Vector3.MoveTowards(moveToLocationTransform.position, transform.position, moveToLocationOffset);
			float distFromTargetTransform = Vector3.Distance(transform.position, followTargetTransform.position);
			// Example with default settings: the player must be within 0.1 of the follow target
			// and below 0.01 speed, and not mid stick switch or link.
			if(distFromTargetTransform < triggerDistance && currentPlayerSpeed < triggerPlayerSpeed && !movableTransition && !IsTraversingLink) {
				bool keepMoveToObject = false;
				// At most one tag action runs per arrival; afterwards the target is cleared unless
				// keepMoveToObject was set.
				if(moveToLocationTransform.tag == "EndOfGame") {
					print("You finnished the game!!!");
					endGamePuzzleLink.gameObject.SendMessage("PuzzleProgress", 1);
				} else if(moveToLocationTransform.tag == "FuelSporeShell") {
					print("do nothing because its just a SPORE SHELL"); // the fuelShell will triggger the player on collision
				} else if(isCarryingObject || isCarryingStickItem) {
					if(isCarryingObject) {
						// While carrying, reaching these tags keeps them as the move target after
						// the drop attempt below.
						if(moveToLocationTransform.tag == "CarryObject" || moveToLocationTransform.tag == "TalkToMe" || moveToLocationTransform.tag == "StandingButton"){
							print("keepMoveToObject");
							keepMoveToObject = true;
						}
						// Regular spots accept any object. Other spot types need the place checker
						// to confirm the carried object's ID, otherwise the refusal animation
						// plays.
						if(IsMoveToDropSpotEmpty(moveToLocationTransform)){
							if(currentCarryDropSpotType == CarryDropSpotType.regularDropSpot){
								PutDownCarryObject(false);
							} else if (placeCheckerScript.IsDropSpotIDCorrect(moveToLocationTransform, GetCarryObjectIDString())) {
								PutDownCarryObject(true);
							} else{
								DoNotPutDownCarryObject();
							}
						} else {
							print ("<color=red>Drop spot was not empty</color>");
							// When the chosen spot is occupied, a free placement around the player
							// is searched instead, and a drop or refusal follows.
							CarryObjectRayCheck(true);
						}
					} else if(isCarryingStickItem) {
						StartCoroutine(FullSwingItem(moveToLocationTransform));
					}
				} else if(moveToLocationTransform.tag == "CarryObject" ) {
					if(carryObjectTransform == null) {
						carryObjectTransform = moveToLocationTransform;
					}
					// Stops a running stick put-away clip so it does not mix with the pickup.
					playerAnimation.Stop("PutAwayItem");
					StartCoroutine(CarryObjectPickup());
				} else if(moveToLocationTransform.tag == "StandingButton") {
					print("press standing button");
					StartCoroutine(PressStandingButton(moveToLocationTransform));
				} else if(moveToLocationTransform.tag == "FuelSeedCollector") {
					StartCoroutine(LerpLookAtMoveHereObject(moveToLocationTransform));
					FuelSeedCollector fuelSeedCollectorScript = moveToLocationTransform.GetComponent<FuelSeedCollector>();
					if(fuelSeedCollectorScript != null) {
						// Unloading needs at least one seed and a collector that is not yet full;
						// otherwise the player plays a refusal with a deny voice.
						if(playerInfoHolderScript.numberOfFuelSeeds > 0 && fuelSeedCollectorScript.numberOfseedsCollected < fuelSeedCollectorScript.targetNumberOfSeeds) {
							print("Start to unload the seedbag");
							StartCoroutine(UnloadSeedBagCoroutine(fuelSeedCollectorScript));
						} else {
							print("Player has no seeds collected or the collector is full");
							PlayAnimation("DoNothing", true, true);
							SoundManager.instance.PlayDelayedRandom3DSound(transform.position, soundFxScript.voiceDenySounds, 1.0f, voiceSoundVolume, 0.25f, SoundManager.AudioMixerGroupType.fxSounds);
						}
					} else {
						print("<color=red> fuelSeedCollectorScript was null!! </color>");
					}
				} else if(moveToLocationTransform.tag == "StickContainer") {
					print("Stick Container player action");
					StartCoroutine(LerpLookAtMoveHereObject(moveToLocationTransform));
					StickContainer stickContainerScript = moveToLocationTransform.GetComponent<StickContainer>();
					if(stickContainerScript != null) {
						// The stick can only be taken from a container that is open, fully open
						// and still holds the stick.
						if(stickContainerScript.isOpen && stickContainerScript.fullyOpen && stickContainerScript.containsStick) {
							print("player pickup stick!");
							StartCoroutine(PickUpStickItemCoroutine(stickContainerScript));
						} else{
							print("Stick Container is closed, not ready or empty");
							PlayAnimation("DoNothing", true, true);
							SoundManager.instance.PlayDelayedRandom3DSound(transform.position, soundFxScript.voiceDenySounds, 1.0f, voiceSoundVolume, 0.25f, SoundManager.AudioMixerGroupType.fxSounds);
						}
					} else{
						print("<color=red> stickContainerScript was null!! </color>");
					}
				} else if(moveToLocationTransform.tag == "TalkToMe") {
					PlayAnimation("TalkWave", true, true);
					StartCoroutine(LerpLookAtMoveHereObject(moveToLocationTransform));
					SoundManager.instance.PlayDelayedRandom3DSound(transform.position, soundFxScript.voiceGreetSounds, 1.0f, voiceSoundVolume, 0.25f, SoundManager.AudioMixerGroupType.fxSounds);
					print("TalkToObject");
					// DontRequireReceiver lets talk targets without a Talk method be reached
					// without an error.
					moveToLocationTransform.SendMessage("Talk", this.transform, SendMessageOptions.DontRequireReceiver);
				} else {
					print("Player can not do anything here");
					StartCoroutine(LerpLookAtMoveHereObject(moveToLocationTransform));
					PlayAnimation("DoNothing", true, true);
					SoundManager.instance.PlayDelayedRandom3DSound(transform.position, soundFxScript.voiceDenySounds, 1.0f, voiceSoundVolume, 0.25f, SoundManager.AudioMixerGroupType.fxSounds);
				}
				if(!keepMoveToObject){
					SetMoveToLocationTransformTo(null);
				}
			}
		}
		// Ladder links are handled by hand. While carrying, the player first tries to put the
		// object down, and the climb only starts once nothing is carried.
		if(Agent.isOnOffMeshLink && Agent.currentOffMeshLinkData.offMeshLink != null && Agent.currentOffMeshLinkData.offMeshLink.tag == "Ladder") {
			if(!IsTraversingLink && isCarryingObject && !inTransition) {
				print("trying to enter ladder with carry object");
				CarryObjectRayCheck();
			}
			if(!IsTraversingLink && !isCarryingObject && !inTransition) {
				IsTraversingLink = true;
				CurrLinkData = Agent.currentOffMeshLinkData;
				// Agent updates are switched off so the lerps and Translate below move the
				// transform without the agent moving it back.
				Agent.updatePosition = false;
				Agent.updateRotation = false;
				Agent.velocity = Vector3.zero;
				// Flattened to the horizontal plane so the player faces along the ladder without
				// tilting.
				Vector3 LadderRotationVector = CurrLinkData.endPos - CurrLinkData.startPos;
				LadderRotationVector.y = 0.0f;
				Quaternion LadderRotation = Quaternion.LookRotation(LadderRotationVector);
				TargetLadderRotation = LadderRotation;
				if(CurrLinkData.endPos.y > transform.position.y){
					IsLadderGoingUp = true;
				} else{
					IsLadderGoingUp = false;
				}

				if(IsLadderGoingUp) {
					ladderLinkEndPosition = CurrLinkData.endPos;
					currentLadderSpeed = ladderSpeed;
					// Going up, the player is placed midway between the link ends horizontally and
					// 1.5 above the start, then LadderBottomStart plays forward before the loop
					// begins.
					TargetLadderPosition = new Vector3((CurrLinkData.startPos.x + CurrLinkData.endPos.x) * 0.5f, CurrLinkData.startPos.y - NavMeshHeight.y + 1.5f, (CurrLinkData.startPos.z + CurrLinkData.endPos.z) * 0.5f);
					LerpManager.instance.LerpVector3(transform, transform.position, TargetLadderPosition, 0.45f, 0, LerpManager.instance.LerpWorldPosition);
					LerpManager.instance.LerpRotation(transform, transform.rotation, TargetLadderRotation, 0.2f, 0, LerpManager.instance.LerpWorldRotation);
					// Ladder bottom start exit animation is 0.53sec,  when its at 0.39 the player is in line with the ladder
					StartCoroutine(StartClimbingLadder(playerAnimation["LadderBottomStart"].length, "LadderBottomStart", 1.0f, 0.0f, 0.0f));
					SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.ladderStepSound, 0.5f, 0.3f, 0.2f, SoundManager.AudioMixerGroupType.footsteps);
					SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.ladderStepSound, 1f, 0.5f, 0.4f, SoundManager.AudioMixerGroupType.footsteps);
				} else if(!IsLadderGoingUp) {
					ladderLinkEndPosition = CurrLinkData.endPos;
					// Going down, the player sits 1 below the top start, turned to face the
					// ladder, and LadderTopEnd plays backwards from its end; the loop then starts
					// at normalized time 0.5.
					currentLadderSpeed = -ladderSpeed;
					TargetLadderPosition = new Vector3((CurrLinkData.startPos.x + CurrLinkData.endPos.x) * 0.5f, CurrLinkData.startPos.y - NavMeshHeight.y - 1.0f, (CurrLinkData.startPos.z + CurrLinkData.endPos.z) * 0.5f);
					LerpManager.instance.LerpVector3(transform, transform.position, TargetLadderPosition, 0.6f, 0, LerpManager.instance.LerpWorldPosition);
					LerpManager.instance.LerpRotation(transform, transform.rotation, TargetLadderRotation * Quaternion.Euler(0, 180, 0), 0.2f, 0, LerpManager.instance.LerpWorldRotation);
					// Ladder top end exit animation 0.4 normalized time we are on top of the ladder
					StartCoroutine(StartClimbingLadder(playerAnimation["LadderTopEnd"].length, "LadderTopEnd", -1.0f, 1.0f, 0.5f));
					SoundManager.instance.Play3DSound(transform.position, soundFxScript.ladderStartClip, 0.5f, 1.0f, SoundManager.AudioMixerGroupType.footsteps, 0f, 0f);
				}
			}

			// this is where the player is climbing the ladder
			if(IsOnLadder){
				// Loop playback follows climb speed: with ladderSpeed 3 it plays at 1 going up and
				// -1 going down.
				playerAnimation[ladderLoopAnimation].speed = currentLadderSpeed/3;
				transform.Translate (Vector3.up * Time.deltaTime * currentLadderSpeed);
				if(IsLadderGoingUp){
					// The climb up stops 1 below the top end. Example: with the end at y 5 the
					// player is held at 4, then lerped onto the end point while LadderTopEnd
					// plays.
					if(transform.position.y >= ladderLinkEndPosition.y - 1.0f - NavMeshHeight.y){
						transform.position = new Vector3(transform.position.x, ladderLinkEndPosition.y - 1.0f - NavMeshHeight.y, transform.position.z);
						IsOnLadder = false;
						TargetLadderPosition = new Vector3(ladderLinkEndPosition.x, ladderLinkEndPosition.y - NavMeshHeight.y, ladderLinkEndPosition.z);
						LerpManager.instance.LerpVector3(transform, transform.position, TargetLadderPosition, 0.6f, 0, LerpManager.instance.LerpWorldPosition);
						// Ladder top end exit animation 0.4 normalized time we are on top of the ladder
						StartCoroutine(EndClimbingLadder(playerAnimation["LadderTopEnd"].length, "LadderTopEnd", 1.0f, 0.0f));
						SoundManager.instance.Play3DSound(transform.position, soundFxScript.ladderStartClip, 0.8f, 1.0f, SoundManager.AudioMixerGroupType.footsteps, 0f, 0f);
					}
				}
				if(!IsLadderGoingUp){
					// The climb down stops 1.5 above the bottom end, then LadderBottomStart plays
					// backwards to step off.
					if(transform.position.y <= ladderLinkEndPosition.y + 1.5f - NavMeshHeight.y){
						transform.position = new Vector3(transform.position.x, ladderLinkEndPosition.y + 1.5f - NavMeshHeight.y, transform.position.z);
						IsOnLadder = false;
						TargetLadderPosition = new Vector3(ladderLinkEndPosition.x, ladderLinkEndPosition.y - NavMeshHeight.y, ladderLinkEndPosition.z);
						LerpManager.instance.LerpVector3(transform, transform.position, TargetLadderPosition, 0.45f, 0, LerpManager.instance.LerpWorldPosition);
						// Ladder bottom start exit animation is 0.53sec,  when its at 0.39 the player is in line with the ladder
						StartCoroutine(EndClimbingLadder(playerAnimation["LadderBottomStart"].length, "LadderBottomStart", -1.0f, 1.0f));
					}
				}

				// Direction is re-checked each frame against nextCorner, so a new destination can
				// turn the climb around. The endpoint is then set to the higher link point when
				// going up and the lower one when going down.
				if(transform.position.y < nextCorner.y) {
					if(!IsLadderGoingUp) {
						IsLadderGoingUp = true;
						if(CurrLinkData.startPos.y > CurrLinkData.endPos.y){
							ladderLinkEndPosition = CurrLinkData.startPos;
						}else{
							ladderLinkEndPosition = CurrLinkData.endPos;
						}
					}
					currentLadderSpeed = ladderSpeed;
				} else if (transform.position.y > nextCorner.y){
					if(IsLadderGoingUp) {
						IsLadderGoingUp = false;
						if(CurrLinkData.startPos.y < CurrLinkData.endPos.y){
							ladderLinkEndPosition = CurrLinkData.startPos;
						}else{
							ladderLinkEndPosition = CurrLinkData.endPos;
						}
					}
					currentLadderSpeed = -ladderSpeed;
				}
			}

		} else if(Agent.isOnOffMeshLink && Agent.currentOffMeshLinkData.offMeshLink != null && Agent.currentOffMeshLinkData.offMeshLink.tag == "ProtopackJump" && hasProtopack && !IsTraversingLink) {

			if(!IsTraversingLink && isCarryingObject && !inTransition) {
				print("Try to place CarryObject");
				CarryObjectRayCheck();
			} else if(!IsTraversingLink && !inTransition &&  Agent.isOnOffMeshLink) {
				print("Protopack jump");
				IsTraversingLink = true;
				ProtopackJump(Agent.currentOffMeshLinkData);
			}

		} else if(Agent.isOnOffMeshLink && !IsTraversingLink) {
			print("ignore off mesh link");
			IsTraversingLink = true;
			IgnoreOffMeshLink();
		}

		HandleRunSpeed();

		// change player state here
		if(CurrentPlayerState == PlayerState.idle && !playerAnimation.IsPlaying("Idle")){
			playerAnimation.Rewind("Idle");
			playerAnimation.Play("Idle");
		}

		// Any measured movement switches to running and any stop switches back; animationDriven is
		// never changed here.
		if(currentPlayerSpeed > 0 && CurrentPlayerState == PlayerState.idle){
			CurrentPlayerState = PlayerState.running;
		}else if(currentPlayerSpeed <= 0 && CurrentPlayerState == PlayerState.running){
			CurrentPlayerState = PlayerState.idle;
		}



		// Item switching waits until nothing is carried and no action, stick switch or link is in
		// progress; the requested number is only taken over once a coroutine has been started.
		if(currentCarryItemNumber != newCarryItemNumber && !isCarryingObject && !inTransition && !movableTransition && !IsTraversingLink) {
			switch(newCarryItemNumber) {
			case 1:
				StartCoroutine("TakeOutItem");
				break;
			case 0:
				StartCoroutine("PutDownItem");
				break;
			}
			currentCarryItemNumber = newCarryItemNumber;
		}

		if(isInWalkHeadLookMode){ // This is to set the head look look at target (LookTarget under followTargetTransform) and wether its active or not
			float distFromPlayerToTarget = Vector3.Distance(transform.position, followTargetTransform.position);
			// Near the follow target the head look fades at 10 per second and elsewhere rises at
			// 2.5 per second; the two later branches clamp overshoots into 0..1 on the next frame.
			if(distFromPlayerToTarget <= 1.0f && targetHeadLookEffect > 0.0f) {
				targetHeadLookEffect -= Time.deltaTime * 10f;
			} else if(distFromPlayerToTarget > 1.0f && targetHeadLookEffect < 1.0f) {
				targetHeadLookEffect += Time.deltaTime * 2.5f;
			} else if(targetHeadLookEffect < 0.0f) {
				targetHeadLookEffect = 0.0f;
			} else if(targetHeadLookEffect > 1.0f) {
				targetHeadLookEffect = 1.0f;
			}
		}
		// Lerp from 0 with weight w gives targetHeadLookEffect times w, so a weight of 0 mutes the
		// head look completely.
		headLookScript.effect = Mathf.Lerp(0.0f, targetHeadLookEffect, targetHeadLookEffectLerpWeight);

	}

	/// <summary>
	/// Sets the agent speed from remaining path length, then the run clip speed and weight from
	/// measured speed.
	/// </summary>
	private void HandleRunSpeed() {
		float agentTargetSpeed = 0f;
		if(PathLength(Agent.path) > agentMaxSpeedAfterDistance) {
			agentTargetSpeed = agentMaxSpeed;
		} else {
			// Example: a 1 unit path gives t = 0.5, so the speed is Lerp(2, 10, 0.5) = 6.
			agentTargetSpeed = Mathf.Lerp(agentMinSpeed, agentMaxSpeed, PathLength(Agent.path)/agentMaxSpeedAfterDistance);
		}
		Agent.speed = agentTargetSpeed;

		// control run animation speed so we get the correct look while adapting to ground type
		if(currentPlayerSpeed < 10f){
			playerAnimation[RunAnimation].speed = 1f;
		}else{
			// Mathf.Lerp clamps t to 1, so with agentMaxSpeed 10 this branch also gives a speed of
			// 1.
			playerAnimation[RunAnimation].speed = Mathf.Lerp(0, agentMaxSpeed/10, currentPlayerSpeed/agentMaxSpeed);
		}

		// handle run blend weight , its the "if" that is set to 10 for running animation default speed
		float currentSpeedRatio = currentPlayerSpeed / 10.0f;
		if(CurrentPlayerState == PlayerState.animationDriven) { // if the player is not running just gradually lower the run animation weight to zero
			playerAnimation[RunAnimation].weight = Mathf.Lerp(playerAnimation[RunAnimation].weight, 0f, Time.deltaTime * 20.0f);
		} else { // either crossfade into running or into idle
			playerAnimation[RunAnimation].weight = Mathf.Lerp(playerAnimation[RunAnimation].weight, currentSpeedRatio, Time.deltaTime * 20.0f);
		}
	}

	/// <summary>
	/// Sums the straight distances between consecutive corners; a path with fewer than two corners
	/// has length 0.
	/// </summary>
	private float PathLength(UnityEngine.NavMeshPath path) {
		if(path.corners.Length < 2)
			return 0f;
		Vector3 previousCorner = path.corners[0];
		float lengthSoFar = 0.0f;
		for(int i = 1; i < path.corners.Length; i++) {
			Vector3 currentCorner = path.corners[i];
			lengthSoFar += Vector3.Distance(previousCorner, currentCorner);
			previousCorner = currentCorner;
		}
		return lengthSoFar;
	}

	/// <summary>
	/// Passing null removes the lock.
	/// </summary>
	public void SetLockMoveToLocationTransformTo(Transform trans) {
		lockedMoveToLocationTransform = trans;
		if(trans != null){
			print("<color=red>SetLockMoveToLocationTransformTo </color>" + trans.name);
		}else{
			print("<color=red>SetLockMoveToLocationTransformTo </color>" + "Null");
		}
	}

	/// <summary>
	/// Every change raises initMoveToLocationFrame so Update reads the trigger settings of the new
	/// target; a locked transform is turned into null.
	/// </summary>
	private void SetMoveToLocationTransformTo(Transform trans) {
		initMoveToLocationFrame = true;
		if (lockedMoveToLocationTransform != null && trans == lockedMoveToLocationTransform) {
			moveToLocationTransform = null; // we need to make sure that we can "override" the lock here
		} else {
			moveToLocationTransform = trans;
		}
	}

	/// <summary>
	/// Both settings are stored in fields before the coroutine is restarted by name, which stops a
	/// look already running.
	/// </summary>
	public void LookHere(Vector3 lookPosition, float lookDuration, bool carryObjectHeadLook = false) {
		headLookWhenCarryingObject = carryObjectHeadLook;
		lookHereDuration = lookDuration;
		StopCoroutine("LookHereCoroutine");
		StartCoroutine("LookHereCoroutine", lookPosition);
	}

	/// <summary>
	/// Eases the head look in over 0.15 s toward a fixed world point, holds, then eases out over
	/// 0.4 s and reattaches the look target. Example: a 1 s look holds for 1 - 0.55 = 0.45 s, and
	/// any look of 0.55 s or less holds for 0.
	/// </summary>
	IEnumerator LookHereCoroutine(Vector3 lookPos) {
		if(headLookWhenCarryingObject){ // this is to fix the neck and backbone position while carrying objects
			headLookScript.segments[0].maxBendingAngle = carryHeadLookMaxBendAngles[0];
			headLookScript.segments[1].maxBendingAngle = carryHeadLookMaxBendAngles[1];
		} else{
			headLookScript.segments[0].maxBendingAngle = defaultHeadLookMaxBendAngles[0];
			headLookScript.segments[1].maxBendingAngle = defaultHeadLookMaxBendAngles[1];
		}

		float inTime = 0.15f;
		float outTime = 0.4f;
		isInWalkHeadLookMode = false;
		// Unparented so the look point stays fixed while the follow target moves.
		lookTarget.parent = null;
		lookTarget.position = lookPos;
		float headLookStartEffect = headLookScript.effect;
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / inTime;
			targetHeadLookEffect = Mathf.Lerp (headLookStartEffect, 1.0f, Mathf.SmoothStep(0.0f, 1.0f, t));
			yield return null;
		}

		// The hold is shortened by both ramp times so the whole look lasts about lookDuration.
		lookHereDuration = lookHereDuration - (inTime + outTime);
		lookHereDuration = Mathf.Clamp(lookHereDuration, 0.0f, Mathf.Infinity);
		yield return new WaitForSeconds(lookHereDuration);

		headLookStartEffect = headLookScript.effect;
		t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / outTime;
			targetHeadLookEffect = Mathf.Lerp (headLookStartEffect, 0.0f, Mathf.SmoothStep(0.0f, 1.0f, t));
			yield return null;
		}

		lookTarget.parent = followTargetTransform;
		lookTarget.localPosition = lookTargetLocalOffset;
		isInWalkHeadLookMode = true;
		headLookScript.segments[0].maxBendingAngle = defaultHeadLookMaxBendAngles[0];
		headLookScript.segments[1].maxBendingAngle = defaultHeadLookMaxBendAngles[1];
	}

	/// <summary>
	/// Restarts the ramp, so a new weight begins from the current value rather than the old ramp's
	/// goal.
	/// </summary>
	private void SetHeadLookTargetWeight(float value) {
		StopCoroutine("HeadLookTargetWeightCoroutine");
		StartCoroutine("HeadLookTargetWeightCoroutine", value);
	}

	/// <summary>
	/// Linear 0.2 s ramp from the current weight to value.
	/// </summary>
	IEnumerator HeadLookTargetWeightCoroutine(float value) {
		float currentStartWeight = targetHeadLookEffectLerpWeight;
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / 0.2f;
			targetHeadLookEffectLerpWeight = Mathf.Lerp(currentStartWeight, value, t);
			yield return null;
		}
	}

	/// <summary>
	/// Flies the player along a Bezier from the current position to the link end, with control
	/// offsets pointing up, while the jump clip plays and the player turns toward the link
	/// direction.
	/// </summary>
	private void ProtopackJump(UnityEngine.OffMeshLinkData offmeshLinkData) {
		inTransition = true;
		protopackJumpBezier = new Bezier(transform.position, new Vector3(0, 0.1f, 0),  new Vector3(0, 1f, 0), offmeshLinkData.endPos - NavMeshHeight);

		Agent.updatePosition = false;
		Agent.updateRotation = false;

		// The flight takes 1.3 s; inTransition stays set for another 0.54 s after landing.
		StartCoroutine(ProtopackJumpCoroutine(1.30f, 0.54f));
		PlayAnimation (protopackJumpAnimation, true, false);

		Vector3 lookRotationVec = offmeshLinkData.endPos - offmeshLinkData.startPos;
		lookRotationVec.y = 0;
		Quaternion rotLookDir = Quaternion.LookRotation (lookRotationVec);
		LerpManager.instance.LerpRotation (transform, transform.rotation, rotLookDir, 0.3f, 1, LerpManager.instance.LerpWorldRotation);

		protopackScript.Jump();
		SoundManager.instance.Play3DSound(transform.position, soundFxScript.protopackJump, 1f, 0.7f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
	}

	/// <summary>
	/// t is eased through sin(t*PI/2), so the flight starts fast and slows into the landing;
	/// afterwards the link is completed and the agent warped onto the landing point.
	/// </summary>
	IEnumerator ProtopackJumpCoroutine(float lerpTime, float landDelay) {
		float newValue = 0.0f;
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / lerpTime;
			newValue = Mathf.Sin(t*Mathf.PI * 0.5f);
			Vector3 vec = protopackJumpBezier.GetPointAtTime(newValue);
			transform.position = vec;
			yield return null;
		}
		Agent.CompleteOffMeshLink();
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		Agent.Warp(transform.position);
		// Link handling ends at touchdown so Update can react to the next link, while inTransition
		// still blocks input actions until the land delay has passed.
		IsTraversingLink = false;
		yield return new WaitForSeconds(landDelay);
		inTransition = false;
	}

	/// <summary>
	/// Completes a link the player can't use and warps the agent to its current position, with
	/// updates off in between so the transform doesn't jump.
	/// </summary>
	private void IgnoreOffMeshLink() {
		Agent.updatePosition = false;
		Agent.updateRotation = false;
		Agent.CompleteOffMeshLink();
		Agent.Warp(transform.position);
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		IsTraversingLink = false;
	}

	/// <summary>
	/// Turns to the button, freezes idle, sends PushButton 0.64 s into the clip, and ends 0.05 s
	/// before the clip's length.
	/// </summary>
	IEnumerator PressStandingButton(Transform targetTransform) {
		inTransition = true;
		LerpManager.instance.LerpRotation (transform, transform.rotation, targetTransform.rotation, 0.3f, 1, LerpManager.instance.LerpWorldRotation);
		playerAnimation.Rewind("StandingButtonPress");
		playerAnimation.Play("StandingButtonPress");
		RestartOrPauseIdleAnimation(false);
		float sendDelay = 0.64f;
		yield return new WaitForSeconds(sendDelay);
		targetTransform.gameObject.SendMessage("PushButton", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(playerAnimation["StandingButtonPress"].length - sendDelay - 0.05f);
		RestartOrPauseIdleAnimation(true);
		inTransition = false;
	}

	/// <summary>
	/// Swing timeline: two swing sounds are queued, the hit messages are sent at 0.5 s, and the
	/// action ends 0.05 s before the clip's length.
	/// </summary>
	IEnumerator FullSwingItem(Transform moveHereTransform) {
		inTransition = true;
		StartCoroutine(LerpLookAtMoveHereObject(moveHereTransform));
		playerAnimation.Rewind("FullSwingItem");
		playerAnimation.Play("FullSwingItem");
		RestartOrPauseIdleAnimation(false);
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.stickSwing1, Random.Range(0.9f, 1.1f), 0.35f, 0.15f, SoundManager.AudioMixerGroupType.fxSounds);
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.stickSwing1, Random.Range(0.9f, 1.1f), 0.35f, 0.38f, SoundManager.AudioMixerGroupType.fxSounds);
		float sendHitDelay = 0.5f;
		yield return new WaitForSeconds(sendHitDelay);
		moveHereTransform.gameObject.SendMessage("Damage", 1, SendMessageOptions.DontRequireReceiver);
		moveHereTransform.gameObject.SendMessage("HitByStick", transform, SendMessageOptions.DontRequireReceiver);
		SoundManager.instance.PlayRandom3DSound(transform.position, soundFxScript.stickHitClips, Random.Range(0.8f, 1.2f), 1.0f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		CarryObjectSoundFx carryObjectSoundFx = moveHereTransform.GetComponent<CarryObjectSoundFx>();
		if(carryObjectSoundFx != null){
			carryObjectSoundFx.PlayStickSound();
		}
		SteamAchievementsManager.instance.SetStat(SteamAchievementsManager.SteamStats.stick_hits, 1, true, 0f);
		// A swung carry object is forgotten as the carry selection so it is not picked up later.
		if(moveHereTransform.gameObject.tag == "CarryObject"){
			carryObjectTransform = null;
		}
		yield return new WaitForSeconds(playerAnimation["FullSwingItem"].length - sendHitDelay - 0.05f);
		RestartOrPauseIdleAnimation(true);
		inTransition = false;
	}

	/// <summary>
	/// false freezes idle on its first frame while a one-shot clip plays; true resumes idle from
	/// the start and plays it if it had stopped.
	/// </summary>
	private void RestartOrPauseIdleAnimation(bool restart) {
		if(!restart){
			playerAnimation["Idle"].speed = 0.0f;
		}
		playerAnimation["Idle"].normalizedTime = 0.0f;
		if(restart){
			playerAnimation["Idle"].speed = 1.0f;
			if(!playerAnimation.IsPlaying("Idle")){
				playerAnimation.Play("Idle");
			}
		}
	}

	/// <summary>
	/// Exact-position targets get both rotation and position lerped onto the object, with time
	/// scaled to the angle. Example: 0.3 s per 180 degrees, so 90 degrees gives 0.15 s, which is
	/// raised to the 0.2 s minimum.
	/// </summary>
	IEnumerator LerpLookAtMoveHereObject(Transform moveHereTransform) {
		if(moveHereTransform.gameObject.layer == LayerMask.NameToLayer("MoveHere(ExactPos)")) {
			float minRotLerpTime = 0.2f;
			float fullRotLerpTime = 0.3f;
			float angleDif = Mathf.DeltaAngle(transform.eulerAngles.y, moveHereTransform.rotation.eulerAngles.y);
			angleDif = Mathf.Abs(angleDif);
			float lerpTime = fullRotLerpTime / 180 * angleDif;
			lerpTime = Mathf.Clamp(lerpTime, minRotLerpTime, Mathf.Infinity);
			Agent.updatePosition = false;
			Agent.updateRotation = false;
			LerpManager.instance.LerpRotation (transform, transform.rotation, moveHereTransform.rotation, lerpTime, 1, LerpManager.instance.LerpWorldRotation);
			LerpManager.instance.LerpVector3 (transform, transform.position, moveHereTransform.position, lerpTime, 1, LerpManager.instance.LerpWorldPosition);
			yield return new WaitForSeconds (lerpTime);
			// The agent is warped to the lerped point before updates resume, so it does not pull
			// the player back.
			Agent.Warp(moveHereTransform.position);
			Agent.updatePosition = true;
			Agent.updateRotation = true;
		}else if(moveHereTransform.gameObject.layer == LayerMask.NameToLayer("MoveHere(Object)")) {
			float lerpTime = 0.2f;

			Vector3 targetVector = moveHereTransform.position - transform.position;
			targetVector.Normalize();
			// The cross product with up gives a horizontal sideways vector; looking along it and
			// turning -90 degrees on y faces the player toward the object in 0.2 s.
			Vector3 newTargetVector = Vector3.Cross(transform.up, targetVector);
			Quaternion targetRotation;
			targetRotation = new Quaternion();
			targetRotation.SetLookRotation(newTargetVector);
			LerpManager.instance.LerpRotation (transform, transform.rotation, targetRotation * Quaternion.Euler(0, -90, 0), lerpTime, 1, LerpManager.instance.LerpWorldRotation);
			yield return new WaitForSeconds (lerpTime);

		}
	}


	/// <summary>
	/// Only records the request; Update acts on it when nothing else blocks item switching.
	/// </summary>
	public void ItemButtonPressed(int itemNumber) {
		if(hasStickItem){
			newCarryItemNumber = itemNumber;
		} else {
			print ("Player has not recived the stick yet!");
		}
	}

	/// <summary>
	/// Each switch coroutine stops the other by name (both are started by name) and stops the
	/// other's still-playing sound, so a quick re-press reverses cleanly.
	/// </summary>
	IEnumerator TakeOutItem() {
		StopCoroutine("PutDownItem");
		movableTransition = true;
		isCarryingStickItem = true;
		playerAnimation.Play("TakeOutItem");
		playerAnimation.PlayQueued("ItemIdle");
		if(linkedItemAudioSource != null && linkedItemAudioSource.clip == soundFxScript.putBackStick){
			linkedItemAudioSource.Stop();
		}
		linkedItemAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, soundFxScript.takeOutStick, Random.Range(0.8f, 1.2f), 0.15f);
		// The stick moves to the hand 0.2 s into the take-out clip.
		yield return new WaitForSeconds(0.2f);
		stickItemScript.LerpToHandOrHolster(true);
		movableTransition = false;
	}

	IEnumerator PutDownItem() {
		StopCoroutine("TakeOutItem");
		movableTransition = true;
		isCarryingStickItem = false;
		playerAnimation.CrossFade("PutAwayItem", 0.1f);
		if(linkedItemAudioSource != null && linkedItemAudioSource.clip == soundFxScript.takeOutStick){
			linkedItemAudioSource.Stop();
		}
		linkedItemAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, soundFxScript.putBackStick, Random.Range(0.8f, 1.2f), 0.15f);
		// The stick is holstered 0.3 s into the put-away crossfade.
		yield return new WaitForSeconds(0.3f);
		playerAnimation.Stop("ItemIdle"); // in updateRotation we are running a animation job that should quickly blend out ItemIdle
		stickItemScript.LerpToHandOrHolster(false);
		movableTransition = false;
	}

	/// <summary>
	/// Grass touched while holding the stick is cut, and the swing alternates between two clips;
	/// the second restarts Swing1Item at normalized time 0.15. Without the stick, grass only gets a
	/// Sway message with the player's speed.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if(isCarryingStickItem && other.tag == "Grass") {
			SoundManager.instance.PlayRandom3DSound(transform.position, soundFxScript.grassCutClips, Random.Range(0.8f, 1.2f), 0.4f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			if(playerAnimation.IsPlaying("Swing1Item")){
				playerAnimation.Rewind("Swing2Item");
				playerAnimation.CrossFade("Swing2Item", 0.1f);
			}else if(playerAnimation.IsPlaying("Swing2Item")){
				playerAnimation.Rewind("Swing1Item");
				playerAnimation.CrossFade("Swing1Item", 0.1f);
				playerAnimation["Swing1Item"].normalizedTime = 0.15f;
			}else{
				playerAnimation.Rewind("Swing1Item");
				playerAnimation.CrossFade("Swing1Item", 0.1f);
			}
			playerAnimation.PlayQueued("ItemIdle");
			// Sent without DontRequireReceiver, unlike Sway, so Unity reports an error for grass
			// without a Destroy method.
			other.SendMessage("Destroy");
		}else if(!isCarryingStickItem && other.tag == "Grass") {
			Grass.PlayerInfo sendInfo = new Grass.PlayerInfo(transform, currentPlayerSpeed);
			other.SendMessage("Sway", sendInfo, SendMessageOptions.DontRequireReceiver);
		}

		if(other.tag == "FuelSporeShell"){
			FuelSporeShell fuelSporeShellScript = other.transform.GetComponent<FuelSporeShell>();
			if(fuelSporeShellScript != null) {
				// The shell gets the seed bag, the player and whether the bag is owned.
				fuelSporeShellScript.SpawnSeed(seedBagScript.transform, transform, hasSeedBag);
			} else {
				print ("<color=red>fuelSporeShellScript is null!</color>");
			}
		}
	}

	// ----- Ladder climb animation coroutine ------
	IEnumerator StartClimbingLadder(float Duration, string StartAnimation, float animationDirection, float startNormalizedTime, float endNormalizedTime) {
		// Sets animationDriven first so HandleRunSpeed fades the run clip during the entry clip.
		CurrentPlayerState = PlayerState.animationDriven;
		// A drawn stick is holstered at once and the item number set to 0, so Update won't start
		// PutDownItem afterwards.
		if(isCarryingStickItem){
			currentCarryItemNumber = 0;
			PutDownItemOnLadder();
		}
		playerAnimation.Play(StartAnimation);
		playerAnimation[StartAnimation].speed = animationDirection;
		playerAnimation[StartAnimation].normalizedTime = startNormalizedTime;
		yield return new WaitForSeconds(Duration);
		playerAnimation.Play(ladderLoopAnimation);
		playerAnimation[ladderLoopAnimation].normalizedTime = endNormalizedTime;
		// From here Update moves the player along the ladder every frame.
		IsOnLadder = true;
	}

	/// <summary>
	/// Same as PutDownItem but without waits or crossfade, for use when a climb starts.
	/// </summary>
	private void PutDownItemOnLadder() {
		StopCoroutine("TakeOutItem");
		movableTransition = true;
		isCarryingStickItem = false;
		SoundManager.instance.Play3DSound(transform.position, soundFxScript.putBackStick, Random.Range(0.9f, 1.1f), 0.4f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		playerAnimation.Stop("ItemIdle");  // in updateRotation we are running a animation job that should quickly blend out ItemIdle
		stickItemScript.LerpToHandOrHolster(false);
		movableTransition = false;
	}

	/// <summary>
	/// After the exit clip the link is completed and the agent warped to TargetLadderPosition, the
	/// ground point at the ladder's end.
	/// </summary>
	IEnumerator EndClimbingLadder(float Duration, string StartAnimation, float animationDirection, float normalizedTime) {
		playerAnimation.Play(StartAnimation);
		playerAnimation[StartAnimation].speed = animationDirection;
		playerAnimation[StartAnimation].normalizedTime = normalizedTime;
		yield return new WaitForSeconds(Duration);
		IsTraversingLink = false;
		Agent.CompleteOffMeshLink();
		Agent.Warp(TargetLadderPosition);
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		CurrentPlayerState = PlayerState.idle;
	}

	/// <summary>
	/// Pickup timeline: turn to the object and play the pickup clip; in the last 0.3 s the object
	/// flies along a Bezier to 2.5 above the player; then it is parented to carryMixTransform and
	/// control returns.
	/// </summary>
	IEnumerator CarryObjectPickup() {
		isCarryingObject = true;
		// Marks the object as in transition so input raycasts ignore it until the end.
		carryTransitionTransform = carryObjectTransform;
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.liftFolySound, 1f, 0.3f, 0.1f, SoundManager.AudioMixerGroupType.fxSounds);
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.liftSound, 1f, 0.5f, 0.2f, SoundManager.AudioMixerGroupType.fxSounds);
		Vector3 LookPosition = carryObjectTransform.position - transform.position;
		LookPosition.y = 0.0f;
		Quaternion rotation = Quaternion.LookRotation(LookPosition);
		Quaternion TargetCarryObjectRotation = rotation;

		float animationLength = playerAnimation["PickupCarryObject"].length;
		Vector3 carryPos = transform.position + new Vector3(0, 2.5f, 0);
		float objectLerpTime = 0.3f;

		inTransition = true;
		Agent.updatePosition = false;
		Agent.updateRotation = false;
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.Play("PickupCarryObject");
		playerAnimation.PlayQueued("CarryObjectIdle");
		RestartOrPauseIdleAnimation(false);
		LerpManager.instance.LerpRotation (transform, transform.rotation, TargetCarryObjectRotation, 0.1f, 1, LerpManager.instance.LerpWorldRotation);
		SetHeadLookTargetWeight(0f);
		// Example: a 1.2 s clip waits 0.9 s, leaving 0.3 s for the flight.
		yield return new WaitForSeconds(animationLength - objectLerpTime);
		Bezier carryObjectBezier = new Bezier(
			carryObjectTransform.position,
			new Vector3(0, 0.2f, 0),
			transform.forward,
			carryPos);
		// The object's nav obstacle is turned off for the flight; the second call after it also
		// turns off its input collider while carried.
		CarryObjectSetActive(false, true);
		StartCoroutine(CarryObjectBezierCoroutine(carryObjectTransform, carryObjectTransform.position, carryPos, objectLerpTime, carryObjectBezier));

		yield return new WaitForSeconds(objectLerpTime);
		hairJiggleBoneScript.boneAxis.y = 2f;
		SetHeadLookTargetWeight(1f);
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		CarryObjectSetActive(false, false); // carry object to player
		carryObjectTransform.parent = carryMixTransform;
		RestartOrPauseIdleAnimation(true);
		CurrentPlayerState = PlayerState.idle;
		releaseColliderTransform.gameObject.SetActive(true);
		inTransition = false;
		carryTransitionTransform = null;
		// Warp re-syncs the agent to the transform after position updates were off.
		Agent.Warp(transform.position);
	}

	/// <summary>
	/// Turn duration as a fraction of a full turn, taking one second per 360 degrees. Example: 90
	/// degrees gives 0.25 s, 180 degrees gives 0.5 s.
	/// </summary>
	private float GetPlayerRotTime(float targetRotY) {
		float perc360Rot = 1f; // Lets assume its 100% at 360 angle so its easy to set how long we want 360 turn to take, if we set it to 0.5f, it should take half_max time (0.3f) to turn 360 at that speed
		float playerRotTime = Mathf.DeltaAngle (transform.eulerAngles.y, targetRotY); // rotTime are in percentage based on turnSpeed here
		playerRotTime /= 360;
		playerRotTime = Mathf.Abs (playerRotTime);
		playerRotTime *= perc360Rot;

		return playerRotTime;
	}

	/// <summary>
	/// Putdown. For drop spots the player turns and steps to a point facing the spot; for ground
	/// the player turns to the rotation the probe found. Then the object flies down along a Bezier
	/// while DropCarryObject plays, and control returns once the clip ends.
	/// </summary>
	IEnumerator CarryObjectPutdown(bool PrecisDropspotPutdown = false) {
		inTransition = true;
		carryTransitionTransform = carryObjectTransform;
		isCarryingObject = false;
		releaseColliderTransform.gameObject.SetActive(false);
		Agent.updatePosition = false;
		Agent.updateRotation = false;
		CurrentPlayerState = PlayerState.animationDriven;
		float moveSpeedMultiplayer = 0.2f;
		float playerRotTime = 0f;

		hairJiggleBoneScript.boneAxis.y = startHairJiggleBoneAxisY;

		Vector3 newCarryObjectPutdownPos;
		// PlayerPutdownPosTail is aimed at the spot, and its yaw becomes the player's target
		// rotation; the player stands about one unit back from the spot along that direction.
		if(currentCarryDropSpotType != CarryDropSpotType.ground){
			newCarryObjectPutdownPos = currentCarryDropSpotPos;

			PlayerPutdownPosTail.LookAt(currentCarryDropSpotPos);
			playerRotTime = GetPlayerRotTime(PlayerPutdownPosTail.eulerAngles.y);
			Quaternion playerLerpToRot = Quaternion.Euler (0, PlayerPutdownPosTail.eulerAngles.y, 0);
			LerpManager.instance.LerpRotation (transform, transform.rotation, playerLerpToRot, playerRotTime, 1, LerpManager.instance.LerpWorldRotation);

			Vector3 newPutdownPlayerPosition = currentCarryDropSpotPos + Quaternion.AngleAxis(PlayerPutdownPosTail.rotation.y, Vector3.up) * PlayerPutdownPosTail.forward * -1f;
			Debug.DrawRay (newPutdownPlayerPosition, Vector3.up, Color.green, 5);
			// Step time is 0.2 s per unit of distance. Example: 3 units take 0.6 s, and the code
			// waits for whichever of step and turn is longer.
			float playerMoveTime = Vector3.Distance(transform.position, newPutdownPlayerPosition);
			playerMoveTime *= moveSpeedMultiplayer;
			LerpManager.instance.LerpVector3 (transform, transform.position, newPutdownPlayerPosition, playerMoveTime, 1, LerpManager.instance.LerpWorldPosition);
			float followTargetDistance = Vector3.Distance(transform.position, followTargetTransform.position);
			if(followTargetDistance < 1.0f){
				followTargetTransform.position = newPutdownPlayerPosition;	// to stop the player from turning to the last move to objects, we need to set the followTarget here when target is ok and player is close
			}
			if(playerMoveTime > playerRotTime){
				yield return new WaitForSeconds(playerMoveTime);
			}else{
				yield return new WaitForSeconds(playerRotTime);
			}

		}else{
			newCarryObjectPutdownPos = carryObjectPutdownPos;
			playerRotTime = GetPlayerRotTime(newPutdownPlayerRotation.eulerAngles.y);
			LerpManager.instance.LerpRotation (transform, transform.rotation, newPutdownPlayerRotation, playerRotTime, 1, LerpManager.instance.LerpWorldRotation);
			yield return new WaitForSeconds(playerRotTime);
		}

		// Precise spot drops skip the impact sound.
		if(!PrecisDropspotPutdown) {
			CarryObjectSoundFx carryObjectSoundFxScript = carryObjectTransform.GetComponent<CarryObjectSoundFx>();
			if(carryObjectSoundFxScript != null){  // just fail silent, ok fallback to no sound
				carryObjectSoundFxScript.PlayPutDownImpactSound(currentGroundType, 0.3f);
			}
		}

		float animationLength = playerAnimation["DropCarryObject"].length;
		carryObjectTransform.parent = carryObjectsGroup;
		Quaternion putdownRot;
		if(currentCarryDropSpotType == CarryDropSpotType.preciseDropSpot){
			putdownRot = currentCarryDropSpotRot;
		}else if(currentCarryDropSpotType == CarryDropSpotType.regularDropSpot){
			// Regular spots snap yaw to the nearest 90 degrees. Example: 130 / 90 rounds to 1,
			// giving 90 degrees.
			putdownRot = Quaternion.Euler(0, Mathf.Round(carryObjectTransform.eulerAngles.y/90) * 90, 0);
		}else{
			// Ground drops keep only the yaw the probe found, so the object sits upright.
			putdownRot = Quaternion.Euler(0, carryObjectPutDownRot.eulerAngles.y, 0); // lock putdown rot to only y-axis
		}

		float putDownLerpSpeed = 0.4f;
		Bezier carryObjectBezier = new Bezier(
			carryObjectTransform.position,
			transform.forward,
			new Vector3(0, 0.2f, 0),
			newCarryObjectPutdownPos);
		StartCoroutine(CarryObjectBezierCoroutine(carryObjectTransform, carryObjectTransform.position, newCarryObjectPutdownPos, putDownLerpSpeed, carryObjectBezier));
		LerpManager.instance.LerpRotation(carryObjectTransform, carryObjectTransform.rotation, putdownRot, putDownLerpSpeed, 1, LerpManager.instance.LerpWorldRotation);

		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.Play("DropCarryObject");
		RestartOrPauseIdleAnimation(false);
		CarryObjectSetActive(false, true);
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.liftSoundReverced, 1f, 0.6f, 0.1f, SoundManager.AudioMixerGroupType.fxSounds);
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.liftFolySoundReverced, 1f, 0.3f, 0.6f, SoundManager.AudioMixerGroupType.fxSounds);

		// Nav obstacle and input collider are switched back on only after the clip, so the object
		// can't block the agent or be selected mid-drop.
		yield return new WaitForSeconds(animationLength); //  should be same: playerAnimation["DropCarryObject"].clip.length
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		Agent.Warp(transform.position);
		CarryObjectSetActive(true, true);
		carryObjectTransform = null;
		carryTransitionTransform = null;
		CurrentPlayerState = PlayerState.idle;
		RestartOrPauseIdleAnimation(true);
		isCarryingObject = false;
		inTransition = false;
	}

	/// <summary>
	/// Box-probes the target with half extents 0.5, leaving out the carried object's PlaceBlocker,
	/// and asks the place checker about the ground there. It returns true only when the drop type
	/// is regular or precise and the ground is free; ground type always gives false.
	/// </summary>
	private bool IsMoveToDropSpotEmpty(Transform moveToTransform) {
		Vector3 halfExtents = new Vector3(0.5f, 0.5f, 0.5f);
		Collider ignoreCollider = null;
		if(carryObjectTransform.FindChild("PlaceBlocker") != null){
			ignoreCollider = carryObjectTransform.FindChild("PlaceBlocker").GetComponent<Collider>();
		}else{
			print("<color=red>PlaceBlocker was not found on CarryObjcet</color>");
		}
		GroundRayCheckHelper.RayHelperInfo tmpRayHelperInfo = new GroundRayCheckHelper.RayHelperInfo();
		tmpRayHelperInfo = GroundRayCheckHelper.instance.GroundInfo(moveToTransform, moveToTransform, halfExtents, 4, 0, ignoreTransformOnGroundRayCheck, ignoreCollider);
		placeCheckerScript.RayCheckGroundType(moveToTransform.position, moveToTransform.eulerAngles.y, new Vector3(0.5f, 0.5f, 0.5f));
		if((currentCarryDropSpotType == CarryDropSpotType.regularDropSpot && tmpRayHelperInfo.groundIsOk) || (currentCarryDropSpotType == CarryDropSpotType.preciseDropSpot && tmpRayHelperInfo.groundIsOk)) {
			print("DropSpot Empty Check: " + "<color=orange>" + currentCarryDropSpotType + "</color>" + "  Is Ground Empty = " +  "<color=green>" + tmpRayHelperInfo.groundIsOk + "</color>");
			return true;
		}
		print("DropSpot Empty Check: " + "<color=orange>" + currentCarryDropSpotType + "</color>" + "  Is Ground Empty = " + "<color=red>" + tmpRayHelperInfo.groundIsOk + "</color>");
		return false;
	}

	/// <summary>
	/// Searches for a free placement in front of the player by turning the player step by step and
	/// asking GroundInfo each time. With triggerDrop the result starts a drop or a refusal, and
	/// control stays blocked until those coroutines release it; without it, rotation and agent
	/// control are restored and the probe result is returned.
	/// </summary>
	private GroundRayCheckHelper.RayHelperInfo CarryObjectRayCheck(bool triggerDrop = true) {
		inTransition = true;
		Agent.updatePosition = false;
		Agent.updateRotation = false;
		Quaternion savePlayerRotation = transform.rotation;
		BoxCollider coll = carryObjectTransform.GetComponent<Collider>() as BoxCollider;
		Vector3 halfExtents = coll.size;
		Collider ignoreCollider = null;
		if(carryObjectTransform.FindChild("PlaceBlocker") != null){
			ignoreCollider = carryObjectTransform.FindChild("PlaceBlocker").GetComponent<Collider>();
		}else{
			print("<color=red>PlaceBlocker was not found on CarryObjcet</color>");
		}
		int numberOfAttempts = 20;
		// 360 / 20 = 18 degrees per step.
		float dirSegment = 360/numberOfAttempts;
		float dirSum = 0;
		float dirAdd = 1f;
		canPlaceCarryObject = false;
		GroundRayCheckHelper.RayHelperInfo tmpRayHelperInfo = new GroundRayCheckHelper.RayHelperInfo();
		for(int i = 0; i < numberOfAttempts; i++) {
			tmpRayHelperInfo = GroundRayCheckHelper.instance.GroundInfo(transform, carryObjectTransform, halfExtents, 6, 1, ignoreTransformOnGroundRayCheck, ignoreCollider);
			if(tmpRayHelperInfo.groundIsOk){
				canPlaceCarryObject = true;
				carryObjectPutdownPos = tmpRayHelperInfo.groudPosition;
				carryObjectPutDownRot = carryObjectTransform.rotation;
				newPutdownPlayerRotation = transform.rotation;
				transform.rotation = savePlayerRotation;
				break;
			}
			dirSum += dirSegment;
			dirAdd = dirAdd * -1;
			// Rotations add up while the sign flips, so the tried offsets fan out: -18, +18, -36,
			// +36, up to 20 tries.
			transform.rotation = transform.rotation * Quaternion.Euler(0, dirSum * dirAdd, 0);
		}

		if(triggerDrop){
			if(canPlaceCarryObject) {
					HandleDropSpotLogic();
			} else if(!canPlaceCarryObject){
				print("<color=red> no ok putdown location </color>");
				newPutdownPlayerRotation = savePlayerRotation;
				transform.rotation = savePlayerRotation;
				DoNotPutDownCarryObject();
			}
			return null;
		} else{
			newPutdownPlayerRotation = savePlayerRotation;
			transform.rotation = savePlayerRotation;
			Agent.updatePosition = true;
			Agent.updateRotation = true;
			inTransition = false;
			return tmpRayHelperInfo;
		}
	}

	/// <summary>
	/// The place checker is given the found pose and object size before currentCarryDropSpotType is
	/// read; precise spots need an ID match, other types drop directly.
	/// </summary>
	private void HandleDropSpotLogic() {
		print("<color=yellow>Call drop colision script</color>");
		BoxCollider coll = carryObjectTransform.GetComponent<Collider>() as BoxCollider;
		placeCheckerScript.RayCheckGroundType(carryObjectPutdownPos, carryObjectPutDownRot.eulerAngles.y, coll.size);
		if(currentCarryDropSpotType == CarryDropSpotType.preciseDropSpot){
			DropSpotIDMatchCheck();
		} else if(currentCarryDropSpotType == CarryDropSpotType.regularDropSpot){
			PutDownCarryObject(false);
		} else{
			PutDownCarryObject(false);
		}
	}

	/// <summary>
	/// IDs match if equal, or equal once the last character of each is removed. Example: IDs ending
	/// in 1 and 2 with the same prefix still match.
	/// </summary>
	private void DropSpotIDMatchCheck() {
		print("drop spot ID: " + placeCheckerScript.GetDropSpotID());
		print("carry object ID: " + GetCarryObjectIDString());
		if(placeCheckerScript.GetDropSpotID() == GetCarryObjectIDString()){
			PutDownCarryObject(true);  // do nothing, just put it down at its position
		} else if(GetCarryObjectIDString() != null && (placeCheckerScript.GetDropSpotID().Substring(0, placeCheckerScript.GetDropSpotID().Length - 1) == GetCarryObjectIDString().Substring(0, GetCarryObjectIDString().Length - 1))){
			print("<color=green>Object ID match (with removed last character)</color>");
			PutDownCarryObject(true);
		} else {
			DoNotPutDownCarryObject();
		}
	}

	/// <summary>
	/// Looks up the ObjectID on the carried object each call and stores it in objectIdScript;
	/// returns null without an object or component.
	/// </summary>
	private string GetCarryObjectIDString() {
		if(carryObjectTransform != null) {
			objectIdScript = carryObjectTransform.GetComponent<ObjectID>();
			if(objectIdScript != null) {
				return objectIdScript.objectID;
			} else {
				print("<color=red> Failed to return CarryObject ID string </color>");
				return null;
			}
		} else{
			print("<color=red> Failed to return CarryObject ID string </color>");
			return null;
		}
	}

	/// <summary>
	/// Clears canPlaceCarryObject so the next probe starts fresh, then runs the putdown coroutine.
	/// </summary>
	private void PutDownCarryObject(bool PrecisDropspotPutdown = false) {
		canPlaceCarryObject = false;
		StartCoroutine(CarryObjectPutdown(PrecisDropspotPutdown));
	}

	/// <summary>
	/// Blocks input and agent movement for the refusal. If the player is on an off-mesh link, the
	/// link is completed and the agent warped so it does not stay stuck on it.
	/// </summary>
	private void DoNotPutDownCarryObject() {
		print ("Do someting about not finding a spot");
		inTransition = true;
		Agent.updatePosition = false;
		Agent.updateRotation = false;
		if(Agent.isOnOffMeshLink){
			Agent.CompleteOffMeshLink();
			Agent.Warp(transform.position);
			print("CompleteOffMeshLink");
		}
		StartCoroutine(DoNotPutDownCarryObjectCoroutine());
	}

	/// <summary>
	/// Plays the refusal and deny voice, then returns to the carry idle and releases control after
	/// the clip.
	/// </summary>
	IEnumerator DoNotPutDownCarryObjectCoroutine() {
		string animationName = "NoDropCarryObject";
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.Play(animationName);
		SoundManager.instance.PlayDelayedRandom3DSound(transform.position, soundFxScript.voiceDenySounds, 1.0f, voiceSoundVolume, 0.25f, SoundManager.AudioMixerGroupType.fxSounds);
		yield return new WaitForSeconds(playerAnimation[animationName].length);
		playerAnimation.Play("CarryObjectIdle");
		CurrentPlayerState = PlayerState.idle;
		Agent.updatePosition = true;
		Agent.updateRotation = true;
		inTransition = false;
	}

	/// <summary>
	/// Sets the carried object's NavObstacle child and its own collider; it does nothing when the
	/// carried object is the locked move target.
	/// </summary>
	private void CarryObjectSetActive(bool navColliderStatus, bool inputColliderStatus) {
		if(lockedMoveToLocationTransform != null && carryObjectTransform == lockedMoveToLocationTransform) {
			print("<color=red>Trying to run (CarryObjectSetActive) on a locked Transform: </color>" + lockedMoveToLocationTransform.name);
		} else {
			NavMeshObstacle navCollider = null;
			if(carryObjectTransform.FindChild("NavObstacle") != null){
				navCollider = carryObjectTransform.FindChild("NavObstacle").gameObject.GetComponent<NavMeshObstacle>();
			}
			if(navCollider != null){
				navCollider.enabled = navColliderStatus;
			}else{
				print ("<color=red>carry object do not have any nav mesh collider</color>");
			}
			Collider inputCollider = carryObjectTransform.GetComponent<Collider>();
			// The collider is written only when its state would change.
			if(inputCollider.enabled != inputColliderStatus){
				inputCollider.enabled = inputColliderStatus;
			}
		}
	}

	/// <summary>
	/// Moves the object along the curve with SmoothStep easing; SmoothStep clamps t, so the last
	/// frame lands exactly on the curve's end.
	/// </summary>
	IEnumerator CarryObjectBezierCoroutine(Transform objectTransform, Vector3 startPos, Vector3 endPos, float seconds, Bezier carryObjectBezier) {
		float t = 0.0f;

		while(t <= 1.0f) {
			t += Time.deltaTime / seconds;
			Vector3 vec = carryObjectBezier.GetPointAtTime(Mathf.SmoothStep(0.0f, 1.0f, t));
			objectTransform.position = vec;
			yield return null;
		}
	}

	/// <summary>
	/// Places the agent and snaps the follow target and its mover onto it so no path is started.
	/// previousPosition and speed are reset so the jump counts neither as travel nor as running.
	/// </summary>
	public void WarpPlayer (Vector3 warpPosition, float yRotation, bool warpCamera) {
		Agent.Warp(warpPosition);
		followTargetTransform.position = transform.position;
		playerTargetScript.SnapMoveFollowObject();
		transform.rotation = Quaternion.Euler(0, yRotation, 0);
		if(warpCamera) {
			gameCameraScript.WarpToPlayer();
		}
		hairJiggleBoneScript.ResetSimulation();
		previousPosition = transform.position;
		currentPlayerSpeed = 0.0f;
	}



	public void TriggerIntroSequence() {
		StartCoroutine(IntroSequenceCoroutine());
	}

	/// <summary>
	/// Warps to the fixed crash site, plays the crash idle for 2 s, then the exit clip, and returns
	/// to idle.
	/// </summary>
	IEnumerator IntroSequenceCoroutine() {
		WarpPlayer(new Vector3(7.5f, 0.0f, -229.0f), 90.0f, false);
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.Play("CrashStartIdle");
		yield return new WaitForSeconds(2f);
		playerAnimation.Play("CrashExit");
		yield return new WaitForSeconds(playerAnimation["CrashExit"].length);
		CurrentPlayerState = PlayerState.idle;

	}

	/// <summary>
	/// Stores the arguments in fields because the coroutine is started by name with no parameter.
	/// </summary>
	public void PlayAnimation(string animationName, bool doCrossfade, bool asTransition) {
		playAnimationName = animationName;
		playAnimationDoCrossfade = doCrossfade;
		playAnimationAsTransition = asTransition;
		StartCoroutine("PlayAnimationCoroutine");
	}

	/// <summary>
	/// Idle is frozen halfway through the clip, and control returns 0.05 s before its end. Example:
	/// a 2 s clip pauses idle at 1 s and ends after 1.95 s.
	/// </summary>
	IEnumerator PlayAnimationCoroutine() {
		string animationName = playAnimationName;
		bool doCrossfade = playAnimationDoCrossfade;
		bool asTransition = playAnimationAsTransition;

		// Only sets inTransition when asked, and only clears it when it set it.
		if(asTransition){
			inTransition = asTransition;
		}

		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.Rewind(animationName);
		if(doCrossfade) {
			playerAnimation.CrossFade(animationName, 0.2f);
		} else {
			playerAnimation.Play(animationName);
		}
		yield return new WaitForSeconds(playerAnimation[animationName].length/2);
		RestartOrPauseIdleAnimation(false);
		yield return new WaitForSeconds(playerAnimation[animationName].length/2 - 0.05f);
		CurrentPlayerState = PlayerState.idle;
		RestartOrPauseIdleAnimation(true);

		if(asTransition){
			inTransition = false;
		}
	}

	public void HasStickItem(bool activeSI) {
		hasStickItem = activeSI;
		stickItemScript.ShowHide(activeSI);
		inGameGuiScrip.ShowHideItemButtonGroup(activeSI);
	}

	public void HasProtopack(bool activePP) {
		hasProtopack = activePP;
		protopackScript.ShowHide(activePP);
	}

	public void TriggerReciveProtopackAnimations() {
		StartCoroutine(ReciveProtopackCoroutine());
	}

	/// <summary>
	/// The bag display is loaded from the saved seed count when shown.
	/// </summary>
	public void HasSeedBag(bool activeSB) {
		hasSeedBag = activeSB;
		seedBagScript.ShowHide(activeSB);
		if(activeSB) {
			seedBagScript.LoadNumberOfSeeds(playerInfoHolderScript.numberOfFuelSeeds);
		}
	}

	/// <summary>
	/// The bag display is told about the first seed before the stored count goes up.
	/// </summary>
	public void AddFuelSeed() {
		seedBagScript.AddSeed();
		if(playerInfoHolderScript.numberOfFuelSeeds == 0){
			seedBagScript.FirstSeedAdded();
		}
		playerInfoHolderScript.numberOfFuelSeeds++;
		if(playerInfoHolderScript.numberOfFuelSeeds == 1){
			SteamAchievementsManager.instance.SetStat(SteamAchievementsManager.SteamStats.fuel, 1, false, 6.0f);  // this is 6 sec because the autumn canister info sign (EXP) is shown after 5 sec
		}else{
			SteamAchievementsManager.instance.SetStat(SteamAchievementsManager.SteamStats.fuel, 1, true, 0.0f);
		}
	}

	/// <summary>
	/// Unloads as many seeds as the collector still needs. Example: 7 seeds, and a collector
	/// needing 5 with 2 collected, takes 3, leaving 4.
	/// </summary>
	IEnumerator UnloadSeedBagCoroutine(FuelSeedCollector fuelSeedCollectorScript) {
		inTransition = true;
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.CrossFade("SeedBagUnloadEnter", 0.2f);
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.seedBottleUnHolser, 1f, 0.3f, 1.0f, SoundManager.AudioMixerGroupType.fxSounds);
		float holserOffsetTime = 0.75f;
		float unloadInsetTime = 0.4f;
		yield return new WaitForSeconds(holserOffsetTime);
		seedBagScript.LerpToHandOrHolster(true);
		// The enter clip is cut into holster, hand and insert phases; these waits add up to its
		// length.
		yield return new WaitForSeconds(playerAnimation["SeedBagUnloadEnter"].length - holserOffsetTime - unloadInsetTime);
		int numberOfSeedsLeftToCollect = fuelSeedCollectorScript.targetNumberOfSeeds - fuelSeedCollectorScript.numberOfseedsCollected;
		int numberOfSeedsToUnload = Mathf.Clamp(playerInfoHolderScript.numberOfFuelSeeds, 0, numberOfSeedsLeftToCollect);
		print("number of seeds to unload = " + numberOfSeedsToUnload);
		fuelSeedCollectorScript.AddSeedsFromSeedBag(numberOfSeedsToUnload);
		playerInfoHolderScript.numberOfFuelSeeds -= numberOfSeedsToUnload;
		seedBagScript.UnloadSeedBag(playerInfoHolderScript.numberOfFuelSeeds);
		SoundManager.instance.Play3DSound(transform.position, soundFxScript.seedBottleInsert, 1f, 0.3f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		yield return new WaitForSeconds(unloadInsetTime);
		playerAnimation.Rewind("SeedBagUnloadExit");
		playerAnimation.Play("SeedBagUnloadExit");
		SoundManager.instance.PlayDelayed3DSound(transform.position, soundFxScript.seedBottleHolser, 1f, 0.3f, 1.8f, SoundManager.AudioMixerGroupType.fxSounds);
		RestartOrPauseIdleAnimation(false);
		holserOffsetTime = 1.8f;
		yield return new WaitForSeconds(holserOffsetTime);
		seedBagScript.LerpToHandOrHolster(false);
		yield return new WaitForSeconds(playerAnimation["SeedBagUnloadExit"].length - holserOffsetTime - 0.05f);
		CurrentPlayerState = PlayerState.idle;
		RestartOrPauseIdleAnimation(true);
		inTransition = false;
	}

	/// <summary>
	/// Timeline: the stick moves to the hand and the container is notified, the collect clip starts
	/// after 2 s, the stick appears at 1.4 s into it and is holstered 9 s into it, and ownership is
	/// granted at the end.
	/// </summary>
	IEnumerator PickUpStickItemCoroutine(StickContainer stickContainerScript){
		inTransition = true;
		stickItemScript.LerpToHandOrHolster(true);
		stickContainerScript.TriggerSendMessage();
		inGameGuiScrip.TriggerHighlightItemButton();
		yield return new WaitForSeconds(2f);
		stickContainerScript.PlayGrabStickSound();
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.CrossFade("CollectStick", 0.1f);
		float stickAppearTime = 1.4f;
		yield return new WaitForSeconds(stickAppearTime);
		RestartOrPauseIdleAnimation(false);
		stickContainerScript.ShowHideStick(false);
		stickItemScript.ShowHide(true);
		float holsterTime = 9f-stickAppearTime;
		yield return new WaitForSeconds(holsterTime);
		stickItemScript.LerpToHandOrHolster(false);
		yield return new WaitForSeconds(playerAnimation["CollectStick"].length - stickAppearTime - holsterTime - 0.05f);
		HasStickItem(true);
		playerInfoHolderScript.hasStickItem = true;
		CurrentPlayerState = PlayerState.idle;
		RestartOrPauseIdleAnimation(true);
		inTransition = false;
	}

	/// <summary>
	/// Plays a wave, a turn and a test jump. The transform is turned 180 degrees after TurnAround
	/// so the following clips start from the new facing, and agent rotation is off during the turn.
	/// </summary>
	IEnumerator ReciveProtopackCoroutine() {
		yield return new WaitForSeconds(1f);
		Agent.updateRotation = false;
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.CrossFade("TalkWave", 0.2f);
		yield return new WaitForSeconds(6.7f);
		playerAnimation.CrossFade("TurnAround", 0.2f);
		yield return new WaitForSeconds(playerAnimation["TurnAround"].length);
		transform.rotation = transform.rotation * Quaternion.Euler(0, 180, 0);
		Agent.updateRotation = true;
		playerAnimation.Play("LookBack");
		RestartOrPauseIdleAnimation(false);
		yield return new WaitForSeconds(playerAnimation["LookBack"].length);
		playerAnimation.CrossFade("ProtopackTestJump", 0.2f);
		protopackScript.Jump();
		SoundManager.instance.Play3DSound(transform.position, soundFxScript.protopackJump, 1f, 0.7f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		yield return new WaitForSeconds(playerAnimation["ProtopackTestJump"].length - 0.05f);
		CurrentPlayerState = PlayerState.idle;
		RestartOrPauseIdleAnimation(true);
		playerInfoHolderScript.hasProtopack = true;
	}

	/// <summary>
	/// Stops a running PlayAnimation so its end doesn't reset state during the seed bag pickup.
	/// </summary>
	public void PickUpFuelBag(SeedBagMurmelRoomStuff seedBagMurmelRoomScript) {
		StopCoroutine("PlayAnimationCoroutine");
		StartCoroutine(PickUpFuelBagCoroutine(seedBagMurmelRoomScript));
	}

	/// <summary>
	/// Holster time is measured from the start of the clip, so it is reduced by the pickup offset:
	/// 19.16 - 6.1 = 13.06 s after the bag is taken.
	/// </summary>
	IEnumerator PickUpFuelBagCoroutine(SeedBagMurmelRoomStuff murmelRoomScript){
		float pickupOffsetTime = 6.1f; // TIMED   6.20
		float holserSeedTime = 19.16f; // TIMED   25.36
		holserSeedTime -= pickupOffsetTime;
		inTransition = true;
		murmelRoomScript.LerpMurmelHeadLook(-1);
		seedBagScript.LerpToHandOrHolster(true);
		CurrentPlayerState = PlayerState.animationDriven;
		playerAnimation.CrossFade("CollectSeedBag", 0.1f);
		yield return new WaitForSeconds(pickupOffsetTime);
		RestartOrPauseIdleAnimation(false);
		murmelRoomScript.HideMurmelSeedBag();
		HasSeedBag(true);
		playerInfoHolderScript.hasSeedBag = true;
		yield return new WaitForSeconds(holserSeedTime);
		seedBagScript.LerpToHandOrHolster(false);
		yield return new WaitForSeconds(playerAnimation["CollectSeedBag"].length - (pickupOffsetTime + holserSeedTime) - 0.05f);
		murmelRoomScript.LerpMurmelHeadLook(1);
		CurrentPlayerState = PlayerState.idle;
		RestartOrPauseIdleAnimation(true);
		inTransition = false;
	}

	/// <summary>
	/// Copies position, yaw and travelled distance into the shared holder.
	/// </summary>
	public void StorePlayerInfo() {
		// now were are setting the info and values every time a new scene is loaded.. just in case they didnt get set prevoiusly
		print("push player info to PlayerInfoHolder");
		playerInfoHolderScript.playerPosition = transform.position;
		playerInfoHolderScript.playerRotation = transform.eulerAngles.y;
		playerInfoHolderScript.distanceTraveled = distanceTravelledInWorld;
	}

	/// <summary>
	/// Shifts 1 by the layer index and tests that bit. Example: layer 9 tests bit value 512.
	/// </summary>
	private bool IsInLayerMask(Transform myTransform, LayerMask myLayerMask) {
		return (myLayerMask.value & 1 << myTransform.gameObject.layer) > 0;
	}

	void OnDrawGizmos() {
		Gizmos.DrawSphere(nextCorner, 0.3f);
	}

	/// <summary>
	/// Chooses nextCorner as path corner 1, or corner 2 when corner 1 is within 0.5 of corner 0; a
	/// path with fewer than two corners leaves it unchanged. The debug lines draw the path in the
	/// scene view.
	/// </summary>
	private void SetNextNavCorner() {
		UnityEngine.NavMeshPath navMeshPath = Agent.path;
		bool nextCornerIsClose = false;
		for (int i = 0; i < navMeshPath.corners.Length-1 ; i++) {
			Debug.DrawLine(navMeshPath.corners[i], navMeshPath.corners[i+1], Color.red);
			if(i == 0) {
				Debug.DrawRay(navMeshPath.corners[i], Vector3.up, Color.cyan, 0f);
			}
			if (i + 1 == 1) {
				Debug.DrawRay(navMeshPath.corners[i+1], Vector3.up, Color.red, 0f);
				nextCorner = navMeshPath.corners[i+1];
				float distToCorner = Vector3.Distance(navMeshPath.corners[0], nextCorner);
				if(distToCorner < 0.5f){
					nextCornerIsClose = true;
				}
			}
			if (i + 1 == 2) {
				Debug.DrawRay(navMeshPath.corners[i+1], Vector3.up, Color.black, 0f);
			}
			if (i + 1 == 2 && nextCornerIsClose) {
				nextCorner = navMeshPath.corners[i+1];
			}
		}
	}

	/// <summary>
	/// Move target saved by StopNavAgent and restored by ResumeNavAgent.
	/// </summary>
	private Transform tmpMoveToLocationTransform;

	/// <summary>
	/// Saves and clears the move target so it can't trigger while stopped, then halts the agent.
	/// </summary>
	public void StopNavAgent() {
		tmpMoveToLocationTransform = moveToLocationTransform;
		SetMoveToLocationTransformTo(null);
		Agent.Stop();
	}

	/// <summary>
	/// Clears the path and puts the follow target on the player, so the next path request keeps it
	/// in place.
	/// </summary>
	public void StopAndResetAgent() {
		Agent.ResetPath();
		followTargetTransform.position = transform.position;
		SetMoveToLocationTransformTo(null);
	}

	/// <summary>
	/// Restores the move target from StopNavAgent; a locked transform still becomes null.
	/// </summary>
	public void ResumeNavAgent() {
		SetMoveToLocationTransformTo(tmpMoveToLocationTransform);
		Agent.Resume();
	}
}
