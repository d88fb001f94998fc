using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Space renders the chosen camera offscreen at the screen size times sizeMultiplyer and saves the
/// result as a PNG. The takeHiResShot flag blocks a second capture until the first has finished.
/// The camera's GUILayer, if any, is disabled during the render so GUI is not drawn into the image.
/// </summary>
public class GrabHighResScreenshot : MonoBehaviour {

    public Camera grabCamera;
    private bool takeHiResShot;
    public int sizeMultiplyer = 1;


    public static string ScreenShotName ( int width, int height ) {
        string dataPath = Application.dataPath;
        // Drops the last 12 characters of the data path before appending the screenshot folder.
        dataPath = dataPath.Remove( dataPath.Length-12 );
        dataPath += "Screenshots/HighRes";

        // The name holds the pixel size and a timestamp, for example screen_3840x2160_ followed by
        // the date and time.
        return string.Format( "{0}/screen_{1}x{2}_{3}.png", dataPath, width, height, System.DateTime.Now.ToString( "yyyy-MM-dd_HH-mm-ss" ) );
    }


    private IEnumerator TakeHiResShot () {
        takeHiResShot = true;
        yield return new WaitForEndOfFrame();
        // A 1920x1080 screen with multiplier 2 gives 3840x2160.
        int resWidth = Screen.width * sizeMultiplyer;
        int resHeight = Screen.height * sizeMultiplyer;

        // 24-bit depth buffer with 8x antialiasing.
        RenderTexture rt = new RenderTexture( resWidth, resHeight, 24 );
        rt.antiAliasing = 8;
        GUILayer guiLayer = grabCamera.GetComponent<GUILayer>();
        if( guiLayer != null ){
            guiLayer.enabled = false;
        }

        grabCamera.targetTexture = rt;
        Texture2D screenShot = new Texture2D( resWidth, resHeight, TextureFormat.RGB24, false );
        grabCamera.Render();
        // ReadPixels reads from the active render texture, so it must be set to rt before the
        // read.
        RenderTexture.active = rt;
        screenShot.ReadPixels( new Rect( 0, 0, resWidth, resHeight ), 0, 0 );
        // Resets the camera target and active texture before the temporaries are destroyed.
        grabCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy( rt );
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy( screenShot );
        string filename = ScreenShotName( resWidth, resHeight );
        System.IO.File.WriteAllBytes( filename, bytes );
        Debug.Log( string.Format( "Took screenshot to: {0}", filename ) );
        // Opens the saved file with the system's default handler.
        Application.OpenURL( filename );
        if ( guiLayer != null ) {
            guiLayer.enabled = true;
        }
        takeHiResShot = false;
    }


    private void Update () {
        if ( Input.GetKeyDown( KeyCode.Space ) && ( !takeHiResShot ) && ( grabCamera != null ) ) {
            StartCoroutine( TakeHiResShot() );
        }
    }


    private void OnGUI () {
        GUI.Label( new Rect( Screen.width / 2 - 100, Screen.height - 50, 250, 30 ), "Press space to grab high res screenshot" );
    }
}
