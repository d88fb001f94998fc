/*
 * Publishes the most recently awakened component through the static instance field.
 */
using UnityEngine;

public class InstancesParent : MonoBehaviour {

	public static InstancesParent instance;
	
	void Awake()
	{
		instance=this;
	}
	
}
