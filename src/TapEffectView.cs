/*
 * Shows a tap effect where the screen is pressed. Awake loads the effect object under
 * m_tapEffectRoot, hides it and starts in the Began state. Each HandleTouchEvent call passes this
 * view to the current state, which reacts to the press and may return a replacement state.
 * SetUICamera must be called before a press is handled, because the Began state converts screen
 * positions with that camera.
 */
using UnityEngine;

/// <summary>
/// タップエフェクト表示処理
/// </summary>
public class TapEffectView : MonoBehaviour {

  [SerializeField]
  private GameObject m_tapEffectRoot = null;

  private GameObject m_tapEffect = null;

  private Camera m_uiCamera = null;

  void Awake() {
    Util.GetResourceGameObject(ref m_tapEffect, "Prefabs/Effect/Tap/tap", m_tapEffectRoot.transform, Vector3.zero);
    m_tapEffect.SetActive(false);

    // Replaces any state set in the Inspector, so handling starts from the shared Began instance.
    m_touchEventState = SimpleSingleton<BeganTouchEventState>.I;
  }

  /// <summary>
  /// カメラをセット
  /// </summary>
  public void SetUICamera(Camera uiCamera) {
    m_uiCamera = uiCamera;
  }

  /// <summary>
  /// タッチした座標を返す
  /// </summary>
  /// <returns>タッチした座標</returns>
  private Vector3 GetTouchPos() {
    // When fingers are down, the first touch is used; otherwise the mouse position is used.
    if (Input.touchCount >  0) {
      return Input.GetTouch(0).position;
    } else {
      return Input.mousePosition;
    }
  }     

  /// <summary>
  /// タッチイベント
  /// <para>Unityタッチイベントの遷移をState実装している</para>
  /// </summary>
  [SerializeField]
  protected TouchEventStateInterface m_touchEventState = null;
  public void HandleTouchEvent() {
    if (m_touchEventState != null) {
      // A null result keeps the current state.
      var tmpState = m_touchEventState.HandleTouchEvent(this);
      if (tmpState != null) {
        m_touchEventState = tmpState;
      }
    }
  }

  /// <summary>
  /// touch event state interface(タッチイベントの状態を表すインタフェース)
  /// <para>Unityタッチイベントの遷移をState実装している</para>
  /// </summary>
  public interface TouchEventStateInterface {
    TouchEventStateInterface HandleTouchEvent(TapEffectView effectView);
  }

  /// <summary>
  /// タッチイベント(Began)  
  /// </summary>
  private class BeganTouchEventState : SimpleSingleton<BeganTouchEventState>, TouchEventStateInterface {
    public TouchEventStateInterface HandleTouchEvent(TapEffectView effectView) {

      if (Input.GetMouseButtonDown(0)) {

        // タップ位置をワールド座標に変換して、タップエフェクトを表示する
        Vector3 point = effectView.m_uiCamera.ScreenToWorldPoint(effectView.GetTouchPos());

        effectView.m_tapEffect.transform.position = point;

        // Turning the effect off and on again re-enables it even while it is still showing, so
        // each press restarts it at the new position.
        effectView.m_tapEffect.gameObject.SetActive(false);
        effectView.m_tapEffect.gameObject.SetActive(true);

      }

      // This state always returns null, so the view stays in it for every call.
      return null;
    }
  }


}
