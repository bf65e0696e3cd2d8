/*
 * Provides the animator controller for a character waiting to play casino putter golf, plus Wait,
 * Win and Lose, each of which only sets the matching bool with no callback. The controller is
 * taken from the OnlineCasino animation bundle under the charaId name if loaded, otherwise under
 * the id name. The ref argument is left unchanged when neither is loaded.
 */
using UnityEngine;

/// <summary>
/// カジノパターゴルフ挑戦待機キャラのアニメーター.
/// </summary>
public class CasinoPutterWaitCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// charaId is checked before id, so a charaId-specific controller wins when both are
		// loaded.
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoPutterWaitChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoPutterWaitChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoPutterWaitChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoPutterWaitChara_" + id );
		}
	}

	/// <summary>
	/// 待機モーション
	/// </summary>
	public void Wait()
	{
		this.SetBool( "Wait", null );
	}

	/// <summary>
	/// 勝利モーション
	/// </summary>
	public void Win()
	{
		this.SetBool( "Win", null );
	}

	/// <summary>
	/// 敗北モーション
	/// </summary>
	public void Lose()
	{
		this.SetBool( "Lose", null );
	}
}
