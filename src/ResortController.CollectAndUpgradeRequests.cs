/*
 * Sends the resort's upgrade, speed-up, coin collection, move and bonus requests to the server,
 * and turns each reply into local state and on-screen effects. Most request methods follow the
 * same pattern. They may update views before posting. In the reply callback they pass the response
 * dictionary through ParseUser, ParseResortStats, ParseGold or the ServerDataManager parsers, then
 * call Refresh and resortManager.aiManager.Refresh so views and AI see the new data. Coin
 * collection is computed locally from a building's goodCollect and a bonus rate, then stacked
 * through StackCollectCoin instead of being posted at once. Achievement notifications come from
 * reply values such as levels and reaction counts, and all of them share popupQueue and
 * SetGameInformationAndCheckPresentCallback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
	/// <summary>
	/// Starts an upgrade of one plane or ferry. The view switches to the next model before the
	/// request. The reply callback reparses user and vehicle data, raises an achievement chosen by
	/// the vehicle's master id, plays the upgrade effect on the vehicle and shows the experience
	/// gained.
	/// </summary>
	public void SendUpgradePlaneFerry(int userPlaneFerryId)
    {
		// Set only in the AirPlane branch. The reply callback captures it, and its default effect
		// branch reads the plane's transform from it.
		AirPlaneView airplaneView = null;

		// アップグレード前の UserPlaneFerry を取得
		UserPlaneFerry userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(userPlaneFerryId);
		// The master record's category drives both switches. The same planeFerry object is reused
		// inside the callback, so the effect branch follows the category read before the request.
		PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
		switch (planeFerry.category)
		{
			case PlaneFerry.Category.AirPlane:
				// ビュー設定
				airplaneView = resortBgView.AirplaneSetTexture(userPlaneFerry);

				// Moves the field camera to the airport position so the retextured plane is in
				// view while the request runs.
				fieldCamera.FocusResortPosition(resortBgView.airPortPos, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.High);
				break;

			case PlaneFerry.Category.Ferry:
				// ビュー設定
				FerryView ferryView = resortManager.ferryManager.GetFerryView(userPlaneFerry.id);
				// The next model's texture comes from nextModelId on the pre-upgrade record and is
				// set before the server replies.
				ferryView.SetTextureAsync(userPlaneFerry.nextModelId);
				resortManager.ferryManager.Refresh(ferryView.id);
				break;
		}

		// 消費コインの事前表示
		BeforeSpendCoin();
		// The id is sent as text under upfId; for example, id 12 posts the pair "upfId", "12".
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/planeferry/upgrade", new string[] {"upfId", userPlaneFerryId.ToString()}, null, (dic) => {
            // Read before ParseUser overwrites the cached user, so ParseLevelup at the end
            // receives the exchange chip count from before this reply.
            long beforeExchangeChip = Singleton<ServerDataManager>.I.user.exchangeChip;
            // ユーザーの更新
            ParseUser(dic);

			// UserPlaneFerry の更新
			Singleton<ServerDataManager>.I.ParseUserPlaneFerries(dic);

			// アップグレード後の UserPlaneFerry を取得
			userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(userPlaneFerryId);

			int achievemntNo = 0;
			// Master ids 1 to 6 each map to one achievement. Any other id leaves achievemntNo at
			// 0, and the check below then sends nothing.
			switch (userPlaneFerry.planeFerryId) {
			case 1:
				achievemntNo = (int)AchievementInfo.ID.UPGRADE_PLANE_FERRY_PLANE;
				break;
			case 2:
				achievemntNo = (int)AchievementInfo.ID.UPGRADE_PLANE_FERRY_HELI;
				break;
			case 3:
				achievemntNo = (int)AchievementInfo.ID.UPGRADE_PLANE_FERRY_SHIP;
				break;
			case 4:
				achievemntNo = (int)AchievementInfo.ID.UPGRADE_PLANE_FERRY_YACHT;
				break;
			case 5:
				achievemntNo = (int)AchievementInfo.ID.UPGRADE_PLANE_FERRY_LUXSHIP;
				break;
			case 6:
				achievemntNo = (int)AchievementInfo.ID.UPGRADE_PLANE_FERRY_JET;
				break;
			default:
				break;
			}
			if( achievemntNo > 0 ) {
				// The upgraded level is the value reported for the achievement.
				achievementNotification.SendNotifyAchievement(achievemntNo, userPlaneFerry.level, popupQueue, SetGameInformationAndCheckPresentCallback);
			}
			

			// Resort の更新
			ParseResortStats(dic);

			// パーツ周りリフレッシュ
			Refresh();
			
			// AIマネージャのリフレッシュ
			resortManager.aiManager.Refresh();
			
			// アップグレード演出
			Transform parent = null;
			Vector3 targetPos = Vector3.zero;
			Vector3 labelOffset = Vector3.zero;
			Transform parent2d = null;
			// Ferries take position, parents and label offset from the ferry manager's current
			// view. Every other category uses airplaneView and keeps labelOffset at Vector3.zero.
			switch(planeFerry.category) {
				case  PlaneFerry.Category.Ferry:
					// This is currentFerryView, not the view fetched by id before the request.
					FerryView ferry = resortManager.ferryManager.currentFerryView;
					targetPos = ferry.transform.position;
					parent = ferry.transform;
					parent2d = ferry.root2d;
					labelOffset = ferry.labelOffset;
					break;
				default:
					targetPos = airplaneView.transform.position;
					parent = airplaneView.transform;
					parent2d = airplaneView.Root2D;
					break;
			}

			// The effect goes under the vehicle's 2D root at local origin with identity rotation,
			// so it sits on the vehicle whatever that parent's transform is.
			ResortEffect resortEffect = Util.InstantiateResource<ResortEffect>("Prefabs/Effect/Resort/ResortUpgrade");
			resortEffect.transform.parent = parent2d;
			resortEffect.transform.localPosition = Vector3.zero;

			// 飛行タイムラベルのオフセットセット
			resortEffect.SetOffset(1, labelOffset);
			resortEffect.transform.localRotation = Quaternion.identity;
			resortEffect.Play();

			// 経験値
			int getExp = Util.ParseInt(dic, "getExp", 0);
			// getExp defaults to 0 when the reply lacks it. The amount is shown on the vehicle and
			// also sent flying toward targetPos on the status view.
			ShowCollectEffect(UserBuildingCollectEffect.EffectType.Exp, getExp, parent.gameObject, 1f);
			UserStatusViewCollectExp(getExp, targetPos);

            // レベルアップ
            ParseLevelup (dic, beforeExchangeChip);
        });
    }
    
    /// <summary>
    /// Plays the finish effect for a building. Building state gets the build effect; Upgrading and
    /// ReBuilding share the upgrade effect; other states only update the image and remove the icon.
    /// Each call increments m_effectEntryCount, as SendCollectUserBuilding also does.
    /// </summary>
    public void ShowOpenEffectSub(UserBuilding.State effectState, UserBuildingView view, int buildingId)
    {
		Singleton<SoundManager>.I.PlaySound(1001);
		m_effectEntryCount++;

		switch (effectState)
        {
            case UserBuilding.State.Building:
                view.ShowEffectBuilding(this);
                break;

            case UserBuilding.State.Upgrading:
            case UserBuilding.State.ReBuilding:
                view.ShowEffectUpgrade(this);
                break;
        }
		view.UpdateImage();
        view.DestroyIcon();
        this.StartCoroutine(this.ShowCategoryEffect());
        // The partition comes from the building's grid position.
        int partitionId = Singleton<CasinoApp>.I.GetPartitionId(view.userBuilding.pos);
		// Stores the tutorial id returned for this building and partition in m_openTutorialId, and
		// its wait time in m_openTutorialWaitTime.
		m_openTutorialId = Singleton<TutorialManager>.I.IsTriggerOpenBuildingOpen(buildingId, partitionId, out m_openTutorialWaitTime);
    }
	
	/// <summary>
	/// Grants bolt points after a speed-up only when the reply has userBuilding, the building is
	/// above level 1 and categoryOfficeAddExp is present. A missing key or a new building at level
	/// 1 or below returns without any effect.
	/// </summary>
	private void ShowOpenScrew(Dictionary<string, object> dic) {
        if (!dic.ContainsKey("userBuilding"))
        {
            return;
        }
		UserBuilding userBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding(dic, "userBuilding");

		// 新築
		if( userBuilding.level <= 1) {
			return;
		}

		// プレイすると出現するボルトポイント
		object objectAddScrew;
		if( false == dic.TryGetValue("categoryOfficeAddExp", out objectAddScrew) ) {
			return;
		}
		// The boxed JSON value becomes an int. SendScrew then plays the bolt animation after its
		// own delay.
		int addScrew = Util.ConvertInt(objectAddScrew);

		// ボルト獲得アクション
		SendScrew(userBuilding, addScrew);
	}

    /// <summary>
    /// Parses the reply's userBuilding, reinitialises the view found at its position, shows
    /// experience and the effect for the given state, and finally focuses the camera on the
    /// building. Returns at once if the reply has no userBuilding.
    /// </summary>
    private void ShowOpenEffect(UserBuilding.State effectState, Dictionary<string, object> dic, int userBuildingId)
    {
        if (!dic.ContainsKey("userBuilding"))
        {
            return;
        }
        // プレイ前の変更前status
        UserBuilding beforeUserBuiding = Singleton<ServerDataManager>.I.GetUserBuilding(userBuildingId);
        UserBuilding.State beforeUserBuildingState = beforeUserBuiding.state;

        UserBuilding userBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding(dic, "userBuilding");

		// Looked up by position, so the reparsed record is attached to the view already placed
		// there.
		UserBuildingView view = this.GetUserBuildingViewByPos(userBuilding.pos);
		view.Init(userBuilding, this.GetBuildingTransform(userBuilding.pos).position);
		// 施設情報取得
		Building b = Singleton<ServerDataManager>.I.GetBuilding(userBuilding.buildingId);

		{
			// addExp sets the number on the collect effect. The flying experience uses
			// getExperience instead, and is shown only when addExp is positive.
			view.SetCollectEffect(UserBuildingCollectEffect.EffectType.Exp, Util.ParseInt(dic, "addExp", 0));

			// 経験値の演出
			if(Util.ParseInt(dic, "addExp", 0) > 0)
			{
				userLevelView.CollectExp( Util.ParseInt(dic, "getExperience", 0),
				GetUserBuildingViewByPos(userBuilding.pos).iconPos.position, cam3dRay, 2);
			}

			// b.id is the master building id; ShowOpenEffectSub passes it to the open-building
			// tutorial check.
			ShowOpenEffectSub( effectState, view, b.id);
		}

		FocusUserBuilding(userBuilding);
	}

    private IEnumerator ShowCategoryEffect()
    {
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Parses user data into ServerDataManager, then pushes the cached user to the views. Always
    /// returns true, because UpdateUser does.
    /// </summary>
    public bool ParseUser(Dictionary<string, object> dic)
    {
        Singleton<ServerDataManager>.I.ParseUser(dic);
        return this.UpdateUser(Singleton<ServerDataManager>.I.user);
    }

    /// <summary>
    /// Compares the level shown by userLevelView with the new user before SetUser replaces it. A
    /// difference sets m_levelupFlag and sends the LEVELUP achievement with the new level.
    /// </summary>
    public bool UpdateUser(User user)
    {
        if (userLevelView.level != user.level)
        {
            m_levelupFlag = true;
			achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.LEVELUP, user.level, popupQueue, SetGameInformationAndCheckPresentCallback);
        }
		resortManager.resortBgView.Refresh(false);
        userStatusView.SetUser(user);
        userLevelView.SetUser(user);

		// チップ実績
		{
			// Sends three CHIP_STOCK notifications using the money's last three, four and five
			// digits; for example, money 1234567 sends 567, then 4567, then 34567, each with
			// isLimit set.
			bool isLimit = true;	// 個数限定で実績が増えるようにする
			long tempChip = user.money % 1000;
			achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.CHIP_STOCK, tempChip, popupQueue, SetGameInformationAndCheckPresentCallback, isLimit);
			tempChip = user.money % 10000;
			achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.CHIP_STOCK, tempChip, popupQueue, SetGameInformationAndCheckPresentCallback, isLimit);
			tempChip = user.money % 100000;
			achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.CHIP_STOCK, tempChip, popupQueue, SetGameInformationAndCheckPresentCallback, isLimit);
		}

        return true;
    }

    /// <summary>
    /// Stats are parsed first, so the navigate view refreshes from the new resortStats together
    /// with the cached user buildings.
    /// </summary>
    public void ParseResortStats(Dictionary<string, object> dic)
    {
        Singleton<CasinoApp>.I.ParseResortStats(dic);
        this.resortNavigateView.Refresh(Singleton<CasinoApp>.I.resortStats, Singleton<ServerDataManager>.I.userBuildings, false);
    }

    /// <summary>
    /// Gold is parsed into CasinoApp, and the status view then reads the updated value back.
    /// </summary>
    public void ParseGold(Dictionary<string, object> dic)
    {
        Singleton<CasinoApp>.I.ParseGold(dic);
        this.userStatusView.SetGold(Singleton<CasinoApp>.I.gold);
    }

    /// <summary>コイン回収-内部処理</summary>
    /// <param name="targetPos">飛ばす先の座標</param>
    /// <param name="userBuildingView">対象とする建物の前に表示されるビュー</param>
    /// <param name="collectCoinBonusRateBase">コイン回収ボーナスの計算前の率</param>
    private int sendCollectCoinSub(Vector3 targetPos, UserBuildingView userBuildingView, int collectCoinBonusRateBase)
    {
        // During a simulation, longer stays cut the rate with integer division: 1800 s or more
        // divides it by 20, 600 s by 10, 300 s by 4. Shorter stays, and play outside a simulation,
        // keep the base rate.
        int colectCoinBonusRate = collectCoinBonusRateBase;
        if (Singleton<ResortSimulator>.I.playSimulate)
        {
            long nowStayTime = Singleton<ResortSimulator>.I.NowStayTime;
            if (nowStayTime >= 1800)
            {
                colectCoinBonusRate /= 20;
            }
            else if (nowStayTime >= 600)
            {
                colectCoinBonusRate /= 10;
            }
            else if (nowStayTime >= 300)
            {
                colectCoinBonusRate /= 4;
            }
        }
        // Integer math, then clamped to at least 1. goodCollect 50 at rate 200 gives 100. Rate 300
        // cut by 20 is 15, so 50 gives 750/100 = 7. goodCollect 5 at rate 15 gives 0, which is
        // raised to 1.
        int getCoin = userBuildingView.userBuilding.goodCollect * colectCoinBonusRate / 100;
        getCoin = Math.Max(1, getCoin);
        int collectEffectSplitCount = 1;
        if (Singleton<ResortSimulator>.I.playSimulate)
        {
            // In a simulation the coins are also added to the simulator's money.
            Singleton<ResortSimulator>.I.AddMoney(getCoin);
        }

        if (userBuildingView != null)
        {
            userBuildingView.CreateIcon(UserBuildingView.IconKind.Coin);
            CollectEffectView effectView = userBuildingView.GetCollectEffectView();
            if (effectView != null)
            {
                effectView.SetCamera(this.cam3dRay);
                // The coin effect flies getCoin to targetPos as a single split.
                effectView.CollectCoin(getCoin, targetPos, cam3dRay, collectEffectSplitCount, true);
            }
            userBuildingView.SetCollectEffect(UserBuildingCollectEffect.EffectType.Coin, getCoin);
            userBuildingView.ShowCollectEffect(this);
        }
        // Passed on to be stacked by building id. The zero guard there never triggers from this
        // path, because getCoin is at least 1.
        this.SendCollectCoin(getCoin, userBuildingView.userBuilding.id);

        return getCoin;
    }

    /// <summary>コイン回収-自分</summary>
    public int SendCollectCoin(Vector3 targetPos, UserBuildingView userBuildingView, int tripBuildingCount)
    {
        // For own buildings the base rate is 200 when tripBuildingCount is 3, otherwise 100.
        int collectCoinBonusRateBase = 100;
        if(tripBuildingCount == 2)
        {
            collectCoinBonusRateBase = 100;
        }
        else if(tripBuildingCount == 3)
        {
            collectCoinBonusRateBase = 200;
        }
        return sendCollectCoinSub(targetPos, userBuildingView, collectCoinBonusRateBase);
    }

    /// <summary>コイン回収-フレンド</summary>
    public int SendCollectCoinFriend(Vector3 targetPos, UserBuildingView userBuildingView, int tripBuildingCount)
    {
        // For friends the base rate is 600 when tripBuildingCount is 3, otherwise 300.
        int collectCoinBonusRateBase = 300;

        if(tripBuildingCount == 2)
        {
            collectCoinBonusRateBase = 300;
        }
        else if(tripBuildingCount == 3)
        {
            collectCoinBonusRateBase = 600;
        }
        return sendCollectCoinSub(targetPos, userBuildingView, collectCoinBonusRateBase);
    }

    /// <summary>コイン回収-VIP</summary>
    public int SendCollectCoinVip(Vector3 targetPos, UserBuildingView userBuildingView, int vipMoney, int tripBuildingCount)
    {
        // The VIP path uses the same rates as the friend path: 600 for a count of 3, otherwise
        // 300.
        int collectCoinBonusRateBase = 300;
        if(tripBuildingCount == 2)
        {
            collectCoinBonusRateBase = 300;
        }
        else if(tripBuildingCount == 3)
        {
            collectCoinBonusRateBase = 600;
        }
        return sendCollectCoinSub(targetPos, userBuildingView, collectCoinBonusRateBase);
    }

    /// <summary>
    /// Posts coins earned while away together with the elapsed time, with NO_ERROR_POPUP; a zero
    /// amount is never sent. On reply, updates the user and shows the server's addMoney value in a
    /// one-time message.
    /// </summary>
    public void SendCollectLeavingCoin(int collectCoin, long elapsedLeaveResortTime)
    {
        if (collectCoin == 0) return;

        // Passed as the last argument of AddOnceMessage, so the bonus message stays up for 3
        // seconds.
        int dispTime = 3; // 秒
        Singleton<NetworkManager>.I.Post("/ajax/user/addbonusmoney", new string[]{"addMoney", collectCoin.ToString(), "ts", elapsedLeaveResortTime.ToString()}, null, (dic) => {
            this.ParseUser (dic);

            // 獲得コインメッセージ表示
            if ( dic.ContainsKey("addMoney") ) 
            {
                int addMoney = Util.ParseInt(dic , "addMoney" , 0);
                gameInformationView.AddOnceMessage( string.Format(Util.GetString("GET_RESORT_BONUS"), addMoney) , GameInformationView.IconType.Route , 0 , dispTime);
            }
        } , null, NetworkManager.RequestOptions.NO_ERROR_POPUP);
    }

    /// <summary>コイン回収をアクセスする</summary>
    private void SendCollectCoin(int collectCoin, int userBuildingId = 0)
    {
        // Zero is dropped. Any other amount is stacked under the building id, 0 when none is
        // given, instead of being posted here.
        if (collectCoin == 0) return;

        StackCollectCoin(collectCoin, userBuildingId);
    }
    /// <summary>
    /// Collects a building's accumulated coins at time now. The amount is computed locally and
    /// recorded in ServerDataManager with the derived experience, then effects play and the user
    /// views are refreshed.
    /// </summary>
    public void SendCollectUserBuilding(UserBuilding userBuilding, long now, bool useSoundHelperForCoin = false)
    {
        UserBuildingView userBuildingView = this.GetUserBuildingViewByPos(userBuilding.pos);
        userBuildingView.DestroyIcon();

        UserBuilding.CollectInfo collectInfo = userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, now);
        int collectEffectCount = collectInfo.GetCollectEffectCount();
        userBuildingView.SetCollectEffect(UserBuildingCollectEffect.EffectType.Coin, collectInfo.current);
        Building.CollectParams collectParams = Building.CollectParams.Parse(userBuilding.parameters);
        // One experience per 20 coins, scaled and floored; for example, 130 coins with expScale
        // 1.5 gives floor(9.75) = 9. Experience effects appear only when the result is above 0.
        int getExp = Mathf.FloorToInt(collectInfo.current / 20.0f * collectParams.expScale);
        if (getExp > 0)
        {
            userBuildingView.SetCollectEffect(UserBuildingCollectEffect.EffectType.Exp, getExp);
            userLevelView.CollectExp(getExp, userBuildingView.iconPos.position, cam3dRay, 0);
        }

        // now is cast to int for the recorded collection time.
        Singleton<ServerDataManager>.I.CollectUserBuilding(userBuilding.id, (int)now, collectInfo.current, getExp);

		m_effectEntryCount++;
        userBuildingView.ShowCollectEffect(this);
        this.userStatusView.CollectCoin(collectInfo.current, GetUserBuildingViewById(userBuilding.id).iconPos.position, cam3dRay, collectEffectCount, useSoundHelperForCoin);
        // Pushes the cached user to the views after the collection has been recorded.
        this.UpdateUser(Singleton<ServerDataManager>.I.user);
    }

    public void SendScrew(UserBuilding userBuilding, int addScrewCount, bool useSoundHelperForCoin = false)
    {
		// Runs as a coroutine, so the bolt animation starts after a delay and does not block the
		// caller.
		StartCoroutine(SendScrewCoroutine(userBuilding, addScrewCount, useSoundHelperForCoin));
    }

	/// <summary>
	/// Waits 1.5 seconds, then stops quietly if the building view is gone, the building is in the
	/// Skill category, or that category has no office view.
	/// </summary>
	private IEnumerator SendScrewCoroutine(UserBuilding userBuilding, int addScrewCount, bool useSoundHelperForCoin = false)
    {
		yield return new WaitForSeconds(1.5f);

    
		UserBuildingView userBuildingView = this.GetUserBuildingViewByPos(userBuilding.pos);
		if (userBuildingView == null) {
			yield break;
		}
		
		Building building = Singleton<ServerDataManager>.I.GetBuilding(userBuilding.buildingId);
		if (building.category == Building.Category.Skill) {
			yield break;
		}
		
		CategoryOfficeView categoryOfficeView = this.GetCategoryOfficeView(building.category);
		if (categoryOfficeView == null) {
			yield break;
		}

		// Shown count is addScrewCount × 0.7, truncated, plus 1, clamped to 1..3: 0 or 1 gives 1,
		// 2 gives 2, 5 gives 4 and is capped at 3.
		int showScrewCount = Mathf.Max(Mathf.Min(3, (int)(addScrewCount * 0.7f) + 1), 1);

		categoryOfficeView.CollectScrew(building.category, addScrewCount, userBuildingView.transform.position, cam3dRay, showScrewCount);
	}

    /// <summary>
    /// Applies one collider scale to every building view in the id map.
    /// </summary>
    public void SetCollectCoinColliderScale(Vector3 scale)
    {
        foreach (UserBuildingView userBuildingView in resortManager.userBuildingViewIdMap.Values)
        {
            userBuildingView.SetCoinColliderScale(scale);
        }
    }

    /// <summary>
    /// Serializes the stacked reaction counts to JSON and clears the map before posting, so counts
    /// gathered after this call start a new batch. Nothing is sent when the map is empty.
    /// </summary>
    public void RewindUserBuildingCollectedAt()
    {
        if (m_stackReactionCountMap.Count == 0) return;

        string reactionParamJson = MiniJSON.Json.Serialize(m_stackReactionCountMap);
        m_stackReactionCountMap.Clear();

        Singleton<NetworkManager>.I.Post("/ajax/building/rewind", new string[]{"reactionParam", reactionParamJson}, null, (dic) => {

            // Buildings are reparsed and the AI refreshed. A FISHING entry in reactionCounts,
            // keyed by the reaction id as text, raises the fishing achievement with that count.
            Singleton<ServerDataManager>.I.ParseUserBuildings(dic);
            resortManager.aiManager.Refresh();

            // 実績-釣果
            if( true == dic.ContainsKey("reactionCounts") ) {
                Dictionary<string, object> dics = dic["reactionCounts"] as Dictionary<string, object>;

                int gettingValue;
                if(dics != null && true == dics.ContainsKey( ((int)ReactionMaster.id.FISHING).ToString() )){
                    gettingValue = Util.ParseInt(dics, ((int)ReactionMaster.id.FISHING).ToString(), 0);
                    achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.REACTION_FISHING, gettingValue, popupQueue, SetGameInformationAndCheckPresentCallback);
                }
            }
        }, null, NetworkManager.RequestOptions.NO_ERROR_POPUP);
    }

    /// <summary>
    /// Handles a sync reply: updates the user, passes 0 as the previous exchange chip to
    /// ParseLevelup, and refreshes the AI.
    /// </summary>
    public override void OnSync(Dictionary<string, object> dic)
    {
        this.ParseUser(dic);
        ParseLevelup(dic, 0);
        resortManager.aiManager.Refresh();
    }

	// **************************************
	// 施設アップグレード
	// **************************************
	public void SendUpgradeUserBuilding(int userBuildingId)
	{
        // When all builders are in use, the upgrade is not sent. Instead the builder extension
        // list is fetched: if the reply has a builderExtension dictionary, a popup offers the
        // extension shop; otherwise a plain shortage message is shown.
        if (Singleton<ServerDataManager>.I.user.builder <= Singleton<ServerDataManager>.I.GetUsingBuilderCount())
        {
            Singleton<NetworkManager>.I.Post("/ajax/builderextension/list", 
                                             null,
                                             null,
                                             dic => 
                                             {   
                                                 Dictionary<string, object> builderData = dic["builderExtension"] as Dictionary<string, object>;
                                                 if (builderData != null)
                                                 {
                                                     // Literal backslash-n sequences in the localized
                                                     // text are turned into real newlines.
                                                     string message = string.Format(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER_BUY")).Replace(@"\n", System.Environment.NewLine);
                                                     Singleton<CommonUIManager>.I.ShowTextButtonPopup(message, Util.GetString("EXTENSION_BUILDER"), () => 
                                                                                                      {
                                                         menu.OpenBuilderExtensionShop(null);
                                                     });
                                                 }
                                                 else 
                                                 {
                                                     Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER"));
                                                 }
                                             });
            return;
        }

        Singleton<SoundManager>.I.PlaySound(8);

		// The view's record is marked Upgrading, finishing at now plus upgradeTime, before the
		// server replies, so the building shows as busy at once.
		UserBuildingView ub = this.resortManager.GetUserBuildingViewById(userBuildingId);
		ub.userBuilding.SetState(UserBuilding.State.Upgrading);
		ub.userBuilding.SetCompletingAt((int)(Util.UnixTimestamp + ub.userBuilding.upgradeTime));

		UserBuilding userBuilding = Singleton<ServerDataManager>.I.GetUserBuilding(userBuildingId);
		
		// 集金チェック
		UserBuilding.CollectInfo collectInfo = userBuilding.GetCollectInfo( Singleton<CasinoApp>.I.resortStats, 0);
		// Pending coins are collected before the upgrade request. The check passes 0 as the time,
		// while the collection itself uses the current timestamp.
		if( collectInfo != null && 0 < collectInfo.current ) {
			// 集金を同期アクセスで先に送る
			SendCollectUserBuilding(userBuilding, Util.UnixTimestamp, false);
		}

		// Captured before the request; the callback resets completion to the time of the reply
		// plus this value.
		int upgradeTime = Singleton<ServerDataManager>.I.GetUserBuilding(userBuildingId).upgradeTime;
		
		// 消費コインの事前表示
		BeforeSpendCoin();
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/building/upgrade", new[] {"ubId", userBuildingId.ToString()}, null, (dic) => {
            // ユーザーの更新
            ParseUser(dic);

			// 完了時刻の更新
			UserBuilding userBuilding2 = Singleton<ServerDataManager>.I.GetUserBuilding(userBuildingId);
			userBuilding2.SetCompletingAt((int)(Util.UnixTimestamp+upgradeTime));
			
			RefreshHeadOfficeResortItem();
			
			// ユーザーアイテムの更新
			Singleton<CasinoApp>.I.ParseUserItems(dic);

			// Resort Stats
			ParseResortStats(dic);
			
			// AIManager更新
			resortManager.aiManager.Refresh();
        });

	}
	
	
	
	// **************************************
	// 施設アップグレード中のスピードアップ
	// **************************************
	public void SendSpeedupUserBuilding(int userBuildingId)
	{
		// The id stays in m_sendingUserBuildingIds while the request is in flight. Both the
		// success and error callbacks remove it.
		m_sendingUserBuildingIds.Add(userBuildingId);

		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/building/speedup", new[] {"ubId", userBuildingId.ToString()}, null, (dic) => {
			m_sendingUserBuildingIds.Remove(userBuildingId);

			// Read before ParseUser replaces the user, so ParseLevelup gets the value from before
			// this reply.
			long exchangeChip = Singleton<ServerDataManager>.I.user.exchangeChip;
            // ユーザーの更新
            ParseUser(dic);

            // レベルアップ
            ParseLevelup(dic, exchangeChip);

			// 支払い情報の反映
			ParseGold(dic);

			// Resort
			ParseResortStats(dic);

			// ユーザー情報の更新
			Singleton<ServerDataManager>.I.ParseBuildings(dic);
			Singleton<ServerDataManager>.I.ParseUserCasinoQuestChara(dic);
			Singleton<ServerDataManager>.I.ParseUserCategoryOffice(dic);

			// 演出
			UserBuilding.State state = UserBuilding.State.Building;
			// State defaults to Building. A reply with isReBuild keeps Building, level above 1
			// gives Upgrading, and level 1 stays Building. ShowOpenEffectSub uses the result to
			// pick the effect.
			UserBuilding userBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding(dic, "userBuilding");
			if (userBuilding != null) {
				if(dic.ContainsKey("isReBuild")){
					state = UserBuilding.State.Building;
				} else if (userBuilding.level > 1) {
					state = UserBuilding.State.Upgrading;
				} else {
					state = UserBuilding.State.Building;
				}
			}
			// ShowOpenEffect parses userBuilding again from the same reply and focuses the camera
			// on it.
			ShowOpenEffect(state, dic, userBuildingId);

			Refresh();

			// Runs after Refresh; bolts are granted only for buildings above level 1.
			ShowOpenScrew(dic);

			resortManager.aiManager.Refresh();
			RefreshHeadOfficeResortItem();

			{
				UserBuildingView view = GetUserBuildingViewById(userBuildingId);
				view.ResetSelectEffect();
			}
			// Avatarの獲得ポップアップがあるかどうかをチェック(受け取るかどうかのチェックの前に送る)
			Reward avatarReward = ParseReward(dic,"avatarReward");
            // データの更新
            Singleton<ServerDataManager>.I.ParseUserPresent(dic);
			// For an avatar reward, the popup is queued two seconds later and checks presents
			// before opening. userAvatars is parsed right away whenever the reply carries it.
			if( null != avatarReward && Reward.Type.Avatar == avatarReward.type ) 
			{
				Util.SetTimeOut (this, 2f, () => {
					EntryPopupWindow(()=> {
						// プレゼントがあればポップアップをだす
						CheckUserPresent();
						avatarGetPopup.Open(avatarReward.itemId);
					});
				});
				if( dic.ContainsKey ("userAvatars") == true )
				{
					Singleton<ServerDataManager>.I.ParseUserAvatar(dic);
				}
			}

			// 実績のリアクションカウンタ
			if( true == dic.ContainsKey("reactionCounts") ) {
				// Each of the three reaction ids found in reactionCounts sends its own achievement
				// with the server's count.
				Dictionary<string, object> dics = dic["reactionCounts"] as Dictionary<string, object>;
				
				if (dics != null) {
					int gettingValue;
					if(true == dics.ContainsKey( ((int)ReactionMaster.id.BO_KEIHOU).ToString() )){
						gettingValue = Util.ParseInt(dics, ((int)ReactionMaster.id.BO_KEIHOU).ToString(), 0);
						achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.REACTION_BO_KEIHOU, gettingValue, popupQueue, SetGameInformationAndCheckPresentCallback);
					}

					if(true == dics.ContainsKey( ((int)ReactionMaster.id.BO_GENBA).ToString() )){
						gettingValue = Util.ParseInt(dics, ((int)ReactionMaster.id.BO_GENBA).ToString(), 0);
						achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.REACTION_BO_GENBA, gettingValue, popupQueue, SetGameInformationAndCheckPresentCallback);
					}

					if(true == dics.ContainsKey( ((int)ReactionMaster.id.BO_SYOUGAI).ToString() )){
						gettingValue = Util.ParseInt(dics, ((int)ReactionMaster.id.BO_SYOUGAI).ToString(), 0);
						achievementNotification.SendNotifyAchievement((int)AchievementInfo.ID.REACTION_BO_SYOUGAI, gettingValue, popupQueue, SetGameInformationAndCheckPresentCallback);
					}
				}
			}

			// 各実績進捗
			Building building = Singleton<ServerDataManager>.I.GetBuilding(userBuilding.buildingId);
			// Category level achievements are sent only when the category office exists with a
			// level above 0. Categories outside the five listed send none.
			UserCategoryOffice userCategoryOffice = Singleton<ServerDataManager>.I.GetUserCategoryOffice(building.category);
			if(null != userCategoryOffice && 0 < userCategoryOffice.level)
			{
				int achievemntNo = 0;
				switch(building.category)
				{
				case Building.Category.Hotel:
					achievemntNo = (int)AchievementInfo.ID.HOTEL_LEVEL;
					break;
				case Building.Category.Casino:
					achievemntNo = (int)AchievementInfo.ID.CASINO_LEVEL;
					break;
				case Building.Category.Shop:
					achievemntNo = (int)AchievementInfo.ID.SHOP_LEVEL;
					break;
				case Building.Category.Food:
					achievemntNo = (int)AchievementInfo.ID.FOOD_LEVEL;
					break;
				case Building.Category.Leisure:
					achievemntNo = (int)AchievementInfo.ID.LEISURE_LEVEL;
					break;
				default:
					break;
				}
				if( achievemntNo > 0 ) {
					achievementNotification.SendNotifyAchievement(achievemntNo, userCategoryOffice.level, popupQueue, SetGameInformationAndCheckPresentCallback);
				}
			}

			// 新築マークの削除
			LocalDataManager localData = Singleton<LocalDataManager>.I;
			// Clears the new-building mark for the master building id.
			localData.RemoveNewBuilding(building.id);
			
		},(errorCode, responseObject) => {
			// 送信失敗時も削除する
			m_sendingUserBuildingIds.Remove(userBuildingId);
		});
	}
	
	// **************************************
	// 施設集金スピードアップ(コレクトボタン)
	// **************************************
	public void SendCollectSpeedupUserBuilding(int hour)
	{
		// Buys a collection speed-up of the given hours. On reply, buildings and gold are reparsed
		// and views refreshed, then every Open building gets a time effect: level 3 for 6 hours or
		// more, level 2 for 3 to 5 hours, level 1 below that.
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/building/collectspeedup", new[] {"hour", hour.ToString()}, null, (dic) => {
            // UserBuildingのパース
            Singleton<ServerDataManager>.I.ParseUserBuildings(dic);

			// 支払い情報の反映
			ParseGold(dic);

			// 施設表示更新
			Refresh();

			// 時間旅行感を演出する
			string path = string.Empty;
			if (hour >= 6) {
				path = "Prefabs/Effect/TimeLevel3";
			} else if (hour >= 3) {
				path = "Prefabs/Effect/TimeLevel2";
			} else {
				path = "Prefabs/Effect/TimeLevel1";
			}
			// Each effect is parented to its building view and offset by Vector3.back in local
			// space.
			foreach (UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings) {
				if (userBuilding.state != UserBuilding.State.Open) continue;
				UserBuildingView view = GetUserBuildingViewById(userBuilding.id);
				ResortEffect effect = Util.InstantiateResource<ResortEffect>(path);
				effect.transform.parent = view.transform;
				effect.transform.localPosition = Vector3.back;
				effect.Play();
			}

			// サウンドをならす
			Singleton<SoundManager>.I.PlaySound(67);

			// チュートリアルのクリア
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortCollectSpeedup)) {
				// The first speed-up clears the speed-up tutorial and hides its guide object and
				// arrow.
				Singleton<TutorialManager>.I.SendClearTutorial(TutorialId.ResortCollectSpeedup);
				m_collectSpeedup.SetActive(false);
				Singleton<TutorialManager>.I.SetArrow(false);
			}
			{
				float waitTime;
				// If the manager triggers a follow-up tutorial, it opens after the returned wait
				// time.
				TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerCollectSpeed(out waitTime);
				if (tutorialId != TutorialId.None)
				{
				    Util.SetTimeOut(waitTime, ()=>{
					    Singleton<TutorialManager>.I.Open(tutorialId);
				    });
				}
			}
		});
	}

	// **************************************
	// 施設集金スピードアップ(直接入力)
	// **************************************
	public void SendCollectSpeedupCustomUserBuilding(long seconds)
	{
		// Same flow as the hour-based speed-up, but with seconds. cid is the discount id while
		// collectSpeedup is underway, otherwise 0.
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/building/collectspeedupcustom", new[] {"seconds", seconds.ToString(), "cid", (collectSpeedup.IsUnderway() ? collectSpeedup.GetDiscountId() : 0).ToString()}, null, (dic) => {
			// UserBuildingのパース
			Singleton<ServerDataManager>.I.ParseUserBuildings(dic);
			
			// 支払い情報の反映
			ParseGold(dic);
			
			// 施設表示更新
			Refresh();
			
			// 時間旅行感を演出する
			string path = string.Empty;
			// 21600 and 10800 seconds are 6 and 3 hours, the same thresholds as the hour-based
			// version.
			if (seconds >= 21600) {
				path = "Prefabs/Effect/TimeLevel3";
			} else if (seconds >= 10800) {
				path = "Prefabs/Effect/TimeLevel2";
			} else {
				path = "Prefabs/Effect/TimeLevel1";
			}
			foreach (UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings) {
				if (userBuilding.state != UserBuilding.State.Open) continue;
				UserBuildingView view = GetUserBuildingViewById(userBuilding.id);
				ResortEffect effect = Util.InstantiateResource<ResortEffect>(path);
				effect.transform.parent = view.transform;
				effect.transform.localPosition = Vector3.back;
				effect.Play();
			}
			
			// サウンドをならす
			Singleton<SoundManager>.I.PlaySound(67);
			
			// チュートリアルのクリア
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortCollectSpeedup)) {
				Singleton<TutorialManager>.I.SendClearTutorial(TutorialId.ResortCollectSpeedup);
				m_collectSpeedup.SetActive(false);
				Singleton<TutorialManager>.I.SetArrow(false);
			}
			{
				float waitTime;
				TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerCollectSpeed(out waitTime);
				if (tutorialId != TutorialId.None)
				{
				    Util.SetTimeOut(waitTime, ()=>{
					    Singleton<TutorialManager>.I.Open(tutorialId);
				    });
				}
			}
		});
	}

	// **************************************
	// 施設移動
	// **************************************
	public void SendMoveUserBuilding(int userBuildingId, int pos)
	{
		// An occupied target position is rejected locally with a popup, and the moving building is
		// put back at m_beforePos without any request.
		if( Singleton<ServerDataManager>.I.ExistsUserBuildingPos(pos) ) {
			// 失敗
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_INVALID_POS"));

			SetMovingUserBuildingPos(m_beforePos);
			return;
		}

		Singleton<SoundManager>.I.PlaySound(6);

		// Stays true while the move is in flight and is cleared first thing in the reply.
		m_sendingBuildingMove = true;
		Singleton<NetworkManager>.I.Post("/ajax/building/move", new[] {"ubId", userBuildingId.ToString(), "pos", pos.ToString()}, null, (dic) => {
			m_sendingBuildingMove = false;
            // ユーザーの更新
            ParseUser(dic);

			UserBuilding userBuilding = Singleton<ServerDataManager>.I.ParseUserBuilding(dic, "userBuilding");
            if (userBuilding != null)
            {
				Refresh ();

				// 移動しているのでcloneView 感じ設定する
				UserBuildingView cloneView = GetUserBuildingViewByPos(m_beforePos);
				cloneView.SetBuildingName(userBuilding.pos);
				SetMovingUserBuildingPos(pos, false, true);

				// 移動先をセットする
				resortManager.ChangeUserBuildingViewPos(m_beforePos, pos);
			}

			// Resort
			ParseResortStats(dic);

			Refresh();

			// AIManager更新
			resortManager.aiManager.Refresh();
        });
	}

	/**
	装飾移動
	@param userDecorationId 移動させる装飾User
	@param pos 移動させるpos
	@param beforeDirection  移動前のdirection
	@param direction  移動させるdirection
	*/
	public void SendMoveUserDecoration(int userDecorationId, int pos , int beforeDirection , int direction )
	{
		// An occupied position is rejected only when the direction is unchanged, so a rotation in
		// place is still sent. Rejection restores the old direction and position.
		if( Singleton<CasinoApp>.I.ExistsUserDecorationPos(pos)  && beforeDirection == direction) {
			// 失敗
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_DECORATION_INVALID_POS"));
			m_movingBuildingView.SetDirection((BuildingViewAbstract.Direction) beforeDirection );
			
			SetMovingUserBuildingPos(m_beforePos);
			return;
		}
		
		Singleton<SoundManager>.I.PlaySound(6);
		
		// On reply, buildings are synced before the decoration is parsed. If a decoration comes
		// back, the clone view at m_beforePos takes the server's position and direction before the
		// manager re-keys it.
		Singleton<NetworkManager>.I.Post("/ajax/decoration/move", new[] {"udId", userDecorationId.ToString(), "pos", pos.ToString() , "dir" , direction.ToString() }, null, (dic) => {
			// UserBuildingの同期
			Singleton<ServerDataManager>.I.SyncUserBuildings();

			// ユーザーの更新
			ParseUser(dic);
			UserDecoration userDecoration = Singleton<CasinoApp>.I.ParseUserDecoration(dic, "userDecoration");
			if (userDecoration  != null)
			{
				Refresh ();
				
				// cloneView 感じ設定する
				UserDecorationView cloneView = GetUserDecorationViewByPos(m_beforePos);
				cloneView.SetDecorationName(userDecoration.pos);
				cloneView.SetDirection((BuildingViewAbstract.Direction) userDecoration.direction  );
				SetMovingUserBuildingPos(pos, false, true);
				
				// 移動先をセットする
				resortManager.ChangeUserDecorationViewPos(m_beforePos, pos);
			}
		});
	}
}
