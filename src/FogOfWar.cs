/*
 * Keeps a fog-of-war render texture across saves. A camera that never clears is centred over the
 * world plane and sized to its width. An overlay quad first paints the texture white, and a draw
 * object that follows the game camera is switched on two frames later. StoreFowTexture snapshots
 * the texture as base64 PNG text, Save and Load move that text through ES2, and OnDeserialized
 * puts the stored image back in place of the white fill.
 */
using UnityEngine;
using System.Collections;
using System;

public class FogOfWar : MonoBehaviour
{
    public Camera renderTextureCamera;
    public Transform gameCameraGroup;
    public Transform fowDrawObject;
    public Transform fowWorldPlane;

    public RenderTexture renderTexture;

    public Transform loadFOW;
    private Renderer loadFOWRenderer;

    private Texture2D tempTexture;

    private byte[] textureByteArray;
    string textureString = string.Empty;

    private void Start()
    {
        loadFOWRenderer = loadFOW.GetComponent<Renderer>();

        // Half the plane's X scale makes the orthographic view exactly as wide as the plane; a
        // scale of 200 gives a size of 100.
        renderTextureCamera.orthographicSize = fowWorldPlane.localScale.x / 2f;

        // With no clearing, anything the camera renders stays in the texture.
        renderTextureCamera.clearFlags = CameraClearFlags.Nothing;

        renderTextureCamera.transform.position = new Vector3(fowWorldPlane.transform.position.x, renderTextureCamera.transform.position.y, fowWorldPlane.transform.position.z);
        loadFOW.position = new Vector3(fowWorldPlane.position.x, fowWorldPlane.position.y + 5f, fowWorldPlane.position.z);
        loadFOW.localScale = fowWorldPlane.localScale;

        // Started by name so that OnDeserialized can stop it with StopCoroutine by the same
        // string.
        StartCoroutine("ColorRenderTextureCoroutine");
        StartCoroutine(StartDrawingCoroutine());
    }
    IEnumerator StartDrawingCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        fowDrawObject.gameObject.SetActive(true);
    }

    void Update()
    {
        // Keeps the draw object 10 units below the camera group at all times.
        fowDrawObject.position = gameCameraGroup.position + new Vector3(0, -10, 0);
    }

    void Save(string saveId)
    {
        ES2.Save(textureString, saveId + "textureString");
    }
    void Load(string saveId)
    {
        if (ES2.Exists(saveId + "textureString"))
        {
            textureString = ES2.Load<string>(saveId + "textureString");
        }
    }
    void OnDeserialized()
    {

        // Text that is still empty means nothing was loaded, so the white fill is left running.
        if (textureString != string.Empty)
        {
            print("<color=lime>load render texture pixels</color>");
            StopCoroutine("ColorRenderTextureCoroutine");
            StartCoroutine(LoadFOWCoroutine());
        }
        else
        {
            print("<color=orange>No FOW texture stored</color>");
        }
    }
    IEnumerator ColorRenderTextureCoroutine()
    {
        loadFOWRenderer.material.SetTexture("_MainTex", Texture2D.whiteTexture);
        loadFOWRenderer.enabled = true;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // The quad is shown for two frame ends, then hidden, so that only what has built up in the
        // texture remains.
        loadFOWRenderer.enabled = false;
    }
    IEnumerator LoadFOWCoroutine()
    {
        textureByteArray = Convert.FromBase64String(textureString);

        tempTexture = new Texture2D(128, 128, TextureFormat.RGB24, false);
        // LoadImage sizes the texture to match the decoded PNG, so the 128 by 128 size given at
        // creation does not limit it.
        tempTexture.LoadImage(textureByteArray);

        loadFOWRenderer.material.SetTexture("_MainTex", tempTexture);
        loadFOWRenderer.enabled = true;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        loadFOWRenderer.enabled = false;
    }
    public void StoreFowTexture()
    {
        tempTexture = new Texture2D(128, 128, TextureFormat.RGB24, false);

        // ReadPixels reads from whichever render texture is active, so this line must come first.
        RenderTexture.active = renderTexture;

        tempTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);

        textureByteArray = tempTexture.EncodeToPNG();
        Destroy(tempTexture);
        textureString = Convert.ToBase64String(textureByteArray);
    }
}
