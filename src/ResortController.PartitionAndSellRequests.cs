/*
 * Sends the resort's edit requests to the server (moving and swapping buildings and decorations,
 * creating and opening partitions, selling, storing and rebuilding buildings, throwing trash).
 * Each success callback parses the response into ServerDataManager or CasinoApp state and then
 * redraws the views through Refresh. It also runs a popup queue: EntryPopupWindow enqueues
 * actions, and OnLateUpdate adds level-up and achievement popups and runs at most one queued
 * action per frame, when isPopupAction allows it. The flags m_bEffectNow, m_partitionOpenPopupStop
 * and m_addTrashEffect, and the m_sendingPartitionIds set, are shared across these methods and
 * coroutines, so they gate new requests and popups while a request or effect is still running.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**
* リゾート管理クラス
*/
public partial class ResortController : ResortControllerAbstruct, MenuViewListener {

	/**
	* 建物変更通信.
	*/
	public void SendChangeUserBuilding(int beforePos, int afterPos) {
		Singleton<SoundManager>.I.PlaySound(6);
		// Marks a building move as in flight; the flag is cleared only at the top of the success
		// callback.
		m_sendingBuildingMove = true;
		NetworkManager.I.Post ("/ajax/building/change", new string[]{
			"beforePos", beforePos.ToString(),
			"afterPos", afterPos.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			m_sendingBuildingMove = false;
				
			// Both buildings come from the response keys, and their pos values rename the views
			// that are looked up by the controller's m_beforePos and m_afterPos fields.
			UserBuilding beforeUserBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding (dic, "beforeUserBuilding");
			UserBuilding afterUserBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding (dic, "afterUserBuilding");

			UserBuildingView userBuildingView1 = GetUserBuildingViewByPos(m_beforePos);
			userBuildingView1.SetBuildingName(beforeUserBuilding.pos);

			UserBuildingView userBuildingView2 = GetUserBuildingViewByPos(m_afterPos);
			userBuildingView2.SetBuildingName(afterUserBuilding.pos);

			// Stats and casino quest data are parsed before Refresh, so the redraw uses the
			// updated data.
			ParseResortStats(dic);
			Singleton<ServerDataManager>.I.ParseCasinoQuest(dic);
			Singleton<ServerDataManager>.I.ParseUserCasinoQuestChara(dic);

			Refresh();
			// Receives the userBuilding of each view after renaming, then the AI manager is
			// refreshed to match the new layout.
			resortManager.ChangeUserBuildings(userBuildingView1.userBuilding, userBuildingView2.userBuilding);
			resortManager.aiManager.Refresh();
		});
	}

	/**
	* 装飾変更通信.
	*/
	public void SendChangeUserDecoration(int beforePos, int afterPos, int beforeDirection, int afterDirection) {
		Singleton<SoundManager>.I.PlaySound(6);
		// Only afterDirection is sent as "dir". Both views then take their direction from the
		// response values, not from the arguments.
		NetworkManager.I.Post ("/ajax/decoration/change", new string[]{
			"beforePos", beforePos.ToString(),
			"afterPos", afterPos.ToString(),
			"dir", afterDirection.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			UserDecoration beforeUserDecoration = Singleton<CasinoApp>.I.ParseUserDecoration (dic, "beforeUserDecoration");
			UserDecoration afterUserDecoration = Singleton<CasinoApp>.I.ParseUserDecoration (dic, "afterUserDecoration");
			
			UserDecorationView userDecorationView1 = GetUserDecorationViewByPos(m_beforePos);
			userDecorationView1.SetDecorationName(beforeUserDecoration.pos);
			userDecorationView1.SetDirection((BuildingViewAbstract.Direction)beforeUserDecoration.direction, false);

			UserDecorationView userDecorationView2 = GetUserDecorationViewByPos(m_afterPos);
			userDecorationView2.SetDecorationName(afterUserDecoration.pos);
			userDecorationView2.SetDirection((BuildingViewAbstract.Direction)afterUserDecoration.direction, false);
			Refresh();
			// Decoration data is pushed to resortManager after the general Refresh.
			resortManager.RefreshUserDecorations(beforeUserDecoration, afterUserDecoration);
		});
		
	}

	/**
	* 区画設置通信.
	*/
	public void SendCreatePartition(int partitionId) {
		Singleton<SoundManager>.I.PlaySound(1004);
		// The shovel is shown before the request is sent, so feedback appears without waiting for
		// the server.
		UserPartitionView userPartitionView = resortBgView.GetUserPartitionView( partitionId );
		userPartitionView.SetCamera(cam3dRay, cam2dNGUI);
		userPartitionView.ShowShovel(partitionId);
		// BeforeSpendCoin is called before the request that spends coins is posted.
		BeforeSpendCoin();

		// The id stays in m_sendingPartitionIds while the request is pending and is removed first
		// thing in the callback.
		m_sendingPartitionIds.Add( partitionId );
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/partition/create", new string[]{
			"pId", partitionId.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			m_sendingPartitionIds.Remove( partitionId );

			ParseUser( dic );
			Singleton<CasinoApp>.I.ParseUserItems( dic );
			Singleton<CasinoApp>.I.ParsePartitions( dic );

			Partition partition = Singleton<CasinoApp>.I.GetPartition( partitionId );
			// The completion time is the local time plus openTime. For example, 1000000 + 3600
			// gives 1003600, cast to int.
			partition.SetCompletingAt( (int)( Util.UnixTimestamp + partition.openTime ) );
			resortManager.resortBgView.RefreshPartition( partition );

			RefreshNewRouteCount();
			// Re-initialises the same view at its current position with the freshly parsed
			// partition.
			userPartitionView.Init(partition, userPartitionView.transform.position, this);
			Refresh();
		}, null, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE ); 
	}

	/// <summary>
	/// Runs alongside playEffectArea. It stops the looping effect, then destroys it 5 seconds
	/// later.
	/// </summary>
	private System.Collections.IEnumerator destroyBeforEffect(Partition partition){
		resortManager.resortBgView.StopLoopEffectBefor(partition.id);
		yield return new WaitForSeconds(5);
		resortManager.resortBgView.DestroyEffectBefor(partition.id);
	}

	/// <summary>
	/// Plays the area effect for 3 seconds, then either schedules a partition-open tutorial or
	/// releases the popup and touch locks at once.
	/// </summary>
	private System.Collections.IEnumerator playEffectArea(Partition partition){
		//playEffect
		resortManager.resortBgView.PlayEffectArea(partition.id);
		//waitEffect
		yield return new WaitForSeconds(3);
		resortManager.resortBgView.DestroyEffectArea(partition.id);
		
		float waitTime;
		TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerOpenPartitionOpen(partition.id, out waitTime);
		if(tutorialId != TutorialId.None){
			SetTimeOut(waitTime, delegate {
				Singleton<TutorialManager>.I.Open(tutorialId, null);
				// Both branches clear m_partitionOpenPopupStop, which was set in
				// SendOpenPartition, and restore the default touch state. In the tutorial branch
				// this happens only after waitTime has elapsed.
				m_partitionOpenPopupStop = false;
				m_touchEventState = SimpleSingleton<DefaultTouchEventState>.I;
			});
		}else{
			m_partitionOpenPopupStop = false;
			m_touchEventState = SimpleSingleton<DefaultTouchEventState>.I;
		}
	}

	/// <summary>
	/// Runs while the screen is faded out. It redraws the partition from the data parsed in the
	/// request callback, waits 0.5 seconds, then fades in over 2 seconds and starts both effect
	/// coroutines in the fade callback.
	/// </summary>
	private System.Collections.IEnumerator fadeIn(int partitionId){
		Partition partition = Singleton<CasinoApp>.I.GetPartition( partitionId );
		resortManager.resortBgView.RefreshPartition( partition );
		RefreshNewRouteCount();
		Refresh();
		yield return new WaitForSeconds(0.5f);
		
		Singleton<PostEffectManager>.I.FadeIn( delegate () {
			StartCoroutine(playEffectArea(partition));
			StartCoroutine(destroyBeforEffect(partition));
		}, 2.0f);
		// Cleared right after FadeIn is called, without waiting for the effect coroutines. From
		// then on, the open methods accept a new request.
		m_bEffectNow = false;
	}

	/**
	* 区画開通エフェクト再生通信.
	*/
	public bool SendOpenPartition( int partitionId ) {
		// Returns false while an open effect is running. The flag is cleared in fadeIn or in the
		// error callback.
		if(m_bEffectNow) return false;
		m_bEffectNow = true;
		Singleton<SoundManager>.I.PlaySound(1002);
		UserPartitionView userPartitionView = resortBgView.GetUserPartitionView( partitionId );
		if( userPartitionView != null ) {
			userPartitionView.SetSelect( false );
			userPartitionView.DestroyUserPartitionEventView();
		}

		m_sendingPartitionIds.Add( partitionId );
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/partition/open", new string[]{
			"pId", partitionId.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			m_sendingPartitionIds.Remove( partitionId );
				
			// Holds back the popup queue through isPopupAction until playEffectArea clears it.
			m_partitionOpenPopupStop = true;
			Singleton<CasinoApp>.I.ParsePartitions( dic );

			// The old exchangeChip is read before ParseUser overwrites the user, so ParseLevelup
			// receives the value from before the request.
			long exchangeChip = Singleton<ServerDataManager>.I.user.exchangeChip;
			ParseUser( dic );

			int getExp = Util.ParseInt( dic, "getExp", 0 );
			ShowCollectEffect( UserBuildingCollectEffect.EffectType.Exp, getExp, userPartitionView.gameObject, 1.0f );
			UserStatusViewCollectExp( getExp, userPartitionView.transform.position );
			ParseLevelup(dic, exchangeChip);

			//フエードアウト-インでストの切り替え
			Singleton<PostEffectManager>.I.FadeOut(PostEffectManager.LoadingKind.None, delegate () {
				StartCoroutine(fadeIn(partitionId));
			});
		} , delegate(string errorMessage, Dictionary<string, object> obj) {
			// On error the touch state is reset, m_bEffectNow is cleared and the id is removed from
			// m_sendingPartitionIds.
			m_touchEventState = SimpleSingleton<DefaultTouchEventState>.I;	
			m_bEffectNow = false;
			m_sendingPartitionIds.Remove( partitionId );
		},NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);		

		return true;
	}

	/// <summary>
	/// Same flow as SendOpenPartition, but it posts to quickopen and parses and shows gold. It
	/// marks the partition as Upgrading before the request and does not set
	/// m_partitionOpenPopupStop.
	/// </summary>
	public bool SendQuickOpenPartition( int partitionId, bool bCreate = false) {
		//エフェクト中は送信しない
		if(m_bEffectNow) return false;
		m_bEffectNow = true;

		Singleton<SoundManager>.I.PlaySound(1002);
		UserPartitionView userPartitionView = resortBgView.GetUserPartitionView( partitionId );
		if( userPartitionView != null ) {
			userPartitionView.SetSelect( false );
			userPartitionView.DestroyUserPartitionEventView();
			// The state change is local and happens only when the view exists.
			resortBgView.SetPartitionState(partitionId, Partition.State.Upgrading);
		}
		
		m_sendingPartitionIds.Add( partitionId );
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/partition/quickopen", new string[]{
			"pId", partitionId.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			m_sendingPartitionIds.Remove( partitionId );
				
			Singleton<CasinoApp>.I.ParsePartitions( dic );
			Singleton<CasinoApp>.I.ParseGold( dic );
				
			// The gold display is updated straight from the value CasinoApp has just parsed.
			userStatusView.SetGold( Singleton<CasinoApp>.I.gold );
				
			if( bCreate ) {
				// 前の区画が開いていない場合は新規作成される区画は取得できないので、その場合は作成する
				Partition partition = Singleton<CasinoApp>.I.GetPartition( partitionId );
				userPartitionView.Open( partition, userPartitionView.transform.position );
				
				resortManager.resortBgView.Refresh( true );
			}

			// Captured before ParseUser, for the same reason as in SendOpenPartition.
			long exchangeChip = Singleton<ServerDataManager>.I.user.exchangeChip;
			ParseUser( dic );

			int getExp = Util.ParseInt( dic, "getExp", 0 );
			ShowCollectEffect( UserBuildingCollectEffect.EffectType.Exp, getExp, userPartitionView.gameObject, 1.0f );
			UserStatusViewCollectExp( getExp, userPartitionView.transform.position );

			ParseLevelup(dic, exchangeChip);
					
			// The route count is refreshed here, before the fade, and again in fadeIn.
			RefreshNewRouteCount();
			//フエードアウト-インでストの切り替え
			Singleton<PostEffectManager>.I.FadeOut(PostEffectManager.LoadingKind.None, delegate () {
				StartCoroutine(fadeIn(partitionId));
			});
		}, delegate(string errorMessage, Dictionary<string, object> obj) {
			// On failure only the effect flag and the pending id are reset. Unlike
			// SendOpenPartition, the touch state is left as it is.
			m_bEffectNow = false;
			m_sendingPartitionIds.Remove( partitionId );
		}, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);
		return true;
	}

	/**
	* チュートリアル 送迎チュートリアル.
	*/
	public void StartTutorialBusRoute() {
		float waitTime;
		// TutorialManager returns None when no tutorial applies. Otherwise the tutorial opens
		// after the waitTime it reports.
		TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerOpenBusRouteOpen(out waitTime);
		if(tutorialId != TutorialId.None) {
			Util.SetTimeOut(waitTime, delegate {
				Singleton<TutorialManager>.I.Open(tutorialId, null);
			});
		}
	}
	
	/**
	* チュートリアル レベルアップ.
	*/	
	public void StartTutorialLevelup() {
		float waitTime;
		// Uses the current user level to decide which level-up tutorial, if any, to open.
		TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerOpenLevelup(Singleton<ServerDataManager>.I.user.level, out waitTime);
		if(tutorialId != TutorialId.None) {
			Util.SetTimeOut(waitTime, delegate {
				Singleton<TutorialManager>.I.Open(tutorialId, null);
			});
		}
	}

	public void StartTutorialPersonAchievement(int nextTotalGuestReward) {
		// Runs only while tutorial 31 is not recorded for the user. It opens ResortArea after 0.5
		// seconds with a callback that calls Refresh.
		if(!Singleton<ServerDataManager>.I.ExistUserTutorial(31)) {
			Util.SetTimeOut(0.5f, delegate () {
				Singleton<TutorialManager>.I.Open(TutorialId.ResortArea, delegate () {
					Refresh();
				});
			});
		}
	}

	#region -UI関連------------------------------------------------------------------

	/**
	* リゾート画面上のUIを表示するかどうか取得.
	*/
	private bool IsResortUIAvailable() {
		// Starts out invisible when the left menu is unavailable or tutorial 15 exists. Example:
		// left menu available and tutorials 10, 14 and 15 all recorded leaves isInvisible true, so
		// the method returns false.
		bool isInvisible = !IsLeftMenuAvailable() || Singleton<ServerDataManager>.I.ExistUserTutorial(15);

		if(isInvisible) {

			if(! Singleton<ServerDataManager>.I.ExistUserTutorial(10)) {
				// Before tutorial 10, any building that is not in the Open state makes the UI
				// available.
				foreach(UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings) {
					if(userBuilding.state != UserBuilding.State.Open) {
						isInvisible = false;
						break;
					}
				}
			}
			else if(Singleton<ServerDataManager>.I.ExistUserTutorial(14)
			     && ! Singleton<ServerDataManager>.I.ExistUserTutorial(15)) {
				isInvisible = false;
			}
		}
		return !isInvisible;
	}

	public void ShowResortUI( bool enable ) {
		trans2dNGUIAnchorTopLeft.gameObject.SetActive( enable );

		bool bResortUIAvailable = IsResortUIAvailable();
		// The right and bottom menus are active only when enable is true and IsResortUIAvailable
		// returns false.
		m_rightMenu.SetActive(enable && !bResortUIAvailable);
		m_bottomMenu.SetActive(enable && !bResortUIAvailable);
		m_leftMenu.SetActive(enable && IsLeftMenuAvailable());

		userStatusView.gameObject.SetActive( enable );
		userLevelView.gameObject.SetActive( enable );
		menu.gameObject.SetActive( enable );
		
		resortManager.ShowResortUI(enable);
	}

	public void SetUIButtonActive(bool active) {
		// The buttons are interactable only when the caller passes active and the resort UI is
		// available. The bottom menu follows active alone.
		bool enable = IsResortUIAvailable();
		enable &= active;

		menu.SetButtonActive( enable );
		userStatusView.chipButton.SetInteractable( enable, false );
		userStatusView.goldButton.SetInteractable( enable, false );
		m_leftMenu.SetActive(active && IsLeftMenuAvailable());
		m_bottomMenu.SetActive(active);
	}
	
	public void ShowResortUI( string str = "false" ) {
		// Any string containing "true" enables the UI, for example "istrue". The default "false"
		// disables it.
		bool bActive = str.Contains( "true" );
		ShowResortUI( bActive );
	}

	public void SkipAnimationStatus() {
		userStatusView.SkipAnimation();
		userLevelView.SkipAnimation();
	}
	
	public void SubEffectEntryCount() {
		// isPopupAction requires this counter to be at or below zero.
		--m_effectEntryCount;

		if(m_openTutorialId != TutorialId.None) {
			// The id is copied to a local before the field is reset, so the delayed delegate still
			// opens the right tutorial. The pending tutorial opens only once.
			TutorialId tutorialId = m_openTutorialId;
			Util.SetTimeOut(m_openTutorialWaitTime, delegate {
				Singleton<TutorialManager>.I.Open(tutorialId, null);
			});
			m_openTutorialId = TutorialId.None;
		}
	}

	private bool isPopupAction() {
		// Popups run only in the default or tutorial touch state, and only when that state is not
		// already showing a popup.
		if(m_touchEventState != SimpleSingleton<DefaultTouchEventState>.I
		&& m_touchEventState != SimpleSingleton<TutorialTouchEventState>.I) {
			return false;
		}

		if(m_touchEventState == SimpleSingleton<DefaultTouchEventState>.I) {
			if(SimpleSingleton<DefaultTouchEventState>.I.isShowPopup) {
				return false;
			}
		}
		else {
			if(SimpleSingleton<TutorialTouchEventState>.I.isShowPopup) {
				return false;
			}
		}

		// Also requires a non-empty queue and that every listed blocker is off: effects, camera
		// moves, other open popups, tutorials and the animations that are still playing.
		return 0 < m_popupQueue.Count
			&& !Singleton<CommonUIManager>.I.IsActive()
			&& m_effectEntryCount <= 0
		    && !resortManager.carManager.IsCarAutoCameraEnable()
			&& !Singleton<TutorialManager>.I.IsLevelupPopupStop()
			&& !IsOpenLevelupPopup()
			&& !IsOpenPersonAchievementPopup()
			&& !IsOpenAvatarGetPopup()
			&& !m_partitionOpenPopupStop
			&& !Singleton<TutorialManager>.I.IsOpened()
			&& !fieldCamera.IsForceMove()
			&& !headOfficeView.IsEffect()
			&& !userLevelView.IsAnimation()
			&& !m_addTrashEffect
			&& !IsOpenUpgradePopup()
			&& !IsOpenCollectSpeedupPopup()
			&& !IsPlayingTalkPlayer()
			&& !menu.IsOpenDiaShopView();
	}

	public void EntryPopupWindow(Action action) {
		m_popupQueue.Enqueue(action);
	}

	/// <summary>
	/// Runs at most one queued action per call and returns true only when it ran one.
	/// </summary>
	public bool UpdatePopupWindow() {
		if(!isPopupAction()) {
			return false;
		}

		Action action = m_popupQueue.Dequeue();
		action();
		return true;
	}

	protected override void OnLateUpdate() {
		
		base.OnLateUpdate();
		
		//レベルアップのポップアップ
		for(int i = 0; i < m_levelupLevel.Count; ++i) {
			if(userLevelView.levelShow < m_levelupLevel[i]) {
				continue;
			}
			// Copied to locals so the delegate captures the values, not an index that will be
			// removed.
			int level = m_levelupLevel[i];
			var levelupDic = m_levelupDic[i];
			EntryPopupWindow(delegate {
				levelupPopup.ShowLevelupEffect(level, levelupDic);
				OpenNewItems(levelupDic);
			});
			m_levelupLevel.RemoveAt(i);
			m_levelupDic.RemoveAt(i);
			break;
		}
		
		User serverUser = Singleton<ServerDataManager>.I.user;
		int nextTotalGuestReward = serverUser.nextTotalGuestReward;
		
		//個人実績キャラ開放
		if(!m_rewardPopup
			&& !Singleton<ServerDataManager>.I.ExistUserTutorial(31)
			&& resortNavigateView.totalGuest >= 300) {
			m_rewardPopup = true;
			EntryPopupWindow(delegate() {
				//個人実績情報でむりやり作ったチュートリアル報酬を作っています
				Reward receiveReward = Reward.ParseReward("5:1:1");
				personAchievementPopup.Open(300, receiveReward);
			});
			
		}else if (nextTotalGuestReward > 0
			&& Singleton<CasinoApp>.I.resortStats.totalGuest >= nextTotalGuestReward
			&& Time.time > m_nextCheckTotalCasinoReward) {
			m_nextCheckTotalCasinoReward = Time.time + 10.0f;
			// 総集客数で報酬受け取り
			NetworkManager.I.Post("/ajax/user/totalguestreward",
			                               new string[] { "tg", nextTotalGuestReward.ToString() }, null,
			                               delegate(Dictionary<string, object> dic) {
				// A response without "reward" only updates the user.
				if(!dic.ContainsKey("reward")) {
					Singleton<ServerDataManager>.I.ParseUser( dic );
					return;
				}
				if(dic.ContainsKey("userAvatars")) {
					Singleton<ServerDataManager>.I.ParseUserAvatar(dic);
				}
				Singleton<ServerDataManager>.I.ParseUserPresent(dic);
				var reward = ParseReward(dic, "reward");
				// An Avatar reward queues two popups in order: the achievement, then the avatar
				// get. Other rewards parse the user and queue a single popup that carries the
				// reward.
				switch(reward.type) {
					case Reward.Type.Avatar:
						{
						EntryPopupWindow(delegate() {
							personAchievementPopup.Open(nextTotalGuestReward);
						});
						EntryPopupWindow(delegate() {
							avatarGetPopup.Open(reward.itemId);
						});
						}
						break;
					default:
						{
						Singleton<ServerDataManager>.I.ParseUser(dic);
						EntryPopupWindow(delegate() {
							personAchievementPopup.Open(nextTotalGuestReward, reward);
						});
						}
						break;
				}
			});
		}
		// Rate-limited to once every 10 seconds. After notifying, the next target becomes the
		// value of the first unachieved entry the map yields, or 0 when all are achieved, which
		// turns the check off because it needs a value above 0.
		int nextTotalSaleAchievement = serverUser.nextTotalSaleAchievement;
		// 総売上実績開放
		if(nextTotalSaleAchievement > 0
			&& resortNavigateView.totalSale >= nextTotalSaleAchievement
			&& Time.time > m_nextCheckTotalSaleAchievementTime) {
			m_nextCheckTotalSaleAchievementTime = Time.time + 10.0f;
			achievementNotification.SendNotifyAchievement( 11, resortNavigateView.totalSale, popupQueue
			                                              , SetGameInformationAndCheckPresentCallback
				, false);

			Dictionary< int, Achievement > receiveAchievementMap
				= Singleton<ServerDataManager>.I.GetAchievementMap(11);
			int nextAchievementValue = 0;
			foreach(Achievement achievement in receiveAchievementMap.Values) {
				if(achievement.isAchieved) continue;
				nextAchievementValue = achievement.value;
				break;
			}
			Singleton<ServerDataManager>.I.user.nextTotalSaleAchievement = nextAchievementValue;
		}

		// When a popup runs this frame, the touch state update is skipped. It is also skipped
		// while the level-up flag is set.
		if(UpdatePopupWindow()) {
			return;
		}
		// レベルアップフラグが立ってたら、スキップ
		if(m_levelupFlag) {
			return;
		}

		if(m_touchEventState != null) {
			m_touchEventState.LateUpdate(this);
		}
	}

	public override void OnRefresh() {
		Refresh();
		base.OnRefresh();
	}

	private void Refresh() {
		// Redraws the background, the characters, the divers and the passing routes from the
		// current data.
		resortManager.resortBgView.Refresh(false, true);
		resortManager.RefreshBeachChara();
		resortManager.RefreshOtherVisitorChara(m_otherVisitorList);
		resortManager.RefreshDivers();
		RefreshPartitionPassingThroughRoutes();
	}

	/**
	* ポップアップ管理クラスのプロパティ.
	*/
	public Queue< System.Action > popupQueue {
		get {
			return m_popupQueue;
		}
	}

	/**
	* 実績獲得通知クラスのプロパティ.
	*/
	public AchievementNotification achievementNotification {
		get {
			return m_achievementNotification;
		}
	}

	/**
	* マーカー 1の生成.
	*/
	private void InstantiateMarker1(Transform parent, Vector3 offset) {
		// The prefab is loaded from Resources on every call. When it is missing, the method
		// returns without creating anything.
		GameObject effectPrefab = (GameObject)Resources.Load("prefabs/Effect/Marker1");
		if(effectPrefab == null) {
			return;
		}

		GameObject gameObject = (GameObject)Instantiate(effectPrefab);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = offset;
	}

	#endregion

	/**
	* ユーザー施設の削除パラメータをリセットする.
	*/
	public void ResetRemoveUserBuildingView() {
		m_removeUserBuildingView = null;
		m_removeUserBuilding     = null;
	}

	/**
	* 建物売却通信.
	*/
	public void SendSellUserBuilding(int userBuildingId) {

		// BeforeSpendCoin and the sell sound run before the count check, so they happen even when
		// the sale is refused.
		BeforeSpendCoin();

		// 売却音
		Singleton<SoundManager>.I.PlaySound(68);

		
		// Refuses to sell the last remaining building and shows a popup instead of sending a
		// request.
		if( Singleton<ServerDataManager>.I.userBuildings.Count == 1 ) {
			Singleton<CommonUIManager>.I.ShowPopup( Util.GetString( "BUILDING_NOT_SELL" ) );
			return;
		}

		NetworkManager.I.Post("/ajax/building/sell", new string[]{
			"userBuildingId", userBuildingId.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			// RemoveUserBuilding returns the removed building. The stored pair is later cleared by
			// ResetRemoveUserBuildingView.
			UserBuilding userBuilding = Singleton<ServerDataManager>.I.RemoveUserBuilding (userBuildingId);
			Singleton<ServerDataManager>.I.RemoveUserBuilding (userBuilding.id);

			m_removeUserBuilding     = userBuilding;
			m_removeUserBuildingView = resortManager.RemoveUserBuildingView(m_removeUserBuilding, this );

			ParseResortStats(dic);
			Refresh();
			resortManager.aiManager.Refresh();
			// The value returned by RemoveUserBuildingView is started as a coroutine, after the
			// data and views have been refreshed.
			StartCoroutine(m_removeUserBuildingView);
		});
	}

	/**
	* 建物収納通信.
	*/
	public void SendHouseUserBuilding(int userBuildingId) {

		BeforeSpendCoin();

		// The last remaining building cannot be stored either.
		if( Singleton<ServerDataManager>.I.userBuildings.Count == 1 ) {
			Singleton<CommonUIManager>.I.ShowPopup( Util.GetString( "BUILDING_NOT_HOUSE" ) );
			return;
		}

		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/building/house", new string[]{
			"userBuildingId", userBuildingId.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			
			UserBuilding userBuilding = Singleton<ServerDataManager>.I.RemoveUserBuilding (userBuildingId);
			// The storage list is parsed from the response, so the building appears in storage as
			// it leaves the field.
			Singleton<ServerDataManager>.I.ParseUserBuildingStorage (dic);
			Singleton<ServerDataManager>.I.RemoveUserBuilding (userBuilding.id);

			m_removeUserBuilding     = userBuilding;
			m_removeUserBuildingView = resortManager.RemoveUserBuildingView(m_removeUserBuilding, this );

			ParseResortStats(dic);
			Refresh();
			resortManager.aiManager.Refresh();
			StartCoroutine(m_removeUserBuildingView);
		}, null, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);
	}

	/**
	* 建物再建通信.
	*/
	public void SendRebuildUserBuilding(int userBuildingId, int pos) {

		// 施設ストレージを取得
		UserBuildingStorage userBuildingStorage = Singleton<ServerDataManager>.I.GetUserBuildingStorage(userBuildingId);

		// おいた音
		Singleton<SoundManager>.I.PlaySound(1003);

		// The view is created and placed at once, before the request, so the new building shows
		// immediately.
		UserBuildingView view = resortManager.InstatntiateUserBuildingView();
		view.transform.parent = GetBuildingTransform( pos );
		view.SetCamera(cam3d, cam2d);
		view.SetPos(GetBuildingTransform(pos).position);
		view.SetBuildingName(pos);
		int partitionId = Singleton<CasinoApp>.I.GetPartitionId( pos );
		Partition partition = Singleton<CasinoApp>.I.GetPartition( partitionId );
		
		// 対応建物マスタを取得し、建物幅区分を取得
		Building building = Singleton<ServerDataManager>.I.GetBuilding( userBuildingStorage.buildingId );
		bool isWideWidth = ( building.widthKind == Building.WidthKind.Large );
		
		// Sea partitions get the sea image, and buildings with the Large width kind get the wide
		// image.
		view.SetImageWithoutLevel(1, false, partition.category == Partition.Category.Sea, isWideWidth);

		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/building/rebuild", new string[]{
			"ubId", userBuildingId.ToString(),
			"pos", pos.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
				
			Singleton<ServerDataManager>.I.ParseUserBuildingStorage( dic );
			
			UserBuilding userBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding( dic, "userBuilding" );
			if(userBuilding != null) {
				Building buildingForTime = Singleton<ServerDataManager>.I.GetBuilding( userBuilding.buildingId );
				// The completion time is the local time plus the storage's rebuildTime.
				userBuilding.SetCompletingAt( (int)( Util.UnixTimestamp + userBuildingStorage.rebuildTime ) );
				UserBuildingView userBuildingView = resortManager.AddUserBuildingViewWithInstantiatedView(userBuilding, view);
				userBuildingView.SetBuildingName(pos);

				// The rebuilt building is auto-selected only in the default touch state.
				if(m_touchEventState == SimpleSingleton<DefaultTouchEventState>.I) {
					SimpleSingleton<DefaultTouchEventState>.I.SetSelectUserBuildingView(this, userBuildingView);
				}
			}

			ParseResortStats(dic);

			Refresh();
			resortManager.aiManager.Refresh();
		}, null, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);
	}

	/**
	 * 装飾の売却通信
	 * @param userDecorationId:売る装飾ID
	 */
	public void SendSellUserDecoration(int userDecorationId){
		Singleton<SoundManager>.I.PlaySound(6);
		
		NetworkManager.I.Post("/ajax/decoration/sell", new string[]{
			"udId", userDecorationId.ToString()
		}, null, delegate(Dictionary<string, object> dic) {
			// RemoveUserDecoration returns the removed decoration, whose view is then removed from
			// the field.
			UserDecoration userDecoration = Singleton<CasinoApp>.I.RemoveUserDecoration(userDecorationId);
			Singleton<CasinoApp>.I.RemoveUserDecoration(userDecoration.id);

			ParseResortStats(dic);
			resortManager.RemoveUserDecorationView(userDecoration);
		});
	}
	
	/**
	* 施設経験値取得.
	*/
	public void UserStatusViewCollectExp(int exp, Vector3 pos) {
		userLevelView.CollectExp(exp, pos, cam3dRay, 2);
	}
	
	/**
	* レベルアップ情報パース.
	*/
	public void ParseLevelup(Dictionary<string, object> dic,long oldExchange) {
		// Returns early when "levelup" is missing or is not a dictionary.
		if(! dic.ContainsKey("levelup")) {
			return;
		}
		Dictionary<string, object> levelup = dic["levelup"] as Dictionary<string, object>;
		if(levelup == null) {
			return;
		}
		
		Singleton<ServerDataManager>.I.ParseBuildings(levelup);
		userStatusView.SetUser(Singleton<ServerDataManager>.I.user);
		userLevelView.SetUser(Singleton<ServerDataManager>.I.user);
		DestroyLevelupPopup();
		
		//レベルアップ情報を格納
		m_levelupLevel.Add(Util.ParseInt(levelup, "level"));
		m_levelupDic.Add(levelup);
		
	}
	
	/**
	* 新施設パース.
	*/
	public void OpenNewItems(Dictionary<string, object> dicLevelup) {
		if(dicLevelup.ContainsKey("newBuildings")) {
			List<object> buildings = dicLevelup["newBuildings"] as List<object>;
			if(buildings != null) {
				for(int i = 0; i < buildings.Count; ++i) {
					object building = buildings[i];
					Dictionary<string, object> dic = building as Dictionary<string, object>;
					int buildingId = Util.ParseInt(dic, "bId");
					// Buildings the user already has, whether placed or in storage, are not marked
					// as new.
					if(Singleton<ServerDataManager>.I.userBuildings.Exists(b => b.buildingId == buildingId)
					   || Singleton<ServerDataManager>.I.userBuildingStorages.Exists(b => b.buildingId == buildingId)) {
						continue;
					}
					Singleton<LocalDataManager>.I.AddNewBuildingList(buildingId, buildingId.ToString());
				}
			}
		}
		if(dicLevelup.ContainsKey("newBusIds")) {
			List<object> busStops = dicLevelup["newBusIds"] as List<object>;
			if(busStops != null) {
				foreach(var busStop in busStops) {
					// Bus and plane or ferry ids are marked as new without any ownership check.
					int busId = Convert.ToInt32(busStop);
					Singleton<LocalDataManager>.I.AddNewBusList(busId, busId.ToString());
				}
			}
		}
		if(dicLevelup.ContainsKey("newPlaneFerryIds")) {
			List<object> planeFerries = dicLevelup["newPlaneFerryIds"] as List<object>;
			if(planeFerries != null) {
				foreach(var planeFerry in planeFerries) {
					int seaId = Convert.ToInt32(planeFerry);
					Singleton<LocalDataManager>.I.AddNewPlaneFerryList(seaId, seaId.ToString());
				}
			}
		}
		
		// The new-building count text is redrawn once, after all lists are updated.
		DrawNewBuildingCountText(false);
	}

	/**
	 * 海アップグレード再生.
	 */
	private System.Collections.IEnumerator updateLevelupSea(float time) {
		// Waits for the camera focus time. Example: with time 0.5, the sound plays after 3.75
		// seconds and the effect ends after 8.25 seconds.
		yield return new WaitForSeconds(time);
		if(null != m_seaEffect) {
			Destroy(m_seaEffect);
			m_seaEffect = null;
		}
		Util.GetResourceGameObject(ref m_seaEffect, "Prefabs/Effect/Resort/SeaEffect", resortManager.trans3d);
					
		//生成位置修正
		m_seaEffect.transform.localPosition = new Vector3(resortManager.fieldCamera.transform.localPosition.x, -5, -102);
		yield return new WaitForSeconds(3.25f);
		Singleton<SoundManager>.I.PlaySound(69);
		resortManager.RefreshInTheSeaLevel(Singleton<ServerDataManager>.I.user);
		resortManager.RefreshFishes(Singleton<ServerDataManager>.I.user);

		//演出終了まで待機
		yield return new WaitForSeconds(4.5f);

		Destroy(m_seaEffect);
		m_seaEffect = null;
		// Clearing the flag releases the popup queue, which isPopupAction holds while trash
		// effects run.
		m_addTrashEffect = false;
	}

	/**
	 * ゴミ投げ通信
	 * @param pos ゴミを投げる方向
	 */
	public void SendAddTrash(int pos) {

		// Blocks popups until the trash effect finishes or the request fails.
		m_addTrashEffect = true;
		// 音はエフェクトの所に挿入

		// エフェクトがてら海のレベルも変更されるかもしれないので
		int oldLevel = resortManager.GetInTheSeaLevel(Singleton<ServerDataManager>.I.user.trash);
		// The sea level and fish maximum are computed from user.trash before the request, for
		// comparison in the callback.
		int oldFishMax = resortManager.GetOneBlockFishMax(Singleton<ServerDataManager>.I.user.trash);

		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/communication/pickuptrash", new string[]{
			"toUserId", Singleton<ServerDataManager>.I.user.id.ToString(),
			"pos", pos.ToString()
		}, null, delegate(Dictionary<string, object> dic) {

			int newLevel = resortManager.GetInTheSeaLevel(Singleton<ServerDataManager>.I.user.trash);
			int newFishMax= resortManager.GetOneBlockFishMax(Singleton<ServerDataManager>.I.user.trash);
			// The sea effect plays only when either value has risen. Otherwise the flag is cleared
			// at once.
			if(newLevel > oldLevel || newFishMax > oldFishMax) {
				float waitTime = resortManager.fieldCamera.FocusResortPosition(
					new Vector3(resortManager.fieldCamera.transform.position.x, 0, resortManager.fieldCamera.MoveLimitMinZ), 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low); 
				StartCoroutine(updateLevelupSea(waitTime));
			}else {
				m_addTrashEffect = false;
			}

			if(dic.ContainsKey("reactionCounts")) {
				var countDictionary = dic["reactionCounts"] as Dictionary<string, object>;
				if(countDictionary != null) {
					// ゴミを投げられた回数の実績を受け取っていたら通知する
					int value;
					// The key "3" is read from reactionCounts, and its value is sent as
					// achievement type 15.
					string achievementType = 3.ToString();
					if(countDictionary.ContainsKey(achievementType) ) {
						value = Util.ParseInt(countDictionary, achievementType);
						achievementNotification.SendNotifyAchievement(15, value, popupQueue
						                                              , SetGameInformationAndCheckPresentCallback
						                                              , false
						                                              );
					}
				}
			}
		}, delegate(string errorMessage, Dictionary<string, object> obj) {
			// A failed request clears the flag, so popups are not blocked.
			m_addTrashEffect = false; 
		}, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE); 
	}
}
