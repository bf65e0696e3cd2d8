/*
 * Tracks a server-provided collection speed-up discount and shows its label with a countdown while
 * it runs. After the tutorial, Setup reads the discount from ServerDataManager and picks None,
 * StartWait or Underway by comparing server time with the start and end dates. Update then moves
 * StartWait to Underway at the start date and Underway to None at the end date, toggling
 * m_DiscountParent each time. No state changes while SetUpdateEnable(false) is in effect.
 */
using UnityEngine;

/// <summary>
/// ドルスピードアップボタン
/// </summary>
public class CollectSpeedupBtnCtrl : MonoBehaviour
{
	public enum eState
	{
		None = 0,			//!< 処理なし
		StartWait,			//!< 開始待ち
		Underway,			//!< 実行中
	}
	/// <summary>
	/// The getters return this ID, or a zero rate, when no discount model is set.
	/// </summary>
	public const int kNoneDiscountId = 0;		///!< NULLディスカウントのID

	public eState	state{				//!< 状態
		get{
			return m_State;
		}
	}


	[SerializeField] GameObject	m_DiscountParent;	//!< ディスカウントルート
	[SerializeField] UILabel	m_Text;				//!< テキスト
	[SerializeField] UILabel	m_Text2;			//!< テキスト2

	private eState m_State = eState.None;			//!< 状態

	private DiscountCollectSpeedup m_Model = null;	//!< モデル
	private int			m_UpdateTime = -1;			//!< 更新時間
	private string		m_PrefixStr = string.Empty;	//!< テキストプレフィックス
	private string		m_AssetBundleLabel = string.Empty;	//!< AssetBundleのLabel

	private bool		m_bUpdateEnable = true;		//!< 更新可能フラグ


	//!< ディスカウントIDの取得
	public int GetDiscountId()
	{
		if( m_Model != null ){
			return m_Model.discountId;
		}
		return kNoneDiscountId;
	}
	//!< ディスカウント割合の取得
	public float GetDiscountRate( bool bCheckTerm = true )
	{
		// A rate is returned only for a model with a real discount ID; otherwise the result is 0.
		if( m_Model != null && m_Model.discountId != kNoneDiscountId ){
			return m_Model.discountRate;
		}
		return 0.0f;
	}
	public string GetDiscountAssetBundleLabel()
	{
		// Built once and then cached; e.g. rate 0.5 gives "Sprites__Resort__Discount__50".
		if( m_AssetBundleLabel == string.Empty && m_Model != null && m_Model.discountId != kNoneDiscountId ){
			m_AssetBundleLabel = string.Format( "Sprites__Resort__Discount__{0}", UnityEngine.Mathf.FloorToInt(m_Model.discountRate*100.0f) );
		}
		return m_AssetBundleLabel;
	}

	public void SetUpdateEnable( bool bEnable )
	{
		m_bUpdateEnable = bEnable;
	}

	public void SetActive( bool bActive )
	{
		gameObject.SetActive( bActive );
	}

	public bool IsUnderway()
	{
		return ( m_State == eState.Underway );
	}


	/// <summary>
	/// 初期化を行う.
	/// </summary>
	/// <returns>The setup.</returns>
	public bool Setup()
	{
		if(Singleton<TutorialManager>.I.IsEndTutorial() == false){
			//チュートリアルが終了していない場合はスルー
			return false;
		}

		m_Model = Singleton<ServerDataManager>.I.discountCollectSpeedup;
		// Returning false means there is no discount to show, and the state is left as it was.
		if( m_Model == null || m_Model.discountId == kNoneDiscountId ){
			return false;
		}

		// ディスカウントによるドル生成速度が何倍なのかを、プレフィクスを作りながら算出
		m_PrefixStr = string.Format( Util.GetString("RESORT_CANE_DISCOUNT"), Mathf.FloorToInt(m_Model.discountRate*100) );

		// The end date is checked first, so if a start date comes after the end date the result is
		// still None.
		if( Singleton<ServerDataManager>.I.serverNow >= m_Model.endDate ){
		// ディスカウント終了時刻
			m_State = eState.None;
			m_DiscountParent.SetActive( false );
		}else if( Singleton<ServerDataManager>.I.serverNow < m_Model.startDate ){
		// ディスカウント開始時刻
			m_State = eState.StartWait;
			m_DiscountParent.SetActive( false );
		}else{
		// 上記以外はスピードアップ実行中
			m_State = eState.Underway;
			m_DiscountParent.SetActive( true );
		}
		return true;
	}


	// Update is called once per frame
	void Update ()
	{
		if( !m_bUpdateEnable ){
			return;
		}

		switch( m_State )
		{
		// Unknown states are treated like None.
		default:
		case eState.None:
			break;

		case eState.StartWait:
			_UpdateStartWait();
			break;

		case eState.Underway:
			_UpdateUnderway();
			break;
		}
	}

	private void _UpdateStartWait()
	{
		if( Singleton<ServerDataManager>.I.serverNow < m_Model.startDate ){
		// ディスカウント開始まで待っている
			return;
		}
		//!< 開始した
		m_State = eState.Underway;
		m_DiscountParent.SetActive( true );
	}
	private void _UpdateUnderway()
	{
		if( Singleton<ServerDataManager>.I.serverNow >= m_Model.endDate ){
		// ディスカウント終了時刻
			m_State = eState.None;
			m_DiscountParent.SetActive( false );
		}else{
		// 上記以外はスピードアップ実行中
			{
				// Time left until the end date; the texts are rewritten only when this value
				// differs from the last one shown.
				var timeNow = m_Model.endDate-Singleton<ServerDataManager>.I.serverNow;
				if( m_UpdateTime != timeNow ){
					m_Text.text = m_PrefixStr;
					m_Text2.text = Util.GetString("RESORT_CANE_DISCOUNT2")+Util.FormatTime( timeNow );
					m_UpdateTime = timeNow;
				}
			}
		}
	}
}
