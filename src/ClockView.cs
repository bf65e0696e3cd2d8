/*
 * Draws a clock from a 0–1 remaining-time rate made of two half pieces and a hand. Setting
 * remainingTimeRate clamps the value, rotates one half piece and the hand, and reorders the four
 * half sprites through OffsetRenderQueue offsets. Awake hides the event icon and records the
 * button's starting name, which SetBtnName compares against.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClockView : MonoBehaviour {

	[SerializeField]
	OffsetRenderQueue	m_objLeftBg			= null;
	[SerializeField]
	OffsetRenderQueue	m_objLeftRemaining	= null;
	[SerializeField]
	OffsetRenderQueue	m_objRightBg		= null;
	[SerializeField]
	OffsetRenderQueue	m_objRightRemaining	= null;
	[SerializeField]
	SpriteRenderer		m_hand				= null;

	[SerializeField]
	float				m_remainingTimeRate;

	//　イベント
	[SerializeField]
	GameObject	m_eventIcon;

	// ボタン用
	[SerializeField]
	Button		m_btn;
	string		m_beforeBtnName;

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
		// Clamps into 0–1, e.g. 1.3 becomes 1 and -0.2 becomes 0.
		m_remainingTimeRate = Mathf.Max( Mathf.Min( m_remainingTimeRate, 1.0f ) , 0.0f );

		if( m_remainingTimeRate <= 0.5f ){
			// Only the left piece turns here: rate 0.25 gives -0.25/0.5*180 = -90 degrees.
			float angle = -m_remainingTimeRate / 0.5f * 180f;

			m_objLeftRemaining.transform.rotation = Quaternion.Euler( new Vector3(0,0,angle) );

			// 描画順変更
			m_objLeftBg.SetOffset(4);
			m_objLeftRemaining.SetOffset(3);
			m_objRightBg.SetOffset(2);
			m_objRightRemaining.SetOffset(1);
		}
		else{
			m_objLeftRemaining.transform.rotation = Quaternion.Euler( new Vector3(0,0,-180) );

			// The left piece is pinned at -180 and the right piece sweeps from 180 down to 0: rate
			// 0.75 gives 180 - 0.25/0.5*180 = 90.
			float angle = 180f - ( m_remainingTimeRate - 0.5f ) / 0.5f * 180f;
			m_objRightRemaining.transform.rotation = Quaternion.Euler( new Vector3(0,0,angle) );

			// 描画順変更
			m_objLeftBg.SetOffset(1);
			m_objLeftRemaining.SetOffset(4);
			m_objRightBg.SetOffset(3);
			m_objRightRemaining.SetOffset(2);
		}

		// 秒針
		{
			// The hand makes one full turn over the range, e.g. rate 0.5 gives -180.
			float angle = -360f * m_remainingTimeRate;

			m_hand.transform.rotation = Quaternion.Euler( new Vector3(0,0,angle) );
		}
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
		// Forwards only when the name differs from the one read in Awake.
		if( m_beforeBtnName != btnName ){
			m_btn.SetBtnName( btnName );
		}
	}
}
