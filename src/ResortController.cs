/*
 * Holds the resort scene's UI references, its lazily created popups and views, and the state used
 * while a building is selected or moved. Most popup properties share one pattern: they return the
 * cached instance if it exists, and otherwise instantiate a prefab through Util.GetResourceObject
 * under a given parent and then set its scale or camera. So the first access creates the view. The
 * matching IsOpen… or IsPlaying… checks return false for a view never created, and never create
 * it. Destroy… methods pass the cached field by reference to Util.DestroyResourceObject. Tutorial
 * progress decides which menu buttons can be used, and ReceiveMessageEndTutorial unlocks them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// リゾートシーンの全体の管理クラス
///</summary>
public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
	/// <summary>
	/// ActiveUserBuildingsAlphaWithoutSelectedView applies this alpha to every building except the
	/// selected one. A value of 1 restores them.
	/// </summary>
	private const float BUILDING_ALPHA_WITHOUT_SELECTTED_VIEW = 0.7f;	// 他の施設の透過値
	private const float DESTROY_BEFOR_EFFECT_TIME = 5.0f;					// エフェクト終了から施設消滅までの時間
	private const float DESTROY_AREA_EFFECT_TIME = 3.0f;				// 消滅エフェクト発生範囲表示の時間
	
	private const float FADE_WAIT_TIME = 0.5f;
	private const float FADE_OUT_TIME = 1.0f;
	private const float FADE_IN_TIME = 2.0f;

	// サーバークエリー用
	private int m_LastCollectedAt = (int)Util.UnixTimestamp;
	private readonly double QUEUING_SEC = 5d;	// キューデータ貯まり待ち時間

	// レベルアップ再生用
	[SerializeField] private Transform m_trans2dLevelup;				// レベルアップ演出用2Dカメラ親
	[SerializeField] private Camera m_cameraLevelup;				// レベルアップ演出用2Dカメラ

	#region **** UI ****
	[SerializeField] private GameObject m_objNoticePresentBtn;
	[SerializeField] private UILabel m_newPresentCountText;
	[SerializeField] private GameObject m_objNewPresentCount;
	[SerializeField] private UILabel m_clearAchievementText;
	[SerializeField] private GameObject m_objClearAchievement;

	// 建物表示UI
	private UserBuildingButtonsView m_userBuildingButtonsView;

	// 画面比率 (全体)
	[SerializeField] private FlexibleScreen m_flexibleScreen;
	
	// 建物一覧画面 //******
	private BuildingListView m_buildingListView;		// 購入品選択画面

	// 建物、設備表示
	private UpgradePopup m_upgradePopup;				// 建物、設備情報表示（強化用）

	// ユーザー建物表示
	private UserBuildingInfoPopup m_userBuildingInfoPopup;		// ユーザー建物情報表示
	private UserSkillBuildingInfoPopup m_userSkillBuildingInfoPopup;
	private CategoryOfficeInfoPopup m_categoryOfficeInfoPopup;

	// ユーザー装飾マスター情報ポップアップ
	private DecorationInfoPopup m_userDecorationInfoPopup;
	
	// ユーザー建物表示
	private UserBuildingMovePopup m_userBuildingMovePopup;		// ユーザー建物情報表示

	// My交通機関
	private TrafficPopupView m_trafficPopupView;

	// マップ編集 //*******
	[SerializeField] private GameObject m_editMapViewRoot;
	/// <summary>
	/// Returned as-is by IsOpenEditMapViewRoot and starts false. Nothing shown here sets it.
	/// </summary>
	bool m_editMapViewRootOpen = false;
	[SerializeField] private GameObject m_editMapViewWrapper;
	/// <summary>
	/// Stays null until CreateEditMapView runs. The editMapView property does not create it.
	/// </summary>
	private ResortEditMapView m_editMapView;

	[SerializeField] public GameObject m_casinoButton;
	[SerializeField] public GameObject m_routeButton;

	[SerializeField] private CollectSpeedupBtnCtrl m_collectSpeedup;
	[SerializeField] public GameObject m_secretary;
	[SerializeField] private GameObject m_tatemonoMojiEffectRoot;

	[SerializeField]private GameObject m_winRankingButton;
	[SerializeField]private GameObject m_winRankingResultButton;

	/// <summary>
	/// ビューオブジェクト切り替え関係
	/// </summary>
	ResortController.EditMapViewFactory m_editMapViewFactory = new ResortController.EditMapViewFactory();

	// レベルアップ画面
	private LevelupPopup m_levelupPopup;				// レベルアップ演出画面
	private TalkPlayer m_talkPlayer;					// 会話再生

	// 精算超スピードアップ画面	
	private CollectSpeedupPopup m_collectSpeedupPopup;
	private CollectSpeedupCustomPopup m_collectSpeedupCustomPopup;

	#endregion
	
	#region **** 中断用データ ****
	// 建物の選択、透過の状態
	private float m_userBuildingAlpha = -1f;

	// 建物移動時の移動後座標のマーキング
	private LineRendererDot m_lineRenderer;

	// 選択中のユーザー建物(画面遷移での処理用)
	private UserBuilding m_selectUserBuilding = null;
	private ResortCharaView m_selectResortCharaView = null;
	private UserDecoration m_selectUserDecoration = null;
	#endregion

	#region **** ポップアップ ****
	private PersonAchievementPopup m_personAchievementPopup;	// エージェント評判ポップアップ
	private AvatarGetPopup m_avatarGetPopup;	// アバター取得ポップアップ
	private CharaEventPopup m_charaEventPopup;	// キャラクターイベント
	private BusInfoPopup m_busInfoPopup;							// バス情報ポップアップ
	private PlaneFerryInfoPopup m_planeFerryInfoPopup;							// 旅客機フェリー情報ポップアップ
	#endregion

	#region **** ビュー ****
	private BusStationView m_busStationView;	// バス発着場ビュー
	private PlaneFerryPortView m_planeFerryPortView;	// 旅客機フェリー発着場ビュー
	private BuildingInfoPopup m_buildingInfoPopup;						// 所持ビル情報表示
	private SkillBuildingInfoPopup m_skillBuildingInfoPopup;					// 所持ビル情報表示
	private DecorationInfoPopup m_decorationInfoPopup;					// 所持装飾情報表示
	#endregion

	#region **** ボーナスポップアップ ****
	private BonusMoneyPopup m_bonusMoneyPopup;	// おこづかいボーナスポップアップ
	#endregion

	#region **** タッチイベントステート ****
	[SerializeField] protected TouchEventState m_touchEventState;
	private TouchEventState m_beforeTouchEventState;
	private ResortCharaStatusView m_resortCharaStatusView;
	private EventScheduleListView m_eventScheduleListView;
	#endregion

	// 送信中データ
	private HashSet<int> m_sendingUserBuildingIds = new HashSet<int>();
	private HashSet<int> m_sendingPartitionIds = new HashSet<int>(); 
	/// <summary>
	/// While true, OpenBuildingListView returns at once without opening anything.
	/// </summary>
	private bool m_sendingBuildingMove = false;

	// ギフト一覧
	UserPresentListView m_userPresentView;
	
	//宝箱外部タップフラグ
	public bool m_canSelfTreasureTap = false;

	[SerializeField] private Transform m_transFixeds;
	[SerializeField] private Transform m_buildingParent;
	[SerializeField] private BuildingViewAbstract m_movingBuildingView;
	private Dictionary<int, Transform> m_movingBuildingPositionMap;
	private GameObject m_movingUserBuildingImage;
	private GameObject m_buildingShadowRoot;
	[SerializeField] private GameObject m_buildingShadow;
	private float m_movingGhostViewportMinX = 0.15f;
	private float m_movingGhostViewportMaxX = 0.85f;

	[SerializeField] private UILabel m_newBuildingCountText;
	[SerializeField] private GameObject m_objNewBuildingCount;
	[SerializeField] private UILabel m_newRouteCountLabel;
	[SerializeField] private GameObject m_objNewBusRouteCount;

	private List<OtherVisitor> m_otherVisitorList = new List<OtherVisitor>();
	public LoginAndNewsHelper m_loginAndNewsHelper;
	private Transform m_cacehdMovingCursorView;
	private int m_beforePos;
	private int m_afterPos;
	private bool m_levelupFlag;
	private bool m_levelupShowFlag;
	public bool naviShowFlag = true;
	[SerializeField] private MaskView m_mask;
	private GameObject m_tatemonoMojiEffect;
	private UserDecorationView m_createDecoView;
	private GameObject m_decoEffect;
	private HashSet<int> m_requestSendOpenUserBuildingHash = new HashSet<int>();
	private bool m_bEffectNow;
	private List<int> m_levelupLevel = new List<int>();
	private List<bool> m_levelupEntry = new List<bool>();
	private List<Dictionary<string, object>> m_levelupDic = new List<Dictionary<string, object>>();
	private List<int> m_oldExchange = new List<int>();
	private int m_effectEntryCount;
	private TutorialId m_openTutorialId;
	private float m_openTutorialWaitTime;
	private bool m_partitionOpenPopupStop;
	private float m_nextCheckTotalCasinoReward;
	private float m_nextCheckTotalSaleAchievementTime;
	private bool m_rewardPopup;
	private Queue<Action> m_popupQueue = new Queue<Action>();
	private AchievementNotification m_achievementNotification = new AchievementNotification();
	/// <summary>
	/// A pending delayed removal of a building view, paired with m_removeUserBuilding.
	/// OpenBuildingListView cancels it and removes the view at once when both are set.
	/// </summary>
	private IEnumerator m_removeUserBuildingView;
	private UserBuilding m_removeUserBuilding;
	private GameObject m_seaEffect;
	private bool m_addTrashEffect;
	private GameObject m_visitorCoinEffect;

	/// <summary>
	/// Invoked by name through Unity's SendMessage, so renaming it breaks the caller. It passes
	/// forceEndTutorial=true so buttons unlock even if server data does not yet record the tutorial
	/// as finished. It also resets touch handling to the default state and shows the menus, buttons
	/// and resort UI.
	/// </summary>
	[CalledFromSendMessage]
	public void ReceiveMessageEndTutorial()
	{
		RefreshTutorialInteractable(true);
		m_touchEventState = SimpleSingleton<DefaultTouchEventState>.I;
		m_leftMenu.SetActive(true);

		DrawNewBuildingCountText(true);

		m_bottomMenu.SetActive(true);
		ResortShowBottom("true");

		m_casinoButton.SetActive(true);
		m_routeButton.SetActive(true);
		m_collectSpeedup.SetActive(true);
		m_secretary.SetActive(true);

		ShowResortUI(true);
	}

	private void OpenShopQuestionPopup(Action success, Action failed)
	{
		StartCoroutine(OpenShopQuestionPopupCoroutine(success, failed));
	}

	/// <summary>
	/// Polls once per frame until CommonUIManager is no longer active, so the shop question is not
	/// shown over another common popup. The first callback opens the dia shop and then calls
	/// success. The second only calls failed. Either callback may be null and is then skipped.
	/// </summary>
	private IEnumerator OpenShopQuestionPopupCoroutine(Action success, Action failed)
	{
		while (Singleton<CommonUIManager>.I.IsActive())
		{
			yield return null;
		}

		Singleton<CommonUIManager>.I.ShowTextButtonPopup(
			Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"),
			Util.GetString("GO_TO_SHOP_BUTTON_TEXT"),
			() =>
			{
				menu.OpenDiaShop();
				if (success != null)
				{
					success();
				}
			},
			() =>
			{
				if (failed != null)
				{
					failed();
				}
			}
		);
	}

	/// <summary>
	/// The tutorial counts as active only when it is unfinished and not forced off. Menu buttons,
	/// the gold button and the speech bubbles are enabled only outside the tutorial. The chip
	/// button is set non-interactable in every case.
	/// </summary>
	private void RefreshTutorialInteractable(bool forceEndTutorial = false)
	{
		bool isTutorialActive = IsTutorialStateActive() && !forceEndTutorial;
		menu.SetButtonActive(!isTutorialActive);
		userStatusView.chipButton.SetInteractable(false);
		userStatusView.goldButton.SetInteractable(!isTutorialActive);

		resortManager.aiManager.fukidashiEnabled = !isTutorialActive;
	}

	/// <summary>
	/// True while the server data has no record of the tutorial id from GetActuallyEndTutorialId.
	/// </summary>
	private static bool IsTutorialStateActive()
	{
		return !Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetActuallyEndTutorialId());
	}

	#region ==== レベルアップ ====
	public Transform trans2dLevelup { get { return m_trans2dLevelup; } }						// レベルアップ演出用2Dカメラ親オブジェクト
	public Camera cameraLevelup { get { return m_cameraLevelup; } }						// レベルアップ演出用2Dカメラ
	#endregion

	#region ==== UI/ギフト ====
	/// <summary>
	/// Shows the badge with the count only when count &gt; 0. Zero or a negative count hides it and
	/// leaves the old text in place.
	/// </summary>
	public void DrawNewPresentCountText(int count)
	{
		if (count > 0)
		{
			m_newPresentCountText.text = count.ToString();
			m_objNewPresentCount.SetActive(true);
		}
		else
		{
			m_objNewPresentCount.SetActive(false);
		}
	}
	#endregion
	#region ==== UI/実績 ====
	/// <summary>
	/// Same rule as the present badge: shown with the number only for count &gt; 0.
	/// </summary>
	public void DrawClearAchievementText(int count)
	{
		if (count > 0)
		{
			m_clearAchievementText.text = count.ToString();
			m_objClearAchievement.SetActive(true);
		}
		else
		{
			m_objClearAchievement.SetActive(false);
		}
	}
	#endregion

	#region ==== 建物情報表示 ====
	/// <summary>
	/// Created on first access at the origin under trans2dUI. It receives both the 3D camera and
	/// the 2D UI camera.
	/// </summary>
	public UserBuildingButtonsView userBuildingButtonsView
	{
		get
		{
			if (m_userBuildingButtonsView != null)
			{
				return m_userBuildingButtonsView;
			}

			// 建物ボタン画面取得/生成
			Util.GetResourceObject<UserBuildingButtonsView>(ref m_userBuildingButtonsView,
					"prefabs/View/Resort/UserBuildingButtons", trans2dUI, Vector3.zero);
			m_userBuildingButtonsView.SetCamera(cam3d, cam2dUI);

			return m_userBuildingButtonsView;
		}
	}
	#endregion

	#region ==== 購入品選択画面 ====
	// 購入品画面取得
	public BuildingListView buildingListView
	{
		// On first access the list is created under the bottom NGUI anchor, offset 315 units up.
		// Init, which hands over the cameras, the flexible screen, this controller and
		// resortManager, runs only then.
		get
		{
			if (m_buildingListView != null)
			{
				return m_buildingListView;
			}

			// 建物一覧画面取得/生成
			Util.GetResourceObject<BuildingListView>(ref m_buildingListView,
					"Prefabs/BuildingList/BuildingList", trans2dNGUIAnchorBottom, new Vector3(0f, 315f, 0f));
			m_buildingListView.Init(cam2dUI, cam2dNGUI, m_flexibleScreen, this, resortManager);

			return m_buildingListView;
		}
	}

	protected void DestroyBuildingListView()
	{
		Util.DestroyResourceObject<BuildingListView>(ref m_buildingListView);
	}

	/// <summary>
	/// Does not create the list. A list never created counts as closed.
	/// </summary>
	public bool IsOpenBuildingListView()
	{
		if (m_buildingListView == null)
		{
			return false;
		}
		return m_buildingListView.isOpen;
	}

	/// <summary>
	/// Ignored while a building move is being sent. Otherwise it blurs the scene, enables the gold
	/// button only once the tutorial has ended, opens the list and switches touch handling to the
	/// list state.
	/// </summary>
	public void OpenBuildingListView(BuildingListView.TabInfo tabIndex = BuildingListView.TabInfo.None)
	{
		if (m_sendingBuildingMove)
		{
			return;
		}
		ActiveDoF();
		userStatusView.goldButton.SetInteractable(Singleton<TutorialManager>.I.IsEndTutorial(), false);
		// With TabInfo.None the list reopens on its last active tab. Any other value selects that
		// tab. CloseTrafficListViewDelegate is handed over as the close callback.
		buildingListView.Open(tabIndex == BuildingListView.TabInfo.None ? buildingListView.activeTabIndex : tabIndex, CloseTrafficListViewDelegate);
		m_touchEventState = SimpleSingleton<BuildingListTouchEventState>.I.Init(this);

		// Both fields must be set. Afterwards no delayed removal is pending, because the view is
		// removed now and both fields are cleared.
		if (m_removeUserBuildingView != null && m_removeUserBuilding != null)
		{
			StopCoroutine(m_removeUserBuildingView);
			resortManager.RemoveUserBuildingViewNow(m_removeUserBuilding);
			m_removeUserBuildingView = null;
			m_removeUserBuilding = null;
		}
	}
	#endregion

	/// <summary>
	/// Returns false and shows a popup when the player has no available buses. Otherwise it opens
	/// the map editor using the bus id cache, hides the building buttons and info views, removes
	/// the bus station view and returns true.
	/// </summary>
	public bool OpenBusRoute()
	{
		if (Singleton<ServerDataManager>.I.GetAvailableUserBuses().Count == 0)
		{
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("AVAILABLE_BUS_EMPTY"));
			return false;
		}

		// ルート編集チュートリアル以前
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.route_look) &&
			!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.route_get))
		{
			Singleton<TutorialManager>.I.SetArrow(false);
		}

		editMapViewFactory.OpenEditMapView(ResortEditMapConfig.USE_BUS_ID_CACHE);
		userBuildingButtonsView.Deactive();
		userBuildingInfoView.Deactive();
		
		// バス発着場があったら消す
		DestroyBusStationView();
		
		return true;
	}

	#region ==== 強化、設備取得選択画面 ====
	// 強化、設備取得選択画面取得
	public UpgradePopup upgradePopup
	{
		// Created on first access under trans2dNGUI. Its scale is reset to one and it gets the
		// NGUI camera.
		get
		{
			if (m_upgradePopup != null)
			{
				return m_upgradePopup;
			}

			// 強化画面取得/生成
			Util.GetResourceObject<UpgradePopup>(ref m_upgradePopup, "prefabs/View/Resort/UpgradePopup", trans2dNGUI, Vector3.zero);
			m_upgradePopup.transform.localScale = Vector3.one;
			m_upgradePopup.SetCamera(cam2dNGUI);
			return m_upgradePopup;
		}
	}

	public bool IsOpenUpgradePopup()
	{
		if (m_upgradePopup == null)
		{
			return false;
		}
		return m_upgradePopup.isOpen;
	}
	#endregion

	#region ==== ユーザー建物情報 ====
	// ユーザー建物情報画面取得
	public UserBuildingInfoPopup userBuildingInfoPopup
	{
		// Created on first access at local z -200 under trans2dNGUI, with scale reset to one. The
		// next two popups follow the same steps.
		get
		{
			if (m_userBuildingInfoPopup != null)
			{
				return m_userBuildingInfoPopup;
			}

			// ユーザー建物情報画面取得/生成
			Util.GetResourceObject<UserBuildingInfoPopup>(ref m_userBuildingInfoPopup,
			                        "prefabs/View/Resort/UserBuildingInfoPopup", trans2dNGUI, Vector3.back * 200f);
			m_userBuildingInfoPopup.transform.localScale = Vector3.one;

			return m_userBuildingInfoPopup;
		}
	}

	// ユーザース技持ち
	public UserSkillBuildingInfoPopup userSkillBuildingInfoPopup
	{
		get
		{
			if (m_userSkillBuildingInfoPopup != null)
			{
				return m_userSkillBuildingInfoPopup;
			}

			// ユーザー建物情報画面取得/生成
			Util.GetResourceObject<UserSkillBuildingInfoPopup>(ref m_userSkillBuildingInfoPopup,
										"prefabs/View/Resort/UserSkillBuildingInfoPopup", trans2dNGUI, Vector3.back * 200f);
			
			m_userSkillBuildingInfoPopup.transform.localScale = Vector3.one;

			return m_userSkillBuildingInfoPopup;
		}
	}

	//スキル事務所用
	public CategoryOfficeInfoPopup categoryOfficeInfoPopup
	{
		get
		{
			if (m_categoryOfficeInfoPopup != null)
			{
				return m_categoryOfficeInfoPopup;
			}

			// ユーザー建物情報画面取得/生成
			Util.GetResourceObject<CategoryOfficeInfoPopup>(ref m_categoryOfficeInfoPopup,
										"prefabs/View/Resort/CategoryOfficeInfoPopup", trans2dNGUI, Vector3.back * 200f);
			m_categoryOfficeInfoPopup.transform.localScale = Vector3.one;

			return m_categoryOfficeInfoPopup;
		}
	}

	// ユーザー建物情報画面取得
	public DecorationInfoPopup userDecorationInfoPopup
	{
		// Unlike its siblings, it loads from the Common prefab folder and is given the NGUI camera
		// through Init on creation.
		get
		{
			if (m_userDecorationInfoPopup != null)
			{
				return m_userDecorationInfoPopup;
			}

			// ユーザー建物情報画面取得/生成
			Util.GetResourceObject<DecorationInfoPopup>(ref m_userDecorationInfoPopup,
				"prefabs/View/Common/DecorationInfoPopup", trans2dNGUI, Vector3.back * 200f);

			m_userDecorationInfoPopup.transform.localScale = Vector3.one;
			m_userDecorationInfoPopup.Init(cam2dNGUI);
			
			return m_userDecorationInfoPopup;
		}
	}

	protected void DestroyUserDecorationInfoPopup()
	{
		Util.DestroyResourceObject<DecorationInfoPopup>(ref m_userDecorationInfoPopup);
	}

	// ユーザー建物移動情報画面取得
	public UserBuildingMovePopup userBuildingMovePopup
	{
		// Created on first access at local z -200 with scale reset to one.
		get
		{
			if (m_userBuildingMovePopup != null)
			{
				return m_userBuildingMovePopup;
			}
			// ユーザー建物情報画面取得/生成
			Util.GetResourceObject<UserBuildingMovePopup>(ref m_userBuildingMovePopup,
				"prefabs/View/Resort/UserBuildingMovePopup", trans2dNGUI, Vector3.back * 200f);
			m_userBuildingMovePopup.transform.localScale = Vector3.one;
			return m_userBuildingMovePopup;
		}
	}

	#endregion

	#region ==== My交通機関 ====
	/// <summary>
	/// The prefab is placed at z -200, but the local position is then reset to zero, so no offset
	/// remains.
	/// </summary>
	public TrafficPopupView trafficPopupView
	{
		get
		{
			if(m_trafficPopupView != null)
			{
				return m_trafficPopupView;
			}

			Util.GetResourceObject<TrafficPopupView>(ref m_trafficPopupView, "prefabs/View/Resort/TrafficPopupView", trans2dNGUI, Vector3.back * 200f);
			m_trafficPopupView.transform.localPosition = Vector3.zero;
			m_trafficPopupView.transform.localScale = Vector3.one;
			return m_trafficPopupView;
		}
	}
	#endregion
	#region ==== マップ編集画面 ====
	public bool IsOpenEditMapViewRoot()
	{
		return m_editMapViewRootOpen;
	}

	// マップ編集画面 //*******
	private void CreateEditMapView()
	{
		// Repeat calls do nothing. The factory field exists from construction, but its Init runs
		// only here, on the first creation.
		if (m_editMapView != null)
		{
			return;
		}
		Util.GetResourceObject<ResortEditMapView>(ref m_editMapView, "Prefabs/View/Resort/ResortEditMapView", m_editMapViewWrapper.transform, Vector3.zero);
		m_editMapView.transform.localScale = Vector3.one;
		m_editMapView.Init(this);
		m_editMapViewFactory.Init(this);
	}

	/// <summary>
	/// Null until CreateEditMapView has run.
	/// </summary>
	public ResortEditMapView editMapView
	{
		get
		{
			return m_editMapView;
		}
	}

	public ResortController.EditMapViewFactory editMapViewFactory
	{
		get
		{
			return m_editMapViewFactory;
		}
	}
	#endregion

	#region ==== 精算ボタン ====
	public CollectSpeedupBtnCtrl collectSpeedup
	{
		get
		{
			return m_collectSpeedup;
		}
	}
	#endregion

	#region ==== ゲームインフォメーション表示 ====
	/// <summary>
	/// The message and the achievement check happen only after the tutorial id from
	/// GetEndTutorialId is recorded. Before that the call has no effect.
	/// </summary>
	public void SetGameInformationCallback(string message, GameInformationView.IconType iconType = GameInformationView.IconType.None, int soundId = 0)
	{
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
		{
			gameInformationView.AddOnceMessage(message, iconType, soundId);
			CheckClearAchievement();
		}
	}

	/// <summary>
	/// Runs whatever the tutorial state. The message always goes out as an achievement with the
	/// trophy2 icon, then presents and cleared achievements are rechecked.
	/// </summary>
	public void SetGameInformationAndCheckPresentCallback(string message, GameInformationView.IconType iconType, int soundId = 0)
	{
		gameInformationView.AddAchievementMessage(message, GameInformationView.IconType.trophy2);
		CheckUserPresent();
		CheckClearAchievement();
	}
	#endregion

	#region ==== DoF(被写界深度)制御 ====
	/// <summary>
	/// A null config falls back to DoFConfig.Default. The blur is paired with stopping character
	/// and traffic models, and DeactiveDoF undoes both, so the two calls should be used together.
	/// </summary>
	public void ActiveDoF(ResortManager.DoFConfig config = null, GameObject obj = null)
	{
		resortManager.ActiveDoF(config ?? ResortManager.DoFConfig.Default);
		resortManager.StopCharacterAndTrafficModels(obj);
	}
	public void DeactiveDoF(GameObject obj = null)
	{
		resortManager.DeactiveDoF();
		resortManager.PlayCharacterAndTrafficModels(obj);
	}
	
	/// <summary>
	/// Stops the ferry along with the other character and traffic models. PlayFerry reverses both
	/// steps.
	/// </summary>
	public void StopFerry(GameObject obj)
	{
		resortManager.StopFerry(obj);
		resortManager.StopCharacterAndTrafficModels(obj);
	}
	
	public void PlayFerry(GameObject obj)
	{
		resortManager.PlayFerry(obj);
		resortManager.PlayCharacterAndTrafficModels(obj);
	}

	/// <summary>
	/// Stops the background airplane along with the models. PlayAirplane reverses both steps.
	/// </summary>
	public void StopAirplane(GameObject obj)
	{
		resortBgView.AirplaneStop();
		resortManager.StopCharacterAndTrafficModels(obj);
	}
	
	public void PlayAirplane(GameObject obj)
	{
		resortBgView.AirplanePlay();
		resortManager.PlayCharacterAndTrafficModels(obj);
	}
	#endregion

	#region ==== レベルアップ画面 ====
	/// <summary>
	/// Lives under the dedicated level-up 2D parent and uses the level-up camera instead of the
	/// NGUI camera.
	/// </summary>
	public LevelupPopup levelupPopup
	{
		get
		{
			if (m_levelupPopup != null)
			{
				return m_levelupPopup;
			}

			// レベルアップ画面取得/生成
			Util.GetResourceObject<LevelupPopup>(ref m_levelupPopup, "prefabs/View/Resort/LevelupPopup", trans2dLevelup, Vector3.back * 200f);
			m_levelupPopup.SetCamera(cameraLevelup);

			return m_levelupPopup;
		}
	}

	public bool IsOpenLevelupPopup()
	{
		if (m_levelupPopup == null)
		{
			return false;
		}
		return m_levelupPopup.isOpen;
	}

	protected void DestroyLevelupPopup()
	{
		Util.DestroyResourceObject<LevelupPopup>(ref m_levelupPopup);
	}
	#endregion

	#region ==== 会話再生 ====
	/// <summary>
	/// Created on first access under this controller and initialised with the car manager and the
	/// edit map factory. The mask fades in when a talk plays and out when it hides. These hooks are
	/// set only at creation.
	/// </summary>
	public TalkPlayer talkPlayer
	{
		get
		{
			if (m_talkPlayer != null)
			{
				return m_talkPlayer;
			}

			Util.GetResourceObject<TalkPlayer>(ref m_talkPlayer,"prefabs/View/Common/TalkPLayer", transform, Vector3.zero);
			m_talkPlayer.Init(resortManager.carManager, m_editMapViewFactory);
			m_talkPlayer.OnPlay = () =>
			{
				m_mask.FadeIn();
			};
			m_talkPlayer.OnHide = () =>
			{
				m_mask.FadeOut();
			};

			return m_talkPlayer;
		}
	}

	/// <summary>
	/// False when no talk player was ever created.
	/// </summary>
	public bool IsPlayingTalkPlayer()
	{
		if (m_talkPlayer == null)
		{
			return false;
		}
		return m_talkPlayer.isPlaying;
	}

	protected void DestroyTalkPlayer()
	{
		Util.DestroyResourceObject<TalkPlayer>(ref m_talkPlayer);
	}
	#endregion

	#region ==== CollectSpeedupPopup ====
	/// <summary>
	/// Created at local y 900 under trans2dNGUI with scale reset to one. The custom variant below
	/// follows the same steps.
	/// </summary>
	public CollectSpeedupPopup collectSpeedupPopup
	{
		get
		{
			if (m_collectSpeedupPopup != null)
			{
				return m_collectSpeedupPopup;
			}
			
			// 画面取得/生成
			Util.GetResourceObject(ref m_collectSpeedupPopup,"prefabs/View/Resort/CollectSpeedupPopup", trans2dNGUI, Vector3.up*900);
			
			m_collectSpeedupPopup.transform.localScale = Vector3.one;
			
			return m_collectSpeedupPopup;
		}
	}
	
	public bool IsOpenCollectSpeedupPopup()
	{
		if (m_collectSpeedupPopup == null)
		{
			return false;
		}
		else
		{
			return m_collectSpeedupPopup.isOpen;
		}
	}
	#endregion
	
	#region ==== CollectSpeedupCustomPopup ====
	public CollectSpeedupCustomPopup collectSpeedupCustomPopup
	{
		get
		{
			if (m_collectSpeedupCustomPopup != null)
			{
				return m_collectSpeedupCustomPopup;
			}
			
			// 画面取得/生成
			Util.GetResourceObject(ref m_collectSpeedupCustomPopup,"prefabs/View/Resort/CollectSpeedupCustomPopup", trans2dNGUI, Vector3.up*900);
			
			m_collectSpeedupCustomPopup.transform.localScale = Vector3.one;
			
			return m_collectSpeedupCustomPopup;
		}
	}
	
	public bool IsOpenCollectSpeedupCustomPopup()
	{
		if (m_collectSpeedupCustomPopup == null)
		{
			return false;
		}
		else
		{
			return m_collectSpeedupCustomPopup.isOpen;
		}
	}
	#endregion

	#region ==== 選択中建物以外の表示制御、透過設定 ====
	/// <summary>
	/// Dims every other building to 0.7 and plays the position markers. When the moving view holds
	/// a building, turf visibility is rebuilt from the building map and the turf at
	/// deactiveBuildingPos is hidden.
	/// </summary>
	public void ActiveUserBuildingsAlphaWithoutSelectedView(Dictionary<int, Transform> buildingPositionMap, int deactiveBuildingPos)
	{
		SetUserBuildingsAlphaWithoutSelectedView(BUILDING_ALPHA_WITHOUT_SELECTTED_VIEW);
		resortBgView.PlayBuildingPosEffects(buildingPositionMap, deactiveBuildingPos);
		if (m_movingBuildingView.userBuildingView != null)
		{
			resortBgView.RefreshTurfActive(resortManager.userBuildingViewIdMap);
			resortBgView.SetTurfActive(deactiveBuildingPos, false);
		}
	}
	/// <summary>
	/// Alpha 1 restores full opacity and makes SetUserBuildingsAlphaWithoutSelectedView refresh
	/// object transparency. The markers stop.
	/// </summary>
	public void DeactiveUserBuildingsAlphaWithoutSelectedView()
	{
		SetUserBuildingsAlphaWithoutSelectedView(1f);
		resortBgView.StopBuildingPosEffects();
	}
	public void ActiveUserDecorationPosEffects(Dictionary<int, Transform> buildingPositionMap)
	{
		resortBgView.PlayDecorationBuildingPosEffects(buildingPositionMap);
	}
	public void DeactiveUserDecorationPosEffects()
	{
		resortBgView.StopBuildingPosEffects();
	}
	/// <summary>
	/// Clears the selection before deactivating the moving view. A later alpha change therefore
	/// reaches every building, because none is excluded any more.
	/// </summary>
	public void ClearSelectingAndMovingUserBuilding()
	{
		m_movingBuildingPositionMap = null;
		selectUserBuilding = null;
		m_movingUserBuildingImage = null;
		DeactiveMovingUserBuilding(m_movingBuildingView);
	}
	/// <summary>
	/// The last alpha is cached, starting at -1, so the first call always applies. Example: 0.7
	/// dims all buildings except the selected one. A second 0.7 returns at once, and a following 1
	/// restores them and refreshes transparency. The check compares only alpha, so a changed
	/// selection with the same alpha leaves the views untouched.
	/// </summary>
	public void SetUserBuildingsAlphaWithoutSelectedView(float alpha)
	{
		if (m_userBuildingAlpha == alpha)
		{
			return;
		}

		m_userBuildingAlpha = alpha;
		// Any alpha of 1 or more counts as fully shown.
		bool show = (alpha >= 1f);

		// 全ての建物を半透明
		foreach (var view in resortManager.userBuildingViewPosMap.Values)
		{
			// The selected building is matched by id and keeps its current alpha.
			if (selectUserBuilding != null && selectUserBuilding.id == view.userBuilding.id)
			{
				continue;
			}
			view.SetAlphaMax(alpha);
			view.SetAlpha(alpha);
		}

		if (show)
		{
			resortBgView.RefreshObjectTransparent();
		}
	}
	#endregion

	#region ==== 指定施設まわり線 ====
	/// <summary>
	/// Loads and instantiates the prefab without a parent and sets two vertices at the origin. If
	/// the resource is missing it returns null and caches nothing, so the next access tries the
	/// load again.
	/// </summary>
	public LineRendererDot lineRenderer
	{
		get
		{
			if (m_lineRenderer != null)
			{
				return m_lineRenderer;
			}
			GameObject original = (GameObject)Resources.Load("prefabs/View/Resort/LineRenderer");
			if (original == null)
			{
				return null;
			}
			GameObject gameObject = (GameObject)Instantiate(original);
			m_lineRenderer = gameObject.GetComponent<LineRendererDot>();
			m_lineRenderer.SetVertexCount(2);
			m_lineRenderer.SetPosition(0, Vector3.zero);
			m_lineRenderer.SetPosition(1, Vector3.zero);

			return m_lineRenderer;
		}
	}

	/// <summary>
	/// Destroys the whole GameObject holding the line. It does nothing when no line was created.
	/// </summary>
	protected void DestroyLineRenderer()
	{
		if (m_lineRenderer == null)
		{
			return;
		}
		Destroy(m_lineRenderer.transform.gameObject);
	}
	#endregion

	/// <summary>
	/// Read by SetUserBuildingsAlphaWithoutSelectedView to leave this building undimmed.
	/// </summary>
	public UserBuilding selectUserBuilding
	{
		get
		{
			return m_selectUserBuilding;
		}
		set
		{
			m_selectUserBuilding = value;
		}
	}

	public UserDecoration selectUserDecoration
	{
		get
		{
			return m_selectUserDecoration;
		}
		set
		{
			m_selectUserDecoration = value;
		}
	}

	#region ==== エージェントの評判詳細 ====
	/// <summary>
	/// Unlike the other popups, which are reset to scale one, this one starts at scale zero after
	/// creation. It gets the NGUI camera.
	/// </summary>
	public PersonAchievementPopup personAchievementPopup
	{
		get
		{
			if (m_personAchievementPopup != null)
			{
				return m_personAchievementPopup;
			}

			// 画面取得/生成
			Util.GetResourceObject<PersonAchievementPopup>(ref m_personAchievementPopup, "prefabs/View/Resort/PersonAchievementPopup", trans2dNGUI, Vector3.zero);
			m_personAchievementPopup.transform.localScale = Vector3.zero;
			m_personAchievementPopup.SetCamera(cam2dNGUI);

			return m_personAchievementPopup;
		}
	}

	/// <summary>
	/// Never creates the popup. A popup that was never created counts as closed.
	/// </summary>
	public bool IsOpenPersonAchievementPopup()
	{
		if (m_personAchievementPopup == null)
		{
			return false;
		}
		return m_personAchievementPopup.isOpen;
	}
	#endregion
}
