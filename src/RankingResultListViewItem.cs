/*
 * Shows one finished ranking event as a list row. The nested model is built from a server
 * dictionary by ParseRankingResultDataModel, which reads each key only when it is present. Set
 * then fills the row in order: game title and icon, the event period, rank text and a background
 * chosen by rank, a reward taken from the first present of type 7, the score and a room-level
 * badge. Last, it stores the model for RankingResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingResultListViewItem : MonoBehaviour
{
	[Serializable]
	public class RankingResultDataModel
	{
		private OnlineGame.Type m_GameType;
		private int m_gameId;
		private int m_ranking;
		/// <summary>
		/// The list starts empty and parsing can only replace it with the result of ConvertAll, so
		/// it is not null after parsing.
		/// </summary>
		private List<int> m_presentIds = new List<int>();
		private long m_score;
		/// <summary>
		/// MinValue marks a missing time. Formatted in SetGameTypeColumn, it shows as month 1, day
		/// 1, 00:00.
		/// </summary>
		private DateTime m_startTime = DateTime.MinValue;
		private DateTime m_endTime = DateTime.MinValue;
		private OnlineGame.RoomLevel m_roomLevel;

		public OnlineGame.Type gameType
		{
			get
			{
				return this.m_GameType;
			}
		}

		public int gameId
		{
			get
			{
				return this.m_gameId;
			}
		}

		public int ranking
		{
			get
			{
				return this.m_ranking;
			}
		}

		public List<int> presentIds
		{
			get
			{
				return this.m_presentIds;
			}
		}

		public long score
		{
			get
			{
				return this.m_score;
			}
		}

		public DateTime startTime
		{
			get
			{
				return this.m_startTime;
			}
		}

		public DateTime endTime
		{
			get
			{
				return this.m_endTime;
			}
		}

		public OnlineGame.RoomLevel roomLevel
		{
			get
			{
				return this.m_roomLevel;
			}
		}

		/// <summary>
		/// A missing key leaves that field at its default: zero-valued enums, 0 for id, rank and
		/// score, MinValue for the times and an empty present list. The "playId" key fills the game
		/// type and "winChip" fills the score.
		/// </summary>
		public static RankingResultListViewItem.RankingResultDataModel ParseRankingResultDataModel(Dictionary<string, object> rewardData)
		{
			RankingResultListViewItem.RankingResultDataModel rankingResultDataModel = new RankingResultListViewItem.RankingResultDataModel();
			if (rewardData.ContainsKey("playId"))
			{
				rankingResultDataModel.m_GameType = (OnlineGame.Type)Util.ParseInt(rewardData, "playId", 0);
			}
			if (rewardData.ContainsKey("gameId"))
			{
				rankingResultDataModel.m_gameId = Util.ParseInt(rewardData, "gameId", 0);
			}
			if (rewardData.ContainsKey("startTime"))
			{
				// Convert.ToDateTime accepts a DateTime or parses a string using the current
				// culture. A value it cannot convert throws out of this method.
				rankingResultDataModel.m_startTime = Convert.ToDateTime(rewardData["startTime"]);
			}
			if (rewardData.ContainsKey("endTime"))
			{
				rankingResultDataModel.m_endTime = Convert.ToDateTime(rewardData["endTime"]);
			}
			if (rewardData.ContainsKey("rank"))
			{
				rankingResultDataModel.m_ranking = Util.ParseInt(rewardData, "rank", 0);
			}
			if (rewardData.ContainsKey("presentIds"))
			{
				// A value that is not a List<object> is ignored, and the present list stays empty.
				List<object> list = rewardData["presentIds"] as List<object>;
				if (list != null)
				{
					rankingResultDataModel.m_presentIds = list.ConvertAll<int>((object x) => Util.ConvertInt(x));
				}
			}
			if (rewardData.ContainsKey("winChip"))
			{
				rankingResultDataModel.m_score = Util.ParseLong(rewardData, "winChip");
			}
			if (rewardData.ContainsKey("level"))
			{
				rankingResultDataModel.m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(rewardData, "level", 0);
			}
			return rankingResultDataModel;
		}
	}

	[SerializeField]
	private UI2DSprite m_GameIconSprite;

	[SerializeField]
	private UILabel m_GameTitleLabel;

	[SerializeField]
	private UILabel m_EventTimeLabel;

	[SerializeField]
	private UILabel m_RankingLabel;

	[SerializeField]
	private UILabel m_RewardLabel;

	[SerializeField]
	private UILabel m_ScoreLabel;

	[SerializeField]
	private UI2DSprite m_background;

	[SerializeField]
	private CasinoUI2DSprite m_roomLevel;

	private RankingResultListViewItem.RankingResultDataModel m_RankingResult;

	private long m_chipRewardAmount;

	public RankingResultListViewItem.RankingResultDataModel RankingResult
	{
		get
		{
			return this.m_RankingResult;
		}
	}

	public long chipRewardAmount
	{
		get
		{
			return this.m_chipRewardAmount;
		}
	}

	public void Set(RankingResultListViewItem.RankingResultDataModel model)
	{
		this.SetGameTypeColumn(model);
		this.SetRanking(model.ranking);
		this.SetBackground(model.ranking);
		// The reward label shows 0 unless a present of type 7 is found. If none matches,
		// m_chipRewardAmount keeps whatever it held before.
		this.m_RewardLabel.text = Util.FormatNumber(0L);
		if (model.presentIds != null)
		{
			foreach (int current in model.presentIds)
			{
				UserPresent userPresent = Singleton<ServerDataManager>.I.GetUserPresent(current);
				// Only the first present of type 7 counts, because the loop breaks right after it.
				if (userPresent.type == 7)
				{
					this.m_chipRewardAmount = userPresent.amount;
					this.m_RewardLabel.text = Util.FormatNumber(userPresent.amount);
					break;
				}
			}
		}
		this.m_ScoreLabel.text = model.score.ToString();
		this.SetRoomLevel(model);
		this.m_RankingResult = model;
	}

	private void SetRoomLevel(RankingResultListViewItem.RankingResultDataModel model)
	{
		// RoomLevel.None hides the badge. Any other level loads its sprite and shows it.
		if (model.roomLevel != OnlineGame.RoomLevel.None)
		{
			this.m_roomLevel.sprite2D = Util.LoadRoomLevel(model.roomLevel);
			this.m_roomLevel.gameObject.SetActive(true);
		}
		else
		{
			this.m_roomLevel.gameObject.SetActive(false);
		}
	}

	private void SetGameTypeColumn(RankingResultListViewItem.RankingResultDataModel model)
	{
		this.m_GameTitleLabel.text = OnlineGame.GetGameTypeToString(model.gameType);
		this.m_GameIconSprite.sprite2D = RankingPanelViewBase.GetGameIconSprite(model.gameType);
		// Month and day are not padded; hour and minute are padded to two digits. For example, 4
		// December at 9:05 renders as "12月4日 09:05", and the label joins start and end with 〜.
		string text = "{0}月{1}日 {2:00}:{3:00}";
		string arg = string.Format(text, new object[]
		{
			model.startTime.Month,
			model.startTime.Day,
			model.startTime.Hour,
			model.startTime.Minute
		});
		string arg2 = string.Format(text, new object[]
		{
			model.endTime.Month,
			model.endTime.Day,
			model.endTime.Hour,
			model.endTime.Minute
		});
		this.m_EventTimeLabel.text = string.Format("{0}〜{1}", arg, arg2);
	}

	private void SetRanking(int ranking)
	{
		// Rank 0 shows a plain "#" instead of a numbered place.
		if (ranking == 0)
		{
			this.m_RankingLabel.text = string.Format("#", ranking);
		}
		else
		{
			this.m_RankingLabel.text = string.Format("{0}位", ranking);
		}
	}

	private void SetBackground(int ranking)
	{
		// Ranks 1 to 3 get their own bar sprite. Every other value, including 0, uses bar4.
		switch (ranking)
		{
		case 1:
			this.m_background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LiveRanking, "bar1");
			break;
		case 2:
			this.m_background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LiveRanking, "bar2");
			break;
		case 3:
			this.m_background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LiveRanking, "bar3");
			break;
		default:
			this.m_background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__LiveRanking, "bar4");
			break;
		}
	}
}
