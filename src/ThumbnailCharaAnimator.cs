/*
 * Drives thumbnail characters from the OnlineGame bundle, choosing the controller by charaId first
 * and id second. Motions are fired as triggers whose names are the MotionType member names.
 */
using UnityEngine;

public class ThumbnailCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// Member names double as trigger names through ToString, so renaming a member changes which
	/// trigger fires.
	/// </summary>
	public enum MotionType
	{
		Gakkari,
		Nayamu,
		Yorokobu,
		Slot,
		Eat,
	}

	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGame.ToString(), "ThumbnailChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGame, "ThumbnailChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGame.ToString(), "ThumbnailChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineGame, "ThumbnailChara_" + id );
		}
	}

	/// <summary>
	/// モーションを再生する.
	/// </summary>
	/// <param name="type">モーションの種類.</param>
	public void PlayMotion(MotionType type)
	{
		SetTrigger(type.ToString());
	}

	/// <summary>
	/// ランダムでモーションを一回だけ再生する.
	/// </summary>
	public void PlayOnceRandomMotion()
	{
		// GetNames has five entries and integer Range excludes the top, so index is 0 to 4,
		// matching the default values of the five members in declaration order.
		int index = (int)Random.Range ( 0, System.Enum.GetNames(typeof(MotionType)).Length);
		MotionType motion = (MotionType)index;
		SetTrigger(motion.ToString());
	}
}
