/*
 * Keeps the ship-repaired flag and forwards it by the configured message name to each murmel
 * object. ShipRepaired sends true, and restoring a repaired save sends false. ShipFlyAway sends a
 * fixed message.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BrokenShipMurmels : MonoBehaviour {

	public bool shipIsFixed;

	public GameObject[] murmelObjects;
	public string functionName;


	void Save (string saveId) {

		ES2.Save(shipIsFixed, saveId + "shipIsFixed");
	}


	void Load (string saveId) {

		if(ES2.Exists(saveId + "shipIsFixed")) {
			shipIsFixed = ES2.Load<bool>(saveId + "shipIsFixed");
		}
	}


	/// <summary>
	/// Only a repaired save sends anything; otherwise the murmel objects are left untouched.
	/// </summary>
	void OnDeserialized () {

		if(shipIsFixed) {
			for(int i = 0; i < murmelObjects.Length; i++) {
				murmelObjects[i].SendMessage(functionName,false);
			}
		}
	}


	void ShipRepaired () {

		shipIsFixed = true;
		for(int i = 0; i < murmelObjects.Length; i++) {
			murmelObjects[i].SendMessage(functionName,true);
		}
	}


	void ShipFlyAway () {

		for(int i = 0; i < murmelObjects.Length; i++) {
			murmelObjects[i].SendMessage("ShipFlyAwayTriggered");
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.blue;

		for(int i = 0; i < murmelObjects.Length; i++) {
			Gizmos.DrawLine(transform.position, murmelObjects[i].transform.position);
		}
	}

}
