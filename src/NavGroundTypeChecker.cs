/*
 * Each frame it samples the NavMesh near the player and maps the area found to NavPlayer's ground
 * type. The sample starts 2 units above the player and searches within 3 units across all areas.
 * Areas 3 to 7 give cave, desert, dirt, stone and water. Any other area gives standard. If no
 * point is found, the ground type stays as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class NavGroundTypeChecker : MonoBehaviour {

	public NavPlayer navPlayerScript;
	public Transform playerTransform;
	
	void Start() {
		// Sampling in Start sets a ground type before the first Update.
		SampleGroundType();
	}
	// Update is called once per frame
	void Update () {	
		SampleGroundType();
	}
	
	void SampleGroundType () {
		NavMeshHit hit;
		if(NavMesh.SamplePosition(playerTransform.position + new Vector3(0, 2, 0), out hit, 3, -1)) {		
			// hit.mask has one bit per area index, so area 3 is 8. Equality only matches when that
			// single area's bit is set.
			if(hit.mask == 1 << 3) {		
				if(navPlayerScript.currentGroundType != NavPlayer.GroundType.cave) {	
					navPlayerScript.currentGroundType = NavPlayer.GroundType.cave;
				}
			} else
			if(hit.mask == 1 << 4) {		
				if(navPlayerScript.currentGroundType != NavPlayer.GroundType.desert) {	
					navPlayerScript.currentGroundType = NavPlayer.GroundType.desert;
				}
			} else
			if(hit.mask == 1 << 5) {		
				if(navPlayerScript.currentGroundType != NavPlayer.GroundType.dirt) {	
					navPlayerScript.currentGroundType = NavPlayer.GroundType.dirt;
				}
			} else
			if(hit.mask == 1 << 6) {		
				if(navPlayerScript.currentGroundType != NavPlayer.GroundType.stone) {	
					navPlayerScript.currentGroundType = NavPlayer.GroundType.stone;
				}
			} else
			if(hit.mask == 1 << 7) {		
				if(navPlayerScript.currentGroundType != NavPlayer.GroundType.water) {	
					navPlayerScript.currentGroundType = NavPlayer.GroundType.water;
				}
			} else
			if(navPlayerScript.currentGroundType != NavPlayer.GroundType.standard) {
				navPlayerScript.currentGroundType = NavPlayer.GroundType.standard;
			}
		}
	}
}
