using UnityEngine;

public class PromotionPoseAnimation : MonoBehaviour {

	public Animation animationObject;
	public string animationName;
	public float animationTime;

	// Use this for initialization
	void Start () {
		SetPose();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Freezes the clip on one frame: speed is zero and time is set to animationTime seconds.
	/// </summary>
	void SetPose() {
		animationObject.Play(animationName);
		animationObject[animationName].speed = 0.0f;
		animationObject[animationName].time = animationTime;
	}
}
