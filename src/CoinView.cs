using UnityEngine;

/// <summary>
/// コインを表示するビュー。
/// 現状回収可能であっても非回収可能であってもボックスコライダーは常にアクティブで
/// エフェクト表示、サイズで挙動を分けているのが影響して、非回収可能時にモーダルウインドウを透過してしまう。
/// 表示 / 非表示でボックスコライダーのアクティブを切り替えたいと仕様変更があるかもしれないため、
/// とりあえず実装してみた。
/// </summary>
public class CoinView : EventIconView
{
	/// <summary>
	/// 非回収可能時はこいつが自分自身のサイズ
	/// </summary>
	Vector3 m_initColliderSize = Vector3.zero;

	/// <summary>
	/// ボックスコライダー : 一意
	/// </summary>
	private BoxCollider m_boxCollider = null;

	/// <summary>
	/// ボタン : 一意
	/// </summary>
	[SerializeField]
	private Button m_buttonCoinView = null;

	/// <summary>
	/// エフェクトルート : 一意
	/// </summary>
	[SerializeField]
	private GameObject m_effectRoot = null;

	/// <summary>
	/// コインエフェクト
	/// </summary>
	private GameObject m_coinEffect = null;

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_boxCollider = GetComponent<BoxCollider>();
		// The size from Awake is the base that SetColliderScale multiplies, so repeated scaling
		// never builds on itself.
		m_initColliderSize = m_boxCollider.size;
	}

	/// <summary>
	/// ボタン名を設定する。
	/// </summary>
	/// <param name="name">Name.</param>
	public override void SetBtnName(string name)
	{
		m_buttonCoinView.SetBtnName(name);
	}

	/// <summary>
	/// コインビューを取得する。
	/// </summary>
	/// <returns>The coin view.</returns>
	public override CoinView GetCoinView()
	{
		return this;
	}

	/// <summary>
	/// エフェクトを表示する。
	/// </summary>
	public override void ShowEffect()
	{
		base.ShowEffect();

		// The effect is only created when none exists, so ShowEffect can be called repeatedly.
		if(null == m_coinEffect)
		{
			Util.GetResourceGameObject(ref m_coinEffect, "Prefabs/Effect/coin_kira", m_effectRoot.transform, Vector3.zero);
		}
	}

	/// <summary>
	/// エフェクトを非表示にする。
	/// </summary>
	public override void HideEffect()
	{
		base.HideEffect();

		// m_coinEffect is not set to null after Destroy. Unity's overloaded null check treats the
		// destroyed object as null, so a later ShowEffect makes a new one.
		if(null != m_coinEffect)
		{
			GameObject.Destroy(m_coinEffect.gameObject);
		}
	}

	/// <summary>
	/// ボックスコライダーに対しサイズを設定する。
	/// 非回収可能時にこいつが呼ばれる。
	/// </summary>
	/// <param name="scale">Scale.</param>
	public void SetColliderScale(Vector3 scale)
	{
		// The scale is applied per axis: a scale of (0.5,1,1) on a size of (2,2,2) gives (1,2,2).
		m_boxCollider.size = Vector3.Scale(scale, m_initColliderSize);
	}
}
