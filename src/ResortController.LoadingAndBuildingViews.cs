/*
 * Drives the resort screen's load sequence and its building placement and moving helpers. The
 * lifecycle overrides work in stages: OnInit queues asset bundle labels and resets the new-item
 * lists; OnInitResortManager passes server data to the resort manager; OnLoaded builds the views
 * and sets tutorial-dependent UI; OnLoadedFadeInFinish runs the login and news coroutine, which
 * ends by entering the resort simulator; OnFinal syncs buildings and leaves it. For placement, a
 * half-transparent clone of a building image follows the pointer by raycast, and the camera pans
 * when that clone nears a screen edge. A moving-building view is re-parented onto map slots and
 * shows arrows toward neighbouring slots. State shared across these methods includes
 * m_buildingShadow and m_buildingShadowRoot, m_movingBuildingView, m_touchEventState and
 * m_popupQueue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
	#region BuildingShadow
	/// <summary>
	/// 建物シャドー表示
	/// </summary>
	/// <param name="buildingImage">Building image.</param>
	public void ShowBuildingShadow(GameObject buildingImage)
	{
		// 初期化
		DestroyBuildingShadow();
		// ルート
		m_buildingShadowRoot = new GameObject();
		// The root is parented under trans3d and kept at local zero so the shadow lives in the 3D
		// scene. Its local offset is set further down and kept by later pointer moves.
		m_buildingShadowRoot.transform.parent = trans3d;
		m_buildingShadowRoot.name = "BuildingShadow";
		m_buildingShadowRoot.transform.localPosition = Vector3.zero;
		// 建物シャドー表示用アニメ受け取り
		Animator[] buildingAnimators = buildingImage.transform.GetComponentsInChildren<Animator>();
		// シャドー表示
		m_buildingShadow = (GameObject)GameObject.Instantiate(buildingImage);
		// Sprite-based images only need the one SpriteRenderer tinted to half alpha. Other images
		// get every Renderer, inactive ones included, tinted the same way.
		var spriteRenderer = m_buildingShadow.transform.GetComponent<SpriteRenderer>();
		if (spriteRenderer)
		{
			// The render queue is set to 3001, one past Unity's default transparent queue of 3000,
			// so the ghost sprite is drawn after ordinary transparent objects.
			spriteRenderer.material.renderQueue = 3001;
			spriteRenderer.color = new Color(1f, 1f, 1f, 0.5f);
		} else
		{
			foreach (var r in m_buildingShadow.transform.GetComponentsInChildren<Renderer>(true))
			{
				r.material.color = new Color(1f, 1f, 1f, 0.5f);
			}
		}
		m_buildingShadow.transform.parent = m_buildingShadowRoot.transform;
		// The clone is first placed at the pointer's raycast hit, and its scale is then reset to
		// one under the new root.
		SetBuildingShadowPosition(Input.mousePosition);
		m_buildingShadow.transform.localScale = Vector3.one;
		// 位置合わせ
		m_buildingShadowRoot.transform.localPosition = buildingImage.transform.position - m_buildingShadow.transform.position;
		var buildingShadowRootPosition = m_buildingShadowRoot.transform.localPosition;
		m_buildingShadowRoot.transform.localPosition = buildingShadowRootPosition;
		// シャドー用アニメ受け取り
		Animator[] buildingShadowAnimators = m_buildingShadow.transform.GetComponentsInChildren<Animator>(true);
		// アニメーション開始
		if (buildingAnimators != null && buildingShadowAnimators != null)
		{
			// Each clone animator is started on the same state hash and normalized time as the
			// original at the same index, and the original is restarted there too. Both therefore
			// begin in step before startAnim takes over both arrays.
			for (int i = 0; i < buildingAnimators.Length; i++)
			{
				buildingShadowAnimators[i].Play(buildingAnimators[i].GetCurrentAnimatorStateInfo(0).nameHash, 0, buildingAnimators[i].GetCurrentAnimatorStateInfo(0).normalizedTime);
				buildingAnimators[i].Play(buildingAnimators[i].GetCurrentAnimatorStateInfo(0).nameHash, 0, buildingAnimators[i].GetCurrentAnimatorStateInfo(0).normalizedTime);
			}
			StartCoroutine(startAnim(buildingAnimators, buildingShadowAnimators));
		}
	}

	/// <summary>
	/// 建物シャドー位置設定
	/// </summary>
	/// <param name="pos">Position.</param>
	public void SetBuildingShadowPosition(Vector3 pos)
	{
		// Does nothing until ShowBuildingShadow has created a shadow.
		if (m_buildingShadow == null)
		{
			return;
		}
		Ray ray = cam3dRay.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		// Casts from the camera through the current mouse position with unlimited distance,
		// against colliders on layer 16 only. If nothing is hit, the shadow stays where it was.
		if (Physics.Raycast (ray.origin, ray.direction, out hit, float.PositiveInfinity, 1 << 16)) {
			// The root offset is zeroed while the shadow's world position is set to the hit point,
			// then restored. The shadow therefore ends at the hit point shifted by the offset
			// computed in ShowBuildingShadow.
			var localPosition = m_buildingShadowRoot.transform.localPosition;
			m_buildingShadowRoot.transform.localPosition = Vector3.zero;
			m_buildingShadow.transform.position = hit.point;
			m_buildingShadowRoot.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// 建物シャドー破棄
	/// </summary>
	public void DestroyBuildingShadow()
	{
		// Both objects are created together and cleared together, so checking the shadow alone is
		// enough. ShowBuildingShadow calls this first, so at most one shadow exists at a time.
		if (m_buildingShadow == null)
		{
			return;
		}
		Destroy(m_buildingShadow.transform.gameObject);
		m_buildingShadow = null;
		Destroy(m_buildingShadowRoot.transform.gameObject);
		m_buildingShadowRoot = null;
	}

	/// <summary>
	/// 外部建物選択時のビューポート位置を左右に指定した場合カメラ移動
	/// </summary>
	/// <param name="startViewportTouchPos">Start viewport touch position.</param>
	public void MovingCameraByOutsideBuildingGhost(Vector3 startViewportTouchPos)
	{
		if(buildingShadow == null) return;
		Vector3 ghostViewportPos = cam3dRay.WorldToViewportPoint(buildingShadow.transform.position);
		// Dead zone: no panning until the ghost is at least 0.1 viewport units away from where the
		// touch started. This stops the camera from moving as soon as a drag begins.
		if(Vector3.Magnitude(startViewportTouchPos - ghostViewportPos) < 0.1f) return;
		if(ghostViewportPos.x > m_movingGhostViewportMaxX)
		{
			// moveRate is 0 at the threshold and 1 at the screen edge. Because Mathf.Lerp clamps,
			// speed runs from 12 to 24 units per second. Example: with a max X of 0.8 and a ghost
			// x of 0.9, moveRate is 0.5 and the camera moves 18 × deltaTime to the right.
			float moveRate = (ghostViewportPos.x - m_movingGhostViewportMaxX) / (1f - m_movingGhostViewportMaxX);
			fieldCamera.AddPosX(Time.deltaTime * Mathf.Lerp(12f, 24f, moveRate));
		}else if(ghostViewportPos.x < m_movingGhostViewportMinX)
		{
			// Mirror of the right edge. Example: with a min X of 0.2 and a ghost x of 0.1,
			// moveRate is 0.5 and the camera moves 18 × deltaTime to the left.
			float moveRate = (m_movingGhostViewportMinX - ghostViewportPos.x) / m_movingGhostViewportMinX;
			fieldCamera.AddPosX(Time.deltaTime * Mathf.Lerp(-12f, -24f, moveRate));
		}
	}
	#endregion

	/// <summary>
	/// リゾート画面を開いたときに表示している建物の数表記を反映
	/// </summary>
	/// <param name="force">If set to <c>true</c> force.</param>
	public void DrawNewBuildingCountText(bool force = false)
	{
		// The branches follow the tutorial stages in order; each later branch is reached only when
		// the earlier tutorial records exist. Before Page2, the badge shows "1" only when every
		// user building is Open.
		if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Page2))
		{
			// 未開業の建物がある場合は表示しない
			bool existUnfinishedBuilding = false;
			foreach (var userBuilding in Singleton<ServerDataManager>.I.userBuildings)
			{
				if (userBuilding.state != UserBuilding.State.Open)
				{
					existUnfinishedBuilding = true;
					break;
				}
			}
			if (!existUnfinishedBuilding)
			{
				int buildingCount = 1;
				m_newBuildingCountText.text = buildingCount.ToString();
				m_objNewBuildingCount.SetActive(true);
			} else
			{
				m_objNewBuildingCount.SetActive(false);
			}
		}
		else if(!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Page4)) // ビルガチャチュートリアルでも「1」と表示したままにする
		{
			// Between Page2 and Page4 the badge is pinned to "1" whatever the building state.
			int buildingCount = 1;
			m_newBuildingCountText.text = buildingCount.ToString();
			m_objNewBuildingCount.SetActive(true);
		}else if(!force && !Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
		{
			// チュートリアル終了まで表示しない
			m_objNewBuildingCount.SetActive(false);
		}
		else if (Singleton<LocalDataManager>.I.NewALLCount() > 0)
		{
			// After the tutorial, the badge shows the local count of new items and is hidden when
			// that count is zero.
			m_newBuildingCountText.text = Singleton<LocalDataManager>.I.NewALLCount().ToString();
			m_objNewBuildingCount.SetActive(true);
        }
		else
		{
			m_objNewBuildingCount.SetActive(false);
		}
	}

	/// <summary>
	/// 新規にバス路線を引ける区画数表記を反映
	/// </summary>
	public void RefreshNewRouteCount()
	{
		// Collects every stop served by any bus. The HashSet drops stops shared by several buses.
		HashSet<int> busStopIds = new HashSet<int>();
		foreach (var userBus in Singleton<ServerDataManager>.I.userBuses)
		{
			foreach (var busStopId in userBus.busStopIds)
			{
				busStopIds.Add(busStopId);
			}
		}

		int newCount = 0;
		// A partition counts at most once: it must be Open, have stops and positions, be a Ground,
		// Beach or Sea type, hold at least one Open building, and have at least one stop no bus
		// serves. Example: stops {4, 7} with buses serving only 4 adds 1.
		foreach (var partition in Singleton<CasinoApp>.I.partitions) {
			// 開業済の区画に建設されバス停としても認識できている区画しかカウントしない
			if (partition.state != Partition.State.Open)
				continue;
			if ((partition.busStopIds.Count == 0) || (partition.poses.Count == 0))
				continue;

			// Any other position type is skipped.
			switch (partition.posType)
			{
			case Building.PosType.Ground:
			case Building.PosType.Beach:
			case Building.PosType.Sea:
				break;
			default:
				continue;
			}

			bool existBuilding = false;
			foreach (var pos in partition.poses) {
				var userBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
				if (userBuilding != null && userBuilding.state == UserBuilding.State.Open) {
					existBuilding = true;
				}
			}
			if (!existBuilding)
				continue;

			// 未走査のバス停があったらカウントアップ対象
			foreach(var busStopId in partition.busStopIds) {
				if(!busStopIds.Contains(busStopId)) {
					newCount++;
					// Stops after the first unserved stop, so a partition with several unserved
					// stops still adds only 1.
					break;
				}
			}
		}
		// The badge is hidden at zero rather than showing "0".
		if (newCount == 0) {
			m_objNewBusRouteCount.SetActive(false);
		} else {
			m_newRouteCountLabel.text = newCount.ToString();
			m_objNewBusRouteCount.SetActive(true);
		}
	}

	public void RefreshPartitionPassingThroughRoutes() {
		// Only recounts new routes. OnLoaded calls both this and RefreshNewRouteCount, so the
		// count is computed twice there.
		RefreshNewRouteCount();
	}

	public override void Awake()
	{
		base.Awake();
		// 初回起動判定
		if (!Singleton<LocalDataManager>.I.IsWatchedTitleFlag ()) {
			Singleton<LocalDataManager>.I.SetWatchedTitleFlag ();
		}
	}
	/// <summary>
	/// 建物を表すアセットバンドルラベル一覧
	/// </summary>
	/// <returns></returns>
	public static List<string> GetUserBuildingAssetBundleLables()
	{
		List<string> labels = new List<string>();
		foreach(UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings) {
			if(userBuilding.state == UserBuilding.State.Open) {
				// One label per Open building, built from the enum name plus the image id.
				// Buildings sharing an image id add the same label more than once, since this is a
				// List.
				labels.Add(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString()+userBuilding.imageId.ToString());
			}
		}
		return labels;
	}
	public override void  OnInit (object param)
	{
		// Queues the bundles for the user's own open buildings before loading, alongside the reset
		// new-item lists.
		base.OnInit (param);
		//　作成したRegistrationIdのサーバー送信
		Singleton<CasinoApp> .I.CreatedRegistrationId();
		
		// カメラ初期設定
		m_flexibleScreen.SetCamera(cam2d);
		// ヘッダーのステータス表示を現在のユーザーをもとに更新
		GetUserStatusCasino(Singleton<ServerDataManager>.I.user.id);
		// チュートリアル状態確認
		Singleton<TutorialManager> .I.CheckTutorial ();
		// タッチ状態設定
		SimpleSingleton<ResortController.MultiPopupTouchEventState>.I.Init(this);

		// リゾートの背景に出す表示を初期化
		resortManager.resortBgView.SetGameInformationViewCallback(new GameInformationView.GameInformationViewCallback(SetGameInformationCallback));
		// 新規建物のリストを初期化
		Singleton<LocalDataManager>.I.CreateNewBuildingList();
		// 新規バスのリストを初期化
		Singleton<LocalDataManager>.I.CreateNewBusList();
		// 新規飛行機のリストを初期化
		Singleton<LocalDataManager>.I.CreateNewPlaneFerryList();
		// 新規装飾のリストを初期化
		Singleton<LocalDataManager>.I.CreateNewDecorationList();

		// 自分の建物のアセットバンドルを追加
		AddLoadingAssetBundleLabels(GetUserBuildingAssetBundleLables());

		// 稼働率アップ中セットを登録
		if (m_collectSpeedup.Setup())
		{
			// The discount bundle is only queued when the collect-speedup setup returns true.
			AddLoadingAssetBundleLabel(m_collectSpeedup.GetDiscountAssetBundleLabel());
		}

		// リゾート所属最強ランクボタン非表示
		m_winRankingButton.SetActive(false);
		// リゾート所属最強結果ボタン非表示
		m_winRankingResultButton.SetActive(false);

		// The helper is used later by CheckLoginNews and ShowSuggestAccountPopup, which both skip
		// their work when it is null.
		m_loginAndNewsHelper = new LoginAndNewsHelper(trans2d, trans2dNGUI);
	}
	
	public override void  OnFinal ()
	{
		base.OnFinal ();
		// Building data is synced before the simulator is left. This pairs with EnterResort at the
		// end of CheckLoginNews.
		Singleton<ServerDataManager>.I.SyncUserBuildings();

		// リゾートシミュレーター終了
		Singleton<ResortSimulator>.I.LeaveResort();
	}
	
	protected override void OnInitResortManager (object param)
	{
		base.OnInitResortManager (param);
		var resortConfig = new ResortBgView.Config();
		// Turns signboards on for the player's own resort.
		resortConfig.useSignbord = true;
		
		resortManager.SetGameInformationViewCallback(new GameInformationView.GameInformationViewCallback(SetGameInformationCallback));
		resortManager.OnLoaded(param
							   , resortConfig
							   , Singleton<ServerDataManager>.I.userPlaneFerries
							   , Singleton<CasinoApp>.I.partitions
							   , () => {
			// When the manager runs this callback, any current selection is cleared. The null
			// check is needed because m_touchEventState is reset to null in OnLoaded and by bus
			// route handling.
			if(m_touchEventState != null) {
				m_touchEventState.UnsetSelect(this);
			}
		});
		
		// Buildings and decorations are placed only after the manager has loaded, and the
		// new-building badge is then drawn with force false.
		Init(Singleton<ServerDataManager>.I.userBuildings, Singleton<CasinoApp>.I.userDecorations);

		// リゾート画面を開いたときに表示している建物の数表記を反映
		DrawNewBuildingCountText();
	}

	protected override bool HasUserData ()
	{
		return Singleton<ServerDataManager>.I.user != null;
	}
	
	protected override BgmId GetMainBgmId ()
	{
		// BGMの指定がない場合はデフォルトのBGM
		BgmId bgmId = GetBgmId(0);
		// A slot value of Ignore means no BGM is set, so M01 is used instead.
		if(bgmId == BgmId.Ignore) {
			bgmId = BgmId.M01;
		}
		return bgmId;
	}

	/// <summary>
	/// BGM再生 UI用
	/// </summary>
	public void PlayBgm()
	{
		Singleton<SoundManager>.I.PlayBgm(GetMainBgmId(), false, 1.8f);
	}

	protected override void OnLoaded (object param)
	{
		base.OnLoaded (param);
		// The game information view starts hidden.
		gameInformationView.gameObject.SetActive(false);

		// The field camera gets its start setup only once the TutorialAfterNone record exists.
		if(Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.TutorialAfterNone))
		{
			resortManager.fieldCamera.InitStartFieldCamera();
		}
		
		resortManager.aiManager.LateInit(true
		                                , Singleton<ServerDataManager>.I.GetAvatarModelId(Singleton<ServerDataManager>.I.user.avatarId)
		                                , Singleton<ServerDataManager>.I.userPlaneFerries);
		SetHeadOfficeLevel(Singleton<ServerDataManager>.I.user, true);
		resortBgView.SetDelegate(() => {
			return Singleton<ServerDataManager>.I.user;
		}, () => {
			return Singleton<CasinoApp>.I.userItemMap;
		});

		// 建物リストのセットアップ
		Util.GetResourceObject<BuildingListView>(ref m_buildingListView,
			"Prefabs/BuildingList/BuildingList",
			trans2dNGUIAnchorBottom,
			new Vector3(0, 315f, 0));

		// The list view is loaded from resources 315 units above the bottom anchor before Init is
		// called. The edit map view factory must exist before it is attached to the AI manager.
		m_buildingListView.Init(cam2dUI, cam2dNGUI, m_flexibleScreen, this, resortManager);
		CreateEditMapView();
		resortManager.aiManager.AttachEditMapViewFactory(m_editMapViewFactory);
		resortManager.RefreshBeachChara();
		
		// AI吹き出し準備完了
		resortManager.aiManager.fukidashiEnabled = true;
		
		// 区画の表示
		foreach(var partition in Singleton<CasinoApp>.I.partitions)
		{
			resortManager.resortBgView.RefreshPartition(partition);

			// アップグレード中の区画はカウントダウン表示を初期化
			if (partition.state == Partition.State.Upgrading) {
				var point = resortBgView.GetUserPartitionView (partition.id);
				if (point != null) {
					point.SetCamera (cam3dRay, cam2dNGUI);
					point.Init (partition, point.transform.position, this);
				}
			}
		}
		
		// ヘッドオフィス表示
        foreach (var categoryOffice in Singleton<ServerDataManager>.I.categoryOffices)
		{
			SetCategoryOffice(categoryOffice, FocusCategoryOfficeForLevelup);
		}
		// Clears any touch state and selection left from loading before the header views are
		// filled.
		m_touchEventState = null;
		UserBuildingInfoDeactive();


		userStatusView.SetUser(Singleton<ServerDataManager>.I.user);
		userStatusView.SetGold(Singleton<CasinoApp>.I.gold);
		userStatusView.SkipAnimation();
		userLevelView.SetUser(Singleton<ServerDataManager>.I.user);
		userLevelView.SkipAnimation();

		// 区画を通過する路線の更新
        RefreshPartitionPassingThroughRoutes();

        // 新規路線数表示を更新
		RefreshNewRouteCount();

		// バスだけはここで追加する
		resortManager.ClearUserBus();
		resortManager.AddUserBusAll(fieldCamera);
		resortBgView.SetNigiyakashi(ResortBgView.NigiyakashiKind.My);

		// 交通機関を追加する
		// 飛行機カメラON OFFの初期化
		Singleton<LocalDataManager>.I.ferryAutoCameraEnable = Singleton<ServerDataManager> .I.userPlaneFerries.Count == 0;

		bool carAutoCameraEnable = false;
		// カメラ自動追跡許可ON OFFの初期化
		if (Singleton<ServerDataManager>.I.userBuses.Count == 0) 
		{
			// Car auto-camera is on when there are no buses, or exactly one bus whose routes are
			// null.
			carAutoCameraEnable = true;
		} 
		else if (Singleton<ServerDataManager>.I.userBuses.Count == 1 && Singleton<ServerDataManager>.I.userBuses [0].routes == null) 
		{
			carAutoCameraEnable = true;
		}
		
		// 車自動カメラ設定保存
		Singleton<LocalDataManager>.I.carAutoCameraEnable = carAutoCameraEnable;

		// 生成した交通機関を表示する
		RefreshTrafficModels();

		CheckUserPresent();
		CheckClearAchievement();

		// リゾートカメラ設定
		Singleton<TutorialManager>.I.GetCameraMgr ().SetResortCamera (resortManager.fieldCamera);

		resortManager.RefreshInTheSeaLevel (Singleton<ServerDataManager> .I.user);
		resortManager.RefreshFishes (Singleton<ServerDataManager> .I.user);
		resortManager.RefreshCasinoLeagueTrophy (Singleton<ServerDataManager> .I.user);
		resortManager.RefreshDivers ();
		// The treasure appears only after the Page6 tutorial is recorded.
		if(Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Page6)) {
			ShowTreasure ();
		}
				
		// チュートリアル中の表示調整
        if(!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Page5))
		{
			ShowResortUI(false);
			bool isEnableCasinoButton = !Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Page8);
            bool isEnableCollectSpeedupButton = !isEnableCasinoButton;
            m_casinoButton.SetActive(isEnableCasinoButton);
            m_routeButton.SetActive(false);
            m_collectSpeedup.SetActive(isEnableCollectSpeedupButton);
            m_secretary.SetActive(false);
		}
		else if(!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
		{
			// Between Page5 and the final tutorial the UI is shown, but the building list is
			// closed, the side and bottom panels are hidden, and the gold and chip buttons are
			// disabled. The same casino and speedup rule applies.
			ShowResortUI(true);
            // チュートリアル中は建物リストを閉じる
            menu.MenuOff("Building");
            ResortHideLeft();
            ResortHideRight();
            ResortHideBottom();

            userStatusView.goldButton.SetInteractable(false, false);
            userStatusView.chipButton.SetInteractable(false, false);
            bool isEnableCasinoButton = !Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Page8);
            bool isEnableCollectSpeedupButton = !isEnableCasinoButton;
            m_casinoButton.SetActive(isEnableCasinoButton);
            m_routeButton.SetActive(false);
            m_collectSpeedup.SetActive(isEnableCollectSpeedupButton);
            m_secretary.SetActive(false);
        }else{
			// Only after the tutorial is a popup requested through the load parameter queued.
			EnqueuePopup(param as Dictionary<string, object>);
			ShowResortUI(true);
		}
		// sendVisitorList returns early on its own while the tutorial is unfinished.
		sendVisitorList();

		// サメ
		if (!Singleton<ServerDataManager> .I.ExistUserTutorial ((int)TutorialId.TutorialAfterNone)) 
		{
			// A shark is placed only while the TutorialAfterNone record does not exist.
			resortBgView.CreateShark(2, 1, 0);
		}
	}
	
	private void EnqueuePopup(Dictionary<string, object> param)
	{
	    // Needs an "action" key; action names not matched below are ignored. Each action is queued
	    // as a closure to run later from m_popupQueue, not run at once.
	    if (param == null || !param.ContainsKey("action"))
	    {
	        return;
	    }

	    switch ((string) param["action"])
	    {
	        case "OpenBusMenu":
	        {
	            m_popupQueue.Enqueue((Action) (() =>
	            {
	                // バス路線図用ページ
	                var tab = BuildingListView.TabInfo.None;
	                if (param.ContainsKey("value"))
	                {
	                    // A missing "value" key leaves the tab at None. A present key is parsed as
	                    // an int with a default of 0 and cast to TabInfo.
	                    var value = Util.ParseInt(param, "value", 0);
	                    tab = (BuildingListView.TabInfo) value;
	                }
	                OpenBuildingListView(tab);
	            }));
	            break;
	        }
		case "CollectSpeedup":
		{
			m_popupQueue.Enqueue((Action)(() => {
				Mask.FadeIn();
				collectSpeedupPopup.Open(this);
				HideMenuBuild();
			}));
			break;
		}
	        case "BtnBusRoute":
	        {
	            m_popupQueue.Enqueue((Action) (() =>
	            {
	                HideMenuBuild();
	                // The bus route edit touch state is set only if OpenBusRoute reports success;
	                // otherwise the state is cleared.
	                if (OpenBusRoute())
	                {
	                    m_touchEventState = SimpleSingleton<EditBusRouteTouchEventState>.I;
	                } else
	                {
	                    m_touchEventState = null;
	                }
	            }));
	            break;
	        }
	    }
	}
	private void sendVisitorList(){
		
		// チュートリアル中は送らない
		if (!Singleton<ServerDataManager> .I.ExistUserTutorial ((int)Singleton<TutorialManager>.I.GetEndTutorialId ())) {
			return;
		}
		
		// Each response key is handled on its own, so any subset of them may be present.
		HttpAuthSuccessCallback result = delegate(Dictionary<string, object> res) {
			if(res.ContainsKey("gameTextInfoes")){
				List<object> gameTextInfoes = res["gameTextInfoes"] as List<object>;
				gameInformationView.AddGameTextInfoList(gameTextInfoes);
			}
			if(res.ContainsKey("result")){
				List<object> visitors = res["result"] as List<object>;
				foreach(object r in visitors){
					Visitor v = new Visitor();
					Dictionary<string,object> rr = r as Dictionary<string,object>;
					v.Parse(rr);
					// Visitors are appended to the AI manager's list without clearing it first.
					resortManager.aiManager.m_visitorList.Add(v);
				}	
			}
			if(res.ContainsKey("myKraken"))
			{
				// クラーケン
				Dictionary<string,object> myKraken = res ["myKraken"] as Dictionary<string,object>;
				resortBgView.CreateKraken (myKraken);
				resortBgView.SendGameInformationMessage (Util.GetString ("RESORT_INFORMATION_TEXT_KRAKEN_ALERT"), GameInformationView.IconType.Kraken, 186);
			}
			// サメ
			if (res.ContainsKey ("mySharks")) {
				List<object> mySharks = res ["mySharks"] as List<object>;
				foreach(object s in mySharks){
					Dictionary<string,object> ss = s as Dictionary<string,object>;
					// sharkId and pos are each shifted down by one before use; the reward is
					// passed as is.
					resortBgView.CreateShark (Util.ParseInt (ss, "sharkId") - 1, Util.ParseInt (ss, "pos") - 1, Util.ParseInt (ss, "reward"));
				}
				// The shark alert is sent once, and only if at least one shark came back.
				if(mySharks.Count > 0 ){
					resortBgView.SendGameInformationMessage (Util.GetString ("RESORT_INFORMATION_TEXT_SHARK_ALERT"), GameInformationView.IconType.Shark, 0);
				}
			}
			// ゴミ
			if (res.ContainsKey ("myTrash")) {
				Dictionary<string,object> myTrash = res ["myTrash"] as Dictionary<string,object>;
				resortBgView.CreateTrash (Util.ParseInt (myTrash, "num"), true, Util.ParseInt (myTrash, "reward"));
			}
			if(res.ContainsKey("resultOthers"))
			{
				List<object> resultOthers = res ["resultOthers"] as List<object>;
				foreach(object r in resultOthers)
				{
					OtherVisitor v = new OtherVisitor ();
					Dictionary<string,object> rr = r as Dictionary<string,object>;
					v.Parse(rr);
					// Other visitors are appended to m_otherVisitorList, and the whole accumulated
					// list is passed to the refresh.
					m_otherVisitorList.Add (v);
				}
				resortManager.RefreshOtherVisitorChara (m_otherVisitorList);
			}
			if(res.ContainsKey("commuResult")){
				List<object> commuResult = res["commuResult"] as List<object>;
				foreach(object c in commuResult){
					Dictionary<string,object> cc = c as Dictionary<string,object>;
					int type = Util.ParseInt(cc,"type");
					// Type 1 posts the shark friend-reward message and type 3 the trash one; other
					// types are ignored. Literal "\n" sequences in the text become real newlines.
					switch(type){
						case 1 :
							resortBgView.SendGameInformationMessage(string.Format(Util.GetString("RESORT_INFORMATION_TEXT_SHARK_REWARD_FRIEND"), cc["userName"], cc["addVal"]).Replace("\\n", Environment.NewLine), GameInformationView.IconType.None, 0);
							break;
						case 3 :
							resortBgView.SendGameInformationMessage(string.Format(Util.GetString("RESORT_INFORMATION_TEXT_TRUSH_REWARD_FRIEND"), cc["userName"], cc["addVal"]).Replace ("\\n", Environment.NewLine), GameInformationView.IconType.None, 0);
							break;
						default:
							break;
					}
				}
			}
			
			if(res.ContainsKey("reactionCounts")) {
				Dictionary<string,object> reactionCounts = res ["reactionCounts"] as Dictionary<string,object>;
				if (reactionCounts != null) {
					// シャーク
					int SHARK_ID = 13;
                    string key = SHARK_ID.ToString();
					// Reaction counts are keyed by id strings, "13" for sharks and "14" for
					// garbage. Each is sent to the achievement notifier only when its key is
					// present.
					if (reactionCounts.ContainsKey(key)) {
                        int sharkReactionCount = Util.ParseInt (reactionCounts,key);
                        achievementNotification.SendNotifyAchievement(SendAchievement.SHARKREACTION,
                            sharkReactionCount,
                            popupQueue,
                            SetGameInformationAndCheckPresentCallback,
                            false
                        );
					}
					
					// ごみ
					int GARBAGE_ID = 14;
					key = GARBAGE_ID.ToString();
					if (reactionCounts.ContainsKey(key)) {
                        int garbageReactionCount = Util.ParseInt(reactionCounts,key);
                        achievementNotification.SendNotifyAchievement(SendAchievement.GARBAGEREACTION,
                            garbageReactionCount,
                            popupQueue,
                            SetGameInformationAndCheckPresentCallback,
                            false
                        );					}
				}
			}
			
			// The user data in the response is parsed last, after all the scene objects are
			// created.
			ParseUser (res);
		 };
		 // Posted with no request parameters. The callback above is the success handler.
		 Singleton<NetworkManager>.I.Post ("/ajax/visitor/list", null, null, result, null, NetworkManager.RequestOptions.NONE, 1f);
	}


	// リゾート表示後の処理
	protected override void OnLoadedFadeInFinish ()
	{
		base.OnLoadedFadeInFinish();

		// The login and news flow runs as a coroutine. The jump flag check runs only after the
		// tutorial and when a JumpFlagManager instance exists.
		StartCoroutine(CheckLoginNews());
		if ( Singleton<TutorialManager>.I.IsEndTutorial() && Singleton<JumpFlagManager>.I != null )
			Singleton<JumpFlagManager>.I.Check ();
	}
	
	private IEnumerator CheckLoginNews() {
		if(m_loginAndNewsHelper != null)
		{
			m_loginAndNewsHelper.CheckUserAgeUpdate();
			// isExec stays true until the helper calls onComplete. The loop polls it once a
			// second, so the code below waits for the login bonus and news flow to end.
			bool isExec = true;
			Action onComplete = () => {
				isExec = false;
				m_touchEventState = SimpleSingleton<CheckNewsTouchEventState>.I.Init(this);
			};
			Action onLoginBonus = () => {
				StartCoroutine(ShowUserPresentIcon());
				m_touchEventState = SimpleSingleton<LoginBonusTouchEventState>.I;
			};
			m_loginAndNewsHelper.CheckLoginBonus(onComplete, onLoginBonus, m_userPresentView, gameInformationView);
			while(isExec) {
				yield return new WaitForSeconds(1.0f);
			}
		}
		
		// Leaving-time earnings are collected only after the tutorial, when returning from another
		// resort or the online casino, and only if the amount is positive.
		if ( Singleton<TutorialManager>.I.IsEndTutorial() ) {
			if( Singleton<CasinoApp>.I.oldControllerName == ControllerName.OtherResort
			   || Singleton<CasinoApp>.I.oldControllerName == ControllerName.OnlineCasino ) {
				int getLeavingElapsedMoney = Singleton<ResortSimulator>.I.GetLeavingElapsedMoney();
				if(getLeavingElapsedMoney > 0) {
					SendCollectLeavingCoin(getLeavingElapsedMoney, Singleton<ResortSimulator>.I.elapsedLeaveResortTime);
				}
			}
		}
		
		// リゾートシミュレーター開始
		Singleton<ResortSimulator>.I.EnterResort();
	}


	/// <summary>
	/// サジェストアカウントを案内するポップアップのハンドリング
	/// </summary>
	public void ShowSuggestAccountPopup()
	{
		if (m_loginAndNewsHelper == null)
			return;
		
		// Each action the helper pushes is wrapped in EntryPopupWindow, so its popups pass through
		// this controller's popup window entry. The back key handler turns depth of field off.
		Action<Action> push = (action) => 
		{
			EntryPopupWindow(() =>
			{
				action();
			});
		};
		
		Action nativeBackKey = () => 
		{
			DeactiveDoF(null);
		};
		m_loginAndNewsHelper.ShowSuggestAccountPopup(push, nativeBackKey, cam2dNGUI, menu, this);
	}

	/// <summary>
	/// 交通路線編集の終了イベント
	/// </summary>
	private void CloseTrafficListViewDelegate ()
	{
		RefreshTrafficModels ();
	}

	/// <summary>
	/// フェリー表示
	/// </summary>
	private void RefreshFerry ()
	{
		// フェリーを表示する
		foreach (var userPlaneFerry in Singleton<ServerDataManager>.I.userPlaneFerries) {
			// Adds a ferry for each of the user's planes and ferries. Called from
			// RefreshTrafficModels, which runs at load and when the traffic list view closes.
			resortManager.AddFerry (userPlaneFerry, this);
		}
	}
	
	/// <summary>
	/// 交通機関モデルの更新
	/// </summary>
	private void RefreshTrafficModels ()
	{
		// 車
		// バスターミナルの更新
		RefreshBusTerminal ();
		
		// 飛行機
		resortManager.RefreshAirplane (Singleton<ServerDataManager>.I.userPlaneFerries);
		
		// フェリーを表示
		RefreshFerry ();
    }

    /// <summary>
    /// 移動対象のカーソル表示更新
    /// </summary>
    public void RefreshMovingCursorActive(Transform target)
    {
        // Both the moving view and the position map must be set, or the cursor is left unchanged.
        if (m_movingBuildingView == null || m_movingBuildingPositionMap == null)
        {
            return;
        }
        // 前回と同じ枠の場合は前回の設定を引き継ぐ
        if(m_cacehdMovingCursorView == target)
        {
            return;
        }
        m_cacehdMovingCursorView = target;
        
        // Starts from Hidden and ORs in one direction flag for each side where HasNearPos finds a
        // neighbouring position.
        UserBuildingCursorView.Direction direction = UserBuildingCursorView.Direction.Hidden;
        
        // 左側に建物があるか確認
        if (resortBgView.HasNearPos(target, m_movingBuildingPositionMap, ResortBgView.NearPosKind.Left))
        {
            direction |= UserBuildingCursorView.Direction.Left;
        }
        
        // 右側に建物があるか確認
        if (resortBgView.HasNearPos(target, m_movingBuildingPositionMap, ResortBgView.NearPosKind.Right))
        {
            direction |= UserBuildingCursorView.Direction.Right;
        }
        
        // 上側に建物があるか確認
        if (resortBgView.HasNearPos(target, m_movingBuildingPositionMap, ResortBgView.NearPosKind.Top))
        {
            direction |= UserBuildingCursorView.Direction.Top;
        }
        
        // 下側に建物があるか確認
        if (resortBgView.HasNearPos(target, m_movingBuildingPositionMap, ResortBgView.NearPosKind.Bottom))
        {
            direction |= UserBuildingCursorView.Direction.Bottom;
        }
        
        // カーソルを表示
        m_movingBuildingView.ShowCursor(direction);
    }
    
    
    public void ActiveMovingBuildingView(BuildingViewAbstract view)
	{
        // The stored view becomes the target of SetMovingUserBuildingPos,
        // RefreshMovingCursorActive and HiddenInpactOfBusstop. Its Ishidatami display is turned
        // off while it moves.
        m_movingBuildingView = view;
		m_movingBuildingView.SetIshidatamiActive(false);
	}
    
    /// <summary>
    /// 展開中MovingBuilding非表示
    /// </summary>
    public void DeactiveMovingUserBuilding(BuildingViewAbstract view)
    {
        // Unity's bool conversion treats a destroyed view as false, so only live views are
        // cleared.
        if (view)
        {
            // 選択中の背ビルを解除
            view.ClearSelectedBuilding();
            // カーソルを非表示
            view.HiddenCursor();
            // 背ビルの表示設定
            view.RefreshIshidatami();
            view = null;
        }
    }
    
    public void HiddenInpactOfBusstop()
    {
        resortManager.HiddenInpactOfBusstop();
        // The warning icon is cleared only if a moving view has been set.
        if(m_movingBuildingView!=null)
        {
            m_movingBuildingView.HiddenWarningIcon();
        }
    }

	/// <summary>
	/// ビル移動
	/// </summary>
	/// <param name="buildingPos">Building position.</param>
	/// <param name="focus">If set to <c>true</c> focus.</param>
	/// <param name="buildingParent">If set to <c>true</c> building parent.</param>
	public void SetMovingUserBuildingPos(int buildingPos, bool focus = false, bool hiddenCursor = false, bool buildingParent = false)
    {
        if (m_movingBuildingView == null)
        {
            return;
        }
        
        //　建物か装飾かによって座標作成方法を変更する
        Transform buildingTransform = null;
        // A view with a userBuildingView is a building; anything else is looked up as a decoration
        // slot. An unknown position returns null and the method stops.
        if (m_movingBuildingView.userBuildingView != null)
        {
            buildingTransform = GetBuildingTransform(buildingPos);
        }
        else
        {
            buildingTransform = GetDecorationBuildingTransform(buildingPos);                   
        }

        if (buildingTransform == null)
        {
            return;
        }

		// With buildingParent, the view is selected and kept under m_buildingParent. Otherwise it
		// is deselected and parented to the slot's transform. In both cases it is then placed at
		// the slot's world position.
		if(buildingParent) {
        	m_movingBuildingView.SelectBuilding();
			m_movingBuildingView.transform.parent = m_buildingParent;
		} else {
        	m_movingBuildingView.ClearSelectedBuilding();
			m_movingBuildingView.transform.parent = buildingTransform;
		}
		m_movingBuildingView.SetPos(buildingTransform.transform.position);
		if(buildingParent) {
			Vector3 localPosition = m_movingBuildingView.transform.localPosition;
			m_movingBuildingView.transform.localPosition = localPosition;
		}
		
		// hiddenCursor deselects the view and hides its cursor; otherwise the neighbour arrows are
		// recomputed for this slot.
		if(hiddenCursor){
            DeactiveMovingUserBuilding(m_movingBuildingView);
        }else{
            RefreshMovingCursorActive(buildingTransform);
        }
        
        if (focus)
        {
            // 空中に浮いてる建物かどうか判定
            bool isSkyBuilding = (buildingPos >= 90000 && buildingPos < 100000);
            if (!isSkyBuilding)
            {
                fieldCamera.FocusResortPosition(buildingTransform.transform.position, 0.5f, 0.5f,null,
                                                ResortFieldCamera.FocusPoint.Low, false, 2.0f,-1);
            }
            else
            {
                fieldCamera.FocusResortPosition(buildingTransform.transform.position, 0.5f, 0.5f,null,
                                                ResortFieldCamera.FocusPoint.Sky, false, 2.0f,-1);
            }
        }
    }
	
	/// <summary>
	/// アクティブな建物の詳細表示を非表示に
	/// </summary>
	public void UserBuildingInfoDeactive()
	{
		userBuildingButtonsView.Deactive();

		// The selected view's light and cursor are cleared and the reference dropped, so the next
		// selection starts clean.
		if (m_selectedBuildingViewAbstract)
		{
			m_selectedBuildingViewAbstract.HiddenSelectingLight();
		    m_selectedBuildingViewAbstract.HiddenCursor();
			m_selectedBuildingViewAbstract = null;
		}
		userBuildingInfoView.Deactive();
	}
	
	/// <summary>
	/// ユーザー建物の編集用表示を明示的に表示する。
	/// 移動ボタンを押すと自動で表示されるが、チュートリアルのように細かく制御したい場合に使用。
	/// </summary>
	public void ShowUserBuildingButtonsView()
	{
		userBuildingButtonsView.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// ユーザー建物の編集用表示を明示的に隠す。
	/// 移動ボタンを押すと自動で表示されるが、チュートリアルのように細かく制御したい場合に使用。
	/// </summary>
	public void HideUserBuildingButtonsView()
	{
		userBuildingButtonsView.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// 建物追加
	/// </summary>
	/// <param name="userBuilding">User building.</param>
	/// <param name="buildingId">Building identifier.</param>
	private UserBuildingView AddUserBuildingView(UserBuilding userBuilding = null, int buildingId = 0, int userBuildingImageId = 0)
	{
		// A null userBuilding creates a new placeholder under m_buildingParent, showing only
		// Cancel and OK buttons. Its image comes from SetImage(buildingId, 1) unless a nonzero
		// image id is given, and is kept in m_movingUserBuildingImage. An existing building is
		// handed to the resort manager instead.
		if(userBuilding == null) {
			// creates new building
			var newBuilding = resortManager.InstatntiateUserBuildingView();
			newBuilding.transform.parent = m_buildingParent;
			newBuilding.SetCamera(cam3d, cam2d);
			newBuilding.InitBuildingId(buildingId);
			if (userBuildingImageId == 0) {
				m_movingUserBuildingImage = newBuilding.SetImage(buildingId, 1);
			}else {
				m_movingUserBuildingImage = newBuilding.SetImageId(userBuildingImageId.ToString(),true);
			}
			ActiveButtonAndCursor(newBuilding, new UserBuildingButton[]{UserBuildingButton.Cancel,UserBuildingButton.OK });
            ActiveCursor(newBuilding);
			return newBuilding;
		} else {
			return resortManager.AddUserBuildingView(userBuilding);
		}
	}
	/// <summary>
	/// 装飾追加
	/// </summary>
	/// <param name="userDecoration">User decoration.</param>
	/// <param name="buildingId">Building identifier.</param>
	private UserDecorationView AddUserDecorationView(UserDecoration userDecoration = null, int buildingId = 0)
	{
		// Same as AddUserBuildingView, but for decorations. The model always comes from
		// SetModel(buildingId, 0) and is also kept in m_movingUserBuildingImage.
		if(userDecoration == null) {
			// creates new decoration
			var newDecoration = resortManager.InstatntiateUserDecorationView();
			newDecoration.transform.parent = m_buildingParent;
			newDecoration.SetCamera(cam3d, cam2d);
			newDecoration.InitBuildingId(buildingId);
			m_movingUserBuildingImage = newDecoration.SetModel(buildingId, 0);
			ActiveButtonAndCursor(newDecoration, new UserBuildingButton[]{UserBuildingButton.Cancel,UserBuildingButton.OK });
			ActiveCursor(newDecoration);
			return newDecoration;
		} else {
			return resortManager.AddUserDecorationView(userDecoration);
		}
	}



    public Transform parent2dNGUI
    {
		// Returns the parent of the NGUI camera's transform, used as the parent for the game start
		// effect.
		get { return cam2dNGUI.transform.parent; }
    }

	public void CallGameStartEffect() {
		StartCoroutine(ShowGameStartEffect());
	}
	
	/// <summary>
	/// Waits for PlayGameStartEffect to finish, using the Normal depth panel. It is virtual so
	/// subclasses can replace the effect.
	/// </summary>
	protected virtual IEnumerator ShowGameStartEffect() {
		yield return StartCoroutine(PlayGameStartEffect(m_gameStartEffect, parent2dNGUI, GetDepthPriorityPanel(DepthPriority.Normal)));
	}
	
}
