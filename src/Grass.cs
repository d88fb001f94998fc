/*
 * Drives one grass tuft. At wake-up it picks a random size, facing and tint; each frame it sways
 * gently; on Sway it bends away from the player; on Destroy it swaps to a cut mesh, plays
 * particles, may spawn a spore shell and then regrows. Update and the cut sequence share the
 * destroyed flag, which pauses the idle sway and blocks repeat cuts until regrowth ends.
 */
using UnityEngine;
using System.Collections;

public class Grass : MonoBehaviour {

	public Transform swayGroup;
	public GameObject grassObject;
	public GameObject cutGrassObject;
	Vector3 shadowCutScale = new Vector3(0.35f, 0.35f, 0.35f);
	public Transform blobShadowTransform;
	public GrassScriptableObject grassData;
	public Transform waveDirectionTransform;
	float waveSpeed = 1f;
	float rotationMagnitude = 8f;
	public ParticleSystem grassDestroyPS;
	public ParticleSystem grassLeafPS;
	float growBackTime = 20f;
	public Color grassColor1;
	public Color grassColor2;
	Vector3 randScale;
	bool destroyed;
	Collider objectCollider;
	float sinRotTime;
	public AudioClip[] swaySounds;


	/// <summary>
	/// Bundles the player's transform and speed into the single argument that Sway takes.
	/// </summary>
	public class PlayerInfo {
		public Transform playerTransform;
		public float playerSpeed;

		public PlayerInfo(Transform playerTransform, float playerSpeed) {
			this.playerTransform = playerTransform;
			this.playerSpeed = playerSpeed;
		}
	}


	void Awake() {
		//init
		sinRotTime = Random.Range(0f, 100f);
		objectCollider = transform.GetComponent<Collider>();

		//set color and scale
		float randVal = Random.Range(0.8f, 1.1f);
		// One uniform factor between 0.8 and 1.1 is shared by the live mesh, the cut mesh and the
		// particle size so they match. randScale is also kept as the size the tuft regrows to.
		randScale = new Vector3(randVal, randVal, randVal);
		grassObject.transform.localScale = randScale;
		cutGrassObject.transform.localScale = randScale;
		grassDestroyPS.startSize = randVal;
		transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y + Random.Range(0f, 360f), transform.localEulerAngles.z);

		//set color
		Color grassColor = Color.Lerp(grassColor1, grassColor2, Random.Range(0f, 1f));

		//set vertex color
		Mesh mesh = grassObject.transform.FindChild("Grass").GetComponent<MeshFilter>().mesh;
		Vector3[] verticies = mesh.vertices;
		Color[] colors = new Color[verticies.Length];
		// Each vertex's existing color is multiplied by the tint, so shading painted into the mesh
		// is kept. Reading MeshFilter.mesh gives this tuft its own mesh copy, so the tint does not
		// spread to other tufts.
		for (int i= 0; i < verticies.Length; i++) {
			colors[i] = mesh.colors[i] * grassColor;
		}
		mesh.colors = colors;

		//set color on sub mesh(cutted grass)
		Mesh cutGrassMesh = cutGrassObject.GetComponent<MeshFilter>().mesh;
		Vector3[] cutGrassVerticies = cutGrassMesh.vertices;
		Color[] cutGrassColors = new Color[cutGrassVerticies.Length];
		for (int i= 0; i < cutGrassVerticies.Length; i++) {
			cutGrassColors[i] = cutGrassMesh.colors[i] * grassColor;
		}
		cutGrassMesh.colors = cutGrassColors;

		//set particle color
		grassDestroyPS.startColor = grassColor;
		grassLeafPS.startColor = grassColor;
	}

	void Update() {
		//sway grass
		if (!destroyed) {
			sinRotTime += Time.deltaTime * waveSpeed;
			// The idle sway follows a sine of accumulated time: up to 8 degrees either way about
			// local X, at one radian per second.
			swayGroup.localRotation = Quaternion.Euler(Mathf.Sin(sinRotTime) * rotationMagnitude, 0f, 0f);
		}
	}

	void Destroy() {
		if (!destroyed) {
			destroyed = true;
			StartCoroutine(destroyGrass());
		}
	}


	void Sway(PlayerInfo playerInfo) {
		// The helper copies the player's pose so that its right axis, which runs across the
		// player's facing, becomes the bend axis.
		waveDirectionTransform.position = playerInfo.playerTransform.position;
		waveDirectionTransform.rotation = playerInfo.playerTransform.rotation;
		StopCoroutine("SwayCoroutine");
		StartCoroutine("SwayCoroutine", playerInfo.playerSpeed);
		// For example, speed 5 gives volume 0.5 and pitch 0.25. Speed 2 gives volume 0.4 (the
		// floor) and pitch 0.1.
		float volume = Mathf.Clamp(playerInfo.playerSpeed / 10f, 0.4f, 1f);
		float pitch = Mathf.Clamp(playerInfo.playerSpeed / 10f / 2f, 0.01f, 0.5f);
		SoundManager.instance.PlayRandom3DSound(transform.position, swaySounds, pitch, volume, SoundManager.AudioMixerGroupType.fxSounds);
	}

	IEnumerator SwayCoroutine(float playerSpeed) {

		// The bend sweeps from -2×speed to +2×speed degrees along the shared curve over 1.5 to 2
		// seconds.
		float waveAmount = playerSpeed * 2f;

		float duration = Random.Range(1.5f, 2f);
		float t = 0;
		while (t <= 1f) {
			t += Time.deltaTime / duration;
			float currentWaveAmount = Mathf.Lerp(-waveAmount, waveAmount, grassData.waveAnimationCurve.Evaluate(t));
			// Rotation is reset before each RotateAround so the angles do not pile up from frame
			// to frame.
			grassObject.transform.localRotation = Quaternion.identity;
			grassObject.transform.RotateAround(transform.position, waveDirectionTransform.transform.right, currentWaveAmount);
			yield return null;
		}
			
		grassObject.transform.localRotation = Quaternion.identity;
	}

	IEnumerator destroyGrass() {
		// The collider goes off first so the tuft cannot be hit again while the sequence runs.
		objectCollider.enabled = false;
		yield return new WaitForSeconds(0.15f);
		grassDestroyPS.Play();
		grassLeafPS.Play();

		grassDestroyPS.startLifetime = grassDestroyPS.startLifetime;
		grassLeafPS.startLifetime = grassLeafPS.startLifetime;

		grassObject.SetActive(false);
		cutGrassObject.SetActive(true);
		LerpManager.instance.LerpVector3(blobShadowTransform, Vector3.one, shadowCutScale, 0.15f, LerpManager.LoopType.once, LerpManager.instance.LerpLocalScale);
		TryToSpawnSporeShell();
		yield return new WaitForSeconds(growBackTime);
		// After growBackTime (20 s) the tuft grows from zero to randScale over 1 s while the
		// shadow returns to full size. Only then does the cut mesh hide and the tuft accept hits
		// again.
		grassObject.transform.localScale = new Vector3(0f, 0f, 0f);
		grassObject.SetActive(true);
		LerpManager.instance.LerpVector3(grassObject.transform, new Vector3(0f, 0f, 0f), randScale, 1f, LerpManager.LoopType.once, LerpManager.instance.LerpLocalScale);
		LerpManager.instance.LerpVector3(blobShadowTransform, shadowCutScale, Vector3.one, 1f, LerpManager.LoopType.once, LerpManager.instance.LerpLocalScale);
		yield return new WaitForSeconds(1f);
		cutGrassObject.SetActive(false);
		destroyed = false;
		objectCollider.enabled = true;
	}


	void TryToSpawnSporeShell() {
		int drawRange = 3;
		// Two independent draws from 0 to 2 match one time in three.
		int firstDraw = Random.Range(0, drawRange);
		int secondDraw = Random.Range(0, drawRange);

		if (firstDraw == secondDraw) {
			GameObject go = Instantiate(Resources.Load("FuelSporeShell")) as GameObject;
			go.transform.position = transform.position;
		}
	}
}
