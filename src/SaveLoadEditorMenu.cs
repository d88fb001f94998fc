/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using System.Xml.Serialization;
using ES2Types;

public class SaveLoadEditorMenu : MonoBehaviour {
	
}
