using UnityEngine;

/// <summary>
/// Instance is the live T in the scene, or a new GameObject holding one; either way it is kept
/// over scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				T[] found = FindObjectsOfType<T>();
				if (found.Length > 0) {
					instance = found[0];
				} else {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
