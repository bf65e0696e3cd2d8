/*
 * Shows the grand prix win ranking: a horizontally centred game list selects a game, and the
 * ranking list below it is filled from a cached or freshly fetched top-ten-plus response for that
 * game. Centring a game item, by swipe or by tap, calls GameListOnCenter, which passes the item to
 * ShowListView and then to the coroutine that lays out rows, borders and the slide-in animation.
 * m_gameId holds the game whose ranking is shown and keeps it from being reloaded, and Close
 * resets it. Responses stay cached per game id across openings, and a separate coroutine counts
 * the remaining time down in whole minutes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CasinoGrandPrixRankingView : CasinoScrollViewBase<WinRankingViewItem, WinRankingViewItemModel>
{
	/// <summary>
	/// Id of the game whose ranking is shown, compared on every centring; Close resets it to 0.
	/// </summary>
	[SerializeField]
	private int m_gameId;

	[SerializeField]
	private CasinoUILabel m_timerLabel;

	[SerializeField]
	private LeagueRankingBorderListViewItem m_borderItemPrefab;

	[SerializeField]
	private UIScrollView m_gameListScrollView;

	[SerializeField]
	private UIGrid m_gameListItemsParent;

	[SerializeField]
	private UICenterOnChild m_gameListCenterOnChild;

	[SerializeField]
	private CasinoUI2DSprite m_gameIconSprite;

	[SerializeField]
	private CasinoUI2DSprite m_gameIconRoomLevelSprite;

	[SerializeField]
	private List<WinRankingSelectGameItem> m_gameListItems;

	[SerializeField]
	private WinRankingSelectGameItem m_gameListPrefab;

	/// <summary>
	/// Parsed rankings per game id, stored only from responses that contain userInfo and kept
	/// across Close, so reopening shows a cached list without a new request.
	/// </summary>
	private Dictionary<int, List<WinRankingViewItemModel>> m_responseModels;

	/// <summary>
	/// Running layout coroutine, kept so a new selection can stop it first; cleared when it
	/// finishes.
	/// </summary>
	private IEnumerator m_showListView;

	/// <summary>
	/// Running countdown coroutine, stopped and replaced by each SetTimer call.
	/// </summary>
	private IEnumerator m_timer;

	/// <summary>
	/// Invoked once by Close and then cleared, so a handler set for one opening does not fire on a
	/// later one.
	/// </summary>
	public System.Action onClosed
	{
		private get;
		set;
	}

	public CasinoGrandPrixRankingView()
	{
		this.m_gameListItems = new List<WinRankingSelectGameItem>();
		this.m_responseModels = new Dictionary<int, List<WinRankingViewItemModel>>();
	}

	public void Init()
	{
		this.m_timerLabel.text = string.Empty;
	}

	public override void Show()
	{
		base.Show();
		// The game list: the grand prix's games, each centred on showing its ranking, the first at once
		this.m_gameListCenterOnChild.onCenter = this.GameListOnCenter;
		foreach (WinRankingState.GameState gameState in Singleton<ServerDataManager>.I.winRankingState.gameStateList)
		{
			OnlineGame game = Singleton<ServerDataManager>.I.onlineGameList.Find((OnlineGame x) => x.id == gameState.gameId);
			WinRankingSelectGameItem item = Util.GetInstantiateObject<WinRankingSelectGameItem>(this.m_gameListPrefab, this.m_gameListItemsParent.transform, null);
			item.Set(new WinRankingSelectGameItem.Model { gameId = game.id, gameType = game.type, roomLevel = game.roomLevel });
			this.m_gameListItems.Add(item);
		}
		// Lays the new items out on the grid before centring, so CenterOn works on their final
		// positions.
		this.m_gameListItemsParent.Reposition();
		this.m_gameListCenterOnChild.CenterOn(this.m_gameListItems[0].transform);
	}

	private void GameListOnCenter(GameObject target)
	{
		WinRankingSelectGameItem component = target.GetComponent<WinRankingSelectGameItem>();
		// Skips objects without the item component and re-centring on the game already shown, so
		// the page sound and scroll reset happen only on a real change.
		if (component != null && this.m_gameId != component.model.gameId)
		{
			Singleton<SoundManager>.I.PlaySound(SoundId.PAGE, false, false, 1f);
			this.m_uiScrollView.ResetPosition();
			this.ShowListView(component);
		}
	}

	private void ShowListView(WinRankingSelectGameItem selectGame)
	{
		if (this.m_gameId != selectGame.model.gameId)
		{
			this.m_gameId = selectGame.model.gameId;
			List<WinRankingViewItemModel> list = null;
			if (!this.m_responseModels.TryGetValue(this.m_gameId, out list))
			{
				// Copy of the id taken now, since m_gameId may change while the request is in
				// flight.
				int requestedGameId = this.m_gameId;
				Singleton<HttpAuth>.I.Post("/ajax/winranking/gettop10rankersplus", new string[]
				{
					"gameId",
					this.m_gameId.ToString()
				}, null, delegate(Dictionary<string, object> response)
				{
					// Unity's overloaded equality makes this true once the view is destroyed, so a
					// late reply does nothing.
					if (this == null)
					{
						return;
					}
					int remainTime = 0;
					list = new List<WinRankingViewItemModel>();
					// Without userInfo the list stays empty and uncached, and remainTime stays 0,
					// so SetTimer falls back to the shared remaining time.
					if (response.ContainsKey("userInfo"))
					{
						Dictionary<string, object> dictionary = response["userInfo"] as Dictionary<string, object>;
						if (dictionary.ContainsKey("rankData"))
						{
							List<object> list2 = dictionary["rankData"] as List<object>;
							foreach (Dictionary<string, object> current in list2)
							{
								list.Add(WinRankingViewItemModel.ParseWinRankingViewItemModel(current));
							}
						}
						// Uses the id that was requested. If the user switches games before the
						// reply arrives, the list is only cached and not shown.
						this.m_responseModels[requestedGameId] = list;
						remainTime = Util.ParseInt(dictionary, "interval", 0);
					}
					if (this.m_gameId != requestedGameId)
					{
						return;
					}
					// The timer restarts only on a fresh reply; showing a cached list keeps the
					// running countdown.
					this.SetTimer(remainTime);
					this.ShowListView(list);
				}, null, false, 1f);
			}
			else
			{
				this.ShowListView(list);
			}
			// The callback checks the view and sprite again because the image may arrive after the
			// view is destroyed.
			OnlineGame.LoadGameImage(selectGame.model.gameType, delegate(Sprite sprite)
			{
				if (this != null && this.m_gameIconSprite != null)
				{
					this.m_gameIconSprite.sprite2D = sprite;
					this.m_gameIconSprite.SetDimensions((int)sprite.bounds.size.x, (int)sprite.bounds.size.y);
				}
			});
			// Hidden first and shown only for a specific room level, so an ALLLEVEL game does not
			// keep the previous game's badge.
			this.m_gameIconRoomLevelSprite.gameObject.SetActive(false);
			if (selectGame.model.roomLevel != RoomLevel.ALLLEVEL)
			{
				Sprite sprite2 = Util.LoadRoomLevel(selectGame.model.roomLevel);
				this.m_gameIconRoomLevelSprite.sprite2D = sprite2;
				this.m_gameIconRoomLevelSprite.SetDimensions((int)sprite2.bounds.size.x, (int)sprite2.bounds.size.y);
				this.m_gameIconRoomLevelSprite.gameObject.SetActive(true);
			}
		}
	}

	private void ShowListView(List<WinRankingViewItemModel> models)
	{
		// Stopping the previous layout keeps two coroutines from adding rows to the same parent at
		// once.
		if (this.m_showListView != null)
		{
			base.StopCoroutine(this.m_showListView);
		}
		this.m_showListView = this._ShowListView(models);
		base.StartCoroutine(this.m_showListView);
	}

	private IEnumerator _ShowListView(List<WinRankingViewItemModel> models)
	{
		this.ClearItems();
		this.InitPosition();
		this.m_uiScrollView.enabled = false;
		int skipIndex = 0;
		// Rows that fit in the clipped panel; for example a 400-high clip and 100-high cells give
		// 4.
		int displayCount = (int)(this.m_uiScrollView.panel.baseClipRegion.w / this.m_itemsParent.cellHeight);
		for (int i = 0; i < models.Count; i++)
		{
			if (models[i].userId == Singleton<ServerDataManager>.I.user.id)
			{
				// Starts the animation just far enough above the user's row that it ends in view:
				// with 4 visible rows and the user at index 10, skipIndex is 6. The scroll view is
				// hidden meanwhile so the jump is not seen.
				skipIndex = Mathf.Clamp(i - displayCount, 0, models.Count - 1);
				this.m_uiScrollView.gameObject.SetActive(false);
				break;
			}
		}
		int index = 0;
		bool addTopBorder = false;
		bool addBottomBorder = false;
		// Positions count borders too, so index runs ahead of i: for ranks 1 to 12, the top border
		// takes slot 0, ranks 1 to 10 slots 1 to 10, the bottom border slot 11 and rank 11 slot
		// 12.
		for (int i = 0; i < models.Count; i++)
		{
			WinRankingViewItemModel model = models[i];
			if (!addTopBorder)
			{
				LeagueRankingBorderListViewItem topBorder = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(this.m_borderItemPrefab, this.m_itemsParent.transform, null);
				topBorder.Init(LeagueRankingBorderListViewItem.BorderType.promotion_top10_top);
				topBorder.transform.localPosition = this.CalcItemLocalPosition(index);
				addTopBorder = true;
				index++;
			}
			// Placed once, before the first model ranked above 10, separating the top ten from the
			// rest.
			if (!addBottomBorder && 10 < model.ranking)
			{
				LeagueRankingBorderListViewItem bottomBorder = Util.GetInstantiateObject<LeagueRankingBorderListViewItem>(this.m_borderItemPrefab, this.m_itemsParent.transform, null);
				bottomBorder.Init(LeagueRankingBorderListViewItem.BorderType.promotion_top10_bottom);
				bottomBorder.transform.localPosition = this.CalcItemLocalPosition(index);
				addBottomBorder = true;
				index++;
			}
			WinRankingViewItem item = this.CreateItem(model);
			// This first placement without animation fixes each row's local position, which the
			// later slide-in reuses as its target.
			this.SlideInItem(item.gameObject, index, false);
			if (model.userId == Singleton<ServerDataManager>.I.user.id)
			{
				this.m_uiScrollView.gameObject.SetActive(true);
				// Reactivates the scroll view and moves it so the user's row is in view before
				// rows are revealed.
				this.ConstrainTargetToBounds(item.transform.localPosition, 0.8f);
			}
			// Rows stay hidden until the next pass reveals them in order.
			item.gameObject.SetActive(false);
			index++;
		}
		// Items before skipIndex are simply shown; from skipIndex on, each slides in and the loop
		// waits for its animation before the next.
		for (int i = 0; i < this.m_items.Count; i++)
		{
			WinRankingViewItem item = this.m_items[i];
			item.gameObject.SetActive(true);
			if (skipIndex <= i)
			{
				this.SlideInItem(item.gameObject, item.transform.localPosition, true);
				yield return base.StartCoroutine(this.WaitSlideInItem());
			}
		}
		this.EnableScroll(models.Count, 2);
		// Cleared so a later ShowListView does not try to stop a finished coroutine.
		this.m_showListView = null;
	}

	private void SetTimer(int remainTime)
	{
		// A reply without interval, or with 0, uses the shared grand prix remaining time instead.
		if (remainTime == 0)
		{
			remainTime = Singleton<ServerDataManager>.I.winRankingLimitRemainTime;
		}
		if (this.m_timer != null)
		{
			base.StopCoroutine(this.m_timer);
		}
		this.m_timer = this.StartTimer(remainTime);
		base.StartCoroutine(this.m_timer);
	}

	private IEnumerator StartTimer(int seconds)
	{
		int remainSeconds = seconds;
		this.UpdateTimer(remainSeconds);
		// Waits first to the next whole-minute boundary and then a minute at a time: 125 seconds
		// waits 5 and shows 120, then steps by 60 down to 0.
		while (0 < remainSeconds)
		{
			int modSeconds = remainSeconds % 60;
			int waitingSeconds = (0 >= modSeconds) ? 60 : modSeconds;
			yield return new WaitForSeconds((float)waitingSeconds);
			remainSeconds -= waitingSeconds;
			this.UpdateTimer(remainSeconds);
		}
		// Also reached at once when seconds is 0 or less.
		this.m_timerLabel.text = Util.GetString("LIVE_RANKING_TIME_BLANK");
		yield break;
	}

	private void UpdateTimer(int seconds)
	{
		int num = seconds % 60;
		// Rounds up to a whole minute: 125 seconds adds 55 to make 180, shown as 3 minutes.
		int num2 = (num <= 0) ? 0 : (60 - num);
		TimeSpan timeSpan = new TimeSpan(0, 0, seconds + num2);
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// Only non-zero parts are written, so 90000 seconds gives days and hours with no minutes,
		// and 0 gives an empty label.
		if (0 < timeSpan.Days)
		{
			stringBuilder.AppendFormat("{0}{1}", timeSpan.Days, Util.GetString("UNIT_DAY"));
		}
		if (0 < timeSpan.Hours)
		{
			stringBuilder.AppendFormat("{0}{1}", timeSpan.Hours, Util.GetString("UNIT_HOUR"));
		}
		int num3 = (0 < timeSpan.Seconds) ? (timeSpan.Minutes + 1) : timeSpan.Minutes;
		if (0 < num3)
		{
			stringBuilder.AppendFormat("{0}{1}", num3, Util.GetString("UNIT_MINUTE"));
		}
		this.m_timerLabel.text = stringBuilder.ToString();
	}

	public override void Close()
	{
		base.Close();
		// The centred game is saved as the last selection before the list items are destroyed
		// below.
		GameObject centeredObject = this.m_gameListCenterOnChild.centeredObject;
		if (centeredObject != null)
		{
			WinRankingSelectGameItem component = centeredObject.GetComponent<WinRankingSelectGameItem>();
			if (component != null)
			{
				Singleton<LocalDataManager>.I.SetWinRankingLastSelectGameId(component.model.gameId);
			}
		}
		// Reset so the next Show's first centring loads a list even for the same game.
		this.m_gameId = 0;
		this.ClearGameListItems();
		if (this.onClosed != null)
		{
			this.onClosed();
			this.onClosed = null;
		}
	}

	protected override void Update()
	{
		base.Update();
		// While the common UI is up both scroll views are disabled; once it closes, the disabled
		// game list signals that both need turning back on.
		if (Singleton<CommonUIManager>.I.IsActive())
		{
			this.m_uiScrollView.enabled = false;
			this.m_gameListScrollView.enabled = false;
			return;
		}
		if (!this.m_gameListScrollView.enabled)
		{
			this.EnableScroll(this.m_items.Count, 2);
			this.m_gameListScrollView.enabled = true;
		}
	}

	public override bool HandleTouchEvent()
	{
		// A false from the base ends handling before any raycast or button runs.
		if (!base.HandleTouchEvent())
		{
			return false;
		}
		if (Input.GetMouseButtonDown(0))
		{
			// Press records the hit and release acts on it, so a tap needs both events.
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_camera);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				switch (hitButton.btnName)
				{
				case "Game":
					// Centring fires GameListOnCenter through onCenter, which loads that game's
					// ranking.
					if (this.m_gameListCenterOnChild.centeredObject != hitButton.gameObject)
					{
						this.m_gameListCenterOnChild.CenterOn(hitButton.transform);
					}
					break;
				case "RankingClose":
					this.Close();
					break;
				}
			}
		}
		return true;
	}

	private void ClearGameListItems()
	{
		foreach (WinRankingSelectGameItem current in this.m_gameListItems)
		{
			if (current != null)
			{
				UnityEngine.Object.Destroy(current.gameObject);
			}
		}
		this.m_gameListItems.Clear();
	}

	protected override void ClearItems()
	{
		base.ClearItems();
		// Destroys every child under the items parent too, which includes the border rows created
		// outside CreateItem.
		foreach (Transform current in this.m_itemsParent.transform.GetChildren(true))
		{
			if (current != null)
			{
				UnityEngine.Object.Destroy(current.gameObject);
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.m_itemPrefab = null;
		this.m_borderItemPrefab = null;
		this.m_gameListItems.Clear();
	}
}
