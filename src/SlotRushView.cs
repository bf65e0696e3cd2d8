/*
 * Runs the rush mini-game that follows a slot result. Show resets the view, spreads the reward
 * count over five crack stages, shuffles the tap reward labels and plays an intro coroutine that
 * opens tapping. Each tap (a release, or every 0.15 s while held) grows the tile, shows the next
 * label in a rotating effect slot and may advance the crack stage; after the fifth stage the tile
 * breaks and the controller gets the release count. ShowResult then takes the server's chip
 * numbers, counts tap chips into the total on screen (a release skips this), closes the door and
 * calls the completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Slot rush view.
/// </summary>
public class SlotRushView : SlotRegularAbstractView
{
	[SerializeField]
	private
	TotalChipResult		m_TotalChipResult;
	[SerializeField]
	private
	GameObject			m_DoorParent	= null;
	[SerializeField]
	private
	GameObject			m_BonusParent	= null;
	[SerializeField]
	private
	GameObject			m_DoguParent	= null;	//読ませてる瓦
	[SerializeField]
	private
	Transform			m_DoguTransform	= null;	//スケール用のオブジェクト
	[SerializeField]
	private
	SpriteRenderer		m_Hibi			= null;
	/// <summary>
	/// One sprite per crack stage, indexed 0 to kConditionMax-1 by ChangeHibi.
	/// </summary>
	[SerializeField] private
	Sprite[]			m_HibiSprs;
	[SerializeField]
	private
	Animator			m_DoorAnim		= null;
	[SerializeField]
	private
	Animator			m_DoguAnim		= null;
	[SerializeField]
	private
	Button				m_RushBtn		= null;
	[SerializeField]
	private
	GameObject			m_DoguObj		= null;
	[SerializeField]
	private
	GameObject			m_TapEnd		= null;
	[SerializeField]
	private
	GameObject			m_CoinEffect	= null;
	[SerializeField]
	private
	TapEffect[]			m_TapEffect;
	/// <summary>
	/// Taps needed to finish each of the five stages; overwritten by SetupTapInfo on each show.
	/// </summary>
	public
	int[]				m_TapNum = new int[5]{ 1, 1, 1, 1, 1 };

	/// <summary>
	/// One entry per reward unit: each key of tapChipsCount repeated by its count, then shuffled;
	/// shown in order as "+key".
	/// </summary>
	private List<string> m_TapValues = new List<string>();

	private readonly Color kResetColor = new Color(255.0f, 255.0f, 255.0f, 0.0f);
	private readonly int SeId_DoorClose   = 147;
	private readonly int SeId_AppearDogu  = 148;
	private readonly int SeId_TapScreen   = 149;
	private readonly int SeId_TapDogu     = 150;
	private readonly int SeId_GushChip    = 151;
	private readonly int SeId_BreakDogu   = 153;
	private readonly int SeId_DoorOpen    = 161;

	private readonly float	kPressInterval	= 0.15f;
	private readonly int	kConditionMax	= 5;
	private readonly float	kDoguSubScale	= 0.7f;	//カジノチップ加算する瓦入手の際のオブジェクトのスケール

	/// <summary>
	/// Gates input: holds and taps act only in Tap, and a release in ResultCanSkip skips the
	/// count-up.
	/// </summary>
	private eState		m_State			= eState.None;
	private SlotResult	m_SlotResult;
	private System.Action m_OnRushComplete;
	private Vector3		m_AddScale;
	/// <summary>
	/// Crack stage 0 to 4; reaching kConditionMax ends tapping.
	/// </summary>
	private int			m_Condition;
	private float		m_PressSec;
	/// <summary>
	/// Counts every tap in the current stage, held repeats included, and is reset by ChangeHibi.
	/// </summary>
	private int			m_TapCount;
	/// <summary>
	/// Counts only releases, which is the number sent to the controller when the tile breaks.
	/// </summary>
	private int			m_SumTapCount;
	private int			m_TapEffectIndex;
	/// <summary>
	/// Drops 0.2 per tap so each new label sits at a lower z than the ones before it.
	/// </summary>
	private float		m_TapLabelZ;
	private int 		m_TapValuesIndex;
	/// <summary>
	/// The first Init captures the tile's scale; later Inits restore it, undoing the growth from
	/// taps.
	/// </summary>
	private bool		m_HasDoguBaseScale;
	private Vector3		m_DoguBaseScale;

	/// <summary>
	/// Sum tap Count
	/// </summary>
	public int SumTapCount
	{
		get { return m_SumTapCount; }
	}

	
	/// <summary>
	/// Show the specified bet, slotResult, onShowComplete and onRegularComplete.
	/// </summary>
	/// <param name="bet">Bet.</param>
	/// <param name="slotResult">Slot result.</param>
	/// <param name="onShowComplete">On show complete.</param>
	/// <param name="onRegularComplete">On regular complete.</param>
	public override void Show(
		long bet,
		SlotResult slotResult,
		System.Action onShowComplete,
		System.Action onRegularComplete
	)
	{
		Init();

		m_SlotResult	= slotResult;
		m_OnRushComplete  = onRegularComplete;

		Singleton<SoundManager>.I.PlaySound( SeId_DoorClose );

		SetupTapInfo();
		// Both intros end by setting Tap, so input is ignored until then; the longer one also
		// shows m_BonusParent.
		if( m_SlotResult.bSkipMoji )
		{
			StartCoroutine( _ShowStartNoMoji() );
		}
		else
		{
			StartCoroutine( _ShowStart() );
		}
		ThumbnailFromSlot(m_Camera);
		//Show
		gameObject.SetActive(true);

		//State.
		m_State = eState.Start;
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public override void Hide()
	{
		ThumbnailToSlot();

		//非表示.
		gameObject.SetActive(false);

		//State.
		m_State = eState.None;
	}

	public override void HandleTouchEvent()
	{
		//何もなし.
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Init()
	{
		// Clears counters from the last rush; m_TapCount and m_Condition are reset through
		// ChangeHibi(0) below.
		m_TotalChipResult.Root.SetActive( false );

		m_TapEffectIndex= 0;
		m_PressSec		= 0.0f;
		m_SumTapCount 	= 0;
		m_TapLabelZ		= 0.0f;

		if( !m_HasDoguBaseScale )
		{
			m_DoguBaseScale		= m_DoguTransform.localScale;
			m_HasDoguBaseScale	= true;
		}
		m_DoguTransform.localScale = m_DoguBaseScale;
		m_TapEnd		.SetActive( false );
		m_DoguObj		.SetActive( true );

		// Stage 0: first crack sprite and animator speed 0.2.
		ChangeHibi( 0 );

		m_RushBtn.SetMouseButtonDownCallback(_MouseDownCallback);
		m_RushBtn.SetMouseButtonCallback(_MouseCallback);
		m_RushBtn.SetMouseButtonUpCallback(_MouseUpCallback);
	}

	/// <summary>
	/// タップ関連の情報をセットアップする.
	/// </summary>
	private void SetupTapInfo()
	{
		int timesRewardCount = 0;
		// Total of all reward units; one label is queued per unit below.
		foreach( var v in m_SlotResult.tapChipsCount.Values )
		{
			timesRewardCount += Util.ConvertInt( v );
		}
		// Four stages get the quotient and the last also takes the remainder. E.g. 12 gives
		// {2,2,2,2,4}, twelve taps in all; 3 gives {0,0,0,0,3}, where each stage needing 0 still
		// takes one tap to pass.
		int tap_rem   = timesRewardCount / 5;
		int tap_count = timesRewardCount - tap_rem * 5;
		m_TapNum[ 0 ] = tap_rem;
		m_TapNum[ 1 ] = tap_rem;
		m_TapNum[ 2 ] = tap_rem;
		m_TapNum[ 3 ] = tap_rem;
		m_TapNum[ 4 ] = tap_rem + tap_count;
		m_TapValues.Clear();
		foreach( var elem in m_SlotResult.tapChipsCount ){
			for( int i = 0; i < Util.ConvertInt( elem.Value ); ++i ){
				m_TapValues.Add( elem.Key );
			}
		}
		m_TapValues 	= Util.ShuffleList<string>( m_TapValues );
		m_TapValuesIndex 	= 0;
		// E.g. 12 units gives about 0.058 per tap, so twelve taps grow the tile by 0.7 in x and y.
		float scale    	= kDoguSubScale / timesRewardCount;
		m_AddScale		= new Vector3( scale, scale, 0.0f );
	}

	/// <summary>
	/// タップの値を決める.
	/// </summary>
	private string GetTapValue()
	{
		// Once the labels run out, an empty string is returned and the effect label is left blank.
		if (m_TapValuesIndex >= m_TapValues.Count) {
			return string.Empty;
		}
		return m_TapValues[m_TapValuesIndex++];
	}

	/// <summary>
	/// リザルトの更新.
	/// </summary>
	private void UpdateResult()
	{
		m_TotalChipResult.TotalChipsLabel.text 	= Util.FormatNumber( m_TotalChipResult.bonusChip );
		m_TotalChipResult.TapChipsLabel.text  	= Util.FormatNumber( m_TotalChipResult.tapChip );
	}

	/// <summary>
	/// 曝しとスプライト切り替え.
	/// </summary>
	/// <param name="iCondition">曝し度.</param>
	private void ChangeHibi( int iCondition )
	{
		// Out-of-range stages are ignored, leaving the stage, tap count and sprite as they were.
		if( iCondition < 0 || iCondition >= kConditionMax )
		{
			return;
		}
		m_TapCount = 0;
		m_Condition = iCondition;
		m_Hibi.sprite = m_HibiSprs[ m_Condition ];
		// Animation speeds up with each stage: 0.2 at stage 0 up to 1.0 at stage 4.
		m_DoguAnim.speed = 0.2f * ( m_Condition + 1 );
	}

	/// <summary>
	/// 範囲内に擦った値を返す
	/// </summary>
	/// <param name="v"></param>
	/// <param name="max"></param>
	/// <returns></returns>
	private int Repeat( int v, int max )
	{
		// Any value at or above max becomes 0. E.g. max 4: 3 stays 3, 4 becomes 0.
		return v >= max ? 0 : v;
	}

	private void _MouseDownCallback()
	{
		if( m_State != eState.Tap ){ return; }
		// Restarts the hold timer so a held repeat needs a full interval after each press.
		m_PressSec = 0;
	}

	private void _MouseCallback()
	{
		if( m_State != eState.Tap ){ return; }
		// Carries the excess past each interval. E.g. 0.1 s frames: 0.1, then 0.2 taps and leaves
		// 0.05.
		m_PressSec += Time.deltaTime;
		if( m_PressSec >= kPressInterval )
		{
			m_PressSec -= kPressInterval;
			_Tap();
		}
	}
	
	private void _MouseUpCallback()
	{
		switch( m_State )
		{
		case eState.Tap:
			{
				// Only releases add to m_SumTapCount; held repeats call _Tap without counting.
				m_SumTapCount++;
				_Tap();
				break;
			}
		case eState.ResultCanSkip:
			{
            	// Jumps to the end state with the labels showing the full total at once; the
            	// _ShowResult loop then finds tapChip 0 and stops counting.
            	m_State = eState.End;
            	m_TotalChipResult.tapChip 	= 0;
            	m_TotalChipResult.bonusChip = m_TotalChipResult.sumChip;
            	UpdateResult();
				break;
			}
		}
	}

	/// <summary>
	/// タップ時しかぶっている瓦の曝しが溜まるか判定
	/// </summary>
	private void _Tap()
	{
		// Growth is applied before the stage check, so the breaking tap also enlarges the tile.
		m_TapCount++;
		m_DoguTransform.localScale += m_AddScale;
		// With m_TapNum 2, the second tap in a stage moves to the next stage, and ChangeHibi
		// resets the count.
		if ( m_TapCount >= m_TapNum[m_Condition] ){
			m_Condition++;
			if (m_Condition >= kConditionMax){
				m_TapEnd		.SetActive( true );
				m_DoguObj		.SetActive( false );
				// Ends tapping and returns before the coin effect; m_SlotCtrl is cast to
				// OnlineSlot302Controller to report the release count.
				m_State			=  eState.End;
				Singleton<SoundManager>.I.PlaySound( SeId_BreakDogu );
				OnlineSlot302Controller controller = (OnlineSlot302Controller) m_SlotCtrl;
				controller.SendRushEnd( m_SumTapCount );
				return;
			}
			ChangeHibi( m_Condition );
		}
		PlayCoinEffect();
		Singleton<SoundManager>.I.PlaySound(SeId_TapDogu);
	}

	private IEnumerator _ShowStart()
	{
		// 4.9 s in all before tapping opens; the no-text intro below takes 2.4 s.
		m_DoorParent.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		m_BonusParent.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		m_DoguParent.SetActive(true);
		Singleton<SoundManager>.I.PlaySound( SeId_AppearDogu );
		yield return new WaitForSeconds(0.8f);

		m_BonusParent.SetActive(false);
		yield return new WaitForSeconds(1);
		Singleton<SoundManager>.I.PlaySound( SeId_TapScreen );
		m_State = eState.Tap;
	}

	private IEnumerator _ShowStartNoMoji()
	{
		m_DoorParent.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		m_DoguParent.SetActive(true);
		Singleton<SoundManager>.I.PlaySound( SeId_AppearDogu );
		yield return new WaitForSeconds(1.8f);

		Singleton<SoundManager>.I.PlaySound( SeId_TapScreen );
		m_State = eState.Tap;
	}

	private void PlayCoinEffect()
	{
		// Slots are reused in turn; a slot still showing has its coroutine, named by index,
		// stopped and is hidden before reuse, which is why these coroutines are started by name.
		if( m_TapEffect[ m_TapEffectIndex ].Root.activeSelf )
		{
			StopCoroutine( "_PlayTapEffect" + m_TapEffectIndex );
			m_TapEffect[ m_TapEffectIndex ].Root.SetActive( false );
		}
		string tapValue = this.GetTapValue ();
		if (tapValue == string.Empty) {
			m_TapEffect[m_TapEffectIndex].Label.text = string.Empty;
		} else {
			m_TapEffect[m_TapEffectIndex].Label.text = "+" + tapValue;	
		}
		m_TapEffect[ m_TapEffectIndex ].Label.gameObject.transform.localPosition = 
			new Vector3( m_TapEffect[ m_TapEffectIndex ].Label.gameObject.transform.localPosition.x, 
			             m_TapEffect[ m_TapEffectIndex ].Label.gameObject.transform.localPosition.y, 
			             m_TapLabelZ );
		StartCoroutine( "_PlayTapEffect"+m_TapEffectIndex );
		m_TapEffectIndex	= Repeat( m_TapEffectIndex += 1, m_TapEffect.Length );
		m_TapLabelZ -= 0.2f;

		// The coin burst is started only when it is not already showing, so quick taps don't
		// restart it.
		if( !m_CoinEffect.activeSelf )
		{
			StartCoroutine( "_PlayCoinEffect" );
			Singleton<SoundManager>.I.PlaySound( SeId_GushChip );
		}
	}

	/// <summary>
	/// Shows the result.
	/// </summary>
	/// <returns>The result.</returns>
	/// <param name="response">Response.</param>
	public long ShowResult( Dictionary<string, object> response )
	{
		// Missing keys count as 0; the returned value is the combined total.
		m_TotalChipResult.bonusChip = 0;
		m_TotalChipResult.tapChip	= 0;
		
		if( response.ContainsKey( "bonusChip" ) ) 
			m_TotalChipResult.bonusChip = Util.ConvertLong( response["bonusChip"] );

		if( response.ContainsKey( "tapChip" ) ) 
			m_TotalChipResult.tapChip = Util.ConvertLong( response["tapChip"] );

		m_TotalChipResult.sumChip 	= m_TotalChipResult.bonusChip + m_TotalChipResult.tapChip;
		UpdateResult();
		StartCoroutine( "_ShowResult" );
		return m_TotalChipResult.sumChip;
	}

	private IEnumerator _ShowResult()
	{
		yield return new WaitForSeconds( 1 );

		// Amount moved per step, rounded up, so the count-up takes at most about 1/OneFrameTime
		// steps of OneFrameTime each, roughly a second.
		long addChip = Util.CeilToLong( m_TotalChipResult.tapChip * Util.OneFrameTime );

		m_DoguParent.SetActive( false );
		m_TotalChipResult.Root.SetActive( true );
		// The player's chip display gets the whole total at once while the labels count up.
		m_UiPlayer.AddChip( m_TotalChipResult.sumChip, kDoguSubScale );
		Singleton<SoundManager>.I.PlaySound( m_SlotCtrl.GetWinChipSeId() );
		Util.PlayAnimation( m_TotalChipResult.Root.animation, null );

		yield return new WaitForSeconds( 2 );

		// Skipping is possible only from here until the count-up ends.
		m_State = eState.ResultCanSkip;
		while( m_TotalChipResult.tapChip > 0 )
		{
			m_TotalChipResult.tapChip 	-= addChip;
			m_TotalChipResult.bonusChip += addChip;
			// The last step may overshoot, so both values are pinned to the exact final numbers.
			if( m_TotalChipResult.tapChip <= 0 )
			{
				m_TotalChipResult.tapChip 	= 0;
				m_TotalChipResult.bonusChip = m_TotalChipResult.sumChip;
			}
			UpdateResult();
			yield return new WaitForSeconds( Util.OneFrameTime );
		}
		// Blocks further skips while the closing sequence runs.
		m_State = eState.End;
		yield return new WaitForSeconds( 2 );

		m_TotalChipResult.Root.SetActive( false );

		yield return new WaitForSeconds( 0.2f);
		m_DoorAnim.SetTrigger( "trgClose" );
		Singleton<SoundManager>.I.PlaySound( SeId_DoorOpen );
		yield return new WaitForSeconds( 1 );

		// The callback given to Show runs last, after the door animation.
		if (m_OnRushComplete != null) {
			m_OnRushComplete();	
		}
	}

	protected override void OnDestroy()
	{
		m_TotalChipResult = null;
		if( m_Hibi != null ) m_Hibi.sprite = null;
		m_Hibi = null;
		if( m_HibiSprs != null )
		{
			for( int i = 0; i < m_HibiSprs.Length; ++i )
			{
				m_HibiSprs[ i ] = null;
			}
		}
		m_HibiSprs = null;
		m_DoorAnim = null;
		m_DoguAnim = null;
		m_RushBtn  = null;
		if( m_TapValues != null ){ m_TapValues.Clear(); }
		m_TapValues = null;
	}

	[System.Serializable]
	private class TotalChipResult
	{
		public GameObject		Root;
		public UILabel			TotalChipsLabel;
		public UILabel			TapChipsLabel;
		public long				sumChip;
		public long				bonusChip;
		public long				tapChip;
	}

	[System.Serializable]
	public struct TapEffect
	{
		public GameObject		Root;
		public UILabel 			Label;
	}

	/// <summary>
	/// Flow: None, Start at Show, Tap after the intro, End when the tile breaks, ResultCanSkip
	/// during the count-up, End again, and None on Hide.
	/// </summary>
	private enum eState
	{
		None,
		Start,
		Tap,
		End,
		ResultCanSkip,
	}

	/// <summary>
	/// Hiding for one frame before showing restarts the effect object; it hides again after 0.8 s,
	/// when a new tap can start it.
	/// </summary>
	public IEnumerator _PlayCoinEffect()
	{
		m_CoinEffect.SetActive( false );
		yield return new WaitForSeconds( Util.OneFrameTime );
		m_CoinEffect.SetActive( true );
		yield return new WaitForSeconds( 0.8f) ;
		m_CoinEffect.SetActive( false );
	}

	/// <summary>
	/// Started by name from PlayCoinEffect for slot 0; the label shows for 1 s after a one-frame
	/// hide.
	/// </summary>
	public IEnumerator _PlayTapEffect0()
	{
		m_TapEffect[ 0 ].Root.SetActive( false );
		yield return new WaitForSeconds( Util.OneFrameTime );
		m_TapEffect[ 0 ].Root.SetActive( true );
		yield return new WaitForSeconds( 1 );
		m_TapEffect[ 0 ].Root.SetActive( false );
	}
	public IEnumerator _PlayTapEffect1()
	{
		m_TapEffect[ 1 ].Root.SetActive( false );
		yield return new WaitForSeconds( Util.OneFrameTime );
		m_TapEffect[ 1 ].Root.SetActive( true );
		yield return new WaitForSeconds( 1 );
		m_TapEffect[ 1 ].Root.SetActive( false );
	}
	public IEnumerator _PlayTapEffect2()
	{
		m_TapEffect[ 2 ].Root.SetActive( false );
		yield return new WaitForSeconds( Util.OneFrameTime );
		m_TapEffect[ 2 ].Root.SetActive( true );
		yield return new WaitForSeconds( 1 );
		m_TapEffect[ 2 ].Root.SetActive( false );
	}
	/// <summary>
	/// Slot 3 uses the same one-frame hide and one-second display.
	/// </summary>
	public IEnumerator _PlayTapEffect3()
	{
		m_TapEffect[ 3 ].Root.SetActive( false );
		yield return new WaitForSeconds( Util.OneFrameTime );
		m_TapEffect[ 3 ].Root.SetActive( true );
		yield return new WaitForSeconds( 1 );
		m_TapEffect[ 3 ].Root.SetActive( false );
	}
}
