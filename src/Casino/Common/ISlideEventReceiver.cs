using System;
using UnityEngine;

namespace Casino.Common
{
  /// <summary>
  /// スライド操作受信イベント
  /// </summary>
  public interface ISlideEventReceiver
  {
    /// <summary>
    /// スライドの移動値の受信
    /// </summary>
    /// <param name="move"></param>
    void OnMove(Vector2 move);

    /// <summary>
    /// 当該インスタンスの取得
    /// </summary>
    /// <returns></returns>
    UnityEngine.Object GetObject();
  }
}
