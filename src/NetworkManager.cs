/*
 * Queues HTTP requests and sends them through HttpAuth's Get or Post, then routes each response to
 * callbacks, popups or screen switches based on its error fields. Get and Post build a Request,
 * and Exec enqueues it. sendRequest is called from Exec and every LateUpdate, and it starts the
 * next queued request only while fewer than ExecRequestCount requests are in flight in
 * m_execRequests. Unreachable-network and timeout failures add RetryInfo entries, which Update
 * shows as popups. Fatal errors run coroutines that disable pending callbacks, wait for open
 * popups, stop asset loading and reset app state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ネットワークマネージャー
/// サーバー通信を一元管理する用
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>
	/// This signature matches HttpAuth.I.Get and HttpAuth.I.Post, which the Request constructor
	/// stores.
	/// </summary>
	public delegate void HttpRequestDelegate(string url, string[] postData, HTTPProgressCallback progressCallback, HttpAuthSuccessCallback successCallback, HTTPFailedCallback failedCallback, bool noErrorPopup, float showConnectionTime);
	public delegate void FailedCallback(string errorMessage, Dictionary<string, object> obj);

	/// <summary>
	/// These are bit flags combined with |, and IsAvailableOption tests for any shared bit. Of
	/// these flags, this class reads NO_ERROR_POPUP and RESPONSE_CALLBACK_FORCE.
	/// </summary>
	public enum RequestOptions
	{
		NONE							=     0,		// フラグなし
		NO_ERROR_POPUP					= 1 << 0,		// 通信エラーポップアップを表示しない
		RESPONSE_CALLBACK_FORCE			= 1 << 1,		// 成功時、失敗時を、かならずコールバック
		BACKGROUND						= 1 << 2,		// バックグラウンドでの通信通知非対応
		NO_RETRY						= 1 << 3,
		NO_SAFETY						= 1 << 4,
		REQUEST_PASS					= 1 << 5,
		NO_BREAK_NETWORK				= 1 << 6,
		KeepResult						= 1 << 7,

		DEFAULT = NONE
	}

	/// <summary>
	/// リクエスト
	/// </summary>
	[System.Serializable]
	public class Request
	{
		/// <summary>
		/// 通信種別
		/// </summary>
		public enum Method
		{
			Get,
			Post
		}
		private Method m_method;
		private HttpRequestDelegate m_httpRequestDelegate;
		[SerializeField]
		private string m_url;
		[SerializeField]
		private string[] m_postData;
		private HTTPProgressCallback m_progressCallback;
		private HttpAuthSuccessCallback m_successCallback;
		private FailedCallback m_failedCallback;
		[SerializeField]
		private bool m_responseCallbackEnabled;
		[SerializeField]
		private RequestOptions m_requestOptions;
		private float m_showConnectionTime;

		public Request(Method method, string url, string[] postData, HTTPProgressCallback progressCallback, HttpAuthSuccessCallback successCallback, FailedCallback failedCallback = null, RequestOptions options = RequestOptions.DEFAULT, float showConnectionTime = 1.0f)
		{
			// The later assignment from the httpRequestDelegate property reads this same field
			// back, so the delegate chosen here is the one kept.
			switch (method)
			{
			case Method.Get:
				m_httpRequestDelegate = HttpAuth.I.Get;
				break;
			case Method.Post:
				m_httpRequestDelegate = HttpAuth.I.Post;
				break;
			default:
				// A Method value outside the enum returns before any field is set, leaving url,
				// callbacks and options at their defaults.
				return;
			}
			m_method = method;
			m_httpRequestDelegate = httpRequestDelegate;
			m_url = url;
			m_postData = postData;
			m_progressCallback = progressCallback;
			m_successCallback = successCallback;
			m_failedCallback = failedCallback;
			// Callbacks start enabled, and only DisableResponseCallback turns them off.
			m_responseCallbackEnabled = true;
			m_requestOptions = options;
			m_showConnectionTime = showConnectionTime;
		}
		public Method method { get { return m_method; } }
		public HttpRequestDelegate httpRequestDelegate { get { return m_httpRequestDelegate; } }
		public string url { get { return m_url; } }
		public string[] postData { get { return m_postData; } }
		public HTTPProgressCallback progressCallback { get { return m_progressCallback; } }
		public HttpAuthSuccessCallback successCallback { get { return m_successCallback; } }
		public void ExecSuccessCallback(Dictionary<string, object> obj)
		{
			if (m_successCallback == null)
			{
				return;
			}
			// The callback runs if callbacks are still enabled or the request carries
			// RESPONSE_CALLBACK_FORCE. After DisableResponseCallbacks, only forced requests still
			// hear back.
			if (IsAvailableOption(RequestOptions.RESPONSE_CALLBACK_FORCE) ||
			    m_responseCallbackEnabled)
			{
				m_successCallback(obj);
			}
		}
		public FailedCallback failedCallback { get { return m_failedCallback; } }
		public void ExecFailedCallback(string errorMessage, Dictionary<string, object> obj)
		{
			if (m_failedCallback == null)
			{
				return;
			}
			if (IsAvailableOption(RequestOptions.RESPONSE_CALLBACK_FORCE) ||
			    m_responseCallbackEnabled)
			{
				m_failedCallback(errorMessage, obj);
			}
		}
		[SerializeField]
		public bool noErrorPopup { get { return IsAvailableOption(RequestOptions.NO_ERROR_POPUP); } }
		public void DisableResponseCallback()
		{
			m_responseCallbackEnabled = false;
		}
		public RequestOptions requestOptions { get { return m_requestOptions; } }
		public bool IsAvailableOption(RequestOptions option)
		{
			// Example: options NO_ERROR_POPUP|NO_RETRY gives 1|8 = 9. NO_ERROR_POPUP gives 9&1 =
			// 1, which is true, and RESPONSE_CALLBACK_FORCE gives 9&2 = 0, which is false.
			return ((option & m_requestOptions) != RequestOptions.NONE);
		}
		public float showConnectionTime { get { return m_showConnectionTime; } }
	}

	//	リクエスト
	[SerializeField]
	private Queue<Request> m_requests = new Queue<Request>();
	//	実行中リクエスト
	private List<Request> m_execRequests = new List<Request>();

	//	同時実行数
	private int ExecRequestCount = 1;
	//	リトライまで待つ秒数
	private float m_retryWaitTime = 2;
	//	リトライ情報
	[SerializeField]
	private List<RetryInfo> m_retryInfos = new List<RetryInfo>();
	//	新バージョンアプリあり？
	private bool m_showNewVersionPopup;

	/// <summary>
	/// リトライ情報
	/// </summary>
	[System.Serializable]
	private class RetryInfo
	{
		/// <summary>
		/// Each entry pairs a popup message with the action to run if the user retries.
		/// </summary>
		[SerializeField]
		private string m_errorText;
		private System.Action m_retryAction;

		public RetryInfo(string errorText, System.Action retryAction)
		{
			this.m_errorText = errorText;
			this.m_retryAction = retryAction;
		}
		public string errorText { get { return m_errorText; } }
		public System.Action retryAction { get { return m_retryAction; } }
	}

	/// <summary>
	/// 全リクエストのレスポンスコールバックを無効にする
	/// </summary>
	public void DisableResponseCallbacks()
	{
		// This affects only requests that exist now, both queued and in flight; requests created
		// afterwards start enabled.
		foreach (Request request in m_requests)
		{
			request.DisableResponseCallback();
		}
		foreach (Request request in m_execRequests)
		{
			request.DisableResponseCallback();
		}
	}

	/// <summary>
	/// リクエストを実行
	/// </summary>
	public void Exec(Request request, bool force = false)
	{
		// A forced request skips the queue and the concurrency limit and is sent immediately.
		if (!force)
		{
			m_requests.Enqueue(request);
			// The request may start now, or wait for a later LateUpdate if the in-flight limit is
			// reached.
			sendRequest();
		}
		else
		{
			sendRequestFunc(request);
		}
	}

	/// <summary>
	/// http成功時のパース
	/// </summary>
	/// <param name="dic"></param>
	private void ParseHttpSuccessResponse(Request request, Dictionary<string, object> dic)
	{
		//	エラーがあった場合はエラー時コールバック
		if (ParseError(request, dic, false))
		{
			// ParseError has already run the failed callback, so the success callback is skipped.
			return;
		}
		//	通常処理
		request.ExecSuccessCallback(dic);
	}

	/// <summary>
	/// エラーの確認
	/// </summary>
	/// <param name="dic"></param>
	private bool ParseError(Request request, Dictionary<string, object> dic, bool notice)
	{
		//	エラー時の処理
		//	エラーがある場合は、エラーポップアップを表示
		if (dic.ContainsKey("error"))
		{
			// The as cast yields null for a non-string value, and that null leads to the generic
			// ERR_SERVER branch below.
			string errorText = dic["error"] as string;
			// The failed callback runs before any popup, whether or not popups are suppressed.
			request.ExecFailedCallback(errorText, dic);
			if (!request.noErrorPopup)
			{
				if (!string.IsNullOrEmpty(errorText))
				{
					// When notice is true (ERR_APP_NOTICE), closing the popup ends there.
					// Otherwise it chains into the ERR_SERVER popup, which leads to the full reset
					// in OccurError.
					CommonUIManager.I.ShowPopup(errorText, delegate() {
						if (!notice)
						{
							ShowErrorPopup(NetworkErrorCode.ERR_SERVER);
						}
					});
					return true;
				}
				else if (!notice)
				{
					ShowErrorPopup(NetworkErrorCode.ERR_SERVER);
				}
			}
			// Any error key counts as an error, even when no popup was shown.
			return true;
		}

		return false;
	}

	/// <summary>
	/// エラーでオンラインカジノを終了
	/// </summary>
	/// <param name="request"></param>
	/// <param name="dic"></param>
	private void ParseErrorSwitchOnlineCasino(Request request, Dictionary<string, object> dic)
	{
		if (dic.ContainsKey("error"))
		{
			var errorText = dic["error"] as string;
			if (!string.IsNullOrEmpty(errorText))
			{
				// With message text, the switch waits until the popup closes; with no text or no
				// error key, it happens immediately.
				CommonUIManager.I.ShowPopup(errorText, delegate() {
					OnlineCasinoControllerAbstract.SwitchCasinoController(null);
				});
				return;
			}
		}
		OnlineCasinoControllerAbstract.SwitchCasinoController(null);
	}

	/// <summary>
	/// エラーでタイトルへ遷移
	/// </summary>
	/// <param name="request"></param>
	/// <param name="dic"></param>
	private void ParseErrorSwitchTitle(Request request, Dictionary<string, object> dic)
	{
		if (dic.ContainsKey("error"))
		{
			var errorText = dic["error"] as string;
			if (!string.IsNullOrEmpty(errorText))
			{
				// Same pattern as the casino case, but it switches to the Title controller.
				CommonUIManager.I.ShowPopup(errorText, delegate() {
					CasinoApp.I.SwitchController(ControllerName.Title);
				});
				return;
			}
		}
		CasinoApp.I.SwitchController(ControllerName.Title);
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		// Retry popups wait while any other popup is open, and at most one entry is taken per
		// frame.
		if (CommonUIManager.I.IsActive())
		{
			return;
		}
		//	リトライ情報の取得
		if (m_retryInfos.Count > 0)
		{
			var retryInfo = m_retryInfos[0];
			// The entry is removed before the popup shows, so later frames do not show it again.
			m_retryInfos.RemoveAt(0);
			CommonUIManager.I.ShowPopup(retryInfo.errorText, delegate() {
				if (retryInfo.retryAction != null)
				{
					// Confirming the first popup retries it and every other pending entry
					// together, then clears the list, so the other queued messages are never
					// shown.
					StartCoroutine(StartRetryAction(retryInfo.retryAction));
					foreach (var info in m_retryInfos)
					{
						StartCoroutine(StartRetryAction(info.retryAction));
					}
					m_retryInfos.Clear();
				}
			});
		}
	}

	/// <summary>
	/// リクエストを送信する
	/// </summary>
	private void sendRequestFunc(Request request)
	{
		// The request is counted in flight before the reachability check, and every exit path
		// below removes it again.
		m_execRequests.Add(request);

		//	ネットワーク状態のチェック
		if (Application.internetReachability == NetworkReachability.NotReachable || !NetworkNative.isNetworkConnected())
		{
			//	成功しなかったら実行セットから外す
			m_execRequests.Remove(request);
			// With popups allowed, an unreachable network only queues a retry and runs no
			// callback. With popups suppressed, the failed callback gets an empty message and a
			// null dictionary.
			if (!request.noErrorPopup)
			{
				ShowRetryPopup(Util.GetErrorCodeString(NetworkErrorCode.ERR_TIMEOUT, Util.GetString("CONNECTION_ERROR_NOT_REACHABLE_RETRY")), request);
			}
			else
			{
				request.ExecFailedCallback(string.Empty, null);
			}
			return;
		}

		// 通信送信
		request.httpRequestDelegate(request.url, request.postData, request.progressCallback, (Dictionary<string, object> dic) =>
		{
			//	成功したら実行セットから外す
			m_execRequests.Remove(request);

			// A null response runs the failed callback, then, unless suppressed, shows the
			// ERR_RESPONSE_INVALID popup, which resets the app when closed.
			if (dic == null)
			{
				request.ExecFailedCallback(string.Empty, dic);
				if (!request.noErrorPopup)
				{
					ShowErrorPopup(NetworkErrorCode.ERR_RESPONSE_INVALID);
				}
				return;
			}
			// The errorcode field is examined only when popups are allowed. With NO_ERROR_POPUP,
			// such a response goes to ParseHttpSuccessResponse, which checks only the error key.
			if (!request.noErrorPopup && dic.ContainsKey("errorcode"))
			{
				NetworkErrorCode errorCode = (NetworkErrorCode)Util.ParseInt(dic, "errorcode");
				// An errorcode that matches no case below ends at the return after the switch,
				// with neither callback run.
				switch (errorCode)
				{
					case NetworkErrorCode.ERR_MAINTENANCE:
						request.ExecFailedCallback("ERR_MAINTENANCE", dic);
						CasinoApp.I.SwitchMaintenanceController();
						break;
					case NetworkErrorCode.ERR_APP_UPDATE:
						// For an optional update, normal parsing resumes through this delegate
						// once the version popup flow finishes.
						ShowNewVersionAppPopup(false, dic, delegate() {
							//	ポップアップを閉じたら通常のレスポンス処理に戻す
							ParseHttpSuccessResponse(request, dic);
						});
						break;
					case NetworkErrorCode.ERR_APP_UPDATE_FORCE:
						ShowNewVersionAppPopup(true, dic);
						//	MARKETにとぶボタンを押すと一切の処理を行わず終了するので
						//	それ以上の処理が必要ない
						return;
					case NetworkErrorCode.ERR_APP_NOTICE:
						// Passing notice true shows the server message and runs the failed
						// callback without triggering the reset popup.
						ParseError(request, dic, true);
						break;
						// 利用制限／退会後のユーザーエラー
					case NetworkErrorCode.ERR_BAN_USER:
					case NetworkErrorCode.ERR_RESIGNED_USER:
						ShowBanUserPopup();
						break;
					case NetworkErrorCode.ERR_APP_RET_CASINO:
						ParseErrorSwitchOnlineCasino(request, dic);
						break;
					case NetworkErrorCode.ERR_APP_RET_TITLE:
						ParseErrorSwitchTitle(request, dic);
						break;
				}
				// Every errorcode path returns here, so the success callback is never run for
				// them.
				return;
			}
			ParseHttpSuccessResponse(request, dic);

		}, (HTTP.ErrorType errorType, string errorMessage) =>
		{
			//	成功しなかったら実行セットから外す
			m_execRequests.Remove(request);

			// タイムアウトしたらリトライ
			if (!request.noErrorPopup)
			{
				// A timeout becomes a retry entry. Other HTTP errors run the failed callback and
				// show ERR_HTTP, which resets the app when closed.
				if(errorType == HTTP.ErrorType.TIMEOUT){
					ShowRetryPopup(Util.GetErrorCodeString(NetworkErrorCode.ERR_TIMEOUT, Util.GetString("CONNECTION_ERROR_RETRY")), request);
				}else{
					request.ExecFailedCallback(string.Empty, null);
					ShowErrorPopup(NetworkErrorCode.ERR_HTTP);
				}

			}else{
				// Only this suppressed path passes the raw HTTP error message to the failed
				// callback.
				request.ExecFailedCallback(errorMessage, null);
			}
		}, true, request.showConnectionTime);
	}

	/// <summary>
	/// リクエストを順次送信する
	/// </summary>
	private void sendRequest()
	{
		// With ExecRequestCount at 1, requests go one at a time. Example: with one in flight and
		// three queued, nothing is dequeued until its response removes it from m_execRequests.
		if (m_requests.Count > 0 && m_execRequests.Count < ExecRequestCount)
		{
			Request request = m_requests.Dequeue();
			sendRequestFunc (request);
		}
	}

	/// <summary>
	/// 更新の後処理
	/// </summary>
	void LateUpdate()
	{
		//	エラーポップアップ出現中はインターバルが終了したとしても送信できないようにする
		if (CommonUIManager.I.IsActive())
		{
			return;
		}
		// LateUpdate starts at most one request per frame, and never while a popup is open.
		sendRequest();
	}

	/// <summary>
	/// GET通信
	/// </summary>
	public void Get(string url, string[] postData, HTTPProgressCallback progressCallback, HttpAuthSuccessCallback successCallback, FailedCallback failedCallback = null, RequestOptions options = RequestOptions.DEFAULT, float showConnectionTime = 1.0f)
	{
		// Each call builds a new Request and goes through the queued path, never the forced one.
		Exec(new Request(Request.Method.Get, url, postData, progressCallback, successCallback, failedCallback, options, showConnectionTime));
	}

	/// <summary>
	/// POST通信
	/// </summary>
	public void Post(string url, string[] postData, HTTPProgressCallback progressCallback, HttpAuthSuccessCallback successCallback, FailedCallback failedCallback = null, RequestOptions options = RequestOptions.DEFAULT, float showConnectionTime = 1.0f)
	{
		Exec(new Request(Request.Method.Post, url, postData, progressCallback, successCallback, failedCallback, options, showConnectionTime));
	}

	/// <summary>
	/// リトライポップアップの表示
	/// </summary>
	private void ShowRetryPopup(string errorText, Request request)
	{
		//	リトライ情報を取得
		m_retryInfos.Add(new RetryInfo(errorText, delegate () {
			// A retry sends the same Request object back through RetryCoroutine into Exec and the
			// queue.
			StartCoroutine(RetryCoroutine(request));
		}));
	}

	/// <summary>
	/// リトライポップアップの表示
	/// </summary>
	public void ShowRetryPopup(NetworkErrorCode errorCode, string errorText, System.Action retryAction)
	{
		//	リトライ情報を取得
		m_retryInfos.Add(new RetryInfo(Util.GetErrorCodeString(errorCode, errorText), retryAction));
	}
	/// <summary>
	/// The connecting indicator shows for m_retryWaitTime seconds (2 by default) before the retry
	/// action runs.
	/// </summary>
	private IEnumerator StartRetryAction(System.Action retryAction)
	{
		Singleton<PostUIView>.I.ShowConnecting(false);
		yield return new WaitForSeconds(m_retryWaitTime);
		Singleton<PostUIView>.I.HideConnecting();
		retryAction();
	}

	/// <summary>
	/// リトライコルーチン
	/// </summary>
	private IEnumerator RetryCoroutine(Request request)
	{
		//	他でエラーポップアップを出しているかもしれないので
		//	出していた場合はポップアップが消えるまで待機
		while (CommonUIManager.I.IsActive())
		{
			// This loop waits one frame at a time until no popup is active.
			yield return null;
		}
		//	リクエスト送信
		Exec(request);
	}

	/// <summary>
	/// エラーの表示するメソッドの呼び出し
	/// </summary>
	/// <param name="errorCode"></param>
	public void ShowErrorPopup(NetworkErrorCode errorCode)
	{
		StartCoroutine(this.ShowErrorPopupCoroutine(errorCode));
	}

	/// <summary>
	/// 通信エラーの表示するメソッド
	/// </summary>
	private IEnumerator ShowErrorPopupCoroutine(NetworkErrorCode errorCode)
	{
		// Callbacks are disabled before waiting, so responses that arrive during the wait reach
		// only forced requests.
		DisableResponseCallbacks();
		//	他でエラーポップアップを出しているかもしれないので
		//	出していた場合はポップアップが消えるまで待機
		while (CommonUIManager.I.IsActive())
		{
			yield return null;
		}

		//	ロード停止
		ResourceManager.I.StopLoadingAssetBundles();

		//	エラーポップアップを表示
		CommonUIManager.I.ShowPopup(Util.GetErrorCodeString(errorCode, Util.GetString("CONNECTION_ERROR")), () => {
			// Closing this popup runs OccurError, which stops coroutines and resets server data
			// and app state.
			OccurError();
		});
	}

	/// <summary>
	/// エラーの表示するメソッドの呼び出し
	/// </summary>
	public void ShowErrorApplicationQuitPopup()
	{
		//	リトライ情報はクリア
		m_retryInfos.Clear();
		// Clearing the retries keeps queued retry popups from appearing over the quit popup.
		StartCoroutine(this.ShowErrorApplicationQuitPopupCoroutine());
	}
	/// <summary>
	/// 通信エラーの表示するメソッド
	/// </summary>
	private IEnumerator ShowErrorApplicationQuitPopupCoroutine()
	{
		DisableResponseCallbacks();
		//	他でエラーポップアップを出しているかもしれないので
		//	出していた場合はポップアップが消えるまで待機
		while (CommonUIManager.I.IsActive())
		{
			yield return null;
		}

		//	ロード停止
		ResourceManager.I.StopLoadingAssetBundles();

		//	エラーポップアップを表示
		CommonUIManager.I.ShowPopup(Util.GetString("CONNECTION_ERROR_APPLICATION_QUIT"), () => {
			Native.applicationForceQuit();
		});
	}

	/// <summary>
	/// 初期化画面遷移
	/// </summary>
	private void OccurError()
	{
		//	コルーチンを停止
		StopAllCoroutines();
		//	通信中をオフにする
		Singleton<PostUIView>.I.HideConnecting();

		//	リトライ情報はクリア
		m_retryInfos.Clear();

		//	GC
		ResourceManager.I.GC(true);

		//	WebSocket切断
		WebSocketManager.I.Close();

		//	ServerData全般クリア
		CasinoApp.I.ClearServerData();

		//	エラー時の初期化
		CasinoApp.I.OccurError();
	}

	/// <summary>
	/// 新しいバージョンが配信されていることを表示するメソッド
	/// </summary>
	/// <param name="force">バージョンアップを必ず必要とするか</param>
	private string GetNewVersionAppMessage(bool force, Dictionary<string, object> dic)
	{
		// A server-supplied error text takes priority over the default localized message.
		if (dic.ContainsKey("error"))
		{
			return dic["error"] as string;
		}
		else
		{
			return force ? Util.GetString("UPDATE_NEW_VERSION_APP_FORCE") : Util.GetString("UPDATE_NEW_VERSION_APP");
		}
	}

	/// <summary>
	/// 新しいバージョンが配信されていることを表示するメソッド
	/// </summary>
	/// <param name="force">バージョンアップを必ず必要とするか</param>
	private IEnumerator ShowNewVersionAppPopupCoroutine(bool force, string message, System.Action noAction = null)
	{
		DisableResponseCallbacks();
		//	他でエラーポップアップを出しているかもしれないので
		//	出していた場合はポップアップが消えるまで待機
		while (CommonUIManager.I.IsActive())
		{
			yield return null;
		}

		//	ロード停止
		ResourceManager.I.StopLoadingAssetBundles();

		//	バージョンアップ必要ならYesのみ
		if (force)
		{
			// This second disable catches requests that were queued while the coroutine waited for
			// other popups.
			DisableResponseCallbacks();
			//	バージョンアップなので、終了するまで割り込ませない
			CommonUIManager.I.ShowPopup(message, () =>
			{
				// The store is opened, then OccurError resets the app; noAction is not run on this
				// forced path.
				LaunchMyselfMarket(noAction);
				OccurError();
			});
		}
		else
		{
			// The optional-update popup shows once, since nothing in this class clears the flag.
			// Later optional updates run noAction immediately so normal processing continues.
			if (m_showNewVersionPopup)
			{
				if (noAction != null)
				{
					noAction();
				}
				yield break;
			}
			//	新バージョンポップアップフラグをON
			m_showNewVersionPopup = true;

			//	バージョンアップ不要ならYesNo
			CommonUIManager.I.ShowPopupYesNo(message, false, () =>
			{
				// Yes opens the store and then continues processing; No only continues.
				LaunchMyselfMarket(noAction);
				if (noAction != null)
				{
					noAction();
				}
			},
			() =>
			{
				if (noAction != null)
				{
					noAction();
				}
			}, null);
		}
	}


	/// <summary>
	/// 新しいバージョンが配信されていることを表示するメソッドの呼び出し
	/// </summary>
	/// <param name="force">バージョンアップを必ず必要とするか</param>
	private void ShowNewVersionAppPopup(bool force, Dictionary<string, object> dic, System.Action noAction = null)
	{
		// The message is resolved from the response before the coroutine starts waiting.
		StartCoroutine(ShowNewVersionAppPopupCoroutine(force, GetNewVersionAppMessage(force, dic), noAction));
	}

	/// <summary>
	/// ストアへ遷移
	/// </summary>
	public void LaunchMyselfMarket(System.Action editorAction = null)
	{
		NetworkNative.goGooglePlayMyself();
	}


	/// <summary>
	/// 利用制限ポップアップ表示
	/// </summary>
	public void ShowBanUserPopup()
	{
		StartCoroutine(ShowBanUserPopupCoroutine());
	}

	/// <summary>
	/// 利用制限ポップアップコルーチン
	/// </summary>
	/// <returns></returns>
	private IEnumerator ShowBanUserPopupCoroutine()
	{
		// Callbacks are disabled before the wait, as in the other fatal-popup coroutines.
		DisableResponseCallbacks();
		//	他でエラーポップアップを出しているかもしれないので
		//	出していた場合はポップアップが消えるまで待機
		while (CommonUIManager.I.IsActive())
		{
			yield return null;
		}

		//	ロード停止
		ResourceManager.I.StopLoadingAssetBundles();

		//	エラーポップアップを表示
		CommonUIManager.I.ShowPopup(Util.GetString("CONNECTION_ERROR_BAN_USER"), () =>
		{
			//	コルーチンを停止
			StopAllCoroutines();
			//	通信中をオフにする
			Singleton<PostUIView>.I.HideConnecting();
			//	リトライ情報はクリア
			m_retryInfos.Clear();
			//	GC
			ResourceManager.I.GC(true);

			//	WebSocket切断
			WebSocketManager.I.Close();

			//	ServerData全般クリア
			CasinoApp.I.ClearServerData();

			//	クリア
			ServerDataManager.I.ClearUser();

			// Unlike OccurError, this path also clears the user record, local data, part of
			// HttpAuth state and every PlayerPrefs key before the same app reset.
			LocalDataManager.I.Clear();
			//	必要な情報のみクリア
			HttpAuth.I.ClearPt();
			PlayerPrefs.DeleteAll();

			//	エラー時の初期化
			CasinoApp.I.OccurError();
		});
	}
}
