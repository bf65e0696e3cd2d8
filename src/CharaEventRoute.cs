/*
 * Two touch states for drawing a route during a character event, built on the bus-route editing
 * states. The first waits for a valid starting bus stop, using EditBusRoute's hit test, then seeds
 * the shared route-drawing state with it and switches to that state. When drawing finishes, the
 * route and its last bus stop go to the map view's character-event callback instead of being sent
 * as a bus route.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターイベントのルート編集の入力処理状態
/// </summary>
class CharaEventRoute
{
    /// <summary>
    /// 始点のバス停を選ぶ状態
    /// </summary>
    public class CreatingRouteStartingPointTouchEventState : IdleBusPointTouchEventStateAbstract<CreatingRouteStartingPointTouchEventState>
    {
        public override bool IsScrollEnabled() { return true; }

        public override ResortEditMapView.TouchEventState HandleTouchEvent(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton)
        {
            // This is -1 unless a valid starting stop was released on, and returning null keeps
            // the current state.
            int startId = EditBusRoute.CreatingRouteStartingPointTouchEventState.GetStartingPointId(editMapView, hit3dButton, hitUIButton);
            if (startId < 0)
            {
                return null;
            }
            // The drawing state is one shared instance, so its parameters must be set before it is
            // returned; unlike EditBusRoute, no sound is played here.
            SimpleSingleton<CreatingRoutePointTouchEventState>.I.SetInitParam(
                CreatingRoutePointTouchEventStateAbstract<CreatingRoutePointTouchEventState>.EditState.Play,
                3004,
                editMapView.mapView.routeLineMaterial,
                new List<int> { startId }.AsReadOnly());
            return SimpleSingleton<CreatingRoutePointTouchEventState>.I;
        }
    }

    /// <summary>
    /// ルートを引く状態. 終了時にイベントの終了処理へルートを渡す
    /// </summary>
    public class CreatingRoutePointTouchEventState : CreatingRoutePointTouchEventStateAbstract<CreatingRoutePointTouchEventState>
    {
        /// <summary>
        /// Going back returns to picking a start point.
        /// </summary>
        protected override ResortEditMapView.TouchEventState GetBackTouchEventState()
        {
            return SimpleSingleton<CreatingRouteStartingPointTouchEventState>.I;
        }

        protected override void OnFinish(ResortEditMapView editMapView)
        {
            // Without a callback the finished route is dropped.
            if (editMapView.charaEventFinishAction == null)
            {
                return;
            }
            List<int> routes = editMapView.mapView.currentRoute;
            // Stays -1 when the route holds no bus stop; otherwise the last one wins, e.g. for [5,
            // 12, 7] where 5 and 7 are bus stops it becomes 7.
            int lastBusstopId = -1;
            foreach (int id in routes)
            {
                if (RelayPointObjectInfo.IsBusstop(id))
                {
                    lastBusstopId = id;
                }
            }
            editMapView.charaEventFinishAction(editMapView.config.charaEventStartUserBuildingId, lastBusstopId, routes.AsReadOnly());
        }
    }
}
