/*
 * Places a small label tooltip at a screen point and shows odds, a payout with optional skill
 * icons, or a chip gain that then slides upward. Each show method converts the point through the
 * given camera to world space, then zeroes the local z so the tooltip lies in its parent's plane;
 * Hide only deactivates it.
 */
using UnityEngine;

public class NGUIToolTip : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite m_background = null;
	[SerializeField]
	private UILabel m_textLabel = null;
	[SerializeField]
	private CasinoUI2DSprite m_skillIconL = null;
	[SerializeField]
	private CasinoUI2DSprite m_skillIconR = null;
	/// <summary>
	/// オッズを表示
	/// </summary>
	public void ShowOdds(Camera camera, Vector3 screenPoint, float odds)
	{
		// Float odds get a '*' prefix, e.g. 2.5 becomes "*2.5", and go to the string overload.
		ShowOdds(camera, screenPoint, string.Format("*{0}", odds));
	}

	/// <summary>
	/// オッズを表示（文字で直接指定する）
	/// </summary>
	public void ShowOdds(Camera camera, Vector3 screenPoint, string odds)
	{
		Transform transformMine = this.transform;

		transformMine.position = camera.ScreenToWorldPoint(screenPoint);
		transformMine.localPosition = new Vector3(transformMine.localPosition.x, transformMine.localPosition.y, 0);

		m_textLabel.text = odds;
		m_background.gameObject.SetActive(true);
		m_skillIconL.gameObject.SetActive(false);
		m_skillIconR.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 払い戻しを表示
	/// </summary>
	public void ShowWinOdds(Camera camera, Vector3 screenPoint, float odds, CasinoSkill casinoSkill = null)
	{
		Transform transformMine = this.transform;

		transformMine.position = camera.ScreenToWorldPoint(screenPoint);
		transformMine.localPosition = new Vector3(transformMine.localPosition.x, transformMine.localPosition.y, 0);

		m_textLabel.text = string.Format("*{0}", odds);
		// The payout view has no background; the same skill icon goes on both sides only when a
		// skill is given and valid.
		m_background.gameObject.SetActive(false);

		if (casinoSkill != null && casinoSkill.IsValid) {
			m_skillIconL.SetAssetName(casinoSkill.GetSkillIconName(), false);
			m_skillIconR.SetAssetName(casinoSkill.GetSkillIconName(), false);
			m_skillIconL.gameObject.SetActive (true);
			m_skillIconR.gameObject.SetActive (true);
		}
		else {
			m_skillIconL.gameObject.SetActive(false);
			m_skillIconR.gameObject.SetActive(false);
		}
		
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// チップを表示
	/// </summary>
	public void ShowChips(Camera camera, Vector3 screenPoint, long chips, System.Action onComplete = null)
	{
		Transform transformMine = this.transform;

		transformMine.position = camera.ScreenToWorldPoint(screenPoint);
		transformMine.localPosition = new Vector3(transformMine.localPosition.x, transformMine.localPosition.y, 0);

		// Chip gains get a '+' prefix; this method never hides the tooltip, and onComplete runs
		// when the slide ends.
		m_textLabel.text = string.Format("+{0}", Util.FormatNumber(chips));
		m_background.gameObject.SetActive(false);
		m_skillIconL.gameObject.SetActive(false);
		m_skillIconR.gameObject.SetActive(false);
		gameObject.SetActive(true);

		// 表示したら移動して終了
		MoveToolTip(gameObject, onComplete);
	}

	/// <summary>
	/// 上にスライドさせる
	/// </summary>
	public static void MoveToolTip(GameObject go, System.Action onComplete = null)
	{
		// MoveBy is relative, so each call lifts the object another 25 local units over one
		// second; onComplete, if given, runs when the tween ends.
		iTween.MoveBy(go, iTween.Hash("y", 25.0f, "time", 1.0f, "easetype", iTween.EaseType.easeOutQuad, "islocal", true, "oncomplete", (System.Action)(() =>
		                                                                                                                                                    {
			if (onComplete != null)
			{
				onComplete();
			}
		})));
	}
}
