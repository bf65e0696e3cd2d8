/*
 * Runs the VIP room scene of the online casino. It builds the room background and the start
 * request, then sets up the player character, camera, AI dealers, watching players, rankings,
 * reward unlocks and achievement counters from server responses, and reacts to room websocket
 * messages for chat and watchers. GetWillInitRequests runs first: it creates the background view
 * and puts the room id and start coordinates into the init parameters, and OnLoaded finishes setup
 * once loading is done. Each frame, OnUpdate refreshes chat, avatar and counters, and LateUpdate
 * releases at most one queued popup. The static s_playerInitPos carries the player position from
 * one instance of the room to the next. Warps between points are run by the nested
 * WarpTouchEventState together with the iTween callback updateHandlerWarp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using BestHTTP.WebSocket;

public class OnlineVipRoomController : OnlineCasinoControllerAbstract
{
	/// <summary>
	/// Written into the init parameters as "gameId" by GetWillInitRequests, so the start request
	/// names this room.
	/// </summary>
	private const int ROOM_ID_VIPROOM = 2;

	[SerializeField] private Transform m_vipRoomBgViewRoot;
	/// <summary>
	/// Instantiated under m_vipRoomBgViewRoot in GetWillInitRequests, before OnLoaded, OnUpdate and
	/// the warp state read it; none of those paths check it for null except the bg-object
	/// callbacks.
	/// </summary>
	private VipRoomBgView m_vipRoomBgView;

	/// <summary>
	/// Rebuilt on each getunlocked response: it is cleared first and then filled with the rewards
	/// flagged isNew, so it only holds the latest batch.
	/// </summary>
	private List<CasinoReward> m_newRewardList = new List<CasinoReward> ();
	/// <summary>
	/// Used as a FIFO by CollectEffect, which shows and removes the entry at index 0 each step.
	/// </summary>
	private List<UserBuildingCollectEffect> m_collectEffectList = new List<UserBuildingCollectEffect>();

	// TokenExchange
	[SerializeField] private GameObject m_ObjNewTokenExchangeCountText;

	[SerializeField] public GameObject m_vipCameraRoot;

	/// <summary>
	/// Static so the position outlives this controller. Zero means "not set": GetWillInitRequests
	/// then takes the background's start position. Example: leaving with m_saveCachedPlayerPos true
	/// while standing at (3, 0, 7) makes the next entry send x = 3 and z = 7.
	/// </summary>
	private static Vector3 s_playerInitPos = Vector3.zero;

	/// <summary>
	/// Registered in OnInit through AddLoadingAssetBundleLabels, so these bundles are loaded before
	/// OnLoaded fetches the VIP frame sprites and before the warp state fetches its effect from
	/// VipRoom__Bg.
	/// </summary>
	private static readonly System.Collections.Generic.List<AssetBundleLabel> casinoLoadingAssetBundlePathes = new System.Collections.Generic.List<AssetBundleLabel>()
	{
		AssetBundleLabel.Animations__Character__OnlineCasino,
		AssetBundleLabel.VipRoom__Bg,
		AssetBundleLabel.CasinoModels__MonitorV2,
		AssetBundleLabel.Sprites__OnlineCasino__LeagueIconSmall,
		AssetBundleLabel.Sprites__OnlineVipRoomV42,
		AssetBundleLabel.Sprites__Machine,
		AssetBundleLabel.Sprites__CasinoSkill__Common
	};
	public VipRoomBgView vipRoomBgView
	{
		get { return m_vipRoomBgView; }
	}

	/// <summary>
	/// The AI manager is added here only if the base class left none; OnLoaded repeats the same
	/// check before calling Init on it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();

		if (m_aiManager == null) {
			m_aiManager = this.gameObject.AddComponent<VipRoomAIManager> ();
		}
	}

	protected override BgmId GetMainBgmId()
	{
		// Slot 0 of the room's music list decides the main track.
		BgmId bgm = GetBgmId(0);
		if(bgm == BgmId.None)
		{
			bgm = BgmId.M19;	// bgmがない場合いつもの
		}
		return bgm;
	}



    /// <summary>
    /// The background view is initialised and wired for warps before base.OnLoaded runs. The AI
    /// manager is set up after that, because its Init takes the background view and CreateDealers
    /// takes the view's dealer positions.
    /// </summary>
    protected override void OnLoaded(object param)
    {
        // If tutorial 44 is recorded but 45 is not, the running tutorial is forced off on entering
        // this room.
        if (Singleton<ServerDataManager>.I.ExistUserTutorial(44) && !Singleton<ServerDataManager>.I.ExistUserTutorial(45))
        {
            Singleton<TutorialManager>.I.ForceDeactive();
        }

        // カメラの描画距離を変更
        m_casinoCamera.mainCamera.farClipPlane = 150.0f;

        // m_vipRoomBgView must already exist here; it is created in GetWillInitRequests, which
        // runs before loading completes.
        this.m_vipRoomBgView.Init(m_camera3dUI, this.m_casinoCamera.mainCamera, m_casinoCamera.rayCamera);
        this.m_vipRoomBgView.InitWarp(this);

        base.OnLoaded(param);
        
        this.menu.Init(this.controllerName, this.cam2dNGUI, this.trans2dNGUI);
        this.gameInformationView.gameObject.SetActive(false);

        if (this.m_aiManager == null)
        {
            this.m_aiManager = this.gameObject.AddComponent<VipRoomAIManager>();
        }
        this.m_aiManager.Init(this.m_camera3dUI, this.m_casinoCamera.rayCamera, this.m_vipRoomBgView, this.m_characterRoot.transform);

        this.m_aiManager.CreateDealers(this.m_vipRoomBgView.dealerPoses);

        // Watching players that arrived before the scene was ready were held in
        // m_stockWatchingPlayerMap. They are added now, and the map is then cleared so that none
        // is added a second time.
        foreach (WatchingPlayer watchPlayer in this.m_stockWatchingPlayerMap.Values)
        {
            this.AddWatchingPlayer(watchPlayer);
        }
        this.m_stockWatchingPlayerMap.Clear();

        // The player view starts at s_playerInitPos. That is either the position saved by the
        // previous room's OnDestroy or the background start position picked in
        // GetWillInitRequests.
        this.m_casinoPlayerView = CasinoPlayerView.Create(m_trans3d.transform, Vector3.zero);
        this.m_casinoPlayerView.SetPlayerNameActive(false);
        this.m_casinoPlayerView.transform.localScale = Vector3.one;
        this.m_casinoPlayerView.transform.position = s_playerInitPos;


		// The player camera follows the newly created player view, so this must come after
		// CasinoPlayerView.Create.
		CasinoPlayerCamera casinoCamera = this.m_casinoCamera.gameObject.GetComponent<CasinoPlayerCamera>();
		casinoCamera.SetTarget(m_casinoPlayerView.gameObject);
		
		this.m_trans2d.gameObject.SetActive(true);
        
        SetNextTouchEventState(StartTouchEventState.I);
        
        this.userStatus.SetUser(Singleton<ServerDataManager>.I.user);
        this.userStatus.SetGold(Singleton<CasinoApp>.I.gold);
        this.userStatus.SkipAnimation();

	    Singleton<PostEffectManager>.I.Refresh( "Casino" );
        this.m_transOnlineGameListEffect.gameObject.SetActive(false);

        // DivisionRanking取得 //
        this.m_transGameList.gameObject.SetActive(false);
        this.m_transRateList.gameObject.SetActive(false);
        m_PresentButton.SetActive(false);
		
        // Until tutorial 48 is recorded, every VIP reward is added to the local new-token-exchange
        // list under its id. After that the list is created through CreateNewTokenExchangeList. In
        // both cases the badge count is read afterwards.
        if(!Singleton<ServerDataManager>.I.ExistUserTutorial(48))
        {
            foreach(CasinoReward item in Singleton<ServerDataManager>.I.casinoRewards)
            {
                if(item.isVip)
                {
                    Singleton<LocalDataManager>.I.AddNewTokenExchangeList(item.id, item.id.ToString());
                }
            }
        }
        else
        {
            Singleton<LocalDataManager>.I.CreateNewTokenExchangeList();
        }
        int count = Singleton<LocalDataManager>.I.NewVipTokenExchangeCount();
        // The badge object is shown only for a positive count; with zero it is hidden and its text
        // keeps its old value.
        if(count > 0)
        {
            m_NewTokenExchangeCountText.text = count.ToString();
            m_ObjNewTokenExchangeCountText.SetActive( true );
        }
        else
        {
            m_ObjNewTokenExchangeCountText.SetActive( false );
        }

        this.m_userDivisionStatusView.Init();

        this.GetDivisionRanking();

        this.m_aiManager.RefreshCasinoQuestChara();

        this.RefreshNewAvatarCount();

        this.GetUnlockedReward();

         // The ranking result request is only made once tutorial 6 is recorded.
         if (Singleton<ServerDataManager>.I.ExistUserTutorial(6))
         {
             EnqueueRankingPopup();
         }

        // Popups from the init action and from an interrupted online game are only queued while no
        // tutorial is open. Queued popups still wait in LateUpdate for the default touch state.
        if (!Singleton<TutorialManager>.I.IsOpened())
        {
            this.EnqueueGotoExchangePopup();
            this.EnqueueInterruptedOnlineGameResult();
        }

        this.CheckUserPresent();
        this.CheckClearAchievement();

        // チュートリアル中は各ボタンを表示しないように
        if (!Singleton<ServerDataManager>.I.ExistUserTutorial(Singleton<TutorialManager>.I.GetEndTutorialId()))
        {
            // These buttons stay hidden until the final tutorial id is recorded. OnUpdate also
            // hides the chat each frame under the same condition, so the chat does not reappear
            // early.
            this.m_rightMenu.SetActive(false);
            this.m_scheduleButton.SetActive(false);
            this.m_tokenButton.SetActive(false);
            this.m_exchangeButton.SetActive(false);
            this.m_exchangeButton2.SetActive(false);
            this.userStatus.chipButton.SetInteractable(false);
            this.userStatus.goldButton.SetInteractable(false);
            this.freeChatView.gameObject.SetActive(false);
        }

		//オンラインゲーム左メニュー情報キャッシュ
		CacheOnlineGameMenu();

        // All four under-frame renderers share the same "frame_under_vip" sprite; only the header
        // uses its own sprite.
        this.m_frameHeaderRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineVipRoomV42, "frame_header_vip");
        this.m_gameFrameBaseLRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineVipRoomV42, "frame_under_vip");
        this.m_gameFrameBaseRRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineVipRoomV42, "frame_under_vip");
        this.m_rateFrameBaseLRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineVipRoomV42, "frame_under_vip");
        this.m_rateFrameBaseRRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineVipRoomV42, "frame_under_vip");

        // The callback ignores the response, so nothing in this controller waits on or uses this
        // request.
        Singleton<NetworkManager>.I.Get("/ajax/onlineviproom/onloaded", null, null, (response) =>
        {
            return;
        });
    }

    protected override void checkCasinoBgAvailableObject(int id, int buttonType, int texId, int rand)
    {
        // A limited object is loaded only for ids of 100 and above. It is placed under the
        // background's limited-object parent with offset x = -5000. If the view or that parent is
        // missing, the id is skipped without error.
        if (id != 1 && id >= 100)
        {
            if (m_vipRoomBgView != null && m_vipRoomBgView.m_limitedObjectParent != null)
            {
                loadFixedLimitedObject(id, buttonType, texId, m_vipRoomBgView.m_limitedObjectParent, new Vector3(-5000, 0, 0));
            }
        }
    }

    protected override void setCasinoBgAvailableButton(GameObject obj, int buttonType)
    {
        // Only button type 1 gets a token-exchange collider; other types and a missing view are
        // ignored.
        if (m_vipRoomBgView != null && buttonType == 1)
        {
            m_vipRoomBgView.AddTokenExchangeColliderComponent(obj);
        }
    }

    // 交換画面.
    public ExchangePopupViewAbstract exchangePopupView
    {
        get
        {
            // Lazily created from the VipExchangePopupView prefab under trans2d at z = -50 and
            // then initialised once. CloseExchangePopupView destroys the object; after that the
            // Unity null check is true again, so the next access builds a fresh popup.
            if (this.m_exchangePopupView != null)
                return this.m_exchangePopupView;
            Util.GetResourceObject<ExchangePopupViewAbstract>(ref this.m_exchangePopupView, "prefabs/View/Casino/VipExchangePopupView", this.trans2d, Vector3.back * 50.0f);
            this.m_exchangePopupView.Init(this.cam2d, this.m_flexibleScreen, this);
            return this.m_exchangePopupView;
        }
    }

    // 交換画面.
    public TokenExchangeViewAbstract tokenExchangeView
    {
        get
        {
            // Lazily built like exchangePopupView but at z = -15, so it sits at a different depth
            // from the exchange popup under the same parent.
            if (this.m_tokenExchangeView != null)
                return this.m_tokenExchangeView;
            Util.GetResourceObject<TokenExchangeViewAbstract>(ref this.m_tokenExchangeView, "prefabs/View/Casino/VipTokenExchangeView", this.trans2d, Vector3.back * 15.0f);
            this.m_tokenExchangeView.Init(this.cam2d, this.cam2dNGUI, this.m_flexibleScreen);
            return this.m_tokenExchangeView;
        }
    }

    public FreeChatView freeChatView
    {
        get
        {
            // Only the creation is cached. Init and the scale reset run on every get, and that
            // includes the access OnUpdate makes each frame.
            if (m_freeChatView == null)
            {
                Util.GetResourceObject<FreeChatView>( ref m_freeChatView, "Prefabs/View/Casino/FreeChat/VipFreeChat", m_rightMenu.transform, Vector3.zero );
            }
            m_freeChatView.Init(m_cam2dNGUI);
            m_freeChatView.transform.localScale = Vector3.one;
            return m_freeChatView;
        }
    }

    /// <summary>
    /// Runs before OnLoaded. It creates the background view, so that the start position can be read
    /// from it when none is cached.
    /// </summary>
    protected override List<NetworkManager.Request> GetWillInitRequests(object param)
    {
        // ロビー背景
        Util.GetResourceObject<VipRoomBgView>(ref this.m_vipRoomBgView, "Prefabs/View/Casino/VipRoomBgView", m_vipRoomBgViewRoot, Vector3.zero);
        
        if (s_playerInitPos == Vector3.zero)
        {
            s_playerInitPos = this.m_vipRoomBgView.GetPlayerStartPos();
        }

        // A param that is not a string-keyed dictionary, or is null, is replaced by an empty
        // dictionary. The room id and the player's x and z are then written over any existing
        // values; y is not sent.
        Dictionary<string, object> initParam = param as Dictionary<string, object>;
        if(initParam == null)
        {
            initParam = new Dictionary<string, object>();
        }
		initParam["gameId"] = ROOM_ID_VIPROOM;
		initParam["x"] = s_playerInitPos.x;
        initParam["z"] = s_playerInitPos.z;

        return base.GetWillInitRequests(initParam);
    }

    /// <summary>
    /// The base init runs first, and then the VIP bundle labels are added to the loading list. The
    /// multi-popup touch state is also bound to this controller.
    /// </summary>
    public override void OnInit(object param)
    {
        base.OnInit(param);

        AddLoadingAssetBundleLabels(casinoLoadingAssetBundlePathes);

        MultiPopupTouchEventState.I.Init(this);
    }

    private IEnumerator CoroutineHideRateList(bool activeGameList)
    {
        // Stops any list sliding speed. Both animators are then sent their close triggers, and the
        // tips text is reset.
        this.m_slideSpeed = 0f;

        this.m_animatorGameList.speed = 0f;
        this.m_animatorGameList.SetTrigger("RateListClose");
        this.m_animatorGameList.speed = 1f;

        this.m_animatorRateList.speed = 0f;
        this.m_animatorRateList.SetTrigger("GameListClose");
        this.m_animatorRateList.speed = 1f;

        this.m_gameListTipsText.text = Util.GetString("GAME_LIST_TIPS1");

        // The game-list glow effect is hidden only when the game list is not to stay active.
        if (!activeGameList)
        {
            this.m_transOnlineGameListEffect.gameObject.SetActive(false);
        }

        // The rate list object stays active for 0.333 s, so its close animation can play before it
        // is deactivated.
        yield return new WaitForSeconds(0.333f);
        this.m_transRateList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Records the offset between the list's current z rotation and the touch angle around the list
    /// centre. That angle is measured from +y, because Atan2 measures from +x and then 90 is
    /// subtracted. Example: a touch straight above the centre gives atan2(1, 0) = 90, minus 90 = 0;
    /// with the list at 30 degrees, m_diffRotateZ = 30.
    /// </summary>
    private void StartSlideGameList(Vector3 screenPoint)
    {
        this.m_isSlidingGameList = true;

        float baseAngle = this.m_transGameListItems.localEulerAngles.z;
        Vector3 dirLocal = this.cam2d.ScreenToWorldPoint(screenPoint) - this.m_transGameListItems.position;
        float currentAngle = (Mathf.Atan2(dirLocal.y, dirLocal.x)) * Mathf.Rad2Deg - 90;
        this.m_diffRotateZ = baseAngle - currentAngle;
    }

    /// <summary>
    /// Rotates the list so the touch keeps its starting offset. Continuing the example, moving the
    /// touch straight left gives atan2(0, -1) = 180, minus 90 = 90, so the list turns to 90 + 30 =
    /// 120 degrees. The selected index is then updated, and the select sound is allowed.
    /// </summary>
    private void MoveSlideGameList(Vector3 screenPoint)
    {
        if (!this.m_isSlidingGameList)
        {
            return;
        }
        Vector3 dirLocal = this.cam2d.ScreenToWorldPoint(screenPoint) - this.m_transGameListItems.position;
        float angle = (Mathf.Atan2(dirLocal.y, dirLocal.x)) * Mathf.Rad2Deg - 90;

        this.m_transGameListItems.localEulerAngles = Vector3.forward * (angle + this.m_diffRotateZ);
        this.m_enableGameSelectSound = true;
        this.UpdateCurrentGameListIndex();
    }

    private void EndSlideGameList(Vector3 screenPoint)
    {
        this.m_isSlidingGameList = false;
    }

    /// <summary>
    /// Uses the same m_diffRotateZ field as the game list, so the offset comes from whichever slide
    /// last stored it.
    /// </summary>
    private void MoveSlideRateList(Vector3 screenPoint)
    {
        if (!this.m_isSlidingRateList)
        {
            return;
        }
        Vector3 dirLocal = this.cam2d.ScreenToWorldPoint(screenPoint) - this.m_transRateListItems.position;
        float angle = (Mathf.Atan2(dirLocal.y, dirLocal.x)) * Mathf.Rad2Deg - 90;

        this.m_transRateListItems.localEulerAngles = Vector3.forward * (angle + this.m_diffRotateZ);
        this.UpdateCurrentRateListIndex();
    }

    private void EndSlideRateList(Vector3 screenPoint)
    {
        this.m_isSlidingRateList = false;
    }

    private void HideGameList()
    {
        this.StartCoroutine(this.CoroutineHideGameList());
    }

    /// <summary>
    /// Plays the game list close trigger and hides its glow right away. After 0.333 s it
    /// deactivates the list and closes the menu.
    /// </summary>
    private IEnumerator CoroutineHideGameList()
    {
        this.m_animatorGameList.speed = 0f;
        this.m_animatorGameList.SetTrigger("GameListClose");
        this.m_animatorGameList.speed = 1f;

        this.m_transOnlineGameListEffect.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.333f);
        this.m_transGameList.gameObject.SetActive(false);

        this.menu.MenuClose();
    }

    public override void CloseExchangePopupView()
    {
        // Depth of field is switched off and the menu is shown even when no exchange popup exists.
        DeactiveDoF();

        OnShowMenu();
        if (m_exchangePopupView != null) {
            exchangePopupView.Close();
            // destroyは0.1秒後に叩く
            Destroy(exchangePopupView.gameObject, 0.1f);
        }
    }

    /// <summary>
    /// After 0.5 s the gift popup object is destroyed and the token exchange popup's received state
    /// is cleared. The touch state then goes back to token exchange. A tutorial triggered by
    /// closing the gift opens after the wait time that the tutorial manager reports.
    /// </summary>
    private IEnumerator closeGiftGetPopup() 
    {
        yield return new WaitForSeconds( 0.5f );
        Destroy(m_giftGetPopupObj);
        m_giftGetPopupObj = null;

        m_tokenExchangePopup.ClearGet();
        SetNextTouchEventState(TokenExchangeTouchState.I);
        float waitTime;
        TutorialId id = Singleton<TutorialManager>.I.IsTriggerGiftClose(out waitTime);
        if (id != TutorialId.None)
        {
            Util.SetTimeOut(waitTime, () =>
            {
                Singleton<TutorialManager>.I.Open(id);
            });
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // The chat is visible only in the default touch state and only once the final tutorial id
        // is recorded; this is re-evaluated every frame.
        this.freeChatView.gameObject.SetActive(m_touchEventState == DefaultTouchEventState.I && Singleton<ServerDataManager>.I.ExistUserTutorial(Singleton<TutorialManager>.I.GetEndTutorialId()));

        // While the common UI is active, the virtual stick is hidden and deactivated each frame.
        if (Singleton<CommonUIManager>.I.IsActive() && this.m_virtualStick != null)
        {
            this.m_virtualStick.SetVirtualStickDisp(false);
            this.m_virtualStick.gameObject.SetActive(false);
        }

        this.m_playerHandleTouchEvent.OnUpdate();

        this.m_vipRoomBgView.OnUpdate();

        // //query読み込みでアバター変更の場合、キャラが変更されていなかったので処置
        int modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(Singleton<ServerDataManager>.I.user.avatarId);
        // Compared every frame, so an avatar change made elsewhere leads to a model refresh the
        // next time this runs.
        if (m_casinoPlayerView != null && Singleton<ServerDataManager>.I.user != null)
        {
            if (m_casinoPlayerView.charaId != modelId)
            {
                m_casinoPlayerView.RefreshModelAsync(modelId);		// 新しいアバターにModelを変更
            }
        }
        // The flag is consumed once: it is reset before the name is set, so the name is refreshed
        // a single time for each request.
        if (Singleton<LocalDataManager>.I.userLevelRefresh)
        {
            Singleton<LocalDataManager>.I.userLevelRefresh = false;
            m_casinoPlayerView.SetPlayerName(Singleton<ServerDataManager>.I.user.name);
        }

        // チャンネル人数カウンター更新
        if (Singleton<ServerDataManager>.I.ExistUserTutorial(Singleton<TutorialManager>.I.GetEndTutorialId()) && Singleton<ServerDataManager>.I.CheckMessageCountTime())
        {
            Singleton<ServerDataManager>.I.MessageCountRefresh();
        }
    }

    /// <summary>
    /// m_bArrow3dFirst and m_arrowTime are handed to TutorialManager.CasinoArrow and updated by it
    /// each frame; they keep the 3D tutorial arrow's state between frames.
    /// </summary>
    bool m_bArrow3dFirst = false;
    float m_arrowTime = 0f;

    protected override void LateUpdate()
    {
        // Nothing here runs before the controller reports ready, so queued popups wait until
        // loading is complete.
        if(!this.ready)
        {
            return;
        }

        // 3Dチュートリアル
        m_bArrow3dFirst = Singleton<TutorialManager>.I.CasinoArrow(m_bArrow3dFirst, ref m_arrowTime);


        // At most one popup leaves the queue per frame, and only in the default touch state with
        // no tutorial open. A popup that switches the touch state, like the exchange ones,
        // therefore holds back the rest until the state is default again.
        if (0 < this.m_popupQueue.Count && m_touchEventState == DefaultTouchEventState.I && !Singleton<TutorialManager>.I.IsOpened())
        {
            System.Action popup = this.m_popupQueue.Dequeue();
            popup();
        }
    }

    /// <summary>
    /// Destroys every game list item object and then empties the list, so no stale references
    /// remain.
    /// </summary>
    private void ClearGameListItems()
    {
        foreach (OnlineGameListItemViewV2 obj in this.m_objGameListItemViews)
        {
            Destroy(obj.gameObject);
        }
        this.m_objGameListItemViews.Clear();
    }

	
#region WEBSOCKET

    public override bool OnMessage(WebSocket web, Dictionary<string, object> json)
    {
        // When the base handler rejects the message, this returns false at once. A message without
        // "msg" counts as handled.
        if (!base.OnMessage(web, json))
        {
            return false;
        }

        if (!json.ContainsKey("msg"))
        {
            return true;
        }
        string msg = json["msg"] as string;

        switch (msg)
        {
            // 自分が入室
            case "in":
                this.freeChatView.EnabledChatAlert(false);

                if (json.ContainsKey("chatFrees"))
                {
                    List<object> chatFrees = json["chatFrees"] as List<object>;
                    // Chat history is added from the last entry to the first. With three entries,
                    // indexes 2, 1 and 0 are added in that order. After that, CheckChatTime
                    // decides from the entry the view stores last whether the alert shows.
                    for (int i = chatFrees.Count; i > 0; i--)
                    {
                        Dictionary<string, object> chatFreeJson = chatFrees[i - 1] as Dictionary<string, object>;
                        AddFreeChat(chatFreeJson);
                    }
                    CheckChatTime();
                }

                break;

            // 他プレイが入室
            case "watching":
                {
                    // Each player in "players" becomes a WatchingPlayer added to the room.
                    List<Dictionary<string, object>> inJsons = Util.ParseListDictionary(json, "players");
                    {
                        foreach (var inJson in inJsons)
                        {
                            AddWatchingPlayer(new WatchingPlayer(inJson));
                        }
                    }
                    break;
                }
            case "unsetWatching":
                // A missing "uid" becomes 0, which is then passed on to RemoveWatchingPlayer.
                int userId = Util.ParseInt(json, "uid",0);
                RemoveWatchingPlayer(userId);
                break;

            // フリーチャット
            case "chatFree":
                AddFreeChat(json);

                // A new chat line raises the alert only while the chat view is closed.
                if (!this.freeChatView.isOpen)
                {
                    this.freeChatView.EnabledChatAlert(true);
                }
                break;

            case "rmChatFree":
                int id = Util.ParseInt(json, "rmId", 0);
                this.freeChatView.RemoveFreeChat(id);
                // The chat entry with "rmId" is removed from the view; a missing "rmId" is read as
                // 0.
                break;

            default:
                break;
        }
        return true;
    }

    private void AddFreeChat(Dictionary<string, object> json)
    {
        // Reads the message id, the sender name "nm" and the text. If "ts" is missing, TryGetValue
        // leaves null, and that null goes to Util.ConvertLong.
        int id = Util.ParseInt(json, "id", 0);
        string name = json["nm"] as string;
        string text = json["text"] as string;
        object dateTimeValue;
        json.TryGetValue("ts", out dateTimeValue);
        long dateTime = Util.ConvertLong(dateTimeValue);

        FreeChat freeChat = FreeChat.ParseFreeChat(id, name, text, dateTime);
        this.freeChatView.SetFreeChat(freeChat);
    }

    /// <summary>
    /// Turns the alert on when the last stored chat is at most 60 seconds old. Example: with a Unix
    /// time of 1000, a chat at 950 has 50 seconds passed and turns the alert on; one at 900 has 100
    /// seconds passed and turns it off. With no chats, the alert is left as it was.
    /// </summary>
    private void CheckChatTime()
    {
        int countID = freeChatView.GetFreeChatCount();
        if (countID == 0)
        {
            return;
        }
        FreeChat freeChat = freeChatView.GetFreeChat(countID- 1);
        long nowTime = Util.UnixTimestamp;
        long passTime = nowTime - freeChat.dateTime;

        long checkTime = 60;
        if (passTime <= checkTime)
        {
            this.freeChatView.EnabledChatAlert(true);
        }
        else
        {
            this.freeChatView.EnabledChatAlert(false);
        }
    }

#endregion

    /// <summary>
    /// Starts the collect effect coroutine. When a resort controller is given, its effect entry
    /// count is decremented first.
    /// </summary>
    public void ShowCollectEffect( ResortController controller = null )
    {
        StartCoroutine(CollectEffect( controller ) );
    }

    private IEnumerator CollectEffect( ResortController controller )
    {
        if( controller != null )
            controller.SubEffectEntryCount();

        // Each pass shows and removes the first entry. The loop breaks as soon as the list is
        // empty, so with three entries the icons appear at 0, 0.8 and 1.6 s. With an empty list it
        // breaks at once.
        while(true)
        {
            if( m_collectEffectList.Count > 0 )
            {
                m_collectEffectList[0].ShowIcon();
                m_collectEffectList.RemoveAt( 0 );
            }

            if( m_collectEffectList.Count == 0 )
                break;

            yield return new WaitForSeconds( 0.8f );
        }

        // A final 2 s wait runs after the last icon, and also when the list was empty from the
        // start.
        yield return new WaitForSeconds( 2.0f );
    }

    protected override void OnDestroy()
    {
        // Drops the prefab references and clears the item lists. Depth of field is turned off only
        // if the post-effect manager instance still exists.
        base.OnDestroy();
        this.m_prefabGameListItemView = null;
        if (this.m_objGameListItemViews != null)
        {
            this.m_objGameListItemViews.Clear();
        }

        this.m_prefabRateListItemView = null;
        if (this.m_objRateListItemViews != null)
        {
            this.m_objRateListItemViews.Clear();
        }

        if( PostEffectManager.HasInstance() )
           Singleton<PostEffectManager>.I.DeactiveDoF();

        // The player's position is kept for the next entry only when m_saveCachedPlayerPos is set.
        // Otherwise it is reset to zero, and the next entry then starts at the background start
        // position.
        if (m_casinoPlayerView != null && this.m_saveCachedPlayerPos)
        {
            s_playerInitPos = m_casinoPlayerView.transform.position;
        }
        else
        {
            s_playerInitPos = Vector3.zero;
        }
    }

    #region IOnlineCasinoController

    /// <summary>
    /// Player-list and player-entry events need no handling in this room; the overrides are empty.
    /// </summary>
    public override void OnPlayers()
    {

    }

    public override void OnInPlayer(OnlinePlayer player)
    {

    }

    public override void OnClosed(WebSocket web, UInt16 code, string msg)
    {
        base.OnClosed(web, code, msg);
    }

    #endregion
#region DivisionRanking

    public void GetDivisionRanking()
    {
        // Before tutorial 45 is recorded, the dummy rank "ZZZ" is shown with no server call.
        // EnqueueRankingPopup later stops on that same value.
        if (!Singleton<ServerDataManager>.I.ExistUserTutorial(45))
        {
            string rank = "ZZZ";
            this.m_userDivisionStatusView.SetDummyDivisionRanking(rank);

            if (this.m_casinoPlayerView != null)
            {
                this.m_casinoPlayerView.SetLeagueRank(rank);
            }
        }
        else
        {
            Singleton<NetworkManager>.I.Post("/ajax/ranking/mydivision", null, null, (dic) =>
            {
                // User data and the division panel are updated only when both "my" and "rNum" are
                // present. The player's league rank is set from user.rank1 either way.
                if (dic.ContainsKey("my") && dic.ContainsKey("rNum"))
                {
                    Singleton<ServerDataManager>.I.ParseUser(dic);
                    this.m_userDivisionStatusView.SetDivisionRanking(dic);
                }

                if (this.m_casinoPlayerView != null)
                {
                    this.m_casinoPlayerView.SetLeagueRank(Singleton<ServerDataManager>.I.user.rank1);
                }

                return;
            });

        }
    }

#endregion


private void EnqueueGotoExchangePopup()
    {
        // The action comes from the init parameters. Each case only enqueues a closure, and
        // LateUpdate runs it later; the closure keeps its own reference to param.
        Dictionary<string, object> param = this.dicInitParam;
        if (param == null || !param.ContainsKey("action"))
        {
            return;
        }

        string action = param ["action"] as string;
        switch (action)
        {
            case "GoToExchange":
                this.m_popupQueue.Enqueue(() =>
                {
                    // Opens the exchange popup and switches to its touch state. This holds back
                    // further queued popups until the state returns to default.
                    ActiveDoF( false );
                    this.exchangePopupView.Open();
                    this.SetNextTouchEventState(ExchangePopUpTouchEventState.I);
                });
                break;
            case "TokenExchange":
                this.m_popupQueue.Enqueue(() =>
                {
                    // With "requiredItems" present, the token exchange view opens filtered by
                    // those items and gets no controller. Otherwise it opens unfiltered with this
                    // controller passed in.
                    if( param.ContainsKey( "requiredItems" ) )
                    {
                        this.tokenExchangeView.Open(null, TokenExchangeViewAbstract.SearchType.Item, param["requiredItems"] as string);
                    }
                    else
                    {
                        this.tokenExchangeView.Open(this, TokenExchangeViewAbstract.SearchType.All, string.Empty);
                    }
                    float waitTime;
                    TutorialId id = Singleton<TutorialManager>.I.IsTriggerGiftOpen(out waitTime);
                    if (id != TutorialId.None)
                    {
                        Util.SetTimeOut(waitTime, () =>
                        {
                            Singleton<TutorialManager>.I.Open(id);
                        });
                    }
                    SetNextTouchEventState(TokenExchangeTouchState.I);
                });
                break;

            default:
                break;
        }
    }

    private void EnqueueRankingPopup()
    {
        Singleton<NetworkManager>.I.Get("/ajax/ranking/result", null, null, (response) =>
        {
            // Nothing is parsed or notified for the dummy rank, so the present data in the
            // response is not applied either.
            if(Singleton<ServerDataManager>.I.user.rank1 == "ZZZ")
            {
                // ランクZZZの場合、リザルトがないので通知もしない
                return;
            }
            // Present data is parsed before the counters, so it is applied even when "gameCounts"
            // is missing.
            Singleton<ServerDataManager>.I.ParseUserPresent(response);
            if (response.ContainsKey("gameCounts"))
            {
                List<int> gameCounts = Util.ParseListInt(response, "gameCounts");
                //ランキング
                if (gameCounts.Count >= 7)
                {
                    int type = (int)GameTabType.Ranking;
                    // ルーレット
                    int achievement = 68;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback,false);
                    // ブラックジャック
                    type = (int)GameTabType.BlackJack;
                    achievement = 65;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback, false);
                    // バカラ
                    type = (int)GameTabType.Baccarat;
                    achievement = 63;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback, false);
                    // ポーカー
                    type = (int)GameTabType.Poker;
                    achievement = 69;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback, false);
                    // スロット
                    type = (int)GameTabType.Slot;
                    achievement = 66;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback, false);
                    // ビンゴ
                    type = (int)GameTabType.Bingo;
                    achievement = 64;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback, false);
                    // プレイ時間 ビンゴ(東郷公会は含まない)
                    type = 6;
                    achievement = 67;
                    m_achievementNotification.SendNotifyAchievement(achievement, gameCounts[type - 1], m_popupQueue, GameInformationViewCallback, false);
                }

                //ファイブリール
                if (gameCounts.Count >= 10)
                {
                    int fiveIndex = 10;
                    int fiveReelAchievement = 97;
                    m_achievementNotification.SendNotifyAchievement(fiveReelAchievement, gameCounts[fiveIndex - 1], m_popupQueue, GameInformationViewCallback, false);
                }
                //ファイブ「ジャックポット」
                if (gameCounts.Count >= 11)
                {
                    int jackpotIndex = 11;
                    int jackpotAchievement = 99;
                    m_achievementNotification.SendNotifyAchievement(jackpotAchievement, gameCounts[jackpotIndex - 1], m_popupQueue, GameInformationViewCallback, false);
                }

            }

        return;
        }, null, (NetworkManager.RequestOptions)5);
    }

    private void GetUnlockedReward()
    {
        // The game type sent is None when there are no casino rewards. Otherwise it is the last
        // online game type played, sent as its integer value under "game".
        OnlineGame.Type gameType = OnlineGame.Type.None;
        if( Singleton<ServerDataManager>.I.casinoRewards.Count > 0)
        {
            gameType = Singleton<LocalDataManager>.I.latestOnlineGameType;
        }
        Singleton<NetworkManager>.I.Post("/ajax/casinoreward/getunlocked", new string[] { "game", ((int)gameType).ToString() }, null, (dic) =>
        {
            List<CasinoReward> rewards = Singleton<ServerDataManager>.I.ParseCasinoReward(dic);
            List<CasinoReward> nextOpenList = new List<CasinoReward>();

            m_newRewardList.Clear();
            // A reward can land in both lists: new ones go to m_newRewardList and next-open ones
            // to the local list that is updated below.
            foreach (CasinoReward reward in rewards)
            {
                if (reward.isNew)
                {
                    m_newRewardList.Add(reward);
                };

                if(reward.isNextOpen)
                {
                    nextOpenList.Add(reward);
                }
            }

            // The exchange count achievement is checked only when "exCnt" is in the response.
            if(dic.ContainsKey("exCnt"))
            {
                int exCnt = Util.ParseInt(dic, "exCnt", 0);
                int exKind = 58;
                m_achievementNotification.SendNotifyAchievement(exKind, exCnt, m_popupQueue, GameInformationViewCallback, false);
            }

            Dictionary<string, object> playSummary = dic["casinoPlaySummary"] as Dictionary<string, object>;

            //　カジノ入社ギフト
            int totalIndex = 59;
            // The total-bet and total-win counts are always notified; a missing key in the summary
            // is read as 0.
            m_achievementNotification.SendNotifyAchievement(
                totalIndex,
                Util.ParseInt(playSummary, "totalBetChip", 0),
                m_popupQueue, GameInformationViewCallback, false
            );
            //　カジノ重役出勤ギフト
            int totalWinIndex = 27;
            m_achievementNotification.SendNotifyAchievement(
                totalWinIndex,
                Util.ParseInt(playSummary,"totalWinChip",0),
                m_popupQueue, GameInformationViewCallback, false
                );
            // ファイブリール
            if( playSummary.ContainsKey("fivereel"))
            {
                int fiveReelAchievement = 84;
                m_achievementNotification.SendNotifyAchievement(
                    fiveReelAchievement,
                    Util.ParseInt(playSummary, "fivereel", 0),
                    m_popupQueue, GameInformationViewCallback, false
                    );
                //ファイブリールギフトオープン
                foreach (CasinoReward item in nextOpenList)
                {
                    if (item.game == (int)OnlineGame.Type.FiveReels)
                    {
                        item.playCount = Util.ParseInt(playSummary, "fivereel", 0);
                    }
                }
            }

            // ファイブ「ジャックポット」
            if (playSummary.ContainsKey("fiveJC"))
            {
                int fiveJackpotAchievement = 87;
                m_achievementNotification.SendNotifyAchievement(
                    fiveJackpotAchievement,
                    Util.ParseInt(playSummary, "fiveJC", 0),
                    m_popupQueue, GameInformationViewCallback, false
                    );
            }
            // 「ファイブ・ゴールド・コインズ」
            if( playSummary.ContainsKey("fiveGC"))
            {
                int fiveCoinAchievement = 85;
                m_achievementNotification.SendNotifyAchievement(
                        fiveCoinAchievement,
                        Util.ParseInt(playSummary,"fiveGC",0),
                        m_popupQueue, GameInformationViewCallback, false
                        );
            }

            // 「ファイブ「セブンズ」
            if( playSummary.ContainsKey("fiveSC"))
            {
                int fiveSavenAchievement = 86;
                m_achievementNotification.SendNotifyAchievement(
                        fiveSavenAchievement,
                        Util.ParseInt( playSummary,"fiveSC",0),
                        m_popupQueue, GameInformationViewCallback, false
                        );
            }

            // ビギナーズラック
            if( playSummary.ContainsKey("maxOnceTotal"))
            {
                // Notified with a long value, so this counter is not limited to int.
                m_achievementNotification.SendNotifyAchievement(
                    73,
                    Util.ParseLong( playSummary, "maxOnceTotal" ),
                    m_popupQueue, GameInformationViewCallback, false
                );
            }

            //解放ジャックポットが増えた可能性があるので	
            m_vipRoomBgView.RefreshMachineIconInfo();

            return;
        } );
    }

    /// <summary>
    /// The escape key does nothing in this room.
    /// </summary>
    protected override void OnEscapeKey()
    {
    }

    #region ICasinoController
    /// <summary>
    /// Refreshes the user and gold display. If the exchange popup is open, its item list is rebuilt
    /// from the start position.
    /// </summary>
    public override void UpdateUserStatus()
    {
        this.userStatus.SetUser(Singleton<ServerDataManager>.I.user);
        this.userStatus.SetGold(Singleton<CasinoApp>.I.gold);

        if (this.IsOpenExchangePopup())
        {
            this.exchangePopupView.SetStartPosition();
            this.exchangePopupView.DestroyExchangeItemAll();
            this.exchangePopupView.DrawChipExtensionBreakThrough();
        }
    }

    public override UserStatusPopupView GetUserStatusPopupView()
    {
        return this.UserStatusPopupView;
    }

    #endregion

    /// <summary>
    /// Stores the start and target local positions that the warp state and updateHandlerWarp read.
    /// The current touch state is then terminated, and the warp state is set and initialised
    /// directly.
    /// </summary>
    public void Warp(Vector3 nextPos)
    {
        // 移動前の行動を終了したりプレイヤー状態を移動にもっていく
        m_warpPrevPos = m_casinoPlayerView.transform.localPosition;
        m_warpNextPos = nextPos;

        m_touchEventState.Terminate(this);
        this.m_touchEventState = WarpTouchEventState.I;
        m_touchEventState.Init(this);
    }

    public void InitPlayerChara()
    {
        InitPlayer();
    }

    /// <summary>
    /// Sets the start position back to the background's start point. OnDestroy overwrites
    /// s_playerInitPos, so this only holds until then.
    /// </summary>
    public void ResetPlayerCharaPos()
    {
        s_playerInitPos = m_vipRoomBgView.GetPlayerStartPos();
    }

    /// <summary>
    /// One shared instance runs each warp, and Init resets its fields. It goes through FADE_OUT,
    /// MOVE and FADE_IN in LateUpdate. After that m_end is set, and HandleTouchEvent destroys the
    /// effects and returns the default state; until then it returns null.
    /// </summary>
    protected class WarpTouchEventState : SimpleSingleton<WarpTouchEventState>, TouchEventState
    {
        public void Init(OnlineCasinoControllerAbstract ctrl)
        {
            OnlineVipRoomController controller = ctrl as OnlineVipRoomController;
            if (controller == null) return;

            m_renderers.Clear();
            m_shaderName.Clear();
            m_nowThreshold = THRESHOLD_START;
            m_end = false;
            m_time = 0.0f;

            // Every renderer under the model, inactive ones included, gets the warp shader.
            // Original shader names are saved in the same order, so FADE_IN can restore them by
            // index.
            Renderer[] renderers = controller.m_casinoPlayerView.model.root.transform.GetComponentsInChildren<Renderer>(true);
            foreach(Renderer renderer in renderers)
            {
                m_shaderName.Add(renderer.material.shader.name);
                renderer.material.shader = Resources.Load<Shader>("Shaders/VipRoom/Warp");
                renderer.material.SetColor("_Color", EFFECT_COLOR);
                renderer.material.SetFloat("_Threshold", m_nowThreshold);
                renderer.material.renderQueue = 3020;
                m_renderers.Add(renderer);
            }

            controller.HideMenu();

            controller.m_casinoPlayerView.collider.enabled = false;
            controller.m_casinoPlayerView.Show2D(false);

            // When the start is higher than the target, the out-effect is placed on the upper
            // anchor, otherwise on the lower one. In MOVE the in-effect is placed on the opposite
            // anchor.
            bool isDownToUp = controller.m_warpPrevPos.y > controller.m_warpNextPos.y;
            m_refEffect = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.VipRoom__Bg, "waapu");
            m_outEffect = Util.GetInstantiateGameObject(m_refEffect, isDownToUp ? controller.m_vipRoomBgView.m_warpEffectUpper : controller.m_vipRoomBgView.m_warpEffectLower);
            m_outEffect.transform.localEulerAngles = new Vector3(-90.0f, 0.0f, 0.0f);
            Singleton<SoundManager>.I.PlaySound(619);

            m_phase = PHASE.FADE_OUT;
        }

        /// <summary>
        /// Brings back the menu and the player's 2D display. Warp calls this on the state it
        /// leaves, so a new warp started during another would run it on the warp state as well.
        /// </summary>
        public void Terminate(OnlineCasinoControllerAbstract ctrl)
        {
            ctrl.ShowMenu();

            OnlineVipRoomController controller = ctrl as OnlineVipRoomController;
            if (controller != null)
            {
                controller.m_casinoPlayerView.Show2D(true);
            }
        }

        public OnlineCasinoControllerAbstract.TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
        {
            // Once the warp ends, both effect instances are destroyed and the prefab reference is
            // dropped, and control goes back to the default state.
            if(m_end)
            {
                if (m_outEffect != null)
                {
                    GameObject.Destroy(m_outEffect);
                    m_outEffect = null;
                }
                if (m_inEffect != null)
                {
                    GameObject.Destroy(m_inEffect);
                    m_inEffect = null;
                }
                m_refEffect = null;

                return DefaultTouchEventState.I;
            }
            return null;
        }

        public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
        {
            switch(m_phase)
            {
                case PHASE.FADE_OUT:
                    {
                        m_time += Time.deltaTime;

                        // Threshold = -4 + 4.5 * t over 1 s; at t = 0.5 it is -1.75, and it
                        // approaches 0.5 (THRESHOLD_END) near the end.
                        if (m_time < FADE_OUT_TIME)
                        {
                            m_nowThreshold = THRESHOLD_START + (THRESHOLD_SPEED * m_time);
                            foreach (Renderer renderer in m_renderers)
                            {
                                renderer.material.SetFloat("_Threshold", m_nowThreshold);
                            }
                        }
                        else
                        {
                            // Once fade-out time is reached, the 3D model is hidden. The iTween
                            // value 0 to 1 is then started on the controller's object, and it
                            // calls updateHandlerWarp for each step of the path.
                            OnlineVipRoomController controller = ctrl as OnlineVipRoomController;
                            if (controller != null)
                            {
                                controller.m_casinoPlayerView.Show3D(false);
                            }

                            m_time = 0.0f;
                            m_phase = PHASE.MOVE;

                            iTween.ValueTo(ctrl.gameObject, iTween.Hash(
                                "from", 0.0f, "to", 1.0f, "time", MOVE_TIME,
                                "easetype", iTween.EaseType.easeOutCirc,
                                "onupdate", "updateHandlerWarp"
                                ));
                        }
                    }
                    break;
                case PHASE.MOVE:
                    {
                        OnlineVipRoomController controller = ctrl as OnlineVipRoomController;
                        if (controller == null) return;

                        // The state keeps its own timer beside the iTween. At MOVE_TIME it places
                        // the player exactly at the target, re-enables the collider, shows the
                        // model and spawns the arrival effect.
                        m_time += Time.deltaTime;
                        if(m_time >= MOVE_TIME)
                        {
                            controller.m_casinoPlayerView.transform.localPosition = controller.m_warpNextPos;
                            controller.m_casinoPlayerView.collider.enabled = true;
                            controller.m_casinoPlayerView.Show3D(true);

                            m_time = 0.0f;

                            bool isDownToUp = controller.m_warpPrevPos.y > controller.m_warpNextPos.y;
                            m_inEffect = Util.GetInstantiateGameObject(m_refEffect, isDownToUp ? controller.m_vipRoomBgView.m_warpEffectLower : controller.m_vipRoomBgView.m_warpEffectUpper);
                            m_inEffect.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
                            m_inEffect.transform.localPosition = new Vector3(0,2.26f,0);

                            Singleton<SoundManager>.I.PlaySound(620);
                            m_phase = PHASE.FADE_IN;
                        }
                    }
                    break;
                case PHASE.FADE_IN:
                    {
                        m_time += Time.deltaTime;

                        if(m_time < FADE_IN_TIME)
                        {
                            // The threshold reverses: 0.5 - 4.5 * t, so at t = 0.5 it is -1.75
                            // again and heads back to -4.
                            m_nowThreshold = THRESHOLD_END - (THRESHOLD_SPEED * m_time);
                            foreach (Renderer renderer in m_renderers)
                            {
                                renderer.material.SetFloat("_Threshold", m_nowThreshold);
                            }
                        }
                        else
                        {
                            // Original shader names containing "Metallic" get the Metallic shader,
                            // and all others get Toon. The color is then set to white and the
                            // render queue to 2001. Index i follows the order saved in Init.
                            int i = 0;
                            foreach (Renderer renderer in m_renderers)
                            {
                                string originalShaderName = m_shaderName[i];
                                if ( originalShaderName.Contains("Metallic") )
                                {
                                    renderer.material.shader = Resources.Load<Shader>("Shaders/Metallic");
                                }
                                else
                                {
                                    renderer.material.shader = Resources.Load<Shader>("Shaders/Toon");
                                }
                                renderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
                                renderer.material.renderQueue = 2001;
                                i++;

                            }

                            m_end = true;
                        }
                    }
                    break;
            }
        }

        private enum PHASE
        {
            FADE_OUT,
            MOVE,
            FADE_IN,
        }

        /// <summary>
        /// With the speed of 4.5 over a 1 s fade, the threshold moves from -4 to 0.5, which is the
        /// span between start and end.
        /// </summary>
        private const float THRESHOLD_START = -4.0f;
        private const float THRESHOLD_END = 0.5f;
        private const float THRESHOLD_SPEED = 4.5f;
        private const float FADE_IN_TIME = 1.0f;
        private const float MOVE_TIME = 1.0f;
        private const float FADE_OUT_TIME = 1.0f;

        private PHASE m_phase;
        private bool m_end;
        
        private List<Renderer> m_renderers = new List<Renderer>();
        private List<string> m_shaderName = new List<string>();
        private float m_time;
        private float m_nowThreshold = THRESHOLD_START;
        /// <summary>
        /// The tint applied with the warp shader: white at half alpha.
        /// </summary>
        private Color EFFECT_COLOR = new Color(1,1,1,0.5f);
        private GameObject m_refEffect;
        private GameObject m_outEffect;
        private GameObject m_inEffect;
    };

    //TokenExchange
    public void InitVipSlotEffect(bool isSicbo = false)
    {
        // Passes the slot effect calls through to the background view, which does the work.
        m_vipRoomBgView.InitVipSlotEffect(isSicbo);
    }
    public void SetVipSlotEffect(float thresold)
    {
        m_vipRoomBgView.SetVipSlotEffect( thresold );
    }

    public void ResetSlotEffectShader()
    {
        m_vipRoomBgView.ResetSlotEffectShader();
    }

    protected override bool IsLoadRequestCasinoBg()
    {
        // Reports false for this room.
        return false;
    }

    protected override void checkCasinoBgSicBo(Dictionary<string, object> res)
    {
        // "sicbo" equal to 1 enables sic bo on the background and sets m_isSicBo, and any other
        // value disables both. A missing key leaves both unchanged.
        if (res.ContainsKey("sicbo"))
        {
            int isSicBo = Util.ParseInt(res, "sicbo");
            m_vipRoomBgView.SicBoEnable(isSicBo == 1 ? true : false);
			m_isSicBo = isSicBo == 1 ? true : false;
        }
    }

	//タイムセール対応
	public bool m_isSicBo = false;

    //Warp
    [SerializeField] public GameObject m_vipStartCameraRoot;
	
    Vector3 m_warpPrevPos;
    Vector3 m_warpNextPos;
    private void updateHandlerWarp(float value)
    {
        // The middle control point keeps the higher height. Moving down, it takes the target's x
        // and z at the start height; moving up, the start's x and z at the target height. Example:
        // start (0, 5, 0) and target (4, 0, 4) give the point (4, 5, 4).
        Vector3 interPos = m_warpPrevPos.y > m_warpNextPos.y ?
            new Vector3(m_warpNextPos.x, m_warpPrevPos.y, m_warpNextPos.z) :
            new Vector3(m_warpPrevPos.x, m_warpNextPos.y, m_warpPrevPos.z);

        Vector3[] path = new Vector3[]
            {
                m_warpPrevPos, interPos, m_warpNextPos
            };
        BezierCurve bezierCurve = new BezierCurve(path);

        // value runs from 0 to 1 with easeOutCirc over MOVE_TIME. The player's local position
        // follows the curve, and the warp state sets the exact target once its own timer ends.
        m_casinoPlayerView.transform.localPosition = bezierCurve.Evaluate(value);
    }
}
