using UnityEngine;

/// <summary>
/// ルート編集の入力処理状態ベースクラス
/// </summary>
class RouteTouchEventStateAbstract<T> : SimpleSingleton<T>, ResortEditMapView.TouchEventState where T : class, new()
{
    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Init(ResortEditMapView editMapView) { }
    /// <summary>
    /// 入力処理. 次の状態を返す(nullなら状態を変えない)
    /// </summary>
    public virtual ResortEditMapView.TouchEventState HandleTouchEvent(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton)
    {
        return null;
    }
    /// <summary>
    /// スクロールは使用可能か
    /// </summary>
    public virtual bool IsScrollEnabled() { return true; }
    /// <summary>
    /// 後片付け
    /// </summary>
    public virtual void Terminate(ResortEditMapView editMapView) { }
}
