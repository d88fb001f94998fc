/*
 * Tests whether an object's rectangular footprint can be set down at a spot by casting a center
 * ray, an n-by-n grid of downward rays, and linecasts along the footprint edges. GroundInfo runs
 * all the casts and returns a RayHelperInfo, ReturnRayCorners places the edge endpoints on the
 * surface, and DebugCorners only draws rays. The component is reachable through the static
 * instance set in Awake.
 */
using UnityEngine;

public class GroundRayCheckHelper : MonoBehaviour 
{															
	public static GroundRayCheckHelper instance;
	
	public LayerMask carryObjectRayLayerMask;
	public LayerMask edgeLineCastLayerMask;
	
	void Awake()
	{
		instance=this;
	}
	
	/// <summary>
	/// The two optional objects sit on the Ignore Raycast layer during the casts so they cannot
	/// block their own placement, and they get their layers back before the method returns.
	/// </summary>
	public RayHelperInfo GroundInfo (Transform objectTransform, Transform objectRotationTransform, Vector3 rayCheckboxSize, int numberOfRaysInARow, float forwardOffset, Transform ignoreTransform=null, Collider placeBlockerCollider=null)
	{
		int originalIgnoreLayer=1;
		int originalBlockerLayer=1;

		if (ignoreTransform!=null) {
			originalIgnoreLayer=ignoreTransform.gameObject.layer;
			ignoreTransform.gameObject.layer=LayerMask.NameToLayer("Ignore Raycast");
		}
		
		if (placeBlockerCollider!=null) {
			originalBlockerLayer=placeBlockerCollider.gameObject.layer;
			placeBlockerCollider.gameObject.layer=LayerMask.NameToLayer("Ignore Raycast");
		}
		
		float raycastLength= 2.5f;
		RaycastHit hit= new RaycastHit();
		
		int sumOfChildChecks = numberOfRaysInARow;
		int groundRayChecksSum=0;
		
		// Success needs every cast to count: with 3 rays in a row, 9 grid hits plus the center hit
		// gives 10.
		int maxSum = sumOfChildChecks*sumOfChildChecks+1;
		// Rays start 2 above the object and reach 2.5 down, so ground up to 0.5 below its position
		// is found.
		Vector3 raycastOrigin = objectTransform.position + new Vector3(0,2f,0) + objectTransform.forward * forwardOffset;
		Vector3 raycastOriginRight = raycastOrigin;
		
		Vector3 theGroundCenter;
		
		if (Physics.Raycast(raycastOrigin, Vector3.down, out hit, raycastLength, carryObjectRayLayerMask)) {
			theGroundCenter = hit.point;
			groundRayChecksSum++;
		}else{
			theGroundCenter = raycastOrigin-new Vector3(0,2,0);
		}
			
		raycastOriginRight += objectRotationTransform.right * rayCheckboxSize.x/2f;
		raycastOriginRight += objectRotationTransform.forward * rayCheckboxSize.z/2f;
		bool groundHit=false;
							
		for (int rightN=0; rightN<sumOfChildChecks; rightN++) {
			
			for (int forwardN=0; forwardN<sumOfChildChecks; forwardN++) {
				
				if (Physics.Raycast(raycastOriginRight,Vector3.down, out hit, raycastLength, carryObjectRayLayerMask)) {
						
						// Only CollisionGround hits count. A hit on another masked layer means an
						// obstacle, ends both loops and leaves the sum short, while a miss adds
						// nothing.
						if (hit.transform.gameObject.layer==LayerMask.NameToLayer("CollisionGround")) {
							groundRayChecksSum++;
						}else{
							groundHit=true;
						break;
						}
					
				}
				// Steps back by z/(n-1) so that n rays span the full depth: depth 2 with 3 rays
				// gives offsets +1, 0, -1.
				raycastOriginRight -= objectRotationTransform.forward * (rayCheckboxSize.z/(sumOfChildChecks-1));
			}
			if (groundHit) {
				break;
			}
			
			// Shifts one column left and, with the next two lines, undoes the n backward steps:
			// with depth 2 and 3 rays, -2 plus 1 plus 2 returns to +1.
			raycastOriginRight -= objectRotationTransform.right * (rayCheckboxSize.x/(sumOfChildChecks-1));
			raycastOriginRight += objectRotationTransform.forward * (rayCheckboxSize.z/(sumOfChildChecks-1));
			raycastOriginRight += objectRotationTransform.forward * (rayCheckboxSize.z);
		}
		
		
		Vector3[] cornerPoints = ReturnRayCorners(raycastOrigin, objectRotationTransform, rayCheckboxSize);
		int nextPoint=0;
		bool edgeLineHit=false;
		// Tests each of the four edges in turn, wrapping the last corner back to the first.
		for (int point=0; point<4; point++) {
			
			nextPoint++;
			
			if (nextPoint>=4) {
				nextPoint=0;
			}
			
			if (Physics.Linecast (cornerPoints[point], cornerPoints[nextPoint],carryObjectRayLayerMask)) {
				Debug.DrawLine(cornerPoints[point], cornerPoints[nextPoint], Color.red, 3f, false);
				edgeLineHit=true;
				break;
			}else{
				Debug.DrawLine(cornerPoints[point], cornerPoints[nextPoint], Color.cyan, 3f, false);	
			}
			
		}
		// A blocked edge turns an all-passing result into a failure.
		if (edgeLineHit && groundRayChecksSum==maxSum) {
			groundRayChecksSum=0;
		}
		
		
		if (ignoreTransform!=null) {
			ignoreTransform.gameObject.layer=originalIgnoreLayer;
		}
		
		if (placeBlockerCollider!=null) {
			placeBlockerCollider.gameObject.layer=originalBlockerLayer;	
		}
		
		
		RayHelperInfo newRayHelperInfo = new RayHelperInfo();
		newRayHelperInfo.groudPosition=theGroundCenter;

		if (groundRayChecksSum==maxSum) {
			DebugCorners(raycastOrigin, objectRotationTransform, rayCheckboxSize, raycastLength);
			newRayHelperInfo.groundIsOk=true;
			return newRayHelperInfo;
		}
		
		Debug.DrawRay (raycastOrigin,Vector3.down*raycastLength,Color.red,5,false);
		newRayHelperInfo.groundIsOk=false;
		return newRayHelperInfo;
	}

	
	void DebugCorners (Vector3 centerPos, Transform rotationTransform, Vector3 boxSize, float drawLenght)
	{
	
		Debug.DrawRay (centerPos,Vector3.down*drawLenght,Color.green,5,false);
		Debug.DrawRay (centerPos + (rotationTransform.right*boxSize.x/2f) + (rotationTransform.forward*boxSize.z/2f),Vector3.down*drawLenght,Color.green,5,false);
		Debug.DrawRay (centerPos + (rotationTransform.right*boxSize.x/2f) - (rotationTransform.forward*boxSize.z/2f),Vector3.down*drawLenght,Color.green,5,false);
		Debug.DrawRay (centerPos - (rotationTransform.right*boxSize.x/2f) + (rotationTransform.forward*boxSize.z/2f),Vector3.down*drawLenght,Color.green,5,false);
		Debug.DrawRay (centerPos - (rotationTransform.right*boxSize.x/2f) - (rotationTransform.forward*boxSize.z/2f),Vector3.down*drawLenght,Color.green,5,false);
	}
	
	
	/// <summary>
	/// Corners come back in perimeter order, each dropped onto the surface and raised 0.1, or set
	/// 2.5 lower when nothing is below.
	/// </summary>
	Vector3[] ReturnRayCorners(Vector3 centerPos, Transform rotationTransform, Vector3 boxSize)
	{
		
		Vector3[] vectorToReturn = new Vector3[4]{centerPos + (rotationTransform.right*boxSize.x/2f) + (rotationTransform.forward*boxSize.z/2f),
			centerPos + (rotationTransform.right*boxSize.x/2f) - (rotationTransform.forward*boxSize.z/2f),
			centerPos - (rotationTransform.right*boxSize.x/2f) - (rotationTransform.forward*boxSize.z/2f),
			centerPos - (rotationTransform.right*boxSize.x/2f) + (rotationTransform.forward*boxSize.z/2f)
		};
		
		float yPointOnSurfaceOffset = 0.1f;
		float raycastLength= 2.5f;
		RaycastHit hit= new RaycastHit();
		for (int i=0; i<vectorToReturn.Length; i++) {
			if (Physics.Raycast(vectorToReturn[i],Vector3.down, out hit, raycastLength, edgeLineCastLayerMask)) {
					vectorToReturn[i] = hit.point + new Vector3(0,yPointOnSurfaceOffset,0);
			}else{
				vectorToReturn[i] = vectorToReturn[i] - new Vector3(0,raycastLength,0);
			}
		}
		return vectorToReturn;
	}


	public class RayHelperInfo
	{
		public bool groundIsOk;
		public Vector3 groudPosition;
	}

	
	

}
