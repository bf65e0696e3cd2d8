/*
 * Plays a sound id through SoundManager using this view's serialized SoundHelper.
 */
using UnityEngine;

public class SoundView : MonoBehaviour
{
	[SerializeField]
	private SoundHelper m_soundHelper;

	public void PlaySound(int soundId)
	{
		Singleton<SoundManager>.I.PlaySoundWithHelper (m_soundHelper, soundId);
	}
}
