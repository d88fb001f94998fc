/*
 * Holds presets of sky gradient color, sky multiply color and vignette alpha, and applies one to
 * the sky plane material and the vignette. SetToColorSet applies it at once, and LerpToColorSet
 * fades to it over three seconds. A fade starts from the colors currently shown, so replacing a
 * running fade continues smoothly. Awake stores this component in the static instance that
 * ColorOverlayTrigger calls.
 */
using UnityEngine;
using System.Collections;

public class WorldColorOverlay : MonoBehaviour {

	public static WorldColorOverlay instance;

	public enum ColorSet {standard, shipCrash, darkCave, woodForrest, woodForrest_light};

	public GUITexture vignetteGUI;
	public Renderer skyPlaneRenderer;

	[System.Serializable]
	public class OverlayColors {
		public ColorSet currentColorSet;
		public Color gradientColor;
		public Color multiplyColor;
		public float vignetteAlpha;
	}

	public OverlayColors[] overlayColors;

	void Awake() {
		instance = this;
	}

	public void SetToColorSet(ColorSet toColorSet) {
		SetPlaneColors(GetColorSetAttributes(toColorSet));
	}

	public void LerpToColorSet(ColorSet toColorSet) {
		// Stopping by name first ensures only one fade drives the colors.
		StopCoroutine("LerpToNewColorSetCoroutine");
		StartCoroutine("LerpToNewColorSetCoroutine", GetColorSetAttributes(toColorSet));
	}
	
    IEnumerator LerpToNewColorSetCoroutine(OverlayColors endOverlayColors) {
        float coroutineDuration = 3f;
        OverlayColors startOverlayColors = GetCurrentColorSetColors();

        float t = 0f;
        // t gains a third per second, and colors move straight from the captured start to the
        // preset. A vignette alpha going from 0.2 to 0.8 reads 0.5 at 1.5 seconds.
        while ( t <= 1f ) {
            t += Time.deltaTime / coroutineDuration;
            Color gradientColor = Color.Lerp(startOverlayColors.gradientColor, endOverlayColors.gradientColor, t);
            skyPlaneRenderer.material.SetColor("_GradientColor", gradientColor);
            Color multiplyColor = Color.Lerp(startOverlayColors.multiplyColor, endOverlayColors.multiplyColor, t);
            skyPlaneRenderer.material.SetColor("_MultiplyColor", multiplyColor);
            Color vignetteColor = Color.Lerp(new Color(0, 0, 0, Mathf.Clamp01(startOverlayColors.vignetteAlpha)), new Color(0, 0, 0, Mathf.Clamp01(endOverlayColors.vignetteAlpha)), t);
            vignetteGUI.color = vignetteColor;
            yield return null;
        }
    }

	private void SetPlaneColors(OverlayColors currentOverlayColors) {
		skyPlaneRenderer.material.SetColor("_GradientColor", currentOverlayColors.gradientColor);
		skyPlaneRenderer.material.SetColor("_MultiplyColor", currentOverlayColors.multiplyColor);
		vignetteGUI.color = new Color(0, 0, 0, Mathf.Clamp01(currentOverlayColors.vignetteAlpha));
	}

	/// <summary>
	/// Returns the first entry whose key matches, so later duplicates are ignored. With no match it
	/// logs and falls back to entry 0, which requires overlayColors to be non-empty.
	/// </summary>
	private OverlayColors GetColorSetAttributes(ColorSet lookForColorSet) {
		OverlayColors returnOverlayColors = null;
		for (int i = 0; i < overlayColors.Length; i ++) {
			if (lookForColorSet == overlayColors[i].currentColorSet) {
				returnOverlayColors = overlayColors[i];
				break;
			}
		}
		if (returnOverlayColors != null) {
			return returnOverlayColors;
		} else {
			returnOverlayColors = overlayColors[0];
			print ("<color=red>Failed to find the colorSet Return overlayColors 0</color>");
			return returnOverlayColors;
		}
	}
	
	/// <summary>
	/// Builds a new preset from the live material colors and vignette alpha; its key stays at the
	/// enum default.
	/// </summary>
	private OverlayColors GetCurrentColorSetColors() {
		OverlayColors returnOverlayColors = new OverlayColors();
		returnOverlayColors.gradientColor = skyPlaneRenderer.material.GetColor("_GradientColor");
		returnOverlayColors.multiplyColor = skyPlaneRenderer.material.GetColor("_MultiplyColor");
		returnOverlayColors.vignetteAlpha = vignetteGUI.color.a;

		return returnOverlayColors;
	}

}
