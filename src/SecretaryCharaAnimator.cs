/*
 * Finds the secretary character's animator controller in the CommonV42 animation bundle, trying
 * the charaId-named asset before the id-named one. When neither is loaded, the ref argument is not
 * assigned and the caller's previous value stands. The class adds no motion methods of its own.
 */
using UnityEngine;

/// <summary>
/// SecretaryCharaのアニメーター.
/// </summary>
public class SecretaryCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// Label and name must match between IsLoaded and Get, so change both together.
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42.ToString(), "SecretaryChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42, "SecretaryChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42.ToString(), "SecretaryChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42, "SecretaryChara_" + id );
		}
	}
}
