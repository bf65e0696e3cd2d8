/*
 * Fetches the talk animator controller from the CommonV42 bundle, preferring the asset named after
 * charaId and falling back to the one named after id. If neither is loaded, the method assigns
 * nothing and the ref argument keeps whatever the caller passed.
 */
using UnityEngine;

/// <summary>
/// キャラクターコレクション画面で、台詞ボタン選択時に再生されるキャラクターアニメーターです. 
/// </summary>
public class TalkCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// The asset name is "TalkChara_" plus the integer, so charaId 3 gives "TalkChara_3".
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42.ToString(), "TalkChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42, "TalkChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42.ToString(), "TalkChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42, "TalkChara_" + id );
		}
	}
}
