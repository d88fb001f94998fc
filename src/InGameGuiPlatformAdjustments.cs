/*
 * Adapts the in-game GUI to the device type once, in Awake. Handheld devices get the mobile
 * layout, and other devices lose the swipe line and zoom buttons.
 */
using UnityEngine;

public class InGameGuiPlatformAdjustments : MonoBehaviour {
	
	private bool hasBeenSat;
	public GameObject GUISwipeLine;
	public Transform iosZoomButtonGroup;
	
	public Transform itemsPopupArt;
	public Transform itemButton;
	public Transform itemButtonHighlight;
	public Transform itemButtonArtGroup;
		
		
	void Awake () {
		

		
		if (!hasBeenSat) {
			hasBeenSat = true;
			
			if (SystemInfo.deviceType == DeviceType.Handheld) {
				MobileAdjustments();
			} else {
				GUISwipeLine.SetActive(false);
				iosZoomButtonGroup.gameObject.SetActive(false);
			}
		}
	}

	void  MobileAdjustments () {
		// On screens narrower than 0.7 width to height, the swipe line is stretched to an x scale
		// of 5.
		if (Camera.main.aspect < 0.7f) {
			GUISwipeLine.transform.localScale = new Vector3(5, GUISwipeLine.transform.localScale.y, GUISwipeLine.transform.localScale.z);
		}

		itemButtonArtGroup.gameObject.SetActive(false);
		
		// The existing collider is disabled and replaced with a taller trigger capsule centred one
		// unit below the button.
		itemButton.GetComponent<Collider>().enabled = false;
		CapsuleCollider coll = itemButton.gameObject.AddComponent<CapsuleCollider>();
		coll.isTrigger = true;
		coll.center = new Vector3(0, -1, 0);
		coll.radius = 0.9f;
		coll.height = 5;
		
		// move up
		itemButton.localPosition = new Vector3(itemsPopupArt.localPosition.x, 2, itemsPopupArt.localPosition.z);
		itemButtonHighlight.localPosition = new Vector3(itemsPopupArt.localPosition.x, 2, -1);
	}
}
