/*
 * Shows a password prompt and checks the entry with the server. ShowPasswordPopup stores the
 * callbacks and clears the field. HandleTouchEvent turns OK and Cancel taps into OnSend or
 * OnClosed, and OnSend posts the trimmed text to /ajax/setting/checkpassword. The outcome reaches
 * the caller as true or false through the OK callback. Init supplies the camera used for tap
 * raycasts.
 */
using UnityEngine;

public class PasswordPopup : MonoBehaviour
{
	[SerializeField] GameObject		m_popupView;
	[SerializeField] UIInput m_uiInput;
	[SerializeField] UILabel m_uiInputLabel;
	[SerializeField] GameObject		m_objInputTextMask;

	System.Action<bool> OnOkButton;
	System.Action OnClosed;

	UnityEngine.Camera		m_UiCamera		= null;		//使用カメラ
	
	bool m_isOpen;

	/// <summary>
	/// オープン中か
	/// </summary>
	public bool isOpen { get { return m_isOpen; } }

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="uiCamera">カメラ</param>
	public void Init (Camera uiCamera )
	{
		m_UiCamera = uiCamera;
	}

	/// <summary>
	/// ポップアップ表示
	/// </summary>
	public void ShowPasswordPopup( System.Action<bool> onOkButton = null, System.Action onClosed= null ) 
	{
		if( m_isOpen )
		{	// 状態チェック
			return;
		}
		m_isOpen	= true;
	
		OnOkButton = onOkButton;
		OnClosed = onClosed;

		// 引数の設定
		m_uiInputLabel.text = m_uiInput.defaultText;
		
		// The placeholder mask is visible only while the label text is blank after trimming, and
		// OnChangeInput and OnSubmitInput reapply the same rule.
		m_objInputTextMask.SetActive(m_uiInputLabel.text.Trim().Length == 0);

		// テキストの初期化
		m_uiInput.value = string.Empty;

		// 表示
		m_popupView.SetActive( true );
	}
	
	public void Hide()
	{
		if( !m_isOpen )
		{	// 状態チェック
			return;
		}
		
		m_isOpen = false;
		
		m_popupView.SetActive( false );
	}
	
	/// <summary>
	/// タッチ入力
	/// </summary>
	public void HandleTouchEvent()
	{
		// 開いてなかったら無視
		if (!m_isOpen)
		{
			return;
		}
		
		if( Input.GetMouseButtonDown( 0 ))
		{
			// Touch Began
			Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_UiCamera );
			// A hit at touch-down returns early, so when a press and release land in the same
			// frame, only the hit is recorded and the release is handled on a later frame.
			if( Singleton<ButtonManager>.I.hitButton != null )
			{
				return;
			}
		}

		if( Input.GetMouseButtonUp( 0 ))
		{
			// Touch Ended
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if( hitButton != null )
			{
				switch( hitButton.btnName ) 
				{
				case "BtnOK":
					// Hide runs before OnSend, so the popup is already closed when the callback
					// fires.
					Hide();
					OnSend();
					
					break;
					
				case "BtnCancel":
					Hide();
					
					if (OnClosed != null)
					{
						OnClosed();
					}
					
					break;
					
				default:
					break;
				}

				return;
			}
		}
	}
	
	/// <summary>
	/// テキストの妥当性チェック
	/// </summary>
	/// <returns>妥当性</returns>
	private bool CheckPasswordText(string text)
	{
		// 設定値が空は不正
		if( text != string.Empty)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 送信開始
	/// </summary>
	public void OnSend()
	{
		// テキストボックスの不要文字削除
		string text = m_uiInput.value.Trim();
		
		// 妥当性チェック  NGならば処理終了
		if( !CheckPasswordText( text) )
		{	
			// Text that is empty after trimming, such as all spaces, reports false without
			// contacting the server.
			if (OnOkButton != null)
			{
				OnOkButton(false);
			}

			return;
		}
		
		//	値取得
		string[] parametersSend =
			{ 
				"password", text
			};
		
		//　通信
		Singleton<NetworkManager>.I.Post(
			"/ajax/setting/checkpassword",
			parametersSend,
			null,
			(dic) => 
			{
			// A null reply, an error reply and an isMatch of false each report false. A reply with
			// neither an error nor isMatch calls no callback.
			if (dic == null)
			{
				if (OnOkButton != null)
				{
					OnOkButton(false);
				}

				return;
			}

			// エラーの場合はポップアップを表示し、食い止める
			if(dic.ContainsKey("error"))
			{
				Singleton<CommonUIManager>.I.ShowPopup(dic["error"] as string, null);

				if (OnOkButton != null)
				{
					OnOkButton(false);
				}
			}

			if( dic.ContainsKey( "isMatch"))
			{ 
				if (System.Convert.ToBoolean( dic[ "isMatch"]))
				{	// パスワード一致
					if (OnOkButton != null)
					{
						OnOkButton(true);
					}
				}
				else
				{
					if (OnOkButton != null)
					{
						OnOkButton(false);
					}
				}
			}
		},
			null,
			NetworkManager.RequestOptions.NONE
		);
	}
	
	public void OnChangeInput()
	{
		m_objInputTextMask.SetActive(m_uiInputLabel.text.Trim().Length == 0);
	}

	public void OnSubmitInput()
	{
		m_objInputTextMask.SetActive(m_uiInputLabel.text.Trim().Length == 0);
	}

}
