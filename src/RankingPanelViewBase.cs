/*
 * Controls a ranking panel: Init builds the clock view and game icon, UpdateView turns a server
 * response into player rows under a grid, and LateUpdate ticks a countdown each frame. SetTimer
 * starts it, UpdateTimer takes one second off per elapsed second and feeds the label and clock,
 * and a zero remaining time or Reset blanks the label. Show and Hide slide the top-30 button and
 * do nothing unless isOpen actually changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingPanelViewBase : GamePanelViewBase
{
	#region unity func
	[SerializeField]
	protected CasinoUI2DSprite m_gameIconImage = null;

	[SerializeField]
	protected Transform m_clockViewParent = null;

	[SerializeField]
	protected ClockView_Live m_clockViewPrefab = null;
	protected ClockView_Live m_clockView = null;

	[SerializeField]
	protected CasinoUILabel m_timerLabel = null;

	[SerializeField]
	protected UIGrid m_playersParent = null;

	[SerializeField]
	protected RankingPanelPlayer m_rankingPlayerPrefab = null;

	[SerializeField]
	protected GameObject m_top30Button = null;

	protected override void LateUpdate()
	{
		base.LateUpdate();
		UpdateTimer();
	}
	#endregion unity func

	#region public voids
	public void ActiveTop30(bool isActive)
	{
		m_top30Button.SetActive(isActive);
	}
	#endregion

	#region GamePanelViewBase methods
	public override void Init(GameRankingView parent)
	{
		base.Init(parent);

		// UpdateTimer uses this clock view while the panel is open with a full time set, so Init
		// must come first.
		m_clockView = Util.GetInstantiateObject<ClockView_Live>(m_clockViewPrefab, m_clockViewParent);
		m_clockView.transform.Initialize();
		m_clockView.gameObject.SetLayer(m_clockViewParent.gameObject.layer, true);

		// Resources.Load yields null when no icon exists for the game type, and then the prefab's
		// icon is kept.
		Sprite sprite = GetGameIconSprite(m_parentView.gameType);
		if(sprite != null){
			m_gameIconImage.sprite2D = sprite;
			m_gameIconImage.SetDimensions((int)sprite.bounds.size.x, (int)sprite.bounds.size.y);
		}
	}

	public override void Clear()
	{
		base.Clear();
		ClearPlayers();
		ActiveTop30(false);
	}

	public override void Reset()
	{
		base.Reset();
		m_timer = 0;
		m_fullTime = 0;
		m_remainTime = 0;
		m_timerLabel.text = Util.GetString("LIVE_RANKING_TIME_BLANK");
	}

	public static Sprite GetGameIconSprite(OnlineGame.Type type)
	{
		const string dir = "Sprites/OnlineCasino/LiveRanking/ranking_icon_{0}";
		string path = string.Format(dir, type);
		return Resources.Load<Sprite>(path);
	}

	public override void Show()
	{
		if (isOpen) {
			return;
		}

		base.Show();

		// An active button slides to x 212 over 0.3 seconds; an inactive one is snapped there so
		// it is already in place when shown.
		if (m_top30Button.GetActive()) {
			iTween.MoveTo(m_top30Button, iTween.Hash("x",212f,"time",0.3f,"delay",0.1f,"islocal",true,"easetype",iTween.EaseType.easeOutQuad));
		} else {
			Vector3 pos = m_top30Button.transform.localPosition;
			pos.x = 212;
			m_top30Button.transform.localPosition = pos;
		}
		m_top30Button.collider.enabled = true;
	}

	public override void Hide()
	{
		if (!isOpen) {
			return;
		}

		base.Hide();

		if (m_top30Button.GetActive()) {
			iTween.MoveTo(m_top30Button,iTween.Hash("x",0f,"time",0.3f,"islocal",true,"easetype",iTween.EaseType.easeOutQuad));
		} else {
			Vector3 pos = m_top30Button.transform.localPosition;
			pos.x = 0f;
			m_top30Button.transform.localPosition = pos;
		}
		m_top30Button.collider.enabled = false;
	}
	#endregion GamePanelViewBase methods

	#region private voids
	protected void SetTimer(int remainTime, int fullTime)
	{
		// Starts a fresh one-second window, so the first decrement comes one second after this
		// call.
		m_timer = 1;
		m_remainTime = remainTime;
		m_fullTime = fullTime;
	}

	protected void UpdateTimer()
	{
		if (m_remainTime <= 0) {
			m_timer = 0;
			m_remainTime = 0;
			m_timerLabel.text = Util.GetString("LIVE_RANKING_TIME_BLANK");

			return;
		}

		// m_timer counts down within each second; when it runs out, a second is taken from
		// m_remainTime and a new window starts.
		m_timer -= Time.deltaTime;
		if (m_timer <= 0) {
			m_timer = 1;
			m_remainTime--;
		}

		if (isOpen) {
			System.TimeSpan span = new System.TimeSpan(0, 0, m_remainTime);
			// Hours are not wrapped at 24: 3725 seconds show as 1:02:05, and 90000 seconds as
			// 25:00:00.
			m_timerLabel.text = string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);

			// A zero full time would divide by zero, so the clock rate is then left unchanged;
			// with 30 of 120 seconds left the rate is 0.25.
			if (0 < m_fullTime) {
				m_clockView.remainingTimeRate = (float)m_remainTime / (float)m_fullTime;
			}
		}
	}
	#endregion

	#region Virtual methods
	public virtual void UpdateView(Dictionary<string, object> response)
	{
		if (response.ContainsKey("userInfo")) {
			List<object> array = response["userInfo"] as List<object>;
			var userInfos = new List<RankingPlayerModelBase>();
			foreach (Dictionary<string, object> userInfo in array) {
				userInfos.Add(new RankingPlayerModelBase(userInfo));
			}
			SetPlayers(userInfos);
		}
	}

	protected virtual void ClearPlayers()
	{
		foreach (RankingPanelPlayer player in m_rankingPlayers) {
			if (player != null) {
				player.gameObject.SetActive(false);
				Destroy(player.gameObject);
			}
		}
		m_rankingPlayers.Clear();
	}

	protected virtual void SetPlayers(List<RankingPlayerModelBase> playerModels)
	{
		// Old rows are destroyed first, so each call rebuilds the list instead of appending to it.
		ClearPlayers();

		foreach (var playerModel in playerModels) {
			RankingPanelPlayer player = Util.GetInstantiateObject<RankingPanelPlayer>(m_rankingPlayerPrefab);
			player.transform.Initialize(m_playersParent.transform);

			player.SetRankingPlayer(playerModel);

			m_rankingPlayers.Add(player);
		}

		m_playersParent.Reposition();
	}
	#endregion

	public RankingPanelPlayer GetMyRankingPlayer()
	{
		// Returns null when no row belongs to the logged-in user.
		return m_rankingPlayers.Find(x => x.Model.userId == Singleton<ServerDataManager>.I.user.id);
	}

	protected List<RankingPanelPlayer> m_rankingPlayers = new List<RankingPanelPlayer>();
	private float m_timer = 0;
	protected int m_fullTime = 0;
	protected int m_remainTime = 0;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_clockViewPrefab = null;
		m_rankingPlayerPrefab = null;
		m_rankingPlayers.Clear();
	}
}
