/*
 * Runs the resort's airplane display. It builds an AirPlaneView for each UserPlaneFerry whose
 * PlaneFerry category is AirPlane, keeps active views in one list and hidden ones in a storage
 * list, and drives a repeating take-off, landing and taxi loop. CreateAll, Create, Delete and
 * SetTexture change the active list and then call _refresh, which launches one plane and parks the
 * others at airport locators. Each animation reports back through _AnimEnd, which waits until
 * m_PlayingCount drops to zero and then starts the next phase chosen by m_State.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResortAirplaneCtrl : MonoBehaviour
{
    [SerializeField] private List<UserPlaneFerry> m_userPlaneFerries;
    [SerializeField] private List<AirPlaneView> m_airplaneViews = new List<AirPlaneView>();
    /// <summary>
    /// Views removed by Delete stay here, hidden and marked Storage, so Create can bring them back
    /// instead of building new ones.
    /// </summary>
    [SerializeField] private List<AirPlaneView> m_airplaneViewsStorage = new List<AirPlaneView>();
    /// <summary>
    /// Receives the view from AirPlaneView.Create, which takes it by ref; it is reset to null
    /// before each call.
    /// </summary>
    private AirPlaneView m_airplaneViewTmp;
    /// <summary>
    /// The two ends of a flight: take-off goes from m_posLeft to m_posRight and landing goes back
    /// the other way, each lasting m_airPlayTime seconds.
    /// </summary>
    [SerializeField] private Vector3 m_posLeft;
    [SerializeField] private Vector3 m_posRight;
    [SerializeField] private float m_airPlayTime = 30.0f;

    /// <summary>
    /// Duration of one taxi step between two locators; m_airportDelay staggers the start of each
    /// plane moving in the same step.
    /// </summary>
    [SerializeField] private float m_airportTime = 5.0f;
    [SerializeField] private float m_airportDelay = 1.0f;
    /// <summary>
    /// Indexed 0 to 4 below: a landed plane taxis from 0 to 1, parked planes move up one slot per
    /// cycle, and the plane at 4 takes off next.
    /// </summary>
    [SerializeField] private Transform[] m_AirportLocator;

    private ResortAIManager m_aiManager;

    private enum eState
    {
        TakeOff,
        TouchDown,
        InAirport
    }
    private eState m_State = eState.TakeOff;

    /// <summary>
    /// Count of started animations whose _AnimEnd callback has not yet arrived.
    /// </summary>
    private int m_PlayingCount = 0;


    /// <summary>
    /// 再生
    /// </summary>
    public void Play()
    {
        if (m_airplaneViews.Count <= 0 ) return;

        // Views in storage are not resumed or paused; only the active list is touched.
        foreach(var x in m_airplaneViews) {
            x.SetWait(false);
        }
    }


    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        if (m_airplaneViews.Count <= 0) return;

        foreach (var x in m_airplaneViews) {
            x.SetWait(true);
        }
    }


    /// <summary>
    /// ビューを取得.
    /// </summary>
    /// <returns></returns>
    public AirPlaneView GetAirplaneView(int id)
    {
        if (m_airplaneViews.Count <= 0) return null;

        // Returns the first active view with this Id, or null; stored views are not searched.
        return m_airplaneViews.Find(x => { return x.Id == id; });
    }


    /// <summary>
    /// 飛行機を作成
    /// </summary>
    public void CreateAll(ResortAIManager aiManager, List<UserPlaneFerry> userPlaneFerries) 
    {
        // Clearing first keeps repeated calls from stacking views left over from earlier calls.
        this.DeleteAll();

        // Must be set before _create runs, because each new view is given this manager.
        m_aiManager = aiManager;
        m_userPlaneFerries = userPlaneFerries;

        // A null argument falls back to the server data list; if that is also null, no view is
        // created.
        if (m_userPlaneFerries == null) {
            m_userPlaneFerries = Singleton<ServerDataManager>.I.userPlaneFerries;
        }
        if (m_userPlaneFerries == null) return;

        foreach (var x in m_userPlaneFerries) {
            _create(x);
        }
        _refresh();
    }


    /// <summary>
    /// Create the specified id.
    /// </summary>
    public AirPlaneView Create(int id)
    {
        AirPlaneView view = null;
        bool bStorid = false;
        // Every stored view with the id moves back, which covers a plane and its shop clone; view
        // ends up as the last one matched.
        foreach (var av in m_airplaneViewsStorage) {
            if (av.Id == id) {
                m_airplaneViews.Add(av);
                view = av;
                bStorid = true;
            }
        }
        if (bStorid) {
            m_airplaneViewsStorage.RemoveAll(x => { return x.Id == id; });
        } else {
            // Not in storage, so a new view is built from the user data; a ferry that is not an
            // airplane yields null.
            var upf = m_userPlaneFerries.Find(x => { return (x.id == id);});
            if (upf != null) {
                view = _create(upf);
            }
        }
        // The id-based refresh launches this plane first. If no view matched, the refresh
        // launches a plane picked at random.
        _refresh(id);
        return view;
    }


    /// <summary>
    /// Create.
    /// </summary>
    protected AirPlaneView _create(UserPlaneFerry upf, bool bClone=true)
    {
        // Ferries of any other category return null and add nothing to the list.
        var Pf = Singleton<ServerDataManager>.I.GetPlaneFerry(upf.planeFerryId);
        if (Pf == null || Pf.category != PlaneFerry.Category.AirPlane) {
            return null;
        }
        m_airplaneViewTmp = null;
        AirPlaneView.Create(ref m_airplaneViewTmp,
            transform,
            upf.id,
            upf.modelId,
            upf.planeFerryId,
            m_aiManager,
            (instanatedView) => {
                instanatedView.AddButton();
            }, Vector3.one, false);
        // New views start inactive before joining the active list.
        m_airplaneViewTmp.gameObject.SetActive(false);
        m_airplaneViews.Add(m_airplaneViewTmp);
        
        // ShopのみだったらCloneも作って適当に飛び回らせる
        if (bClone && m_userPlaneFerries.Count == 1 && Pf.saleType == SaleType.Shop) {
            return _create(upf, false);
        }
        return m_airplaneViewTmp;
    }


    /// <summary>
    /// 全部削除.
    /// </summary>
    public void DeleteAll()
    {
        if (m_airplaneViews.Count > 0) {
            foreach (var x in m_airplaneViews) {
                // The null checks skip views whose objects were already destroyed.
                if (x != null && x.gameObject != null) {
                    Destroy(x.gameObject);
                }
            }
        }
        m_airplaneViews.Clear();

        if (m_airplaneViewsStorage.Count > 0) {
            foreach (var x in m_airplaneViewsStorage) {
                if (x != null && x.gameObject != null) {
                    Destroy(x.gameObject);
                }
            }
        }
        m_airplaneViewsStorage.Clear();
    }


    /// <summary>
    /// Delete the specified id.
    /// </summary>
    public void Delete(int id)
    {
        if (m_airplaneViews.Count <= 0) return;

        foreach (var x in m_airplaneViews) {
            if (x.Id == id) {
                // Matching views are hidden and marked Storage rather than destroyed, so
                // Create(id) can restore them.
                x.kind = AirPlaneView.Kind.Storage;
                x.gameObject.SetActive(false);
                m_airplaneViewsStorage.Add(x);
            }
        }
        // Removal happens after the loop because a List cannot change while foreach walks it.
        m_airplaneViews.RemoveAll(x => { return x.Id == id; });

        _refresh();
    }


    /// <summary>
    /// Sets the texture.
    /// </summary>
    public AirPlaneView SetTexture(UserPlaneFerry upf)
    {
        AirPlaneView resultAV = null;
        foreach(var x in m_airplaneViews) {
            // Every active view of the same ferry type gets the next model's texture; the first
            // match is returned, or null if none share the type.
            if (x.planeFerryId != upf.planeFerryId) continue;
            x.SetTextureAsync(upf.nextModelId, null);
            if (resultAV == null) resultAV = x;
        }
        // Passing upf.id makes that plane the one launched, from the offset start.
        _refresh(upf.id);
        return resultAV;
    }


    // 飛行機が残っていると、Ctrlを無視して勝手に動いてしまう。。。
    protected void _refresh(int id = -1)
    {
        var count = m_airplaneViews.Count;

        // With no active views nothing is launched, and the animation loop stays idle.
        if (count <= 0) return;

        foreach (var x in m_airplaneViews) {
            x.Refresh();
        }

        AirPlaneView targetAirplane;
        Vector3 addPos;

        // With no id, a random active view is launched from m_posLeft.
        if (id == -1) {
            // 0から取る
            targetAirplane = m_airplaneViews[Random.Range(0, count)];
            addPos = Vector3.zero;
        } else {
            // 生成したばっかりの機体があれば
            targetAirplane = GetAirplaneView(id);
            // A requested view starts 60 units right of m_posLeft; if the id is not active, a
            // random view starts at m_posLeft instead.
            addPos = new Vector3(60.0f, 0, 0);
            if (targetAirplane == null) {
                targetAirplane = m_airplaneViews[Random.Range(0, count)];
                addPos = Vector3.zero;
            }
        }

        m_PlayingCount = 1;
        targetAirplane.TakeOff(m_posLeft + addPos, m_posRight, m_airPlayTime, _AnimEnd);

        // For example, count 6 gives first slot 1 with two InFlight views skipped, count 3 or 4
        // gives slot 2 with one skipped, and count 1 or 2 gives slot 2 with none skipped.
        var parkingIndex = 2;
        var inAirportCount = 0;
        if (count >= 5) {
            parkingIndex = 1;
            inAirportCount = count - 4;
        } else if (count == 3 || count == 4) {
            parkingIndex = 2;
            inAirportCount = 1;
        } else if (count <= 2) {
            parkingIndex = 2;
            inAirportCount = 0;
        }

        foreach (var x in m_airplaneViews) {
            if (x.kind != AirPlaneView.Kind.InFlight) continue;
            // The test reads the value before the decrement, so exactly inAirportCount InFlight
            // views are left alone. Each later one is parked at the current slot, which then
            // advances: with count 6, the third InFlight view gets slot 1 and the fourth gets slot
            // 2.
            if (inAirportCount-- <= 0) {
                x.StayAirport(m_AirportLocator[parkingIndex].localPosition, m_AirportLocator[parkingIndex].localRotation, null);
                x.airportIndex = parkingIndex++;
            }
        }

        m_State = eState.TakeOff;
    }


    protected void _AnimEnd()
    {
        // Each finished animation calls here; every callback of a batch but the last returns
        // early.
        m_PlayingCount -= 1;
        if (m_PlayingCount > 0) return;       


        switch (m_State) {
            case eState.TakeOff:
            {
                // 切り離し
                var targetAirplane = m_airplaneViews.Find(x => { return x.kind == AirPlaneView.Kind.InFlight; });
                if (targetAirplane == null) {
                    targetAirplane = m_airplaneViews.FindLast(x => { return x.kind == AirPlaneView.Kind.TakeOff; });
                }
                m_PlayingCount = 1;
                targetAirplane.TouchDown(m_posRight, m_posLeft, m_airPlayTime, _AnimEnd);

                m_State = eState.TouchDown;
                break;
            }
            case eState.TouchDown:
            case eState.InAirport:
            {
                // 離陸
                var targetAirplane = m_airplaneViews.Find(x => { return x.airportIndex == 4; });
                if (targetAirplane != null) {
                    m_PlayingCount = 1;
                    targetAirplane.TakeOff(m_posLeft, m_posRight, m_airPlayTime, _AnimEnd);
                    m_State = eState.TakeOff;

                } else {
                    // Otherwise the queue moves up one slot, front first: 3 to 4, 2 to 3, 1 to 2,
                    // and the landed plane from 0 to 1. Each started move is delayed by
                    // m_PlayingCount times m_airportDelay, so with the defaults the moves start at
                    // 0, 1, 2 and 3 seconds.
                    var targetTouchDown = m_airplaneViews.Find(x => { return x.kind == AirPlaneView.Kind.TouchDown; });
                    var tergetInAirport0 = m_airplaneViews.Find(x => { return x.airportIndex == 1; });
                    var tergetInAirport1 = m_airplaneViews.Find(x => { return x.airportIndex == 2; });
                    var tergetInAirport2 = m_airplaneViews.Find(x => { return x.airportIndex == 3; });

                    // If none of these views exist, no move starts, the count stays zero and no
                    // callback comes, so the loop waits for the next _refresh.
                    m_PlayingCount = 0;
                    if (tergetInAirport2 != null) {
                        tergetInAirport2.InAirport(
                            m_AirportLocator[3].localPosition,
                            m_AirportLocator[3].localRotation,
                            m_AirportLocator[4].localPosition,
                            m_AirportLocator[4].localRotation,
                            m_airportTime, m_PlayingCount*m_airportDelay, _AnimEnd);
                        tergetInAirport2.airportIndex = 4;
                        m_PlayingCount++;
                    }
                    if (tergetInAirport1 != null) {
                        tergetInAirport1.InAirport(
                            m_AirportLocator[2].localPosition,
                            m_AirportLocator[2].localRotation,
                            m_AirportLocator[3].localPosition,
                            m_AirportLocator[3].localRotation,
                            m_airportTime, m_PlayingCount * m_airportDelay, _AnimEnd);
                        tergetInAirport1.airportIndex = 3;
                        m_PlayingCount++;
                    }
                    if (tergetInAirport0 != null) {
                        tergetInAirport0.InAirport(
                            m_AirportLocator[1].localPosition,
                            m_AirportLocator[1].localRotation,
                            m_AirportLocator[2].localPosition,
                            m_AirportLocator[2].localRotation,
                            m_airportTime, m_PlayingCount * m_airportDelay, _AnimEnd);
                        tergetInAirport0.airportIndex = 2;
                        m_PlayingCount++;
                    }
                    if (targetTouchDown != null) {
                        targetTouchDown.InAirport(
                            m_AirportLocator[0].localPosition,
                            m_AirportLocator[0].localRotation,
                            m_AirportLocator[1].localPosition,
                            m_AirportLocator[1].localRotation,
                            m_airportTime, m_PlayingCount * m_airportDelay, _AnimEnd);
                        targetTouchDown.airportIndex = 1;
                        m_PlayingCount++;
                    }
                    m_State = eState.InAirport;
                }
                break;
            }
        }
    }    


    void OnDestroy()
    {
        // Destroys every view, then drops the references held by the lists and fields.
        DeleteAll();
        m_airplaneViews = null;
        m_airplaneViewsStorage = null;
        m_userPlaneFerries = null;
        m_airplaneViewTmp = null;
    }
}
