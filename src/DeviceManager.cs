/*
 * On startup, hides the swipe-line GUI object unless the device is handheld.
 */
using UnityEngine;

public class DeviceManager : MonoBehaviour {

    public GameObject GUISwipeLine;

    void Awake()
    {
        if (SystemInfo.deviceType != DeviceType.Handheld)
        {
            GUISwipeLine.SetActive(false);
        }
    }


}
