/*
 * Switches two renderer groups in opposite ways. ToggleRenderers(true) enables the on group and
 * disables the off group, and false does the reverse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class ToggleRendererOnOff : MonoBehaviour {

	public Renderer[] onRenderObjects;
	public Renderer[] offRenderObjects;
	
	void ToggleRenderersMessage(int value) {
		// A positive value turns the on group on, a negative value turns it off, and zero changes
		// nothing.
		if(value > 0) {
			ToggleRenderers(true);
		} else
		if(value < 0) {
			ToggleRenderers(false);
		}
	}
	
	public void ToggleRenderers(bool value) {
		for(int i = 0; i < onRenderObjects.Length; i++) {
			onRenderObjects[i].enabled = value;
		}
		
		for(int i = 0; i < offRenderObjects.Length; i++) {
			offRenderObjects[i].enabled = !value;
		}
	}
}
