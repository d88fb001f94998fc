using UnityEngine;
using UnityEngine.UI;

public class UiVersionNumber : MonoBehaviour {
	public Text text;
	// Use this for initialization
	void Start () {
		// Application.version comes from the player settings, e.g. "1.2" shows as "v1.2".
		text.text = "v"+Application.version.ToString();
	}
}
