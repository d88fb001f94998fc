/*
 * Handles integer-coded dig and footstep effects. Dig maps codes to particle bursts or sounds.
 * FeetDown picks a standard or sand effect set, which PlayPS alternates between the left and right
 * foot through footSwitcher.
 */
using UnityEngine;

public class BatteryRobotAnimEvents : MonoBehaviour {

	//particle systems
	public ParticleSystem lFootSandPS;
	public ParticleSystem lFootPS;
	public ParticleSystem rFootSandPS;
	public ParticleSystem rFootPS;
	public ParticleSystem lDigPS;
	public ParticleSystem lDigWallPS;
	public ParticleSystem rDigPS;
	public ParticleSystem rDigWallPS;


	//sounds
	public AudioClip lFootStdSound;
	public AudioClip rFootStdSound;
	public AudioClip lFootSandSound;
	public AudioClip rFootSandSound;
	public AudioClip lDigSound;
	public AudioClip rDigSound;


	//helper
	bool footSwitcher;


	//feetDown parameters
	//0 = Standar Ground
	//1 = Sand Ground

	//digging
	public void Dig (int type) {
		// Codes 0 and 1 emit six dig particles on the left or right. Codes 2 and 3 start the wall
		// systems, and 4 and 5 play the dig sounds at those systems with a random 0.9–1.1
		// argument. Other values do nothing.
		switch (type) {
			case 0:
				lDigPS.Emit(6);
				break;
			case 1:
				rDigPS.Emit(6);
				break;
			case 2:
				//some hack to get particles up to date for rendering
				lDigWallPS.Simulate(0.001f);
				lDigWallPS.Play();
				break;
			case 3:
				rDigWallPS.Simulate(0.001f);
				rDigWallPS.Play();
				break;
			case 4:

				SoundManager.instance.Play3DSound(lDigWallPS.transform.position, lDigSound, Random.Range(0.9f, 1.1f), 0.15f, SoundManager.AudioMixerGroupType.fxSoundsSpam);
				break;
			case 5:

				SoundManager.instance.Play3DSound(rDigWallPS.transform.position, rDigSound, Random.Range(0.9f, 1.1f), 0.15f, SoundManager.AudioMixerGroupType.fxSoundsSpam);
				break;
			default:
				//do nothing
				break;
		}
	}


	/// <summary>
	/// 0 uses the standard-ground set and 1 the sand set; other values only print.
	/// </summary>
	public void FeetDown (int playPS) {

		switch (playPS) {
			case 0:
				PlayPS( lFootPS, rFootPS, lFootStdSound, rFootStdSound );
				break;
			case 1:
				PlayPS( lFootSandPS, rFootSandPS, lFootSandSound, rFootSandSound );
				break;
			default:
				print ("nothing specified");
				break;
		}

		if(playPS == 1) {
			PlayPS( lFootSandPS, rFootSandPS, lFootSandSound, rFootSandSound );
		}
	}

	/// <summary>
	/// When footSwitcher is false the left foot fires, when true the right, and the flag then
	/// flips. Successive calls therefore alternate feet starting with the left, and the state is
	/// shared across both ground types.
	/// </summary>
	void PlayPS (ParticleSystem lPS, ParticleSystem rPS, AudioClip lFootClip, AudioClip rFootClip) {
		if(!footSwitcher) {

			lPS.Emit(10);
			SoundManager.instance.Play3DSound(lPS.transform.position, lFootClip, Random.Range(0.9f, 1.1f), 1, SoundManager.AudioMixerGroupType.fxSoundsSpam);

		} else if(footSwitcher == true) {

			rPS.Emit(10);
			SoundManager.instance.Play3DSound(rPS.transform.position, rFootClip, Random.Range(0.9f, 1.1f), 1, SoundManager.AudioMixerGroupType.fxSoundsSpam);
		}

		footSwitcher = !footSwitcher;
	}

}
