/*
 * Looks up the online game UI character's animator controller in the OnlineGameCommon bundle. The
 * asset named after charaId is used when loaded, otherwise the one named after id. If neither is
 * loaded, the ref argument is not written.
 */
using UnityEngine;

/// <summary>
/// オンラインゲーム用UIキャラのアニメーター.
/// </summary>
public class UICharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// Each name is "UIChara_" plus the number, so id 8 gives "UIChara_8".
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGameCommon.ToString(), "UIChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGameCommon, "UIChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGameCommon.ToString(), "UIChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGameCommon, "UIChara_" + id );
		}
	}
}
