/*
 * Base for popups with an Open or Closed state. Awake hides the popup at zero scale. Open scales
 * it in and fades the optional background to 0.5 alpha, and Close plays the reverse over 0.333s.
 * After the close animation, the object is deactivated and the _FinishClose hook is called for
 * subclasses. HandleTouchEvent closes on Escape and returns whether it did.
 */
using UnityEngine;
using System.Collections;

public abstract class PopupAbstract : MonoBehaviour
{
	private enum State
	{
		Open,
		Closed
	}

	[SerializeField] GameObject m_popupObject;
	[SerializeField] UISprite m_popupBackground;

	private State m_state = State.Closed;

	/// <summary>
	/// オープン中か
	/// </summary>
	public bool isOpen { get { return m_state == State.Open; } }
	
	//　ポップアップの非表示設定
	protected virtual void Awake() 
	{
		m_popupObject.transform.localScale = Vector3.zero;

		if( m_popupBackground != null )
		{
			m_popupBackground.alpha = 0f;
		}

		gameObject.SetActive( false );
		m_state = State.Closed;
	}
	
	public virtual bool Open()
	{
		if (m_state != State.Closed)
		{
			return false;
		}

		m_state = State.Open;
		gameObject.SetActive(true);

		iTween.ScaleTo(
			m_popupObject
			,iTween.Hash(
				 "scale",		Vector3.one
				,"time",	0.333f
				,"easetype",	iTween.EaseType.easeOutBack
				,"islocal",	true
			));

		if( m_popupBackground != null ) 
		{
			// iTween calls SetBackGroundAlpha by name on this object on each update, passing the
			// interpolated value.
			iTween.ValueTo(gameObject, iTween.Hash(
				 "from",	0f
				,"to",		0.5f
				,"time",	0.333f
				,"onupdate", "SetBackGroundAlpha"
			));
		}
		
		return true;
	}

	private void SetBackGroundAlpha( float value )
	{
		m_popupBackground.alpha = value;
	}

	public virtual bool Close()
	{
		if (m_state != State.Open)
		{
			return false;
		}
		
		// The state becomes Closed at once, before the 0.333s animation ends, so isOpen is already
		// false during the close animation.
		m_state = State.Closed;
		
		StartCoroutine(CoroutineClose());
		
		return true;
	}
	
	//	ポップオーバーを閉じる
	IEnumerator CoroutineClose()
	{
		iTween.ScaleTo(
			m_popupObject
			,iTween.Hash(
				"scale",		Vector3.zero,
				"time",			0.333f,
				"easetype",		iTween.EaseType.easeInBack,
				"islocal",		true));

		if( m_popupBackground != null )
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				 "from",	0.5f
				,"to",		0f
				,"time",	0.333f
				,"onupdate", "SetBackGroundAlpha"
			));
		}
		
		yield return new WaitForSeconds(0.333f);
		
		gameObject.SetActive(false);

		_FinishClose();
	}
	
	/// <summary>
	/// ポップアップの情報をクリアする
	/// </summary>
	protected virtual void _FinishClose()
	{
	
	}
	
	/// <summary>
	/// タッチ入力
	/// </summary>
	public virtual bool HandleTouchEvent()
	{
		if (m_state == State.Closed)
		{
			return false;
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{   //	Escキー押したらポップアップ閉じる
			return Close();
		}
		
		return false;
	}
}
