/*
 * Picks the casino character's controller from the online casino animation bundle, trying the key
 * built from charaId before the one built from id.
 */
using UnityEngine;

/// <summary>
/// カジノのキャラのアニメーション
/// </summary>
public class CasinoCharaAnimator : AnimatorAbstract
{
    /// <summary>
    /// アニメーション登録
    /// </summary>
    public override void GetRuntimeAnimatorController(ref RuntimeAnimatorController animationController, int id, int charaId)
    {
        // With charaId 5 and id 2, "CasinoChara_5" is tried first and then "CasinoChara_2"; if
        // neither is loaded the passed reference stays unchanged.
        if (Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoChara_" + charaId))
        {
            animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoChara_" + charaId);
        }
        else if (Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoChara_" + id))
        {
            animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>(AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoChara_" + id);
        }
    }
}
