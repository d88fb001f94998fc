/*
 * Drives an orthographic follow camera from touch, mouse and keyboard input, and runs scripted
 * cinematic moves. Each frame, Update converts touches to world points on GUICamera. It turns
 * swipes that start on SwipeCatchObject, right-mouse drags and A/D or arrow keys into yaw on
 * CameraTransformTarget, and turns pinches, mouse drags, W/S keys and the scroll wheel into
 * ProjectionSize. The rig then eases toward the player, toward that rotation and toward that size.
 * When allowInput changes, Update runs a one-time switch between gameplay and a letterboxed mode
 * with the GUI and cursor hidden. SmoothCinematicLerp moves the rig toward
 * cinematicTransformTarget, whose localScale.x carries the zoom.
 */
using UnityEngine;
using System.Collections;

public class GameCamera : MonoBehaviour {
	
	public GameObject playerObject;
	private NavPlayer playerScript;
	public Transform cinematicTransformTarget;
	/// <summary>
	/// Rotation the rig eases toward; every input rotation is applied here, not to
	/// CameraTransformGroup.
	/// </summary>
	public GameObject CameraTransformTarget;
	public GameObject CameraTransformGroup;
	public Camera mainCamera;
	public float maxZoom = 100;
	public float minZoom = 8;
	/// <summary>
	/// Target orthographic size. Input changes it, Update keeps it between minZoom and maxZoom, and
	/// mainCamera.orthographicSize eases toward it.
	/// </summary>
	[HideInInspector]
	public float ProjectionSize;
	public Camera GUICamera;
	public GameObject SwipeCatchObject;
	private Collider swipeCatchObjectCollider;
	[HideInInspector]
	public bool isSwipeInput;
	[HideInInspector]
	public float cameraPositionLerpSpeed;
	[HideInInspector]
	public float cameraRotationLerpSpeed;
	[HideInInspector]
	public float cameraZoomLerpSpeed;
	/// <summary>
	/// -1 means no finger owns the swipe. It is set when a lone touch begins on the swipe catch
	/// collider and cleared when that finger ends.
	/// </summary>
	private int swipeFingerID = -1;
	private bool PinchMove;
	private Vector3 prevMouseWorldPosition;
	[HideInInspector]
	public bool isMoveInput;
	public GameObject followTargetObject;
	public GameObject GUILetterboxTop;
	public GameObject GUILetterboxBottom;
	public InGameGUI inGameGuiScrip;
	/// <summary>
	/// false locks input and shows the letterbox; Update acts on each change once.
	/// </summary>
	[HideInInspector] public bool allowInput = true;
	/// <summary>
	/// Records which mode's setup last ran: true after the unlocked setup, false after the locked
	/// one. This way each setup runs once per change of allowInput.
	/// </summary>
	private bool initInputLockFrame;
	
	[HideInInspector] public float defaultCameraZoomLerpSpeed = 20;

	/// <summary>
	/// Per-touch buffers indexed by touch order in Input, sized for 20 simultaneous touches.
	/// </summary>
	private Touch[] touch = new Touch[20];
	private Vector3[] prevTouchWorldPosition = new Vector3[20];
	private Vector3[] touchWorldPosition = new Vector3[20];
	private int moveFingerID = -1;
	
	/// <summary>
	/// Height above the rig that the audio listener reaches at maxZoom.
	/// </summary>
	public float maxAudioListenerDistance = 14;
	public Transform worldAudioListener;
	
	public MouseCursor3D mouseCursor3dScript;
	
	/// <summary>
	/// Seconds SmoothCinematicLerp takes; each SetCinemaCameraTarget method sets it before starting
	/// the move.
	/// </summary>
	[HideInInspector]
	public float cinematicLerpTime = 1;
	
	/// <summary>
	/// Snaps straight into the locked look without animation: bars at 8 and -8, GUI and cursor
	/// hidden, follow target on the player. Clearing initInputLockFrame makes the next frame with
	/// allowInput true run the unlocked setup.
	/// </summary>
	void ForceCinematicMode () {
		GUILetterboxTop.transform.localPosition = new Vector3(0, 8, 0);
		GUILetterboxBottom.transform.localPosition = new Vector3(0, -8, 0);
		initInputLockFrame = false;
		followTargetObject.transform.position = playerObject.transform.position;
		inGameGuiScrip.ShowHideGuiElements(false);
		mouseCursor3dScript.FadeInOutCursor(false);
	}

	// Use this for initialization
	void Start () {
		playerScript = playerObject.transform.GetComponent<NavPlayer>();
		swipeCatchObjectCollider = SwipeCatchObject.GetComponent<Collider>();
		// Seeds the zoom target from the camera's current size so the first frames do not zoom.
		ProjectionSize = mainCamera.orthographicSize;
		ForceCinematicMode();
		
		// Starts in the locked look. Unless a new game sequence is starting, input is unlocked
		// here, and Update's first frame animates the bars out and shows the GUI.
		if (!Singleton<SaveLoadManager>.Instance.startNewGameSequence) {
			allowInput = true;
			initInputLockFrame = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (allowInput) {
			// Runs once after allowInput becomes true. It restores the gameplay lerp speeds,
			// slides the bars to 10 and -10, and shows the GUI and cursor.
			if (!initInputLockFrame) {
				initInputLockFrame = true;
				cameraPositionLerpSpeed = 2;
				cameraRotationLerpSpeed = 15;
				cameraZoomLerpSpeed = defaultCameraZoomLerpSpeed;
				LerpManager.instance.LerpVector3(GUILetterboxTop.transform, GUILetterboxTop.transform.localPosition, new Vector3 (0, 10, 0), 0.8f, 1, LerpManager.instance.LerpLocalPosition);
				LerpManager.instance.LerpVector3(GUILetterboxBottom.transform, GUILetterboxBottom.transform.localPosition, new Vector3 (0, -10, 0), 0.8f, 1, LerpManager.instance.LerpLocalPosition);
				inGameGuiScrip.ShowHideGuiElements(true);
				mouseCursor3dScript.FadeInOutCursor(true);
			}
		}
			
		// Touches are converted at a fixed depth of 10 in front of GUICamera.
		if (Input.touchCount > 0) {
			for (int i = 0; i < Input.touchCount; i++) {
				touch[i] = Input.GetTouch(i);
				touchWorldPosition[i] = GUICamera.ScreenToWorldPoint(new Vector3(touch[i].position.x, touch[i].position.y, 10));
			}
		}

		if (Input.touchCount == 1) {
			// A lone touch that begins on SwipeCatchObject's collider becomes a rotation swipe;
			// any other lone touch start is marked as move input. Resetting
			// prevTouchWorldPosition[0] makes that frame's delta zero.
			if (touch[0].phase == TouchPhase.Began) {
				Ray ray = GUICamera.ScreenPointToRay(touch[0].position);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit) && hit.collider == swipeCatchObjectCollider) {
					print("SWIPE");
					swipeFingerID = Input.GetTouch(0).fingerId;
					isSwipeInput = true;
				} else {
					moveFingerID = Input.GetTouch(0).fingerId;
					isMoveInput = true;
				}
				prevTouchWorldPosition[0] = GUICamera.ScreenToWorldPoint(new Vector3(touch[0].position.x, touch[0].position.y, 10));
			}
		}

		// Anchors the right-drag on press, so the first drag frame measures from here.
		if (Input.GetMouseButtonDown(1)) {
			prevMouseWorldPosition = GUICamera.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
		}

		if (allowInput) {
			if (Input.touchCount > 0) {
				// ONE FINGER (SWIPE CAMERA ROTATION)
				if (Input.touchCount == 1) {
					// Only horizontal motion counts, scaled by 4 here and by 3 below: a world
					// delta of 0.5 on x yaws 6 degrees.
					Vector2 touchDelta = touchWorldPosition[0] - prevTouchWorldPosition[0];
					touchDelta *= 4;
					touchDelta = new Vector2(touchDelta.x, 0);
					
					if (touch[0].phase == TouchPhase.Moved) {
						if (isSwipeInput) {
							CameraTransformTarget.transform.rotation = CameraTransformTarget.transform.rotation * Quaternion.Euler(0, touchDelta.x * 3, 0);
						}
					}
				}
				
				// After any frame with fewer than two touches, previous positions are copied from
				// current ones. A new pinch therefore starts with zero change instead of using
				// stale values.
				if (!PinchMove) {
					for (int i = 0; i < Input.touchCount; i ++) {
						prevTouchWorldPosition[i] = GUICamera.ScreenToWorldPoint(new Vector3(touch[i].position.x, touch[i].position.y, 10));
					}
					PinchMove = true;
				}
				if (Input.touchCount > 1) {
					// PINCH & ZOOM
					if (cameraZoomLerpSpeed != defaultCameraZoomLerpSpeed) {
						cameraZoomLerpSpeed = defaultCameraZoomLerpSpeed;
					}
					
					// Pinch speed scales with the current size: at size 40, each world unit of
					// finger-spread change moves ProjectionSize by 8. Spreading the fingers makes
					// magnitudeChange negative, which shrinks the size and zooms in.
					float pinchProjectionSizeMultiplier = mainCamera.orthographicSize * 0.2f;
					
					if (PinchMove) {
						float prevTouchDeltaMag = (prevTouchWorldPosition[0] - prevTouchWorldPosition[1]).magnitude;
						float touchDeltaMag = (touchWorldPosition[0] - touchWorldPosition[1]).magnitude;
						float magnitudeChange = prevTouchDeltaMag - touchDeltaMag;
						ProjectionSize += magnitudeChange * pinchProjectionSizeMultiplier;
						ProjectionSize = Mathf.Clamp(ProjectionSize, minZoom, maxZoom);
					}
					
					// A second finger ends any move gesture and snaps followTargetObject to the
					// player.
					if (isMoveInput) {
						isMoveInput = false;
						followTargetObject.transform.position = playerObject.transform.position;
					}
				}
			}

			if (Input.touchCount < 2) {
				if (PinchMove) {
					PinchMove = false;	
				}
			}

			// Right-drag yaws 10 degrees per world unit of x. It scales size by y/10 of itself, so
			// a 0.5 upward drag grows size by 5 percent. That change applies only while size is in
			// range, and the result is clamped.
			if (Input.GetMouseButton(1)) {
				Vector3 mousePosition = GUICamera.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
				Vector2 mouseDelta = mousePosition - prevMouseWorldPosition;
				
				CameraTransformTarget.transform.rotation = CameraTransformTarget.transform.rotation * Quaternion.Euler(0, mouseDelta.x*10, 0);
				
				if (ProjectionSize >= minZoom && ProjectionSize <= maxZoom)
					ProjectionSize = ProjectionSize + ((mouseDelta.y/10) * ProjectionSize);
				
				if (ProjectionSize < minZoom) ProjectionSize = minZoom;
				else if (ProjectionSize > maxZoom) ProjectionSize = maxZoom;
			}
			
			// Key rotation runs at 300 degrees per second regardless of frame rate; D and Right
			// turn one way, A and Left the other.
			if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
				CameraTransformTarget.transform.rotation = CameraTransformTarget.transform.rotation * Quaternion.Euler(0, Time.deltaTime * -300, 0);
			}
			
			if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
				CameraTransformTarget.transform.rotation = CameraTransformTarget.transform.rotation * Quaternion.Euler(0, Time.deltaTime * 300, 0);
			}
			
			// Only one zoom source applies per frame, in this order. Keys change size by a
			// fifteenth for every sixtieth of a second. Each frame with scroll input changes it by
			// a quarter, so 20 becomes 25 or 15.
			if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) {
				ProjectionSize = ProjectionSize + ((ProjectionSize/15) * (Time.deltaTime*60));
			} else if (Input.GetAxis ("Mouse ScrollWheel") < 0) {
				ProjectionSize = ProjectionSize + (ProjectionSize/4);
			} else if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) {
				ProjectionSize = ProjectionSize - ((ProjectionSize/15) * (Time.deltaTime*60));
			} else if (Input.GetAxis ("Mouse ScrollWheel") > 0) {
				ProjectionSize = ProjectionSize - (ProjectionSize/4);
			}
			
			// This final clamp covers every input path, including keys and scroll, which do not
			// clamp themselves.
			ProjectionSize = Mathf.Clamp(ProjectionSize, minZoom, maxZoom);
			
		}
		
		// Stored after the drag is used, so next frame's delta covers one frame of movement; this
		// runs even while input is locked.
		if (Input.GetMouseButton(1)) {
			prevMouseWorldPosition = GUICamera.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
		}

		// Runs once after allowInput becomes false. It stops the player's agent, slides the bars
		// back to 8 and -8, and hides the GUI and cursor.
		if (!allowInput) {
			if (initInputLockFrame) {
				initInputLockFrame = false;
				
				playerScript.StopAndResetAgent();
				LerpManager.instance.LerpVector3(GUILetterboxTop.transform, GUILetterboxTop.transform.localPosition, new Vector3 (0, 8, 0), 0.8f, 1, LerpManager.instance.LerpLocalPosition);
				LerpManager.instance.LerpVector3(GUILetterboxBottom.transform, GUILetterboxBottom.transform.localPosition, new Vector3 (0, -8, 0), 0.8f, 1, LerpManager.instance.LerpLocalPosition);
				inGameGuiScrip.ShowHideGuiElements(false);
				mouseCursor3dScript.FadeInOutCursor(false);
			}
		}

		// Previous touch positions are refreshed after use each frame, so every delta is frame to
		// frame.
		for (int i = 0; i < Input.touchCount; i ++) {
			prevTouchWorldPosition[i] = GUICamera.ScreenToWorldPoint(new Vector3(touch[i].position.x, touch[i].position.y, 10));
		}

		// When the finger owning a swipe or move gesture ends, its flag clears; other fingers
		// ending change nothing.
		foreach (var touch in Input.touches) {
			if (touch.fingerId == swipeFingerID && touch.phase == TouchPhase.Ended) {
				swipeFingerID = -1;
				isSwipeInput = false;
			} else if (touch.fingerId == moveFingerID && touch.phase == TouchPhase.Ended) {
				moveFingerID = -1;
				isMoveInput = false;
			}
		}
		
		// Each frame closes a fraction of the remaining gap: position speed 2 at 60 fps closes
		// about 3 percent per frame. While input is locked this is skipped, so only
		// SmoothCinematicLerp moves the rig.
		if (allowInput) {
			transform.position = Vector3.Lerp(transform.position, playerObject.transform.position, Time.deltaTime * cameraPositionLerpSpeed);
			CameraTransformGroup.transform.rotation = Quaternion.Lerp(CameraTransformGroup.transform.rotation, CameraTransformTarget.transform.rotation, Time.deltaTime * cameraRotationLerpSpeed);
			mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, ProjectionSize, Time.deltaTime * cameraZoomLerpSpeed);
		}
		
		// Maps the current size into 0..1 across the zoom range to raise the listener. With zoom 8
		// to 100, size 54 gives 0.5, placing it 7 units up by default.
		float zoomWorldAudioListenerLerp = (mainCamera.orthographicSize - minZoom) / (maxZoom - minZoom);
		worldAudioListener.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(0, maxAudioListenerDistance, 0), zoomWorldAudioListenerLerp);
		worldAudioListener.rotation = CameraTransformGroup.transform.rotation;
	}

	// CINEMATIC
	IEnumerator SmoothCinematicLerp() {
		// Captures the start state once, then eases position, rotation and size with SmoothStep
		// over cinematicLerpTime. On the last pass t exceeds 1, where SmoothStep holds at 1, so
		// the move ends exactly on target. A restart mid-move begins from the current state, so
		// the motion continues without a jump.
		Vector3 startPos = transform.position;
		Vector3 endPos = cinematicTransformTarget.position;
		
		Quaternion startRot = CameraTransformGroup.transform.rotation;
		Quaternion endRot = cinematicTransformTarget.rotation;
		
		float startZoom = mainCamera.orthographicSize;
		float endZoom = cinematicTransformTarget.localScale.x;
		
		float t = 0;
		while (t <= 1.0) {
			t += Time.deltaTime / cinematicLerpTime;
			transform.position = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep (0.0f, 1.0f, t));
			CameraTransformGroup.transform.rotation = Quaternion.Lerp(startRot, endRot, Mathf.SmoothStep (0.0f, 1.0f, t));
			mainCamera.orthographicSize = Mathf.Lerp(startZoom, endZoom, Mathf.SmoothStep (0.0f, 1.0f, t));
			yield return new WaitForEndOfFrame();
		}
	}

	// UTILITIES 
	public void SetCinemaCameraTargetToPlayers(float lerpTime) {
		// Aims the cinematic at the player with the current yaw and zoom target, storing zoom in
		// localScale.x for SmoothCinematicLerp. The coroutine is stopped before restarting, so
		// only one move runs.
		cinematicTransformTarget.rotation = CameraTransformTarget.transform.rotation;
		cinematicTransformTarget.position = playerObject.transform.position;
		cinematicTransformTarget.localScale = new Vector3(ProjectionSize, 1, 1);
		
		StopCoroutine("SmoothCinematicLerp");
		cinematicLerpTime = lerpTime;
		StartCoroutine("SmoothCinematicLerp");
	}
	
	public void SetCinemaCameraTargetToNew(Transform newTransform, float lerpTime) {
		// Copies newTransform's position, rotation and scale; its localScale.x is read as the
		// target orthographic size.
		cinematicTransformTarget.position = newTransform.position;
		cinematicTransformTarget.rotation = newTransform.rotation;
		cinematicTransformTarget.localScale = newTransform.localScale;
		
		StopCoroutine("SmoothCinematicLerp");
		cinematicLerpTime = lerpTime;
		StartCoroutine("SmoothCinematicLerp");
	}

	public void WarpToPlayer() {
		// Snaps the rig to the player with no easing; rotation and zoom are left as they are.
		transform.position = playerObject.transform.position;
	}

	//Debug
	void OnDrawGizmos() {
		// Shows each active touch's world point in the scene view.
		for (int i = 0; i < Input.touchCount; i ++) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(touchWorldPosition[i], 1);
		}
		
		//Audiolistener magnitude
		Gizmos.DrawSphere(worldAudioListener.position, 0.5f);

	}
	
}
