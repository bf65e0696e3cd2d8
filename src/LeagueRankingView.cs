/*
 * Shows the player's league ranking list. Show waits for the league ranking asset bundle, then
 * posts a request for the league list. The response sets the promotion and demotion borders and
 * the total user count, starts a countdown, shows the player's league icon and passes the ranking
 * rows to _ShowListView. That coroutine adds rows one at a time with a slide-in wait, inserts
 * border rows for promotion, demotion and gaps in the ranks, scrolls to the player's row and
 * reports the player's rank through rankingCallback. OnDestroy releases the bundle loaded for
 * Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// リーグランキング順位一覧の描画
/// </summary>
public class LeagueRankingView : CasinoScrollViewBase<LeagueRankingListViewItem, LeagueRankingDataModel>
{
	[SerializeField]
	private UI2DSprite m_leagueImage;

	[SerializeField]
	private LeagueRankingBorderListViewItem m_borderItemPrefab;

	[SerializeField]
	private UILabel m_annotationText;

	[SerializeField]
	private UILabel m_timerText;

	/// <summary>
	/// Promotion limit: the promotion border goes before the first row ranked above it; zero or
	/// less means no promotion border.
	/// </summary>
	[SerializeField]
	private int m_upperBorder;

	/// <summary>
	/// Demotion limit: the demotion border goes before the first row ranked at or beyond it; zero
	/// or less means no demotion border.
	/// </summary>
	[SerializeField]
	private int m_lowerBorder;

	private List<string> m_loadAssetBundle;
	/// <summary>
	/// Total users in the league, which decides whether a gap row follows the last listed rank; it
	/// starts at 1, so an empty list adds no gap row.
	/// </summary>
	[SerializeField]
	private int m_totalUser;

	private System.Action<int> m_rankingCallback;

	/// <summary>
	/// Called with the player's rank each time the list is built with the player in it; it is not
	/// called while the rank is being calculated.
	/// </summary>
	public System.Action<int> rankingCallback { set { m_rankingCallback = value; } }


	public LeagueRankingView()
	{
		m_loadAssetBundle = new List<string>() { AssetBundleLabel.Sprites__OnlineCasino__LeagueRanking.ToString() };
		m_totalUser = 1;
	}

	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="parent"></param>
	/// <returns></returns>
	public static LeagueRankingView CreateLeagueRankingView(Transform parent)
	{
		LeagueRankingView prefab = null;
		Util.GetResourceObject<LeagueRankingView>(ref prefab, "Prefabs/View/Casino/LeagueRankingView");
		prefab.Init(parent);
		return prefab;
	}

	protected override void Init(Transform parent)
	{
		base.Init(parent);
		m_timerText.text = string.Empty;
		m_camera.depth = CustomCameraDepth.OnlineGameRankingResultViewDepth;
		transform.localPosition = CustomViewPosition.OnlineGameRankingResultViewPosition;
	}

	public override void Show()
	{
		base.Show();
		m_leagueImage.gameObject.SetActive(false);
		StartCoroutine(_Load());
	}

	private IEnumerator _Load()
	{
		Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle, null, false);

		// Polls every frame until the bundle is loaded, so the request is sent only once the
		// ranking sprites are available.
		while (!Singleton<AssetBundleManager>.I.IsLoaded(m_loadAssetBundle))
		{
			yield return null;
		}

		Singleton<NetworkManager>.I.Post("/ajax/ranking/leaguelist", null, null,
		 	(response) =>
		 	{
				// 該当処理がない場合は処理しない
				if (this == null)
				{
					// A destroyed Unity object compares equal to null, so a response arriving
					// after the view is gone is dropped.
					return;
				}

				if (response != null)
				{
					if (response.ContainsKey("error"))
					{
						// A server error shows a popup and leaves the list empty.
						Singleton<CommonUIManager>.I.ShowPopup(response["error"] as string);
						return;
					}

					if (response.ContainsKey("userInfo"))
					{
			 			Dictionary<string, object> userInfoResponse = response["userInfo"] as Dictionary<string, object>;

						if (userInfoResponse.ContainsKey("border"))
						{
							Dictionary<string, object> borderInfo = userInfoResponse["border"] as Dictionary<string, object>;
							// Borders are read before rankData, so the _ShowListView started below
							// sees the values from this response.
							m_upperBorder = Util.ParseInt(borderInfo, "upper");
							m_lowerBorder = Util.ParseInt(borderInfo, "lower");
							m_totalUser = Util.ParseInt(borderInfo, "total");
						}

						if (userInfoResponse.ContainsKey("interval"))
						{
							int seconds = Util.ParseInt(userInfoResponse, "interval");
							// Each response that carries an interval starts another timer
							// coroutine.
							StartCoroutine(StartTimer(seconds));
						}

						if (userInfoResponse.ContainsKey("myData"))
						{
							Dictionary<string, object> myData = userInfoResponse["myData"] as Dictionary<string, object>;
							string rank = myData["rank"].ToString();
							Singleton<ResourceManager>.I.LoadAsync<Sprite>((PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString()) + rank, rank,
							(assetObject) =>
							{
								m_leagueImage.sprite2D = assetObject;
							},
							(errorCode) =>
							{
							});
							// The icon object is shown at once, and its sprite fills in when the
							// load finishes.
							m_leagueImage.gameObject.SetActive(true);
						}

						if (userInfoResponse.ContainsKey("rankData"))
						{
							List<object> userInfos = userInfoResponse["rankData"] as List<object>;
				 			List<LeagueRankingDataModel> models = ParseUserInfo(userInfos);
				 			StartCoroutine(_ShowListView(models));
				 		}
			 		}
		 		}
		 	}, null, NetworkManager.RequestOptions.NONE, 1);

		m_isOpen = true;
	}

	private IEnumerator _ShowListView(List<LeagueRankingDataModel> userInfoList)
	{
		Transform itemsParent = m_itemsParent.transform;
		InitPosition();

		// The scroll view stays disabled and hidden while rows are added, until the player's row
		// is reached.
		m_uiScrollView.enabled = false;
		m_uiScrollView.gameObject.SetActive(false);

		int index = 0;
		bool isShowLowerBorder = false;
		bool isShowUpperBorder = false;
		int preRank = 0;
		long preTotalWinChip = -1;
		int samePointUserNum = 0;
		int userOwnRank = 0;

		// 自分のランクを探す
		foreach(LeagueRankingDataModel userInfo in userInfoList)
		{
			// Rank stays 0 if the player's id is not among the rows, which the next step treats as
			// still being calculated.
			if (userInfo.UserId == Singleton<ServerDataManager>.I.user.id)
			{
				userOwnRank = userInfo.Ranking;
				break;
			}
		}

		// 自分が順位計算中かどうか
		if (0 == userOwnRank)
		{
			m_annotationText.text = Util.GetString("LEAGUE_RANK_CALCULATING");
		}
		else
		{
			m_annotationText.text = string.Empty;

			// 報酬獲得のため順位を返す
			if (m_rankingCallback != null)
			{
				// The rank is reported before any rows are built.
				m_rankingCallback(userOwnRank);
			}
		}

		// 自分の位置にゴーする
		bool isSlideIn = false;

		foreach (LeagueRankingDataModel userInfo in userInfoList)
		{
			//同一ポイントだが人数制限で切れている人の分を空けておく
			if (preRank + samePointUserNum + 1 < userInfo.Ranking)
			{
				// Marks ranks missing after tied rows. For ranks 1, 2, 2 and 5, the row ranked 5
				// arrives with preRank 2 and one tie, and 2 + 1 + 1 = 4 is below 5, so a gap row
				// goes before it.
				var borderItem = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(m_borderItemPrefab, itemsParent);
				borderItem.Init(LeagueRankingBorderListViewItem.BorderType.point);
				borderItem.transform.localPosition = CalcItemLocalPosition(index);
				++index;
			}

			//同一スコアチェック
			if (userInfo.Score == preTotalWinChip)
			{
				// samePointUserNum counts the rows after the first that share a score and resets
				// to zero when the score changes; preTotalWinChip starts at -1.
				samePointUserNum++;
			}
			else
			{
				preTotalWinChip = userInfo.Score;
				samePointUserNum = 0;
			}

			// 昇格
			if (!isShowUpperBorder && 0 < m_upperBorder && userInfo.Ranking > m_upperBorder)
			{
				// With an upper border of 3, the promotion border goes before the first row ranked
				// 4 or more, and only once.
				isShowUpperBorder = true;
				var borderItem = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(m_borderItemPrefab, itemsParent);
				borderItem.Init(LeagueRankingBorderListViewItem.BorderType.promotion);
				borderItem.transform.localPosition = CalcItemLocalPosition(index);
				++index;
			}

			// 降格
			if (!isShowLowerBorder && 0 < m_lowerBorder && userInfo.Ranking >= m_lowerBorder)
			{
				// With a lower border of 20, the demotion border goes before the first row ranked
				// 20 or more, and only once.
				isShowLowerBorder = true;
				var borderItem = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(m_borderItemPrefab, itemsParent);
				borderItem.Init(LeagueRankingBorderListViewItem.BorderType.demotion);
				borderItem.transform.localPosition = CalcItemLocalPosition(index);
				++index;
			}

			// 自分のランクが見える状態か？
			if (0 < userOwnRank && userOwnRank <= userInfo.Ranking + 2)
			{
				// Fires once, at the first row ranked no more than two above the player; for rank
				// 10 that is the first row ranked 8 or more. The scroll moves by minus that row's
				// position and the view is shown, and that row and all later rows get isSlideIn
				// true.
				userOwnRank = 0;
				m_uiScrollView.MoveRelative(-1 * CalcItemLocalPosition(index));
				m_uiScrollView.gameObject.SetActive(true);
				isSlideIn = true;
			}

			// item生成
			var item = CreateItem(userInfo);
			item.Set(userInfo);
			SlideInItem(item.gameObject, index, isSlideIn);

			// index counts rows and border rows alike, so each new element takes the next position
			// from CalcItemLocalPosition.
			++index;
			// Each row waits for its slide-in before the next is built.
			yield return StartCoroutine(WaitSlideInItem());

			preRank = userInfo.Ranking;
		}

		// 昇格ラインが見えていない場合
		if (!isShowUpperBorder && 0 < m_upperBorder)
		{
			// When no listed rank passed the promotion border, that border is added after the last
			// row.
			isShowUpperBorder = true;
			var borderItem = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(m_borderItemPrefab, itemsParent);
			borderItem.Init(LeagueRankingBorderListViewItem.BorderType.promotion);
			borderItem.transform.localPosition = CalcItemLocalPosition(index);
			++index;
			yield return StartCoroutine(WaitSlideInItem());
		}

		// 降格ラインが見えていない場合
		if (!isShowLowerBorder && 0 < m_lowerBorder)
		{
			// Likewise the demotion border goes last when no row reached it.
			isShowLowerBorder = true;
			var borderItem = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(m_borderItemPrefab, itemsParent);
			borderItem.Init(LeagueRankingBorderListViewItem.BorderType.demotion);
			borderItem.transform.localPosition = CalcItemLocalPosition(index);
			++index;
		}
		//同一ポイントだが人数制限で切れてる人の分を空ける
		if (preRank + samePointUserNum + 1 < m_totalUser)
		{
			// For 50 users and a last rank of 30 with no ties, 31 is below 50, so a gap row shows
			// that more users follow.
			var borderItem = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(m_borderItemPrefab, itemsParent);
			borderItem.Init(LeagueRankingBorderListViewItem.BorderType.point);
			borderItem.transform.localPosition = CalcItemLocalPosition(index);
			++index;
			yield return StartCoroutine(WaitSlideInItem());
		}

		EnableScroll(userInfoList.Count, 2);
	}

	private List<LeagueRankingDataModel> ParseUserInfo(List<object> userInfoResponse)
	{
		List<LeagueRankingDataModel> models = new List<LeagueRankingDataModel>();

		for (int i = 0; i < userInfoResponse.Count; i++)
		{
			Dictionary<string, object> userInfo = userInfoResponse[i] as Dictionary<string, object>;
			// Order is kept from the response, which _ShowListView needs because it finds ties and
			// gaps by comparing consecutive rows.
			LeagueRankingDataModel model = LeagueRankingDataModel.ParseDivisionRankingDataModel(userInfo);

			models.Add(model);
		}

		return models;
	}

	public override bool HandleTouchEvent()
	{
		if (Input.GetMouseButtonDown(0))
		{
			ButtonManager.I.Raycast(Input.mousePosition, m_camera);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Button button = ButtonManager.I.hitButton;
			if (button != null)
			{
				switch (button.btnName)
				{
					case "OK":
						Close();
						break;
				}
			}
		}

		// Returns true whether or not a button was hit.
		return true;
	}

	/// <summary>
	/// タイマーを開始
	/// </summary>
	/// <returns>The timer.</returns>
	private IEnumerator StartTimer(int seconds)
	{
		int remainSeconds = seconds;

		UpdateTimer(remainSeconds);

		while (0 < remainSeconds)
		{
			// Waits first for the seconds past a whole minute, then a minute at a time. For 150
			// seconds it waits 30, 60 and 60, showing 3, 2 and 1 minutes; at 0 the label is
			// emptied and then set to the blank text.
			int modSeconds = remainSeconds % 60;
			int waitingSeconds = (0 < modSeconds) ? modSeconds : 60;

			yield return new WaitForSeconds(waitingSeconds);

			remainSeconds -= waitingSeconds;
			UpdateTimer(remainSeconds);
		}
		m_timerText.text = Util.GetString("LIVE_RANKING_TIME_BLANK");
	}

	/// <summary>
	/// タイマーの更新
	/// </summary>
	/// <param name="seconds">残りの秒数</param>
	private void UpdateTimer(int seconds)
	{
		int modSeconds = seconds % 60;
		// Rounds the seconds up to a whole minute before formatting; 3700 seconds become 3720,
		// shown as 1 with the hour unit and then 2 with the minute unit.
		int waitingSeconds = (0 < modSeconds) ? 60 - modSeconds : 0;

		System.TimeSpan ts = new System.TimeSpan(0, 0, seconds + waitingSeconds);
		StringBuilder sb = new StringBuilder();

		// Days, hours and minutes each appear only when non-zero, so exactly one hour shows just
		// the hour part.
		if (0 < ts.Days)
		{
			sb.AppendFormat("{0}{1}", ts.Days, Util.GetString("UNIT_DAY"));
		}

		if (0 < ts.Hours)
		{
			sb.AppendFormat("{0}{1}", ts.Hours, Util.GetString("UNIT_HOUR"));
		}

		// 秒が残っている場合は分を切り上げる
		int minutes = (0 < ts.Seconds) ? ts.Minutes + 1 : ts.Minutes;
		if (0 < minutes)
		{
			sb.AppendFormat("{0}{1}", minutes, Util.GetString("UNIT_MINUTE"));
		}

		m_timerText.text = sb.ToString();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Stops pending bundle loads and releases the bundle list that _Load waited for.
		Singleton<ResourceManager>.I.StopLoadingAssetBundles();
		Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle, false, true);

		m_borderItemPrefab = null;
	}
}
