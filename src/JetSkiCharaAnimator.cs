/*
 * Looks up the jet ski character's animator controller in the Resort animation bundle. The
 * charaId-named controller is used when loaded, otherwise the id-named one. If neither is loaded,
 * the ref argument keeps its incoming value.
 */
using UnityEngine;

/// <summary>
/// JetSkiアニメーターコントローラー.
/// </summary>
public class JetSkiCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// Get is only called after IsLoaded reports the asset under the same label and name, so
		// the two must be changed together.
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort.ToString(), "JetSkiChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort, "JetSkiChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort.ToString(), "JetSkiChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort, "JetSkiChara_" + id );
		}
	}
}
