/*
 * Hides each listed renderer once, then every frame turns arrow-key input into yaw and pitch
 * targets and eases the orbit group's local rotation toward them.
 */
using UnityEngine;

public class PromotionOrbitCamera : MonoBehaviour {
	public UnityEngine.Camera promotionCamera;
	public Transform orbitGroup;
	private float ySpeed = 120.0f;
	private float yValue;
	private float xSpeed = 90.0f;
	private float xValue = 15.0f;

	public Renderer[] hideRenderers;

	// Use this for initialization
	void Start () {
		for(int i = 0; i < hideRenderers.Length; i++){
			hideRenderers[i].enabled = false;
		}
		yValue = orbitGroup.transform.eulerAngles.y;
		xValue = orbitGroup.transform.eulerAngles.x;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey(KeyCode.RightArrow)){
			yValue = yValue + Time.deltaTime * ySpeed;
		}else if(Input.GetKey(KeyCode.LeftArrow)){
			yValue = yValue - Time.deltaTime * ySpeed;
		}


		if(Input.GetKey(KeyCode.UpArrow)){
			xValue = xValue + Time.deltaTime * xSpeed;
		}else if(Input.GetKey(KeyCode.DownArrow)){
			xValue = xValue - Time.deltaTime * xSpeed;
		}

		// Pitch stays between 0 and 90 degrees, from level to straight down; yaw is left unbounded
		// because Euler angles wrap.
		xValue = Mathf.Clamp(xValue, 0.0f, 90.0f);
		Quaternion rotation = Quaternion.Euler(xValue, yValue, 0);
		
		// Covers a share of the remaining turn each frame: at 60 fps the factor is 0.5, and at 30
		// fps or slower it reaches 1 and the rotation snaps.
		orbitGroup.transform.localRotation = Quaternion.Lerp(orbitGroup.transform.localRotation, rotation, Time.deltaTime * 30);

	}

}
