/*
 * Drives route drawing on the edit map. The player drags from relay point to relay point, and each
 * step becomes a line in the map view's route line manager. Callers store parameters with
 * SetInitParam or SetInitParamWithAutoRoute before Init. Init applies them: it clears old lines,
 * may build an automatic route or rebuild lines from the given ids, then enters the requested edit
 * state. HandleTouchEvent runs per frame. In Stop it starts a drag, trims the route at a clicked
 * point or auto-routes to a clicked bus stop. In Play it grows or shrinks the route as the pointer
 * crosses relay points. Fuel limits cap how many lines may be added.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections.ObjectModel;


/// <summary>
/// ルート作成操作の入力処理状態ベースクラス
/// </summary>
/// <remarks>
/// ルートを押して作成する処理です。
/// UI書き換えは派生クラスで行います。
/// </remarks>
class CreatingRoutePointTouchEventStateAbstract<T> : RouteTouchEventStateAbstract<T> where T : class,new()
{
    /// <summary>
    /// All three sentinels are -1. Init tests the auto-route target against
    /// INVALID_AUTO_ROUTE_BUSSTOP_ID, but SetAutoRoute tests it against INVALID_RELAYPOINT_ID, so
    /// the values must stay equal.
    /// </summary>
    const int	INVALID_START_BUSSTOP_ID	= -1;	// バスルート開始バス停ID
    const int	INVALID_AUTO_ROUTE_BUSSTOP_ID	= -1;	// 自動ルート目的バス停ID
    const int	INVALID_RELAYPOINT_ID		= -1;	// 無効な中継点ID

    /// <summary>
    /// Stop means no drag is in progress, and map scrolling and route clicks are handled. Play
    /// means a drag is running and the last line follows the pointer.
    /// </summary>
    public enum EditState
    {
        Stop = 0,
        Play,
    }

    /// <summary>
    /// 初期化パラメーター
    /// </summary>
    class InitParam
    {
        /// <summary>
        /// Written by the SetInitParam methods and read only inside Init, so changes made after
        /// Init take effect at the next Init.
        /// </summary>
        public int renderQueue = 0;
        public Material lineMaterial = null;
        public EditState editState = EditState.Stop;
        public ReadOnlyCollection<int> routes = null;
        /// <summary>
        /// -1 means no automatic route is built in Init.
        /// </summary>
        public int autoRouteTargetId = -1;
    }

    /// <summary>
    /// 中継点エフェクト
    /// </summary>
    ResortMap3DView.RouteEffect m_relayPointEffect = new ResortMap3DView.RouteEffect();


    Material m_lineMaterial = null;
    /// <summary>
    /// Assigned from editMapView.mapView in Init; until then lineManager returns null.
    /// </summary>
    ResortMap3DView m_resortMap3DView = null;
    Transform m_parent = null;

    /// <summary>
    /// Relay point under the pointer in the current frame. HandleTouchEvent copies it to
    /// m_cachedHitRelayPointId and resets it at the start of each call.
    /// </summary>
    int m_hitRelayPointId = INVALID_RELAYPOINT_ID;							// ヒットした中継点ID

    EditState m_editState = EditState.Play;									// 編集状態
    InitParam m_initParam = new InitParam();								// 初期化パラメーター
    Vector3 m_mousePosOnGroundWorldPos = Vector3.zero;						// 地面上のマウス座標
    int m_renderQueue = 3000;
    /// <summary>
    /// Hit id from the previous frame. OverFuelAction and the Play-state sound compare against it,
    /// so they react once when the pointer reaches a new relay point instead of every frame.
    /// </summary>
    int m_cachedHitRelayPointId = INVALID_RELAYPOINT_ID;					// キャッシュされているヒットした中継点ID
    float m_movingLineViewportMinX = 0.15f;									// 動かせるラインの最小X
    float m_movingLineViewportMaxX = 0.85f;									// 動かせるラインの最大X
    float m_movingLineViewportMinZ = 0.25f;									// 動かせるラインの最小Z
    float m_movingLineViewportMaxZ = 0.85f;									// 動かせるラインの最大Z

    /// <summary>
    /// True while a drag is in Play state.
    /// </summary>
    public bool editting { get { return m_editState == EditState.Play; } }

    /// <summary>
    /// 初期化パラメーターの設定(自動ルートを使用する場合)
    /// </summary>
    public void SetInitParamWithAutoRoute(EditState editState, int renderQueue, Material lineMaterial, int autoRouteTargetId)
    {
        // Clearing routes means Init builds only the automatic route and adds no explicit lines.
        m_initParam.renderQueue = renderQueue;
        m_initParam.lineMaterial = lineMaterial;
        m_initParam.editState = editState;
        m_initParam.routes = null;
        m_initParam.autoRouteTargetId = autoRouteTargetId;
    }
    /// <summary>
    /// 初期化パラメーターの設定
    /// </summary>
    public void SetInitParam(EditState editState, int renderQueue, Material lineMaterial, ReadOnlyCollection<int> routes = null)
    {
        // Resetting the auto-route target stops Init from calling SetAutoRoute.
        m_initParam.renderQueue = renderQueue;
        m_initParam.lineMaterial = lineMaterial;
        m_initParam.editState = editState;
        m_initParam.routes = routes;
        m_initParam.autoRouteTargetId = INVALID_AUTO_ROUTE_BUSSTOP_ID;
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init(ResortEditMapView editMapView)
    {
        // Must run after one of the SetInitParam methods, since it copies render queue and
        // material from m_initParam.
        base.Init(editMapView);

        m_resortMap3DView = editMapView.mapView;
        m_renderQueue = m_initParam.renderQueue;
        m_lineMaterial = m_initParam.lineMaterial;

        // Removes lines from an earlier session so the rebuilt route starts empty.
        if (lineManager != null)
        {
            lineManager.Clear();
        }
        editMapView.carViewOnMouse.gameObject.SetActive(true);

        m_hitRelayPointId = INVALID_RELAYPOINT_ID;

        // Prepares the marker effect that AddRelayPoint spawns on each relay point a drag passes.
        m_relayPointEffect.Init("Prefabs/Effect/Marker2", WrapMode.Once);

        //バスモーション
        editMapView.mapView.ClearGhostRoute();

        // 自動ルートを使用していれば、自動ルートを使用する
        if (m_initParam.autoRouteTargetId != INVALID_AUTO_ROUTE_BUSSTOP_ID)
        {
            // Runs before the routes block, which is null when SetInitParamWithAutoRoute was used,
            // so only one of the two builds lines.
            SetAutoRoute(editMapView, m_initParam.autoRouteTargetId);
        }

        // ルートがセットされていれば、ラインを作成する
        if (m_initParam.routes != null)
        {
            for (int index = 0; index < m_initParam.routes.Count; ++index)
            {
                int preIndex = index;
                int curIndex = index + 1;

                // ひとつだけだったら、同一のラインを作成する
                if (curIndex == m_initParam.routes.Count)
                {
                    if (index > 0)
                    {
                        break;
                    }
                    curIndex = index;
                }

                RelayPointObjectInfo preRelayPointInfo = editMapView.mapView.GetRelayPointObjectInfo(m_initParam.routes[preIndex]);
                RelayPointObjectInfo curRelayPointInfo = editMapView.mapView.GetRelayPointObjectInfo(m_initParam.routes[curIndex]);

                AddLine(editMapView, preRelayPointInfo, curRelayPointInfo);
            }
        }

        // 編集状態を入力する
        SetEditState(m_initParam.editState, editMapView);
    }
    /// <summary>
    /// 戻るボタン処理
    /// </summary>
    protected virtual ResortEditMapView.TouchEventState GetBackTouchEventState() { return null; }
    /// <summary>
    /// 次へボタン処理
    /// </summary>
    protected virtual ResortEditMapView.TouchEventState GetNextTouchEventState() { return null; }
    /// <summary>
    /// 終了時に行う処理
    /// </summary>
    protected virtual void OnFinish(ResortEditMapView editMapView) { }
    /// <summary>
    /// 間引く停留所数の取得処理
    /// </summary>
    protected virtual int GetSkipBusstopCount(ResortEditMapView editMapView) { return 0; }
    /// <summary>
    /// 後片付け
    /// </summary>
    public override void Terminate(ResortEditMapView editMapView)
    {
        // Clears marker effects and hides both the pointer car and the map car.
        base.Terminate(editMapView);

        ClearEffect();
        editMapView.carViewOnMouse.gameObject.SetActive(false);
        editMapView.mapView.mapCarView.gameObject.SetActive(false);
    }
    /// <summary>
    /// エフェクト削除
    /// </summary>
    void ClearEffect()
    {
        m_relayPointEffect.Clear();
    }
    /// <summary>
    /// 全て削除する
    /// </summary>
    public void ClearAll(ResortEditMapView editMapView)
    {
        ResortMap3DView mapView = editMapView.mapView;
        // 全てのルートを通過点に切替える
        if (lineManager != null)
        {
            // Resets every line's start and end relay point to Invalid before the lines are
            // cleared, so the map no longer shows them as part of the route.
            for (int count = 0; count < mapView.routeLineManager.Count; ++count)
            {
                lineManager.GetStartRelayPoint(count).SetState(RelayPointObjectInfo.State.Invalid);
                lineManager.GetEndRelayPoint(count).SetState(RelayPointObjectInfo.State.Invalid);
            }

            lineManager.Clear();
        }
        ClearEffect();
    }
    /// <summary>
    /// IDから交差点を含んでいるか調査する
    /// </summary>
    /// <remarks>
    /// IDが交差点に含まれているか調べます
    /// </remarks>
    /// <returns>
    /// true:含んでいる
    /// false:含んでいない
    /// </returns>
    bool ContainsIntersectionById(int id)
    {
        return false;
    }
    /// <summary>
    /// 毎フレーム地面上のマウス座標を計算する
    /// </summary>
    void UpdateMousePosOnGround(Camera camera)
    {
        // Casts only against layer 16 (mask 1 << 16). On a miss, the ground position from the last
        // hit is kept.
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, 1 << 16))
        {
            m_mousePosOnGroundWorldPos = hitInfo.point;
        }
    }
    /// <summary>
    /// 開始位置から終了位置までのラインと位置、色を変える
    /// </summary>
    void UpdateLineToMousePos(ResortMap3DView mapView, Camera camera, Color color)
    {
        // Moves the pointer ground position into the last line renderer's local space. It ties the
        // line's ending back to its own start relay point, then stretches the end to the pointer
        // and applies the color.
        mapView.routeLineManager.GetLastLineInfo().SetColor(color);
        Vector3 endPos = lineManager.GetLastLineInfo().lineRenderer.gameObject.transform.worldToLocalMatrix.MultiplyPoint(m_mousePosOnGroundWorldPos);
        ResortMap3DView.RouteLineManager.LineInfo lineInfo = lineManager.GetLastLineInfo();
        lineInfo.SetEndingRelayPoint(lineInfo.startRelayPoint);

        lineInfo.SetEndingPos(endPos, true);
    }
    /// <summary>
    /// スクロールは使用可能か
    /// </summary>
    public override bool IsScrollEnabled()
    {
        // The map can scroll only when no drag is running.
        return m_editState == EditState.Stop;
    }
    /// <summary>
    /// Shortcut to the map view's route line manager; null before Init.
    /// </summary>
    ResortMap3DView.RouteLineManager lineManager
    {
        get
        {
            if (m_resortMap3DView == null)
            {
                return null;
            }
            return m_resortMap3DView.routeLineManager;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(ResortEditMapView editMapView, EditState editState, int renderQueue, Material lineMaterial)
    {
    }
    /// <summary>
    /// 燃料を超過しているか調べる
    /// </summary>
    bool IsOverFuelCount(int fuelCount, ResortMap3DView mapView)
    {
        // A fuelMax of zero or less means no limit. With fuelMax 10, a count of 11 is over and 10
        // is not.
        if (mapView.fuelMax <= 0)
        {
            return false;
        }
        return fuelCount > mapView.fuelMax;
    }
    /// <summary>
    /// ラインを追加する
    /// </summary>
    bool AddLine(ResortEditMapView editMapView, RelayPointObjectInfo startRelayPointInfo, RelayPointObjectInfo endRelayPointInfo)
    {
        // Uses the fuel count from editMapView, not the line count. Returns false without touching
        // any state when over the limit.
        if (IsOverFuelCount(editMapView.GetFuelCount(), editMapView.mapView))
        {
            return false;
        }

        // Both ends become RelayPoint so their icons show as part of the route.
        startRelayPointInfo.SetState(RelayPointObjectInfo.State.RelayPoint);
        endRelayPointInfo.SetState(RelayPointObjectInfo.State.RelayPoint);
        ResortMap3DView.RouteLineManager.LineConfig lineConfig = new ResortMap3DView.RouteLineManager.LineConfig(editMapView.mapView, editMapView.mapView.routeEdditingRoot.transform, "RouteLine", m_renderQueue, startRelayPointInfo, endRelayPointInfo, m_lineMaterial,
                                   editMapView.mapView.lineSize,
                                   true);
        lineManager.AddLine(lineConfig);

        // 0 turns thinning off. -1 keeps only the first and last bus stop. N > 0 keeps every Nth
        // bus stop counted from the first.
        int skipBusstopCount = GetSkipBusstopCount(editMapView);
        if (skipBusstopCount != 0)
        {
            // 間引きを行いたい場合は、バス停の位置を確定する
            List<RelayPointObjectInfo> busstopList = new List<RelayPointObjectInfo>();
            // Walks the whole route after each added line, so earlier thinning decisions are
            // recomputed against the new bus stop count.
            for (int index = 0; index < lineManager.routes.Count; ++index)
            {
                RelayPointObjectInfo relayPointObjectInfo = editMapView.mapView.GetRelayPointObjectInfo(lineManager.routes[index]);
                // バス停でなかったら、通過点に確定して次へ
                if (relayPointObjectInfo.IsBusstop() == false)
                {
                    relayPointObjectInfo.SetState(RelayPointObjectInfo.State.RelayPoint);
                    continue;
                }

                busstopList.Add(relayPointObjectInfo);
            }

            // Example with seven bus stops and N = 3: indices 0, 3 and 6 stay RelayPoint and 1, 2,
            // 4 and 5 become Invalid. With -1 and four stops, only 0 and 3 stay.
            for (int index = 0; index < busstopList.Count; ++index)
            {
                if (skipBusstopCount == -1)
                {
                    // 最初と最後以外は削除
                    if (index == 0 || index == busstopList.Count - 1)
                    {
                        busstopList[index].SetState(RelayPointObjectInfo.State.RelayPoint);
                    }
                    else
                    {
                        busstopList[index].SetState(RelayPointObjectInfo.State.Invalid);
                    }
                }
                else if (index % skipBusstopCount == 0)
                {
                    busstopList[index].SetState(RelayPointObjectInfo.State.RelayPoint);
                }
                else
                {
                    busstopList[index].SetState(RelayPointObjectInfo.State.Invalid);
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 最後の中継点を取得する
    /// </summary>
    RelayPointObjectInfo GetLastRelayPoint()
    {
        // The last line is the one being dragged, so its start is the newest fixed point of the
        // route. This requires Init to have run and at least one line to exist.
        return m_resortMap3DView.routeLineManager.GetLastLineInfo().startRelayPoint;
    }
    /// <summary>
    /// 中継点を追加する
    /// </summary>
    /// <returns>true:成功</returns>
    bool AddRelayPoint(ResortEditMapView editMapView, int relayPointId)
    {
        // Extends the route from the last point toward relayPointId one grid neighbour at a time.
        // Each reached node gets a marker and a new zero-length line that starts there.
        ResortMap3DView mapView = editMapView.mapView;
        RelayPointObjectInfo relayPointInfo = mapView.GetRelayPointObjectInfo(relayPointId);
        RelayPointObjectInfo lastRelayPointInfo = GetLastRelayPoint();
        // 中継点がおなじなら、ラインを作らず終わる
        if (relayPointInfo.id == lastRelayPointInfo.id)
        {
            return false;
        }

        Vector3 dstPoint = relayPointInfo.iconObject.transform.position;
        Vector3 srcPoint = lastRelayPointInfo.iconObject.transform.position;
        // 中継点が縦横の直線上になければ、ラインを作らず終わる
        if (Mathf.Abs(dstPoint.x - srcPoint.x) < 1.0f || Mathf.Abs(dstPoint.z - srcPoint.z) < 1.0f)
        {
            Vector3 vec = dstPoint - srcPoint;
            Vector3 norVec = Vector3.Normalize(vec);

            // Compares the new direction with the direction between the starts of the last two
            // lines. A dot product of -0.1 or less means a turn of more than about 95 degrees,
            // which is rejected.
            if (lineManager.Count >= 2)
            {
                Vector3 lastLineVec = lineManager.GetStartRelayPoint(lineManager.Count - 1).iconObject.transform.position - lineManager.GetStartRelayPoint(lineManager.Count - 2).iconObject.transform.position;
                float dot = Vector3.Dot(norVec, Vector3.Normalize(lastLineVec));

                if (dot <= -0.1f)
                {
                    return false;
                }
            }

            RelayPointNode.Direction dir = RelayPointNode.Direction.None;

            // The normalised vector is close to an axis here, so its dominant component picks the
            // direction; for example (-1, 0, 0) gives Left. If no component passes 0.5, dir stays
            // None, no line is added and true is still returned.
            if (norVec.x < -0.5f)
            {
                dir = RelayPointNode.Direction.Left;
            }
            else if (norVec.x > 0.5f)
            {
                dir = RelayPointNode.Direction.Right;
            }
            else if (norVec.z < -0.5f)
            {
                dir = RelayPointNode.Direction.Bottom;
            }
            else if (norVec.z > 0.5f)
            {
                dir = RelayPointNode.Direction.Top;
            }

            if (dir != RelayPointNode.Direction.None)
            {
                // Returns false when the last point has no neighbour in that direction.
                RelayPointNode lastRelayPointInfoNode = lastRelayPointInfo.node.GetNode(dir);
                if (lastRelayPointInfoNode == null)
                {
                    return false;
                }

                RelayPointObjectInfo nextRelayPointInfo = mapView.GetRelayPointByNodeId(lastRelayPointInfoNode.nodeId);

                // The loop step moves to the next neighbour in dir. It ends when that node is
                // missing, when the node has no further neighbour, when the target is reached, or
                // when fuel runs out.
                for (; ; nextRelayPointInfo = mapView.GetRelayPointByNodeId(nextRelayPointInfo.node.GetNode(dir).nodeId))
                {
                    // 存在しないノードだったら終了
                    if (nextRelayPointInfo == null)
                    {
                        break;
                    }
                    if (nextRelayPointInfo.CheckAttribute(RelayPointObjectInfo.Attribute.Invalid))
                    {
                        // Invalid nodes are passed over without a line. The loop stops when such a
                        // node is also the last one in that direction.
                        if (nextRelayPointInfo.node.GetNode(dir) == null)
                        {
                            break;
                        }
                        continue;
                    }

                    // 燃料超過だったら終了
                    if (IsOverFuelCount(lineManager.Count, editMapView.mapView))
                    {
                        OverFuelAction(editMapView);
                        break;
                    }

                    ResortMap3DView.RouteLineManager.LineInfo lastLineInfo = mapView.routeLineManager.GetLastLineInfo();
                    // Fixes the dragged line's end on this node and returns the position used for
                    // the marker.
                    Vector3 dstPointEffect = lastLineInfo.SetEndingRelayPoint(nextRelayPointInfo);
                    float createScale = mapView.mapEffectScale;
                    // Markers on intersections are drawn at half scale.
                    if (nextRelayPointInfo.IsIntersection())
                    {
                        createScale *= 0.5f;
                    }
                    m_relayPointEffect.CreateEffect(nextRelayPointInfo.id, editMapView.mapView.routeEffectRoot.transform, dstPointEffect, createScale, 3005);
                    // The new zero-length line becomes the last line, so the next step and
                    // GetLastRelayPoint continue from this node.
                    AddLine(editMapView, nextRelayPointInfo, nextRelayPointInfo);

                    editMapView.RefreshEdittingRoute();

                    // もう続きがなかったら、終了
                    if (nextRelayPointInfo.node.GetNode(dir) == null)
                    {
                        break;
                    }

                    // 同じ物が見つかったら終了
                    if (nextRelayPointInfo == relayPointInfo)
                    {
                        break;
                    }
                }
            }

            // True even when the walk stopped early; only the checks before the walk return false.
            return true;
        }
        return false;
    }
    /// <summary>
    /// 一番最後の中継点を削除する
    /// </summary>
    void DeleteLastRelayPoint(ResortEditMapView editMapView)
    {
        ResortMap3DView mapView = editMapView.mapView;
        // The line manager returns the removed relay point's id, or -1 when nothing was removed. A
        // removed point is reset to Invalid so it no longer shows as part of the route.
        int id = mapView.routeLineManager.DeleteLastRelayPoint(mapView);
        if (id != INVALID_RELAYPOINT_ID)
        {
            var relayPointInfo = mapView.GetRelayPointObjectInfo(id);
            relayPointInfo.SetState(RelayPointObjectInfo.State.Invalid);
        }
        editMapView.RefreshEdittingRoute();
    }
    /// <summary>
    /// 燃料オーバーアクション
    /// </summary>
    void OverFuelAction(ResortEditMapView editMapView)
    {
        // Plays the over-fuel action only when the pointer has moved to a different relay point
        // since the previous frame.
        if (m_hitRelayPointId == m_cachedHitRelayPointId)
        {
            return;
        }

        editMapView.PlayOverFuelAction(m_hitRelayPointId);
    }
    /// <summary>
    /// 自動ルートを行う
    /// </summary>
    public void SetAutoRoute(ResortEditMapView editMapView, int relayPointBusstopId)
    {
        // Replaces the current route with the searched path from a start point to
        // relayPointBusstopId.
        if (relayPointBusstopId != INVALID_RELAYPOINT_ID)
        {
            int startId = INVALID_RELAYPOINT_ID;
            // ラインがなかったらランダムの中継地点を求める
            if (lineManager.Count == 0)
            {
                List<int> validStartRelayPointList = new List<int>();
                foreach (var relayPointInfo in m_resortMap3DView.relayPointObjectMap.Values)
                {
                    if (relayPointInfo.CheckAttribute(RelayPointObjectInfo.Attribute.ValidStartingPoint))
                    {
                        validStartRelayPointList.Add(relayPointInfo.id);
                    }
                }

                startId = validStartRelayPointList[Random.Range(0, validStartRelayPointList.Count)];
            }
            else
            {
                // With an existing route, its first point stays the start. A target equal to that
                // start leaves the route unchanged.
                startId = lineManager.GetStartRelayPoint(0).id;
                if (startId == relayPointBusstopId)
                {
                    return;
                }
            }
            List<int> routeIds;
            editMapView.routeSearch.Find(startId, relayPointBusstopId, out routeIds);

            // Cleared only after the start id has been read from the current lines and the search
            // has run.
            ClearAll(editMapView);

            // すべてのラインを作っていると燃料が尽きてしまうので、次数を減らす
            int loopMax = routeIds.Count - 1;
            if (editMapView.mapView.fuelMax > 0)
            {
                loopMax = Mathf.Min(editMapView.mapView.fuelMax, loopMax);
            }

            for (int count = 0; count < loopMax; ++count)
            {
                AddLine(editMapView, editMapView.mapView.GetRelayPointObjectInfo(routeIds[count]), editMapView.mapView.GetRelayPointObjectInfo(routeIds[count + 1]));
            }

            editMapView.RefreshEdittingRoute();
        }
    }
    /// <summary>
    /// 3Dバス上のルートを更新する
    /// </summary>
    void Refresh3DBusRoute(ResortEditMapView editMapView)
    {
        // Shows the map car and gives it the current route to follow.
        editMapView.mapView.mapCarView.gameObject.SetActive(true);
        editMapView.mapView.mapCarView.SetBusRoute(editMapView.mapView.currentRoute.AsReadOnly(), editMapView.mapView);
    }
    /// <summary>
    /// マウス座標操作状態の設定
    /// </summary>
    void SetEditState(EditState editState, ResortEditMapView editMapView)
    {
        // Stop hides the pointer car and shows the map car on the route. Play places the pointer
        // car at the last ground position and hides the map car.
        m_editState = editState;
        switch (m_editState)
        {
            case EditState.Stop:
                Refresh3DBusRoute(editMapView);
                editMapView.carViewOnMouse.gameObject.SetActive(false);
                break;

            case EditState.Play:
                editMapView.carViewOnMouse.transform.position = m_mousePosOnGroundWorldPos;
                editMapView.carViewOnMouse.gameObject.SetActive(true);
                editMapView.mapView.mapCarView.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// 入力処理
    /// </summary>
    public override ResortEditMapView.TouchEventState HandleTouchEvent(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton)
	{
        // 3DマップのINTERACTABLEにボタン系はすべてのせる
        editMapView.SetButtonInteractable(true, editMapView.IsAvailableRoutes());


        // Runs once per frame. It returns the next touch state on Back or Next, and null to stay
        // in this state.
        ResortMap3DView mapView = editMapView.mapView;

        // タッチが2カ所以上だったら何もしない
        if (Input.touchCount > 1)
        {
            // With more than one touch, the frame is ignored unless GetMouseButtonUp reports true
            // for every index from 0 to touchCount - 1.
            for (int count = 0; count < Input.touchCount; ++count)
            {
                if (Input.GetMouseButtonUp(count) == false)
                {
                    return null;
                }
            }
        }

        // Updated before both state branches so the Play branch uses this frame's pointer
        // position.
        UpdateMousePosOnGround(mapView.camera3d);

        // UIボタンが押されていたら、それぞれの処理を行う
        if (hitUIButton != null)
        {
            // Button names are split on '_'. Only the part before the first '_' picks the action.
            string[] buttonNames = hitUIButton.btnName.Split('_');
            switch (buttonNames[0])
            {
                // 一つ前の編集モードに戻る
                case "BtnEditMapBack":
                    Singleton<SoundManager>.I.PlaySound(1, false, false, 1f);
                    // Back leaves the current route and effects as they are and hands over to the
                    // state chosen by the subclass.
                    return GetBackTouchEventState();

                // 次の編集モードへ
                case "BtnEditMapNext":
                    Singleton<SoundManager>.I.PlaySound(1, false, false, 1f);
                    // Next clears markers and calls the subclass's OnFinish before switching
                    // state.
                    ClearEffect();
                    OnFinish(editMapView);
                    return GetNextTouchEventState();
            }
        }

        int hitIntersectionId = INVALID_RELAYPOINT_ID;	// ヒットした交差点ID
        int hitBusstopId = INVALID_RELAYPOINT_ID;	// ヒットしたバス停ID
        if (hit3dButton != null)
        {
            // 3D buttons are named with the relay point id after '_', and int.Parse throws if that
            // part is not a number. A bus stop counts as a relay point hit too, so it sets both
            // ids.
            string[] buttonNames = hit3dButton.btnName.Split('_');
            switch (buttonNames[0])
            {
                // 交差点
                case "BtnIntersection":
                    hitIntersectionId = int.Parse(buttonNames[1]);
                    break;

                // バス停
                case "BtnBusstop":
                    hitIntersectionId = int.Parse(buttonNames[1]);
                    hitBusstopId = hitIntersectionId;
                    break;
            }
        }

        // Keeps last frame's hit for the once-per-point checks, then clears the hit for this
        // frame.
        m_cachedHitRelayPointId = m_hitRelayPointId;
        m_hitRelayPointId = INVALID_RELAYPOINT_ID;
        switch (m_editState)
        {
            // 停止中
            case EditState.Stop:
                {
                    // A press that is not on a UI button either starts a drag or trims the route.
                    if (hitUIButton == null && Input.GetMouseButtonDown(0))
                    {
                        // はじめてなら、ラインを作成できるようにすぐ戻る
                        if (lineManager.Count == 0)
                        {
                            // With no lines yet, pressing starts drawing immediately.
                            SetEditState(EditState.Play, editMapView);
                            return null;
                        }

                        // 始点のみのマップだった時
                        if (lineManager.Count == 1 && lineManager.GetStartRelayPoint(0).id == lineManager.GetEndRelayPoint(0).id)
                        {
                            // When the route is a single point, only pressing on that point
                            // resumes drawing; any other press does nothing.
                            if (hitIntersectionId == lineManager.GetEndRelayPoint(0).id)
                            {
                                SetEditState(EditState.Play, editMapView);
                            }
                            return null;
                        }
                        // 途中の地点をクリックしていたら、その地点より後のラインを削除する
                        RelayPointObjectInfo clickPoint = null;
                        List<RelayPointObjectInfo> pointList = new List<RelayPointObjectInfo>();
                        // Finds the pressed point and collects every line end after it. With lines
                        // A→B, B→C and C→D, pressing B collects C and D. Pressing A, the first
                        // start, collects B, C and D.
                        for (int count = 0; count < lineManager.lineObjects.Count; ++count)
                        {
                            ResortMap3DView.RouteLineManager.LineInfo lineInfo = lineManager.lineObjects[count];
                            RelayPointObjectInfo curRelayPoint = lineInfo.endRelayPoint;

                            if (count == 0 && hitIntersectionId == lineInfo.startRelayPoint.id)
                            {
                                clickPoint = lineInfo.startRelayPoint;
                            }
                            if (clickPoint != null)
                            {
                                pointList.Add(curRelayPoint);
                            }
                            else
                            {
                                if (hitIntersectionId == curRelayPoint.id)
                                {
                                    clickPoint = curRelayPoint;
                                }
                            }

                        }

                        // The list is used only for its count; each pass removes the newest relay
                        // point, so the route is cut back to the pressed point.
                        foreach (RelayPointObjectInfo point in pointList)
                        {
                            DeleteLastRelayPoint(editMapView);
                        }

                        // A new zero-length line at the pressed point becomes the line that
                        // follows the pointer.
                        if (clickPoint != null)
                        {
                            AddLine(editMapView, clickPoint, clickPoint);
                            SetEditState(EditState.Play, editMapView);
                            return null;
                        }
                    }

                    // 自動ルートを使用する
                    if (Input.GetMouseButtonUp(0) && hitBusstopId != INVALID_RELAYPOINT_ID)
                    {
                        SetAutoRoute(editMapView, hitBusstopId);
                        PlaySoundInfluence(editMapView);
                        Refresh3DBusRoute(editMapView);
                        return null;
                    }
                }
                break;

            // 再生中
            case EditState.Play:
                {
                    // 毎フレーム地面上のマウス座標を更新
                    Vector3 mouseGlobalPos = m_mousePosOnGroundWorldPos;
                    // The pointer car follows the ground point under the pointer.
                    editMapView.carViewOnMouse.transform.position = mouseGlobalPos;

                    // カーブ再生
                    ResortMap3DView.RouteLineManager.LineInfo lastLine = lineManager.GetLastLineInfo();
                    Vector3 vec = lastLine.endPos - lastLine.startPos;
                    Vector2 vec2 = new Vector2(vec.x, vec.z);
                    // The car turns only once the dragged line's squared xz length reaches 200, or
                    // 100 when it starts at an intersection. This avoids jitter near the start
                    // point.
                    float hitSize = 200f;
                    if (lastLine.startRelayPoint.IsIntersection())
                    {
                        hitSize = 100f;
                    }
                    // The angle is measured from +x. For example (0, 1) gives acos(0) = 90
                    // degrees, and because y is positive it becomes -90 degrees.
                    if (Vector2.SqrMagnitude(vec2) >= hitSize)
                    {
                        vec2.Normalize();
                        float dot = Vector2.Dot(Vector2.right, vec2);
                        float acos = Mathf.Acos(dot);
                        float deg = acos / Mathf.PI * 180f;
                        if (vec2.y > 0)
                        {
                            deg *= -1f;
                        }
                        editMapView.carViewOnMouse.transform.localEulerAngles = new Vector3(0f, deg, 0f);
                    }

                    // クリックを離したら「停止状態」にすることで、制御を渡す
                    if (Input.GetMouseButtonUp(0))
                    {
                        // Releasing ends the drag. The line that was following the pointer is then
                        // removed.
                        SetEditState(EditState.Stop, editMapView);
                        editMapView.RefreshEdittingRoute();
                        // ラインしかなかったら、削除する
                        if (lineManager.Count <= 1)
                        {
                            ResortMap3DView.RouteLineManager.LineInfo lastLineInfo = lineManager.GetLastLineInfo();
                            if (lastLineInfo.startRelayPoint.id != lastLineInfo.endRelayPoint.id)
                            {
                                // A lone line whose ends differ is removed. A lone zero-length
                                // line is kept with its end pulled back to the start, so a
                                // single-point route remains.
                                lineManager.DeleteLastRelayPoint(mapView);
                            }
                            else
                            {
                                lastLineInfo.SetEndingPos(lastLineInfo.startPos, false);
                            }
                        }
                        else
                        {
                            // With more than one line, only the dangling drag line is removed.
                            lineManager.DeleteLastRelayPoint(mapView);
                        }
                        Refresh3DBusRoute(editMapView);
                        return null;
                    }

                    // ルート作成

                    Color lineColor = m_lineMaterial.color;

                    // 中継点ボタン上だったら
                    if (hitIntersectionId != INVALID_RELAYPOINT_ID)
                    {
                        // ラインの色を戻す
                        mapView.routeLineManager.GetLastLineInfo().SetColor(lineColor);

                        // Recorded so that the next frame can tell whether the pointer has reached
                        // a new point.
                        m_hitRelayPointId = hitIntersectionId;

                        // ひとつまえに戻ったら、一個前の中継点を削除する
                        if (lineManager.Count >= 2 && hitIntersectionId == lineManager.GetStartRelayPoint(lineManager.Count - 2).id)
                        {
                            // Moving back onto the previous point removes the newest point. The
                            // new last line is then re-tied to its own start so it can follow the
                            // pointer again.
                            DeleteLastRelayPoint(editMapView);

                            lineManager.GetLastLineInfo().SetEndingRelayPoint(lineManager.GetLastLineInfo().startRelayPoint);
                        }
                        else if (hitIntersectionId != INVALID_RELAYPOINT_ID && hitIntersectionId != lineManager.GetLastLineInfo().startRelayPoint.id)
                        {
                            // 交差点を含んでいたら、中継点を変えない
                            if (ContainsIntersectionById(hitIntersectionId))
                            {
                                lineColor = Color.red;
                            }
                            else
                            {
                                // 一個前のと同じで無い場合、中継点を更新する
                                if (AddRelayPoint(editMapView, hitIntersectionId) == false)
                                {
                                    // A rejected step turns the line red; if the rejection came
                                    // from the fuel limit, the over-fuel action also plays.
                                    lineColor = Color.red;
                                    // 追加できなかった場合、燃料超過ならアクションをおこす
                                    if (IsOverFuelCount(lineManager.Count, mapView))
                                    {
                                        OverFuelAction(editMapView);
                                    }
                                }
                                // The sound plays only when the pointer enters a relay point it
                                // was not on in the previous frame.
                                if (m_cachedHitRelayPointId != hitIntersectionId)
                                {
                                    if (hitBusstopId != INVALID_RELAYPOINT_ID)
                                    {
                                        PlaySoundInfluence(editMapView);
                                    }
                                    else
                                    {
                                        Singleton<SoundManager>.I.PlaySound(49, false, false, 1f);
                                    }
                                }
                            }
                        }
                    }

                    // 燃料オーバーしていたら、ラインを赤くする
                    if (IsOverFuelCount(lineManager.Count, mapView))
                    {
                        // Checked every frame, so the line stays red for as long as the route is
                        // over the limit.
                        lineColor = Color.red;
                    }

                    // 開始位置から終了位置までのラインと位置、色を変える
                    UpdateLineToMousePos(mapView, mapView.camera3d, lineColor);
                }
                break;
        }
        return null;
    }
    /// <summary>
    /// Plays the relay-point sound that HandleTouchEvent uses when the pointer reaches a bus stop
    /// and that SetAutoRoute's caller plays after an automatic route.
    /// </summary>
    void PlaySoundInfluence(ResortEditMapView editMapView)
    {
        Singleton<SoundManager>.I.PlaySound(49, false, false, 1f);
    }
}
