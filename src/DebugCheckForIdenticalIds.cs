using UnityEngine;

public class DebugCheckForIdenticalIds: MonoBehaviour {	
	
	// Use this for initialization
	void Start () {
	
	}
}
