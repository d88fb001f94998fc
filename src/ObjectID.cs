/*
 * Component holding an Inspector-editable ID string for its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class ObjectID : MonoBehaviour {
	
	public string objectID;
		
	
}
