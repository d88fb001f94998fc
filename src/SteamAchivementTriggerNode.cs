/*
 * Sets the chosen achievement only for positive values, passing on whether stats are stored
 * directly and the delay.
 */
using UnityEngine;


public class SteamAchivementTriggerNode : MonoBehaviour {

	//properties
	public SteamAchievementsManager.SteamAchievements achivement;
	public float storeStatsDelay;
	public bool storeStatsDirectly = true;



	void TriggerSteamAchivement (int value) {

		if(value > 0) {
			SteamAchievementsManager.instance.SetAchievement(achivement, storeStatsDirectly, storeStatsDelay);
		}
	}


	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "SteamAchivementGizmo.png", true);
	}
}
