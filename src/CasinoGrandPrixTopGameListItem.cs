/*
 * Fills one grand prix game tile on the top screen from a server game state and the matching
 * online game. Set chooses the live or result layout by the shared termed flag, writes score, rank
 * and reward text, dims and disables the join button when the user's level is below the game's
 * unlock level, and applies per-game colour and background from the inspector list. The online
 * game it finds is exposed so a tap can switch to that game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CasinoGrandPrixTopGameListItem : MonoBehaviour
{
	/// <summary>
	/// Per-game look set in the inspector; games without an entry keep the prefab's text colour and
	/// background.
	/// </summary>
	[Serializable]
	private class UiSetting
	{
		public int gameId;

		public string bgAssetName = string.Empty;

		public Color textColor = Color.white;
	}

	[SerializeField]
	private GameObject m_rootNormal;

	[SerializeField]
	private GameObject m_rootResult;

	[SerializeField]
	private CasinoUI2DSprite m_bgImage;

	[SerializeField]
	private CasinoUILabel m_gameNameLabel;

	[SerializeField]
	private CasinoUILabel m_preScoreLabel;

	[SerializeField]
	private CasinoUILabel m_scoreLabel;

	[SerializeField]
	private CasinoUILabel m_rankingLabel;

	[SerializeField]
	private CasinoUILabel m_rankingUnitLabel;

	[SerializeField]
	private CasinoUILabel m_resultRankingLabel;

	[SerializeField]
	private CasinoUILabel m_resultRankingUnitLabel;

	[SerializeField]
	private CasinoUILabel m_rewardScoreLabel;

	[SerializeField]
	private List<CasinoGrandPrixTopGameListItem.UiSetting> m_uiSettingList;

	[SerializeField]
	private CasinoUI2DSprite m_joinButtonImage;

	private OnlineGame m_onlineGame;

	private WinRankingState.GameState m_model;

	public OnlineGame onlineGame
	{
		get
		{
			return this.m_onlineGame;
		}
	}

	public WinRankingState.GameState model
	{
		get
		{
			return this.m_model;
		}
	}

	public void Set(WinRankingState.GameState model)
	{
		OnlineGame gameData = Singleton<ServerDataManager>.I.onlineGameList.Find((OnlineGame x) => x.id == model.gameId);
		// If no online game matches, name and join button stay as they are and onlineGame stays
		// null.
		if (gameData != null)
		{
			this.m_gameNameLabel.text = OnlineGame.GetGameTypeToString(gameData.type, gameData.roomLevel);
			if (Singleton<ServerDataManager>.I.user.level < gameData.unlockLevel)
			{
				// Dims the join button image and turns off its parent's collider so the button
				// cannot be hit.
				this.m_joinButtonImage.color = new Color32(50, 50, 50, 200);
				this.m_joinButtonImage.transform.parent.collider.enabled = false;
			}
			this.m_onlineGame = gameData;
		}
		if (!Singleton<ServerDataManager>.I.winRankingTermed)
		{
			this.m_rootNormal.SetActive(true);
			this.m_rootResult.SetActive(false);
			this.m_preScoreLabel.text = "現在";
			// Points still needed for the last reward: lastPoint 500 and totalPoint 320 give 180,
			// shown with 500; at or above it the blank text appears.
			int num = model.lastPoint - model.totalPoint;
			if (0 < num)
			{
				this.m_rewardScoreLabel.text = Util.GetStringFormat("CASINO_GP_LAST_REWARD_FORMAT", new object[]
				{
					model.lastPoint,
					model.lastPoint - model.totalPoint
				});
			}
			else
			{
				this.m_rewardScoreLabel.text = Util.GetString("LIVE_RANKING_BLANK");
			}
			// A total of 0 or less counts as out of ranking, and the rank unit label is hidden.
			if (0 < model.totalPoint)
			{
				this.m_rankingLabel.text = model.rank.ToString();
			}
			else
			{
				this.m_rankingLabel.text = Util.GetString("CASINO_GP_OUT_OF_RANKING");
				this.m_rankingUnitLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			this.m_rootNormal.SetActive(false);
			this.m_rootResult.SetActive(true);
			this.m_preScoreLabel.text = "結果";
			if (0 < model.totalPoint)
			{
				this.m_resultRankingLabel.text = model.rank.ToString();
			}
			else
			{
				this.m_resultRankingLabel.text = Util.GetString("CASINO_GP_OUT_OF_RANKING");
				this.m_resultRankingUnitLabel.gameObject.SetActive(false);
			}
		}
		// Written in both layouts.
		this.m_scoreLabel.text = model.totalPoint.ToString();
		CasinoGrandPrixTopGameListItem.UiSetting uiSetting = this.m_uiSettingList.Find((CasinoGrandPrixTopGameListItem.UiSetting x) => x.gameId == model.gameId);
		if (uiSetting != null)
		{
			this.m_gameNameLabel.color = uiSetting.textColor;
			this.m_bgImage.SetAssetBundle(AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix, uiSetting.bgAssetName, false);
		}
	}
}
