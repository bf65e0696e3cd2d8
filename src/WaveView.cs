/*
 * Plays the shore wave by firing the animator's "Wave" trigger.
 */
using UnityEngine;

/// <summary>
/// 浜に寄せる波
/// </summary>
public class WaveView : MonoBehaviour
{
	[SerializeField] Animator m_animator = null;

	public void Wave()
	{
		m_animator.SetTrigger("Wave");
	}
}
