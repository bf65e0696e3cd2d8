/*
 * Unity layer indices as named constants, plus single-layer bit masks built from some of them.
 * Unity layers run from 0 to 31, and a layer mask sets bit n for layer n, so each mask here is 1
 * shifted left by its layer index.
 */
using UnityEngine;

public static class GameObjectLayer
{
  public const int Default              = 0;
  public const int UI                   = 5;        // NGUI,UGUI
  public const int Background           = 8;        // 背景
  public const int Building             = 9;        // 建物とか地面
  public const int Collider             = 10;
  public const int AstarCollider        = 11;       // 経路探索用のあたり判定
  public const int Collider3D           = 12;

  public const int OverflowHidden       = 13;       // OverflowHidden用のレイヤー
  public const int Flare                = 14;
  public const int Chara                = 15;
  public const int BuildingGroundCollider   = 16;   // 地面とのラインをとる為の当たり判定

  public const int PostEffect           = 17;
  public const int NearOverflowHidden   = 18;       // OverflowHiddenの描画を表示にする用のレイヤー（人物などのアタッチしたオブジェクトの最前面に表示するために)
  public const int UI3D                 = 19;
  public const int ShrinkBuffer         = 20;
  public const int Scroller             = 21;       // テキストスクロールの縁取り
  public const int FarOverflowHidden    = 22;       // OverflowHiddenの透過を掛ける用のレイヤー（カジノの外からも見れる3Dオブジェクトにアタッチして近すぎるとDrawCallが増えるので使用)
  public const int Ray                  = 23;       // レイを飛ばす際に使用するLayer
  public const int Levelup              = 24;       // レベルアップ演出用のレイヤー

  public const int ColliderBuilding3D   = 28;

  /// <summary>
  /// Building is layer 9, so its mask is 1 &lt;&lt; 9 = 512; masks combine with bitwise OR to cover
  /// several layers.
  /// </summary>
  public const int BuildingMask             = 1 << Building;
  public const int ColliderMask             = 1 << Collider;
  public const int Collider3DMask           = 1 << Collider3D;
  public const int CharaMask                = 1 << Chara;
  /// <summary>
  /// Layer 28 gives 1 &lt;&lt; 28 = 268435456, which still fits in a 32-bit int.
  /// </summary>
  public const int ColliderBuilding3DMask   = 1 << ColliderBuilding3D;
  public const int BuildingGroundColliderMask = 1 << BuildingGroundCollider;
}
