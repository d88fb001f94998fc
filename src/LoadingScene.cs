/*
 * Loads the scene named LoadSceneName as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour 
{
	public string LoadSceneName = "World";
	private void Start () 
	{
		SceneManager.LoadScene (LoadSceneName);
	}
}
