/*
 * Touch states for drawing a bus route on the resort edit map. The starting-point state waits for
 * a release on a bus stop that allows starting, plays a sound and switches to the shared drawing
 * state seeded with that stop. The drawing state goes back to the starting-point state on back and
 * on confirm, has the map view send the route when finished, and gives the base class the number
 * of stops the edited bus skips, taken from the bus master data. CharaEventRoute uses
 * GetStartingPointId as well.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バスルート編集の入力処理状態
/// </summary>
class EditBusRoute
{
    /// <summary>
    /// 始点のバス停を選ぶ状態
    /// </summary>
    public class CreatingRouteStartingPointTouchEventState : IdleBusPointTouchEventStateAbstract<CreatingRouteStartingPointTouchEventState>
    {
        public override bool IsScrollEnabled() { return true; }

        /// <summary>
        /// 始点にできるバス停が押されたら、そこからルート作成を始める
        /// </summary>
        public override ResortEditMapView.TouchEventState HandleTouchEvent(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton)
        {
            int startId = GetStartingPointId(editMapView, hit3dButton, hitUIButton);
            if (startId < 0)
            {
                // Returning null keeps the current state.
                return null;
            }
            Singleton<SoundManager>.I.PlaySound(49, false, false, 1f);
            // The drawing state is one shared instance, so it is reconfigured here before it is
            // returned.
            SimpleSingleton<CreatingRoutePointTouchEventState>.I.SetInitParam(
                CreatingRoutePointTouchEventStateAbstract<CreatingRoutePointTouchEventState>.EditState.Play,
                3004,
                editMapView.mapView.routeLineMaterial,
                new List<int> { startId }.AsReadOnly());
            return SimpleSingleton<CreatingRoutePointTouchEventState>.I;
        }

        /// <summary>
        /// 押された始点のバス停ID. なければ-1
        /// </summary>
        public static int GetStartingPointId(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton)
        {
            // A UI button hit takes priority over the map, and only a release counts.
            if (hitUIButton != null || hit3dButton == null || !Input.GetMouseButtonUp(0))
            {
                return -1;
            }
            // A name like "BtnBusstop_12" gives stop 12, and any other name, or a non-number after
            // the underscore, gives -1.
            string[] buttonNames = hit3dButton.btnName.Split('_');
            int id;
            if (buttonNames[0] != "BtnBusstop" || buttonNames.Length < 2 || !int.TryParse(buttonNames[1], out id))
            {
                return -1;
            }
            RelayPointObjectInfo info = editMapView.mapView.GetRelayPointObjectInfo(id);
            // The stop must exist on the map and carry the ValidStartingPoint attribute.
            if (info == null || !info.CheckAttribute(RelayPointObjectInfo.Attribute.ValidStartingPoint))
            {
                return -1;
            }
            return id;
        }
    }

    /// <summary>
    /// ルートを引く状態
    /// </summary>
    public class CreatingRoutePointTouchEventState : CreatingRoutePointTouchEventStateAbstract<CreatingRoutePointTouchEventState>
    {
        protected override ResortEditMapView.TouchEventState GetBackTouchEventState()
        {
            return SimpleSingleton<CreatingRouteStartingPointTouchEventState>.I;
        }

        /// <summary>
        /// 決定: 引いたルートを送り、その返事を待つ間は始点を選ぶ状態に戻る
        /// </summary>
        protected override ResortEditMapView.TouchEventState GetNextTouchEventState()
        {
            return SimpleSingleton<CreatingRouteStartingPointTouchEventState>.I;
        }

        protected override void OnFinish(ResortEditMapView editMapView)
        {
            editMapView.SendBusRoute();
        }

        /// <summary>
        /// バスの間引く停留所数
        /// </summary>
        protected override int GetSkipBusstopCount(ResortEditMapView editMapView)
        {
            // When no bus is found for the edited id, no stops are skipped.
            UserBus userBus = Singleton<ServerDataManager>.I.GetUserBus(editMapView.editUserBusId);
            if (userBus == null)
            {
                return 0;
            }
            // The bus master data is looked up by the user bus's busId.
            return Singleton<CasinoApp>.I.GetBus(userBus.busId).skipBusstopCount;
        }
    }
}
