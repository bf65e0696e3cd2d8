/*
 * Scrolls the icon's gloss texture offset diagonally each frame to animate a specular glint;
 * StartSpecularEvent resets the offset so the sweep starts over.
 */
using UnityEngine;

/// <summary>
/// スペキュラマップによるキラキラ演出
/// </summary>
public class CoinViewSpecular : MonoBehaviour
{
	private float m_offsetU0 = 0;
	private float m_offsetV0 = 0;

	[SerializeField] Transform m_objIcon;
	[SerializeField] float m_moveSpeed = 0.1f;
	
	public CoinViewSpecular ()
	{
	}

	private void Update ()
	{
		m_offsetU0 -= m_moveSpeed;
		m_offsetV0 += m_moveSpeed;

		m_objIcon.renderer.material.SetTextureOffset ("_GlossTex", new Vector2(m_offsetU0,m_offsetV0));
	}

	public void StartSpecularEvent()
	{
		// スペキュラ初期値
		m_offsetU0 = 0.8f; 
		m_offsetV0 = -0.8f;
	}
}
