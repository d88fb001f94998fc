/*
 * Singleton, set in Awake, that retargets two music triggers and two color overlay triggers to the
 * forest_found music and light color set, or applies both switches at once through the world
 * managers.
 */
using UnityEngine;

public class HiddenForestMusicLightManager : MonoBehaviour {

	public static HiddenForestMusicLightManager instance;
	public MusicCrossfadeTrigger musicCrossfadeTrigger1;
	public MusicCrossfadeTrigger musicCrossfadeTrigger2;
	public ColorOverlayTrigger lightCrossfadeTrigger1;
	public ColorOverlayTrigger lightCrossfadeTrigger2;

	void Awake(){
		instance = this;
	}

	public void SwitchMusicLightTriggersToLight(){
		musicCrossfadeTrigger1.musicType = WorldMusicManager.MusicType.forest_found;
		musicCrossfadeTrigger2.musicType = WorldMusicManager.MusicType.forest_found;

		lightCrossfadeTrigger1.colorSet = WorldColorOverlay.ColorSet.woodForrest_light;
		lightCrossfadeTrigger2.colorSet = WorldColorOverlay.ColorSet.woodForrest_light;
	}

	public void TriggerMusicLightSwitchToLight(){
		// Passing false, the value MusicCrossfadeTrigger uses for startAtRandomTime, starts the
		// music without a random start time.
		WorldMusicManager.instance.CrossFadeTo(WorldMusicManager.MusicType.forest_found, false);
		WorldColorOverlay.instance.LerpToColorSet(WorldColorOverlay.ColorSet.woodForrest_light);
	}
}
