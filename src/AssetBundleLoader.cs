/*
 * Queues requests to pull a named asset of a given type out of an already-loaded AssetBundle, runs
 * at most m_loadMax of them at once as coroutines, and caches the finished AssetBundleRequest so
 * later identical requests are answered at once. LoadAsyncAssetBundle only adds to a pending list.
 * Update moves that list into the execution list. LateUpdate starts loads, serves cache hits or
 * fails on a version mismatch. m_requestingInfoMap marks loads in flight and gates their success
 * callback. Stop drops everything queued or running but keeps the cache; Clear also empties the
 * cache.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleLoader : Singleton<AssetBundleLoader>
{
    /// <summary>
    /// Receives the finished AssetBundleRequest, both for a fresh load and for a cache hit that
    /// shares the earlier request object.
    /// </summary>
    public delegate void LoadedAsyncAssetBundleCallback(AssetBundleRequest request);

    /// <summary>
    /// アセットバンドルロード要求情報
    /// </summary>
    [Serializable]
    public class RequestInfo
    {
        /// <summary>
        /// アセットバンドルURL
        /// </summary>
        public string path;

        /// <summary>
        /// バージョン
        /// </summary>
        public int version;

        /// <summary>
        /// アセットバンドル
        /// </summary>
        public AssetBundle assetBundle;

        /// <summary>
        /// アセット名
        /// </summary>
        public string assetName;

        /// <summary>
        /// ロードタイプ
        /// </summary>
        public Type type;

        /// <summary>
        /// ロード完了時に呼ばれるコールバック
        /// </summary>
        LoadedAsyncAssetBundleCallback m_loadedCallback;
        /// <summary>
        /// 失敗時に呼ばれるコールバック
        /// </summary>
        AssetBundleFailedCallback m_failedCallback;
        /// <summary>
        /// プログレス時に呼ばれるコールバック
        /// </summary>
        AssetBundleLoadProgressCallback m_progressCallback;

        /// <summary>
        /// 実行キューへの追加位置
        /// </summary>
        public PosType posType;

        /// <summary>
        /// 現在のロード進捗
        /// </summary>
        public float progress;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">URL</param>
        /// <param name="version">バージョン</param>
        /// <param name="assetBundle">アセットバンドル</param>
        /// <param name="assetName">アセット名</param>
        /// <param name="type">型</param>
        /// <param name="loadedCallback">ロードした時に呼ばれるコールバック</param>
        /// <param name="failedCallback">ロードに失敗した時に呼ばれるコールバック</param>
        /// <param name="progressCallback">プログレスの時に呼ばれるコールバック</param>
        /// <param name="posType">実行キューへの追加位置</param>
        public RequestInfo(
            string path,
            int version,
            AssetBundle assetBundle,
            string assetName,
            Type type,
            LoadedAsyncAssetBundleCallback loadedCallback,
            AssetBundleFailedCallback failedCallback,
            AssetBundleLoadProgressCallback progressCallback,
            PosType posType)
        {
            this.path = path;
            this.version = version;
            this.assetBundle = assetBundle;
            this.assetName = assetName;
            this.type = type;
            m_loadedCallback = loadedCallback;
            m_failedCallback = failedCallback;
            m_progressCallback = progressCallback;
            this.posType = posType;
            // Progress starts at zero and is only raised by LoadAssetBundleExec while the asset is
            // loading.
            this.progress = 0f;
        }

        public void SuccessCallback(AssetBundleRequest request)
        {
            // Each callback is null-checked, so a caller may pass null for any of the three.
            if (m_loadedCallback != null)
            {
                m_loadedCallback(request);
            }
        }

        public void FailedCallback(NetworkErrorCode errorCode)
        {
            if (m_failedCallback != null)
            {
                m_failedCallback(errorCode);
            }
        }

        public void ProgressCallback(float progress)
        {
            if (m_progressCallback != null)
            {
                m_progressCallback(progress);
            }
        }
    }

    /// <summary>
    /// ロード中参照
    /// </summary>
    class AssetBundleRequestRef
    {
        /// <summary>
        /// AssetBundleRequest
        /// </summary>
        public AssetBundleRequest assetBundleRequest;

        /// <summary>
        /// バージョン番号
        /// </summary>
        public int version;

        /// <summary>
        /// パス
        /// </summary>
        public string path;

        /// <summary>
        /// 参照カウント
        /// </summary>
        public int count;

        public AssetBundleRequestRef(string strUrlIn, int intVersionIn)
        {
            this.path = strUrlIn;
            this.version = intVersionIn;
            // The count starts at one for the request that caused the load and goes up by one for
            // each later cache hit in LateUpdate.
            this.count = 1;
        }

        /// <summary>
        /// キー生成
        /// </summary>
        /// <returns>キー</returns>
        /// <param name="url">URL</param>
        public static string GenerateKey(string url, string assetName, int version, Type type)
        {
            // The key ignores the version and the directory: "bundles/chara.unity3d", "face", any
            // version and Texture2D all give "chara?face?Texture2D". A second version of the same
            // file therefore finds the old entry and fails in LateUpdate until Unload removes it.
            return Path.GetFileNameWithoutExtension(url) + "?" + assetName + "?" + type.Name;
        }
    }

    // コルーチンの同時起動数
    [SerializeField]
    int m_loadCount = 0;

    /// <summary>
    /// 一度に同時にロードしないようにする間隔
    /// </summary>
    [SerializeField]
    int m_requestSleepTime = 0;


    /// <summary>
    /// Holds requests whose coroutine is running, keyed like the cache; a key here blocks a
    /// duplicate start and lets the finished load call back.
    /// </summary>
    Dictionary<string, RequestInfo> m_requestingInfoMap = new Dictionary<string, RequestInfo>();

    // ロード済みアセットバンドル情報保持Dictionary
    Dictionary<string, AssetBundleRequestRef> m_dictAssetBundleRequestRefs = new Dictionary<string, AssetBundleRequestRef>();

    //リクエストキュー
    [SerializeField]
    List<RequestInfo> m_requestInfos = new List<RequestInfo>();
    /// <summary>
    /// Ordered list that LateUpdate drains; an entry stays here until it is started, served from
    /// the cache, or failed.
    /// </summary>
    [SerializeField]
    List<RequestInfo> m_executeRequestInfos = new List<RequestInfo>();

    // 同時にロードする最大数
    [SerializeField]
    int m_loadMax = 4;

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The load counter starts at zero so the first LateUpdate can start up to m_loadMax loads.
        this.m_loadCount = 0;
    }

    /// <summary>
    /// リクエスト情報を作成
    /// </summary>
    /// <returns></returns>
    public RequestInfo GetRequestInfo()
    {
        return null;
    }

    /// <summary>
    /// アセットバンドルをアンロード
    /// </summary>
    /// <param name="path">URL</param>
    /// <param name="version">バージョン</param>
    public void Unload(string path, int version)
    {
        // Matching uses the stored path and version rather than the key, so every asset and type
        // cached from that bundle is dropped. Keys are collected first because a dictionary cannot
        // be changed while it is enumerated.
        List<string> keys = new List<string>();
        //削除すべきアセットバンドルを探す
        foreach (KeyValuePair<string, AssetBundleRequestRef> pair in m_dictAssetBundleRequestRefs)
        {
            if (pair.Value.path == path && pair.Value.version == version)
            {
                keys.Add(pair.Key);
            }
        }
        //見つけたアセットバンドルを参照から削除
        foreach (string key in keys)
        {
            m_dictAssetBundleRequestRefs.Remove(key);
        }
    }


    /// <summary>
    /// AssetBundle非同期ロード
    /// </summary>
    public void LoadAsyncAssetBundle(RequestInfo requestInfo)
    {
        // Nothing starts here; the request waits for the next Update and LateUpdate.
        m_requestInfos.Add(requestInfo);
    }

    /// <summary>
    /// 非同期ロード
    /// </summary>
    /// <returns>The async asset bundle.</returns>
    IEnumerator LoadAssetBundleExec(RequestInfo requestInfo)
    {
        float progress = 0;
        //キー生成
        string key = AssetBundleRequestRef.GenerateKey(requestInfo.path, requestInfo.assetName, requestInfo.version, requestInfo.type);

        // No download happens here: the asset is read from the bundle already held in the request.
        AssetBundleRequest request = requestInfo.assetBundle.LoadAsync(requestInfo.assetName, requestInfo.type);
        while (!request.isDone)
        {
            // Progress is reported only when it changes, so frames with no change make no
            // callback.
            if (request.progress != progress)
            {
                progress = request.progress;
                requestInfo.progress = progress;
                requestInfo.ProgressCallback(progress);
            }
            yield return null;
        }

        AssetBundleRequestRef abrRef = new AssetBundleRequestRef(requestInfo.path, requestInfo.version);

        abrRef.assetBundleRequest = request;

        // Dictionary.Add throws on a duplicate key; LateUpdate starts a load only when the key is
        // in neither map.
        m_dictAssetBundleRequestRefs.Add(key, abrRef);
		
		//ハッシュに残っていればコールバックを呼び出す、Stopなどで消えていたらコールバックを呼ばない
		if(m_requestingInfoMap.Remove(key))
		{
	    	// The callback and the slot release happen only if the key was still registered; after
	    	// Stop the map is empty and neither runs.
	    	requestInfo.SuccessCallback(request);
		    DecLoadCount();
		}
    }

    void DecLoadCount()
    {
        // Clamped at zero so the counter never goes negative after Stop resets it.
        m_loadCount = Mathf.Max(m_loadCount - 1, 0);
    }

    void Update()
    {
        // Each HEAD entry is put at index 0, so HEAD requests queued in one frame run in reverse
        // order (A then B becomes B, A, ...). Any other posType is dropped by the Clear below
        // without running.
        foreach (RequestInfo o in m_requestInfos)
        {
            switch (o.posType)
            {
                case PosType.HEAD:
                    m_executeRequestInfos.Insert(0, o);
                    break;
                case PosType.TAIL:
                    m_executeRequestInfos.Add(o);
                    break;
                default:
                    break;
            }
        }

        m_requestInfos.Clear();
    }

    void LateUpdate()
    {
        // Handled entries are gathered and removed after the loop, because removing from a List
        // during foreach throws.
        List<RequestInfo> items = new List<RequestInfo>();

        foreach (RequestInfo o in m_executeRequestInfos)
        {
            // Once m_loadMax loads are running, the rest wait for a later frame in their current
            // order.
            if (m_loadCount >= m_loadMax)
            {
                break;
            }

            //キー生成
            string key = AssetBundleRequestRef.GenerateKey(o.path, o.assetName, o.version, o.type);
            
            //ロード中にもかかわらず、呼んでしまうケースを除外
            if(m_requestingInfoMap.ContainsKey(key))
            {
                // A load of the same key is already running, so the entry stays queued; on a later
                // frame it becomes a cache hit.
                continue;
            }
            
            AssetBundleRequestRef abrRef;
            //辞書キーが有るかどうの確認
            if (m_dictAssetBundleRequestRefs.TryGetValue(key, out abrRef) == true)
            {
                //以前のバージョンがまだアンロードされていない場合は、エラー
                if (abrRef.version != o.version)
                {
                    AssetBundleManager.I.errorText = "pre version not unload:" + key;
                    // The mismatched request is failed and removed from the queue; the cached
                    // entry is left as it is.
                    o.FailedCallback(NetworkErrorCode.ERR_ASSETBUNDLE_LOAD_PRE_VERSION_NOT_UNLOAD);
                    items.Add(o);
                    continue;
                }

                //安全を見て、参照カウンタでインクリメント
                abrRef.count++;
                // A cache hit uses no load slot and calls back in the same frame.
                o.SuccessCallback(abrRef.assetBundleRequest);
                items.Add(o);
            }
            else
            {
                // The slot is taken before the coroutine starts and is released only on its
                // success path.
                m_loadCount++;
                items.Add(o);
                m_requestingInfoMap.Add(key, o);
                StartCoroutine(LoadAssetBundleExec(o));
            }
        }
        
        foreach (RequestInfo o in items)
        {
            m_executeRequestInfos.Remove(o);
        }
    }

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public void Stop()
    {
        // Queued and running requests are dropped without any callback; cached requests stay
        // available.
        m_requestInfos.Clear();
        m_executeRequestInfos.Clear();
        m_requestingInfoMap.Clear();
        m_loadCount = 0;
        StopAllCoroutines();
    }

    public void Clear()
    {
        Stop();
        // Also empties the cache, so every later request loads again.
        m_dictAssetBundleRequestRefs.Clear();
    }
}
