/*
 * Drives the account screen as a state machine over the panels in m_uiPanels, which are indexed by
 * the State values. A guest can link a casino or Google account, or an existing account is shown
 * and its password can be changed. Init fills the labels and the Google account list and has to
 * run before Show. Show asks the server whether an account already exists, which can switch the
 * state to Attention, then opens the starting panel or the one-time intro popup. Button releases
 * in HandleTouchEvent move between panels through m_state, m_prevState and m_firstState;
 * AccountCreate posts the form chosen by m_prevState, and Close shrinks the view and fires the
 * stored callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CreateAccountView : MonoBehaviour {
	private const int clientType = 0;
	
	/// <summary>
	/// The numeric values match the userType returned in the checkaccount response; any other
	/// userType leaves m_accountType as it was.
	/// </summary>
	private enum AccountType : int {
		Guest = 0,
		Casino = 3,
		Google = 4,
	}
	
	/// <summary>
	/// Each value is also an index into m_uiPanels, so that list has to hold the panels in this
	/// order, Guest at 0 through Attention at 6.
	/// </summary>
	private enum State : int {
		Guest = 0,
		Casino = 1,
		Google = 2,
		ConfirmPopup = 3,
		Already = 4,
		ChangePassword = 5,
		Attention = 6,
	}
	
	private Camera m_cam;
	[SerializeField]
	private bool m_isOpen;
	private AccountType m_accountType;
	[SerializeField]
	private List<BoxCollider> m_NGUIColliders;
	[SerializeField]
	private UIInput m_uiInputAccount;
	[SerializeField]
	private UIInput m_uiInputPassword;
	[SerializeField]
	private UIInput m_uiInputPasswordConfirm;
	[SerializeField]
	private UIPopupList m_uiPopupListSecretQuestion;
	[SerializeField]
	private UIInput m_uiInputSecretQuestionAnswer;
	[SerializeField]
	private UILabel m_uiTextAccount;
	[SerializeField]
	private UILabel m_uiTextPassword;
	[SerializeField]
	private UILabel m_uiTextPasswordConfirm;
	[SerializeField]
	private UILabel m_uiTextSecretQuestionAnswer;
	[SerializeField]
	private UIPopupList m_uiPopupListGoogleAccount;
	[SerializeField]
	private UIInput m_uiInputGooglePassword;
	[SerializeField]
	private UIInput m_uiInputGooglePasswordConfirm;
	[SerializeField]
	private UILabel m_uiTextGooglePassword;
	[SerializeField]
	private UILabel m_uiTextGooglePasswordConfirm;
	[SerializeField]
	private UILabel m_uiTextAlreadyCreatedInfo;
	[SerializeField]
	private UILabel m_uiTextAlreadyCreatedAccount;
	[SerializeField]
	private UILabel m_uiTextConfirmPopupTitle;
	[SerializeField]
	private UILabel m_uiTextConfirmPopupInfo;
	[SerializeField]
	private UIInput m_uiInputCurrentPassword;
	[SerializeField]
	private UIInput m_uiInputNewPassword;
	[SerializeField]
	private UIInput m_uiInputNewPasswordConfirm;
	[SerializeField]
	private UILabel m_uiTextCurrentPassword;
	[SerializeField]
	private UILabel m_uiTextNewPassword;
	[SerializeField]
	private UILabel m_uiTextNewPasswordConfirm;
	[SerializeField]
	private UILabel m_textTopTitle;
	[SerializeField]
	private UILabel m_textBtnCreateCasino;
	[SerializeField]
	private UILabel m_textBtnCreateGoogle;
	[SerializeField]
	private UILabel m_textInfoCasinoAccount;
	[SerializeField]
	private UILabel m_textInfoCasinoPass;
	[SerializeField]
	private UILabel m_textInfoCasinoPassConf;
	[SerializeField]
	private UILabel m_textInfoCasinoQ;
	[SerializeField]
	private UILabel m_textInfoCasinoA;
	[SerializeField]
	private UILabel m_textInfoGoogleAccount;
	[SerializeField]
	private UILabel m_textInfoGooglePass;
	[SerializeField]
	private UILabel m_textInfoGooglePassConf;
	[SerializeField]
	private UILabel m_textBtnChangePass;
	[SerializeField]
	private UILabel m_textInfoChangePass;
	[SerializeField]
	private UILabel m_textInfoChangeCurrentPassword;
	[SerializeField]
	private UILabel m_textInfoChangeNewPassword;
	[SerializeField]
	private UILabel m_textInfoChangeNewPasswordConfirm;
	[SerializeField]
	private UILabel m_textChangeCurrentPassword;
	[SerializeField]
	private UILabel m_textChangeNewPassword;
	[SerializeField]
	private UILabel m_textChangeNewPasswordConfirm;
	[SerializeField]
	private Transform m_objFirstPopup;
	[SerializeField]
	private Transform m_objFirstPopupCollider;
	[SerializeField]
	private UILabel m_textFirstPopupTitle;
	[SerializeField]
	private UILabel m_textFirstPopupInfo;
	[SerializeField]
	private UILabel m_textAttentionTitle;
	[SerializeField]
	private UILabel m_textAttentionInfo;
	[SerializeField]
	private Transform m_btnClose;
	[SerializeField]
	private Transform m_btnReturn;
	[SerializeField]
	private List<Transform> m_uiPanels;
	[SerializeField]
	private State m_state;
	[SerializeField]
	private State m_prevState;
	[SerializeField]
	private State m_firstState;
	[SerializeField]
	private Transform m_bottunGoogleAccount;
	
	/// <summary>
	/// Stored by Show, run once on the next Close, then cleared.
	/// </summary>
	private Action m_suggestPopupCallback;
	
	public bool isOpen {
		get { return m_isOpen; }
	}
	
	/// <summary>
	/// Stores the camera used for button raycasts, starts in Guest and fills every static label
	/// from Util.GetString keys. It then clears the secret answer, rebuilds the Google account list
	/// from the device and sets the Close/Return buttons for Guest.
	/// </summary>
	public void Init( Camera cam ) {
		m_cam = cam;
		m_state = State.Guest;
		
		m_uiTextAccount.text = Util.GetString( "ACCOUNT_CASINO" );
		m_uiTextPassword.text = Util.GetString( "ACCOUNT_PASSWORD" );
		m_uiTextPasswordConfirm.text = Util.GetString( "ACCOUNT_PASSWORD_CONFIRM" );
		m_uiTextSecretQuestionAnswer.text = Util.GetString( "ACCOUNT_SECRET_ANSWER" );
		m_uiTextGooglePassword.text = Util.GetString( "ACCOUNT_PASSWORD" );
		m_uiTextGooglePasswordConfirm.text = Util.GetString( "ACCOUNT_PASSWORD_CONFIRM" );
		m_uiTextCurrentPassword.text = Util.GetString( "ACCOUNT_CURRENT_PASSWORD" );
		m_uiTextNewPassword.text = Util.GetString( "ACCOUNT_PASSWORD" );
		m_uiTextNewPasswordConfirm.text = Util.GetString( "ACCOUNT_PASSWORD_CONFIRM" );
		m_textBtnCreateCasino.text = Util.GetString( "ACCOUNT_TEXT_BTN_CREATE_CASINO" );
		m_textBtnCreateGoogle.text = Util.GetString( "ACCOUNT_TEXT_BTN_CREATE_GOOGLE" );
		m_textInfoCasinoAccount.text = Util.GetString( "ACCOUNT_TEXT_CREATE_CASINO_MAILADRESS" );
		m_textInfoCasinoPass.text = Util.GetString( "REGISTER_TEXT_INPUT_PASS" );
		m_textInfoCasinoPassConf.text = Util.GetString( "REGISTER_TEXT_INPUT_PASS_CONF" );
		m_textInfoCasinoQ.text = Util.GetString( "REGISTER_TEXT_REMIND_SECRET_Q" );
		m_textInfoCasinoA.text = Util.GetString( "REGISTER_TEXT_REMIND_SECRET_A" );
		m_textInfoGoogleAccount.text = Util.GetString( "ACCOUNT_TEXT_CREATE_GOOGLE_ACCOUNT" );
		m_textInfoGooglePass.text = Util.GetString( "REGISTER_TEXT_INPUT_PASS" );
		m_textInfoGooglePassConf.text = Util.GetString( "REGISTER_TEXT_INPUT_PASS_CONF" );
		m_textBtnChangePass.text = Util.GetString( "ACCOUNT_TOP_TITLE_CHANGE_PASS" );
		m_textInfoChangePass.text = Util.GetString( "ACCOUNT_TEXT_INFO_CHANGE_PASS" );
		m_textInfoChangeCurrentPassword.text = Util.GetString( "ACCOUNT_TEXT_INPUT_CURRENT_PASS" );
		m_textInfoChangeNewPassword.text = Util.GetString( "ACCOUNT_TEXT_INPUT_NEW_PASS" );
		m_textInfoChangeNewPasswordConfirm.text = Util.GetString( "ACCOUNT_TEXT_BTN_NEW_PASS_CONF" );
		m_textChangeCurrentPassword.text = Util.GetString( "ACCOUNT_TEXT_INPUT_CURRENT_PASS" );
		m_textChangeNewPassword.text = Util.GetString( "ACCOUNT_TEXT_INPUT_NEW_PASS" );
		m_textChangeNewPasswordConfirm.text = Util.GetString( "ACCOUNT_TEXT_BTN_NEW_PASS_CONF" );
		m_textFirstPopupTitle.text = Util.GetString( "ACCOUNT_INFO_FIRST_POPUP_TITLE" );
		m_textFirstPopupInfo.text = Util.GetString( "ACCOUNT_INFO_FIRST_POPUP" );
		m_textAttentionTitle.text = Util.GetString( "ACCOUNT_TEXT_ATTENTION_TITLE" );
		m_textAttentionInfo.text = Util.GetString( "ACCOUNT_TEXT_ATTENTION" );
		
		m_uiInputSecretQuestionAnswer.value = string.Empty;
		
		GetGoogleAccounts();
		SetButton();
	}
	
	public void Clean() {
	}
	
	public void Hide() {
	}
	
	public void Show( Action suggestPopupCallback = null ) {
		if( m_isOpen ) {
			return;
		}
		m_isOpen = true;
		EnableNGUICollider( true );
		
		// A null argument keeps any callback stored by an earlier Show.
		if( suggestPopupCallback != null ) {
			m_suggestPopupCallback = suggestPopupCallback;
		}
		
		// Panels open only after the server answers, so m_state already reflects an existing
		// account here. A guest who hasn't seen the intro popup gets it instead, and BtnFirstPopup
		// opens the panel later. Otherwise ChangePanel hides the starting panel and grows the
		// current one; Guest to Guest just shrinks and re-grows panel 0.
		AlreadyCreateCheck( () => {
			if( m_state == State.Guest && Singleton<LocalDataManager>.I.IsWatchedAccountInfoFlag() == false ) {
				m_objFirstPopup.gameObject.SetActive( true );
				m_objFirstPopupCollider.gameObject.SetActive( true );
			} else {
				ChangePanel( (int)m_firstState, (int)m_state );
				iTween.ScaleTo( gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack ) );
			}
		} );
	}
	
	public void AlreadyCreateCheck( Action callback ) {
		// Requests the existing account and the secret question list; callback runs from the
		// success handler after both are applied.
		Singleton<NetworkManager>.I.Get( "/ajax/user/checkaccount", null, null, ( dic ) => {
			if( dic.ContainsKey( "account" ) ) {
				Dictionary<string, object> account = dic["account"] as Dictionary<string, object>;
				// Skipped when already on Attention, so repeated checks don't reset anything. From
				// any other state, Already included, an existing account sends both m_state and
				// m_firstState back to Attention.
				if( m_state != State.Attention ) {
					m_firstState = State.Attention;
					m_state = State.Attention;
					
					string accountName = account["account"].ToString();
					int userType = Util.ParseInt( account, "userType", 0 );
					if( userType == (int)AccountType.Casino ) {
						m_accountType = AccountType.Casino;
					} else if( userType == (int)AccountType.Google ) {
						m_accountType = AccountType.Google;
					}
					
					m_uiTextAlreadyCreatedInfo.text = Util.GetString( "ACCOUNT_ALREADY_CREATED_ACCOUNT" );
					m_uiTextAlreadyCreatedAccount.text = accountName;
				}
			}
			
			// The list is rebuilt in the dictionary's enumeration order, and CreateCasinoAccount
			// sends an item's position + 1 as the question type.
			if( dic.ContainsKey( "questions" ) ) {
				m_uiPopupListSecretQuestion.items.Clear();
				Dictionary<string, object> questions = dic["questions"] as Dictionary<string, object>;
				foreach( KeyValuePair<string, object> question in questions ) {
					m_uiPopupListSecretQuestion.items.Add( question.Value.ToString() );
				}
			}
			
			if( callback != null ) {
				callback();
			}
		}, null, NetworkManager.RequestOptions.NONE );
	}
	
	/// <summary>
	/// Called from AccountCreate while on ConfirmPopup with m_prevState Casino; all fields are
	/// trimmed before posting.
	/// </summary>
	private void CreateCasinoAccount() {
		string account = m_uiInputAccount.value.Trim();
		string password = m_uiInputPassword.value.Trim();
		string confirmPassword = m_uiInputPasswordConfirm.value.Trim();
		string answer = m_uiInputSecretQuestionAnswer.value.Trim();
		// One-based position of the chosen question: the second item gives "2", and a value
		// missing from the list gives IndexOf -1 and so "0".
		string questionType = ( m_uiPopupListSecretQuestion.items.IndexOf( m_uiPopupListSecretQuestion.value ) + 1 ).ToString();
		
		Singleton<NetworkManager>.I.Post( "/ajax/user/createaccount", new string[] {
			"account", account,
			"password", password,
			"confirmPassword", confirmPassword,
			"secretQuestionType", questionType,
			"secretQuestionAnswer", answer
		}, null, ( dic ) => {
			// On success the completion popup closes the view when dismissed; m_prevState takes
			// ConfirmPopup first.
			Singleton<CommonUIManager>.I.ShowPopup( Util.GetString( "ACCOUNT_CREATE_COMPLETE" ), () => {
				m_prevState = m_state;
				Close();
			} );
		}, ( message, dic ) => {
			// On failure the confirm panel gives way to the casino form again. m_state returns to
			// Casino from m_prevState, and m_prevState becomes Guest so Return leads to the start.
			// Input stays blocked until the server message popup is dismissed.
			EnableNGUICollider( false );
			ChangePanel( (int)m_state, (int)State.Casino );
			m_state = m_prevState;
			m_prevState = State.Guest;
			Singleton<CommonUIManager>.I.ShowPopup( message.ToString(), () => {
				EnableNGUICollider( true );
			} );
		}, NetworkManager.RequestOptions.NO_ERROR_POPUP );
	}
	
	private void CreateGoogleAccount() {
		// Maps the name chosen in the popup list back to the device's Google account so its name
		// and key can be sent; with no match both go as empty strings.
		GoogleAccountModel googleAccount = NetworkNative.getGoogleAccounts().googleAccounts.Find( ( item ) => {
			return item.name == m_uiPopupListGoogleAccount.value;
		} );
		string account = googleAccount != null ? googleAccount.name : string.Empty;
		string accountKey = googleAccount != null ? googleAccount.key : string.Empty;
		string password = m_uiInputGooglePassword.value.Trim();
		string confirmPassword = m_uiInputGooglePasswordConfirm.value.Trim();
		
		Singleton<NetworkManager>.I.Post( "/ajax/user/creategoogleaccount", new string[] {
			"account", account,
			"accountKey", accountKey,
			"password", password,
			"confirmPassword", confirmPassword
		}, null, ( dic ) => {
			Singleton<CommonUIManager>.I.ShowPopup( Util.GetString( "ACCOUNT_CREATE_COMPLETE" ), () => {
				m_prevState = m_state;
				Close();
			} );
		}, ( message, dic ) => {
			// Failure handling mirrors CreateCasinoAccount but returns to the Google form.
			EnableNGUICollider( false );
			ChangePanel( (int)m_state, (int)State.Google );
			m_state = m_prevState;
			m_prevState = State.Guest;
			Singleton<CommonUIManager>.I.ShowPopup( message.ToString(), () => {
				EnableNGUICollider( true );
			} );
		}, NetworkManager.RequestOptions.NO_ERROR_POPUP );
	}
	
	private void ChangePassword() {
		string url = null;
		// The endpoint depends on the account type that AlreadyCreateCheck read from the server.
		if( m_accountType == AccountType.Casino ) {
			url = "/ajax/user/changeaccountpass";
		} else if( m_accountType == AccountType.Google ) {
			url = "/ajax/user/changepasswordgoogle";
		}
		string currentPassword = m_uiInputCurrentPassword.value.Trim();
		string newPassword = m_uiInputNewPassword.value.Trim();
		string confirmNewPassword = m_uiInputNewPasswordConfirm.value.Trim();
		
		Singleton<NetworkManager>.I.Post( url, new string[] {
			"currentPassword", currentPassword,
			"newPassword", newPassword,
			"confirmNewPassword", confirmNewPassword
		}, null, ( dic ) => {
			Singleton<CommonUIManager>.I.ShowPopup( Util.GetString( "ACCOUNT_CHANGE_PASSWORD" ), () => {
				m_prevState = m_state;
				Close();
			} );
		}, ( message, dic ) => {
			EnableNGUICollider( false );
			ChangePanel( (int)m_state, (int)State.ChangePassword );
			m_state = m_prevState;
			// Already, so Return from the change-password form leads back to the account info
			// panel.
			m_prevState = State.Already;
			Singleton<CommonUIManager>.I.ShowPopup( message.ToString(), () => {
				EnableNGUICollider( true );
			} );
		}, NetworkManager.RequestOptions.NO_ERROR_POPUP );
	}
	
	/// <summary>
	/// Run by Close so typed passwords don't carry over to the next Show; account name, secret
	/// answer and Google selection are left as they are.
	/// </summary>
	private void ClearInputPassword() {
		m_uiInputPassword.value = string.Empty;
		m_uiInputPasswordConfirm.value = string.Empty;
		m_uiInputGooglePassword.value = string.Empty;
		m_uiInputGooglePasswordConfirm.value = string.Empty;
		m_uiInputCurrentPassword.value = string.Empty;
		m_uiInputNewPassword.value = string.Empty;
		m_uiInputNewPasswordConfirm.value = string.Empty;
	}
	
	private void ChangePanel( int beforePanel, int afterPanel ) {
		// Title and buttons are set from m_state at call time, so callers that want them to match
		// the new panel set m_state first.
		SetTopTitleText();
		SetButton();
		StartCoroutine( CoroutineChangePanel( beforePanel, afterPanel ) );
	}
	
	private IEnumerator CoroutineChangePanel( int beforePanel, int afterPanel ) {
		// The 0.4 s wait outlasts the 0.3 s shrink, so the old panel has fully collapsed before it
		// is deactivated.
		iTween.ScaleTo( m_uiPanels[beforePanel].gameObject, iTween.Hash( "scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack ) );
		yield return new WaitForSeconds( 0.4f );
		
		m_uiPanels[beforePanel].gameObject.SetActive( false );
		m_uiPanels[afterPanel].gameObject.SetActive( true );
		// Forced to zero so the new panel always grows from nothing, even when it is the same
		// panel that just shrank.
		m_uiPanels[afterPanel].localScale = Vector3.zero;
		iTween.ScaleTo( m_uiPanels[afterPanel].gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack ) );
	}
	
	public void TouchHandleEvent() {
		HandleTouchEvent();
	}
	
	public void HandleTouchEvent() {
		// A press that hits a button returns at once; the release is handled in a later call using
		// the button that this raycast recorded in hitButton.
		if( Input.GetMouseButtonDown( 0 ) ) {
			Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_cam );
			if( Singleton<ButtonManager>.I.hitButton != null ) {
				return;
			}
		}
		
		if( Input.GetMouseButtonUp( 0 ) ) {
			Button button = Singleton<ButtonManager>.I.hitButton;
			if( button != null ) {
				// Only the part before the first underscore picks the action, so "AccountCasino_1"
				// is handled as AccountCasino.
				string[] btnName = button.btnName.Split( new char[]{'_'} );
				switch( btnName[0] ) {
				case "BtnAccountClose":
					// Close shrinks the panel of the current m_state, so the reset to m_firstState
					// has to come after it, ready for the next Show.
					Close();
					m_state = m_firstState;
					break;
				case "BtnReturn":
					// Leaving the confirm panel also restores m_prevState to m_firstState.
					if( m_state == State.ConfirmPopup ) {
						ChangePanel( (int)State.ConfirmPopup, (int)m_prevState );
						m_state = m_prevState;
						m_prevState = m_firstState;
					} else {
						ChangePanel( (int)m_state, (int)m_prevState );
						m_state = m_prevState;
					}
					// Repeated because ChangePanel ran while m_state still held the old state.
					SetButton();
					break;
				case "AccountConfirm":
					// SetConfirmPopupText and AccountCreate both read this value later.
					m_prevState = m_state;
					SetConfirmPopupText();
					ChangePanel( (int)m_state, (int)State.ConfirmPopup );
					m_state = State.ConfirmPopup;
					break;
				case "AccountCreate":
					// Reached from the confirm panel; m_prevState picks the request, and any other
					// value sends nothing.
					if( m_prevState == State.Casino ) {
						CreateCasinoAccount();
					} else if( m_prevState == State.Google ) {
						CreateGoogleAccount();
					} else if( m_prevState == State.ChangePassword ) {
						ChangePassword();
					}
					break;
				case "AccountCasino":
					// Account choices work only from the Guest panel; m_state is set before
					// ChangePanel so the title and Return button match the form.
					if( m_state == State.Guest ) {
						m_state = State.Casino;
						ChangePanel( (int)State.Guest, (int)State.Casino );
					}
					break;
				case "AccountGoogle":
					if( m_state == State.Guest ) {
						m_state = State.Google;
						ChangePanel( (int)State.Guest, (int)State.Google );
					}
					break;
				case "ChangePassword":
					if( m_state == State.Already ) {
						m_prevState = m_state;
						m_state = State.ChangePassword;
						ChangePanel( (int)State.Already, (int)State.ChangePassword );
					}
					break;
				case "BtnPopupClose":
					// Goes back to m_prevState and leaves m_prevState as it is.
					ChangePanel( (int)m_state, (int)m_prevState );
					m_state = m_prevState;
					break;
				case "BtnFirstPopup":
					// Guarded because the popup object is destroyed after use. The popup plays its
					// animation backwards, loses its collider at once and is destroyed after 1 s.
					// The watched flag keeps it from showing on later Shows, and the panel then
					// opens as Show would.
					if( m_objFirstPopup.gameObject.activeSelf ) {
						Util.PlayBackAnimation( m_objFirstPopup.animation, null );
						Destroy( m_objFirstPopupCollider.gameObject );
						Destroy( m_objFirstPopup.gameObject, 1f );
						Singleton<LocalDataManager>.I.SetWatchedAccountInfoFlag();
						ChangePanel( (int)m_firstState, (int)m_state );
						iTween.ScaleTo( gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack ) );
					}
					break;
				case "BtnAttention":
					// Moves from the attention notice to the account info panel; SetButton runs
					// again for the new state.
					m_state = State.Already;
					ChangePanel( (int)State.Attention, (int)State.Already );
					SetButton();
					break;
				case "BtnConfirmClose":
					// Same return path as BtnReturn from the confirm panel.
					ChangePanel( (int)State.ConfirmPopup, (int)m_prevState );
					m_state = m_prevState;
					m_prevState = m_firstState;
					break;
				}
				return;
			}
		}
	}
	
	public void OnChange() {
		CheckNameLength();
	}
	
	private void CheckNameLength() {
		// UIInput.current is the input whose change is being handled. The text is trimmed, so text
		// of only spaces counts as empty and keeps selectOnTab shown.
		int length = UIInput.current.value.Trim().Length;
		if( length > 0 ) {
			UIInput.current.selectOnTab.SetActive( false );
		} else {
			UIInput.current.selectOnTab.SetActive( true );
		}
	}
	
	/// <summary>
	/// Reads m_prevState, so it has to run after AccountConfirm stores the form being confirmed;
	/// any other state leaves the previous text.
	/// </summary>
	public void SetConfirmPopupText() {
		switch( m_prevState ) {
		case State.Casino:
			m_uiTextConfirmPopupTitle.text = Util.GetString( "ACCOUNT_CONFIRM_TITLE_STATE_CASINO" );
			m_uiTextConfirmPopupInfo.text = m_uiInputAccount.value.Trim();
			break;
		case State.Google:
			m_uiTextConfirmPopupTitle.text = Util.GetString( "ACCOUNT_CONFIRM_TITLE_STATE_GOOGLE" );
			m_uiTextConfirmPopupInfo.text = m_uiPopupListGoogleAccount.value;
			break;
		case State.ChangePassword:
			m_uiTextConfirmPopupTitle.text = string.Empty;
			m_uiTextConfirmPopupInfo.text = Util.GetString( "ACCOUNT_CONFIRM_TITLE_STATE_PASSWORD" );
			break;
		}
	}
	
	public void SetTopTitleText() {
		// Every state except ChangePassword and Already uses the create title.
		switch( m_state ) {
		case State.ChangePassword:
			m_textTopTitle.text = Util.GetString( "ACCOUNT_TOP_TITLE_CHANGE_PASS" );
			break;
		case State.Already:
			m_textTopTitle.text = Util.GetString( "ACCOUNT_TOP_TITLE_ALREADY" );
			break;
		default:
			m_textTopTitle.text = Util.GetString( "ACCOUNT_TOP_TITLE_CREATE" );
			break;
		}
	}
	
	/// <summary>
	/// m_state is still the current panel here, which is why callers reset it only after Close.
	/// Input is blocked, password fields are emptied, the view and current panel shrink to zero,
	/// and the suggest callback fires once and is dropped.
	/// </summary>
	public void Close() {
		if( m_isOpen == false ) {
			return;
		}
		m_isOpen = false;
		SetButton();
		EnableNGUICollider( false );
		ClearInputPassword();
		
		iTween.ScaleTo( m_uiPanels[(int)m_state].gameObject, iTween.Hash( "scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeInBack ) );
		iTween.ScaleTo( gameObject, iTween.Hash( "scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeInBack ) );
		
		if( m_suggestPopupCallback != null ) {
			m_suggestPopupCallback();
			m_suggestPopupCallback = null;
		}
	}
	
	/// <summary>
	/// The Google button is shown when at least one device account is found and hidden when the
	/// native call returns null; a non-null empty list leaves it as it was.
	/// </summary>
	public void GetGoogleAccounts() {
		m_uiPopupListGoogleAccount.items.Clear();
		GoogleAccountsModel accounts = NetworkNative.getGoogleAccounts();
		if( accounts != null ) {
			foreach( GoogleAccountModel account in accounts.googleAccounts ) {
				m_uiPopupListGoogleAccount.items.Add( account.name );
			}
			if( m_uiPopupListGoogleAccount.items.Count != 0 ) {
				m_bottunGoogleAccount.gameObject.SetActive( true );
			}
		} else {
			m_bottunGoogleAccount.gameObject.SetActive( false );
		}
	}
	
	public void SetButton() {
		// The starting panels (Guest, Attention, Already) show Close; the forms and the confirm
		// panel show Return instead.
		switch( m_state ) {
		case State.Already:
		case State.Attention:
		case State.Guest:
			m_btnClose.gameObject.SetActive( true );
			m_btnReturn.gameObject.SetActive( false );
			break;
		default:
			m_btnClose.gameObject.SetActive( false );
			m_btnReturn.gameObject.SetActive( true );
			break;
		}
	}
	
	/// <summary>
	/// Switches every collider in m_NGUIColliders to the requested state, touching only those not
	/// already there.
	/// </summary>
	private void EnableNGUICollider( bool able ) {
		if( able ) {
			foreach( BoxCollider col in m_NGUIColliders ) {
				if( col.enabled == false ) {
					col.enabled = true;
				}
			}
		} else {
			foreach( BoxCollider col in m_NGUIColliders ) {
				if( col.enabled ) {
					col.enabled = false;
				}
			}
		}
	}
}
