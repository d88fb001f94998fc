using UnityEngine;
using ES2Types;


/// <summary>
/// Example script to show how to save slomnething that is not a a Transform. for exaple Rotation, color, inventory , turret heath ect, amount of coins/points. state machines.
/// It’s very important that the loaded information is loaded in the same order it’s saved
/// In this exampel we might save(“Pos”,yourData) load(“Pos”) but never do save(“Pos”,yourData) load(“Rot”) because we don’t know what the data represets will the next thing it saved
/// </summary>
public class ScripObjectExample : MonoBehaviour {
	//Public variables
	public bool boolValue;
	
	//This function used if you attached the UniqueId script with save type "ObjectScript"  to communicate what to save
	void Save(string saveId){
		//Take the following functions and replace with your own variables and unique Ids.
		//save(Data,*add unique names here*)
		//saveId + "boolValue" = File name, It's very important that each savde tem has a different unique name
		ES2.Save(boolValue ,saveId + "boolValue");
	}
	
	//This function used if you attached the UniqueId script with save type "ObjectScript"  to communicate what to Load
	void Load(string saveId){
		// The key must match the one Save writes. It is checked first, so a slot without this key
		// leaves boolValue unchanged.
		if(ES2.Exists(saveId + "boolValue")){
			boolValue = ES2.Load<bool>(saveId + "boolValue");
		}
	}
}
