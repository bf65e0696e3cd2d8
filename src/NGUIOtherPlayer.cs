/*
 * Shows another player's seat, adding a countdown bar and a casino GP score label on top of the
 * base player view. ShowTimeGauge records a start and end time and reveals the gauge. Update then
 * shrinks the bar each frame from full width to zero as Time.time nears the end, and HideTimeGauge
 * or Start hides it. SetPlayer and SetEmpty keep the GP label in step with whoever occupies the
 * seat.
 */
using UnityEngine;

public class NGUIOtherPlayer : NGUIGamePlayerBase
{
	///ゲージ所持秒数
	private float m_gaugeTimeStart;
	private float m_gaugeTimeEnd;

	[SerializeField] private Transform m_transTimeGauge;
	[SerializeField] private Transform m_timeGaugeBar;
	[SerializeField] private Button m_button;
	[SerializeField] private CasinoUILabel m_casinoGpLabel;

	#region MonoBehaviour methods
	protected override void Start()
	{
		base.Start();

		// The gauge starts hidden and only appears once ShowTimeGauge is called.
		if(m_transTimeGauge != null)
			m_transTimeGauge.gameObject.SetActive(false);
	}
	#endregion

	#region implement virtual methods
	public override void SetPlayer(OnlinePlayer onlinePlayer, bool noSetChip = false)
	{
		base.SetPlayer(onlinePlayer, noSetChip);
		// The GP score is refreshed every time a player is assigned to this seat.
		SetCasinoGpPoint(onlinePlayer.casinoGpPoint);
	}
	#endregion

	#region method
	public bool IsShowTimeGauge()
	{
		if(m_transTimeGauge != null) return m_transTimeGauge.gameObject.activeSelf;
		return false;
	}

	public void ShowTimeGauge(float time)
	{
		m_gaugeTimeStart = Time.time;
		m_gaugeTimeEnd = m_gaugeTimeStart + time;

		if(m_transTimeGauge != null)
			m_transTimeGauge.gameObject.SetActive(true);
	}

	public void HideTimeGauge()
	{
		if(m_transTimeGauge != null)
			m_transTimeGauge.gameObject.SetActive(false);
	}

	void Update () {
		if( m_transTimeGauge != null && m_transTimeGauge.gameObject.activeSelf )
		{
			// This is the fraction of the window still left. With start 10, end 20 and Time.time
			// 15, (20-15)/(20-10) gives 0.5, so the bar is drawn at half width. Past the end the
			// value goes negative and is clamped to 0 below.
			float layerate = ( m_gaugeTimeEnd - Time.time ) / ( m_gaugeTimeEnd - m_gaugeTimeStart );
			if(layerate < 0) layerate = 0;

			if(m_transTimeGauge!=null)
				m_timeGaugeBar.transform.localScale = new Vector3(layerate, 1, 1);
		}
	}

	protected override void SetLeagueBackground(string leagueRank)
	{
		Util.LoadAvatarBgLarge(leagueRank, (sprite)=>
			{
				// The sprite arrives asynchronously, so this skips the assignment if the component
				// was destroyed in the meantime.
				if (this!=null)
				{
					m_avatarBackground.sprite2D = sprite;
				}
			});
	}

	public void SetButtonName(string name)
	{
		m_button.SetBtnName(name);
	}

	public override void SetEmpty()
	{
		base.SetEmpty();
		
		// An empty seat gets its score reset to 0 and the label hidden.
		SetCasinoGpPoint(0);
		ActiveCasinoGpPoint(false);
	}

	public void ActiveCasinoGpPoint(bool isActive)
	{
		if (m_casinoGpLabel != null)
		{
			m_casinoGpLabel.gameObject.SetActive(isActive);
		}
	}
	
	public void SetCasinoGpPoint(int point)
	{
		if (m_casinoGpLabel != null)
		{
			m_casinoGpLabel.text = Util.GetStringFormat("CASINO_GP_CURRENT_SCORE_FORMAT", point);
		}
	}
	#endregion
}
