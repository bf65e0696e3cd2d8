/*
 * Supplies the online casino dealer's animator controller and its two working motions. The
 * controller comes from the OnlineCasino animation bundle, looked up first under the charaId name
 * and then under the id name. If neither is loaded, the ref argument is left as it was. PlayPoker
 * and PlayRoulette each set their bool and pass SetBool a callback that starts a random variant
 * state.
 */
using UnityEngine;
using System;

/// <summary>
/// カジノディーラーのアニメーター.
/// </summary>
public class CasinoDealerCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoDealerChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoDealerChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoDealerChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoDealerChara_" + id );
		}
	}

	/// <summary>
	/// 作業中モーション
	/// </summary>
	public void PlayPoker()
	{
		this.SetBool( "Poker", () =>
		{
			//切替時にランダムで開始出来る様に
			string stateName = string.Format( "PokerAction{0}", UnityEngine.Random.Range(1, 4) );
			// Integer Random.Range excludes its upper bound, so this picks PokerAction1 to
			// PokerAction3, started on layer 0 at a random normalized time between 0 and 1.
			m_motionAnimator.Play( stateName, 0, UnityEngine.Random.Range(0f, 1f) );
		} );
	}

	/// <summary>
	/// 作業中モーション
	/// </summary>
	public void PlayRoulette()
	{
		this.SetBool( "Roulette", () =>
		{
			//切替時にランダムで開始出来る様に
			string stateName = string.Format( "RouletteAction{0}", UnityEngine.Random.Range(1, 4) );
			m_motionAnimator.Play( stateName, 0, UnityEngine.Random.Range(0f, 1f) );
		} );
	}
}
