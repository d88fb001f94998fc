/*
 * Runs a two-panel crane puzzle. A button press picks the right or left panel, whose crane side
 * and bridge angle go to CraneAction. CraneAction swings the crane by animation when its side
 * differs, then turns both bridge transforms toward the panel angle. WaitForCrameMoveCoroutine
 * decides which bridge is open from crane side, panel side and angle, and toggles the nav stop
 * objects once the swing time has passed. craneIsMoving rejects new presses from the start of
 * CraneAction until that coroutine ends. Save and Load persist the four state fields under
 * prefixed keys, and OnDeserialized reapplies them to the scene.
 */
using UnityEngine;
using System.Collections;

public class WaterTowerCranePuzzle : MonoBehaviour
{
    //crane var
    public bool craneIsRight;
    public float currentBridgeRot;

    public bool isLeftOpen, isRightOpen;

    //panels script
    public WaterTowerCranePanel rightWaterTowerCranePanelScript;
    public WaterTowerCranePanel leftWaterTowerCranePanelScript;

    //crane animation
    public Animation craneAnimation;

    //nav stops
    public Transform craneBridgeTransform, craneBridgeWaterTransform, leftBridgeNavStop, rightBridgeNavStop;

    //crane is moving
    bool craneIsMoving;

    //audioSource
    public AudioSource craneAudioSource;
    public AudioClip bridgeTurnSound;

    #region Save/Load

    /// <summary>
    /// Each key is saveId plus the field name; Load reads the same four keys.
    /// </summary>
    void Save(string saveId)
    {
        ES2.Save(craneIsRight, saveId + "craneIsRight");
        ES2.Save(currentBridgeRot, saveId + "currentBridgeRot");
        ES2.Save(isLeftOpen, saveId + "isLeftOpen");
        ES2.Save(isRightOpen, saveId + "isRightOpen");

    }

    /// <summary>
    /// A missing key leaves that field at its current value.
    /// </summary>
    void Load(string saveId)
    {
        if (ES2.Exists(saveId + "craneIsRight"))
        {
            craneIsRight = ES2.Load<bool>(saveId + "craneIsRight");
        }

        if (ES2.Exists(saveId + "currentBridgeRot"))
        {
            currentBridgeRot = ES2.Load<float>(saveId + "currentBridgeRot");
        }

        if (ES2.Exists(saveId + "isLeftOpen"))
        {
            isLeftOpen = ES2.Load<bool>(saveId + "isLeftOpen");
        }

        if (ES2.Exists(saveId + "isRightOpen"))
        {
            isRightOpen = ES2.Load<bool>(saveId + "isRightOpen");
        }
    }

    /// <summary>
    /// A right-side crane is jumped to the last frame of its swing instead of replaying it. A
    /// left-side crane plays no animation and keeps its current pose.
    /// </summary>
    void OnDeserialized()
    {
        if (craneIsRight)
        {
            craneAnimation.Play("RotateCraneRight_copy");
            craneAnimation["RotateCraneRight_copy"].normalizedTime = 1f;
        }

        craneBridgeTransform.localRotation = Quaternion.Euler(0, currentBridgeRot, 0);
        craneBridgeWaterTransform.localRotation = Quaternion.Euler(0, currentBridgeRot, 0);

        // A nav stop is active exactly when its bridge is not open.
        rightBridgeNavStop.gameObject.SetActive(!isRightOpen);
        leftBridgeNavStop.gameObject.SetActive(!isLeftOpen);
    }

    #endregion

    //trigger button action
    void CallCraneButtonAction(int value)
    {
        if (!craneIsMoving)
        {
            // A value of 1 selects the right panel, and any other value selects the left.
            if (value.Equals(1))
            {
                StartCoroutine(CraneAction(rightWaterTowerCranePanelScript.panelCraneIsRight, rightWaterTowerCranePanelScript.bridgeRot));
            }
            else
            {
                StartCoroutine(CraneAction(leftWaterTowerCranePanelScript.panelCraneIsRight, leftWaterTowerCranePanelScript.bridgeRot));
            }
        }
    }


    IEnumerator CraneAction(bool pressedPanelCraneIsRight, float bridgeRot)
    {
        // Set before the wait, so a second press within it is ignored too.
        craneIsMoving = true;
        yield return new WaitForSeconds(.5f);
        //if the crane not in the same place as the panel are
        if (!craneIsRight && pressedPanelCraneIsRight)
        {
            print("rot crane right");
            craneIsRight = true;
            craneAnimation.Play("RotateCraneRight_copy");
            // Waiting the clip's length makes the nav stops switch only once the swing has
            // finished.
            StartCoroutine(WaitForCrameMoveCoroutine(craneAnimation["RotateCraneRight_copy"].length, pressedPanelCraneIsRight, bridgeRot));
            craneAudioSource.Play();
        }
        else if (craneIsRight && !pressedPanelCraneIsRight)
        {
            print("rot crane left");
            craneIsRight = false;
            craneAnimation.Play("RotateCraneLeft_copy");
            StartCoroutine(WaitForCrameMoveCoroutine(craneAnimation["RotateCraneLeft_copy"].length, pressedPanelCraneIsRight, bridgeRot));
            craneAudioSource.Play();
        }
        else
        {
            print("no crane rot");
            // With the crane already on the panel's side, the wait time is zero.
            StartCoroutine(WaitForCrameMoveCoroutine(0, pressedPanelCraneIsRight, bridgeRot));
        }

        // The bridge starts turning right away, alongside the crane swing, not after it.
        currentBridgeRot = bridgeRot;
        StartCoroutine(RotateCoroutine(3f, currentBridgeRot));
    }


    /// <summary>
    /// This reads craneIsRight after CraneAction has updated it. For example, crane right, right
    /// panel and angle 90 open the right bridge and close the left one. Every other combination
    /// closes the right bridge.
    /// </summary>
    IEnumerator WaitForCrameMoveCoroutine(float craneWaitTime, bool panelCraneisRight, float bridgeRotValue)
    {
        craneIsMoving = true;

        bool tmpRightBridgeNavStop = false;
        bool tmpLeftBridgeNavStop = false;

        //if both cranes side are the same as buttons side, and crane is pressec open value.
        if (craneIsRight == true && panelCraneisRight == true && bridgeRotValue == 90)
        {
            print("open right bridge");
            tmpRightBridgeNavStop = false;

            isRightOpen = true;
        }
        else
        {
            print("close right bridge!");
            tmpRightBridgeNavStop = true;

            isRightOpen = false;
        }

        //if both cranes side are the same as buttons side, and the crane is pressed open value.
        if (craneIsRight == false && panelCraneisRight == false && bridgeRotValue == 0)
        {
            print("open left bridge");
            tmpLeftBridgeNavStop = false;

            isLeftOpen = true;
        }
        else
        {
            print("close left bridge!");
            tmpLeftBridgeNavStop = true;

            isLeftOpen = false;
        }

        yield return new WaitForSeconds(craneWaitTime);

        //activate or dectivate nav stops.
        rightBridgeNavStop.gameObject.SetActive(tmpRightBridgeNavStop);
        leftBridgeNavStop.gameObject.SetActive(tmpLeftBridgeNavStop);
        // The lock clears after the crane wait, while RotateCoroutine may still have part of its 3
        // seconds left. A new press can therefore start a second rotation while the first is still
        // running.
        craneIsMoving = false;
    }


    IEnumerator RotateCoroutine(float seconds, float bridgeRot)
    {

        // localEulerAngles.y lies in 0 to 360. Going from 0 to 90 gives a difference of 90, so the
        // sound plays, while a turn of 10 degrees or less stays silent.
        if (Mathf.Abs(craneBridgeTransform.localEulerAngles.y - bridgeRot) > 10)
        {
            SoundManager.instance.Play3DSound(craneBridgeTransform.position, bridgeTurnSound, 1f, .7f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
        }

        float t = 0;

        while (t <= 1.0f)
        {
            t += Time.deltaTime / seconds;

            // Each frame lerps from the current rotation, not from a fixed start, so the turn
            // speeds up toward the end. At 60 fps with 3 seconds, t grows by about 0.0056 per
            // frame. On the last pass t is above 1, SmoothStep returns 1, and the bridge lands
            // exactly on the target.
            craneBridgeTransform.localRotation = Quaternion.Lerp(craneBridgeTransform.localRotation, Quaternion.Euler(0, bridgeRot, 0), Mathf.SmoothStep(0, 1, t));
            craneBridgeWaterTransform.localRotation = Quaternion.Lerp(craneBridgeWaterTransform.localRotation, Quaternion.Euler(0, bridgeRot, 0), Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

    }

}
