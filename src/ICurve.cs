using UnityEngine;

/// <summary>
/// カーブを表現するインターフェース
/// </summary>
public interface ICurve
{
  /// <summary>
  /// The range of t is set by the implementer and is not fixed here.
  /// </summary>
  Vector3 Evaluate(float t);
}
