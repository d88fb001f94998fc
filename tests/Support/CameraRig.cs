using UnityEngine;
using static GameTest;

/// <summary>A cinematic camera node as a scene holds it: its angles (a transform each, x scale the zoom) and shakes, on the player's camera group.</summary>
public static class CameraRig {
	public static CameraAnglesType Angle(Vector3 position, float yaw, float zoom, float startDelay, float panTime, float endDelay) {
		var go = Obj("CameraAngle", position);
		go.transform.rotation = Quaternion.Euler(0, yaw, 0);
		go.transform.localScale = new Vector3(zoom, 1, 1);
		return new CameraAnglesType { camera = go.transform, startDelay = startDelay, panTime = panTime, endDelay = endDelay };
	}

	/// <summary>Needs the rig's CameraShake (PlayerRig.AddCameraShake) when it has shakes.</summary>
	public static CinematicCamera Cinematic(PlayerRig rig, CameraShakeType[] shakes, params CameraAnglesType[] angles) {
		var go = Obj("CinematicCamera", active: false);
		var cinematic = Add<CinematicCamera>(go);
		cinematic.playerCameraGroup = rig.gameCamera.gameObject;
		cinematic.cameraTransforms = angles;
		cinematic.cameraShakes = shakes;
		go.SetActive(true);
		return cinematic;
	}
}
