/*
 * Keeps a native web view inside a framed, animated panel that persists across scene loads. Open
 * joins the base URL and a path, adds a timestamp parameter, creates the web view on demand and
 * chains callbacks. It fades and slides the panel in, and loads the page only when the slide
 * finishes. Close destroys the web view, hides the panel after its fade, runs the close callback
 * and clears the callback chain. SetMargins turns layout units based on a 640-unit height into
 * pixel margins for the native view.
 */
using UnityEngine;
using System;
using Casino.Common;

public class WebViewManager : Singleton<WebViewManager>
{
	WebViewObject mWebView;

	[SerializeField] Camera m_camera = null;
	[SerializeField] private GameObject webViewBg;
	[SerializeField] private GameObject webViewFrame;
	[SerializeField] private TextMesh m_title;
	[SerializeField] private GameObject webViewCloseBtn;
	private System.Action m_CloseCallback;
	private SlideListItemBaseNonCollider m_FadeItem;
	private SlideListItemBaseNonCollider m_SlideItem;
	
	// BaseURL
	[SerializeField] string m_urlBase = null;
	
	private System.Action<string> mCallback;
	private int frameMarginTop = 80;
	private int frameMarginBottom = 50;
	private int frameMarginLeft = 18;
	private int frameMarginRight = 18;
	
	public void SetUrlBase(string urlBase)
	{
		m_urlBase = urlBase;
	}
	
	protected void Awake()
	{
		// Keeps this manager and its web view child alive across scene changes.
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void Open(string url, System.Action<string> callback, bool visibility = false, System.Action closeCallback = null)
	{
		// Request URL Create
		string requestUrl = m_urlBase + url;
		
		// Plain concatenation, so any slash between base and path has to be in one of the two
		// strings.
		OpenInternal(requestUrl, callback, visibility, closeCallback);
	}

	private void OpenInternal(string requestUrl, System.Action<string> callback, bool visibility = false, System.Action closeCallback = null)
	{
		m_CloseCallback = closeCallback;

		// タイムスタンプを付与する
		double timestamp = (DateTime.Now - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		
		// Appends the timestamp as a new query parameter: "/a?x=1" becomes "/a?x=1&t=…", and "/a"
		// becomes "/a?t=…".
		if (requestUrl.IndexOf ("?") != -1)
		{
			requestUrl += "&t=" + timestamp;
		} else {
			requestUrl += "?t=" + timestamp;
		}
		
		// パネル、オブジェクト生成
		if (mWebView == null)
		{
			// Created once and parented here, so it follows the manager's lifetime.
			mWebView = new GameObject ("WebViewObject").AddComponent<WebViewObject> ();
			mWebView.transform.parent = transform;
		}
		
		// パネル初期化
		if (mCallback == null)
		{
			// DefaultCallback heads the chain, and each Open adds its callback with +=. Only Close
			// resets the chain, so two Opens without a Close make both callbacks fire.
			mCallback = DefaultCallback;
		}
		if (callback != null) 
		{
			mCallback += callback;
		}
		mWebView.Init (mCallback);
		
		//初期ボーダーサイズをセットしないと透明の箇所を認識できない
		SetMargins(60, 10, 60, 10);
		
		// 有効化
		gameObject.SetActive(true);
		webViewFrame.SetActive(true);
		
		// The fade starts from the alpha of its sprite border colour.
		m_FadeItem = gameObject.transform.FindChild("Fade").GetComponent<SlideListItemBaseNonCollider>();
		if ( m_FadeItem )
		{
			var fadebg = m_FadeItem.GetComponent<exSpriteBorder>();
			if ( fadebg )
			{
				var fadecolor = fadebg.color;
				m_FadeItem.Init(null, m_FadeItem.transform.localPosition, 1, false, false, fadecolor.a);
				m_FadeItem.Show(true);
			}
		}

		m_SlideItem = webViewFrame.transform.GetComponent<SlideListItemBaseNonCollider>();
		if ( m_SlideItem )
		{
			m_SlideItem.Init(null, m_SlideItem.transform.localPosition, 1, false, true, 1f);
			// Loading and visibility happen only in the slide-in completion, so the page appears
			// once the panel is in place.
			m_SlideItem.Show(true, () =>
			{
				mWebView.LoadURL (requestUrl);
				mWebView.SetVisibility(visibility);
			});
		}
	}
	
	// デフォルトのcallback
	private void DefaultCallback(string msg)
	{
		if (msg.StartsWith ("mailto:")) {
		}
		if (msg.StartsWith ("browser:")) {
		}
		if (msg.StartsWith ("restorePurchasedItem:")) {
		}
		if (msg.StartsWith ("unity:click")) {
		}
		if (msg.StartsWith ("clipboard:")) {
		}
		if (msg.StartsWith ("goto:")) {
		}

		string defaultShareFB = "合体RPG『魔女のニーナとツチクレの戦士』を一緒に楽しもう! ゲームをスタートして[ステイタス]>[フレンド]>[フレンドを検索]からフレンドIDを入力して、友達をフォローするとボーナスをゲットできるよ！";
		string idStr = "\nフレンドID:";
		string urlStr = "\nhttp://game.example/";
		if (msg.StartsWith ("mail:")) {
		}
		if (msg.StartsWith ("line:")) {
		}
		if (msg.StartsWith ("twitter:")) {
		}

		// Every message ends with Close. Because DefaultCallback is first in the chain, this runs
		// before any callback added by Open.
		Close ();
	}

	// 閉じる
	public void Close()
	{
		// The web view goes at once, while the panel is deactivated only after the fade-out
		// completes.
		DestroyWebview ();
		if ( m_FadeItem )
		{
			m_FadeItem.Hide(true, () =>
			{
				gameObject.SetActive (false);
				webViewFrame.SetActive (false);
			});
		}
		else
		{
			gameObject.SetActive (false);
			webViewFrame.SetActive (false);
		}

		if ( m_SlideItem )
		{
			m_SlideItem.Hide(true);
		}

		// The close callback runs right away, without waiting for the fade.
		if (null != m_CloseCallback)
		{
			m_CloseCallback();
		}

		// Clearing the chain makes the next Open start again from DefaultCallback alone.
		mCallback = null;
	}

	// WebViewの破棄
	private void DestroyWebview(){
		if (this.mWebView != null) {
			mWebView.SetVisibility (false);
			UnityEngine.Object.Destroy(this.mWebView);
			UnityEngine.Object.Destroy(this.mWebView.gameObject);
			// Nulling the field makes IsOpened report false and lets Open create a new view.
			this.mWebView = null;
		}
	}

	// 開閉フラグ
	public bool IsOpened 
	{
		get { return this.mWebView != null; }
	}
	
	// 位置調整
	public void SetMargins(int left, int top, int right, int bottom)
	{
		if (mWebView != null)
		{
			// 高さ640px基準での画面幅を求める
			float aspect = (float)Screen.width / Screen.height;
			// Screen width in 640-high units. At 1920×1080, aspect 1.777… gives 1137.
			int baseWidth = (int)(640f * aspect);

			exSpriteBorder border = webViewFrame.GetComponent<exSpriteBorder>();

			border.renderCamera = m_camera;
			
			// 640px基準に合わせ込み
			border.width = baseWidth - left - right;
			// With Open's margins (60, 10, 60, 10) the frame is 1137-120 = 1017 wide and 620 high.
			border.height = 640 - top - bottom;

			// 位置を調整
			Vector3 position = new Vector3(webViewFrame.transform.localPosition.x, 0, webViewFrame.transform.localPosition.z);
			
			webViewFrame.transform.localPosition = position;
			
			float widthRatio = (float)Screen.width / baseWidth;
			float heightRatio = Screen.height / 640f;
			
			// Scales back to pixels with the fixed frame insets added: (60+18)·1920/1137 ≈ 131.7 →
			// 131 and (10+80)·1.6875 ≈ 151.9 → 151. Casting to int truncates.
			int l = (int)((left + frameMarginLeft) * widthRatio);
			int t = (int)((top + frameMarginTop) * heightRatio);
			int r = (int)((right + frameMarginRight) * widthRatio);
			int b = (int)((bottom + frameMarginBottom) * heightRatio);
			
			mWebView.SetMargins(l, t, r, b);
			
			// Puts the close button 35 units in from the frame's left edge: a width of 1017 gives
			// x = -473.5.
			webViewCloseBtn.transform.localPosition = new Vector3(35f - border.width * 0.5f, webViewCloseBtn.transform.localPosition.y, webViewCloseBtn.transform.localPosition.z);
		}
	}

	public void SetTitle(string title)
	{
		m_title.text = title;
	}

	// 可視化
	public void SetVisibility(bool v)
	{
		if (mWebView != null)
		{
			mWebView.SetVisibility(v);
		}
	}
	
	// jsを実行する
	public void EvaluateJS(string js)
	{
		if (mWebView != null) 
		{
			mWebView.EvaluateJS(js);
		}
	}

	public void HandleTouchEvent()
	{
		if (Input.GetMouseButtonUp(0))
		{
			// Raycasts only on release, and only the button named "BtnWebViewClose" has an effect.
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
			
			var hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				switch (hitButton.btnName)
				{
				case "BtnWebViewClose":
					Close();
					break;
				}
			}
		}
	}
}
