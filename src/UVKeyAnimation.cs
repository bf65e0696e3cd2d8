using UnityEngine;

/// <summary>
/// Steps the texture offset of this object's material through key offsets, one key every interval, over and over.
/// </summary>
public class UVKeyAnimation : MonoBehaviour
{
	[SerializeField]
	protected Vector2[] m_keys = new Vector2[0];

	[SerializeField]
	protected float m_interval = 0.1f;

	protected float m_time;

	protected virtual void Update()
	{
		if (m_keys.Length == 0 || m_interval <= 0f || GetComponent<Renderer>() == null)
		{
			return;
		}
		m_time += Time.deltaTime;
		int key = (int)(m_time / m_interval) % m_keys.Length;
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", m_keys[key]);
	}
}
