/*
 * Supplies the putter golf player character's animator controller and its motions. The controller
 * comes from the OnlinePutterGolf bundle, named by charaId first and by id as a fallback. The ref
 * argument is left untouched if neither is loaded. Swing, Wait, Move, Success, Failure and
 * Failure2 each set the bool of the same name with no callback.
 */
using UnityEngine;

/// <summary>
/// カジノパターゴルフキャラのアニメーター.
/// </summary>
public class PutterGolfCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlinePutterGolf.ToString(), "PutterGolfChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlinePutterGolf, "PutterGolfChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlinePutterGolf.ToString(), "PutterGolfChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlinePutterGolf, "PutterGolfChara_" + id );
		}
	}

	/// <summary>
	/// 打ち出し中モーション
	/// </summary>
	public void Swing()
	{
		this.SetBool("Swing", null);
	}

	/// <summary>
	/// 待機モーション
	/// </summary>
	public void Wait()
	{
		this.SetBool("Wait", null);
	}

	/// <summary>
	/// 移動モーション
	/// </summary>
	public void Move()
	{
		this.SetBool("Move", null);
	}

	/// <summary>
	/// 成功モーション
	/// </summary>
	public void Success()
	{
		this.SetBool("Success", null);
	}

	/// <summary>
	/// 失敗モーション
	/// </summary>
	public void Failure()
	{
		this.SetBool("Failure", null);
	}

	/// <summary>
	/// 失敗モーション2
	/// </summary>
	public void Failure2()
	{
		// Failure2 is a separate bool from Failure; nothing here chooses between them, so the
		// caller decides which to call.
		this.SetBool("Failure2", null);
	}
}
