using UnityEngine;

/// <summary>
/// Builds layer masks from layer numbers.
/// </summary>
public static class LayerMaskExtensions {

	public static LayerMask Create (params int[] layers) {
		int mask = 0;
		for (int i = 0; i < layers.Length; i++) {
			mask |= 1 << layers[i];
		}
		return mask;
	}
}
