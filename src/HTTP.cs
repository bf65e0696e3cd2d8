using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;



// HTTP通信処理
// とりあえずGETとPOSTのみっすシングルトン        
public class HTTP : Singleton<HTTP>
{
    public enum Method
    {
        // GET メソッド
        GET,
        // POST メソッド
        POST,
    }

    /// <summary>
    /// State for one in-flight request. The same object is reused across retries, with startTime
    /// and time reset at the start of each attempt.
    /// </summary>
    [Serializable]
    public class RequestInfo
    {
        [SerializeField]
        private Method m_method;

        public Method method
        {
            get { return m_method; }
        }


        [SerializeField]
        private string m_url;

        public string url
        {
            get { return m_url; }
        }


        public HTTPSuccessCallback successCallback;
        public HTTPFailedCallback failedCallback;

        public string[] postData;

        public string[] headers;

        public float startTime;

        public float time;

        public int retryCount;

        public bool noErrorPopup;

        public HTTPProgressCallback progressCallback;

		private long m_debugStartUnixTimestamp;

		/// <summary>
		/// Holds an absolute Time.time deadline, not a delay: a request made at Time.time 10 with
		/// the default 1.0 stores 11.
		/// </summary>
		public float showConnectingTime;

		private string m_beforeLog;

        public RequestInfo(Method method, string url, HTTPSuccessCallback successCallback, HTTPFailedCallback failedCallback, string[] headers, bool noErrorPopup, float showConnectingTime = 1.0F)
        {
            m_method = method;
            m_url = url;
            this.headers = headers;
            this.successCallback = successCallback;
            this.failedCallback = failedCallback;
            this.noErrorPopup = noErrorPopup;
            // ConnectingObjectを自動的に表示するまでの時間
            this.showConnectingTime = showConnectingTime + Time.time;
            m_debugStartUnixTimestamp = Util.UnixTimestamp;
        }


        /// <summary>
        /// Used for debug tracing. Text is ignored during the first five seconds of the request,
        /// measured in Unix seconds, and whenever it equals the last accepted text.
        /// </summary>
        public void LogDelay(string text)
        {
            // 最初の５秒はログを抑制
            if(Util.UnixTimestamp - m_debugStartUnixTimestamp < 5)
            {
                return;
            }

			// 前の行と同じだったら省略
			if(m_beforeLog == text)
			{
				return;
			}
			m_beforeLog = text;

			string log = "t=" + Time.time + " uts=" + Util.UnixTimestamp + " " + text;
        }
    }

    public enum ErrorType
    {
		// クライアントでなんらかのエラーが発生(WWWクラスで失敗した場合はSERVER_ERRORやTIMEOUTになります)
		CLIENT_ERROR,

		// サーバーの返答は返ってきたが何らかの形でエラーになった時
		SERVER_ERROR,

		// 通信タイムアウト
		TIMEOUT,
    }

    /// <summary>
    /// Prefixed to every request url by plain concatenation, with no separator added.
    /// </summary>
    [SerializeField]
    private string m_urlBase;

    /// <summary>
    /// Flat list of alternating header names and values. AddDefaultRequestHeader always appends a
    /// pair, so the list stays even.
    /// </summary>
    [SerializeField]
    private List<string> m_defaultRequestHeader = new List<string>();

    /// <summary>
    /// Seconds a single attempt may run before it is abandoned.
    /// </summary>
    [SerializeField]
    private float m_timeout = 5F;

    /// <summary>
    /// Retries beyond the first attempt. With 3, a GET that keeps timing out is tried four times.
    /// </summary>
    [SerializeField]
    private int m_maxRetryCount = 3;

    [SerializeField]
    private int m_requestSleepTime;

    [SerializeField]
    private List<RequestInfo> m_requestInfos = new List<RequestInfo>();

    /// <summary>
    /// -1 means no pending deadline; otherwise it is the earliest showConnectingTime among the
    /// requests present when the list became non-empty.
    /// </summary>
    [SerializeField]
    private float m_showConnectingTime = -1.0F;

    /// <summary>
    /// Last in-flight state, compared in UpdateConnecting so that only changes are acted on.
    /// </summary>
    private bool m_connecting;

    public void SetUrlBase(string urlBase)
    {
        m_urlBase = urlBase;
    }

    public string UrlBase()
    {
        return m_urlBase;
    }

    public void AddDefaultRequestHeader(string k, string v)
    {
        m_defaultRequestHeader.Add(k);
        m_defaultRequestHeader.Add(v);
    }

    protected override void Init()
    {

    }

    public void SetTimeOut(float timeout)
    {
        m_timeout = timeout;
    }

    private float m_loggedDisposingWWWsTime = 0;
    /// <summary>
    /// WWW objects abandoned after a timeout while still running; Update disposes each one once
    /// isDone turns true.
    /// </summary>
    private List<DisposingWWW> m_disposingWWWs = new List<DisposingWWW>();

    private class DisposingWWW
    {
        public WWW www;

        public float startTime;

        public DisposingWWW(WWW www, float startTime)
        {
            this.www = www;
            this.startTime = startTime;
        }
    }

    //==========================================================================
    // 外部公開メソッド
    //==========================================================================

	private HTTPConnectingCallback m_connectingCallback;
    /// <summary>
    /// 接続中を教えてくれるメソッドの登録
    /// </summary>
    public void SetConnectingCallback(HTTPConnectingCallback connectingCallback)
    {
        m_connectingCallback = connectingCallback;
    }

    // GET通信
    public void Get(string url, string[] postData, 
    HTTPProgressCallback progressCallback,
    HTTPSuccessCallback successCallback, 
    HTTPFailedCallback failedCallback, 
    string[] headers = null, 
    bool noErrorPopup = false,
	float showConnectingTime = 1.0f)
    {
        Request(Method.GET, url, postData, progressCallback, successCallback, failedCallback, headers, noErrorPopup, showConnectingTime);
    }

    // POST通信
    public void Post(string url, string[] postData,
    HTTPProgressCallback progressCallback,
    HTTPSuccessCallback successCallback, 
    HTTPFailedCallback failedCallback, 
    string[] headers = null, 
    bool noErrorPopup = false,
	float showConnectingTime = 1.0f)
    {
        Request(Method.POST, url, postData, progressCallback, successCallback, failedCallback, headers, noErrorPopup, showConnectingTime);
    }

    //==========================================================================
    // コアになる関数
    //==========================================================================


    //  HTTPリクエスト
    public void Request(Method method, string url, string[] postData,
    HTTPProgressCallback progressCallback,
    HTTPSuccessCallback successCallback, 
    HTTPFailedCallback failedCallback, 
    string[] headers = null, 
    bool noErrorPopup = false,
	float showConnectingTime = 1.0f)
    {
        // The record is added before the coroutine starts, so UpdateConnecting already sees this
        // request.
        var requestInfo = new RequestInfo(method, url, successCallback, failedCallback, headers, noErrorPopup, showConnectingTime);
        requestInfo.postData = postData;
        requestInfo.progressCallback = progressCallback;
        m_requestInfos.Add(requestInfo);


        UpdateConnecting();

        // 本体
        StartCoroutine(RequestCoroutine(requestInfo));
    }

    //==========================================================================
    // 内部で使う関数
    //==========================================================================

    private void EndRequest(RequestInfo requestInfo)
    {
        m_requestInfos.Remove(requestInfo);

        UpdateConnecting();
    }

    private void RefreshShowConnectingTime()
    {
        // Starts at float.MaxValue, which would be kept for an empty list, but it is only called
        // when requests exist. Deadlines 11 and 10.5 give 10.5.
        var min = float.MaxValue;
        foreach(var requestInfo in m_requestInfos)
        {
            if(requestInfo.showConnectingTime < min)
            {
                min = requestInfo.showConnectingTime;
            }
        }
        m_showConnectingTime = min;
    }

    private void UpdateConnecting()
    {
        var connecting = m_requestInfos.Count > 0;

        // Only a switch between no requests and some requests does anything. Adding a second
        // request while one is running leaves the deadline as it was.
        if (connecting == m_connecting)
        {
            return;
        }

        m_connecting = connecting;

        if(m_connecting)
        {
            // On start the callback is not called here; Update calls it once the deadline passes.
            // A request that ends before its delay therefore never reports true.
            RefreshShowConnectingTime();
        }
        else
        {
            // On finish the deadline is cleared and the callback is told false at once, whether or
            // not true was ever reported.
            m_showConnectingTime = -1;

            if (m_connectingCallback != null)
            {
                m_connectingCallback(m_connecting);
            }
        }
    }

    //  HTTPリクエストコルーチン
    private IEnumerator RequestCoroutine(RequestInfo requestInfo)
    {
        // Dictionary.Add throws on a repeated name, so a per-request header with the same name as
        // a default or form header raises ArgumentException while the headers are merged.
        Dictionary<string, string> reqeustHeader = new Dictionary<string, string>();
        StringBuilder urlBuilder = new StringBuilder(m_urlBase);
        urlBuilder.Append(requestInfo.url);

        WWWForm wwwForm = null;
        if (requestInfo.postData != null)
        {
            switch (requestInfo.method)
            {
                case Method.GET:
                    // The question mark is added even for an empty array, and a trailing unpaired
                    // element is skipped by the i + 1 bound. {"a","1","b","2"} becomes ?a=1&b=2,
                    // with both names and values escaped.
                    urlBuilder.Append("?");
                    for (var i = 0; i + 1 < requestInfo.postData.Length; i += 2)
                    {
                        if (i != 0)
                        {
                            urlBuilder.Append("&");
                        }
                        urlBuilder.Append(WWW.EscapeURL(requestInfo.postData[i]));
                        urlBuilder.Append("=");
                        urlBuilder.Append(WWW.EscapeURL(requestInfo.postData[i + 1]));
                    }
                    break;

                case Method.POST:
                    wwwForm = new WWWForm();
                    for (var i = 0; i + 1 < requestInfo.postData.Length; i += 2)
                    {
                        wwwForm.AddField(requestInfo.postData[i], requestInfo.postData[i + 1]);
                    }

                    // The form's own headers are copied in so the body is sent with the content
                    // type the form chose.
                    foreach (DictionaryEntry entry in wwwForm.headers)
                    {
                        reqeustHeader.Add(entry.Key.ToString(), entry.Value.ToString());
                    }
                    break;
            }
        }

        // Headers are merged in order: form first, then defaults, then the request's own pairs.
        for (var i = 0; i + 1 < m_defaultRequestHeader.Count; i += 2)
        {
            reqeustHeader.Add(m_defaultRequestHeader[i], m_defaultRequestHeader[i + 1]);
        }
        if (requestInfo.headers != null)
        {
            for (var i = 0; i + 1 < requestInfo.headers.Length; i += 2)
            {
                reqeustHeader.Add(requestInfo.headers[i], requestInfo.headers[i + 1]);
            }
        }

        // ヘッダーや送信データは使いまわしたいのでループはこの内側
        requestInfo.retryCount = 0;
        while (requestInfo.retryCount <= m_maxRetryCount)
        {
            WWW www = null;
            requestInfo.LogDelay("requestInfo.retryCount=" + requestInfo.retryCount + " urlBuilder=" + urlBuilder.ToString());
            if (wwwForm == null)
            {
                // A null postData leaves wwwForm null, so even a request with Method.POST is sent
                // from this branch without a body.
                www = new WWW(urlBuilder.ToString(), null, reqeustHeader);
            }
            else
            {
                www = new WWW(urlBuilder.ToString(), wwwForm.data, reqeustHeader);
            }

            float maxProgress = 0.0F;
            requestInfo.startTime = Time.time;
            requestInfo.time = 0;
            requestInfo.LogDelay("www.isDone=" + www.isDone + " www.error=" + www.error);
            // Polls once per frame. Progress is reported only when it changes, and exceeding
            // m_timeout breaks out while the WWW may still be running.
            while (!www.isDone && www.error == null)
            {
                if (www.progress != maxProgress)
                {
                    maxProgress = www.progress;
                    if (requestInfo.progressCallback != null)
                    {
                        requestInfo.progressCallback(maxProgress);
                    }
                }

                requestInfo.time = Time.time - requestInfo.startTime;

                if (requestInfo.time > m_timeout)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
                requestInfo.LogDelay("www.isDone=" + www.isDone + " www.error=" + www.error);
            }

            var timeout = WWWHelper.IsTimeout(www);

            // www.errorが入っていてTimeoutじゃなければserver側でなんらかの理由であった
            if (!String.IsNullOrEmpty(www.error) && !timeout)
            {
                // A non-timeout error ends the request at once, with no retry for either method,
                // after calling failedCallback and possibly showing the popup.
                if (requestInfo.failedCallback != null)
                {
                    requestInfo.failedCallback(ErrorType.SERVER_ERROR, www.error);
                }

                ShowConnectionErrorPopup(requestInfo);
                EndRequest(requestInfo);
                yield break;
            }

            requestInfo.LogDelay("www.isDone=" + www.isDone);

            if (timeout)
            {
                if (!www.isDone)
                {
                    // 生成直後の::Disposeだとエラーになったのでループチェックごしにする
                    m_disposingWWWs.Add(new DisposingWWW(www, requestInfo.startTime));
                }
                var retryUrl = www.url;
                www = null;

                // GETだけに投げ直し
                if (requestInfo.method == Method.GET &&
                    requestInfo.retryCount < m_maxRetryCount)
                {
                    // Only GET is retried, after a one-second wait, rebuilding the WWW with the
                    // same URL, form and headers. A POST timeout, or the last GET timeout, reports
                    // TIMEOUT instead.
                    requestInfo.LogDelay("RequestTimeout: time=" + requestInfo.time + " retry after 1 second");
                    yield return new WaitForSeconds(1.0F);
                    requestInfo.retryCount++;
                    continue;
                }
                else
                {
                    if (requestInfo.failedCallback != null)
                    {
                        requestInfo.failedCallback(ErrorType.TIMEOUT, "Timeout");
                    }
                    ShowConnectionErrorPopup(requestInfo);
                    EndRequest(requestInfo);
                }
                yield break;
            }

            if (requestInfo.successCallback != null)
            {
                try
                {
                    // If the callback throws, the request is still removed from the list before
                    // the exception is rethrown, so the connecting state keeps following the list.
                    requestInfo.successCallback(www);
                }
                catch(Exception e)
                {
                    EndRequest(requestInfo);
                    throw e;
                }
            }
            // The WWW is disposed right after the callback returns, so its data must be read
            // inside the callback.
            www.Dispose();
            EndRequest(requestInfo);
            yield break;
        }
    }

    /// <summary>
    /// Skipped for noErrorPopup requests; otherwise the popup's closing action resets the
    /// connection state and reports the error to the app.
    /// </summary>
    private void ShowConnectionErrorPopup(RequestInfo requestInfo)
    {
        if(requestInfo.noErrorPopup)
        {
            return;
        }

        // 通信エラーポップアップ
        Singleton<CommonUIManager>.I.ShowPopup(Util.GetErrorCodeString(NetworkErrorCode.ERR_HTTP, Util.GetString("CONNECTION_ERROR")), () =>
            {
                // HTTPやWebSocketがおかしくなるだろうから殺しておく
                Singleton<WebSocketManager>.I.Close();
                // 再開時にこれがサーバーに投げられるので殺しておく
                Singleton<CasinoApp>.I.ClearServerData();
                Singleton<CasinoApp>.I.OccurError();
            });
    }

    private void Update()
    {
        // Fires once when the earliest deadline has passed, passing the current state, which is
        // true while requests remain. Setting -1 stops it from firing again.
        if (0 <= m_showConnectingTime && m_showConnectingTime < Time.time)
        {
            m_showConnectingTime = -1;

            if (m_connectingCallback != null)
            {
                m_connectingCallback(m_connecting);
            }
        }

        if (m_disposingWWWs.Count > 0)
        {
            // The timer advances every five seconds while WWWs are waiting, but nothing else is
            // done with it here.
            if (Time.time > m_loggedDisposingWWWsTime + 5)
            {
                m_loggedDisposingWWWsTime = Time.time;
            }

            foreach (var w in m_disposingWWWs)
            {
                if (!w.www.isDone)
                {
                    // リトライや終了処理の回想終了後に殺されるようにしている
                    continue;
                }
                else
                {
                    w.www.Dispose();
                    // At most one finished WWW is disposed per frame. The break is required
                    // because removing from the list invalidates the foreach enumerator.
                    m_disposingWWWs.Remove(w);
                    break;
                }
            }
        }
    }
}
