/*
 * Idle route state that takes no input. Scrolling is disabled and HandleTouchEvent always returns
 * null, so the map stays in this state until changed elsewhere. Init and Terminate only forward to
 * the base class.
 */
using UnityEngine;



/// <summary>
/// ルート操作の入力処理状態ベースクラス
/// </summary>
/// <remarks>
/// 入力を受け付けない待機状態です。
/// UI書き換えは派生クラスで行います。
/// </remarks>
class IdleBusPointTouchEventStateAbstract<T> : RouteTouchEventStateAbstract<T> where T : class, new()
{
    public IdleBusPointTouchEventStateAbstract() { }

    public override void Init(ResortEditMapView editMapView)
    {
        base.Init(editMapView);
    }
    /// <summary>
    /// スクロールは使用不可能
    /// </summary>
    public override bool IsScrollEnabled() { return false; }
    /// <summary>
    /// 後片付け
    /// </summary>
    public override void Terminate(ResortEditMapView editMapView)
    {
        base.Terminate(editMapView);
    }

    public override ResortEditMapView.TouchEventState HandleTouchEvent(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton)
    {
        return null;
    }
}
