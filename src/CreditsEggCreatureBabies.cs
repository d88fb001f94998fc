/*
 * Swaps the carried eggs for the baby group, plays each baby's Scream animation at staggered
 * offsets, then tells the egg creature to enter its end credits state.
 */
using UnityEngine;

public class CreditsEggCreatureBabies : MonoBehaviour {

    public Transform[] carryEggs;
    public Transform babyGroup;
    public Animation[] babyAnimation;

    public EggCreature eggCreatureScript;


    private void ActivateBabies () {
        foreach( Transform t in carryEggs ){
            t.gameObject.SetActive( false );
        }

        babyGroup.gameObject.SetActive( true );

        foreach( Animation a in babyAnimation ){
            a.Play( "Scream" );
        }

        // offset animations
        babyAnimation[1]["Scream"].normalizedTime = 0.3f;
        babyAnimation[2]["Scream"].normalizedTime = 0.7f;

        eggCreatureScript.TriggerEndCreditsState();
    }
}
