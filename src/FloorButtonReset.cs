/*
 * When anything enters its trigger, with no tag check, calls the method named at the same index on
 * each listener with no argument. SendMessageTo decides whether the call reaches only the
 * listener, the listener and its children, or the listener and its parents.
 */
using UnityEngine;

public class FloorButtonReset : MonoBehaviour {
	
	public messageTypes SendMessageTo;
	public GameObject[] listenerObject;
	
	public string[] funktionName ;
	
	
	public enum messageTypes{
		objectScripts,
		objectAndChildrenScripts,
		objectAndParentScripts
	}

	void OnTriggerEnter(){
		for(int i = 0; i < listenerObject.Length; i++){
			switch (SendMessageTo)
			{
			case messageTypes.objectScripts:
				listenerObject[i].SendMessage(funktionName[i]);
				break;
			case messageTypes.objectAndChildrenScripts:
				listenerObject[i].BroadcastMessage(funktionName[i]);
				break;
			case messageTypes.objectAndParentScripts:
				listenerObject[i].SendMessageUpwards(funktionName[i]);
				break;
			}
		}
	}
}
