using UnityEngine;

/// <summary>
/// Win effect showing how many games in a row the player has won.
/// </summary>
public class WinStreakEffect : MonoBehaviour
{
	[SerializeField]
	private UILabel m_countLabel;

	/// <summary>Shown only from the second win in a row.</summary>
	[SerializeField]
	private GameObject m_streakObject;

	[SerializeField]
	private Transform m_hitStar;

	public void Show(int count, bool isInitActive, bool isFirstCount, bool isReverse = false)
	{
		gameObject.SetActive(isInitActive);
		m_streakObject.SetActive(2 <= count);
		m_countLabel.text = (isFirstCount ? count : count - 1).ToString();
		if (isReverse)
		{
			var scale = m_streakObject.transform.localScale;
			m_streakObject.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
			scale = m_countLabel.transform.localScale;
			m_countLabel.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
		}
	}

	/// <summary>Flies the star from one local position to another at the given speed.</summary>
	public void TweenHitStar(Vector2 from, Vector2 to, float speed)
	{
		m_hitStar.localPosition = new Vector3(from.x, from.y, m_hitStar.localPosition.z);
		iTween.MoveTo(m_hitStar.gameObject, iTween.Hash(
			"x", to.x,
			"y", to.y,
			"time", (to - from).magnitude / speed,
			"easetype", iTween.EaseType.linear,
			"islocal", true));
	}
}
