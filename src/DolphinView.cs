/*
 * Starts the dolphin's jump animation after a given delay by firing the Jump trigger from a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 海で跳ねるイルカ
/// </summary>
public class DolphinView : MonoBehaviour
{
	[SerializeField] Animator m_animator = null;

	/// <summary>
	/// delay秒後に跳ねる
	/// </summary>
	public void Jump(float delay)
	{
		// Each call starts its own coroutine, so several pending jumps can fire in turn.
		StartCoroutine(JumpCoroutine(delay));
	}

	IEnumerator JumpCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		m_animator.SetTrigger("Jump");
	}
}
