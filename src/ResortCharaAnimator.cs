using UnityEngine;

/// <summary>
/// リゾートキャラのアニメーター.
/// </summary>
public class ResortCharaAnimator : AnimatorAbstract
{
	/// <summary>
	/// All hashes stay -1 until Init; of them, only Stand and EatWalkEnd are read in this class.
	/// </summary>
	private int m_animeIdStandHash = -1;		// 通常状態
	private int m_animeIdKorobuHash = -1;		// 転び
	private int m_animeIdOdorokuHash = -1;		// 手前で驚く
	private int m_animeIdFurimukuHash = -1;	// 遠くで驚き振り返る
	private int m_animeIdEatWalkEndHash = -1; // 散歩時に食べ物を持って終了状態

	/// <summary>
	/// RuntimeAnimatorControllerを取得します.
	/// </summary>
	/// <param name="animationController">RuntimeAnimatorController.</param>
	/// <param name="id">ID.</param>
	/// <param name="charaId">CharaID.</param>
	public override void GetRuntimeAnimatorController( ref RuntimeAnimatorController animationController, int id, int charaId )
	{
		// charaId first, then id. With neither loaded, animationController keeps the caller's
		// value.
		if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort.ToString(), "ResortChara_" + charaId ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort, "ResortChara_" + charaId );
		}
		else if( Singleton<AssetBundleManager>.I.IsLoaded<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort.ToString(), "ResortChara_" + id ) )
		{
			animationController = Singleton<AssetBundleManager>.I.Get<RuntimeAnimatorController>( AssetBundleLabel.Animations__Character__Resort, "ResortChara_" + id );
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="id">ID.</param>
	/// <param name="charaId">Character I.</param>
	public override void Init( int id, int charaId )
	{
		// The base setup runs before the state hashes are computed.
		base.Init( id, charaId );

		// Full-path hashes are compared with AnimatorStateInfo.nameHash. Renaming a layer or state
		// silently breaks the checks.
		m_animeIdStandHash = Animator.StringToHash("Base Layer.Stand");

		m_animeIdKorobuHash = Animator.StringToHash("Base Layer.Korobu");

		m_animeIdOdorokuHash = Animator.StringToHash("Base Layer.Odoroku");

		m_animeIdFurimukuHash = Animator.StringToHash("Base Layer.Furimuku");

		m_animeIdEatWalkEndHash = Animator.StringToHash("Base Layer.EatWalkEnd");
	}

	/// <summary>
	/// 歩き待機
	/// </summary>
	public void Standing()
	{
		this.SetBool("Stand", null);
	}

	/// <summary>
	/// 歩き中
	/// </summary>
	public void Walking()
	{
		this.SetBool("Walk", null);
	}

	/// <summary>
	/// アイテム持ち歩き中
	/// </summary>
	public void ItemWalking(string animName)
	{
		// animName is used directly as a bool parameter name and must exist in the controller.
		this.SetBool(animName, null);
	}

	/// <summary>
	/// アイテムアクション中
	/// </summary>
	/// <param name="animName">Animation name.</param>
	public void ItemAction(string animName)
	{
		this.SetBool(animName, null);
	}

	/// <summary>
	/// 走り中
	/// </summary>
	public void Running()
	{
		this.SetBool("Run", null);
	}

	/// <summary>
	/// 立ち稼働その1
	/// </summary>
	public void Idle1()
	{
		this.SetBool("Idle1", null);
	}

	/// <summary>
	/// 立ち稼働その2
	/// </summary>
	public void Idle2()
	{
		this.SetBool("Idle2", null);
	}

	/// <summary>
	/// 立ち稼働その3
	/// </summary>
	public void Idle3()
	{
		this.SetBool("Idle3", null);
	}

	/// <summary>
	/// 立ち稼働その4
	/// </summary>
	public void Idle4()
	{
		this.SetBool("Idle4", null);
	}

	/// <summary>
	/// おすわり待機
	/// </summary>
	public void BagStand()
	{
		this.SetBool("BagStand", null);
	}

	/// <summary>
	/// おすわり待機+きょろきょろ
	/// </summary>
	public void BagStandKyoro()
	{
		this.SetBool("BagStandKyoro", null);
	}

	/// <summary>
	/// おすわりアクション1
	/// </summary>
	public void BagStandAction1()
	{
		this.SetBool("BagStandAction1", null);
	}

	/// <summary>
	/// おすわりアクション2
	/// </summary>
	public void BagStandAction2()
	{
		this.SetBool("BagStandAction2", null);
	}

	/// <summary>
	/// おすわりアクション3
	/// </summary>
	public void BagStandAction3()
	{
		this.SetBool("BagStandAction3", null);
	}

	/// <summary>
	/// 転ぶ
	/// </summary>
	public void Korobu()
	{
		this.SetBool("Korobu", null);
	}

	/// <summary>
	/// 手前で驚く
	/// </summary>
	public void Odoroku()
	{
		this.SetBool("Odoroku", null);
	}

	/// <summary>
	/// 遠くで振り返り驚く
	/// </summary>
	public void Furimuku()
	{
		this.SetBool("Furimuku", null);
	}

	/// <summary>
	/// 大感激
	/// </summary>
	public void Great()
	{
		this.SetBool("Great", null);
	}

	/// <summary>
	/// 感激
	/// </summary>
	public void Good()
	{
		this.SetBool("Good", null);
	}

	/// <summary>
	/// Determines if is standing.
	/// アニメーションステートが　Standing に設定されているか.
	/// </summary>
	/// <returns><c>true</c> if is standing; otherwise, <c>false</c>.</returns>
	public bool IsStanding()
	{
		if( m_motionAnimator == null )
		{
			return false;
		}

		var curAnime = m_motionAnimator.GetCurrentAnimatorStateInfo(0);

		// Only layer 0 is checked; false while no animator exists.
		return m_animeIdStandHash == curAnime.nameHash;
	}

	/// <summary>
	/// Animationステートが引数のアニメと一致しているか（終了に至っているか）.
	/// </summary>
	/// <returns><c>true</c> if the current state is the given animation; otherwise, <c>false</c>.</returns>
	public bool IsActionWalkingEnd(string animName)
	{
		if( m_motionAnimator == null )
		{
			return false;
		}
		var curAnime = m_motionAnimator.GetCurrentAnimatorStateInfo(0);

		// The hash is built on every call from "Base Layer." plus animName, so animName must be a
		// state name in the base layer.
		return (Animator.StringToHash("Base Layer." + animName) == curAnime.nameHash);
	}

	/// <summary>
	/// 外部から強制的に再生するイベントアクションをコントロールする.
	/// </summary>
	/// <param name="animName">Animation name.</param>
	/// <param name="waitAnim">trueの時は待機アニメ、falseは移動中のアニメーション.</param>
	public void TapAction(string animName, bool waitAnim)
	{
		// A given animName always wins over waitAnim. Passing null picks a random idle or reaction
		// instead.
		if(animName != null)
		{
			this.ItemAction(animName);
		}
		else if(waitAnim)
		{
			// Range(0, 4) yields 0 to 3, covering all four idles, so the default case is never
			// reached.
			var randam = UnityEngine.Random.Range(0, 4);

			switch(randam)
			{
			case 0: this.Idle1(); break;
			case 1: this.Idle2(); break;
			case 2: this.Idle3(); break;
			case 3: this.Idle4(); break;
			default: break;
			}
		}
		else
		{
			// Range(0, 3) yields 0 to 2, one value for each of the three reactions.
			var randam = UnityEngine.Random.Range(0, 3);

			switch(randam)
			{
			case 0: this.Korobu(); break;
			case 1: this.Odoroku(); break;
			case 2: this.Furimuku(); break;
			default: break;
			}
		}
	}
	/// <summary>
	/// Determines if is eat walk end (Animationステートが食べ物を持った散歩の終了状態か).
	/// </summary>
	/// <returns><c>true</c> if is eat walk end; otherwise, <c>false</c>.</returns>
	public bool IsEatWalkEnd()
	{
		if( m_motionAnimator == null )
		{
			return false;
		}
		var curAnime = m_motionAnimator.GetCurrentAnimatorStateInfo(0);

		// false while no animator exists; only layer 0 is compared.
		return (m_animeIdEatWalkEndHash == curAnime.nameHash);
	}

}
