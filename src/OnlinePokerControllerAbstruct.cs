/*
 * Runs an online poker table for up to five seats, with seat numbers turned into screen slots
 * counted from the local player, who is always slot 0. Each seat keeps its bet, action and cards
 * in a PokerPlayer object, next to a view that shows them. Server messages and join or leave
 * callbacks become Scene objects in one queue. PlayScene starts a scene only when none is running,
 * and every scene must end by calling EndScene, which starts the next one or calls ShowUI once the
 * queue is empty. Button taps reach HandleButtonEvent, which sends bet actions over the WebSocket.
 * Derived classes supply the all-in BGM, ShowUI, the entry state and the buttons of their own
 * hand.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// オンラインポーカーのController親クラス
/// </summary>
public abstract class OnlinePokerControllerAbstruct : OnlineGameControllerAbstruct
{
	/// <summary>
	/// Depth used for other players' all-in cutins at slots 1 and 4 and for the default slot; slots
	/// 2 and 3 use a position whose z is 0.
	/// </summary>
	private const float									AllInOtherCutinPosZ					= -100f;

	/// <summary>
	/// The list and the map below hold the same PokerPlayer objects. AddPokerPlayer adds to both
	/// and SceneOutPlayer removes from both, so they stay in step; UpdateTotalBet sums the list.
	/// </summary>
	[SerializeField]
	protected List<PokerPlayer>							m_pokerPlayers			= new List<PokerPlayer>();
	protected Dictionary<int, PokerPlayer>				m_pokerPlayerMap		= new Dictionary<int, PokerPlayer>();
	/// <summary>
	/// Seat number whose turn it is. NextCoroutine sets it, and Fold, RaiseOk and the result reset
	/// it to 0, so a second tap on a bet button is ignored.
	/// </summary>
	[SerializeField]
	protected int										m_activeNum							;
	/// <summary>
	/// The local player's current bet as shown on screen. SetBet compares against it, so setting
	/// the same value again does nothing.
	/// </summary>
	[SerializeField]
	protected long										m_bet								;
	/// <summary>
	/// Smallest bet, read from the "in" message. It also sets the step of the raise slider and the
	/// RaiseUp and RaiseDown buttons, and it is used as a divisor in the raise maths.
	/// </summary>
	[SerializeField]
	protected long										m_minBet							;
	/// <summary>
	/// Upper limit of chips brought to the table; GetAddChip tops the table chips up towards it.
	/// </summary>
	[SerializeField]
	protected long										m_maxChip							;
	/// <summary>
	/// Highest bet seen in the current hand. UpdateBet only ever raises it, and StartHandCoroutine
	/// resets it to 0 before the new bets are parsed.
	/// </summary>
	[SerializeField]
	protected long										m_bestBet							;
	/// <summary>
	/// Amount to add on top of the local player's current bet, chosen with the slider or the raise
	/// buttons.
	/// </summary>
	[SerializeField]
	protected long										m_raiseBet							;

	/// <summary>
	/// These five parents are handed to the online chat view by GetOnlineChatViewParam.
	/// </summary>
	[SerializeField]
	private Transform									m_effectButtonParent				;
	[SerializeField]
	private Transform									m_effectChatParent					;
	[SerializeField]
	private Transform									m_effectCrapParent					;
	[SerializeField]
	private Transform									m_effectPresentParent				;
	[SerializeField]
	private Transform									m_effectHappyParent					;

	/// <summary>
	/// Value of Time.realtimeSinceStartup at which the current turn's time runs out; ParseTs sets
	/// it.
	/// </summary>
	[SerializeField]
	private float										m_remainingEndTime					;

	[SerializeField]
	protected Transform									m_trans2dNGUI						;
	[SerializeField]
	protected Camera									m_cam2dNGUI							;
	[SerializeField]
	protected Transform									m_transEffect						;
	[SerializeField]
	protected Transform									m_transOverlay						;

	/// <summary>
	/// Built in OnInit from m_effectPrefabs and disposed in OnDestroy. Every effect, cutin and
	/// flying chip is instantiated through it.
	/// </summary>
	protected GameObjectMapping<OnlinePokerEffectType, EffectPrefab> m_effectMapping			;
	[SerializeField]
	protected List<EffectPrefab>						m_effectPrefabs						;

	/// <summary>
	/// The local seat's UI. Its Chip value is the spendable amount in all raise and all-in
	/// calculations.
	/// </summary>
	[SerializeField]
	protected UIGamePlayerBase							m_myPlayer							;
	[SerializeField]
	protected GameObject								m_objMyCharaMask					;

	[SerializeField]
	private Transform									m_timeGaugeParent					;
	/// <summary>
	/// Loaded from resources in OnInit under m_timeGaugeParent.
	/// </summary>
	private NGUITimeGauge								m_myTimeGauge						;

	/// <summary>
	/// On-screen and off-screen local positions between which the bet UI slides.
	/// </summary>
	protected readonly Vector3							BetUIShowPos						= new Vector3(240, 12, -200);
	protected readonly Vector3							BetUIHidePos						= new Vector3(1080, 12, -200);

	/// <summary>
	/// Card design; "trump" in the alter bundle info can replace it.
	/// </summary>
	protected NGUITrumpView.Design						m_trumpViewDesign					= NGUITrumpView.Design.Pop;

	/// <summary>
	/// Type of the local action effect on screen, or None when hidden. ShowMyActionEffect skips
	/// rebuilding when the type is unchanged.
	/// </summary>
	protected OnlinePokerEffectType						m_myActionEffectType				;
	private GameObject									m_objMyAction						;
	[SerializeField]
	private Transform									m_transMyAction						;
	[SerializeField]
	protected Transform									m_tranMyHand						;

	[SerializeField]
	protected Transform									m_transObjBet						;
	[SerializeField]
	protected UILabel									m_betText							;
	[SerializeField]
	protected Transform									m_transMyChip						;

	[SerializeField]
	protected List<Transform>							m_transTrumps						;

	[SerializeField]
	private List<Transform>								m_transEffects						;

	/// <summary>
	/// Seat number to view, built by ParseIn from the slot map below. The slot map is keyed 1 to 4
	/// and is filled once in OnInit.
	/// </summary>
	protected Dictionary<int, OnlinePokerPlayerView>	m_playerViewMap			= new Dictionary<int, OnlinePokerPlayerView>();
	protected Dictionary<int, OnlinePokerPlayerView>	m_indexToPlayerViewMap	= new Dictionary<int, OnlinePokerPlayerView>();

	[SerializeField]
	protected UILabel									m_totalBetText						;
	[SerializeField]
	protected Transform									m_transObjChip						;

	[SerializeField]
	protected GameObject								m_betUI								;
	[SerializeField]
	protected Transform									m_transRaiseSlider					;
	[SerializeField]
	protected UILabel									m_raiseSliderText					;
	[SerializeField]
	protected UILabel									m_raiseBetText						;
	/// <summary>
	/// Slider state. The min and max X are 0 until ShowBetUI first sets them 150 either side of the
	/// slider's resting x; the unit is the slider width of one minimum bet.
	/// </summary>
	protected bool										m_raiseSiding						;
	protected long										m_beforeRaiseBet					;
	protected bool										m_isBetted							;
	protected float										m_minRaiseSliderX					;
	protected float										m_maxRaiseSliderX					;
	protected float										m_raiseSliderUnit					;
	[SerializeField]
	private List<BoxCollider>							m_betButtonColliders				;
	private bool										m_isShowBetUI						;

	/// <summary>
	/// One hidden, pre-made instance per effect type, made by InitEffect and replayed by
	/// ShowEffect.
	/// </summary>
	protected Dictionary<OnlinePokerEffectType, Transform>	m_objEffectMap					= new Dictionary<OnlinePokerEffectType, Transform>();

	[SerializeField]
	private List<HandInfo>								m_handInfos							= new List<HandInfo>();
	/// <summary>
	/// Hand id to effect type, filled from m_handInfos in OnInit; Dictionary.Add throws if two rows
	/// share a hand id.
	/// </summary>
	private Dictionary<int, OnlinePokerEffectType>		m_effectTypeHandMap					= new Dictionary<int, OnlinePokerEffectType>();
	/// <summary>
	/// Hand-name effects placed over the cards at the showdown, destroyed by Clear.
	/// </summary>
	protected List<Transform>							m_objHands							= new List<Transform>();
											 
	[SerializeField]
	protected bool										m_isProUI							;
	[SerializeField]
	protected BoxCollider								m_btnSwitchUICollider				;

	[SerializeField]
	protected SpriteRendererHelper						m_bgSpriteRendererHelper			;

	/// <summary>
	/// True while a queued scene runs; PlayScene starts nothing while it is set.
	/// </summary>
	protected bool	m_isPlayingScene;
	private GameWaiting									m_gameWaiting						;
	[SerializeField]
	private Transform									m_parentWaiting						;
	/// <summary>
	/// Scenes waiting to run, in arrival order.
	/// </summary>
	private Queue<Scene> m_sceneQueue = new Queue<Scene>();

	/// <summary>
	/// Cutins are placed 200 units toward the camera so they draw over the table.
	/// </summary>
	private static Vector3 CutinPos = Vector3.back * 200f;

	protected bool isShowBetUI { get { return m_isShowBetUI; } }

	/// <summary>
	/// Consecutive wins per seat number, counted only in friend rooms and rebuilt by each result.
	/// </summary>
	protected Dictionary<int, int>	m_winStreakCounts			= new Dictionary<int, int>();

	//背景アセットバンドル名(指定されていない場合はデフォルトを使用)
	protected AssetBundleLabel m_bgAssetBundleLabelDefault = AssetBundleLabel.Sprites__OnlineDrawPokerV41__Bg;
	protected string m_bgAssetBundleNameDefault = "BG_drawpoker";

	//フレンド戦背景アセットバンドル名(指定されていない場合はデフォルトを使用)
	protected AssetBundleLabel m_bgAssetBundleLabelFriend = AssetBundleLabel.Sprites__OnlineDrawPokerV41__Friend;
	protected string m_bgAssetBundleNameFriend = "BG_drawpoker_friend";

	/// <summary>
	/// Players who joined while their seat's view was still in a hand; Clear seats them when the
	/// next hand starts.
	/// </summary>
	protected List<OnlinePlayer>	m_waitingPlayers	= new List<OnlinePlayer>();

	/// <summary>
	/// Background music played when the local player's all-in effect appears.
	/// </summary>
	protected abstract BgmId GetAllInBgmId();

	protected override OnlineChatView.Param GetOnlineChatViewParam()
	{
		return new OnlineChatView.Param(m_cam2dNGUI, GetDepthPriorityPanel(DepthPriority.High),
										m_effectButtonParent, m_effectChatParent, m_effectCrapParent, m_effectPresentParent, m_effectHappyParent);
	}


	/// <summary>
	/// 残り時間（秒）
	/// </summary>
	public float remainingTime
	{
		// Seconds until the turn deadline, never negative. With a deadline of 105.0 and a time of
		// 102.5 it returns 2.5; at 106.0 it returns 0.
		get {
			float nowTime = Time.realtimeSinceStartup;
			if (nowTime > m_remainingEndTime) { return 0; }
			return m_remainingEndTime - nowTime;
		}
	}

	/// <summary>
	/// Turns the bet buttons' hit boxes on or off, so taps only register while the bet UI is on
	/// screen.
	/// </summary>
	private void BetButtonColliderEnabled(bool enabled)
	{
		foreach (var collider in m_betButtonColliders)
		{
			collider.enabled = enabled;
		}
	}

 	/// <summary>
 	/// Derived classes return true while the local player is waiting to enter; OnSyncChip then
 	/// calls Enter again instead of only topping up.
 	/// </summary>
 	protected virtual bool IsStateEntry() { return false; }

	/// <summary>
	/// A "trump" value in the alter bundle info is cast to a card design and used for every card
	/// made later.
	/// </summary>
	protected override void _ParseAlterBundleInfo(Dictionary<string, object> dic)
	{
		base._ParseAlterBundleInfo(dic);

		object obj = null;
		if (dic.TryGetValue("trump", out obj))
		{
			m_trumpViewDesign = (NGUITrumpView.Design)Util.ConvertInt(obj);
		}
	}

	/// <summary>
	/// Sets up the effects, the four other-seat views, the hand map, the hidden bet UI and the time
	/// gauge, and queues the card sprites to load.
	/// </summary>
	public override void OnInit(object param)
	{
		base.OnInit(param);

		// The mapping must exist before the views are built, because each view gets
		// InstantiateEffect, which reads it.
		InitEffectMapping(ref m_effectMapping, m_effectPrefabs);
		m_effectMapping.AddDepthPriorityPanels(m_depthPriorityPanels);

		// プレイヤービュー初期化
		// 1~4上家~対面
		for(var i = 1 ; i < 5 ; i++)
		{
			// Instantiate
			var playerView = Util.InstantiateResource<OnlinePokerPlayerView>("Prefabs/Casino/PokerPlayer");
			// Slots 1 to 4 follow the local player around the table; m_transEffects needs at least
			// five entries, since slot i takes the position of entry i.
			playerView.transform.parent		= m_trans2dNGUI;
			playerView.transform.localScale = Vector3.one;

			// 座標
			var trans = m_transEffects[i];
			playerView.transform.localPosition = trans.localPosition;

			// Init
			playerView.Init(m_cam2dNGUI, m_transEffect, InstantiateEffect);
			playerView.SetEmpty();

			// Keyed by screen slot, not seat number; ParseIn links seat numbers to these views
			// once the local seat is known.
			m_indexToPlayerViewMap.Add(i, playerView);
		}

		// Each configured hand id gets the effect that ResultCoroutine shows over that hand's
		// cards.
		foreach (var handInfo in m_handInfos)
		{
			m_effectTypeHandMap.Add(handInfo.handId, handInfo.effectType);
		}

		// The bet display starts empty: text 0, chip icon off, buttons off, bet UI parked off
		// screen and the pot text hidden.
		m_betText.text = "0";
		m_transMyChip.gameObject.SetActive(false);

 		BetButtonColliderEnabled(false);
		m_betUI.transform.localPosition = BetUIHidePos;

		m_totalBetText.gameObject.SetActive(false);

		// タイムゲージ
		Util.GetResourceObject(ref m_myTimeGauge, "prefabs/casino/TimeGauge", m_timeGaugeParent, Vector3.zero);
		m_myTimeGauge.Init(m_uiType);

        UIPanel panel = m_myTimeGauge.GetComponent<UIPanel>();
        if( panel != null) UnityEngine.Object.Destroy(panel);
        m_myTimeGauge.transform.Initialize(null);

		m_myTimeGauge.Reset();

		simpleExchangePopup.gameObject.SetActive(false);

		// The cards' pictures
		AddLoadingAssetBundleLabels(new List<AssetBundleLabel> { AssetBundleLabel.Sprites__OnlineGame__Trumps });
	}

	/// <summary>
	/// The background loads only after the base class has finished loading.
	/// </summary>
	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);

		SetBackground();
	}

	/// <summary>
	/// Handed to each player view so the views can spawn effects through the shared mapping.
	/// </summary>
	protected GameObject InstantiateEffect(OnlinePokerEffectType effectType)
	{
		return m_effectMapping.Instantiate(effectType);
	}

	/// <summary>
	/// Creates one hidden instance per type, 200 units toward the camera, and stores it so
	/// ShowEffect can replay it.
	/// </summary>
	protected void InitEffect(OnlinePokerEffectType[] effectTypes)
	{
		foreach (var effectType in effectTypes)
		{
			var trans = m_effectMapping.Instantiate(effectType, m_transEffect).transform;
			trans.transform.localPosition = Vector3.back * 200;
			trans.gameObject.SetActive(false);
			m_objEffectMap[effectType] = trans;
		}
	}

	protected void ShowEffect(OnlinePokerEffectType effectType)
	{
		StartCoroutine(ShowEffectCoroutine(effectType));
	}

	/// <summary>
	/// Turning the object off and then on again one frame later makes Unity run its enable handlers
	/// again, which replays the effect. The effect type must have been set up by InitEffect, or the
	/// lookup throws.
	/// </summary>
	private IEnumerator ShowEffectCoroutine(OnlinePokerEffectType effectType)
	{
		var effect = m_objEffectMap[effectType];
		effect.gameObject.SetActive(false);

		yield return 0;

		effect.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns null for a hand id missing from m_handInfos; ResultCoroutine skips those.
	/// </summary>
	protected Transform InstantiateHandEffect(int handId)
	{
		if (!m_effectTypeHandMap.ContainsKey(handId)) { return null; }
		return m_effectMapping.Instantiate(m_effectTypeHandMap[handId]).transform;
	}

	/// <summary>
	/// Picks one background in priority order: an alter bundle "bg" entry, then the friend-room
	/// background when in a friend room, otherwise the default one. The sprite is applied when the
	/// asynchronous load finishes.
	/// </summary>
	protected void SetBackground()
	{
        AlterBundleSprite obj;
        if (m_alterBundleSpriteMap.TryGetValue("bg", out obj))
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(obj.label, obj.name, (sprite) => {
                m_bgSpriteRendererHelper.SetSprite(sprite);
            });
        }
        else

        //フレンド戦対応
        if (isFriendRoom)
        {
			// This if is the else branch of the "bg" check above, so friend rooms use their
			// background only when the alter bundle names none.
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(m_bgAssetBundleLabelFriend.ToString(), m_bgAssetBundleNameFriend, (sprite) => {
				m_bgSpriteRendererHelper.SetSprite(sprite);
			});
        }
        else
        {
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(m_bgAssetBundleLabelDefault.ToString(), m_bgAssetBundleNameDefault, (sprite) => {
				m_bgSpriteRendererHelper.SetSprite(sprite);
			});
        }
    }

	/// <summary>
	/// プレイヤー番号から画面に表示する座標のインデックスに変換
	/// 0:手前, 1~4:上家~
	/// </summary>
	protected int GetPlayerIndex(int number)
	{
		// Turns a seat number from 1 to 5 into a screen slot counted from the local seat. With
		// myNumber 3, seat 1 gives -2+5=3, seat 5 gives 2, and seat 3 gives 0.
		int index = number - myNumber;
		if (index < 0) { index += 5; }
		return index;
	}

	/// <summary>
	/// プレイヤー番号からトランプの座標取得
	/// </summary>
	/// <returns>The trump transform.</returns>
	/// <param name="number">Number.</param>
	protected Transform GetTrumpTransform(int number)
	{
		// m_transTrumps is indexed by screen slot, so slot 0 holds the local player's cards.
		return m_transTrumps[GetPlayerIndex(number)];
	}

	/// <summary>
	/// プレイヤー番号からエフェクトの座標取得(1~4)
	/// </summary>
	/// <returns>The effect transform.</returns>
	/// <param name="number">Number.</param>
	protected Transform GetEffectTransform(int number)
	{
		// Despite the 1~4 in the summary, seat myNumber maps to slot 0 and returns the first
		// entry.
		return m_transEffects[GetPlayerIndex(number)];
	}

	/// <summary>
	/// ポーカープレイヤーを登録
	/// 外部アセットが含まれている場合はリソース読み込みに時間がかかります
	/// </summary>
	protected void AddPokerPlayer(OnlinePlayer player, bool useEffect = false)
	{
		// 追加済みの場合は登録しない
		if (m_pokerPlayerMap.ContainsKey(player.number)) { return; }

		// ロジック初期化
		var pokerPlayer = new PokerPlayer(player.number);
		// Seats that are already registered return early, so joining twice adds nothing.
		m_pokerPlayers.Add(pokerPlayer);
		m_pokerPlayerMap.Add(player.number, pokerPlayer);

		// For another seat, ParseIn must already have linked the seat number to a view, or the map
		// lookup throws.
		if (player.number != myNumber)
		{
			// 表示部初期化
			var view = m_playerViewMap[player.number];
			view.SetPlayer(player);
			view.otherPlayer.ActiveCasinoGpPoint(Singleton<ServerDataManager>.I.IsWinRanking(gameId));
		}
		else
		{
			// プレイヤー（自身）初期化
			m_myPlayer.Init(player);
		}
	}

	/// <summary>
	/// Both chip setters act only on the local seat's UI.
	/// </summary>
	protected void SetChip(long chip)
	{
		m_myPlayer.SetChip(chip);
	}

	protected void AddChip(long addChip)
	{
        m_myPlayer.AddChip(addChip);
    }

	/// <summary>
	/// The local bubble is anchored just in front of the avatar with a bottom-left pivot; other
	/// seats use their bubble anchor, centred.
	/// </summary>
	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		// 自分の場合はアバター
		if (number == myNumber)
		{
			var pos = m_cam2dNGUI.WorldToScreenPoint(m_myPlayer.AvatarGo.transform.position + Vector3.forward * 50);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.BottomLeft);
		}
		var view = m_playerViewMap[number];
		Vector3 targetWorldPos = view.transFukidashi.position;
		Vector3 playerScreenPos = m_cam2dNGUI.WorldToScreenPoint(targetWorldPos);
		return new OnlineChatPosition(playerScreenPos, OnlineChatView.Pivot.Center);
	}

	/// <summary>
	/// Returns null for an empty seat, so no communication effect is placed there.
	/// </summary>
	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		// 自分の場合はアバター
		if (number == myNumber)
		{
			var pos = m_cam2dNGUI.WorldToScreenPoint(m_myPlayer.AvatarGo.transform.position);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.Center);
		}
		var view = m_playerViewMap[number];
		if (view.IsEmpty()) { return null; }
		Vector3 targetWorldPos = view.Avatar.transform.position;
		Vector3 playerScreenPos = m_cam2dNGUI.WorldToScreenPoint(targetWorldPos);
		return new OnlineChatPosition(playerScreenPos, OnlineChatView.Pivot.Center);
	}

	// チップオフセット
	public override Vector3 GetOnlineCommuChipOffset()
	{
		// Fixed offset for chips sent between players.
		return new Vector3(-45, -70, 0);
	}

	/// <summary>
	/// Clap stamps are nudged only at slots 0 and 1; the other slots use no offset.
	/// </summary>
	public override Vector3 GetOnlineCommuClapStampOffset(int toNumber)
	{
		var index = GetPlayerIndex(toNumber);
		if (index == 0) { return new Vector3(90, 10, 0); }
		if (index == 1) { return new Vector3(30, 0, 0); }
		return Vector3.zero;
	}

	/// <summary>
	/// The local player's thumbnail is on the avatar object; other seats give their view's avatar,
	/// or null if the seat has no view.
	/// </summary>
	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		// 自分の場合はアバター
		if (number == myNumber)
		{
			return m_myPlayer.AvatarGo.GetComponent<ModelThumbnailView>();
		}

		foreach (var pair in m_playerViewMap)
		{
			if (pair.Key == number) { return pair.Value.Avatar; }
		}

		return null;
	}

	protected override void OnTouchRankingPlayer(RankingPlayerBase rankingPlayer)
	{
		UserStatusPopupView.Show(UserStatusPopup.MODE.CASINO_GAME, rankingPlayer.Model.userId);
	}

	/// <summary>
	/// Every player already in the room is queued as a join scene with the effect flag off.
	/// </summary>
	public override void OnPlayers()
	{
		foreach (var player in players)
		{
            PlayScene(new SceneInPlayer(player));
		}
	}
	
	/// <summary>
	/// A newcomer whose seat view is still mid-hand waits in m_waitingPlayers until Clear;
	/// otherwise a join scene is queued with the effect flag on.
	/// </summary>
	public override void OnInPlayer(OnlinePlayer player)
	{

		OnlinePokerPlayerView view = null;
		if (m_playerViewMap.TryGetValue(player.number, out view) && view.isPlaying)
		{
			m_waitingPlayers.Add(player);
			return;
		}
		PlayScene(new SceneInPlayer(player, true));
	}

    public override void OnOutPlayer(OnlinePlayer player)
    {
        base.OnOutPlayer(player);

		// The loop breaks right after Remove, because changing the list while a foreach runs over
		// it would throw.
		foreach (var waitingPlayer in m_waitingPlayers)
		{
			if (waitingPlayer.number != player.number) { continue; }
			m_waitingPlayers.Remove(waitingPlayer);
			break;
		}
		// A leave scene is always queued, even for a player who was only waiting.
		PlayScene(new SceneOutPlayer(player.number));
    }

	// 入室情報
	protected void ParseIn(Dictionary<string, object> json)
	{
		// Reads the minimum bet, links seat numbers to views for every seat but the local one,
		// then reads the chip limit. With myNumber 2, seat 1 gets slot 4, seat 3 slot 1, seat 4
		// slot 2 and seat 5 slot 3.
		m_minBet = Util.ParseLong(json, "minBet");

		for (int number = 1; number <= 5; number++)
		{
			if (number == myNumber) { continue; }
			int index = GetPlayerIndex(number);
			m_playerViewMap[number] = m_indexToPlayerViewMap[index];
		}

		m_maxChip = Util.ParseLong(json, "maxChip");
	}

	// 残り時間
	protected void ParseTs(Dictionary<string, object> json)
	{
		// "ts" is seconds remaining, turned into a local deadline; a message without it keeps the
		// old deadline.
		object obj = null;
		if (!json.TryGetValue("ts", out obj)) { return; }

		int ts = Util.ConvertInt(obj);
		m_remainingEndTime = Time.realtimeSinceStartup + ts;
	}

	/// <summary>
	/// "pokerChips" maps seat-number strings to chip counts; keys that are not numbers are skipped.
	/// </summary>
	protected void ParsePokerChips(Dictionary<string, object> json)
	{
		object obj = null;
		if (!json.TryGetValue("pokerChips", out obj)) { return; }

		var dic = obj as Dictionary<string, object>;
		foreach (var pair in dic)
		{
			int number = 0;
			if (!int.TryParse(pair.Key, out number)) { continue; }
			long chip = Util.ConvertLong(pair.Value);
			UpdatePokerChip(number, chip);
		}
	}

	/// <summary>
	/// Shows a seat's table chips: the local seat through m_myPlayer, other seats through their
	/// view. Unlinked seats are ignored.
	/// </summary>
	protected void UpdatePokerChip(int number, long chip)
	{
		if (number == myNumber)
		{
			SetChip(chip);
		}
		else if (m_playerViewMap.ContainsKey(number))
		{
			m_playerViewMap[number].SetChip(chip);
		}
	}

	/// <summary>
	/// Writes a seat's bet to its PokerPlayer and to its display, and raises m_bestBet when the bet
	/// is larger. Unregistered seats are ignored.
	/// </summary>
	protected void UpdateBet(int number, long bet)
	{
		if (!m_pokerPlayerMap.ContainsKey(number)) { return; }

		// ロジックの更新
		m_pokerPlayerMap[number].bet = bet;

		// 画面の更新
		if (number == myNumber)
		{
			SetBet(bet);
		}
		else if (m_playerViewMap.ContainsKey(number))
		{
			m_playerViewMap[number].SetBet(bet);
		}

		if (bet > m_bestBet) { m_bestBet = bet; }
	}

	protected void ParseBet(Dictionary<string, object> json)
	{
		object obj = null;
		if (!json.TryGetValue("bet", out obj)) { return; }

		long bet = Util.ConvertLong(obj);
		// A message without "num" gives seat 0, which is never registered, so UpdateBet ignores
		// it.
		int number = Util.ParseInt(json, "num", 0);
		UpdateBet(number, bet);
	}

	/// <summary>
	/// Each key of "bets" goes through int.Parse, so every key must be a seat number or this
	/// throws.
	/// </summary>
	protected void ParseBets(Dictionary<string, object> json)
	{
		object obj = null;
		if (!json.TryGetValue("bets", out obj)) { return; }

		var dic = obj as Dictionary<string, object>;
		foreach (var pair in dic)
		{
			int number = int.Parse(pair.Key);
			int bet = Convert.ToInt32(pair.Value);
			UpdateBet(number, bet);
		}
	}

	/// <summary>
	/// Needs both "act" and "num"; the integer act is cast straight to the Action enum and stored
	/// only for registered seats.
	/// </summary>
	protected void ParseAct(Dictionary<string, object> json)
	{
		object obj = null;
		if (!json.TryGetValue("act", out obj)) { return; }
		var action = (PokerPlayer.Action)Util.ConvertInt(obj);

		if (!json.TryGetValue("num", out obj)) { return; }
		int number = Util.ConvertInt(obj);

		if (!m_pokerPlayerMap.ContainsKey(number)) { return; }
		m_pokerPlayerMap[number].action = action;
	}

	// シーン再生
	protected bool PlayScene(Scene scene = null)
	{
		if (scene != null) { m_sceneQueue.Enqueue(scene); }

		if (m_isPlayingScene) { return false; }
		if (m_sceneQueue.Count <= 0) { return false; }

		m_isPlayingScene = true;
		var nextScene = m_sceneQueue.Dequeue();
		nextScene.Play(this);
		return true;
	}

	/// <summary>
	/// Every scene must call this exactly once when it finishes, or the queue stalls. It clears the
	/// running flag, starts the next scene if any, and otherwise calls ShowUI.
	/// </summary>
	public void EndScene()
	{
		m_isPlayingScene = false;
		if (PlayScene()) { return; }

		ShowUI();
	}

	// タイム
	protected void ShowMyTimerGauge(float delay = 3)
	{
		if (m_myTimeGauge.enabled) { return; }
		float time = remainingTime - delay;
		m_myTimeGauge.gameObject.SetActive(true);
		m_myTimeGauge.StartTimer(time);
	}

	protected void ClearMyTimerGauge()
	{
		m_myTimeGauge.Reset();
	}

	// 自分のアクション演出
	protected void ShowMyActionEffect(PokerPlayer.Action action)
	{
		// Chooses the effect and which sub-object of the bubble to show; the pro UI uses index 1,
		// or 2 for Check. The sounds in the switch play even when the effect type is unchanged and
		// the method returns early below.
		var effectType = OnlinePokerEffectType.None;
		int activeIndex = 0;
		switch (action)
		{
		case PokerPlayer.Action.Check:
			effectType = OnlinePokerEffectType.Call;
			activeIndex = m_isProUI ? 2 : 0;
			break;
		case PokerPlayer.Action.Call:
			effectType = OnlinePokerEffectType.Call;
			activeIndex = m_isProUI ? 1 : 0;
			Singleton<SoundManager>.I.PlaySound( 1 , false, false, 1.0f);
			break;
		case PokerPlayer.Action.Raise:
			effectType = OnlinePokerEffectType.Raise;
			activeIndex = m_isProUI ? 1 : 0;
			Singleton<SoundManager>.I.PlaySound( 57 , false, false, 1.0f);
			break;
		case PokerPlayer.Action.Fold:
			effectType = OnlinePokerEffectType.Fold;
			activeIndex = m_isProUI ? 1 : 0;
			break;
		case PokerPlayer.Action.AllIn:
			effectType = OnlinePokerEffectType.AllIn;
			activeIndex = m_isProUI ? 1 : 0;
			Singleton<SoundManager>.I.PlaySound( 57 , false, false, 1.0f);
			break;
		}

		// The same effect already on screen is left as it is.
		if (effectType == m_myActionEffectType) { return; }

		HideMyActionEffect();

		m_myActionEffectType = effectType;
		m_objMyAction = m_effectMapping.Instantiate(effectType, m_transEffect, Vector3.one, Vector3.zero);
		m_objMyAction.SetActive(false);
		m_objMyAction.transform.parent = m_transEffect;
		m_objMyAction.transform.localScale = Vector3.one;

		// The anchor's world position is converted into the local space of the 2D root, then moved
		// 52.7 down and 220 toward the camera for every type but Thinking.
		var pos = m_trans2dNGUI.InverseTransformPoint(m_transMyAction.position);
		if (effectType != OnlinePokerEffectType.Thinking)
		{
			pos += new Vector3(0, -52.7f, -220);
		}
		m_objMyAction.transform.localPosition = pos;

		var fukidashi = m_objMyAction.GetComponent<FukidashiEffect>();
		if (fukidashi != null) { fukidashi.ActiveObject(activeIndex); }

		m_objMyAction.SetActive(true);
		Singleton<SoundManager>.I.PlaySound( 4 , false, false, 1.0f);

		// An all-in also switches to the game's all-in BGM.
		if (effectType == OnlinePokerEffectType.AllIn)
		{
			Singleton<SoundManager>.I.PlayBgm(GetAllInBgmId(), false, 1.8f);
		}
	}

	/// <summary>
	/// Destroys the current action effect and resets the type, so the next ShowMyActionEffect
	/// always builds a new one.
	/// </summary>
	protected void HideMyActionEffect()
	{
		if (m_objMyAction != null)
		{
			UnityEngine.Object.Destroy(m_objMyAction);
			m_objMyAction = null;
		}
		m_myActionEffectType = OnlinePokerEffectType.None;
	}

	/// <summary>
	/// A seat counts as playing once it is registered and has a bet above zero.
	/// </summary>
	protected bool IsPlaying(int num)
	{
		PokerPlayer player = null;
		if (!m_pokerPlayerMap.TryGetValue(num, out player)) { return false; }
		return player.bet > 0;
	}

	/// <summary>
	/// Runs when the scene queue empties; derived classes show their controls here.
	/// </summary>
	protected virtual void ShowUI()
	{
	}

	// 待機表示
	protected bool IsActiveWaiting()
	{
		// Relies on Unity's null check, which also treats a destroyed object as null.
		return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
	}

	/// <summary>
	/// While the waiting screen is up, only its message changes. Otherwise the prefab is loaded
	/// under m_parentWaiting, shown, and the shout and UI-switch buttons are turned off until
	/// HideWaiting.
	/// </summary>
	protected void ShowWaiting(string messageKey)
	{
		if (IsActiveWaiting())
		{
			m_gameWaiting.SetMessageKey(messageKey);
			return;
		}

		Util.GetResourceObject(ref m_gameWaiting, "Prefabs/Casino/Waiting", null);
		m_gameWaiting.transform.Initialize(m_parentWaiting);
		m_gameWaiting.SetMessageKey(messageKey);
		m_gameWaiting.Show();

		DeactivateShoutButton(true);
		if (m_btnSwitchUICollider != null) { m_btnSwitchUICollider.enabled = false; }
	}

	protected void HideWaiting()
	{
		if (m_gameWaiting != null)
		{
			// Destroy takes effect at the end of the frame. The buttons below are turned back on
			// even when no waiting screen existed.
			UnityEngine.Object.Destroy(m_gameWaiting.gameObject);
		}

		ActivateShoutButton();
		if (m_btnSwitchUICollider != null) { m_btnSwitchUICollider.enabled = true; }
	}

	/// <summary>
	/// Hook for derived classes to hide objects left over from a seat that has gone.
	/// </summary>
	protected virtual void DestoryPlayerObjects(int number)
	{
	}

    /// <summary>
    /// Waits one frame, registers the player, then ends the scene.
    /// </summary>
    public class SceneInPlayer : Scene
	{
		private OnlinePlayer m_player;
		private bool m_userEffect;

		public SceneInPlayer(OnlinePlayer player, bool useEffect = false)
		{
			m_player = player;
			m_userEffect = useEffect;
		}

		public void Play(OnlinePokerControllerAbstruct ctrl)
		{
			ctrl.StartCoroutine(SceneInPlayerCoroutine(ctrl));
		}

		private IEnumerator SceneInPlayerCoroutine(OnlinePokerControllerAbstruct ctrl)
		{
			yield return 0;

			ctrl.AddPokerPlayer(m_player, m_userEffect);

			ctrl.EndScene();
		}
	}

	/// <summary>
	/// Runs in the same call: it unregisters the seat, empties its view, drops its win streak,
	/// calls the cleanup hook and ends the scene. The seat-to-view link stays, so a later joiner on
	/// that seat reuses the view.
	/// </summary>
	private class SceneOutPlayer : Scene
	{
		private int m_number;

		public SceneOutPlayer(int number)
		{
			m_number = number;
		}

		public void Play(OnlinePokerControllerAbstruct ctrl)
		{
			// ロジック初期化
			if (ctrl.m_pokerPlayerMap.ContainsKey(m_number))
			{
				ctrl.m_pokerPlayers.Remove(ctrl.m_pokerPlayerMap[m_number]);
				ctrl.m_pokerPlayerMap.Remove(m_number);
			}

			// 表示部初期化
			if (ctrl.m_playerViewMap.ContainsKey(m_number))
			{
				// The view is emptied but stays in m_playerViewMap for the next player in this
				// seat.
				var view = ctrl.m_playerViewMap[m_number];
				view.SetEmpty();
			}

			if (ctrl.m_winStreakCounts.ContainsKey(m_number))
			{
				ctrl.m_winStreakCounts.Remove(m_number);
			}

			// 一方策としてクライアントの破棄予定のオブジェクトを隠す
			ctrl.DestoryPlayerObjects(m_number);
			ctrl.EndScene();
		}
	}


	/// <summary>
	/// カットイン再生
	/// </summary>
	protected IEnumerator ShowCutin(OnlinePokerEffectType effectType)
	{
		// Plays a cutin outside the scene queue. Without alter bundle data it stops before
		// OnPlayCutin, so OnPlayCutin and OnPlayCutinComplete are always called as a pair. The
		// object is destroyed after the same number of seconds that the coroutine waits.
		AlterBundlePrefab cutinInfo = null;
		if (!m_alterBundlePrefabMap.TryGetValue( (int)effectType, out cutinInfo)) yield break;			// アセットバンドルにデータがない場合、中断する

		OnPlayCutin();

		var objCutin = m_effectMapping.Instantiate(effectType, GetDepthPriorityPanel(DepthPriority.High).cachedTransform, Vector3.one, CutinPos);
		UnityEngine.Object.Destroy(objCutin, cutinInfo.second);

		if( cutinInfo.soundId > 0 ) Singleton<SoundManager>.I.PlaySound( cutinInfo.soundId , false, false, 1.0f);

		yield return new WaitForSeconds(cutinInfo.second);

		OnPlayCutinComplete();
	}

	/// <summary>
	/// Picks the left or right cutin, its position and a 10-degree tilt from the seat's screen
	/// slot. Slot 3, for example, gives the right variant, 140 up, tilted +10 degrees around z.
	/// Slot 0 keeps the default left variant at the centre.
	/// </summary>
	public void ShowCutinAllInOther(int number)
	{
		var index = GetPlayerIndex(number);
		var effectType = OnlinePokerEffectType.CutinAllInOtherLeft;
		var pos = new Vector3(0, 0, AllInOtherCutinPosZ);
		var rot = Quaternion.identity;
		switch (index)
		{
		case 1:
			effectType = OnlinePokerEffectType.CutinAllInOtherLeft;
			pos = new Vector3(0, 50, AllInOtherCutinPosZ);
			rot = Quaternion.Euler(Vector3.forward * 10);
			break;
		case 2:
			effectType = OnlinePokerEffectType.CutinAllInOtherLeft;
			pos = Vector3.up * 140;
			rot = Quaternion.Euler(-Vector3.forward * 10);
			break;
		case 3:
			effectType = OnlinePokerEffectType.CutinAllInOtherRight;
			pos = Vector3.up * 140;
			rot = Quaternion.Euler(Vector3.forward * 10);
			break;
		case 4:
			effectType = OnlinePokerEffectType.CutinAllInOtherRight;
			pos = new Vector3(0, 50, AllInOtherCutinPosZ);
			rot = Quaternion.Euler(-Vector3.forward * 10);
			break;
		}

		AlterBundlePrefab cutinInfo = null;
		// Without alter bundle data for the chosen type, nothing is shown.
		if (!m_alterBundlePrefabMap.TryGetValue((int)effectType, out cutinInfo))	return;																// アセットバンドルにデータがない場合、中断する

		var obj = m_effectMapping.Instantiate(effectType, GetDepthPriorityPanel(DepthPriority.High).cachedTransform, Vector3.one, pos, rot);
		// One child of the cutin is switched on at random; the whole object is destroyed after the
		// bundle's duration.
		Util.RandomActivateObject(obj);

		UnityEngine.Object.Destroy(obj, cutinInfo.second);

		if( cutinInfo.soundId > 0 ) Singleton<SoundManager>.I.PlaySound( cutinInfo.soundId , false, false, 1.0f);
	}

	/// <summary>
	/// Queued version of ShowCutin. It ends the scene at once when there is no bundle data;
	/// otherwise the coroutine ends it after the cutin's duration.
	/// </summary>
	public class SceneCutin : Scene
	{
		private OnlinePokerEffectType m_effectType;

		public SceneCutin(OnlinePokerEffectType effectType )
		{
			m_effectType = effectType;
		}

		public void Play(OnlinePokerControllerAbstruct ctrl)
		{
			AlterBundlePrefab cutinInfo = null;																		// とりあえず作る
			if(!ctrl.m_alterBundlePrefabMap.TryGetValue( (int)m_effectType, out cutinInfo)){ ctrl.EndScene(); return; }					// アセットバンドルにデータがない場合、中断する

			ctrl.StartCoroutine(SceneCutinCoroutine(ctrl, cutinInfo));
		}

		private IEnumerator SceneCutinCoroutine(OnlinePokerControllerAbstruct ctrl, AlterBundlePrefab cutinInfo)
		{
			ctrl.OnPlayCutin();

			var objCutin = ctrl.m_effectMapping.Instantiate(m_effectType, ctrl.GetDepthPriorityPanel(DepthPriority.High).cachedTransform, Vector3.one, CutinPos);
			UnityEngine.Object.Destroy(objCutin, cutinInfo.second);

			if( cutinInfo.soundId > 0 ) Singleton<SoundManager>.I.PlaySound( cutinInfo.soundId , false, false, 1.0f);

			yield return new WaitForSeconds(cutinInfo.second);

			ctrl.OnPlayCutinComplete();

			ctrl.EndScene();
		}
	}

	/// <summary>
	/// カットイン再生 → ランダム再生オブジェクトバージョン
	/// </summary>
	public class SceneCutinWithRandomObject : Scene
	{
		/// <summary>
		/// Like SceneCutin but at the default position, with one child switched on at random and
		/// without calling the cutin start and finish hooks.
		/// </summary>
		private OnlinePokerEffectType m_effectType;

		public SceneCutinWithRandomObject(OnlinePokerEffectType effectType ) { m_effectType = effectType; }

		public void Play(OnlinePokerControllerAbstruct ctrl)
		{
			AlterBundlePrefab cutinInfo = null;																		// とりあえず作る
			if(!ctrl.m_alterBundlePrefabMap.TryGetValue( (int)m_effectType, out cutinInfo)){ ctrl.EndScene(); return; }					// アセットバンドルにデータがない場合、中断する

			ctrl.StartCoroutine(SceneCutinWithRandomObjectCoroutine(ctrl, cutinInfo));
		}

		private IEnumerator SceneCutinWithRandomObjectCoroutine(OnlinePokerControllerAbstruct ctrl, AlterBundlePrefab cutinInfo)
		{
			var objCutin = ctrl.m_effectMapping.Instantiate(m_effectType, ctrl.GetDepthPriorityPanel(DepthPriority.High).cachedTransform);

			Util.RandomActivateObject(objCutin);

			UnityEngine.Object.Destroy(objCutin, cutinInfo.second);

			if( cutinInfo.soundId > 0 ) Singleton<SoundManager>.I.PlaySound( cutinInfo.soundId , false, false, 1.0f);

			yield return new WaitForSeconds(cutinInfo.second);

			ctrl.EndScene();
		}
	}

    /// <summary>
    /// Serializable so the prefab list can be filled in the inspector.
    /// </summary>
    [Serializable]
	protected class EffectPrefab : GameObjectPrefab<OnlinePokerEffectType>{}
	/// <summary>
	/// A queued step; Play must lead to exactly one EndScene call.
	/// </summary>
	protected interface Scene { void Play(OnlinePokerControllerAbstruct ctrl); }
	// BET
	protected void SetBet(long bet, bool withAnimation = false)
	{
		// Only increases add to the total bet chips: going from 100 to 250 adds 150, and resetting
		// to 0 adds nothing. The local seat must be registered, because its PokerPlayer is written
		// next.
		if (m_bet == bet) { return; }

		long addBet = bet - m_bet;
		if (addBet > 0) { m_TotalBetChip += addBet; }

		// ロジックの更新
		m_pokerPlayerMap[myNumber].bet = bet;

		// 画面の更新
		m_bet = bet;
		m_betText.text = Util.FormatNumber(bet);
		if (withAnimation)
		{
			Util.PlayAnimation(m_betText.animation);
		}

		// The chip icon shows only while there is a bet.
		m_transMyChip.gameObject.SetActive(m_bet > 0);
	}

	// BETチップ消去
	protected void HideMyChip()
	{
		m_transMyChip.gameObject.SetActive(false);
	}

	// オンライン状態にする(入室する)のに必要なチップ数
	protected long GetAddChip()
	{
		// Table chips are the local UI chips plus the current bet. If they reach the minimum bet,
		// nothing is added; otherwise the lesser of the room left under the limit and the chips
		// the player owns is added. With 30 on the table, no bet, minimum 100, limit 1000 and 500
		// owned, it adds min(970, 500) = 500.
		long currentChip = m_myPlayer.Chip + m_bet;
		if (m_minBet <= currentChip) { return 0; }
		return Util.Min(m_maxChip - currentChip, GetPlayer(myNumber).Chip);
	}

	//入室できるかどうか
	protected bool Enter(bool ignoreErrorPopup=false)
	{
		// Fails when the owned chips are below the minimum bet; the popup can be suppressed.
		if (GetPlayer(myNumber).Chip < m_minBet)
		{
			if(!ignoreErrorPopup)	Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_CHIP"), null);
			return false;
		}

		long addChip = GetAddChip();

		// Sends the entry with the top-up amount and shows the waiting screen; a popup reports any
		// chips added.
		Singleton<WebSocketManager>.I.Send("send","enter", "addChip", addChip.ToString());
		ShowWaiting("POKER_WAITING_PLAYER");

		if (0 < addChip)
		{
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetStringFormat("FILLUP_CHIP", addChip), null);
		}
		return true;
	}

	//--------------------------------------------------
	// BetUI
	//--------------------------------------------------

	protected void ShowBetUI()
	{
		// Ignored when the bet UI is already shown; otherwise it vibrates, sets up the slider and
		// slides the panel in.
		if (m_isShowBetUI) { return; }
		Vibrate.Play();

		// 初期化されていなければここで
		if (m_minRaiseSliderX == 0 && m_maxRaiseSliderX == 0)
		{
			// The slider range is set on first use, 150 either side of the slider's resting x.
			m_minRaiseSliderX = m_transRaiseSlider.transform.localPosition.x - 150;
			m_maxRaiseSliderX = m_transRaiseSlider.transform.localPosition.x + 150;
		}

		// Screen width of one minimum bet: with a width of 300, a minimum of 100 and 1500 chips,
		// one step is 20.
		m_raiseSliderUnit = (m_maxRaiseSliderX - m_minRaiseSliderX) * m_minBet / m_myPlayer.Chip;
		
		long nowBet = m_pokerPlayerMap[myNumber].bet;

		Vector3 pos = m_transRaiseSlider.transform.localPosition;

		// If the chips plus the current bet can exceed the top bet, the slider starts at its
		// minimum, which is the call amount.
		if(m_myPlayer.Chip + nowBet > m_bestBet)
		{
			pos.x = m_minRaiseSliderX;
		}
		else
		{
			// Otherwise x is placed beyond the maximum. UpdateRaiseBetBySliderPos checks the raw x
			// before clamping, so this selects the all-in amount while the knob is drawn at the
			// end.
			pos.x = m_maxRaiseSliderX + m_raiseSliderUnit;
		}

		UpdateRaiseBetBySliderPos(pos.x);


		m_isShowBetUI = true;
		BetButtonColliderEnabled(true);
		// The buttons are turned on before the slide so they respond as soon as the panel appears.
		iTweenMoveTo(m_betUI, BetUIShowPos, 0.25f);
	}

	/// <summary>
	/// Ignored when the bet UI is already hidden; otherwise it turns the buttons off and slides the
	/// panel out.
	/// </summary>
	protected void HideBetUI()
	{
		if (!m_isShowBetUI) { return; }
		m_isShowBetUI = false;
		BetButtonColliderEnabled(false);
		iTweenMoveTo(m_betUI, BetUIHidePos, 0.25f);
	}

	// Return : 変更されていなければ、FALSE
	protected bool UpdateRaiseBetBySliderPos(float x)
	{
		// The knob is clamped to the slider range, but the raw x decides the all-in case below.
		var newPos = m_transRaiseSlider.transform.localPosition;
		newPos.x = x;
		if (newPos.x < m_minRaiseSliderX)
		{
			newPos.x = m_minRaiseSliderX;
		}
		if (newPos.x > m_maxRaiseSliderX)
		{
			newPos.x = m_maxRaiseSliderX;
		}

		m_transRaiseSlider.transform.localPosition = newPos;

		// Fraction along the slider, from 0 at the minimum to 1 at the maximum.
		double rate = (m_transRaiseSlider.transform.localPosition.x - m_minRaiseSliderX)
						/ (m_maxRaiseSliderX - m_minRaiseSliderX);

		PokerPlayer player = m_pokerPlayerMap[myNumber];
		// dif is what the player must add to match the top bet, and it is the smallest valid raise
		// amount.
		long dif = m_bestBet - player.bet;


		long tempBet = m_raiseBet;

		// HACK:UIをアドオンにしているのでこちらは素直に動かしても問題なさそう
		if(x > m_maxRaiseSliderX)
		{
			// A drag past the maximum selects all the player's chips.
			m_raiseBet = m_myPlayer.Chip;
		}
		else
		{
			// The chips above the call are scaled by the fraction and rounded to whole minimum
			// bets, then the call is added back. With 1000 chips, dif 200, minimum 100 and a
			// fraction of 0.5: 800*0.5/100 = 4, so the raise is 400+200 = 600.
			m_raiseBet = Util.RoundToLong( (m_myPlayer.Chip - dif) * rate / m_minBet) * m_minBet + dif;
		}

		// Never more than the player owns.
		if (m_raiseBet > m_myPlayer.Chip)
		{
			m_raiseBet = m_myPlayer.Chip;
		}
		SetRaiseBetText(m_raiseBet);

		// Returns true when the amount changed, so the caller plays the tick sound only on real
		// changes.
		return !(tempBet == m_raiseBet);
	}

	// 数値表記
	protected virtual void SetRaiseBetText(long bet)
	{
		// Positive amounts get a "+" sign; zero and negative amounts are shown as they are.
		if (bet > 0)
		{
			m_raiseBetText.text = "+" + Util.FormatNumber(bet);
		}
		else
		{
			m_raiseBetText.text = Util.FormatNumber(bet);
		}
	}

	// Return : 変更されていなければ、FALSE
	protected bool UpdateRaiseBetByAddBet(long addBet)
	{
		// Changes the raise by a button step, keeps it between the call amount and the player's
		// chips, then moves the knob to match.
		long tempBet = m_raiseBet;

		m_raiseBet += addBet;
		m_raiseBet = Util.CeilToLong(m_raiseBet / m_minBet) * m_minBet;

		PokerPlayer player = m_pokerPlayerMap[myNumber];
		long dif = m_bestBet - player.bet;

		if(m_raiseBet < dif)
		{
			m_raiseBet = dif;
		}
		if (m_raiseBet > m_myPlayer.Chip)
		{
			m_raiseBet = m_myPlayer.Chip;
		}
		SetRaiseBetText(m_raiseBet);

		// The knob's fraction is the raise above the call over the chips above the call: 600 with
		// dif 200 and 1000 chips gives 400/800 = 0.5, the middle.
		float pos = m_raiseBet - dif;
		pos = pos / (m_myPlayer.Chip - dif);
		
		var localPos = m_transRaiseSlider.transform.localPosition;
		localPos.x = (m_maxRaiseSliderX - m_minRaiseSliderX) * pos + m_minRaiseSliderX;
		m_transRaiseSlider.transform.localPosition = localPos;

		return !(tempBet == m_raiseBet);
	}

	// チップを移動
	protected void MoveWinChip(List<int> numbers, Vector3 targetPos, bool isLeaveChip = false)
	{
		// For each seat, a chip flies from its bet spot to the target, and the seat's bet chip is
		// hidden unless it should stay.
		foreach (var number in numbers)
		{
			Vector3 beginPos;
			if (number == myNumber)
			{
				beginPos = m_transObjBet.transform.position;
				if(!isLeaveChip)	HideMyChip();
			}
			else if (m_playerViewMap.ContainsKey(number))
			{
				var view = m_playerViewMap[number];
				beginPos = view.objBet.transform.position;
				if(!isLeaveChip)	view.HideChipIcon();
			}
			else
			{
				// Seats without a view, and not the local seat, are skipped.
				continue;	// HACK:クラッシュがあるので入れてみる
			}

			// 移動させるチップ生成
			var m_moveChip = m_effectMapping.Instantiate(OnlinePokerEffectType.Chip, m_transEffect);
			m_moveChip.transform.localScale = Vector3.one;
			m_moveChip.transform.position = beginPos;

			iTween.MoveTo(m_moveChip,
				iTween.Hash(
					"position", targetPos,
					"time", 2.0f,
					"easeType", iTween.EaseType.easeInOutSine
				)
			);
			// The chip is destroyed when its 2-second move ends.
			UnityEngine.Object.Destroy(m_moveChip, 2);
		}
	}

	/// <summary>
	/// Resets the table for a new hand: bets, views, hand effects, cards and the chat list. It then
	/// seats the players who were waiting.
	/// </summary>
	protected virtual void Clear()
	{
		// SetBet needs the local seat to be registered.
		SetBet(0);

		foreach (var player in m_pokerPlayers)
		{
			player.bet = 0;
		}

		foreach (var playerView in m_indexToPlayerViewMap.Values)
		{
			playerView.Clear();
		}

		foreach (var obj in m_objHands)
		{
			GameObject.Destroy(obj.gameObject);
		}

		m_objHands.Clear();

		// The keys are copied first, because HideTrumps removes entries from the map during the
		// loop.
		foreach (var key in m_trumpViewsMap.Keys.ToList())
		{
			HideTrumps(key);
		}

		if (IsOpenOnlineChat())
		{
			OnlineChatListView.Close();
		}

		// Each waiting player is queued as a join scene; they start once the current scene ends.
		foreach (var waitingPlayer in m_waitingPlayers)
		{
			PlayScene(new SceneInPlayer(waitingPlayer, true));
		}
		m_waitingPlayers.Clear();
	}

	/// <summary>
	/// Stops the local timer before sending, so the gauge does not keep running after the player
	/// acts.
	/// </summary>
	private void SendBet(PokerPlayer.Action action, long bet = 0)
	{
		ClearMyTimerGauge();

		Singleton<WebSocketManager>.I.Send(new object[]{"send", "bet", "act", (int)action, "bet", bet});
	}

	protected void SendSkip(int skipId)
	{
		Singleton<WebSocketManager>.I.Send(new object[]{"send", "skip", "skipId", skipId.ToString() });
	}

	/// <summary>
	/// The button name is split on '_', and its first part picks the action. The method returns
	/// true only for Shout.
	/// </summary>
	protected bool HandleButtonEvent(string btnName)
	{
		string[] args = btnName.Split('_');
		switch (args[0])
		{
		case "GoToExchange":
			simpleExchangePopup.Open( GetPlayer( myNumber ).Chip , true);
			break;
		// Player buttons carry the user id after the first '_'. The local user opens their own
		// status; for other users, the view whose button name matches gives the seat.
		case "BtnPlayer":
			if (IsActiveWaiting()) { break; }
			Singleton<SoundManager>.I.PlaySound( 1 , false, false, 1.0f);
			int userId = int.Parse(args[1]);
			if (userId <= 0) { break; }

			if (userId == Singleton<ServerDataManager>.I.user.id)
			{
				UserStatusPopupView.Show(UserStatusPopup.MODE.CASINO_GAME, userId);
			}
			else
			{
				foreach (var pair in m_playerViewMap)
				{
					if (pair.Value.btnName == btnName)
					{
						var number = pair.Key;
						ShowOnlineCommuView(number, userId, pair.Value.Avatar);
						break;
					}
				}
			}
			break;
		case "Fold":				// フォールド
			if(m_activeNum != myNumber) break;				// ボタンを連続で押下した場合、処理を中断する

			// 表示更新
			m_activeNum = 0;
			// m_activeNum is cleared before sending, so a second Fold tap stops at the guard
			// above.
			SendBet(PokerPlayer.Action.Fold, 0);
			HideBetUI();
			break;
		case "RaiseUp":
			if( UpdateRaiseBetByAddBet(m_minBet) )
			{
				Singleton<SoundManager>.I.PlaySound( 19 , false, false, 1.0f);
			}
			// The slider hint fades out the first time the raise is stepped up.
			if(m_raiseSliderText.alpha == 1.0f) TweenAlpha.Begin(m_raiseSliderText.gameObject, 0.5f, 0);
			break;
		case "RaiseDown":
			// Steps down by one minimum bet, or by the remainder when the raise is not a multiple:
			// 650 with a minimum of 100 steps down by 50 to 600.
			long betDown = -m_minBet;
			if (m_raiseBet % m_minBet != 0)
			{
				betDown = -(m_raiseBet % m_minBet);
			}
			if( UpdateRaiseBetByAddBet(betDown) )
			{
				Singleton<SoundManager>.I.PlaySound( 19 , false, false, 1.0f);
			}
			break;
		case "RaiseOk":				// レイズ・コール
			if(m_activeNum != myNumber) break;				// ボタンを連続で押下した場合、処理を中断する

			// The popup stops the bet here, and the turn stays with the player.
			if (m_myPlayer.Chip < m_raiseBet)
			{
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_CHIP"));
				return false;
			}

			// 表示更新
			m_activeNum = 0;
			// New total bet is the current bet plus the raise: a current bet of 200 and a raise of
			// 300 give 500.
			long bet = m_pokerPlayerMap[myNumber].bet + m_raiseBet;

			// Chips are taken locally before sending, so the zero check below can detect all-in.
			AddChip(-m_raiseBet);

			// No chips left means all-in, which also queues the local all-in cutin. A total above
			// the top bet is a raise, and anything else is sent as a call with bet 0.
			if (m_myPlayer.Chip == 0)
			{
				SendBet(PokerPlayer.Action.AllIn, bet);		// オールイン
				PlayScene(new SceneCutin(OnlinePokerEffectType.CutinAllInMy));
			}
			else if (bet > m_bestBet)
			{
				SendBet(PokerPlayer.Action.Raise, bet);
			}
			else
			{
				SendBet(PokerPlayer.Action.Call);
			}
			// Hides the bet UI and marks that the player has bet this hand.
			HideBetUI();
			m_isBetted = true;
			break;
		case "Shout":
			OnlineChatListView.OpenOrClose(m_onlineGameType);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds the player by user id and stores the synced chip count. For the local player it either
	/// re-enters while in the entry state, or asks for a top-up when the table chips fall below the
	/// minimum bet.
	/// </summary>
	public override void OnSyncChip(int userId, long chip)
	{
		// ユーザーID → 番号
		OnlinePlayer player = null;
		foreach (var p in players)
		{
			if (p.UserId == userId)
			{
				player = p;
				break;
			}
		}
		if (player == null) { return; }

		// チップ同期
		player.Chip = chip;

		// 番号取得
		int number = player.number;

		// 自分以外は無視
		if (number != myNumber) { return; }

		if (IsStateEntry())
		{
			Enter();			// チップと入室チップを同期
		}
		else
		{
			// 必要なら入室チップ追加
			long addChip = GetAddChip();
			if (0 < addChip)
			{
				Singleton<WebSocketManager>.I.Send(new object[]{"send", "addPokerChip", "addChip", addChip.ToString()});
			}
		}
	}

	/// <summary>
	/// Copies the per-user chip counts from the message onto the matching players.
	/// </summary>
	protected void OnMessageUserChips(Dictionary<string, object> json)
	{
		var userChips = ParseUserChips(json);
		foreach (var player in players)
		{
			if (userChips.ContainsKey(player.UserId))
			{
				player.Chip = userChips[player.UserId];
			}
		}
	}

	protected override void OnDestroy()
	{
		if (m_effectMapping != null)
		{
			m_effectMapping.Dispose();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Chips owned that are not on the current bet, never below 0.
	/// </summary>
	protected override long CurrentChip { get { long ret = GetPlayer(myNumber).Chip - m_bet; if( ret < 0 ) ret = 0; return ret; } }

	/// <summary>
	/// Stops any tween on the object, then starts the new move one frame later from a coroutine.
	/// </summary>
	protected void iTweenMoveTo(GameObject obj, Vector3 pos, float time)
	{
		iTween.Stop(obj);
		StartCoroutine(TweenCoroutine(obj, pos, time));
	}

	private IEnumerator TweenCoroutine(GameObject obj, Vector3 pos, float time)
	{
		yield return null;
		iTween.MoveTo(obj, iTween.Hash("position", pos, "time", time, "isLocal", true, "easetype", iTween.EaseType.easeInOutQuint));
	}

	/// <summary>
	/// "gpPoints" maps user ids to points; only seats with a matching, occupied view are updated.
	/// </summary>
	protected void UpdateCasinoGpPoints(Dictionary<string, object> json)
	{
		if (json == null || !json.ContainsKey("gpPoints")) { return; }

		var dic = json["gpPoints"] as Dictionary<string, object>;
		foreach (var key in dic.Keys)
		{
			var userId = Util.ConvertInt(key);
			var view = GetOnlinePokerPlayerViewFromUserId(userId);

			if (view != null)
			{
				var point = Util.ConvertInt(dic[key]);
				view.otherPlayer.SetCasinoGpPoint(point);
			}
		}
	}

	/// <summary>
	/// Returns the first occupied view whose player has the user id, or null.
	/// </summary>
	protected OnlinePokerPlayerView GetOnlinePokerPlayerViewFromUserId(int userId)
	{
		return m_playerViewMap.Values
					.Where(x=>x.otherPlayer != null && !x.otherPlayer.IsEmpty() && x.otherPlayer.OnlinePlayer.UserId == userId)
					.FirstOrDefault();
	}

	/// <summary>
	/// Works out each seat's final bet, then updates win streaks and the local totals from "wins".
	/// It returns false only when a grand prix is running and one of the local player's win entries
	/// did not exceed the local bet.
	/// </summary>
	protected bool CommonParseResults(Dictionary<string, object> dicResults, out Dictionary<int, long> dicFinalBets)
	{
		// 各プレイヤーの最終的なベットを計算する
		dicFinalBets = new Dictionary<int, long>();

		// Without "bets" in the results, the bets held in the seat logic are used instead.
		var dic = Util.ParseDictionary( dicResults , "bets" );

		if (dic != null)
		{
			foreach (var pair in dic)
			{
				int num = Util.ConvertInt(pair.Key);
				dicFinalBets[num] = Util.ConvertLong(pair.Value);
			}
		}
		else
		{
			foreach (var num in m_pokerPlayerMap.Keys)
			{
				dicFinalBets[num] = m_pokerPlayerMap[num].bet;
			}
		}

		// ベットからバックチップを引いたものがベット額
		var backChips = dicResults["backChips"] as List<object>;
		// Returned chips come off a seat's final bet and off the local total bet chips.
		foreach (Dictionary<string, object> backChip in backChips)
		{
			int num = Util.ParseInt(backChip, "num", 0);
			long chip = Util.ParseLong(backChip, "chip");
			if (dicFinalBets.ContainsKey(num)) { dicFinalBets[num] -= chip; }

			if (num == myNumber) { m_TotalBetChip -= chip; }
		}

		// 成績発表用のデータ作成
		var isWin = true;		// 勝ってない時は、ストリーク継続フラグをFALSEに

		// A new map replaces the old streaks, so any seat that did not win this hand loses its
		// streak.
		var beforeStreakDic = m_winStreakCounts;
		m_winStreakCounts = new Dictionary<int, int>();

		var wins = dicResults["wins"] as List<object>;
		foreach (Dictionary<string, object> win in wins)
		{
			int num   = Util.ParseInt( win , "num"   , 0 );
			long chip = Util.ParseLong( win , "chip" );
			long bet = 0;
			dicFinalBets.TryGetValue(num, out bet);

			// フレンド戦のみストリーク計算
			if(isFriendRoom)
			{
				// A streak counts only when the chips won exceed the seat's final bet: a seat that
				// bet 300, won 900 and had a streak of 2 now has 3.
				if(bet < chip)
				{
					if(!m_winStreakCounts.ContainsKey(num))
					{
						m_winStreakCounts[num] = 0;
					}

					if(beforeStreakDic.ContainsKey(num))
					{
						m_winStreakCounts[num] = beforeStreakDic[num];
					}
					m_winStreakCounts[num]++;
				}
			}

			// The local player's winnings always add to the total win chips; the grand prix point
			// needs a real profit.
			if (num == myNumber)
			{
				m_TotalWinChip += chip;

				// カジGPスタッフのルレゲージ完了目標計算
				if (IsCasinoGpNow())
				{
					if( bet < chip )
					{
						m_casinoGrandPrixPoint++;
					}
					else
					{
						isWin = false;										// 勝利条件を満たしていないので、負けにする
					}
				}
			}
		}
		return isWin;
	}


	//--------------------------------------------------
	// Touches, messages and the hand's scenes
	//--------------------------------------------------

	// The cards shown: each seat's hand by its number (0 the cards on the table)
	protected Dictionary<int, List<NGUITrumpView>>	m_trumpViewsMap		= new Dictionary<int, List<NGUITrumpView>>();

	/// <summary>
	/// On press, the button under the touch is found with a raycast. On release, the hit button is
	/// passed to both the shared and the game-specific handlers.
	/// </summary>
	public override void HandleTouchEvent()
	{
		if (!CommonHandleTouchEvent()) { return; }
		if (!onlineCasinoSkill.HandleTouchEvent()) { return; }

		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam2dNGUI);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				HandleButtonEvent(hitButton.btnName);
				HandleHandButtonEvent(hitButton.btnName);
			}
		}
	}

	// The buttons of a game's own part of the hand (the draw's cards)
	protected virtual void HandleHandButtonEvent(string btnName)
	{
	}

	public override bool OnMessage(BestHTTP.WebSocket.WebSocket web, Dictionary<string, object> json)
	{
		// Messages are handled only when the base class accepts them. Each hand message becomes a
		// queued scene, so all of them run in arrival order.
		if (!base.OnMessage(web, json)) { return false; }
		if (!json.ContainsKey("msg")) { return true; }

		switch (json["msg"] as string)
		{
		// The "in" message is handled at once, not queued, so the seat links exist before any join
		// scene runs.
		case "in":
			// The seats' views are mapped before the players' scenes seat them; then the chips to
			// play with are taken to the table
			ParseIn(json);
			ParseTs(json);
			Enter();
			break;
		case "start":
			PlayScene(new SceneMessage(StartHandCoroutine, json));
			break;
		case "next":
			PlayScene(new SceneMessage(NextCoroutine, json));
			break;
		case "bet":
			PlayScene(new SceneMessage(BetCoroutine, json));
			break;
		case "result":
			PlayScene(new SceneMessage(ResultCoroutine, json));
			break;
		}
		return true;
	}

	// A message's scene: its coroutine, then the next scene
	protected class SceneMessage : Scene
	{
		/// <summary>
		/// Coroutine run for this message, given the message's data.
		/// </summary>
		private Func<Dictionary<string, object>, IEnumerator> m_coroutine;
		private Dictionary<string, object> m_json;

		public SceneMessage(Func<Dictionary<string, object>, IEnumerator> coroutine, Dictionary<string, object> json)
		{
			m_coroutine = coroutine;
			m_json = json;
		}

		public void Play(OnlinePokerControllerAbstruct ctrl)
		{
			ctrl.StartCoroutine(PlayCoroutine(ctrl));
		}

		private IEnumerator PlayCoroutine(OnlinePokerControllerAbstruct ctrl)
		{
			// The scene ends only when the message's coroutine has finished.
			yield return ctrl.StartCoroutine(m_coroutine(m_json));
			ctrl.EndScene();
		}
	}

	// A hand starts: the antes in, each seat's chips, the player's cards dealt
	private IEnumerator StartHandCoroutine(Dictionary<string, object> json)
	{
		// Clear comes before the new bets are parsed, so old bets are zeroed first, and m_bestBet
		// is reset so it is rebuilt from the new bets only.
		HideWaiting();
		Clear();
		HideMyActionEffect();
		m_bestBet = 0;
		ParseTs(json);
		ParseBets(json);
		ParsePokerChips(json);
		UpdateTotalBet();
		// The local player's cards are read from the "trumps" string.
		ShowHand(myNumber, Trump.ParseTrumps(Util.ParseString(json, "trumps")));
		// The next scene waits one second after the deal.
		yield return new WaitForSeconds(1);
	}

	// Whose turn it is; on the player's, the bet UI and the time
	private IEnumerator NextCoroutine(Dictionary<string, object> json)
	{
		// On the local player's turn, the bet UI and the gauge are shown; the gauge starts 3 s
		// short of the deadline from "ts".
		m_activeNum = Util.ParseInt(json, "num", 0);
		ParseTs(json);
		if (m_activeNum == myNumber)
		{
			ShowBetUI();
			ShowMyTimerGauge();
		}
		yield break;
	}

	// A seat's move: its action, its bet and its chips
	private IEnumerator BetCoroutine(Dictionary<string, object> json)
	{
		// Action, bet and chips are applied before the pot is totalled, so the pot includes this
		// move.
		ParseAct(json);
		ParseBet(json);
		ParsePokerChips(json);
		UpdateTotalBet();
		// Only the local player's move shows an action effect.
		if (Util.ParseInt(json, "num", 0) == myNumber)
		{
			ShowMyActionEffect(m_pokerPlayerMap[myNumber].action);
		}
		yield return new WaitForSeconds(0.5f);
	}

	// The showdown: the hands shown with their names, the bets to the winners, each seat's chips
	private IEnumerator ResultCoroutine(Dictionary<string, object> json)
	{
		// Turn state, bet UI and timer are cleared before the showdown.
		m_activeNum = 0;
		HideBetUI();
		ClearMyTimerGauge();
		var hands = Util.ParseDictionary(json, "hands");
		foreach (var pair in hands)
		{
			ShowHand(int.Parse(pair.Key), Trump.ParseTrumps(pair.Value as string));
		}
		foreach (var pair in Util.ParseDictionary(json, "handIds"))
		{
			// Hand ids without a configured effect are skipped; the others sit 10 units in front
			// of that seat's cards.
			var handEffect = InstantiateHandEffect(Util.ConvertInt(pair.Value));
			if (handEffect == null) { continue; }
			handEffect.parent = GetTrumpTransform(int.Parse(pair.Key));
			handEffect.localPosition = Vector3.back * 10;
			m_objHands.Add(handEffect);
		}

		Dictionary<int, long> finalBets;
		CommonParseResults(json, out finalBets);
		// The first entry of "wins" is the seat the chips fly to, so "wins" must have at least one
		// entry.
		var winner = Util.ParseInt((json["wins"] as List<object>)[0] as Dictionary<string, object>, "num", 0);
		MoveWinChip(new List<int>(finalBets.Keys), winner == myNumber ? m_transObjBet.position : m_playerViewMap[winner].objBet.transform.position);
		ParsePokerChips(json);
		OnMessageUserChips(json);
		UpdateCasinoGpPoints(json);
		// The next scene starts two seconds later, when the flying chips are gone.
		yield return new WaitForSeconds(2);
	}

	// The pot: every seat's bet
	protected void UpdateTotalBet()
	{
		// The pot is the sum of every registered seat's bet: bets of 100, 250 and 0 show 350.
		m_totalBetText.gameObject.SetActive(true);
		m_totalBetText.text = Util.FormatNumber(m_pokerPlayers.Sum(player => player.bet));
	}

	// A seat's cards at its place, the player's taken by taps where they may be chosen
	protected void ShowHand(int number, List<Trump> trumps, bool selectable = false)
	{
		// A registered seat also keeps the cards in its logic, and the views are placed at the
		// seat's card slot.
		if (m_pokerPlayerMap.ContainsKey(number)) { m_pokerPlayerMap[number].trumps = trumps; }
		ShowTrumps(number, GetTrumpTransform(number), trumps, selectable);
	}

	/// <summary>
	/// Replaces any cards under the key with new views, spaced 70 apart. Selectable cards get the
	/// button name "Trump_i", which HandleHandButtonEvent receives.
	/// </summary>
	protected void ShowTrumps(int key, Transform parent, List<Trump> trumps, bool selectable = false)
	{
		HideTrumps(key);
		var views = new List<NGUITrumpView>();
		for (int i = 0; i < trumps.Count; i++)
		{
			var view = NGUITrumpView.InstantiateTrumpView(m_trumpViewDesign, m_trans2dNGUI.gameObject.layer, i, selectable ? "Trump_" + i : null);
			view.transform.parent = parent;
			view.transform.localPosition = Vector3.right * 70 * i;
			view.transform.localScale = Vector3.one;
			view.SetTrump(trumps[i]);
			views.Add(view);
		}
		m_trumpViewsMap[key] = views;
	}

	protected void HideTrumps(int key)
	{
		List<NGUITrumpView> views = null;
		if (!m_trumpViewsMap.TryGetValue(key, out views)) { return; }
		foreach (var view in views)
		{
			GameObject.Destroy(view.gameObject);
		}
		// The key is dropped, so a second call for it does nothing.
		m_trumpViewsMap.Remove(key);
	}

	// ゲーム開始演出
	protected override IEnumerator ShowGameStartEffect()
	{
		// The start effect plays on the effect layer on the Higher depth panel.
		yield return StartCoroutine(PlayGameStartEffect(m_gameStartEffect, m_transEffect, GetDepthPriorityPanel( DepthPriority.Higher )));
	}

	// ライブランキング演出
	protected override void OnStartLiveRanking()
	{
		// The ranking effect uses the same layer and panel as the start effect.
		base.OnStartLiveRanking();

		ShowLiveRankingEffect(m_transEffect, GetDepthPriorityPanel( DepthPriority.Higher ));
	}

	/// <summary>
	/// Exchanging chips changes nothing on this table.
	/// </summary>
	protected override void OnExchangeChip(long exchangeChip)
	{
	}

	/// <summary>
	/// One inspector row per hand id, naming the effect shown over that hand at the showdown.
	/// </summary>
	[Serializable]
	public class HandInfo
	{
		public int						handId;
		public OnlinePokerEffectType	effectType;
	}
}
