/*
 * While the renderer is enabled, it scrolls one material's texture offset by rate times time, kept
 * below one by %. For example, a rate of -0.5 at time 3.2 gives -1.6 % 1, which is -0.6.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class ScrollingUVs : MonoBehaviour {
	
	public int materialIndex;
    public Vector2 uvAnimationRate = new Vector2(0.0f, -0.5f);
    public string textureName = "_MainTex";

    Renderer objectRenderer;
	
	void Awake() {
		// Expects a Renderer on this object. LateUpdate reads it without a null check.
		objectRenderer = transform.GetComponent<Renderer>();
	}
    
    // Uv scroll
    void LateUpdate() {
        if(objectRenderer.enabled) {
        	float offsetX = uvAnimationRate.x * Time.time % 1;
        	float offsetY = uvAnimationRate.y * Time.time % 1;
        	Vector2 offset = new Vector2(offsetX, offsetY);
			objectRenderer.materials[materialIndex].SetTextureOffset(textureName, offset);
      	}
   	}
}
