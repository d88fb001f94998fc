/*
 * Holds audio clip references for player actions and has no behaviour of its own. Other components
 * read these fields, as SeedBag does with fuelSeedCollectClip for its collect sound. The array
 * fields hold variants of a single action.
 */
using UnityEngine;

public class PlayerSoundFX : MonoBehaviour {
	public AudioClip ladderStepSound;
	public AudioClip ladderStartClip;
	public AudioClip protopackJump;
	public AudioClip takeOutStick;
	public AudioClip putBackStick;
	public AudioClip[] grassCutClips;
	public AudioClip fuelSeedCollectClip;
	public AudioClip[] stickHitClips;
	public AudioClip stickSwing1;
	public AudioClip stickSwing2;
	public AudioClip liftSound;
	public AudioClip liftSoundReverced;
	public AudioClip liftFolySound;
	public AudioClip liftFolySoundReverced;
	public AudioClip[] voiceGreetSounds;
	public AudioClip[] voiceDenySounds;
	public AudioClip seedBottleUnHolser;
	public AudioClip seedBottleHolser;
	public AudioClip seedBottleInsert;
}
