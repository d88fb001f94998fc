using UnityEngine;

/// <summary>
/// Example script that moves a clicked object to a random position and rotation.
/// </summary>
public class MoveObjectOnPress : MonoBehaviour {

	float maxX = 2;
	float maxY = 3;
	
	// Update is called once per frame
	void Update () {
		
		//Movement Input
		Ray ray;

		// The first touch takes priority over the mouse, but the press check below still uses
		// mouse button 0.
		if(Input.touchCount > 0){
			ray = Camera.main.ScreenPointToRay (Input.GetTouch(0).position);
		}else{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		}
		
        if(Input.GetMouseButtonDown(0)){
        	RaycastHit hit;

        	if( Physics.Raycast (ray, out hit, 100)){
            	Debug.DrawLine (ray.origin, hit.point);
			 	// Random spot on the z = 0 plane, with x within ±2 and y within ±3.
			 	hit.transform.position = new Vector3(UnityEngine.Random.Range(-maxX,maxX), UnityEngine.Random.Range(-maxY,maxY),0);
			 	hit.transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0f,360f),UnityEngine.Random.Range(0f,360f),UnityEngine.Random.Range(0f,360f));
    
        	}
        }
        		
	}
}
