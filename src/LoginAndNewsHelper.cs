/*
 * Runs the checks that follow login and manages the popups they raise. CheckUserAgeUpdate and
 * CheckLoginBonus each return early unless the user has the tutorial's end id and IsLoginCheck
 * passes. Otherwise they post to the server. The age response updates the local age and community
 * flags. The bonus response records the next check time, notes whether to suggest an account, and
 * creates the login bonus popup. That note is read later by ShowSuggestAccountPopup. Both popups
 * are loaded from prefabs on first property access and cached in fields, and the touch handlers
 * forward input to them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LoginAndNewsHelper
{
	Transform m_trans2d;
	Transform m_trans2dNGUI;
	LoginBonusGetPopup m_loginBonusGetPopup;
	bool m_isShowAccountPopup;
	SuggestAccountPopup m_suggestAccountPopup;

	public LoginAndNewsHelper(Transform trans2d, Transform trans2dNGUI) {
		this.m_trans2d = trans2d;
		this.m_trans2dNGUI = trans2dNGUI;
	}
	/// <summary>
	/// On first access, loads the prefab under the 2D root at a z offset of -200 (Vector3.back *
	/// 200f), resets its scale and caches it. Later reads return the cached instance.
	/// </summary>
	public LoginBonusGetPopup loginBonusGetPopup{get{
		if(m_loginBonusGetPopup != null) {
			return m_loginBonusGetPopup;
		} else {
			Util.GetResourceObject(ref m_loginBonusGetPopup,
			                       "prefabs/View/Resort/LoginBonusGetPopup",
			                       m_trans2d, Vector3.back * 200f);

			m_loginBonusGetPopup.transform.localScale = Vector3.one;
			return m_loginBonusGetPopup;
		}
	}}
	/// <summary>
	/// Reads the field rather than the property, so asking whether the popup is open never loads
	/// it.
	/// </summary>
	public bool IsOpenLoginBonusGetPopup()
	{
		if( m_loginBonusGetPopup == null ){return false;}
		return m_loginBonusGetPopup.isOpen;
	}
	public void DestroyLoginBonusGetPopup(float t=0)
	{
		Util.DestroyResourceObject(ref m_loginBonusGetPopup, t);
	}

	public void CheckUserAgeUpdate() {
		if (! Singleton<ServerDataManager>.I.ExistUserTutorial( (int)(Singleton<TutorialManager>.I.GetEndTutorialId()) )
			|| ! Singleton<ServerDataManager>.I.IsLoginCheck() ){
				return;
		}
		
		// 年齢データ更新チェック
		if (! Singleton<LocalDataManager>.I.IsAnswerdAgeCheck()) {
			// リセット後だがまだ年齢確認していない。
			return;
		}

		// The reply must hold a userAge dictionary. A null birthday sets the NG age flag and ends
		// the check.
		Singleton<NetworkManager>.I.Post("/ajax/userage/my", null, null, delegate(Dictionary<string, object> dic){

			var userAge = dic["userAge"] as Dictionary<string, object>;
			System.String birthday = null;
			if (userAge["birthday"] != null) {
				birthday = Convert.ToString (userAge["birthday"]);
			}
			if (birthday == null) {
				Singleton<LocalDataManager>.I.SetAnswerdAgeCheckNGFlag();
				// 追加権利なし
				return;

			}
		//	これからだが年齢確認データあり。

			// 追加判定していく
			var ageLimit = dic["ageLimit"] as Dictionary<string, object>;
			System.String community = null;
			// The value is turned into a string and parsed with Boolean.Parse. "True" and "false"
			// both work, but any other text throws.
			community = Convert.ToString(ageLimit["community"]);
			
			if(! System.Boolean.Parse(community)) {
				// 加えられない。過去にコミュニティ許可したかもしれないので削除しておく
				if (Singleton<LocalDataManager>.I.IsPassedCommunityCheck()) {
					Singleton<LocalDataManager>.I.SetPassedCommunityCheckNGFlag();
				}
				return;
			}
			//	場に加える権利あり
			if (! Singleton<LocalDataManager>.I.IsPassedCommunityCheck()) {
				// 加えられる
				Singleton<LocalDataManager>.I.SetPassedCommunityCheckOKFlag();
			}
		
		}, null, NetworkManager.RequestOptions.NONE, 1);
	}

	/// <summary>
	/// onComplete runs directly when the early checks fail or the reply has no presents. Otherwise
	/// it is handed to LoginBonusGetPopup.Create, and onLoginBonus runs right after the popup is
	/// created.
	/// </summary>
	public void CheckLoginBonus(Action onComplete, Action onLoginBonus, 
	                            UserPresentListView userPresentListView, GameInformationView gameInformationView) 
	{
		if (! Singleton<ServerDataManager>.I.ExistUserTutorial( (int)(Singleton<TutorialManager>.I.GetEndTutorialId()) )
			|| ! Singleton<ServerDataManager>.I.IsLoginCheck()) {
			onComplete();
			return;
		}

		Singleton<NetworkManager>.I.Post(
			"/ajax/user/getloginbonus", null, null,
			delegate(Dictionary<string, object> res) 
			{
				//次のログインチェック時間
				if (res.ContainsKey("nextLoginCheckAt"))
				{
					int nextHours = Util.ParseInt(res, "nextLoginCheckAt", 0);
					Singleton<ServerDataManager>.I.UpdateNextLoginCheck(nextHours);
				}

				// アカウントサジェスト有無
				if( res.ContainsKey("showAccountPopup")) {
					// Only the presence of the key matters; its value is ignored. The flag stays
					// set until one of the suggest popup's callbacks clears it.
					this.m_isShowAccountPopup = true;
				}

				//プレゼントがない場合は戻る
				if (!res.ContainsKey("presents"))
				{
					onComplete();
					return;
				}

				List<UserPresent> presents = Singleton<ServerDataManager>.I.ParseUserPresent(res);
				// Rarity is likewise signalled by the key's presence alone.
				bool isRare = res.ContainsKey("isRare");
				if (userPresentListView != null)
				{
					userPresentListView.Close();
				}
				//ログイン日数
				int loginCount = Util.ParseInt(res, "loginCount", 0);
				List<long> showIds = Util.ParseListLong(res, "showIds");

				List<Dictionary<string, object>> bundleIds = 
					Util.ParseListDictionary(res, "bundleIds");
				List<Dictionary<string, object>> texts = 
					Util.ParseListDictionary(res, "texts");
				LoginBonusGetPopup.Create(this, presents, onComplete, loginCount, isRare, 
				                          showIds, bundleIds, texts);
				onLoginBonus();
	
				//ニュース情報があれば更新
				if (res.ContainsKey("gameTextInfoes"))
				{
					// News entries are passed on as the raw object list.
					var list = res["gameTextInfoes"] as List<object>;
					gameInformationView.AddGameTextInfoList(list);
				}
			}, null, NetworkManager.RequestOptions.NONE, 1);
	}

	/// <summary>
	/// Does nothing unless an earlier login bonus reply asked for an account suggestion. onEntry
	/// receives the code that shows the popup and decides when to run it. The first popup callback
	/// opens account creation and the second handles dismissal. Both clear the flag, so each
	/// flagged reply yields one suggestion.
	/// </summary>
	public void ShowSuggestAccountPopup(Action<Action> onEntry, Action onDiactiveDoF, Camera cam2dNGUI
	                                    , MenuView menu, MenuViewListener listener
	                                    ) 
	{
		if( this.m_isShowAccountPopup) {
			onEntry(delegate() {
				suggestAccountPopup.Init(cam2dNGUI,
				                         delegate() {
					menu.TouchHandleEvent(listener);
					menu.OpenCreateAccount(delegate() {
						onDiactiveDoF();
					});
					m_isShowAccountPopup = false;
				}, delegate() {
					m_isShowAccountPopup = false;
				});
				suggestAccountPopup.Open();
			});
		}
	}

	
	/// <summary>
	/// On first access, loads the prefab under the NGUI root, sets unit scale and local origin, and
	/// caches it.
	/// </summary>
	public SuggestAccountPopup suggestAccountPopup{
		get{
			
			if(m_suggestAccountPopup != null){
				return m_suggestAccountPopup;
			}
			else{
				Util.GetResourceObject(ref m_suggestAccountPopup, "Prefabs/View/Resort/SuggestAccountPopup", m_trans2dNGUI, Vector3.zero);
				m_suggestAccountPopup.transform.localScale = Vector3.one;
				m_suggestAccountPopup.transform.localPosition = Vector3.zero;
				return m_suggestAccountPopup;
			}
		}
	}

	/// <summary>
	/// Reading the property loads the popup on the first call, even if no suggestion was ever
	/// shown. Returns true only when an open popup took the touch.
	/// </summary>
	public bool SuggestAccountPopupHandleTouchEvent () 
	{
		if( suggestAccountPopup != null ) {
			if( suggestAccountPopup.isOpen ) {
				suggestAccountPopup.HandleTouchEvent();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Forwards the touch only if the popup already exists. If the touch leaves it closed, the
	/// popup is destroyed after 0.5 s and true is returned. A touch that leaves it open returns
	/// false.
	/// </summary>
	public bool LoginBonusGetPopupHandleTouchEvent(ResortControllerAbstruct resort = null) 
	{
		if (m_loginBonusGetPopup != null) {
			loginBonusGetPopup.HandleTouchEvent(resort);
			if (! loginBonusGetPopup.isOpen)
			{
				DestroyLoginBonusGetPopup(0.5f);
				return true;
			}
		}
		return false;
	}
}
