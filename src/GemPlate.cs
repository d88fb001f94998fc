/*
 * A plate that toggles each time PlateAction is called. When empty, it takes the colour of the
 * first gem within 0.5 units and marks itself occupied; when occupied, it returns to offColor and
 * clears the flag. Either way the value is forwarded to listenerObject by funktionName.
 */
using UnityEngine;

public class GemPlate : MonoBehaviour {

	public Renderer plateRenderer;
	public Color offColor;
	/// <summary>
	/// Indexed in step with gems, so it needs at least as many entries.
	/// </summary>
	public Color[] gemColors;
	public Transform[] gems;

	bool hasObject;

	public GameObject listenerObject;
	public string funktionName;


	void Awake () {
		plateRenderer.material.color = offColor;
	}



	void PlateAction (int value) {
		SetPlateColor ();
		listenerObject.SendMessage (funktionName, value);
	}


	void SetPlateColor () {
		float gemDistance = Mathf.Infinity;
		bool hit = false;
		if (!hasObject) {
			for (int i = 0; i < gems.Length; i++) {
				gemDistance = Vector3.Distance (transform.position, gems [i].position);
				if (gemDistance < 0.5f) {
					hit = true;
					hasObject = true;
					plateRenderer.material.color = gemColors [i];
					break;
				}
			}
		
			// Without a nearby gem, hasObject stays false, so the next call searches again.
			if (!hit) {
				plateRenderer.material.color = offColor;
			}
		} else {
			plateRenderer.material.color = offColor;
			hasObject = false;
		}
	}





	void OnDrawGizmos () {
		if (listenerObject != null) {
			Gizmos.color = new Color (0.3f, 0.3f, 1);
			Gizmos.DrawLine (transform.position + new Vector3 (0, 1, 0), listenerObject.transform.position);
		}
	}
}
