/*
 * Gives seated casino characters their animator controller and a working motion per game. The
 * controller comes from the OnlineCasino bundle, preferring the charaId name over the id name, and
 * the ref is left unchanged if neither is loaded. Each Play method sets a bool and hands SetBool a
 * callback that jumps to a random variant state at a random normalized time on layer 0.
 */
using UnityEngine;
using System;

/// <summary>
/// カジノ着席待機中キャラクターのアニメーター.
/// </summary>
public class CasinoSittingCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoSittingChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoSittingChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino.ToString(), "CasinoSittingChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__OnlineCasino, "CasinoSittingChara_" + id );
		}
	}

	/// <summary>
	/// 作業中モーション
	/// </summary>
	public void PlaySlot()
	{
		this.SetBool( "Slot", () => 
		{
			//切替時にランダムで開始出来る様に
			string stateName = string.Format( "SlotAction{0}", UnityEngine.Random.Range(1, 5) );
			// Range(1, 5) excludes 5, so the state is SlotAction1 to SlotAction4.
			m_motionAnimator.Play( stateName, 0, UnityEngine.Random.Range(0f, 1f) );
		} );
	}
	/// <summary>
	/// 作業中モーション
	/// </summary>
	public void PlayPoker()
	{
		this.SetBool( "Poker", () => 
		{
			//切替時にランダムで開始出来る様に
			string stateName = string.Format( "TableAction{0}", UnityEngine.Random.Range(1, 8) );
			// Range(1, 8) gives TableAction1 to TableAction7; poker and roulette share this state
			// pool and differ only in the bool they set.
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
			string stateName = string.Format( "TableAction{0}", UnityEngine.Random.Range(1, 8) );
			m_motionAnimator.Play( stateName, 0, UnityEngine.Random.Range(0f, 1f) );
		} );
	}
	/// <summary>
	/// 作業中モーション
	/// </summary>
	public void PlayFiveReels()
	{
		// Five-reel play sets the same Slot bool and uses the same SlotAction states as PlaySlot,
		// so the two produce the same motion.
		this.SetBool( "Slot", () => 
		{
			//切替時にランダムで開始出来る様に
			string stateName = string.Format( "SlotAction{0}", UnityEngine.Random.Range(1, 5) );
			m_motionAnimator.Play( stateName, 0, UnityEngine.Random.Range(0f, 1f) );
		} );
	}
}
