/*
 * Runs an online slot machine screen: a server "info" request supplies reel strips and paylines,
 * each game posts one "spin" request, and the parsed result drives reels, win lines, sounds and
 * effects. Control flows through the per-frame OnUpdate state machine on m_SpinState, timed by
 * m_NextStateTime. Spin and OnPreSpin send the request and start StartReelSpin, and OnSpinResponse
 * sets the stop positions and enters SpinStart. Reels stop automatically or through OnButtonStop,
 * and ShowResult plays the payout before the state returns to Stop. Subclasses fill the hooks,
 * such as InitRatePanel, UpdateJackpotLevel, IsBonus and the notice blackout methods.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class OnlineSlotControllerAbstruct : OnlineGameControllerAbstruct
{
	#region BGM SE
	// BGM
	protected const int	BgmTypeMain		= 0;
	/// <summary>
	/// BGM type indices are passed to GetBgmId; SE type indices below index m_slotSeIds, so each SE
	/// constant must equal the position of its id in the list built in Awake.
	/// </summary>
	protected const int	BgmTypeChance	= 1;
	protected const int	BgmTypeSpin		= 2;
	protected const int	BgmTypeEnv		= 3;

	protected const int	BgmTypeFinal	= 4;
	protected const int	BgmTypeReach	= 5;

	// SE
	protected const int SeTypeRegBonus		= 0;
	protected const int SeTypeBigBonus		= 1;
	protected const int SeTypeWinChip		= 2;
	protected const int SeTypeJpChance		= 3;
	protected const int SeTypeWinJp			= 4;
	protected const int SeTypeWinNomal		= 5;
	protected const int	SeTypeChipOut		= 6;
	protected const int	SeTypeStartReel		= 7;
	protected const int	SeTypePushSpin		= 8;
	protected const int	SeTypePushStop		= 9;
	protected const int	SeTypeWinReply		= 10;
	protected const int	SeTypeStopDefault	= 11;
	protected const int	SeTypeStopReel1Bonus		= 12;
	protected const int	SeTypeStopReel2Bonus		= 13;
	protected const int	SeTypeStopReel3Bonus		= 14;
	protected const int	SeTypeStopReel1Normal		= 15;
	protected const int	SeTypeStopReel2Normal		= 16;
	protected const int	SeTypeStopReel3Normal		= 17;
	protected const int	SeTypeStopReel1Jp			= 18;
	protected const int	SeTypeStopReel2Jp			= 19;
	protected const int	SeTypeStopReel3Jp			= 20;
	protected const int	SeTypeWinNotice				= 21;
	#endregion

	[SerializeField]
	protected SpinState				m_SpinState				= SpinState.Stop;
	[SerializeField]
	protected float					m_NextStateTime			= 0f;
	[SerializeField]
	protected Transform				m_ReelsTrans			= null;
	[SerializeField]
	protected List<ReelAbstract>	 m_SlotReels;
	[SerializeField]
	protected List<List<int>>		 m_slotLines				= new List<List<int>>();
	[SerializeField]
	protected List<long>			 m_betChipList				= new List<long>();	// 選択可能なベットチップのリスト
	[SerializeField]
	protected long					m_BetChips				= 0L;				// ベットチップ
	/// <summary>
	/// Paylines 0 to m_LineChips - 1 are the active ones; the chance and reach checks loop over
	/// exactly this many lines.
	/// </summary>
	[SerializeField]
	protected int					m_LineChips				= 0;				// ベットライン数
	[SerializeField]
	protected SlotResult			m_Result				= null;
	[SerializeField]
	protected string				m_urlBase;
	[SerializeField]
	protected string				m_symbolImagePathBase;
	[SerializeField]
	protected bool					m_isAutoSpin			= false;
	[SerializeField]
	protected bool					m_isAutoStop;
	[SerializeField]
	protected Camera				m_Camera2d;
	[SerializeField]
	protected Camera				m_camera2dNGUI;
	[SerializeField]
	protected Camera				m_cameraReel;
	[SerializeField]
	protected Camera				m_camera2dNGUI_Overwrap;

	[SerializeField]
	protected UILabel				m_WinChipsLabel;

	[SerializeField]
	protected List<EffectPrefab>	m_EffectPrefabs;
	protected GameObjectMapping<EffectType, EffectPrefab> m_EffectMapping;

	protected int					m_optionAvatar			= 1;

	[SerializeField]
	private SlotSymbolView			m_SlotSymbolViewPrefab;

	#region common
	[SerializeField]
	protected GameObject			m_SpinButton;
	[SerializeField]
	protected GameObject			m_SpinButtonParticle;
	[SerializeField]
	protected GameObject			m_StopButton;
	[SerializeField]
	protected GameObject			m_StopButtonParticle;
	[SerializeField]
	protected GameObject			m_AutoButton;
	[SerializeField]
	protected GameObject			m_AutoButtonParticle;
	[SerializeField]
	protected GameObject			m_AutoButtonDark;
	[SerializeField]
	protected UILabel				m_BetChipsLabel;
	[SerializeField]
	protected GameObject			m_BetButton;
	[SerializeField]
	protected UILabel				m_LineChipsLabel;
	[SerializeField]
	protected GameObject			m_LineButton;
	[SerializeField]
	private UILabel					m_TotalChipsLabel;
	[SerializeField]
	protected Transform				m_parentGamePlayer;
	[SerializeField]
	protected int m_freeSpinCount					= 0;				// フリーゲーム数
	protected NGUIGamePlayerBase	m_GamePlayer;

	[SerializeField]
	protected SlotRegularAbstractView m_SlotRegularViewPrefab;
	protected SlotRegularAbstractView	m_SlotRegularView;
	/// <summary>
	/// Created on first read from the prefab and wired to this controller, the player and the UI
	/// sprite bundle label; later reads return the same instance.
	/// </summary>
	public	  SlotRegularAbstractView SlotRegularView
	{
		get
		{
			if ( m_SlotRegularView == null ) {
				m_SlotRegularView = Util.GetInstantiateObject<SlotRegularAbstractView>( m_SlotRegularViewPrefab,
																					    transform );
				m_SlotRegularView.SetController( this );
				m_SlotRegularView.transform.localPosition = CustomViewPosition.SlotRouletteViewPosition;
				m_SlotRegularView.SetParameterFromSlot( m_GamePlayer );
				m_SlotRegularView.SetSpriteAssetBundleLabel( m_uiSpritesAssetBundleLabel );
			}

			return m_SlotRegularView;
		}
	}

	/// <summary>
	/// Default bundle labels; _ParseAlterBundleInfo can replace them, and ParseInfo passes the UI
	/// and texture labels to every reel.
	/// </summary>
	protected string m_uiSpritesAssetBundleLabel		= "Sprites__OnlineSlot2__UIV66";
	protected string m_bgSpritesAssetBundleLabel		= "Sprites__OnlineSlot2__BG";
	protected string m_texturesAssetBundleLabel		= "Textures__OnlineSlot2V50";

	[SerializeField]
	protected float m_symbolOffsetY = 116f;		// リールプレハブの中心

	public enum NoticeEffectType {
		NONE,
		BLACK_OUT,
		SHINE_FRAME,
	};
	protected NoticeEffectType m_noticeEffectType = NoticeEffectType.NONE;

	[SerializeField]
	protected float			m_reelSpeed			= 2000f;			// リールの回転速度
	/// <summary>
	/// Reset to 0.44 by every Spin; it is the pause between reels in auto stop when no reach or
	/// chance effect extends the wait.
	/// </summary>
	protected float			m_stopIntervalTime	= 0.44f;			// ストップボタンの間隔
	[SerializeField]
	public float			m_jackpotEffectSec	= 12f;				// jackpot当選演出時間
	protected bool			m_playingReachBGM	= false;
	protected List<LineRendererExt> m_WinLineRenderers		= new List<LineRendererExt>();

	[SerializeField]
	protected List<UnityEngine.Sprite>		m_RatePanelSprite = new List<UnityEngine.Sprite>(); // ベットレートのパネルテーブル

	[SerializeField]
	protected List<ReelAbstract.SymbolEffectPrefab>	m_SymbolEffectPrefabs;
	protected GameObjectMapping<ReelAbstract.SymbolData.EffectType, ReelAbstract.SymbolEffectPrefab> m_SymbolEffectMapping;
	#endregion	// com

	protected Dictionary<string, object> m_InfoResponse;
	protected List<int> m_slotSeIds;
	protected Dictionary<string, System.Object> m_panelRankingResponse;

	/// <summary>
	/// IndexOf returns -1 when the bet is not in the list; in C# -1 % Count stays -1, so the check
	/// maps it to entry 0. The list must be non-empty or the modulo throws.
	/// </summary>
	protected int CurrentBetChipsIndex
	{
		get {
			int index = m_betChipList.IndexOf( m_BetChips ) % m_betChipList.Count;
			if ( index < 0 ) {
				index = 0;
			}
			return index;
		}
	}

	/// <summary>
	/// Wraps to the start of the list: with bets {10, 50, 100} and a bet of 100, (2 + 1) % 3 = 0
	/// selects 10. A bet not in the list gives (-1 + 1) % 3 = 0.
	/// </summary>
	protected int NextBetChipsIndex
	{
		get {
			return ( m_betChipList.IndexOf( m_BetChips ) + 1 ) % m_betChipList.Count;
		}
	}

	protected Transform parent2d
	{
		get {
			return m_Camera2d.transform.parent;
		}
	}

	protected Transform parent2dNGUI
	{
		get {
			return m_camera2dNGUI.transform.parent;
		}
	}

	protected Transform parent2dNGUIOverwrap
	{
		get {
			return m_camera2dNGUI_Overwrap.transform.parent;
		}
	}

	protected override bool IsLoadRequestCasinoBg()
	{
		return false;
	}

	// 勝利チップ表示
	protected void ShowWinChips( long winChips )
	{
		// The lamp is the label's grandparent, and HideWinChips hides the same object.
		Transform lamp = m_WinChipsLabel.transform.parent.parent;
		lamp.gameObject.SetActive( true );
		Util.PlayAnimation( lamp.animation, null );
		StartCoroutine( JingleWinSE() );

		int oldLength = 0;
		// Digits are counted up from 0 to winChips over 0.5 s; the table is repositioned only when
		// the formatted text gets longer, for example when "999" grows to "1,000", not on every
		// tick.
		UITable uiTable = m_WinChipsLabel.transform.parent.GetComponent<UITable>();
		Util.CountUpNumber( m_WinChipsLabel.gameObject, 0L, winChips, 0.5f, delegate( long value ) {
			m_WinChipsLabel.text = Util.FormatNumber( value );
			int length = m_WinChipsLabel.text.Length;
			if ( uiTable != null ) {
				if ( oldLength == 0 || oldLength < length ) {
					uiTable.Reposition();
					oldLength = length;
				}
			}
		}, null );
	}

	/// <summary>
	/// Plays the chip-out sound at random gaps of 0.1 to 0.3 s until 0.8 s have passed, which gives
	/// about three to eight plays.
	/// </summary>
	private IEnumerator JingleWinSE()
	{
		float startTime = Time.time;
		while ( startTime + 0.8f > Time.time ) {
			_PlaySe( SeTypeChipOut );
			yield return new WaitForSeconds( UnityEngine.Random.Range( 0.1f, 0.3f ) );
		}
	}

	protected void HideWinChips()
	{
		Transform lamp = m_WinChipsLabel.transform.parent.parent;
		lamp.gameObject.SetActive( false );
	}

	protected override void Awake() {
		base.Awake();

		// The order sets the meaning: position N is the sound for the SE constant with value N,
		// from SeTypeRegBonus at 0 to SeTypeWinNotice at 21, giving 22 entries.
		m_slotSeIds = new List<int>
		{
			1016,
			2002,
			3003,
			324,
			4000,
			1006,
			320,
			316,
			308,
			337,
			73,
			//se
			313,
			309,
			310,
			327,
			334,
			335,
			336,
			331,
			332,
			333,
			20,
		};
	}

	/// <summary>
	/// Adds the slot's "info" POST to the requests of the base class; the callback only stores the
	/// response, which OnLoaded later hands to ParseInfo.
	/// </summary>
	protected override List<NetworkManager.Request> GetWillInitRequests( object param = null )
	{
		List<NetworkManager.Request> reqs = base.GetWillInitRequests( param );
		if ( reqs == null ) {
			reqs = new List<NetworkManager.Request>();
		}

		reqs.Add( 
					new NetworkManager.Request(
						NetworkManager.Request.Method.Post,
						string.Format( "{0}/info", m_urlBase ),
						new string[] {
							"gameId",		gameId.ToString(),
							"isTutorial",	m_isSlotTutorial.ToString() },
						null, delegate( Dictionary<string, object> dic ) {
							m_InfoResponse = dic;
						} )
		);

		return reqs;
	}

	/// <summary>
	/// Optional server overrides: the "ui", "bg" and "tex" sprite entries replace the matching
	/// bundle labels, and the first value of the "avatar" option becomes m_optionAvatar.
	/// </summary>
	protected override void _ParseAlterBundleInfo( Dictionary<string, object> dic )
	{
		base._ParseAlterBundleInfo( dic );

		AlterBundleSprite sprite;
		if ( m_alterBundleSpriteMap.TryGetValue( "ui", out sprite ) ) {
			m_uiSpritesAssetBundleLabel = sprite.label;
		}
		if ( m_alterBundleSpriteMap.TryGetValue( "bg", out sprite ) ) {
			m_bgSpritesAssetBundleLabel = sprite.label;
		}
		if ( m_alterBundleSpriteMap.TryGetValue( "tex", out sprite ) ) {
			m_texturesAssetBundleLabel = sprite.label;
		}

		AlterBundleOption option;
		if ( m_alterBundleOptionMap.TryGetValue( "avatar", out option ) ) {
			m_optionAvatar = Util.ConvertInt( option.valueStrs[0] );
		}
	}

	// 開始前に１回だけ実行
	public override void OnInit( object param )
	{
		// Builds the effect mappings, hides the win lamp, creates the player object on the NGUI
		// camera, and hooks the bet, line and spin buttons so their visuals follow the pressed
		// state.
		base.OnInit( param );

		// エフェクトマッピング作成
		this.InitEffectMapping( ref m_EffectMapping, m_EffectPrefabs );
		m_SymbolEffectMapping = new GameObjectMapping<ReelAbstract.SymbolData.EffectType,
													  ReelAbstract.SymbolEffectPrefab>( m_SymbolEffectPrefabs );

		// 勝利ランプ
		HideWinChips();

		// プレイヤーオブジェクト
		Util.GetResourceObject( ref m_GamePlayer, "prefabs/casino/GamePlayer", m_parentGamePlayer );
		// プレイヤーのUIはすべてNGUI
		m_GamePlayer.transform.Initialize();
		m_GamePlayer.SetUiCamera( m_camera2dNGUI );

		// On press the bet label moves down 3 units and on release moves back up, so each On must
		// be followed by an Off to keep the label in place.
		CasinoImageButton betButton = m_BetButton.GetComponentInChildren<CasinoImageButton>();
		if ( betButton != null ) {
			betButton.onStateChanged = delegate( CasinoImageButton imageButton ) {
				Transform label = m_BetChipsLabel.transform;
				switch ( imageButton.state ) {
				case CasinoImageButton.State.On:
					label.localPosition = label.localPosition.AddY( -3f );
					break;
				case CasinoImageButton.State.Off:
					label.localPosition = label.localPosition.AddY( 3f );
					break;
				}
			};
		}

		CasinoImageButton lineButton = m_LineButton.GetComponentInChildren<CasinoImageButton>();
		if ( lineButton != null ) {
			lineButton.onStateChanged = delegate( CasinoImageButton imageButton ) {
				Transform label = m_LineChipsLabel.transform;
				switch ( imageButton.state ) {
				case CasinoImageButton.State.On:
					label.localPosition = label.localPosition.AddY( -3f );
					break;
				case CasinoImageButton.State.Off:
					label.localPosition = label.localPosition.AddY( 3f );
					break;
				}
			};
		}

		// The spin button's first child is hidden while pressed and shown again when released.
		CasinoImageButton spinButton = m_SpinButton.GetComponentInChildren<CasinoImageButton>();
		if ( spinButton != null ) {
			spinButton.onStateChanged = delegate( CasinoImageButton imageButton ) {
				switch ( imageButton.state ) {
				case CasinoImageButton.State.On:
					imageButton.transform.GetChild( 0 ).gameObject.SetActive( false );
					break;
				case CasinoImageButton.State.Off:
					imageButton.transform.GetChild( 0 ).gameObject.SetActive( true );
					break;
				}
			};
		}
	}

	// 読み込み後に１回だけ実行
	protected override void OnLoaded( object param )
	{
		// Stops before any UI update when the info response is missing, so the reels, lines and
		// rate panel stay uninitialised in that case.
		base.OnLoaded( param );

		if ( ! ParseInfo( m_InfoResponse ) ) {	// リールシンボルとラインを作成
			return;
		}

		UpdateBetLineText( m_BetChips, m_LineChips );
		UpdateJackpotLevel();
		InitRatePanel();
		// The rate panel sprite list is indexed by bet index, so InitRatePanel must load at least
		// as many sprites as there are bet choices.
		gameRankingView.ChangeRatePanel( m_RatePanelSprite[ CurrentBetChipsIndex ] );

		if ( !m_isSlotTutorial ) {
			gameRankingView.ChangeRankingView( true );

			long chip = m_betChipList[ CurrentBetChipsIndex ];
			UpdateBetLineText( chip );
			gameRankingView.ChangeRatePanel( m_RatePanelSprite[ CurrentBetChipsIndex ] );
		}
		m_GamePlayer.SetPlayer( GetOnlinePlayerFromCasinoApp() );
	}

	/// <summary>
	/// Session-adjusted chips: with a server balance of 1000, total bets of 300 and total wins of
	/// 120, this returns 1000 - 300 + 120 = 820.
	/// </summary>
	protected override long CurrentChip
	{
		get {
			return Singleton<ServerDataManager>.I.user.chip - m_TotalBetChip + m_TotalWinChip;
		}
	}

	// スロットレートパネルを初期化
	// 違うゲームのレートパネルを読み込む必要が出てきたときのために, ここのメソッドが必要
	protected virtual void InitRatePanel()
	{
		m_RatePanelSprite.Clear();
	}

	protected bool IsRegularView()
	{
		// The field is tested first so that the check does not create the view through the
		// SlotRegularView getter.
		return m_SlotRegularView != null && SlotRegularView.IsOpen();
	}

	protected virtual bool IsSpinable
	{
		get {
			return m_SpinState == SpinState.Stop;
		}
	}

	protected long TotalBet
	{
		get {
			return m_BetChips * m_LineChips;
		}
	}

	protected int MaxLineCount
	{
		get {
			return m_slotLines.Count;
		}
	}

	protected override NGUIGameResultPopup GetGameResultPopup()
	{
		NGUIGameResultPopup popup = base.GetGameResultPopup();
		if ( popup != null ) {
			m_gameResultPopup.HandleTouchCamera = m_camera2dNGUI_Overwrap;
		}
		return popup;
	}

	protected override void OnExchangeChip( long exchangeChip )
	{
		m_GamePlayer.AddChip( exchangeChip, 0.7f );
	}

	protected override BgmId GetMainBgmId()
	{
		return GetBgmId( BgmTypeMain );
	}

	public BgmId GetFinalBgmId()
	{
		return GetBgmId( BgmTypeFinal );
	}

	public int GetWinChipSeId()
	{
		return _GetSeId( SeTypeWinChip );
	}

	/// <summary>
	/// Returns -1 when the id list is not built yet or the index is past its end; _PlaySe treats -1
	/// as "play nothing".
	/// </summary>
	protected int _GetSeId( int typeIndex )
	{
		if ( m_slotSeIds == null ) {
			return -1;
		}
		if ( m_slotSeIds.Count <= typeIndex ) {
			return -1;
		}
		return m_slotSeIds[ typeIndex ];
	}

	protected void _PlaySe( int typeIndex )
	{
		int seId = _GetSeId( typeIndex );
		if ( seId == -1 ) {
			return;
		}
		Singleton<SoundManager>.I.PlaySound( seId );
	}

	// スロットの情報をサーバに取りに行って得たレスポンスで初期化
	protected virtual bool ParseInfo( Dictionary<string, object> response )
	{
		if ( response == null ) {
			return false;
		}

		List<object> reels = response["reels"] as List<object>;
		for ( int i = 0; i < reels.Count; i++ ) {
			List<object> tmpList = reels[i] as List<object>;
			List<int> reelIds = tmpList.ConvertAll<int>( delegate( object x ) { 
																					return Convert.ToInt32( x );
																				} );
			m_SlotReels[i].Init( reelIds, m_symbolOffsetY, m_SlotSymbolViewPrefab, m_symbolImagePathBase,
								 i, m_uiSpritesAssetBundleLabel, m_texturesAssetBundleLabel );
		}

		List<object> lines = response["lines"] as List<object>;
		foreach ( object tmpLine in lines ) {
			List<int> line = new List<int>();
			List<object> tLine = tmpLine as List<object>;
			foreach ( object key in tLine ) {
				line.Add( Convert.ToInt32( key ) );
			}
			m_slotLines.Add( line );
		}
		return true;
	}

	/// <summary>
	/// Nothing advances while the regular view is open; UpdateNumbers still runs every frame before
	/// the timing gate.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();

		if ( IsRegularView() ) {
			// レギュラービュー更新
			return;
		}

		UpdateNumbers();

		if ( Time.time < m_NextStateTime ) {
			return;
		}

		switch( m_SpinState ) {
		case SpinState.Stop:
			// In auto spin the Stop state starts the next game at once; otherwise bet and line
			// buttons are enabled except during free games.
			if ( m_isAutoSpin ) {
				Spin();
			} else {
				if ( ! m_isSlotTutorial ) {
					bool freeGame = m_freeSpinCount > 0;
					EnableButton( m_BetButton, ! freeGame, true );
					EnableButton( m_LineButton, ! freeGame, true );
				}
			}
			m_SpinButtonParticle.SetActive( false );
			m_SpinButton.SetActive( ! m_isAutoSpin );
			EnableButton( m_SpinButton, ! m_isAutoSpin, false );
			m_StopButton.SetActive( m_isAutoSpin );
			m_StopButtonParticle.SetActive( false );
			EnableButton( m_StopButton, m_isAutoSpin, false );
			break;

		// SpinStart is entered by OnSpinResponse with a 0.5 s delay; SpinStart and SpinOrder each
		// add 0.2 s before stops are allowed.
		case SpinState.SpinStart:
			// リール初速に猶予を持たせる
			ChangeState( SpinState.SpinOrder );
			m_NextStateTime = Time.time + 0.2f;
			break;

		case SpinState.SpinOrder:
			ChangeState( SpinState.SpinStop );
			m_NextStateTime = Time.time + 0.2f;
			break;

		case SpinState.SpinStop: {
			// Auto stop stops only the first reel still spinning on each pass, so reels stop one
			// per pass, spaced by the waits chosen below.
			if ( m_isAutoStop ) {
				// 自動停止
				int stopReelCount = 0;
				foreach( ReelAbstract reel in m_SlotReels ) {
					if ( reel.CurrentState == ReelAbstract.State.Spining ) {
						List<List<int>> bonusChanceLineColumnIdListList = GetBonusChanceLineColumnIdListList( stopReelCount );
						List<List<int>> reachLineColumnIdListList		= GetReachLineColumnIdListList( stopReelCount );
						reel.SpinStop( GetStopSoundId( stopReelCount, reachLineColumnIdListList ),
									   stopReelCount == 2 && 0 < bonusChanceLineColumnIdListList.Count );	// 停止演出
						EffectReelStop( stopReelCount, bonusChanceLineColumnIdListList, reachLineColumnIdListList );
						// A jackpot-chance reach after the first reel waits 2 s and silences the
						// BGM; after the second reel it waits 3 s. Both cases start the reach
						// effect.
						if ( reel.IsJackpotChance && reachLineColumnIdListList.Exists( delegate( List<int> list ){
								return reel.IsJackpotChanceSymbol( reel.GetSymbolId( list[stopReelCount] ) );
							}
						) ) {
							if ( stopReelCount == 0 ) {
								m_NextStateTime = Time.time + 2f;
								Singleton<SoundManager>.I.StopBgm();
								PlayEffectReach( 0 );
							}
							if ( stopReelCount == 1 ) {
								m_NextStateTime = Time.time + 3f;
								PlayEffectReach( 1 );
							}
						} else {
							// Without a jackpot reach, a bonus chance on the first two reels plays
							// the reach BGM and waits 2 s; otherwise the normal stop interval
							// applies.
							if ( stopReelCount == 1 && bonusChanceLineColumnIdListList.Count > 0 ) {
								m_NextStateTime = Time.time + 2f;
								Singleton<SoundManager>.I.PlayBgm( GetBgmId(BgmTypeReach), false, 1.8f );
								m_playingReachBGM = true;
								PlayEffectReach( 1 );
							} else {
								m_NextStateTime = Time.time + m_stopIntervalTime;
							}				
						}
						break;
					}
					stopReelCount++;
				}
				// A count of 2 means the loop stopped the third reel, so the stop button collider
				// is turned off.
				if ( stopReelCount == 2 ) {
					m_StopButton.collider.enabled = false;
				}
			}
			// 全ての下停止でリール停止状態へ
			if ( GetStopReelCount() == m_SlotReels.Count ) {
				StopEffectReach();
				ChangeState( SpinState.SpinStopping );
			}
			break;
		}
		case SpinState.SpinStopping: {
			float delay = 0;
			// A bonus chance across all three reels delays the result by 0.8 s and cuts the BGM.
			// Otherwise a playing reach BGM is swapped back to the main BGM and the blackout is
			// undone.
			if ( GetBonusChanceLineColumnIdListList( 2 ).Count > 0 ) {
				delay = 0.8f;
				Singleton<SoundManager>.I.StopBgm();
				m_playingReachBGM = false;
			} else {
				if ( m_playingReachBGM ) {
					Singleton<SoundManager>.I.StopBgm();
					Singleton<SoundManager>.I.PlayBgm( GetMainBgmId(), false, 1.8f );
					m_playingReachBGM = false;

					if ( m_noticeEffectType == NoticeEffectType.BLACK_OUT ) {
						HideNoticeBlackOut();
					}
				}
			}
			// The wait before Regular is the length of the result show, so Regular is not checked
			// until the win display has ended.
			float duration = ShowResult( m_Result, delay );
			ChangeState( SpinState.Regular );
			m_NextStateTime = Time.time + duration;
			break;
		}
		case SpinState.Regular:
			// Stays in Regular as long as the result reports a regular game; the next state comes
			// once IsRegular turns false.
			if ( ! m_Result.IsRegular() ) {
				ChangeState( SpinState.SpinResult );
			}
			break;

		case SpinState.SpinResult:
			// ランキング関連
			gameRankingView.RefleshPanelRanking( m_panelRankingResponse );
			gameRankingView.RefleshListViewRankingAfterGame();
			EnableExchange();

			// A result with replays skips the end-of-game call and returns straight to Stop; when
			// OneGameEnd returns true the machine parks in TutorialWait.
			if ( m_Result == null || 0 >= m_Result.replay ) {	// ゲーム終了
				if( OneGameEnd( m_Result != null && 0 < m_Result.bets ) ) {
					ChangeState( SpinState.TutorialWait );
					return;
				}
			}
			ChangeState( SpinState.Stop );
			break;
		};
	}

	protected void ChangeState( SpinState nextState )
	{
		if ( m_SpinState != nextState ) {
			// ステート変更時
			m_SpinState = nextState;
		}
	}

	/// <summary>
	/// Counts reels in the Stop state; OnUpdate compares it with the reel count to tell when every
	/// reel has stopped.
	/// </summary>
	protected int GetStopReelCount()
	{
		int stopReelCount = 0;
		foreach( ReelAbstract reel in m_SlotReels ) {
			if(reel.CurrentState == ReelAbstract.State.Stop){
				stopReelCount++;
			}
		}
		return stopReelCount;
	}

	public virtual void Spin()
	{
		m_stopIntervalTime = 0.44f;
		// Guards against a second spin while one is starting; in the tutorial the state only
		// becomes PreSpin and no request is sent.
		if(m_SpinState == SpinState.PreSpin){
			return;
		}

		if(m_isSlotTutorial){
			ChangeState( SpinState.PreSpin );
			return;
		}

		// The chip check is skipped while free spins remain; a shortfall cancels auto spin and
		// offers the exchange popup.
		if( m_freeSpinCount <= 0 &&	m_GamePlayer.Chip < TotalBet ) {
			if ( m_isAutoSpin ) {
				AutoSpinChange( false );
			}
			// チップが足りない
			Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("SHORT_CHIP") +
														System.Environment.NewLine + Util.GetString("GO_TO_EXCHANGE"),
														false,
														() => {
															simpleExchangePopup.Open(m_GamePlayer.Chip);
														},
														null, null);
			return;
		}
		gameRankingView.SetListViewUpdateLock(true);

		DisableExchange();
		OnPreSpin( delegate {
			// Must be null before the request, because StartReelSpin waits for it to become
			// non-null. After an error response it stays null, and that coroutine waits until the
			// next spin stops it.
			m_Result = null;

			// プレイ状態を保存、異常終了時等に用いる
			Singleton<LocalDataManager>.I.SetOnlineGameState(gameId,m_onlineGameType,m_roomLevel);

			// リクエスト
			Singleton<NetworkManager>.I.Post(
				string.Format( "{0}/spin", m_urlBase ),
				new string[] {
					"gameId",	gameId.ToString(),
					"line",		m_LineChips.ToString(),
					"bet",		m_BetChips.ToString(),
					"id",		m_gameRankingView.liveRankingEventId.ToString(),
					"ts",		Util.UnixTimestamp.ToString() },
				null, delegate( Dictionary<string, object> response ) {
					if ( ! ParseSpin( response ) ) {
						return;
					}
				}
			);
			if ( m_reelSpinCoroutine != null ) {
				StopCoroutine( m_reelSpinCoroutine );
			}
			m_reelSpinCoroutine = StartCoroutine( StartReelSpin() );
		} );
	}

	private Coroutine m_reelSpinCoroutine = null;

	/// <summary>
	/// The spin and reel-start sounds play before the reels move. Reels start 0.1 s apart; the
	/// coroutine then polls every frame until ParseSpin sets m_Result.
	/// </summary>
	protected virtual IEnumerator StartReelSpin()
	{
		// リアクションの遅延を改善
		_PlaySe( SeTypePushSpin );
		_PlaySe( SeTypeStartReel );

		// リール回転開始
		foreach ( ReelAbstract reel in m_SlotReels ) {
			reel.SpinStart( ReelAbstract.Spin.Normal, ReelAbstract.Speed.Normal );
			yield return new WaitForSeconds(0.1f);
		}

		while ( m_Result == null ) {
			// m_Result が返ってくるまで待機
			yield return null;
		}
		OnSpinResponse();
	}

	/// <summary>
	/// Wins and bets are added to the session totals that CurrentChip uses; a result with no bet
	/// uses up one free spin instead of charging chips.
	/// </summary>
	protected virtual void OnSpinResponse()
	{
		if ( 0 < m_Result.winChip ) {
			m_TotalWinChip += m_Result.winChip;
		}
		if ( 0 < m_Result.bets ) {
			m_TotalBetChip += m_Result.bets;
			m_GamePlayer.ReduceChip( m_Result.bets, 0.3f );
		} else {
			m_freeSpinCount--;
		}
		List<int> stopIndexs = m_Result.StopIndexs;

		// Stop positions are set here, before any reel stops, so the chance and reach checks can
		// read the final symbols while the reels still spin.
		for ( int i = 0; i < stopIndexs.Count; ++i ) {
			m_SlotReels[i].SetStopIndex( stopIndexs[i] );
		}

		m_NextStateTime = Time.time + 0.5f;

		m_noticeEffectType = NoticeEffectType.NONE;
		// Notices are picked only outside the tutorial and the bonus game, and only with a bonus
		// chance on the first two reels.
		if ( !m_isSlotTutorial && !IsBonus && GetBonusChanceLineColumnIdListList( 1 ).Count > 0 ) {
			if ( GetBonusChanceLineColumnIdListList( 2 ).Count > 0 ) {
				// リーチ
				int rand = UnityEngine.Random.Range( 0, 100 );
				if ( rand < SeTypeWinReply ) {
					m_noticeEffectType = NoticeEffectType.SHINE_FRAME;
				} else if ( rand < 70 ) {
					m_noticeEffectType = NoticeEffectType.BLACK_OUT;
				}
			} else {
				// 予告
				if ( Util.RandomWeight( 25, 1000 ) ) {
					m_noticeEffectType = NoticeEffectType.BLACK_OUT;
				}
			}
		}
		ChangeState( SpinState.SpinStart );
	}

	/// <summary>
	/// An "error" key shows its message, turns auto spin off and returns to Stop with m_Result left
	/// null. Otherwise the result and any "ranking" data are stored.
	/// </summary>
	protected virtual bool ParseSpin( Dictionary<string, object> response )
	{
		if ( response == null ) {
			return false;
		}

		if ( response.ContainsKey("error") ) {
			Singleton<CommonUIManager>.I.ShowPopup( response["error"] as string, null );	// ダイアログ
			AutoSpinChange( false );
			ChangeState( SpinState.Stop );
			return false;
		}
		m_Result = new SlotResult( response );
		if (response.ContainsKey("ranking")) {
			m_panelRankingResponse = Util.ParseDictionary(response, "ranking");
		}

		return true;
	}


	protected virtual void ClearEffects()
	{
		// ユーザ操作以外で、エフェクトを表示している場合にリセットする
		HideWinLines();
		HideWinChips();
		ResetReelEffect();
	}

	/// <summary>
	/// Puts the UI in spinning mode, swapping the spin button for the stop button and locking bet
	/// and line changes, then runs the callback at once.
	/// </summary>
	protected virtual void OnPreSpin( Action onFinished )
	{
		ChangeState( SpinState.PreSpin );

		ClearEffects();

		m_SpinButton.SetActive(false);
		EnableButton( m_BetButton, false );
		EnableButton( m_LineButton, false );

		m_StopButton.SetActive(true);
		m_StopButtonParticle.SetActive(false);
		EnableButton( m_StopButton, true );

		onFinished();
	}

	/// <summary>
	/// Returns the time the result display needs: 0.5 s with no win, 2.5 s for a win that is not
	/// regular, plus the delay. For example, a normal win after a 0.8 s delay gives 3.3 s.
	/// </summary>
	protected virtual float ShowResult( SlotResult result, float delay = 0.0f )
	{
		float duration = 0.5f;
		if ( result != null && 0L < result.winChip ) {
			// シンボル演出開始
			for ( int reelIndex = 0; reelIndex < m_SlotReels.Count; reelIndex++) {
				ReelAbstract reel = m_SlotReels[ reelIndex ];
				// Each reel only highlights the rows of win lines that reach it, as given by
				// winCount in GetWinLinePositions.
				List<int> positions = GetWinLinePositions( reelIndex );
				SetTimeOut( delay, () => {
					reel.InstantiateSymbolEffect( positions, m_SymbolEffectMapping, m_camera2dNGUI, m_Camera2d,
						(r, posList) => {
							r.PlaySymbolBlink( posList );	// 点滅
						} );
				} );
			}

			if ( !result.IsRegular() ) {
			// リールが全て停止したタイミングでコメント
			SetTimeOut( delay, () => {
				// スロットの停止演出
				_PlaySe( SeTypeWinNomal );

				// 当たったライン表示
				ShowWinChips( result.winChip );
				// The player's shown chips are moved to the server total in result.chips by adding
				// the difference.
				m_GamePlayer.AddChip( result.chips - m_GamePlayer.Chip, 0.7f );

				foreach ( SlotWinLine winLine in result.slotWinLines ) {
					ShowWinLine( winLine.lineIndex );
				}
				// Win lines are removed 2.5 s after they appear, which matches the duration
				// returned.
				SetTimeOut( 2.5f, () => {
					HideWinLines();
				} );
			} );
			duration = 2.5f;
			}
		}
		return duration + delay;
	}

	protected virtual void UpdateNumbers() {
	}

	/// <summary>
	/// Collects the world position of the line's symbol on each reel, adds a lead-in point half a
	/// reel spacing before the first reel and a lead-out point about the same distance after the
	/// last, then draws through the 2D camera. This needs at least two reels, and m_SlotReels[1]
	/// must exist for the spacing.
	/// </summary>
	protected virtual void ShowWinLine( int lineIndex, bool useEffect = true )
	{
		List<Vector3> worldPositionList = new List<Vector3>();
		List<int> lines = m_slotLines[ lineIndex ];
		for ( int i = 0; i < lines.Count; i ++ ) {
			// 当選ラインのシンボルの座標を取る
			Transform symbol = m_SlotReels[ i ].GetSymbolView( lines[ i ] ).CachedTrans;
			Vector3 relativeWorldPoint = symbol.localPosition - m_ReelsTrans.localPosition;
			Vector3 worldPoint = symbol.parent.parent.TransformPoint( relativeWorldPoint );
			worldPositionList.Add( worldPoint );
		}
		float centerDist = ( m_SlotReels[ 1 ].CachedTrans.position.x - m_SlotReels[ 0 ].CachedTrans.position.x ) / 2;

		// ------------------------------------
		// ライン演出
		// ------------------------------------
		if ( lines[ 0 ] > lines[ 1 ] ) {
			float y = Mathf.Abs( ( worldPositionList[ 1 ].y - worldPositionList[ 0 ].y ) / 2 );
			worldPositionList.Insert(0, new Vector3( worldPositionList[ 0 ].x - centerDist,worldPositionList[ 0 ].y + y, 0f ) );
		} else if ( lines[ 0 ] < lines[ 1 ] ) {
			float y = Mathf.Abs( ( worldPositionList[ 1 ].y - worldPositionList[ 0 ].y ) / 2 );
			worldPositionList.Insert(0, new Vector3( worldPositionList[ 0 ].x - centerDist,worldPositionList[ 0 ].y - y, 0f ) );
		} else {
			worldPositionList.Insert(0, new Vector3( worldPositionList[ 0 ].x - centerDist,worldPositionList[ 0 ].y, 0f ) );
		}
		if ( lines[ lines.Count - 1 ] > lines[ lines.Count - 2 ] ) {
			float y = Mathf.Abs( ( worldPositionList[ lines.Count - 1 ].y - worldPositionList[ lines.Count - 2 ].y) / 2 );
			worldPositionList.Add( new Vector3(worldPositionList[ worldPositionList.Count - 1 ].x + centerDist * 1.026f,
											   worldPositionList[ worldPositionList.Count - 1 ].y + y, 0f ) );
		} else if ( lines[ lines.Count - 1 ] < lines[ lines.Count - 2 ] ) {
			float y = Mathf.Abs( ( worldPositionList[ lines.Count - 1 ].y - worldPositionList[ lines.Count - 2 ].y) / 2 );
			worldPositionList.Add( new Vector3(worldPositionList[ worldPositionList.Count - 1 ].x + centerDist * 1.026f,
											   worldPositionList[ worldPositionList.Count - 1 ].y - y, 0f ) );
		} else {
			worldPositionList.Add( new Vector3(worldPositionList[ worldPositionList.Count - 1 ].x + centerDist * 1.026f ,
											   worldPositionList[ worldPositionList.Count - 1 ].y, 0f ) );
		}

		List<Vector3> localWorldLines = new List<Vector3>();
		LineRendererExt lineRenderer = LineRendererExt.CreateLineRendererExt( m_Camera2d.transform.parent );
		// Each point goes from NGUI camera space to screen space, into the 2D camera's world, then
		// into the renderer's local space with z dropped so the line lies flat.
		for ( int i = 0; i < worldPositionList.Count; i++ ) {
			Vector3 screenPoint = m_camera2dNGUI.WorldToScreenPoint( worldPositionList[ i ] );
			Vector3 localWorldPoint = m_Camera2d.ScreenToWorldPoint( screenPoint );
			Vector3 WinLinePoint = lineRenderer.transform.InverseTransformPoint( localWorldPoint );
			Vector3 noPerspectiveLineInLocalSpace = new Vector3( WinLinePoint.x, WinLinePoint.y, 0f );
			localWorldLines.Add( noPerspectiveLineInLocalSpace );
		}
		lineRenderer.ShowWinLine( localWorldLines,useEffect );

		m_WinLineRenderers.Add( lineRenderer );
	}

	/// <summary>
	/// Middle reel index, rounded down: 3 reels give 1, 4 give 1, 5 give 2.
	/// </summary>
	protected int GetCenterIndex()
	{
		return ( m_SlotReels.Count - 1 ) / 2;
	}

	protected Vector3 GetCenterReel2DWorldPosition()
	{
		return GetReel2DWorldPosition( GetCenterIndex() );
	}

	/// <summary>
	/// Converts the reel position seen by the NGUI camera into the 2D camera's world space through
	/// screen coordinates.
	/// </summary>
	protected Vector3 GetReel2DWorldPosition( int reelIndex )
	{
		return m_Camera2d.ScreenToWorldPoint( 
					  m_camera2dNGUI.WorldToScreenPoint(
							m_SlotReels[ reelIndex ].CachedTrans.position
						) );
	}

	protected void HideWinLines()
	{
		foreach ( LineRendererExt lineRenderer in m_WinLineRenderers ) {
			Destroy( lineRenderer.gameObject );
		}
		m_WinLineRenderers.Clear();
	}

	/// <summary>
	/// Manual stop of one reel: it picks the stop sound and effects like auto stop, then forces the
	/// reel into Stop so OnUpdate can count it.
	/// </summary>
	protected virtual void OnButtonStop( int reelIndex )
	{
		ReelAbstract reel = m_SlotReels[ reelIndex ];
		List<List<int>> bonusChanceLineColumnIdListList = GetBonusChanceLineColumnIdListList( reelIndex );
		List<List<int>> reachLineColumnIdListList 		= GetReachLineColumnIdListList( reelIndex );
		reel.SpinStop( GetStopSoundId( reelIndex, reachLineColumnIdListList ), 
					   reelIndex == 2 && bonusChanceLineColumnIdListList.Count > 0 );	// 停止演出
		EffectReelStop( reelIndex, bonusChanceLineColumnIdListList, reachLineColumnIdListList );
		reel.HideStopButton();
		reel.ChangeState( ReelAbstract.State.Stop );

		OnReelStop( reelIndex );
	}

	protected virtual void OnReelStop( int index ) {
		Singleton<SoundManager>.I.PlaySound( 32 );
	}

	// iOS / PC
	public override void HandleTouchEvent()
	{
		if(!CommonHandleTouchEvent()){
			return;
		}

		// Press and release are handled before the regular view check, so buttons still react
		// while that view is open.
		if ( Input.GetMouseButtonDown( 0 ) ) {
			OnMouseButtonDown();
		}
		if ( Input.GetMouseButtonUp( 0 ) ) {
			OnMouseButtonUp();
		}
		if ( IsRegularView() ) {
			SlotRegularView.HandleTouchEvent();
			return;
		}
	}

	// PC Only
	protected virtual void OnMouseButtonDown() {
		// NGUI ボタン検知
		if ( Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_camera2dNGUI_Overwrap ) ) {
			return;
		}
		if ( IsRegularView() ) {
			return;
		}
		if ( Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_camera2dNGUI) ) {
			return;
		}
	}

	protected virtual void OnMouseButtonUp()
	{
		Button hitButton = Singleton<ButtonManager>.I.hitButton;
		if(hitButton != null) {
			// Only the part of the button name before the first underscore chooses the action.
			string[] buttonNames = hitButton.btnName.Split('_');

			switch ( buttonNames[0] )
			{
			case "GoToExchange":
				long chip = m_GamePlayer.Chip;
				simpleExchangePopup.Open(chip);
				break;
			case "Spin": {	// スピン
				// The spin button also stops auto spin: when not spinnable it shows the stop
				// particle, disables the stop button and turns auto spin off.
				if ( IsSpinable ) {
					Spin();
					m_SpinButtonParticle.SetActive( true );
				} else {
					m_StopButtonParticle.SetActive( true );
					EnableButton( m_StopButton, false );
					AutoSpinChange( false );
				}
				break;
			}
			case "AutoSpin":	// 変更
				AutoSpinChange( ! m_isAutoSpin );
				break;

			case "BtnChipBet":	// ベットチップ変更
				if ( IsSpinable ) {
					// Cycles to the next bet choice, wrapping to the first after the last, then
					// updates the labels, jackpot level and rate panel for that bet.
					m_BetChips = m_betChipList[ NextBetChipsIndex ];
					UpdateBetLineText( m_BetChips );
					UpdateJackpotLevel( isAnim: true );
					gameRankingView.ChangeRatePanel( m_RatePanelSprite[ CurrentBetChipsIndex ] );
				}
				break;
			case "BtnChipLine":	// ライン数変更
				if ( IsSpinable ) {
					// Line count cycles from 1 to MaxLineCount and back to 1 (with 9 lines, 9
					// becomes 1); all active lines are then drawn without effects as a preview.
					m_LineChips++;
					if ( MaxLineCount < m_LineChips ) {
						m_LineChips = 1;
					}
					ClearEffects();
					for ( int i = 0; i < m_LineChips; i++ ) {
						ShowWinLine( i, useEffect:false );
					}
					UpdateBetLineText( 0L, m_LineChips );
				}
				break;
			case "Player":	// プレイヤー
				if ( ! m_isSlotTutorial ) {
					NGUIGamePlayerBase player = hitButton.GetComponentInParent<NGUIGamePlayerBase>();
					if ( player != null ) {
						OnTouchPlayer( player );
					}
				}
				break;
			case "Ranking":
				if(!IsOpenRankingPanel()) {
					gameRankingView.ShowPanel();
				}
				break;
			}
		}
	}

	private void OnTouchPlayer( NGUIGamePlayerBase player )
	{
	}

	/// <summary>
	/// A zero or negative argument keeps the current bet or line count; the total label always
	/// shows bet times lines, for example 50 × 9 = 450.
	/// </summary>
	protected virtual void UpdateBetLineText( long bet = 0L, int line = 0 )
	{
		if ( 0L < bet ) {
			m_BetChips = bet;
		}
		m_BetChipsLabel.text = m_BetChips.ToString();

		if ( 0 < line ) {
			m_LineChips		= line;
		}
		m_LineChipsLabel.text = m_LineChips.ToString();

		m_TotalChipsLabel.text = TotalBet.ToString();
	}

	protected virtual void UpdateJackpotLevel( bool isAnim = false )
	{
	}

	/// <summary>
	/// The auto button particle shows while auto spin is on; the button's icon and mask follow, but
	/// its collider is left alone so it can still be pressed to turn auto spin off.
	/// </summary>
	protected virtual void AutoSpinChange( bool isAutoSpin )
	{
		m_isAutoSpin = isAutoSpin;
		m_AutoButtonParticle.SetActive( m_isAutoSpin );
		EnableButton( m_AutoButton, ! m_isAutoSpin, false );
	}

	protected virtual void AutoSpinDarkChange( bool isDark )
	{
		m_AutoButtonDark.SetActive( isDark );
		m_AutoButton.collider.enabled = ! isDark;
	}


	//
	// コントローラ内のヘルパーメソッド
	//

	// positionList は配置済みのため、参照専用
	protected List<int> GetWinLinePositions( int reelIndex ) 
	{
		List<int> positionList = new List<int>();
		if ( m_Result.slotWinLines != null ) {
			foreach ( SlotWinLine winLine in m_Result.slotWinLines ) {
				if ( winLine.winCount <=reelIndex ) {
					continue;
				}

				List<int> lines = m_slotLines[ winLine.lineIndex ];
				positionList.Add( lines[ reelIndex ] );
			}
		}
		return positionList;
	}

	private Dictionary<GameObject, UI2DSprite> m_cachedButtons = new Dictionary<GameObject, UI2DSprite>();
	private Dictionary<GameObject, UI2DSprite> m_cachedButtonsIcon = new Dictionary<GameObject, UI2DSprite>();
	/// <summary>
	/// The "Icon" and "MaskImage" child lookups are cached per button, misses included, so Find
	/// runs once per button. Enabled shows the icon and hides the mask; disabled does the reverse.
	/// </summary>
	protected void EnableButton( GameObject button, bool enable, bool withCollider = true )
	{
		UI2DSprite maskImage = null;

		UI2DSprite buttonIcon = null;
		// アイコン操作
		if ( !m_cachedButtonsIcon.TryGetValue( button, out buttonIcon ) ) {
			Transform icon = button.transform.Find( "Icon" );
			if ( icon != null ) {
				buttonIcon = icon.GetComponent<UI2DSprite>();
			}
			m_cachedButtonsIcon[ button ] = buttonIcon;
		}
		if ( buttonIcon != null ) {
			buttonIcon.enabled = enable;
		}
		
		if ( !m_cachedButtons.TryGetValue( button, out maskImage ) ){
			Transform transform = button.transform.Find( "MaskImage" );
			if ( transform != null ) {
				maskImage = transform.GetComponent<UI2DSprite>();
			}
			m_cachedButtons[ button ] = maskImage;
		}
		if ( maskImage != null ) {
			maskImage.enabled = !enable;
		}

		if ( withCollider ) {
			button.collider.enabled = enable;
		}
	}

	// 演出をリセット
	protected void ResetReelEffect()
	{
		// リールの点滅演出を解除してマスク解除
		foreach( ReelAbstract reel in m_SlotReels ) {
			reel.HideMask();
			reel.ResetSymbolBlink();
			reel.SymbolPushToBack();
		}

		StopEffectReach();
	}

	// リールの上にマスクする
	protected void ActiveReelMasks()
	{
		foreach( ReelAbstract reel in m_SlotReels ) {
			reel.ShowMask();
		}
	}

	//
	// Online系
	//
	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		return null;
	}

	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		return null;
	}

	public override Vector3 GetOnlineCommuChipOffset()
	{
		return new Vector3( 0.0f, 0.0f, 0.0f );
	}

	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		return null;
	}

	/// <summary>
	/// Auto spin is turned off and effects are hidden before leaving, so no new spin starts during
	/// the exit.
	/// </summary>
	protected override void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null)
	{
		AutoSpinChange(false);
		m_EffectMapping.HideAll();
		base.BackToCasino(isShowResult, roomOutType, customMessage);
	}

	protected override void OnEscapeKey()
	{
		if ( ! m_isSlotTutorial ) {
			base.OnEscapeKey();
		}
	}

	/// <summary>
	/// Returns, for each active line, the rows on reels 0 to reelIndex when their symbols could
	/// still match. A non-wild symbol fails the line if any earlier non-wild symbol on it differs;
	/// wild symbols pass. For example A, Wild, A matches and A, B does not.
	/// </summary>
	protected List<List<int>> GetReachLineColumnIdListList( int reelIndex )
	{
		List<List<int>> ret = new List<List<int>>();

		for( int line = 0; line < m_LineChips; line++ ) {
			bool match = false;
			List<int> lines = m_slotLines[line];
			List<int> columnIdList = new List<int>();
			List<int> symbolIdList = new List<int>();

			for( int column = 0; column <= reelIndex; column++ ) {
				ReelAbstract reel = m_SlotReels[column];
				int curLine = lines[column];
				int currentSymbolIndex = reel.GetSymbolId( curLine );

				if ( 0 < symbolIdList.Count ) {
					// ワイルドカードは判定をスキップ
					if ( ! reel.IsWildSymbol( currentSymbolIndex ) ) {
						if ( symbolIdList.Exists( delegate( int hoge ) {
										return currentSymbolIndex != hoge
												&& ! reel.IsWildSymbol( hoge );
									} ) ) {
							match = false;
							break;
						}
					}
				}

				// 全てがヒット
				match = true;
				columnIdList.Add( curLine );
				symbolIdList.Add( currentSymbolIndex );
			}
			if ( match ) {
				ret.Add( columnIdList );
			}
		}
		return ret;
	}

	protected void EffectReachLine( List<List<int>> reachLineColumnIdListList )
	{
		foreach ( List<int> reachLineColumnIdList in reachLineColumnIdListList ) {
			for( int i = 0; i < reachLineColumnIdList.Count; i++ ) {
				m_SlotReels[i].GetSymbolView( reachLineColumnIdList[i] ).EffectReach();
			}
		}
	}

	/// <summary>
	/// Returns, for each active line, the rows on reels 0 to reelIndex when every symbol there is
	/// the same chance symbol: jackpot chance in the bonus game, bonus chance otherwise. Any other
	/// symbol on the path rejects the line.
	/// </summary>
	protected List<List<int>> GetBonusChanceLineColumnIdListList( int reelIndex )
	{
		List<List<int>> ret = new List<List<int>>();

		for( int line = 0; line < m_LineChips; line++ ) {
			bool match = false;
			List<int> lines = m_slotLines[line];
			List<int> columnIdList = new List<int>();
			List<int> symbolIdList = new List<int>();

			for( int column = 0; column <= reelIndex; column++ ) {
				ReelAbstract reel = m_SlotReels[column];
				int curLine = lines[column];
				int currentSymbolIndex = reel.GetSymbolId( curLine );

				if ( ( IsBonus ? reel.IsJackpotChanceSymbol( currentSymbolIndex ) : reel.IsBonusChanceSymbol( currentSymbolIndex ) ) == true ){
					if ( 0 < symbolIdList.Count ) {
						if ( ! symbolIdList.Contains( currentSymbolIndex ) ) {
							match = false;
							break;
						}
					}

					// 全てがヒット
					match = true;
					columnIdList.Add( curLine );
					symbolIdList.Add( currentSymbolIndex );
				} else {
					match = false;
					break;
				}
			}
			if ( match ) {
				ret.Add( columnIdList );
			}
		}
		return ret;
	}

	/// <summary>
	/// Picks a stop sound by reel and by what the reach lines show on this reel. In the base game
	/// reel 0 plays the bonus sound only when a bonus reach already runs through reel 1; cases that
	/// match no branch use the default stop sound.
	/// </summary>
	protected virtual int GetStopSoundId( int reelIndex, List<List<int>> reachLineColumnIdListList )
	{
		// リーチ目チェック
		bool preReach = false;
		if ( ! IsBonus ) {
			if ( reelIndex == 0 ) {
				// A reach through reel 1 is checked here before reel 1 stops, which relies on the
				// stop positions set in OnSpinResponse.
				List<int> symbolIdList = GetReachLineColumnIdListList(reelIndex + 1).Select(list=>list[reelIndex]).Select(columnId=>m_SlotReels[ reelIndex ].GetSymbolId( columnId )).ToList();
				preReach = m_SlotReels[ reelIndex ].IsBonusChanceSymbol( symbolIdList );
			}
		}

		List<int> symbolIdList1 = reachLineColumnIdListList.Select(list=>list[reelIndex]).Select(columnId=>m_SlotReels[ reelIndex ].GetSymbolId( columnId )).ToList();
		if ( IsBonus && m_SlotReels[ reelIndex ].IsJackpotChanceSymbol( symbolIdList1 ) ) {	// jack_pot_changeが出揃ったら、 jack_pot演出
			// jack_pot演出 
			if ( reelIndex == 0 ) {
				return _GetSeId( SeTypeStopReel1Jp );
			} else if ( reelIndex == 1 ) {
				return _GetSeId( SeTypeStopReel2Jp );
			} else {
				return _GetSeId( SeTypeStopReel3Jp );
			}
		} else if( ( !IsBonus && m_SlotReels[ reelIndex ].IsBonusChanceSymbol( symbolIdList1 ) ) ) {
			if ( reelIndex == 0 ) {
				if ( preReach ) {
					return _GetSeId( SeTypeStopReel1Bonus );
				}
			} else if ( reelIndex == 1 ) {
				return _GetSeId( SeTypeStopReel2Bonus );
			} else {
				return _GetSeId( SeTypeStopReel3Bonus );
			}
		} else if ( IsBonus || m_SlotReels[ reelIndex ].IsNormalSymbol( symbolIdList1 ) || m_SlotReels[ reelIndex ].IsWildSymbol( symbolIdList1 ) ) {
			if ( reelIndex == 0 ) {
				if ( IsBonus ) {
					return _GetSeId( SeTypeStopReel1Normal );
				}
			} else if ( reelIndex == 1 ) {
				return _GetSeId( SeTypeStopReel2Normal );
			} else {
				return _GetSeId( SeTypeStopReel3Normal );
			}
		}

		return _GetSeId( SeTypeStopDefault );
	}

	/// <summary>
	/// Reel 0 highlights only bonus-chance symbols; later reels highlight every symbol on the reach
	/// lines. During a blackout notice the stopping reel's symbols move back and its chance symbols
	/// come to the front.
	/// </summary>
	protected void EffectReelStop( int reelIndex, List<List<int>> bonusChanceLineColumnIdListList, List<List<int>> reachLineColumnIdListList )
	{
		ReelAbstract reel = m_SlotReels[ reelIndex ];
		if ( reelIndex == 0 ) {
			foreach ( List<int> reachLineColumnIdList in bonusChanceLineColumnIdListList ) {
				reel.GetSymbolView( reachLineColumnIdList[reelIndex] ).EffectReach();
			}
		} else {
			EffectReachLine( reachLineColumnIdListList );
		}

		if ( m_noticeEffectType == NoticeEffectType.BLACK_OUT ) {
			reel.SymbolPushToBack();
			foreach ( List<int> bonusChanceLineColumnIdList in bonusChanceLineColumnIdListList ) {
				if ( reelIndex < bonusChanceLineColumnIdList.Count ) {
					int symbolColumnId = bonusChanceLineColumnIdList[reelIndex];
					if ( 0 <= reelIndex ) {
						reel.SymbolBringToFront( symbolColumnId );
						ShowNoticeBlackOut( reelIndex );
					}
				}
			}
		}
	}

	/// <summary>
	/// False here; a bonus game subclass makes the chance checks look for jackpot-chance symbols
	/// instead of bonus-chance symbols.
	/// </summary>
	protected virtual bool IsBonus { get { return false; } }

	protected void ShowReelBlackout( int reelIndex ) 
	{
		ReelAbstract reel = m_SlotReels[ reelIndex ];
		reel.ShowMask();
	}

	protected virtual void ShowNoticeBlackOut( int reelIndex )
	{
	}
	
	protected virtual void HideNoticeBlackOut()
	{
	}

	#region base
	/// <summary>
	/// Cycle order: Stop, PreSpin on request, SpinStart after the response, SpinOrder, SpinStop
	/// until every reel stops, SpinStopping to show the result, Regular while a regular game runs,
	/// then SpinResult and back to Stop or TutorialWait.
	/// </summary>
	public enum SpinState {
		Stop            = 0,
		PreSpin         = 1,
		SpinStart       = 2,
		SpinOrder       = 3,
		SpinStop        = 4,
		SpinStopping    = 5,
		SpinResult      = 6,
		Regular         = 7,
		TutorialWait	= 8,
	};

	/// <summary>
	/// Values are keys for effect prefabs and alternate bundle prefabs; PlayEffectReach reaches
	/// Reach_Reel1 and Reach_Reel2 through the numbers 13 and 14.
	/// </summary>
	public enum EffectType{
		Win					 = 0,
		Notice				 = 1,
		Bonus				 = 2,
		BonusWin			 = 3,
		RegularBonus		 = 4,
		BigBonus			 = 5,
		jack_pot_chance		 = 6,
		jack_pot			 = 7,
		WakuEffect			 = 8,
		YumeMoya			 = 9,
		RunChara			 = 10,
		Confirmed_Spin		 = 11,	// 確定出現
		Confirmed_BigBonus	 = 12,	// 確定出現
		Reach_Reel1		 = 13,	// REACHリール①
		Reach_Reel2		 = 14,	// REACHリール②
		Sky1				 = 100,
		Sky2				 = 101,
		Sky3				 = 102,
		Background3D_1       = 200,
		Background3D_2       = 201,
		Background3D_3       = 202,
		Background3D_4       = 203,
		Background3D_5       = 204,
		Background3D_6       = 205,
		Background3D_7       = 206,

		Background2D_1       = 300,
		Background2D_2       = 301,
		Background2D_3       = 302,
		Background2D_4       = 303,
		Background2D_5       = 304,
		Background2D_6       = 305,
		Background2D_7       = 306,
		Background2D_8       = 307,

		Forground2D_1        = 400,
		Forground2D_2        = 401,
		Forground2D_3        = 402,
		Forground2D_4        = 403,
		Forground2D_5        = 404,
		Forground2D_6        = 405,
		Forground2D_7        = 406,


		Forground3D_1        = 500,
	}


	#endregion

	public override void OnDisconnected()
	{

	}

	public override void OnErrorOccured(Exception ex)
	{

	}

	/// <summary>
	/// Both effect mappings are disposed before the base final step; they are null when OnInit did
	/// not run.
	/// </summary>
	public override void OnFinal()
	{
		if (m_EffectMapping != null) {
			m_EffectMapping.Dispose();
		}

		if (m_SymbolEffectMapping != null) {
			m_SymbolEffectMapping.Dispose();
		}

		base.OnFinal();
	}
	public override void OnPlayers()
	{
	}

	public override void OnInPlayer(OnlinePlayer player)
	{
	}

	public override void OnOutPlayer(OnlinePlayer player)
	{
	}
	//
	// 系統
	//

	protected override void OnDestroy()
	{
		if ( m_SlotRegularViewPrefab != null ) {
			m_SlotRegularViewPrefab = null;
		}

		if ( m_RatePanelSprite != null ) {
			m_RatePanelSprite.Clear();
		}

		base.OnDestroy();
	}

	[Serializable]
	protected class EffectPrefab : GameObjectPrefab<EffectType> {}

	// リーチ演出
	private List<GameObject>	m_ReachEffects = new List<GameObject>();

	// リーチ演出起動
	// Reel1 => reelIndex => 1, Reel2 => reelIndex => 2 なので注意
	protected virtual void PlayEffectReach( int reelIndex )
	{
		if ( 2 <= reelIndex ) {
			return;
		}
		EffectType type = ( EffectType )( reelIndex == 0 ? SeTypeStopReel2Bonus : SeTypeStopReel3Bonus );

		AlterBundlePrefab abp = getAlterBundlePrefab( ( int )type );
		if ( abp == null ) {
			return;
		}

		m_EffectMapping.LoadAsync( type, delegate(GameObject obj) {
			if ( abp.soundId != 0 ) {
				Singleton<SoundManager>.I.PlaySound( abp.soundId );
			}
			Util.RefreshShader( obj );
			m_ReachEffects.Add( obj );
		},
		m_EffectMapping.GetDefaultParent( type ), layer : LayerMask.NameToLayer( "Default" ) );
	}

	// リーチ演出停止
	protected virtual void StopEffectReach()
	{
		// Destroys every reach effect loaded so far, skipping entries already gone, and empties
		// the list; effects that finish loading later are not covered.
		if ( m_ReachEffects.Count == 0 ) {
			return;
		}
		for ( int i = 0; i < m_ReachEffects.Count; ++i ) {
			if ( m_ReachEffects[i] != null ) {
				Destroy( m_ReachEffects[i] );
			}
		}
		m_ReachEffects.Clear();
	}

	protected override void setPinActionDisable()
	{
		m_pinActionDisable = true;
	}
}
