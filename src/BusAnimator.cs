using UnityEngine;

/// <summary>
/// ビンゴのバスのアニメーション
/// </summary>
public class BusAnimator : AnimatorAbstract
{
    /// <summary>
    /// アニメーション登録
    /// </summary>
    public override void GetRuntimeAnimatorController(ref RuntimeAnimatorController animationController, int id, int charaId)
    {
    }
}
