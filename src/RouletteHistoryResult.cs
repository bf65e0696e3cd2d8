/*
 * Fills one history entry: gives the sprite font the camera and text, showing -1 as "00", and
 * picks the red, black or green background by color name. Any other name keeps the previous
 * sprite.
 */
using UnityEngine;

/// <summary>
/// ルーレット履歴結果
/// </summary>
public class RouletteHistoryResult : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer m_Background = null;
	[SerializeField]
	private Sprite m_Red = null;
	[SerializeField]
	private Sprite m_Black = null;
	[SerializeField]
	private Sprite m_Green = null;
	[SerializeField]
	private exSpriteFont m_Number = null;

	/// <summary>
	/// 設定する
	/// </summary>
	public void Set(int number, string color, Camera renderCamera)
	{
		m_Number.renderCamera = renderCamera;
		m_Number.text = number != -1 ? number.ToString() : "00";

		// 色
		switch (color)
		{
		case "red":
			m_Background.sprite = m_Red;
			break;
		case "black":
			m_Background.sprite = m_Black;
			break;
		case "green":
			m_Background.sprite = m_Green;
			break;
		}
	}
}
