/*
 * Picks the balloon character's controller from the resort animation bundle, trying the key built
 * from charaId before the one built from id.
 */
using UnityEngine;

/// <summary>
/// ビンゴのキャラのアニメーション
/// </summary>
public class BalloonCharaAnimator : AnimatorAbstract
{
    /// <summary>
    /// アニメーション登録
    /// </summary>
    public override void GetRuntimeAnimatorController(ref RuntimeAnimatorController animationController, int id, int charaId)
    {
        // With charaId 3 the key is "BalloonChara_3"; if neither key is loaded the reference is
        // left as passed in, which Init gives as null.
        if (Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__Resort.ToString(), "BalloonChara_" + charaId))
        {
            animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__Resort, "BalloonChara_" + charaId);
        }
        else if (Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__Resort.ToString(), "BalloonChara_" + id))
        {
            animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__Resort, "BalloonChara_" + id);
        }
    }
}
