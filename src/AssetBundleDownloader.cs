/*
 * Fetches and caches Unity asset bundles and hands them to callers by request. Callers queue a
 * RequestInfo with DownloadAssetBundle. Each frame, Update starts as many queued requests as
 * m_downloadMax allows, and each one runs as a DownloadAssetBundleExec coroutine. That coroutine
 * reads the bundle from a file in temporaryCachePath if the version stored in PlayerPrefs is
 * current, and otherwise downloads it from the server, retrying on failure. Loaded bundles are
 * reference-counted and released through Unload. One key, the URL's file name without extension,
 * ties together the in-flight map, the loaded-bundle dictionary and the PlayerPrefs version entry.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marker attribute that can only be placed on methods and carries no data.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class CalledFromSendMessageAttribute : Attribute
{
}

/// <summary>
/// Keeps queued requests, in-flight requests and loaded bundles as instance state, so Stop, Clear
/// and UnloadAll affect every caller of this instance.
/// </summary>
public class AssetBundleDownloader : Singleton<AssetBundleDownloader>
{
    /// <summary>
    /// One bundle request. It sits in a queue list until Update starts it, then stays in
    /// m_requestingInfoMap until a success or failure callback removes it.
    /// </summary>
    [Serializable]
    public class RequestInfo
    {
        public string url = null;
        public int version = 0;
        public uint crc = 0;
        /// <summary>
        /// Number of load attempts, counted for server downloads and cache-file loads alike. With 0
        /// no attempt is made, and the request fails with ERR_ASSETBUNDLE_DOWNLOAD_FAILED.
        /// </summary>
        public int retryMax = 0;
        /// <summary>
        /// Per-attempt limit in seconds, measured against Time.time. A value of 0 or less turns off
        /// this check.
        /// </summary>
        public float timeout = 0;
        /// <summary>
        /// Rewritten at the start of every attempt, so it only ever holds the elapsed time of the
        /// current attempt.
        /// </summary>
        public float time = 0;
        public float startTime = 0;
        /// <summary>
        /// Cast to int, this picks the queue list, so it must be 0, 1 or 2.
        /// </summary>
        public PosType posType = PosType.DEFAULT;
        AssetBundleSuccessCallback m_successCallback = null;
        AssetBundleFailedCallback m_failedCallback = null;
        AssetBundleProgressCallback m_progressCallback = null;

        public RequestInfo(string url, int version, uint crc, int retryMax, float timeout, PosType posType,
                           AssetBundleSuccessCallback successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallback)
        {
            this.url = url;
            this.version = version;
            this.crc = crc;
            this.retryMax = retryMax;
            this.timeout = timeout;

            m_successCallback = successCallback;
            m_failedCallback = failedCallback;
            m_progressCallback = progressCallback;
            this.posType = posType;
        }

        /// <summary>
        /// The three callback wrappers do nothing when the matching delegate is null.
        /// </summary>
        public void SuccessCallback()
        {
            if (m_successCallback != null)
            {
                m_successCallback();
            }
        }
        public void FailedCallback(NetworkErrorCode errorCode)
        {
            if (m_failedCallback != null)
            {
                m_failedCallback(errorCode);
            }
        }
        public void ProgressCallback(AssetBundleProgressKind kind, float progress)
        {
            if (m_progressCallback != null)
            {
                m_progressCallback(kind, progress);
            }
        }
    }

    /// <summary>
    /// Holds a success and failure callback pair.
    /// </summary>
    public class RequestCallback
    {
        public AssetBundleSuccessCallback success = null;
        public AssetBundleFailedCallback faild = null;

        public RequestCallback(AssetBundleSuccessCallback success,AssetBundleFailedCallback faild)
        {
            this.success = success;
            this.faild = faild;
        }
    }

    /// <summary>
    /// A loaded bundle and its reference count. The count starts at 1 on the first load, goes up
    /// for each later request of the same version, and goes down in Unload.
    /// </summary>
    private class AssetBundleRef
    {
        public AssetBundle assetBundle = null;
        public int version = 0;
        public string url = null;
        public int count = 0;

        public AssetBundleRef(string strUrlIn, int intVersionIn)
        {
            this.url = strUrlIn;
            this.version = intVersionIn;
            this.count = 1;
        }

        /// <summary>
        /// For example, "bundles/ui/menu.unity3d" gives "menu". URLs in different folders with the
        /// same file name therefore share one key.
        /// </summary>
        public static string GenerateKey(string url)
        {
            return Path.GetFileNameWithoutExtension(url);
        }
    }
    
    /// <summary>
    /// Number of running download coroutines. Update increments it, and every coroutine exit path
    /// decrements it once.
    /// </summary>
    [SerializeField]
    private int m_downloadCount = 0;

    /// <summary>
    /// Limit on concurrent coroutines. With the default of 1, bundles load one at a time.
    /// </summary>
    [SerializeField]
    private int m_downloadMax = 1;

    [SerializeField]
    private int m_requestSleepTime = 0;

    /// <summary>
    /// Loaded bundles, keyed by GenerateKey.
    /// </summary>
    Dictionary<string, AssetBundleRef> dictAssetBundleRefs;

    /// <summary>
    /// checksum check
    /// </summary>
    [SerializeField]
    private bool m_checksumEnabled = false;

    /// <summary>
    /// When true, a checksum mismatch deletes the cache and downloads again. When false, the
    /// request fails with ERR_ASSETBUNDLE_CHECKSUM.
    /// </summary>
    private bool m_checksumNoError = true;

    /// <summary>
    /// Controls whether server URLs get a "?v=version" suffix.
    /// </summary>
    public bool includeUrlVersion = true;

    /// <summary>
    /// Keys that are being loaded right now. While a key is present, queued requests for the same
    /// key wait in their list.
    /// </summary>
    private Dictionary<string, RequestInfo> m_requestingInfoMap = new Dictionary<string, RequestInfo>();

    /// <summary>
    /// Three request lists indexed by posType. Update serves them in index order, so list 0 gets
    /// free slots first.
    /// </summary>
    [SerializeField]
    private List<List<RequestInfo>> m_requestInfos = new List<List<RequestInfo>>();

    // constructors --------------------------------------------
    public AssetBundleDownloader()
    {
        // Created at construction, so lookups and UnloadAll work even before Awake has run.
        this.dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
    }

    protected override void Awake()
    {
        base.Awake();

        m_downloadCount = 0;

        // Requests can only be queued once these lists exist. An index outside 0..2 makes
        // DownloadAssetBundle throw ArgumentOutOfRangeException.
        for (int i = 0; i < 3; i++)
        {
            m_requestInfos.Add(new List<RequestInfo>());
        }
    }

    /// <summary>
    /// checksumの利用を設定する
    /// </summary>
    /// <param name="enabled">true:checksumを利用する、</param>
    public void SetCheckSumEnabled(bool enabled)
    {
        m_checksumEnabled = enabled;
    }
    public void SetChecksumNoError(bool noError)
    {
        m_checksumNoError = noError;
    }

    // methods -------------------------------------------------

    private void DecDownloadCount()
    {
        // Clamped so that an extra decrement never pushes the count below 0.
        m_downloadCount = Mathf.Max(m_downloadCount - 1, 0);
    }

    /// <summary>
    /// Matches by file-name key only; the version argument is not compared. Returns null if the
    /// bundle is not loaded or has been unloaded.
    /// </summary>
    public AssetBundle GetAssetBundle(string url, int version)
    {
        string strKeyName = AssetBundleRef.GenerateKey(url);

        AssetBundleRef abRef = null;
        if (this.dictAssetBundleRefs.TryGetValue(strKeyName, out abRef))
        {
            return abRef.assetBundle;
        }

        return null;
    }

    /// <summary>
    /// Removing the key after the callback frees it, so requests queued with the same key can start
    /// on a later Update. If Stop has already cleared the map, nothing happens.
    /// </summary>
    private void ExecSuccessRequestCallback(string key)
    {
        RequestInfo info;
        if (m_requestingInfoMap.TryGetValue(key, out info))
        {
            info.SuccessCallback();

            this.m_requestingInfoMap.Remove(key);
        }
    }

    /// <summary>
    /// Sets the shared error text before the callback runs, so the callback can read it.
    /// </summary>
    private void ExecFaildRequestCallback(string key, string faildMessage, NetworkErrorCode errorCode)
    {
        RequestInfo info;
        if (m_requestingInfoMap.TryGetValue(key, out info))
        {
            AssetBundleManager.I.errorText = faildMessage;
            info.FailedCallback(errorCode);

            this.m_requestingInfoMap.Remove(key);
        }
    }

    /// <summary>
    /// AssetBundleのダウンロード予約
    /// </summary>
    /// <param name="requestInfo">リクエスト情報</param>
    public void DownloadAssetBundle(RequestInfo requestInfo)
    {
        // Only enqueues, with no duplicate check; IsRequested can be used first. The request
        // starts on a later Update.
        m_requestInfos[(int)requestInfo.posType].Add(requestInfo);
    }

    /// <summary>
    /// Loops over a ToArray snapshot because callbacks run inside the loop may call
    /// DownloadAssetBundle and change the live list. Finished items are removed after the loop.
    /// </summary>
    void Update()
    {
        // isRequestが同時にリクエストできる数
        for (int i = 0; i < m_requestInfos.Count; i++)
        {
            List<RequestInfo> removedRequestInfos = new List<RequestInfo>();
            List<RequestInfo> infos = m_requestInfos[i];

            foreach (RequestInfo requestInfo in infos.ToArray())
            {
                // The limit is checked before the memory-cache lookup. When slots are full, even
                // requests that could be served from memory wait, and every remaining list also
                // breaks on its first item.
                if (m_downloadCount >= m_downloadMax)
                {
                    break;
                }

                string keyName = AssetBundleDownloader.AssetBundleRef.GenerateKey(requestInfo.url);

                // Stays queued and is tried again each frame. After the running load finishes, it
                // is served from dictAssetBundleRefs.
                if (m_requestingInfoMap.ContainsKey(keyName))
                {
                    continue;
                }

                AssetBundleRef prevAssetBundleRef;

                // メモリにDLされたAssetを取得した場合
                if (dictAssetBundleRefs.TryGetValue(keyName, out prevAssetBundleRef))
                {
                    // A different version of the same key is still loaded, so the request fails.
                    // It cannot proceed until Unload has dropped the older bundle.
                    if (prevAssetBundleRef.version != requestInfo.version)
                    {
                        AssetBundleManager.I.errorText = "pre version not unload:" + keyName;
                        requestInfo.FailedCallback(NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_PRE_VERSION_NOT_UNLOAD);
                        removedRequestInfos.Add(requestInfo);
                    }
                    else
                    {
                        // 二重Load対策
                        prevAssetBundleRef.count++;

                        requestInfo.SuccessCallback();
                        removedRequestInfos.Add(requestInfo);
                        continue;
                    }
                }
                else
                {
                    // Takes a slot and registers the key before StartCoroutine, because the
                    // coroutine runs up to its first yield right away and its callbacks look up
                    // this map entry.
                    ++m_downloadCount;

                    removedRequestInfos.Add(requestInfo);

                    // 現在ダウンロード処理中のAssetBundleを登録
                    m_requestingInfoMap.Add(keyName, requestInfo);

                    StartCoroutine(DownloadAssetBundleExec(requestInfo));
                }
            }

            foreach (RequestInfo requestInfo in removedRequestInfos)
            {
                infos.Remove(requestInfo);
            }
        }
    }

    /// <summary>
    /// The cache counts only when the file exists and the version in PlayerPrefs is at least the
    /// requested one. Stored 3 with requested 4 forces a download, while stored 5 with requested 4
    /// uses the file. A missing entry reads as 0.
    /// </summary>
    public static bool IsDownloaded(RequestInfo requestInfo)
    {
        string cachePath = CreateCachePath(requestInfo.url);

        int intLocalAssetBundleVersion = GetLocalAssetBundleVersion(requestInfo);
        bool isForceDownload = intLocalAssetBundleVersion < requestInfo.version;

        if (File.Exists(cachePath) && !isForceDownload)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Looks at the in-flight map, then at every queue, by key. Bundles that are already loaded are
    /// not counted.
    /// </summary>
    public bool IsRequested(RequestInfo requestInfoIn)
    {
        if (m_requestingInfoMap.ContainsKey(AssetBundleDownloader.AssetBundleRef.GenerateKey(requestInfoIn.url)))
        {
            return true;
        }

        string newKeyName = AssetBundleDownloader.AssetBundleRef.GenerateKey(requestInfoIn.url);

        foreach (List<RequestInfo> reqList in m_requestInfos)
        {
            foreach (RequestInfo requestInfo in reqList)
            {
                string keyName = AssetBundleDownloader.AssetBundleRef.GenerateKey(requestInfo.url);

                if (newKeyName == keyName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// AssetBundleのDLの実行
    /// </summary>
    IEnumerator DownloadAssetBundleExec(RequestInfo requestInfo)
    {
        string keyName = AssetBundleDownloader.AssetBundleRef.GenerateKey(requestInfo.url);

        string cachePath = CreateCachePath(requestInfo.url);
        string requestUrl = string.Empty;

        bool isDownload = false;

        // 記録データの情報を確かめる
        if (IsDownloaded(requestInfo))
        {
            // 記録データを読み出す
            requestUrl = CreateLocalCacheURL(requestInfo.url);

            // checksumが有効なら確認する
            if (m_checksumEnabled &&
                requestInfo.crc != 0)
            {
                // The checksum is checked only when enabled and the expected crc is non-zero. If
                // opening or reading the file throws, the result stays 0 and counts as a mismatch.
                uint crc32Result = 0;
                try
                {
                    using (Stream assetbundleStream = File.Open(cachePath, FileMode.Open))
                    {
                        crc32Result = Crc32.GetCrc32(assetbundleStream);
                    }
                }
                catch (Exception)
                {
                }

                if (crc32Result != requestInfo.crc)
                {
                    // The cache file and its stored version are deleted in both branches, so the
                    // next request downloads the bundle again.
                    DeleteLocalAssetBundle(requestInfo.url);
                    if (m_checksumNoError)
                    {
                        // checksumが違ったら
                        isDownload = true;
                    }
                    else
                    {
                        // Waits for the end of the frame, so the failure is never reported inside
                        // Update's StartCoroutine call.
                        yield return new WaitForEndOfFrame();

                        ExecFaildRequestCallback(keyName, "checksum failed " + crc32Result.ToString() + "!=" + requestInfo.crc.ToString()
                            + "(" + requestUrl + ")", NetworkErrorCode.ERR_ASSETBUNDLE_CHECKSUM);

                        // Frees the slot; every exit path of this coroutine does this exactly
                        // once.
                        DecDownloadCount();

                        yield break;
                    }
                }
            }
        }
        else
        {
            isDownload = true;
        }

        // 記録データがなかったら
        if (isDownload)
        {
            isDownload = true;

            // サーバからダウンロード
            requestUrl = CreateAssetBundleURL(requestInfo.url, requestInfo.version);
        }

        NetworkErrorCode errorCode = NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_FAILED;
        // Reports 0 progress, tagged by source, before the first attempt.
        requestInfo.ProgressCallback(isDownload ? AssetBundleProgressKind.Download : AssetBundleProgressKind.LoadFromStorage, 0f);

        int retryCount = 0;

        // Each pass creates a fresh WWW; an error or timeout falls through to the next pass.
        while (retryCount < requestInfo.retryMax)
        {
            float progress = 0f;
            requestInfo.startTime = Time.time;
            requestInfo.time = 0f;

            using (WWW www = new WWW(requestUrl))
            {
                bool timedOut = false;
                // Polls once per frame until the request is done or reports an error.
                while (!www.isDone && string.IsNullOrEmpty(www.error))
                {
                    requestInfo.time = Time.time - requestInfo.startTime;
                    if (requestInfo.timeout > 0f && requestInfo.time >= requestInfo.timeout)
                    {
                        timedOut = true;
                        break;
                    }
                    // The progress callback fires only when the value has changed since the last
                    // frame.
                    if (www.progress != progress)
                    {
                        progress = www.progress;
                        requestInfo.ProgressCallback(isDownload ? AssetBundleProgressKind.Download : AssetBundleProgressKind.LoadFromStorage, progress);
                    }

                    yield return null;
                }

                // A final progress report is sent whatever the outcome of the attempt.
                requestInfo.ProgressCallback(isDownload ? AssetBundleProgressKind.Download : AssetBundleProgressKind.LoadFromStorage, www.progress);

                // Combines this method's own timeout with WWWHelper.IsTimeout.
                bool timeout = timedOut || WWWHelper.IsTimeout(www);
                // An error is recorded as TIMEOUT or FAILED and the loop retries. Only the code
                // from the last attempt is reported.
                if (!string.IsNullOrEmpty(www.error))
                {
                    errorCode = timeout ? NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT : NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_FAILED;
                }
                else if (timeout)
                {
                    errorCode = NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT;
                }
                else
                {
                    // A missing bundle is not retried. For a cache load, the file and version are
                    // removed so that a later request downloads afresh.
                    if (www.assetBundle == null)
                    {
                        yield return new WaitForEndOfFrame();

                        if (!isDownload)
                        {
                            DeleteLocalAssetBundle(requestInfo.url);
                        }

                        ExecFaildRequestCallback(keyName, "AssetBundle is null(" + requestUrl + ")",
                            isDownload ? NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_BUNDLE_INVALID : NetworkErrorCode.ERR_ASSETBUNDLE_STORAGE_BUNDLE_INVALID);

                        DecDownloadCount();

                        yield break;
                    }
                    else
                    {
                        if (isDownload)
                        {
                            // The version is saved only after the write succeeds. If saving
                            // throws, the exception is swallowed and the request still succeeds
                            // with the bundle in memory.
                            try
                            {
                                File.Delete(cachePath);
                                File.WriteAllBytes(cachePath, www.bytes);

                                SaveLocalAssetBundleVersion(requestInfo);
                            }
                            catch (Exception e)
                            {
                                string errorLog = "failed to save the bundle:" + e.Message + "\ncache path:" + cachePath;
                            }
                        }

                        AssetBundleRef abRef;
                        // Reuses an existing entry by adding a reference; otherwise it registers a
                        // new entry with a count of 1.
                        if (!dictAssetBundleRefs.TryGetValue(keyName, out abRef))
                        {
                            abRef = new AssetBundleRef(requestInfo.url, requestInfo.version);
                            abRef.assetBundle = www.assetBundle;

                            dictAssetBundleRefs.Add(keyName, abRef);
                        }
                        else
                        {
                            abRef.count++;
                        }

                        ExecSuccessRequestCallback(keyName);

                        DecDownloadCount();
                        yield break;
                    }
                }
            }

            ++retryCount;
        }

        // Runs only after every attempt has failed.
        yield return new WaitForEndOfFrame();

        // For example, a timeout on version 7 of "a/b.unity3d?v=7" gives "download
        // timeout(a/b.unity3d?v=7[7])".
        string errorText = (errorCode == NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT) ? "download timeout" : "download";
        errorText += "(" + requestUrl + "[" + requestInfo.version + "])";

        ExecFaildRequestCallback(keyName, errorText, errorCode);

        DecDownloadCount();
    }

    /// <summary>
    /// 指定したURLのAssetBundleのCacheを削除します
    /// </summary>
    /// <param name="url"></param>
    public static void DeleteLocalAssetBundle(string url)
    {
        // バージョンを削除(強制ダウンロードのため)
        DeleteLocalAssetBundleVersion(url);

        // AssetBundleを削除
        string cachePath = CreateCachePath(url);
        // Failures are swallowed by DeleteFile. With the version already removed, IsDownloaded
        // returns false either way.
        DeleteFile(cachePath);
    }

    /// <summary>
    /// ローカルAssetBundleのVersionを削除
    /// </summary>
    /// <param name="url"></param>
    private static void DeleteLocalAssetBundleVersion(string url)
    {
        string versionKeyName = AssetBundleRef.GenerateKey(url);
        // The PlayerPrefs key is the bare file-name key.
        PlayerPrefs.DeleteKey(versionKeyName);
    }

    /// <summary>
    /// ローカルAssetBundleのVersion保存
    /// </summary>
    /// <param name="requestInfo"></param>
    private static void SaveLocalAssetBundleVersion(RequestInfo requestInfo)
    {
        string versionKeyName = AssetBundleRef.GenerateKey(requestInfo.url);
        PlayerPrefs.SetInt(versionKeyName, requestInfo.version);
    }

    /// <summary>
    /// ローカルAssetBundleのVersion取得
    /// </summary>
    /// <param name="requestInfo"></param>
    private static int GetLocalAssetBundleVersion(RequestInfo requestInfo)
    {
        string versionKeyName = AssetBundleRef.GenerateKey(requestInfo.url);
        // An absent entry yields 0, so any requested version of 1 or more forces a download.
        return PlayerPrefs.GetInt(versionKeyName, 0);
    }

    /// <summary>
    /// Returns false while other references remain, and true when the bundle was released or was
    /// never loaded. With a count of 2, the first call returns false and the second unloads and
    /// returns true. The version argument is not used.
    /// </summary>
    public bool Unload(string url, int version, bool allObjects)
    {
        string keyName = AssetBundleRef.GenerateKey(url);

        AssetBundleRef ab;
        if (dictAssetBundleRefs.TryGetValue(keyName, out ab))
        {
            if (--ab.count <= 0)
            {
                ab.assetBundle.Unload(allObjects);
                ab.assetBundle = null;
                dictAssetBundleRefs.Remove(keyName);

                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 全てのAssetBundleを破棄する
    /// </summary>
    /// <param name="unloadAllLoadedObjects"></param>
    public void UnloadAll(bool unloadAllLoadedObjects)
    {
        // Unloads everything regardless of reference counts, but leaves queues and running
        // coroutines alone; Clear does both.
        if (this.dictAssetBundleRefs != null)
        {
            foreach (KeyValuePair<string, AssetBundleRef> kv in this.dictAssetBundleRefs)
            {
                if (kv.Value != null && kv.Value.assetBundle != null)
                {
                    kv.Value.assetBundle.Unload(unloadAllLoadedObjects);
                }
            }

            this.dictAssetBundleRefs.Clear();
        }
    }

    //////////////////////////////////////////////////////////////////////////

    protected static string CreateCachePath(string filepath)
    {
        // Every bundle lands flat in temporaryCachePath under its file name with extension, for
        // example "bundles/ui/menu.unity3d" becomes temporaryCachePath/menu.unity3d.
        var filename = Path.GetFileName(filepath);

        // cross platform way
        return Path.Combine(Application.temporaryCachePath, filename);
    }

    private string CreateLocalCacheURL(string path)
    {
        // Lets WWW read the cached file from local disk.
        return "file://" + AssetBundleDownloader.CreateCachePath(path);
    }

    private string CreateAssetBundleURL(string path, int version)
    {
        if (!includeUrlVersion)
        {
            return path;
        }

        // For example, path "bundles/menu.unity3d" with version 12 gives
        // "bundles/menu.unity3d?v=12".
        return path + "?v=" + version;
    }

    /// <summary>
    /// キャッシュをクリアします
    /// </summary>
    public void ClearCache()
    {
        // Deletes every top-level file in temporaryCachePath. PlayerPrefs versions are kept, but
        // without the file IsDownloaded is false and the bundle downloads again.
        string[] files = Directory.GetFiles(Application.temporaryCachePath, "*", SearchOption.TopDirectoryOnly);
        foreach (string file in files)
        {
            DeleteFile(file);
        }
    }

    /// <summary>
    /// Exceptions are swallowed, so callers cannot tell whether the delete succeeded.
    /// </summary>
    private static void DeleteFile(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        // Stopped coroutines never call their callbacks, so no callback fires for queued or
        // in-flight requests. The counter is reset because stopped coroutines will never decrement
        // it. Loaded bundles stay.
        StopAllCoroutines();

        foreach (List<RequestInfo> reqList in m_requestInfos)
        {
            reqList.Clear();
        }

        m_requestingInfoMap.Clear();

        m_downloadCount = 0;
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void Clear()
    {
        // Stops before unloading, so no coroutine can register a bundle after the dictionary is
        // cleared.
        Stop();
        UnloadAll(true);
    }
}
