using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.Callbacks;
#endif
using ES2Types;

public class UniqueId : MonoBehaviour
{
	//Public variables
	[HideInInspector]
	public bool locked;
	public string uniqueId;

	//Components
	[HideInInspector]
	public GameObject listernerObject;//The game object that take messages
	[HideInInspector]
	public saveType currentSaveType;
	
	public enum saveType{
		ObjectTransform,
		ObjectScript
	}

	[HideInInspector]
	public List<OldUniqueId> oldUniqueIds = new List<OldUniqueId>();
	[System.Serializable]
	public class OldUniqueId{
        public string timeDateCreated;
		public string id;
	}


	public void GenerateNewId (){
		listernerObject = gameObject;
		if(!String.IsNullOrEmpty(uniqueId)){ 
			ArciveOldId();
		}

		uniqueId = System.Guid.NewGuid().ToString();
   		locked = true;

	}
	public void ClearUniqueID(){
		if(!String.IsNullOrEmpty(uniqueId)){ 
			ArciveOldId();
		}

		if(listernerObject == null){ 
			listernerObject = gameObject;
		}
		uniqueId = null;
   		locked = true;

	}
	public void ClearIDHistory(){
		oldUniqueIds.Clear();
	}

	void ArciveOldId(){
		OldUniqueId oldId = new OldUniqueId();
		oldId.id = uniqueId;
        oldId.timeDateCreated = System.DateTime.Now.ToString();
		oldUniqueIds.Insert(0, oldId);
	}
	

	void Start () {		
	}	

   	void OnEnable(){
		SaveLoadManager.onSave += new SaveLoadManager.SaveHandler(CallSave);
		SaveLoadManager.onLoad += new SaveLoadManager.SaveHandler(CallLoad);		
		SaveLoadManager.onDeserialized += new SaveLoadManager.SaveHandler(CallOnDeserialized);  
	}


  	void OnDisable(){
		SaveLoadManager.onSave -= new SaveLoadManager.SaveHandler(CallSave);
		SaveLoadManager.onLoad -= new SaveLoadManager.SaveHandler(CallLoad);
		SaveLoadManager.onDeserialized -= new SaveLoadManager.SaveHandler(CallOnDeserialized);	
	}
	
	void CallSave(){
		string playerAndId = Singleton<SaveLoadManager>.Instance.CurrentDateFileName() + "?tag=" + uniqueId;
		
		switch(currentSaveType){
			case saveType.ObjectTransform:
				ES2.Save(transform.position ,playerAndId + "Pos");
				ES2.Save(transform.eulerAngles ,playerAndId + "Rot");
			break;
			case saveType.ObjectScript:
				listernerObject.SendMessage ("Save", playerAndId);
			break;
		}
	}
	void CallLoad(){
		string playerAndId = Singleton<SaveLoadManager>.Instance.CurrentDateFileName() + "?tag=" + uniqueId;

		switch(currentSaveType){
			case saveType.ObjectTransform:
				if(ES2.Exists(playerAndId + "Pos")){
					transform.position = ES2.Load<Vector3>(playerAndId + "Pos");
				}

				if(ES2.Exists(playerAndId + "Rot")){
					transform.eulerAngles = ES2.Load<Vector3>(playerAndId + "Rot");
		
				}

			break;
			case saveType.ObjectScript:
				listernerObject.SendMessage ("Load", playerAndId);
			break;
		}
	}

	void CallOnDeserialized(){
		if(currentSaveType == saveType.ObjectScript){
			listernerObject.SendMessage("OnDeserialized",SendMessageOptions.DontRequireReceiver);	
		}
	}

}
