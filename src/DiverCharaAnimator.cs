using UnityEngine;

/// <summary>
/// ダイバーキャラのアニメーター.
/// </summary>
public class DiverCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// Both hashes stay -1 until Init runs, and -1 never matches a state's nameHash.
	/// </summary>
	private int m_animeIdStandingHash = -1;
	private int m_animeIdTapHash = -1;

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="id">ID.</param>
	/// <param name="charaId">Character I.</param>
	public override void Init( int id, int charaId )
	{
		// base.Init runs before the hashes are set, keeping the base setup order intact.
		base.Init( id, charaId );

		// This is a full-path hash ("Layer.State"), so it must be compared against
		// AnimatorStateInfo.nameHash, not shortNameHash.
		m_animeIdStandingHash = Animator.StringToHash("Base Layer.Stand");

		m_animeIdTapHash = Animator.StringToHash("Base Layer.TapAction");
	}

	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// Resort bundle; charaId is tried first, then id as a fallback. The ref argument is
		// untouched when neither is loaded.
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort.ToString(), "DiverChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort, "DiverChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort.ToString(), "DiverChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort, "DiverChara_" + id );
		}
	}

	/// <summary>
	/// 潜水.
	/// </summary>
	public void Swim()
	{
		this.SetBool("Swim", null);
	}

	/// <summary>
	/// タップアクション.
	/// </summary>
	public void TapAction()
	{
		this.SetBool("TapAction", null);
	}

	/// <summary>
	/// Determines if is standing.
	/// アニメーションステートが　Standing に設定されているか.
	/// </summary>
	/// <returns><c>true</c> if is standing; otherwise, <c>false</c>.</returns>
	public bool IsStanding()
	{
		// With no animator yet, the character is reported as not standing.
		if( m_motionAnimator == null )
		{
			return false;
		}

		// Only layer 0 is inspected, and during a transition this is the state being left.
		var curAnime = m_motionAnimator.GetCurrentAnimatorStateInfo(0);

		return m_animeIdStandingHash == curAnime.nameHash;
	}

}
