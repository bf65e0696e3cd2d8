/*
 * An effect object that can shift chosen children and destroys itself a fixed time after Play
 * activates it.
 */
using UnityEngine;

/// <summary>
/// リゾートのエフェクト. 再生が終わったら消える
/// </summary>
public class ResortEffect : MonoBehaviour
{
	[SerializeField] float m_lifeTime = 3f;
	[SerializeField] Transform[] m_offsetTargets = new Transform[0];

	/// <summary>
	/// index番目の子をoffsetの位置へずらす
	/// </summary>
	public void SetOffset(int index, Vector3 offset)
	{
		// Indices at or beyond the array length are ignored.
		if (index < m_offsetTargets.Length)
		{
			m_offsetTargets[index].localPosition = offset;
		}
	}

	public void Play()
	{
		gameObject.SetActive(true);
		// Destroy runs m_lifeTime seconds after Play; calling Play again schedules another
		// destroy.
		Destroy(gameObject, m_lifeTime);
	}
}
