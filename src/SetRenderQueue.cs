/*
 * At Start it sets the first material's render queue to queue, then gives each shared material the
 * queue at the same index in queues. It stops at the shorter array.
 */
using UnityEngine;



public class SetRenderQueue : MonoBehaviour {
	public int[] queues;

	[Tooltip("Background=1000, Geometry=2000, AlphaTest=2450, Transparent=3000, Overlay=4000")]
	public int queue = 1;
	
	void Start() {
		Renderer rend = GetComponent<Renderer>();
		// Exits with no change when there is no renderer, no shared material or no queues array.
		if(!rend || !rend.sharedMaterial || queues == null) {
			return;
		}
		
		rend.material.renderQueue = queue;
		
		for(int i = 0; i < queues.Length && i < rend.materials.Length; i++) {
			rend.sharedMaterials[i].renderQueue = queues[i];
		}
	}
}
