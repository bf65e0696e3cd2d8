/*
 * Same clock as ClockView, but it layers the pieces with each SpriteRenderer's sortingOrder and
 * the two halves swap roles. Above 0.5 the left piece turns, and at or below 0.5 the right piece
 * does. Awake hides the event icon and stores the button's starting name for SetBtnName to compare
 * against.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClockView_Live : MonoBehaviour {

	[SerializeField]
	SpriteRenderer	m_objLeftBg			= null;
	[SerializeField]
	SpriteRenderer	m_objLeftRemaining	= null;
	[SerializeField]
	SpriteRenderer	m_objRightBg		= null;
	[SerializeField]
	SpriteRenderer	m_objRightRemaining	= null;
	[SerializeField]
	SpriteRenderer	m_hand				= null;

	[SerializeField]
	float			m_remainingTimeRate;

	//　イベント
	[SerializeField]
	GameObject		m_eventIcon;

	// ボタン用
	[SerializeField]
	Button			m_btn;
	string			m_beforeBtnName;

	public float remainingTimeRate{
		get{
			return m_remainingTimeRate;
		}
		set{
			m_remainingTimeRate = value;

			RefreshRemainingTime();
		}
	}

	public void ActiveEventIcon(){
		m_eventIcon.SetActive(true);
	}

	public void DeactiveEventIcon(){
		m_eventIcon.SetActive(false);
	}

	//--------------------------------------
	// 内部関数
	//--------------------------------------
	void RefreshRemainingTime(){
		m_remainingTimeRate = Mathf.Max( Mathf.Min( m_remainingTimeRate, 1.0f ) , 0.0f );

		if( 0.5f < m_remainingTimeRate ){
			// Rate 0.75 gives 180 - 0.25/0.5*180 = 90 on the left piece, while the right piece
			// keeps the rotation it last had.
			float angle = 180f - ( m_remainingTimeRate - 0.5f ) / 0.5f * 180f;
			m_objLeftRemaining.transform.rotation = Quaternion.Euler( new Vector3(0,0,angle) );

			// 描画順変更
			m_objLeftBg.sortingOrder = 1;
			m_objLeftRemaining.sortingOrder = 2;
			m_objRightBg.sortingOrder = 1;
			m_objRightRemaining.sortingOrder = 2;
		}
		else{
			// Rate 0.25 gives -90 on the right piece, and exactly 0.5 lands here at -180.
			float angle = -m_remainingTimeRate / 0.5f * 180f;
			m_objRightRemaining.transform.rotation = Quaternion.Euler( new Vector3(0,0,angle) );

			// 描画順変更
			m_objLeftBg.sortingOrder = 3;
			// Left remaining drops to order 0, below the left background at 3.
			m_objLeftRemaining.sortingOrder = 0;
			m_objRightBg.sortingOrder = 1;
			m_objRightRemaining.sortingOrder = 2;
		}

		// 秒針
		float degree = -360f * m_remainingTimeRate;
		m_hand.transform.rotation = Quaternion.Euler( new Vector3(0,0,degree) );
	}
	#region Callbacks

	void Awake(){
		// 非表示
		DeactiveEventIcon();

		// ボタンの名前
		m_beforeBtnName = m_btn.btnName;
	}

	#endregion

	public void SetBtnName( string btnName ){
		// The comparison is with the name captured in Awake, not the last name set.
		if( m_beforeBtnName != btnName ){
			m_btn.SetBtnName( btnName );
		}
	}
}
