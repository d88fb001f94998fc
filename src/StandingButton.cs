/*
 * Drives a pressable button that shows either its on-group or its off-group and notifies listener
 * objects through SendMessage. In toggle mode each press flips buttonPressed and sends 1 or -1 to
 * every listener. Otherwise a press flashes the on-group for half a second and sends 1.
 * buttonPressed can be stored in ES2 under a key built from a save id, and OnDeserialized
 * re-applies it to the two groups.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Die Class Button wird in der Prefab Button bzw. Button2State verwendet. Damit kann ein GameObject aktiviert bzw. deaktiviert werden.
/// Zum Beispiel wird eine Strte die am Anfang deaktiviert sind, wenn der Spieler auf den Knopf drückt freigelegt.
/// </summary>
public class StandingButton : MonoBehaviour {

	public bool buttonPressed;
	public GameObject onGroup;
	public GameObject offGroup;

	/// <summary>
	/// listenerObject and funktionName are parallel arrays: entry i of funktionName names the
	/// method called on entry i of listenerObject, so funktionName needs at least as many entries.
	/// </summary>
	public GameObject[] listenerObject;
	public string[] funktionName;
	public AudioClip buttonSound;

    public bool toggleOnOff = true;



	private void Save(string saveId) {

		ES2.Save (buttonPressed, saveId+"buttonPressed");
	}

	private void Load(string saveId) {

		// Load only if saved data exists:
		if(ES2.Exists(saveId+"buttonPressed")) {
			// If the key is absent, buttonPressed keeps the value it already has.
			buttonPressed = ES2.Load<bool>(saveId+"buttonPressed");
		}
	}

	/// <summary>
	/// Only sets the two groups to match buttonPressed; listeners are not notified.
	/// </summary>
	private void OnDeserialized() {
		onGroup.SetActive(buttonPressed);
		offGroup.SetActive(!buttonPressed);
	}

    private void PushButton()
    {
        SoundManager.instance.Play3DSound(transform.position, buttonSound, 1, 1, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
        
        if (toggleOnOff)
        {
            if (!buttonPressed)
            {
                print("Activate Button");
                buttonPressed = true;
                onGroup.SetActive(true);
                offGroup.SetActive(false);
                for (int i = 0; i < listenerObject.Length; i++)
                {
                    SendMessageToListenerObject(i, 1);
                }
            }
            else
            {
                print("Deactivate Button");
                buttonPressed = false;
                onGroup.SetActive(false);
                offGroup.SetActive(true);
                for (int i = 0; i < listenerObject.Length; i++)
                {
                    SendMessageToListenerObject(i, -1);
                }
            }
        }
        else
        {
            // Stopping by name first restarts the flash on repeated presses instead of running
            // overlapping copies, so the off-group returns 0.5 s after the last press.
            StopCoroutine("JustPressCoroutine");
            StartCoroutine("JustPressCoroutine");
        }
    }

    IEnumerator JustPressCoroutine()
    {
        onGroup.SetActive(true);
        offGroup.SetActive(false);
        for (int i = 0; i < listenerObject.Length; i++)
        {
            SendMessageToListenerObject(i, 1);
        }
        yield return new WaitForSeconds(0.5f);
        onGroup.SetActive(false);
        offGroup.SetActive(true);
    }

    void SendMessageToListenerObject(int index, int value)
    {
        if (listenerObject[index] != null)
        {
            listenerObject[index].SendMessage(funktionName[index], value);
        }
        else
        {
            print("<color=red>Listener Object" + index + " = null</color>");
        }
    }


    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position + new Vector3(0, 1, 0), "StandingButtonGizmo.png", true);
        for (int i = 0; i < listenerObject.Length; i++)
        {
            if (listenerObject[i] != null)
            {
                // Resets the gizmo matrix so each line is drawn in world space, from 2 units above
                // the button to its listener.
                Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
                Gizmos.color = new Color(0, 1, 1);
                Gizmos.DrawLine(transform.position + new Vector3(0, 2, 0), listenerObject[i].transform.position);
            }
        }

    }
}
