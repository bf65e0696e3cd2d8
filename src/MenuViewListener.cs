using UnityEngine;

/// <summary>
/// メニュー画面リスナー
/// このインターフェースを実装して、アクションを拡張します。
/// </summary>
public interface MenuViewListener
{
  /// <summary>
  /// ポップアップの表示時
  /// </summary>
  void OnShowPopup();

  /// <summary>
  /// ポップアップの非表示時
  /// </summary>
  void OnHidePopup();

  /// <summary>
  /// メニュー表示時
  /// </summary>
  void OnShowMenu();

  /// <summary>
  /// メニュー非表示時
  /// </summary>
  void OnHideMenu();

  /// <summary>
  /// ランキング・最高チップ更新
  /// </summary>
  void UpdateUserStatus();

  /// <summary>
  /// NGUI用Cameraを取得する
  /// </summary>
  Camera GetCam2dNGUI();

  /// <summary>
  /// NGUI用Transformを取得する
  /// </summary>
  Transform GetTrans2dNGUI();

  /// <summary>
  /// メニュー上部ユーザステータス表示用ポップアップを取得する
  /// </summary>
  UserStatusPopupView GetUserStatusPopupView();

  /// <summary>
  /// メニュー上部ユーザステータス表示用ポップアップが開かれているかを判定する
  /// </summary>
  bool IsOpenUserStatusPopupView();

  /// <summary>
  /// 2DUIでBGMを再生する
  /// </summary>
  void PlayBgm();
}
