/*
 * Component exposing one method that forwards a sound id to SoundManager.PlaySound.
 */
using UnityEngine;


public class AnimationPlaySound : MonoBehaviour {

	public void PlaySound(int soundId) {
		
		SoundManager.I.PlaySound(soundId, false, false, 1.0f);
	}
}
