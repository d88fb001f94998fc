using UnityEngine;
using System.Collections;

/// <summary>
/// A full-screen black overlay. Setting fadingOut to true takes it to opaque within fadeSpeed
/// seconds, false takes it back to clear; callers wait fadeSpeed before changing the scene.
/// </summary>
public class CameraFade : MonoBehaviour {

	public GUITexture fadeGUI;
	public float fadeSpeed = 1f;

	private bool isFadingOut;

	public bool fadingOut {
		get { return isFadingOut; }
		set {
			isFadingOut = value;
			StopCoroutine("FadeCoroutine");
			StartCoroutine("FadeCoroutine", value ? 1f : 0f);
		}
	}

	IEnumerator FadeCoroutine(float targetAlpha) {
		float startAlpha = fadeGUI.color.a;
		float t = 0f;
		while (t <= 1f) {
			t += Time.deltaTime / fadeSpeed;
			fadeGUI.color = Color.Lerp(new Color(0, 0, 0, startAlpha), new Color(0, 0, 0, targetAlpha), t);
			yield return null;
		}
	}
}
