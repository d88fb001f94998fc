/*
 * Models a pot that is filled from a waterfall and spilled by stick hits. FillObject raises and
 * brightens the water surface. A hit while filled starts LowerWaterCoroutine, which sinks and
 * darkens the water, then clears isFilled and resets the linked waterfall. The same hit shows a
 * water stream and an impact effect at streamEndPos, which CanWaterHitGround finds by raycasts.
 * isFilled also chooses which hit and put-down sounds play.
 */
using UnityEngine;
using System.Collections;

public class WaterfallFillableObject : MonoBehaviour {

    public Renderer localWaterRenderer;
    public Renderer waterRenderer;
    public Transform waterStreamTransform;
    public Renderer waterStreamRenderer;
    public Transform[] waterStreamJoint;
    public ParticleSystem ripplePS, dropsPS;
    LayerMask waterDropLayerMask;

    /// <summary>
    /// Local heights of the water surface: 1.0 when empty and 1.13 when full.
    /// </summary>
    private Vector3 emptyPos = new Vector3(0, 1.0f, 0);
    private Vector3 fullPos = new Vector3(0, 1.13f, 0);

    bool isFilled;
    /// <summary>
    /// Written only by CanWaterHitGround and read by the stream coroutine and
    /// SpawnStreamImpactPrefab, so it must be computed before either uses it.
    /// </summary>
    Vector3 streamEndPos;
    public DesertKanalWaterfall desertKanalWaterfallScript;
    AudioSource linkedAudioSource;
    AudioClip lastUsedAudioClip;
    Coroutine waterStreamCoroutine;
    public AudioClip hitEmptySound;
    public AudioClip hitFilledSound;
    public AudioClip putDownEmptySound;
    public AudioClip putDownFilledSound;
    public AudioClip fillPotSound;

    /// <summary>
    /// Every pot starts empty: black, lowered water, with the stream and the local water hidden.
    /// </summary>
    void Awake()
    {
        waterRenderer.material.color = Color.black;
        waterRenderer.transform.localPosition = emptyPos;
        waterStreamTransform.gameObject.SetActive(false);
        localWaterRenderer.gameObject.SetActive(false);
        waterDropLayerMask = LayerMaskExtensions.Create(new int[] { 0, 8, 10, 11, 13, 17, 19 });
	}
	
    /// <summary>
    /// While the pot is filled, the surface gets only the pot's yaw, so tilting the pot leaves the
    /// water level.
    /// </summary>
    void LateUpdate()
    {
        if (isFilled)
        {
            waterRenderer.transform.rotation = Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0));
        }
    }

    public void FillObject()
    {
        // Filling an already filled pot is ignored, so the sound and particles play once.
        if (!isFilled)
        {
            isFilled = true;
            ripplePS.Play();
            dropsPS.Play();
            StartCoroutine(FillWaterCoroutine());
            print("Fill pot with water");
            SoundManager.instance.Play3DSound(transform.position, fillPotSound, 1, 1,
                                              SoundManager.AudioMixerGroupType.fxSounds,
                                              0, 0);
        }
    }

    void HitByStick(Transform playerTransform)
    {
        if (isFilled)
        {
            dropsPS.Play();
            // isFilled stays true until the roughly one-second lowering ends, so a hit during that
            // time restarts the spill.
            StopCoroutine("LowerWaterCoroutine");
            StartCoroutine("LowerWaterCoroutine");
            // A stream still running from an earlier hit is stopped, so it cannot hide the new one.
            if (waterStreamCoroutine != null)
            {
                StopCoroutine(waterStreamCoroutine);
            }
            // Must run before the stream starts, because it sets streamEndPos.
            if (CanWaterHitGround(playerTransform))
            {
                waterStreamTransform.rotation = playerTransform.rotation;
                waterStreamCoroutine = StartCoroutine(WaterStreamCoroutine(waterStreamRenderer, waterStreamTransform));
            }
            else
            {
                waterStreamTransform.rotation = playerTransform.rotation;
                waterStreamCoroutine = StartCoroutine(WaterStreamCoroutine(waterStreamRenderer, waterStreamTransform));
            }
            // Spawn water stream hit ground particle system prefab
            SpawnStreamImpactPrefab();
        }
    }

    public void PlayPutDownSound(float pitch, float volume)
    {
        if (isFilled)
        {
            SoundManager.instance.Play3DSound(transform.position, putDownFilledSound, pitch, volume, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
        }
        else
        {
            SoundManager.instance.Play3DSound(transform.position, putDownEmptySound, pitch, volume, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
        }
    }

    public void PlayHitSound()
    {
        AudioClip clipToPlay = null;

        if (isFilled) { clipToPlay = hitFilledSound; } else { clipToPlay = hitEmptySound; }
        if (clipToPlay != null)
        {
            if (lastUsedAudioClip == null)
            {
                lastUsedAudioClip = clipToPlay;
            }

            // The previous hit sound is stopped only if its source still holds the clip last
            // started here, so rapid hits cut each other off instead of stacking. Pitch varies
            // between 0.9 and 1.1.
            if (linkedAudioSource != null && linkedAudioSource.clip == lastUsedAudioClip)
            {
                linkedAudioSource.Stop();
            }

            linkedAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, clipToPlay, Random.Range(0.9f, 1.1f), 1);
            lastUsedAudioClip = clipToPlay;
        }
    }

    void SpawnStreamImpactPrefab()
    {
        // Load prefab of stream impact
        GameObject psPrefab = Instantiate(Resources.Load("PotWaterStreamPS")) as GameObject;
        psPrefab.transform.parent = InstancesParent.instance.transform;
        psPrefab.transform.position = streamEndPos; 
    }

    /// <summary>
    /// Shows the stream for about one second. t falls from 1 to just below 0, which scrolls the
    /// texture offset from 0.5 to about -0.5 and shrinks joint 1's x and z scale with t. Joint 0
    /// follows the water surface each frame, and joint 1 stays at streamEndPos.
    /// </summary>
    IEnumerator WaterStreamCoroutine(Renderer currentStreamRenderer, Transform waterTransform)
    {
        waterStreamJoint[0].localScale = new Vector3(1, 0.7f, 1);
        waterStreamJoint[1].position = streamEndPos;

        // Stream
        waterTransform.gameObject.SetActive(true);
        float t = 1.0f;
        while (t >= 0.0f)
        {
            t -= Time.deltaTime / 1.0f;
            currentStreamRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f, t - 0.5f));
            waterStreamJoint[0].position = waterRenderer.transform.position;
            waterStreamJoint[1].localScale = new Vector3(t, 0.5f, t);

            yield return null;
        }
        waterTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each frame lerps from the current colour and height toward full by SmoothStep(t), so the
    /// easing compounds. At t = 0.5 each step covers half of the remaining distance, and t passes 1
    /// after about 0.5 s.
    /// </summary>
    IEnumerator FillWaterCoroutine()
    {
        float t = 0.0f;
        while (t <= 1.0f)
        {
            t += Time.deltaTime / 0.5f;
            waterRenderer.material.color = Color.Lerp(waterRenderer.material.color, Color.white, Mathf.SmoothStep(0.0f, 1.0f, t));
            waterRenderer.transform.localPosition = Vector3.Lerp(waterRenderer.transform.localPosition, fullPos, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return null;
        }
    }
    /// <summary>
    /// Uses the same compounding easing toward empty and black over about 1 s; only after that does
    /// isFilled clear.
    /// </summary>
    IEnumerator LowerWaterCoroutine()
    {
        float t = 0.0f;
        while (t <= 1.0f)
        {
            t += Time.deltaTime / 1.0f;
            waterRenderer.transform.localPosition = Vector3.Lerp(waterRenderer.transform.localPosition, emptyPos, Mathf.SmoothStep(0.0f, 1.0f, t));
            waterRenderer.material.color = Color.Lerp(waterRenderer.material.color, Color.black, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return null;
        }
        isFilled = false;
        if (desertKanalWaterfallScript != null)
        {
            desertKanalWaterfallScript.ResetHitInfoToGround();
        }
    }

    /// <summary>
    /// The first ray points straight down from 1 unit above a spot 1.5 units ahead of the pot and
    /// counts only on layer CollisionGround. The second ray goes forward for 1.5 units from 0.5
    /// above the pot, then down from its hit, and overrides the first. With no hit, the end lies
    /// 0.5 units ahead of the pot and the method returns false.
    /// </summary>
    bool CanWaterHitGround(Transform playerTransform)
    {
        bool canHitGround = false;
        Vector3 topDownPos = transform.position + playerTransform.forward * 1.5f + new Vector3(0, 1.0f, 0);
        Vector3 forwardPos = transform.position + new Vector3(0, 0.5f, 0);
        RaycastHit hit;

        if (Physics.Raycast(topDownPos, Vector3.down, out hit, 1.5f, waterDropLayerMask))
        {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("CollisionGround"))
            {
                canHitGround = true;
                streamEndPos = hit.point;
            }
        }

        if (Physics.Raycast(forwardPos, playerTransform.forward, out hit, 1.5f, waterDropLayerMask))
        {
            if (Physics.Raycast(hit.point, Vector3.down, out hit, 1.5f, waterDropLayerMask))
            {
                canHitGround = true;
                streamEndPos = hit.point;
            }
        }
        if (canHitGround) { return true; }

        else
        {
            streamEndPos = transform.position + playerTransform.forward * 0.5f;
            return false;
        }
    }
}
