using UnityEngine;
using System.Collections;

/// <summary>
/// Space saves a screenshot through Application.CaptureScreenshot, hiding the GUI group while it is
/// taken if hideGui is set.
/// </summary>
public class GrabScreenshot : MonoBehaviour {

    public int superSize;
    public Transform guiGroup;
    public bool hideGui = true;


    private void Update () {
        if ( Input.GetKeyDown( KeyCode.Space ) ) {
            string screenshotPath = Application.dataPath;
            // Drops the last 12 characters of the data path before appending the folder.
            screenshotPath = screenshotPath.Remove( screenshotPath.Length-12 );
            screenshotPath += "Screenshots/Screenshot_";
            // Appends day name, hour, minute and second without padding, for example Monday14-5-9.
            screenshotPath += System.DateTime.Now.DayOfWeek.ToString() + System.DateTime.Now.Hour.ToString() + "-" + System.DateTime.Now.Minute.ToString() + "-" + System.DateTime.Now.Second.ToString();
            screenshotPath += ".png";
            StartCoroutine( GrabScreenshotCoroutine( screenshotPath ) );
        }

    }


    private IEnumerator GrabScreenshotCoroutine ( string pathToSaveTo ) {
        yield return new WaitForEndOfFrame();
        if ( hideGui && guiGroup != null ) {
            guiGroup.gameObject.SetActive( false );
        }
        print( "<color=orange>" + pathToSaveTo + "</color>" );
        // superSize scales the capture resolution.
        Application.CaptureScreenshot( pathToSaveTo, superSize );
        // The GUI stays hidden until another frame has ended, so the capture does not include it.
        yield return new WaitForEndOfFrame();
        if ( hideGui && guiGroup != null ) {
            guiGroup.gameObject.SetActive( true );
        }
    }


    private void OnGUI () {
        GUI.Label( new Rect( Screen.width/2-100, Screen.height-50, 200, 30 ), "Press space to grab screenshot" );
    }
}
