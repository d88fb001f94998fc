/*
 * Receives the walk animation's events on the animated object and passes each one on to the linked
 * EnvironmentWorm.
 */
using UnityEngine;

public class EnvironmentWormAnimationEvents : MonoBehaviour {

	public EnvironmentWorm environmentWormScript;

	void TurnFrame(){
		environmentWormScript.AnimationTurnFrame();
	}

	void GroundHitFrame(int value){
		environmentWormScript.AnimationGroundHit(value);
	}

}
