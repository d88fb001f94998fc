/*
 * Finds where a carried object would land by casting a grid of downward rays across its footprint
 * at the putdown pose. The drop spot tagged preciseDropSpot or regularDropSpot whose origin lies
 * closest to the putdown position wins. Its position, rotation and type are written to NavPlayer,
 * with ground as the fallback type. GetDropSpotID reads the spot kept by the last
 * RayCheckGroundType call, so it must come after one. IsDropSpotIDCorrect casts its own ray under
 * a given transform and compares IDs. Both checker transforms are restored to their Start pose
 * after each grid check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class CarryObjectPlaceChecker : MonoBehaviour {
	
	public NavPlayer navPlayerScript;
	public LayerMask rayLayerMask;
	public Transform rayTransform;
	
	/// <summary>
	/// Kept between calls: RayCheckGroundType sets it (null when nothing is found) and
	/// GetDropSpotID reads it.
	/// </summary>
	Transform finalDropSpotObjectTransform;
	FloorButton floorButtonScript;
	Vector3 startPosValues;
	Vector3 rayTransformStartPosValues;
	/// <summary>
	/// Private and not serialized; it only gates the debug print calls.
	/// </summary>
	bool consoleDebug;
	
	
	void Start() {
		// Captured once so ResetCheckerTransforms can undo the moves a grid check makes.
		startPosValues = transform.localPosition;
		rayTransformStartPosValues = rayTransform.localPosition;
	}
	
	// Ray check against all triggerColliders
	public void RayCheckGroundType(Vector3 carryObjectPutdownPos, float carryObjectPutdownRotY, Vector3 carryObjectColliderSize) {
		// reset
		transform.position = carryObjectPutdownPos;
		// Only the Y rotation is applied, so the ray grid follows the object's heading but stays
		// level.
		transform.rotation = Quaternion.Euler(0, carryObjectPutdownRotY, 0);
		// Skips the distance test when consecutive rays hit the same collider; a repeat after
		// another collider is tested again, which gives the same distance.
		Transform lastHitTransform = null;
		finalDropSpotObjectTransform = null;
		// Infinity lets the first tagged hit always win.
		float finalDropSpotObjectDistance = Mathf.Infinity;
		RaycastHit hit;
		float rayDistance = 2.5f;
		// Six rays per axis gives 36 rays, stepping size/5. For a footprint 1.0 wide, x goes 0.5,
		// 0.3, 0.1, -0.1, -0.3, -0.5, which covers edge to edge.
		int fireRayCount = 6;
		
		// null these first
		navPlayerScript.currentCarryDropSpotType = NavPlayer.CarryDropSpotType.ground;
						
		// reset to start pos
		rayTransform.localPosition = new Vector3(carryObjectColliderSize.x / 2, rayTransform.localPosition.y, carryObjectColliderSize.z / 2);
		
		// grid raycasts
		for(int x = 0; x < fireRayCount; x++) {
			// reset
			rayTransform.localPosition = new Vector3(rayTransform.localPosition.x, rayTransform.localPosition.y, carryObjectColliderSize.z / 2);
			// Each column restarts at +z/2 and steps down to -z/2.
			for(int z = 0; z < fireRayCount; z++) {
				// check is precise drop spot
				Debug.DrawRay(rayTransform.position - new Vector3(0, 1.5f, 0), Vector3.down * 0.5f, Color.black, 2);
				if(Physics.Raycast(rayTransform.position, Vector3.down, out hit, rayDistance, rayLayerMask)) {
					// Hits on colliders with any other tag are ignored.
					if(hit.collider.tag == "preciseDropSpot" || hit.collider.tag == "regularDropSpot") {					
						if(lastHitTransform != hit.transform) {
							lastHitTransform = hit.transform;
							// Measured from the spot's origin to the putdown position, not from
							// the ray hit point.
							float tmpDistance = Vector3.Distance(hit.transform.position, carryObjectPutdownPos);
							if(tmpDistance < finalDropSpotObjectDistance) {
								finalDropSpotObjectTransform = lastHitTransform;
								finalDropSpotObjectDistance = tmpDistance;
							}
						}
					}
				}
				// move
				rayTransform.localPosition = rayTransform.localPosition - new Vector3(0, 0, carryObjectColliderSize.z / (fireRayCount - 1));
			}
			// move
			rayTransform.localPosition = rayTransform.localPosition - new Vector3(carryObjectColliderSize.x / (fireRayCount - 1), 0, 0);
		}
		
		// add drop spot data to player
		if(finalDropSpotObjectTransform != null) {
			// Only set when a spot is found; in the ground case these keep their earlier values.
			navPlayerScript.currentCarryDropSpotPos = finalDropSpotObjectTransform.position;
			navPlayerScript.currentCarryDropSpotRot = finalDropSpotObjectTransform.rotation;
			if(finalDropSpotObjectTransform.tag == "preciseDropSpot") {
				navPlayerScript.currentCarryDropSpotType = NavPlayer.CarryDropSpotType.preciseDropSpot;
				if(consoleDebug == true) {
					print("return: <color=orange> preciseDropSpot </color>");
				}
			} else
			if(finalDropSpotObjectTransform.tag == "regularDropSpot") {
				if(consoleDebug == true) {
					print("return: <color=orange> regularDropSpot </color>");
				}
				navPlayerScript.currentCarryDropSpotType = NavPlayer.CarryDropSpotType.regularDropSpot;
			}	
		} else {
			if(consoleDebug == true) {
				print("return: <color=orange> groundDropSpot </color>");
			}
			navPlayerScript.currentCarryDropSpotType = NavPlayer.CarryDropSpotType.ground;			
		}
		
		// final reset
		ResetCheckerTransforms();
	}
	
	// get correct ID string and add data to drop spot			
	public string GetDropSpotID() {
		// Returns null when no spot was found or the spot has no FloorButton.
		if(finalDropSpotObjectTransform != null) {
			floorButtonScript = finalDropSpotObjectTransform.GetComponent<FloorButton>();
			if(floorButtonScript != null) {
				return(floorButtonScript.listenForID);
			} else {
				if(consoleDebug == true) {
					print("<color=red> Failed to return drop spot ID string </color>");
				}
				return(null);
			}
		} else {
			if(consoleDebug == true) {
				print("<color=red> Failed to return drop spot ID string </color>");
			}
			return(null);
		}
	}
	
	// check if the current drop spot if the right ID
	public bool IsDropSpotIDCorrect(Transform dropSpotTransform, string carryObjectID) {
		FloorButton occupierDropSpotScript = null;
		RaycastHit hit;	
		
		// The ray starts 1 unit above the spot and is 1.2 long, so it reaches 0.2 below the spot's
		// origin.
		if(Physics.Raycast(dropSpotTransform.position + new Vector3(0, 1, 0), Vector3.down, out hit, 1.2f, rayLayerMask)) {
			occupierDropSpotScript = hit.transform.GetComponent<FloorButton>();
		}
		
		if(occupierDropSpotScript != null) {
			if(consoleDebug == true) {
				print("DropSpot ID: <color=lime>" + occupierDropSpotScript.listenForID + "</color> CarryObject ID: <color=lime>" + carryObjectID + "</color>");
			}			
			// An exact match passes first; otherwise both IDs are compared with their last
			// character dropped, so "key1a" and "key1b" both become "key1" and match. An empty or
			// null ID makes this comparison throw.
			if(occupierDropSpotScript.listenForID == carryObjectID) {
				return(true);
			} else
			if(occupierDropSpotScript.listenForID.Substring(0, occupierDropSpotScript.listenForID.Length - 1) == carryObjectID.Substring(0, carryObjectID.Length - 1)) {			
				if(consoleDebug == true) {
					print("<color=cyan>substing ID match</color>");
				}
				return(true);
			} else {
				return(false);
			}		
		} else {
			return(false);
		}
	}
	
	// reset transforms
	void ResetCheckerTransforms() {
		// Restores the local pose taken in Start and clears rotation, ready for the next check.
		transform.localPosition = startPosValues;	
		transform.localRotation = Quaternion.identity;	
		rayTransform.localPosition = rayTransformStartPosValues;	
		rayTransform.localRotation = Quaternion.identity;	
	}
}
