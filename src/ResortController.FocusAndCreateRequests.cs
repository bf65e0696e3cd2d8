/*
 * Drives camera focusing on the resort field, the placement of new buildings and decorations near
 * the screen center, and the server requests that create decorations and buildings or open
 * finished buildings. Create requests first check the target slot locally. They build a
 * placeholder view before posting, call BeforeSpendCoin, and then in the response callback hand
 * that placeholder to resortManager, so the view appears without waiting for the server. Response
 * handlers parse user data, resort stats and reaction counts from the returned dictionary, then
 * queue achievement notifications and delayed tutorials. The nearest-slot searches share one
 * projection of the screen center and a squared-distance scan, while the start effect and category
 * office focus run as coroutines that poll each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
    /// <summary>
    /// イベント開始演出の再生
    /// </summary>
    /// <param name="effect"></param>
    /// <returns></returns>
    protected IEnumerator PlayGameStartEffect(GameStartEffect effect, Transform parent, UIPanel panel)
    {
        // Runs only when a start effect is configured and open; m_gameStartEffect supplies the
        // asset name, the sound and the display time in seconds.
        if(m_gameStartEffect != null && m_gameStartEffect.IsOpen())
        {
            // Both locals are captured by the load callback below: the wait loop reads
            // isLoadComplete, and the delayed destroy reads effectGo.
            GameObject effectGo = null;
            bool isLoadComplete = false;
            
            // The bundle label is the common start-effect prefix joined with the effect's name,
            // and that same name is the asset name inside the bundle.
            string label = PartialAssetBundleLabel.Effects__Casino__Common__Start__.ToString() + m_gameStartEffect.name.ToString();
            ResourceManager.I.LoadAsync<GameObject>(label,
                                                     m_gameStartEffect.name,
                                                    (GameObject refObj) => 
                                                    {
                                                        // Instantiation runs 0.5 seconds after the asset
                                                        // arrives, and isLoadComplete is set only at the end
                                                        // of this delayed block, so the coroutine keeps
                                                        // waiting through that delay too.
                                                        SetTimeOut(0.5f, () =>
                                                        {
                                                            effectGo = (GameObject)Instantiate(refObj);
                                                            Util.RefreshShader(effectGo);
                                                            // The depth helper ties the effect's render depth to
                                                            // the given NGUI panel; the effect is then parented,
                                                            // reset to unit scale and offset 100 units along
                                                            // negative z inside the parent.
                                                            var helper = effectGo.AddComponent<SyncNGUIDepthHelper>();
                                                            helper.SetTarget(panel, 0, false);
                                                            effectGo.transform.parent = parent;
                                                            effectGo.transform.localScale = Vector3.one;
                                                            effectGo.transform.localPosition = Vector3.back * 100.0f;
                                                            isLoadComplete = true;
                                                        });
                                                        
                                                        
                                                    },
                                                    null,
                                                    null,
                                                    true,
                                                    PosType.TAIL,
                                                    true);   
                                                    

            // Polls once per frame end until the deferred instantiation has run.
            while (!isLoadComplete)
            {
                yield return new WaitForEndOfFrame();
            }

            // Timeline after instantiation: the sound plays at +0.5 s, the coroutine ends after
            // `second` seconds, and the object is destroyed 1 s after that; with second = 2,
            // destruction comes about 3 s after the effect appeared.
            SetTimeOut(0.5f, () =>
            {
                m_gameStartEffect.PlaySound();            
            });

            yield return new WaitForSeconds(m_gameStartEffect.second);

            SetTimeOut(1f, () =>
            {
                if (effectGo != null)
                {
                    Destroy(effectGo);
                }
            });
        }
        else
        {
            // Still yields once when no effect is shown, so the coroutine never completes
            // synchronously.
            yield return new WaitForSeconds(0.0f);
        }
    }

    /// <summary>
    /// Evolutionと違いcasinoAppのinitがまだ終わってないのでここで行う
    /// </summary>
    public void Init(List<UserBuilding> userBuildings, List<UserDecoration> userDecorations)
    {
        // Buildings are loaded into resortManager before decorations.
        this.resortManager.InitUserBuildings(userBuildings);
        this.resortManager.InitUserDecorations(userDecorations);
    }

    /// <summary>
    /// コインポップ表示付きActiveButtonAndCursor
    /// </summary>
    /// <param name="target"></param>
    /// <param name="buttons"></param>
    public void ActiveButtonAndCursor(BuildingViewAbstract target, UserBuildingButton[] buttons, int gold=0)
    {
        // Casting to bool uses Unity's object check, so a destroyed previous selection counts as
        // none; the previous building's info closes only when the selection moves to a different
        // view.
        if ((bool)this.m_selectedBuildingViewAbstract && this.m_selectedBuildingViewAbstract != target)
        {
            UserBuildingInfoDeactive();
        }

        // gold is forwarded for the coin pop (0 when the caller omits it); the target is then lit
        // and stored, so the next call can tell whether the selection changed.
        this.m_userBuildingButtonsView.Active(target, buttons, gold, false);
        target.ShowSelectingLight();
        this.m_selectedBuildingViewAbstract = target;
    }

    public void ActiveCursor(BuildingViewAbstract view)
    {        
        // The Unity bool check skips null or destroyed views and leaves the moving cursor as it
        // is.
        if ((bool)view)
        {
            RefreshMovingCursorActive(view.transform);
        }
    }

    /// <summary>
    /// カテゴリのLight表示
    /// </summary>
    /// <param name="category"></param>
    public void ShowCategoryLight(Building.Category category)
    {
        resortManager.ShowCategoryLight(category);
    }

    /// <summary>
    /// category のLightを非表示にする
    /// </summary>
    public void HideCategoryLight()
    {
        resortManager.HideCategoryLight();
    }

    public int beforePos
    {
        set { m_beforePos = value; }
    }

    public int afterPos
    {
        set { m_afterPos = value; }
    }

    public bool levelupFlag
    {
        get { return m_levelupFlag; }
        set { m_levelupFlag = value; }
    }

    public bool levelupShowFlag
    {
        get { return m_levelupShowFlag; }
        set { m_levelupShowFlag = value; }
    }

    public void OnShowMap()
    {
        this.resortManager.ShowMap();
    }

    public void OnHideMap()
    {
        this.resortManager.CloseMap();
    }

    private void ShowResortNavigate()
    {
        // Slides the navigation view to local y 0 over 0.3 seconds; HideResortNavigate moves it to
        // y 200 with the same timing, so the pair slides it in and out.
        iTween.MoveTo(resortNavigateView.gameObject, iTween.Hash("y", 0.0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
    }

    private void HideResortNavigate()
    {
        iTween.MoveTo(resortNavigateView.gameObject, iTween.Hash("y", 200.0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
    }

    /// <summary>
    /// 会場全体へのタッチ受付を制御するMask
    /// </summary>
    public MaskView Mask
    {
        get { return this.m_mask; }
    }

    /// <summary>
    /// カメラをuserBuildingにフォーカスする
    /// </summary>
    /// <param name="userBuilding"></param>
    public void FocusUserBuilding(UserBuilding userBuilding)
    {
        // A null building is ignored and the camera stays where it is.
        if(userBuilding == null)
        {
            return;
        }

        var target = GetBuildingTransform(userBuilding.pos);
        fieldCamera.FocusResortPosition(target.position, 0.5f, 0.5f);
    }

    /// <summary>
    /// 最も解放しやすいエリアを返す
    /// 必要数が同じ場合はitemIdが小さいもの、次にopenTimeが早いものを優先
    /// </summary>
    /// <returns>見つからない場合はnull</returns>
    public Partition GetNextPartiton(Building building = null)
    {
        // Collects the building's allowed slot types for the membership test below; with no
        // building the set stays empty and that filter is not applied.
        HashSet<Building.PosType> posTypeSet = new HashSet<Building.PosType>();

        if (building != null)
        {
            foreach (Building.PosType posType in building.posTypes)
            {
                posTypeSet.Add(posType);
            }
        }


        Partition candidatePartition = null;
        foreach (var partition in CasinoApp.I.partitions)
        {                        
            //建物指定時はPosTypeが合致するものを探す
            if (building != null && !posTypeSet.Contains(partition.posType))
            {
                continue;
            }
            //解放できないものは除外            
            if (partition.state != Partition.State.Openable || partition.requiredItems.Count <= 0)
            {
                // Partitions must be Openable and have at least one required item, because the
                // ranking below reads requiredItems[0].
                continue;
            }

            // Ranking uses only the first required item: the lower count wins, then the lower
            // itemId, then the earlier openTime, and a full tie keeps the partition seen first.
            // For example, if A needs 5 of item 3 and B needs 5 of item 2, B wins on itemId even
            // if A opened earlier.
            if (candidatePartition == null)
            {
                candidatePartition = partition;
            }
            else
            {
                if (partition.requiredItems[0].count > candidatePartition.requiredItems[0].count)
                {
                    continue;
                }
                else if (partition.requiredItems[0].count == candidatePartition.requiredItems[0].count)
                {
                    if (partition.requiredItems[0].itemId > candidatePartition.requiredItems[0].itemId)
                    {
                        continue;
                    }
                    else if (partition.requiredItems[0].itemId == candidatePartition.requiredItems[0].itemId
                        && partition.openTime >= candidatePartition.openTime)
                    {
                        continue;
                    }
                }
                // Reached only when this partition is strictly better on count, on itemId at an
                // equal count, or on openTime at an equal count and itemId.
                candidatePartition = partition;
            }
        }
        // Null when no partition is openable or none matches the building's slot types.
        return candidatePartition;
    }

    public void FocusNextPartiton(Building building = null)
    {
        var target = GetNextPartiton(building);
        // The camera stays put when there is no candidate partition.
        if (target != null)
        {
            FocusPartiton(target);
        }
    }

    /// <summary>
    /// カメラをpartitionにフォーカスする
    /// </summary>
    /// <param name="target"></param>
    public void FocusPartiton(Partition target)
    {
        // The position comes from the background view's partition layout, looked up by the
        // partition id.
        fieldCamera.FocusResortPosition(this.resortBgView.GetPartitionPos(target.id), 0.5f, 0.5f);
    }

    GameObject tatemonoMojiEffect
    {
        get
        {
            // Loads the text effect prefab lazily and caches it in m_tatemonoMojiEffect; later
            // reads return the cached prefab, which FocusBusstop instantiates.
            if(m_tatemonoMojiEffect != null)
            {
                return m_tatemonoMojiEffect;
            }

            Util.GetResource(ref m_tatemonoMojiEffect, "Prefabs/Effect/tatemono_eff_moji/tatemono_eff_moji");

            return m_tatemonoMojiEffect;
        }
    }

    /// <summary>
    /// カメラをbusStopの乗り場にフォーカスする
    /// </summary>
    /// <param name="busstopId"></param>
    public void FocusBusstop(int busstopId)
    {
        List<int> posIds = Singleton<ResortRelayPointManager>.I.GetBusstopModelPosIds(busstopId);
        // Nothing happens, effects included, when the stop has no model positions; only the first
        // position is used for the camera and the text effect.
        if(posIds != null && posIds.Count > 0)
        {
            Vector3 pos = resortBgView.GetBusStopPosition(posIds[0]).position;
            fieldCamera.FocusResortPosition(pos, 0.5f, 0.5f);

            // 文字エフェクトを表示
            foreach(Transform child in m_tatemonoMojiEffectRoot.transform)
            {
                // Destroy is deferred to the end of the frame, so removing children while
                // iterating the transform does not disturb the loop, and repeated focus calls
                // leave only one text effect.
                Destroy(child.gameObject);
            }

            GameObject obj = (GameObject)Instantiate(tatemonoMojiEffect);
            obj.transform.parent = m_tatemonoMojiEffectRoot.transform;
            // The world position is set after parenting, so the effect sits at the stop itself
            // whatever the root's transform is.
            obj.transform.position = pos;
            obj.transform.localScale = Vector3.one;

            // バス停周辺の建物に混雑エフェクトを表示
            BusStop busStop = CasinoApp.I.GetBusStop(busstopId);
            // Slots in busStop.poses without a building view return null and are skipped.
            foreach (int posId in busStop.poses)
            {
                UserBuildingView view = resortManager.GetUserBuildingViewByPos(posId);
                if (view != null)
                {
                    view.ShowEffectCongestion();
                }
            }
        }
    }

    public void FocusBus(int userBusId, int getExperience)
    {
        // Linear search over the car list: only the first car whose view id matches is focused,
        // and then the method returns.
        foreach (var c in resortManager.carManager.carInfoList)
        {
            if (c.carView.carId == userBusId)
            {
                fieldCamera.FocusResortPosition(c.carView.transform.position, 0.5f, 0.5f);
                // With zero or negative experience only the camera moves. Otherwise an open effect
                // plays at the car's category icon, and the experience is shown as a collect
                // effect and added to the status view from the car's position.
                if (getExperience > 0)
                {
                    ResortEffect effect = Util.InstantiateResource<ResortEffect>("Prefabs/Effect/Resort/ResortOpen");
                    effect.transform.parent = c.carView.cateroryIconRoot.transform;
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localRotation = Quaternion.identity;
                    effect.Play();

                    ShowCollectEffect(UserBuildingCollectEffect.EffectType.Exp, getExperience, c.carView.gameObject, 1f);
                    UserStatusViewCollectExp(getExperience, c.carView.transform.position);
                }
                return;
            }
        }
    }

    /// <summary>
    /// カメラをカテゴリ事務所にフォーカスする
    /// </summary>
    /// <param name="target"></param>
    public void FocusCategoryOffice(Vector3 target, Action completeAction = null)
    {
        // force is true here, so the coroutine focuses immediately.
        StartCoroutine(FocusCategoryOfficeRoutine(target, completeAction, true));
    }

    /// <summary>
    /// カメラをカテゴリ事務所にフォーカスする
    /// </summary>
    /// <param name="target"></param>
    public void FocusCategoryOfficeForLevelup(Vector3 target, Action completeAction = null)
    {
        // force is false here, so the coroutine waits until isPopupAction reports true before
        // focusing.
        StartCoroutine(FocusCategoryOfficeRoutine(target, completeAction, false));
    }

    IEnumerator FocusCategoryOfficeRoutine(Vector3 target, Action completeAction, bool force)
    {
        // Loops once per frame while both isPopupAction and force are false; with force true it
        // never loops.
        while (!this.isPopupAction() && !force)
        {
            yield return null;
        }

        fieldCamera.FocusResortPosition(target, 0.5f, 0.5f, completeAction, ResortFieldCamera.FocusPoint.High, true, 0f);
    }

    int AddUserBuildingToNearPosition(Dictionary<int, Transform> buildingPositionMap, int buildingId, bool excludeClosedPartition = false, int buildingImageId = 0)
    {        
        // A z of 1 asks for a point one unit in front of the camera, which gives the ray direction
        // through the screen center.
        Vector3 center = new Vector3(Screen.width / 2f, Screen.height / 2f, 1);
        Vector3 worldStart = cam3dRay.transform.position;
        Vector3 rayDirection = cam3dRay.ScreenToWorldPoint(center) - cam3dRay.transform.position;
        // Intersects that ray with the plane y = 2 at parameter (2 - start.y) / dir.y; with the
        // camera at (0, 12, 0) and dir (0, -1, 1), this gives (0, 2, 10).
        Vector3 screenCenterPos = worldStart - rayDirection * (worldStart.y - 2f) / rayDirection.y;

        int pos = 0;
        float distance = float.MaxValue;
        foreach (var kv in buildingPositionMap)
        {
            // Slots in closed partitions are skipped only when requested; slots that already hold
            // a user building are always skipped.
            if (excludeClosedPartition && CasinoApp.I.IsClosedBuildingPos(kv.Key))
            {
                continue;
            }
            if (ServerDataManager.I.ExistsUserBuildingPos(kv.Key))
            {
                continue;
            }

            var position = kv.Value.position;
            // Each slot is raised by 2 to the projection plane's height before the distance is
            // taken.
            position.y += 2f;
            var d = (screenCenterPos - position).sqrMagnitude;
            // Squared distance avoids a square root; because only strictly larger values are
            // skipped, a later slot at an equal distance replaces an earlier one.
            if (d > distance)
            {
                continue;
            }

            distance = d;
            pos = kv.Key;
        }

        // Key 0 also means nothing was found, so the result is 0 when every slot is taken or
        // excluded. On success a new moving building view is created, placed on the slot, given
        // the cursor and selection light, and the camera centers on it.
        if (pos != 0)
        {
            ActiveMovingBuildingView(AddUserBuildingView(null, buildingId, buildingImageId));
            var targetTransform = GetBuildingTransform(pos);
            m_movingBuildingView.SetPos(targetTransform.position);
            ActiveCursor(m_movingBuildingView);
            fieldCamera.FocusResortPosition(targetTransform.position, 0.5f, 0.5f);
            m_movingBuildingView.ShowSelectingLight();
        }
        return pos;
    }

    bool CheckUserBuildingToNearPosition(Dictionary<int, Transform> buildingPositionMap, int buildingId, bool excludeClosedPartition = false)
    {
        // Repeats the nearest-slot search of AddUserBuildingToNearPosition with the same filters,
        // but creates no view and does not move the camera.
        Vector3 center = new Vector3(Screen.width / 2f, Screen.height / 2f, 1);
        Vector3 worldStart = cam3dRay.transform.position;
        Vector3 rayDirection = cam3dRay.ScreenToWorldPoint(center) - cam3dRay.transform.position;
        Vector3 screenCenterPos = worldStart - rayDirection * (worldStart.y - 2f) / rayDirection.y;

        int pos = 0;
        float distance = float.MaxValue;
        foreach (var kv in buildingPositionMap)
        {
            if (excludeClosedPartition && CasinoApp.I.IsClosedBuildingPos(kv.Key))
            {
                continue;
            }
            if (ServerDataManager.I.ExistsUserBuildingPos(kv.Key))
            {
                continue;
            }

            var position = kv.Value.position;
            position.y += 2f;
            var d = (screenCenterPos - position).sqrMagnitude;
            if (d > distance)
            {
                continue;
            }

            distance = d;
            pos = kv.Key;
        }

        // True when the search found a slot with a nonzero key.
        return pos != 0;
    }

    int AddUserDecorationToNearPosition(Dictionary<int, Transform> buildingPositionMap, int buildingId, bool excludeClosedPartition = false)
    {
        Vector3 center = new Vector3(Screen.width / 2f, Screen.height / 2f, 1);
        Vector3 worldStart = cam3dRay.transform.position;
        Vector3 rayDirection = cam3dRay.ScreenToWorldPoint(center) - cam3dRay.transform.position;
        Vector3 screenCenterPos = worldStart - rayDirection * (worldStart.y - 2f) / rayDirection.y;

        int pos = 0;
        float distance = float.MaxValue;
        foreach (var kv in buildingPositionMap)
        {
            // Decorations use their own occupancy checks: with the flag set, slots where
            // ExistsUserDecorationPosInPartition is true are skipped, and slots already holding a
            // user decoration are always skipped.
            if (excludeClosedPartition && CasinoApp.I.ExistsUserDecorationPosInPartition(kv.Key))
            {
                continue;
            }
            if (CasinoApp.I.ExistsUserDecorationPos(kv.Key))
            {
                continue;
            }

            var position = kv.Value.position;
            position.y += 2f;
            var d = (screenCenterPos - position).sqrMagnitude;
            if (d > distance)
            {
                continue;
            }

            distance = d;
            pos = kv.Key;
        }

        if (pos != 0)
        {
            //この地点からカーソルで移動する
            m_movingBuildingView = AddUserDecorationView(null, buildingId);
            // The decoration view is stored directly in m_movingBuildingView rather than through
            // ActiveMovingBuildingView as in the building path.
            var targetTransform = GetDecorationBuildingTransform(pos);
            m_movingBuildingView.SetPos(targetTransform.position);


            ActiveCursor(m_movingBuildingView);


            // A decoration that lists the Sky slot type is focused with the Sky focus point; all
            // others use the default focus.
            bool isSky = false;
            // 空中物判定
            foreach (var nt in CasinoApp.I.GetDecoration(buildingId).posTypes)
            {
                if (nt == Decoration.PosType.Sky)
                {
                    isSky = true;
                    break;
                }
            }
            if (!isSky)
            {
                fieldCamera.FocusResortPosition(targetTransform.position, 0.5f, 0.5f);
            }
            else
            {
                fieldCamera.FocusResortPosition(targetTransform.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Sky);
            }


            m_movingBuildingView.ShowSelectingLight();
        }
        // 0 when no free slot was found and nothing was created.
        return pos;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        //読み込み中は本体で行うタッチイベントの処理をスキップ
        if (this.loadingBuilding)
        {
            // While a building is loading, the rest of the per-frame work is skipped, including
            // the level view and message count refresh.
            return;
        }

        var mode1 = IsOpenBuildingListView();
        if (mode1)
        {
            // The new-building count is redrawn every frame while the building list is open, and
            // also every frame until the build tutorial is recorded; both can hold in the same
            // frame.
            this.DrawNewBuildingCountText(false);
        }

        if (!ServerDataManager.I.ExistUserTutorial((int)TutorialId.BUILD_NO_LEVELUP))
        {
            this.DrawNewBuildingCountText(false);
        }


        if (Singleton<LocalDataManager>.I.userLevelRefresh)
        {
            // The flag is cleared before redrawing, so the level view refreshes once per request.
            Singleton<LocalDataManager>.I.userLevelRefresh = false;
            this.userLevelView.SetUser(ServerDataManager.I.user);
        }

        //チュートリアル終了後にお知らせを更新
        if (ServerDataManager.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())
            && ServerDataManager.I.CheckMessageCountTime())
        {
            // Message counts refresh only after the final tutorial is recorded and while
            // CheckMessageCountTime returns true.
            ServerDataManager.I.MessageCountRefresh();
        }
    }

    public void BeforeSpendCoin()
    {
        // Rewinds the building collection timestamps, then records the current Unix time as the
        // last collection.
        this.RewindUserBuildingCollectedAt();
        this.m_LastCollectedAt = (int)Util.UnixTimestamp;
    }

    public void SendCreateUserBuilding(int buildingId, int pos)
    {

        // Occupied slots and slots in closed partitions are rejected locally with an error popup
        // before any request is sent.
        if (ServerDataManager.I.ExistsUserBuildingPos(pos) || CasinoApp.I.IsClosedBuildingPos(pos))
        {
            Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_INVALID_POS"), null);
            return;
        }
        // Blocked when every builder is busy: with builder = 2 and two in use, 2 <= 2 holds. The
        // extension list request then decides the popup: a builderExtension dictionary in the
        // response offers a button that opens the extension shop, otherwise a plain shortage
        // message is shown.
        if (ServerDataManager.I.user.builder <= ServerDataManager.I.GetUsingBuilderCount())
        {
            NetworkManager.I.Post("/ajax/builderextension/list", null, null,
                (Dictionary<string, object> dic) =>
                {
                    var scd = dic["builderExtension"] as Dictionary<string, object>;

                    if(scd != null)
                    {
                        Singleton<CommonUIManager>.I.ShowTextButtonPopup(string.Format(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER_BUY")).Replace("\\n", Environment.NewLine), Util.GetString("EXTENSION_BUILDER"), () =>
                        {
                            this.menu.OpenBuilderExtensionShop(null);
                        });
                    }
                    else
                    {
                        Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER"), null);
                    }
                }, null, NetworkManager.RequestOptions.NONE);
            return;
        }

        SoundManager.I.PlaySound(1003);

        //レスポンス前に仮のビューを生成しておく
        UserBuildingView view = resortManager.InstatntiateUserBuildingView();
        // The placeholder is parented and positioned at the slot before the request so it shows
        // right away; the response callback passes this same view to resortManager instead of
        // creating another.
        view.transform.parent = GetBuildingTransform(pos);
        view.SetCamera(cam3d, cam2d);
        view.SetPos(GetBuildingTransform(pos).position);
        view.SetBuildingName(pos);
        // The partition's category decides whether the sea variant of the construction look is
        // used below.
        int partitionId = CasinoApp.I.GetPartitionId(pos);
        Partition partition = CasinoApp.I.GetPartition(partitionId);

        Building building = ServerDataManager.I.GetBuilding(buildingId);
        bool isLargeSize = building.widthKind == Building.WidthKind.Large;	// 建物が大きいフラグ

        // 建設開始時の見た目にする
        view.SetImageWithoutLevel(1, false, partition.category == Partition.Category.Sea, isLargeSize);

        // Collection timestamps are rewound before the coin-spending request, as in
        // SendCreateUserDecoration.
        this.BeforeSpendCoin();
        ServerDataManager.I.SyncAndPost("/ajax/building/create", new string[] { "bId", buildingId.ToString()
                                                                                , "pos", pos.ToString() }, null,
        (Dictionary<string, object> dic) =>
        {
            ParseUser(dic);
            ServerDataManager.I.ParseBuildings(dic);
            UserBuilding newUserBuilding = ServerDataManager.I.ParseUserBuilding(dic, "userBuilding");
            // When the response holds no user building, the placeholder is not handed over, but
            // stats, new flags, achievements and tutorial checks still run.
            if(newUserBuilding != null)
            {
                Building createdBuilding = ServerDataManager.I.GetBuilding(buildingId);
                // The completion time is computed locally as now plus the master buildTime; with
                // buildTime 600 and now 1,000,000, the building completes at 1,000,600.
                newUserBuilding.SetCompletingAt((int)(Util.UnixTimestamp + createdBuilding.buildTime));
                UserBuildingView newView = this.resortManager.AddUserBuildingViewWithInstantiatedView(newUserBuilding, view);
                // 名前表示更新
                newView.SetBuildingName(pos);
                // 建物作成後に選択状態を更新する
                if (this.m_touchEventState == SimpleSingleton<DefaultTouchEventState>.I)
                {
                    // Selection moves to the new view only in the default touch state, so other
                    // touch modes keep their own selection.
                    SimpleSingleton<DefaultTouchEventState>.I.SetSelectUserBuildingView(this, newView);
                }
            }
            ParseResortStats(dic);
            // A zero buildingId skips the new-flag cleanup and the count redraw.
            if (buildingId != 0)
            {
                Singleton<LocalDataManager>.I.RemoveNewBuilding(buildingId);
                DrawNewBuildingCountText(false);
            }

            //実績 施設建築数
            if (dic.ContainsKey("reactionCounts"))
            {
                var reactionCounts = dic["reactionCounts"] as Dictionary<string, object>;
                if (reactionCounts != null)
                {
                    int count;
                    // reactionCounts is keyed by the achievement type number as a string; the ids
                    // passed for the building count and three-star count are 17 and 88.
                    string key = ((int)AchievementType.BUILDING_COUNT).ToString();
                    if (reactionCounts.ContainsKey(key))
                    {
                        count = Util.ParseInt(reactionCounts, key, 0);
                        achievementNotification.SendNotifyAchievement(17, count, popupQueue,
                                                                     SetGameInformationAndCheckPresentCallback,
                                                                     false);
                    }
                    key = ((int)AchievementType.BUILDING_THREE_STAR).ToString();
                    if (reactionCounts.ContainsKey(key))
                    {
                        count = Util.ParseInt(reactionCounts, key, 0);
                        achievementNotification.SendNotifyAchievement(88, count, popupQueue,
                                                                     SetGameInformationAndCheckPresentCallback,
                                                                     false);
                    }
                }
            }

            float tutorialDelay = 0f;
            // The trigger depends on the total number of user buildings after this create, and its
            // returned delay postpones opening the tutorial.
            var nextTutorialTriggerId = Singleton<TutorialManager>.I.IsTriggerOpenUserBuildingNum(ServerDataManager.I.userBuildings.Count, out tutorialDelay);
            if (nextTutorialTriggerId != TutorialId.None)
            {
                Util.SetTimeOut(tutorialDelay, () =>
                                {
                                    Singleton<TutorialManager>.I.Open(nextTutorialTriggerId, null);
                                });
            }
        }, null, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE); //処理が完了するまでポップアップを操作していけない
    }

    /// <summary>
    /// 装飾配置でのエフェクト
    /// </summary>
    public GameObject DecoEffect
    {
        get
        {
            if (m_decoEffect != null)
            {
                // Each read has side effects: it destroys the previous effect, plays the arrow
                // sound and instantiates a fresh effect under m_createDecoView. That field must
                // already be set, which only the non-light, non-road path of
                // SendCreateUserDecoration does here.
                Destroy(m_decoEffect);
                m_decoEffect = null;
            }
            SoundManager.I.PlaySound(SoundId.ARROW);
            Util.GetResourceGameObject(ref m_decoEffect, "Prefabs/Effect/Resort/DecoEffect", m_createDecoView.transform);
            return m_decoEffect;
        }
    }

    public void SendCreateUserDecoration(int decorationId, int pos, int direction, bool isBuy = false)
    {
        bool lightRoad = false;
        bool lightRd = false;
        Decoration dec = CasinoApp.I.GetDecoration(decorationId);
        // The loop stops at the first Light or Road entry; either one marks the piece as light or
        // road through lightRoad after the merge below.
        foreach (var type in dec.posTypes)
        {
            if (type == Decoration.PosType.Light)
            {
                lightRoad = true;
                break;
            }
            if (type == Decoration.PosType.Road)
            {
                lightRd = true;
                break;
            }
        }
        lightRoad = lightRoad || lightRd;

        UserDecorationView view = null;
        if (!lightRoad)
        {
            // Light and road pieces skip this occupancy check and the placeholder, because the
            // response handler replaces whatever is at their slot.
            if (CasinoApp.I.ExistsUserDecorationPos(pos) || CasinoApp.I.ExistsUserDecorationPosInPartition(pos))
            {
                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_DECORATION_INVALID_POS"), null);
                return;
            }

            //レスポンス前に仮のビューを生成しておく
            view = resortManager.InstatntiateUserDecorationView();
            view.transform.parent = GetDecorationBuildingTransform(pos);
            view.SetCamera(cam3d, cam2d);
            view.SetPos(GetDecorationBuildingTransform(pos).position);

            // direction is cast straight to the view's Direction enum, and the same integer is
            // sent to the server as dir.
            view.SetDirection((BuildingViewAbstract.Direction)direction, false);

            // Kept so the DecoEffect property can parent the placement effect under this view.
            m_createDecoView = view;
        }



        this.BeforeSpendCoin();
        string url = "/ajax/decoration/create";
        // isBuy changes only the endpoint; the parameters and response handling are the same.
        if (isBuy)
        {
            url = "/ajax/decoration/buy";
        }
        ServerDataManager.I.SyncAndPost(url, new string[] { "dId", decorationId.ToString()
                                                                                , "pos", pos.ToString()
                                                                                , "dir", direction.ToString() }, null,
        (Dictionary<string, object> dic) =>
        {
            ParseResortStats(dic);
            if (dic.ContainsKey("userDecoration"))
            {
                if (lightRoad)
                {
                    //ライト・道路は同じ位置の既存の置物を先に削除する
                    UserDecoration target = CasinoApp.I.GetUserDecorationByPos(pos);
                    if (target != null)
                    {
                        CasinoApp.I.RemoveUserDecoration(target.id);
                    }
                }

                UserDecoration userDecoration = CasinoApp.I.ParseUserDecoration(dic, "userDecoration");


                // Only placed pieces reuse the placeholder view; light and road pieces created
                // none.
                if (!lightRoad)
                {
                    UserDecorationView newView = this.resortManager.AddUserDecorationViewWithInstantiatedView(userDecoration, view, true);
                    // 名前表示
                    newView.SetDecorationName(pos);
                }

                //チュートリアルトリガーチェック
                float tutorialDelay = 0f;
                var nextTutorialTriggerId = Singleton<TutorialManager>.I.IsTriggerDecoOpen(out tutorialDelay);
                if (nextTutorialTriggerId != TutorialId.None)
                {
                    Util.SetTimeOut(tutorialDelay, () => 
                    {
                        Singleton<TutorialManager>.I.Open(nextTutorialTriggerId, null);
                    });
                }

                //実績 置物の設置数

                achievementNotification.SendNotifyAchievement(10, Util.ParseInt(dic, "decorationCount", 0), popupQueue, SetGameInformationAndCheckPresentCallback, false);
                Singleton<LocalDataManager>.I.RemoveNewDecoration(userDecoration.decorationId);
                DrawNewBuildingCountText(false);
            }

            // Runs whether or not userDecoration was returned: decorations, user and gold are
            // parsed, the status view updates only when parsing reports data, and the effect or
            // sound plays before Refresh.
            CasinoApp.I.ParseDecorations(dic);

            if (ServerDataManager.I.ParseUser(dic) != null)
            {
                UpdateUser(ServerDataManager.I.user);
            }
            if (CasinoApp.I.ParseGold(dic))
            {
                userStatusView.SetGold(CasinoApp.I.gold);
            }

            if (!lightRoad)
            {
                // Non-light pieces show the placement effect, whose getter already plays the arrow
                // sound; light and road pieces play that sound directly.
                DecoEffect.SetActive(true);
            }
            else
            {
                SoundManager.I.PlaySound(SoundId.ARROW);
            }
            Refresh();
        }, null, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE); //処理が完了するまでポップアップを操作していけない
    }

    /// <summary>
    /// ビルド完了演出、levelupイベント演出、おもてなしを行う
    /// </summary>
    /// <param name="userBuildingId"></param>
    public void SendOpenUserBuilding(int userBuildingId)
    {
        // m_requestSendOpenUserBuildingHash holds the ids with a request in flight; a repeated
        // call for the same id returns until the success or error callback removes it.
        if (this.m_requestSendOpenUserBuildingHash.Contains(userBuildingId))
        {
            return;
        }
        this.m_requestSendOpenUserBuildingHash.Add(userBuildingId);

        ServerDataManager.I.SyncAndPost("/ajax/building/open", new string[] { "ubId", userBuildingId.ToString() },
                                    null,
        (Dictionary<string, object> dic) =>
        {
            this.m_requestSendOpenUserBuildingHash.Remove(userBuildingId);

            // Captured before ParseUser overwrites the user, so ParseLevelup receives the exchange
            // chip amount from before this response.
            long beforeExchangeChip = ServerDataManager.I.user.exchangeChip;

            ParseUser(dic);
            ParseLevelup(dic, beforeExchangeChip);
            ParseResortStats(dic);
            ServerDataManager.I.ParseCasinoQuest(dic);
            ServerDataManager.I.ParseUserCasinoQuestChara(dic);

            //userBuilding更新
            ServerDataManager.I.ParseUserBuilding(dic, "userBuilding");

            //userCategoryOffice更新
            ServerDataManager.I.ParseUserCategoryOffice(dic);
                      
            Refresh();
            this.resortManager.aiManager.Refresh();

            RefreshHeadOfficeResortItem();

            //演出表示
            UserBuilding.State effectState = UserBuilding.State.Building;
            // The same key is parsed a second time to get the object for choosing the effect:
            // isReBuild forces the build effect, a level above 1 selects the upgrade effect, and
            // level 1 gets the build effect. With no user building the build effect is used.
            UserBuilding userBuilding = ServerDataManager.I.ParseUserBuilding(dic, "userBuilding");
            if (userBuilding != null)
            {
                if (dic.ContainsKey("isReBuild"))
                {
                    effectState = UserBuilding.State.Building;
                }
                else if (userBuilding.level > 1)
                {
                    effectState = UserBuilding.State.Upgrading;
                }
                else
                {
                    effectState = UserBuilding.State.Building;
                }
            }
            ShowOpenEffect(effectState, dic, userBuildingId);

            //ネジのエフェクト表示
            ShowOpenScrew(dic);

            //アバター獲得時は2秒後にポップアップを表示
            Reward avatarReward = ParseReward(dic, "avatarReward");
            // Presents are parsed now, before the 2-second delayed popup that calls
            // CheckUserPresent.
            ServerDataManager.I.ParseUserPresent(dic);
            if (avatarReward != null && avatarReward.type == Reward.Type.Avatar)
            {
                // The avatar popup goes through EntryPopupWindow after 2 seconds, while user
                // avatars are parsed right away.
                Util.SetTimeOut(this, 2f, () =>
                {
                    EntryPopupWindow(() =>
                    {
                        CheckUserPresent();
                        avatarGetPopup.Open(avatarReward.itemId);
                    });
                });

                if (dic.ContainsKey("userAvatars"))
                {
                    ServerDataManager.I.ParseUserAvatar(dic);
                }

            }

            //実績 各種カウント
            if (dic.ContainsKey("reactionCounts"))
            {
                var reactionCounts = dic["reactionCounts"] as Dictionary<string, object>;
                if (reactionCounts != null)
                {
                    int count;
                    // Three reaction counts map to achievement ids 18, 72 and 89; when present,
                    // the ugCnt and ugMaxCnt fields below send ids 18 and 72 as well.
                    string key = ((int)AchievementType.HOLLOW_FRUIT_COUNT).ToString();
                    if (reactionCounts.ContainsKey(key))
                    {
                        count = Util.ParseInt(reactionCounts, key, 0);
                        achievementNotification.SendNotifyAchievement(18, count, popupQueue,
                                                                     SetGameInformationAndCheckPresentCallback,
                                                                     false);
                    }

                    key = ((int)AchievementType.INVESTOR_COUNT).ToString();
                    if (reactionCounts.ContainsKey(key))
                    {
                        count = Util.ParseInt(reactionCounts, key, 0);
                        achievementNotification.SendNotifyAchievement(72, count, popupQueue,
                                                                     SetGameInformationAndCheckPresentCallback,
                                                                     false);
                    }

                    key = ((int)AchievementType.BUILDING_LEVEL_MAX).ToString();
                    if (reactionCounts.ContainsKey(key))
                    {
                        count = Util.ParseInt(reactionCounts, key, 0);
                        achievementNotification.SendNotifyAchievement(89, count, popupQueue,
                                                                     SetGameInformationAndCheckPresentCallback,
                                                                     false);
                    }
                }
            }

            if(dic.ContainsKey("ugCnt"))
            {
                achievementNotification.SendNotifyAchievement(18, Util.ParseInt(dic, "ugCnt", 0), popupQueue,
                                                             SetGameInformationAndCheckPresentCallback,
                                                             false);
            }

            if (dic.ContainsKey("ugMaxCnt"))
            {
                achievementNotification.SendNotifyAchievement(72, Util.ParseInt(dic, "ugMaxCnt", 0), popupQueue,
                                                             SetGameInformationAndCheckPresentCallback,
                                                             false);
            }

            //実績 カテゴリのレベルが指定の値を超えた時
            Building building = ServerDataManager.I.GetBuilding(userBuilding.buildingId);
            UserCategoryOffice userCategoryOffice = ServerDataManager.I.GetUserCategoryOffice(building.category);
            // Category level achievements are sent only for offices with a level above 0 and only
            // for Hotel, Casino, Shop, Food and Leisure; any other category leaves achievementId
            // at 0 and sends nothing.
            if (userCategoryOffice != null && 0 < userCategoryOffice.level)
            {
                int achievementId = 0;
                switch (building.category)
                {
                    case Building.Category.Hotel:
                        achievementId = (int)AchievementType.HOTEL_LEVEL;
                        break;
                    case Building.Category.Casino:
                        achievementId = (int)AchievementType.CASINO_LEVEL;
                        break;
                    case (Building.Category.Shop):
                        achievementId = (int)AchievementType.SHOP_LEVEL;
                        break;
                    case (Building.Category.Food):
                        achievementId = (int)AchievementType.FOOD_LEVEL;
                        break;
                    case (Building.Category.Leisure):
                        achievementId = (int)AchievementType.LEISURE_LEVEL;
                        break;
                    default:
                        break;
                }

                if(achievementId > 0)
                {
                    achievementNotification.SendNotifyAchievement(achievementId, userCategoryOffice.level, popupQueue,
                                                                 SetGameInformationAndCheckPresentCallback,
                                                                 false);
                }
            }

            // Clears the new flag for the opened building's master id.
            Singleton<LocalDataManager>.I.RemoveNewBuilding(building.id);
            return;
        },
        (string errorMessage, Dictionary<string, object> dic) =>
        {
            // On error the id is released so the open can be requested again.
            this.m_requestSendOpenUserBuildingHash.Remove(userBuildingId);
            return;
        }, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);
    }
    
    public void SendUpgradeUserBus(int userBusId)
    {
    }
}
