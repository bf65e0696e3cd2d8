/*
 * Shows the user's league rank icon and division ranking, and decides whether the ranking button
 * can be pressed. SetDivisionRanking sets a button name only when the data has an "rNum" entry.
 * RefreshLeagueButtonMask then shows the mask and disables the button's collider when no name is
 * set or when SetLeagueButtonMask(true) asked for masking. Init creates the icon view that the
 * icon setters use, so it must run before them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserDivisionStatusView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_textDivisionTitle;

	[SerializeField]
	private UILabel m_textRanking;

	[SerializeField]
	private GameObject m_objMask;

	[SerializeField]
	private Button m_buttonRanking;

	[SerializeField]
	private CasinoUI2DSprite m_referenceIconView;

	private LeagueRankIconView m_leagueRankIconView;

	private bool m_leagueButtonMask;

	/// <summary>
	/// An empty name means no division data has been received, and the button stays masked whatever
	/// m_leagueButtonMask says.
	/// </summary>
	private string m_leagueButtonName = string.Empty;

	public bool isActiveLeagueRanking
	{
		get
		{
			return !this.m_objMask.activeSelf;
		}
	}

	public void Init()
	{
		this.m_textRanking.text = Util.GetString("SORT_TYPE_Order");
		this.m_textDivisionTitle.text = Util.GetString("LEAGUE_RANKING_HEADER_RANK");
		// Loads the icon prefab into m_leagueRankIconView and aligns its transform to the
		// reference sprite.
		Util.GetResourceObject<LeagueRankIconView>(ref this.m_leagueRankIconView, "Prefabs/View/Casino/LeagueRankIconView", null, null);
		ExtensionMethod.Initialize(this.m_leagueRankIconView.transform, this.m_referenceIconView.transform);
		this.RefreshLeagueButtonMask();
	}

	public void SetDummyDivisionRanking(string leagueRank)
	{
		this.m_leagueRankIconView.SetLargeLeagueRankIcon(leagueRank, this.m_referenceIconView.localSize);
	}

	public void SetLeagueButtonMask(bool mask)
	{
		this.m_leagueButtonMask = mask;
		this.RefreshLeagueButtonMask();
	}

	private void RefreshLeagueButtonMask()
	{
		if (string.IsNullOrEmpty(this.m_leagueButtonName))
		{
			this.m_objMask.SetActive(true);
		}
		else
		{
			this.m_objMask.SetActive(this.m_leagueButtonMask);
			// Masking clears the button's name and unmasking restores it, so the button's name
			// tracks whether it is usable.
			if (this.m_leagueButtonMask)
			{
				this.m_buttonRanking.SetBtnName(string.Empty);
			}
			else
			{
				this.m_buttonRanking.SetBtnName(this.m_leagueButtonName);
			}
		}
		// The collider is enabled exactly when the mask is hidden, so a masked button takes no
		// clicks.
		this.m_buttonRanking.GetComponent<BoxCollider>().enabled = !this.m_objMask.activeSelf;
	}

	public void SetLeagueRanking(int ranking)
	{
		this.m_textRanking.text = ranking.ToString();
	}

	public void SetDivisionRanking(Dictionary<string, object> dic)
	{
		this.SetLeagueRankingIcon(Singleton<ServerDataManager>.I.user.rank1);
		// Without "rNum" the ranking text is left as it was, and the button is masked.
		if (!dic.ContainsKey("rNum"))
		{
			this.m_objMask.SetActive(true);
			this.m_leagueButtonName = string.Empty;
		}
		else
		{
			this.m_objMask.SetActive(false);
			this.m_leagueButtonName = "DivisionRanking";
			int ranking = Util.ParseInt(dic, "rNum", 0);
			this.m_textRanking.text = ranking.ToString();
		}
		this.m_buttonRanking.SetBtnName(this.m_leagueButtonName);
		this.RefreshLeagueButtonMask();
	}

	private void SetLeagueRankingIcon(string leagueRank)
	{
		this.m_leagueRankIconView.SetLargeLeagueRankIcon(leagueRank, this.m_referenceIconView.localSize);
	}
}
