/*
 * A popup that sells builder extensions for gold. Show posts to the list endpoint and parses the
 * single offer into m_builderExtension and the labels. It opens only when parsing succeeded;
 * otherwise it shows a limit message and then Close runs. The OK button checks gold and calls
 * OnTouchExtendButton, which posts the purchase and updates gold and user data; OnCompleted then
 * shows a message and refreshes the listener. Init must supply the camera and listener first, and
 * TouchHandleEvent must have stored the menu before a purchase completes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuilderExtensionShopView : PopupAbstract
{
	/// <summary>
	/// 追加数のビルダー情報.
	/// </summary>
	public struct BuilderExtension
	{
		public int builderExtensionId;
		public int cost;
		public int qty;
	}
	
	[SerializeField] private	GameObject	m_bg;
	/// <summary>
	/// タイトルテキスト.
	/// </summary>
	[SerializeField] private	UILabel		m_titleText;

	/// <summary>
	/// インフォメーションテキスト.
	/// </summary>
	[SerializeField] private	UILabel		m_informationText;

	/// <summary>
	/// 所持数テキスト.
	/// </summary>
	[SerializeField] private	UILabel		m_haveCountText;

	/// <summary>
	/// ボタンテキスト.
	/// </summary>
	[SerializeField] private	UILabel		m_buttonText;
	const string ObjName = "BuilderExtensionShop";
	/// <summary>
	/// 要素が設定されたか.
	/// </summary>
	private bool m_isSet;
	
	/// <summary>
	/// 要素追加情報.
	/// </summary>
	private BuilderExtension m_builderExtension;
	
	private Camera m_cam;

	private bool m_CanPurcaseGold;
	private bool m_isOpen;
	public bool OpenCheck{
		get
		{
			return m_isOpen;
		}
	}
	
	private System.Action m_closeCallBack;
	private MenuView m_menu;
	
	public System.Action CloseCallBack {
		set { m_closeCallBack = value; }
	}
	
	/// <summary>
	/// Set while a purchase request is in flight so that repeated OK presses do not post twice;
	/// ClearObjects and OnCompleted clear it.
	/// </summary>
	private bool isBuying;
	
	private MenuViewListener m_listener;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="cam">カメラ.</param>
	public void Init(Camera cam, MenuViewListener listener) 
	{
		m_cam = cam;
		m_listener = listener;
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public void Clean()
	{
		ClearObjects();
	}

	/// <summary>
	/// ゲームシーンのパーツを削除.
	/// </summary>
	private void ClearObjects()
	{
		isBuying = false;
	}
	
	
	/// <summary>
	/// 表示する.
	/// </summary>
	/// <param name="closeCallBack">手前のpopupを閉じるとき.</param>
	public void Show(System.Action closeCallBack = null)
	{
		if (isOpen) {
			return;
		}
		// m_isOpen is set before the list request returns, so OpenCheck reports true while loading
		// and during the limit message, until Close resets it.
		m_isOpen = true;
		ClearObjects();
		m_closeCallBack = closeCallBack;
		
		Singleton<NetworkManager>.I.Post(
			"/ajax/builderextension/list",
			null,
			null,
			(Dictionary<string,object> dic) =>
			{
				ConvertToBuilderExtensionList(dic);
				
				// m_isSet stays false when the response lacks a builderExtension dictionary; that
				// case shows BUILDER_EXTENSION_LIMIT and then closes.
				if(m_isSet)
				{
					base.Open();
				}
				else
				{
					Singleton<CommonUIManager>.I.ShowPopup(
						Util.GetString("BUILDER_EXTENSION_LIMIT"),
						() => 
						{
							Close();
						}
					);
				}
				
			}
		);
	}
	private void ConvertToBuilderExtensionList(Dictionary<string,object> res)
	{
		// m_isSet is cleared first, so a missing entry, or an int.Parse that throws on non-numeric
		// text, leaves the offer marked as not set.
		m_isSet = false;
		
		
		// The indexer throws if the key is absent; "as" gives null when the value is not a
		// dictionary.
		Dictionary<string, object>builderExtensionDic = res["builderExtension"] as Dictionary<string, object>;	
		
		if(builderExtensionDic == null) return;
		BuilderExtension info = new BuilderExtension();
		info.builderExtensionId = int.Parse(builderExtensionDic["id"].ToString());
		int cost = int.Parse(builderExtensionDic["cost"].ToString());
		info.cost = cost;
		info.qty = int.Parse(builderExtensionDic["qty"].ToString());
		m_builderExtension = info;
		
		
	    m_titleText.text = Util.GetString("BUILDER_EXTENSION_TITLE");
	    m_informationText.text = string.Format( Util.GetString("BUILDER_EXTENSION_INFORMATION") , info.cost ,info.qty);
	    m_haveCountText.text = Singleton<ServerDataManager>.I.user.builder.ToString();
	    m_buttonText.text = info.cost.ToString();
	    // The price turns red when current gold is below cost and white otherwise. The colour is
	    // set once when the offer loads and does not follow later gold changes.
	    m_buttonText.color = Singleton<CasinoApp>.I.gold >= cost ? Color.white : Color.red;
		
		m_isSet = true;
	}

	
	/// <summary>
	/// ビルダー追加完了.
	/// </summary>
	public void OnCompleted(int builderExtensionId)
	{
		isBuying = false;
		
		
		string mes = string.Format(Util.GetString("BUILDER_EXTENSION_COMPLETE"),m_builderExtension.qty);
		// The message's callback tells the stored menu to hide its popup, then runs the close
		// callback given to Show.
		Singleton<CommonUIManager>.I.ShowPopup( mes ,() => 
		{
			
			m_menu.OnHidePopup();
			
			if (m_closeCallBack != null) 
			{
				m_closeCallBack();
			}
			
		});
		
		// Runs at once, not after the message is dismissed.
		m_listener.UpdateUserStatus();
	}
	
	public void TouchHandleEvent(MenuView menu)
	{
		// OnCompleted's callback needs this menu.
		m_menu = menu;
		HandleTouchEvent();
	}
	
	/// <summary>
	/// タッチ処理.
	/// </summary>
	public override bool HandleTouchEvent()
	{

		// ウェブビューを開いているときはそちらへ
		if (WebViewPopup.isOpen) 
		{
			// While a web view is open, only the web view gets touches.
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return false;
		}
		
		// 背景
		if( base.HandleTouchEvent() )
		{
			// A touch the base handler claims closes the popup and consumes the touch.
			Close();
			return true;
		}
		
		// Touch判定.
		if( Input.GetMouseButtonDown(0) )
		{
	        if( Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam) != null )
			{
			
			}
		}
	    if(Input.GetMouseButtonUp(0))
	    {
	        Button hitButton = Singleton<ButtonManager>.I.hitButton;
	        if( hitButton != null)
			{
		        string[] command = hitButton.btnName.Split('_');
		        switch(command[0])
				{
		        case "BtnClose":
					Close();

		            break;
				case "BtnOK":
					
					// Gold is checked again at press time. If it is short, a prompt offers to
					// close and open the diamond shop; that path casts the listener to
					// ResortController, so the listener must be one.
					if (Singleton<CasinoApp>.I.gold >= m_builderExtension.cost) {
						OnTouchExtendButton();
					} else {
						Singleton<CommonUIManager>.I.ShowTextButtonPopup
							(Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"), Util.GetString("GO_TO_SHOP_BUTTON_TEXT"),
							() => {
								Close();
								((ResortController)m_listener).menu.OpenDiaShop();
							}, null);
					}
					break;
		            
				// These button names open help pages in the web view, by path.
				case "paymentlaw":
					Singleton<WebViewPopup>.I.Open( "/help/paymentlaw",
					Util.GetString( "PAYMENTLAW_POPUP_TITLE" ));
		            break;
				case "commercialtransactions":
					Singleton<WebViewPopup>.I.Open( "/help/commercialtransactions",
					Util.GetString( "COMMERCIALTRANSACTIONS_POPUP_TITLE" ));
		            break;
				case "goldtos":
					Singleton<WebViewPopup>.I.Open( "/help/goldtos",
					Util.GetString( "GOLDTOS_POPUP_TITLE" ));
		            break;
		            
		        }
				// Returns false even after a button was handled.
				return false;
			}
	    }
		return false;
	}
	
	
	
	public void OnTouchExtendButton()
	{
		//二重に通信が行われないように制御する
		if(isBuying) return;

		// A purchase needs a parsed offer; without one the press is ignored.
		if( !m_isSet ) return;
		
		isBuying = true;
		
		Singleton<NetworkManager>.I.Post(
			"/ajax/builderextension/create", 
			new string[] {
				"extensionId", m_builderExtension.builderExtensionId.ToString()
			},
			null,
			(Dictionary<string,object> dic) =>
			{
				// Gold is taken from the response, then user data is parsed; only then do
				// OnCompleted and Close run.
				Singleton<CasinoApp>.I.SetGold(Util.ParseInt(dic, "gold"));
				Singleton<ServerDataManager>.I.ParseUser(dic);
				OnCompleted(m_builderExtension.builderExtensionId);
				Close();
			}
		);
	}
	
	// ポップアップを閉じる.
	public override bool Close()
	{
		// Notifies the listener, ignores base.Close's result and always returns true.
		m_listener.OnHidePopup();
		base.Close();
		m_isOpen = false;
		return true;
	}
}
