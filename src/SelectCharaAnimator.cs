/*
 * Picks the character select screen's animator controller from the CommonV42 bundle. The asset
 * name is built from a character id and a motion id held in a static field. SetMotionId must be
 * called before the lookup, and the value is shared by every instance.
 */
using UnityEngine;


/// <summary>
/// キャラクターセレクト画面で、各モーションが可視状態になった時に呼び出されます. 
/// </summary>
public class SelectCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// Static, so one motion id applies to all instances; it stays 0 until SetMotionId runs.
	/// </summary>
	private static int m_motionId; //モーションID

	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">キャラクターID.</param>
	/// <param name="charaId">キャラクターCharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// charaId 5 with motion id 2 looks for "SelectChara_5_2", then falls back to the id-based
		// name with the same motion suffix.
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42.ToString(), "SelectChara_" + charaId + "_" + m_motionId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42, "SelectChara_" + charaId + "_" + m_motionId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42.ToString(),"SelectChara_" + id + "_" + m_motionId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__CommonV42,"SelectChara_" + id + "_" + m_motionId );
		}
	}

	/// <summary>
	/// モーションIDを設定する.
	/// </summary>
	public static void SetMotionId (int id)
	{
		m_motionId = id;
	}
}
