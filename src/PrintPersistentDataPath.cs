using UnityEngine;

/// <summary>
/// Shows the application's persistent data path as a label near the bottom of the screen.
/// </summary>
public class PrintPersistentDataPath : MonoBehaviour {

    private string dataString = "Press space print data path";


	private void Start () {
        dataString = Application.persistentDataPath.ToString();
    }


    private void OnGUI () {
        // Shifts left 3 pixels per character to roughly centre the text.
        GUI.Label( new Rect( Screen.width/2-dataString.Length*3, Screen.height-50, 500, 30 ), dataString );
    }
}
