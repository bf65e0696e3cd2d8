/*
 * Shows a casino skill owned by the player. Each frame, Update shows the recovery time text and
 * hides the recovered object while the user skill is not recovered; otherwise it hides the label
 * and shows the recovered object. A disabled view or a missing user skill counts as recovered, so
 * SetUserCasinoSkill must be called for the recovery time to show. SetCasinoSkill adds the
 * validity period to the base display.
 */
using UnityEngine;
using System;

/// <summary>
/// My Casino Skill View
/// </summary>
public class MyCasinoSkillView : CasinoSkillView 
{
	[Serializable]
	protected class MyOption
	{
		/// <summary>
		/// 回復していた場合のオブジェクト
		/// </summary>
		[SerializeField] protected GameObject m_recoveriedObject;

		/// <summary>
		/// 状況のセット
		/// </summary>
		/// <param name="isRecoveried">回復しているか</param>
		public void SetRecoveried(bool isRecoveried)
		{
			if (m_recoveriedObject != null)
			{
				m_recoveriedObject.SetActive(isRecoveried);
			}
		}
	}

	/// <summary>
	/// 利用状況
	/// </summary>
	[SerializeField] protected UILabel m_recoveryLabel;

	/// <summary>
	/// 有効期限表示
	/// </summary>
	[SerializeField] protected UILabel m_termLabel;

	/// <summary>
	/// ユーザーカジノスキル
	/// </summary>
	protected UserCasinoSkill m_userCasinoSkill;
	public UserCasinoSkill UserCasinoSkill { get { return m_userCasinoSkill; } }

	/// <summary>
	/// 自分専用オプション
	/// </summary>
	[SerializeField]
	protected MyOption m_myOption = new MyOption();

	private void Update()
	{
		// Without a recovery label nothing is toggled, not even the recovered object.
		if (m_recoveryLabel != null)
		{
			if (enabled && m_userCasinoSkill != null)
			{
				if (!m_userCasinoSkill.isRecovered)
				{
					m_recoveryLabel.gameObject.SetActive(true);
					m_recoveryLabel.text = m_userCasinoSkill.recoverTimeText;

					if (m_myOption != null)
					{
						m_myOption.SetRecoveried(false);
					}
				}
				else
				{
					m_recoveryLabel.gameObject.SetActive(false);
					
					if (m_myOption != null)
					{
						m_myOption.SetRecoveried(true);
					}
				}
			}
			else
			{
				m_recoveryLabel.gameObject.SetActive(false);

				if (m_myOption != null)
				{
					m_myOption.SetRecoveried(true);
				}
			}
		}
	}
	
	public override void SetCasinoSkill(CasinoSkill casinoSkill)
	{
		base.SetCasinoSkill(casinoSkill);

		if (m_termLabel != null)
		{
			// The ja-JP culture makes ddd give the Japanese weekday abbreviation, so the label
			// shows start and end as month/day with the weekday in brackets, joined by a wave
			// dash.
			System.Globalization.CultureInfo jaJP = new System.Globalization.CultureInfo("ja-JP");
			m_termLabel.text = string.Format("{0}〜{1}", casinoSkill.validatedAt.ToString("MM/dd(ddd)", jaJP), casinoSkill.expiredAt.ToString("MM/dd(ddd)", jaJP));
        }
    }
	
	public void SetUserCasinoSkill(UserCasinoSkill userCasinoSkill)
	{
		m_userCasinoSkill = userCasinoSkill;
	}
}
