/*
 * Head office button IDs, explicitly numbered 0 through 7 with no gaps.
 */
using UnityEngine;

/// <summary>
/// ヘッドオフィスのダイアログ上に表示され、入力される、ヘッドオフィスボタンのＩＤを定義しています。 
/// </summary>
public enum HeadOfficeButton {
  // ヘッドオフィスボタンは表示順に記載
  Coin = 0,
  Info = 1,
  Casino = 2,
  Assistant = 3,
  TrafficBus = 4,
  TrafficFerry = 5,
  TrafficAirplane = 6,
  BuilderExtension = 7,

}
