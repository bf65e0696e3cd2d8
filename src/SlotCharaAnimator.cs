/*
 * Chooses the slot game back-view character's animator controller from the OnlineSlot2 bundle,
 * picking a walking or running controller by a static flag. SetRun must be called before the
 * controller is fetched, and because the flag is static it applies to every instance at once. In
 * each branch the charaId-named asset is preferred over the id-named one, and the ref is left
 * unchanged when neither is loaded.
 */
using UnityEngine;

/// <summary>
/// SlotCharaAnimator.
/// </summary>
public class SlotCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// False until SetRun(true) is called, so the walking controllers are the default.
	/// </summary>
	private static bool m_run;
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController , int id, int charaId )
	{

		if( !m_run )
		{
			if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2.ToString(), "SlotBackWalkChara_" + charaId ) )
			{
				animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2, "SlotBackWalkChara_" + charaId );
			}
			else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2.ToString(), "SlotBackWalkChara_" + id ) )
			{
				animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2, "SlotBackWalkChara_" + id );
			}
		}
		else
		{
			// Same two-step lookup as the walk branch, only with the run asset prefix.
			if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2.ToString(), "SlotBackRunChara_" + charaId ) )
			{
				animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2, "SlotBackRunChara_" + charaId );
			}
			else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2.ToString(), "SlotBackRunChara_" + id ) )
			{
				animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineSlot2, "SlotBackRunChara_" + id );
			}
		}
	}

	/// <summary>
	/// 走りアニメーションを使うかを設定する.
	/// </summary>
	/// <param name="run">If set to <c>true</c> run.</param>
	public static void SetRun ( bool run )
	{
		m_run = run;
	}
}
