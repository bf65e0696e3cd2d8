/*
 * Keeps a cache of objects taken from downloaded asset packages, keyed by package path, with a
 * reference count per package that decides when it is unloaded. A load request goes from LoadAsync
 * to LoadAsyncWithVersion, which answers from the ResourceRef cache when it can. Otherwise
 * RequestAsync and DownloadAB hand a request to AssetBundleDownloader, and on completion either
 * LoadAll fills the cache or an AssetBundleLoader request pulls one named asset. The list form of
 * LoadAsync runs its items one after another in a coroutine. Versions and CRCs come from
 * AssetBundleManifestManager unless the caller supplies them, m_downloadRef lets Update show or
 * hide a downloading indicator, and Release and ReleaseAll undo the cache through the downloader
 * and loader.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Receives the clone made by InstantiateGameObjectAsync after it has been parented and positioned.
/// </summary>
public delegate void AssetBundleInstantiateGameObjectSuccessCallback(GameObject gameObject);
/// <summary>
/// Receives the component of type T that InstantiateAsync took from its clone with GetComponent.
/// </summary>
public delegate void AssetBundleInstantiateSuccessCallback<T>(T gameObject) where T : MonoBehaviour;

/// <summary>
/// 外部リソース管理を行う
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
    /// <summary>
    /// One item of a batch for the list form of LoadAsync; a version or crc left at its default is
    /// filled from the manifest when the item's turn comes.
    /// </summary>
    public class LoadInfo
    {
        /// <summary>
        /// Sentinel that makes _LoadAsync ask AssetBundleManifestManager for the version; a crc of
        /// 0 is handled the same way for the CRC.
        /// </summary>
        public const int USE_VERSION_MANIFEST = -1;

        public string path;
        public string assetName;
        public int version;
        public uint crc;

        public LoadInfo(string path, string assetName, int version = USE_VERSION_MANIFEST, uint crc = default(uint))
        {
            this.path = path;
            this.assetName = assetName;
            this.version = version;
            this.crc = crc;
        }
    }

    /// <summary>
    /// In the shown code only LocalAssetBundle changes behavior: it turns off includeUrlVersion on
    /// the downloader before each load.
    /// </summary>
    public enum LocalConfig
    {
        Default,
        LocalAssetBundle,       // アセットを基準にビルドしたAssetBundleを使う
        ExternalResource,       // サーバー側を基準にビルドしたAssetBundleを使う
    }

    /// <summary>
    /// A deferred unload of one package, queued by a single-asset load that asked to unload its
    /// bundle and drained by ExecUnloadRequests.
    /// </summary>
    class UnloadRequest
    {
        public string path;
        public int version;

        public UnloadRequest(string path, int version)
        {
            this.path = string.Copy(path);
            this.version = version;
        }
    }

    /// <summary>
    /// Cache entry for one package: the objects taken from it, whether any object was added, and a
    /// reference count that starts at 1 when a load creates it.
    /// </summary>
    [Serializable]
	class ResourceRef
    {
		// 参照元リソースのURL
		public int version;
		/// <summary>
		/// Holds the package path passed in by the manager, not the full URL built by GetUrl.
		/// </summary>
		public string url;
		
		/// <summary>
		/// Searched linearly by type and name; Add keeps it free of repeated references.
		/// </summary>
		public List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
		
		// キャッシュされているか
		public bool isLoaded;
	
		// リファレンスカウント
		private int m_count;
		public int count { get { return m_count; } }
		
		public ResourceRef(string strUrlIn, int intVersionIn)
		{
			url = strUrlIn;
			version = intVersionIn;
			m_count = 1;
		}
		
		/// <summary>
		/// Called on cache hits that take a reference, and when a whole-package request finds an
		/// existing entry.
		/// </summary>
		public int AddRef()
		{
			m_count++;
			return m_count;
		}
		
		/// <summary>
		/// Clamps at zero so extra releases cannot push the count negative; from a count of 1,
		/// DecRef returns 0, and a second call also returns 0.
		/// </summary>
		public int DecRef()
		{
			m_count--;
			if (m_count < 0)
			{
				m_count = 0;
			}
			return m_count;
		}

        /// <summary>
        /// Returns only the path, so the version has no effect on the key and each path maps to a
        /// single entry whatever version was loaded.
        /// </summary>
        public static string GenerateKey(string path, int version)
        {
            return path;
        }

		public void Add(UnityEngine.Object[] objectsIn)
		{
			foreach (UnityEngine.Object tmpObj in objectsIn)
			{
				Add(tmpObj);
			}
		}

		/// <summary>
		/// Marks the entry loaded even when the object is then skipped, so a package whose objects
		/// are all meshes still counts as loaded.
		/// </summary>
		public void Add(UnityEngine.Object objIn)
		{
			isLoaded = true;
	
			// Matches the short name of the runtime type, so only objects whose type is named
			// exactly Mesh are dropped.
			var typeName = objIn.GetType().Name;
			switch (typeName)
			{
				case "Mesh": return;
			}
			
			// Skips an object that is already held, so loading the same package again does not
			// grow the list.
			foreach (UnityEngine.Object tmpObj in objects)
			{
				if (tmpObj == objIn)
				{
					return;
				}
			}
			objects.Add(objIn);
		}

		public bool ContainsKey<T>(string name) where T : UnityEngine.Object
		{
			return Get<T>(name) != null;
		}

		/// <summary>
		/// Returns the first object that is a T and has the given name; when two assets share a
		/// name, list order decides which one is returned.
		/// </summary>
		public UnityEngine.Object Get<T>(string name) where T : UnityEngine.Object
		{
			foreach (UnityEngine.Object tmpObj in objects)
			{
				if ((tmpObj as T) != null && tmpObj.name == name)
				{
					return tmpObj;
				}
			}
        
			return null;
		}

        string GenerateObjKey(string typeName, string assetName)
        {
            return typeName + "__" + assetName;
        }

    }

    /// <summary>
    /// Last error message set by the load paths; each failure that sets it overwrites it, and the
    /// class's own code never clears it.
    /// </summary>
    [SerializeField]
    string m_errorText;

    /// <summary>
    /// Empty until SetUrlBase is called; ready and availableUrlBase report false while it is empty,
    /// but GetUrl still builds a URL from it.
    /// </summary>
    [SerializeField]
    string m_urlBase = string.Empty;

    /// <summary>
    /// The value the load paths read; the localConfig property below does not change it.
    /// </summary>
    [SerializeField]
    LocalConfig m_localConfig = LocalConfig.ExternalResource;

    /// <summary>
    /// Filled only by single-asset loads that pass unloadAssetBundle, and emptied by
    /// ExecUnloadRequests.
    /// </summary>
    List<UnloadRequest> m_unloadRequests = new List<UnloadRequest>();

    /// <summary>
    /// Set of "url?version" keys for foreground downloads in progress; the stored value is always
    /// 1, and Update only looks at how many keys there are.
    /// </summary>
    Dictionary<string, int> m_downloadRef = new Dictionary<string, int>();

    /// <summary>
    /// Keyed by GenerateKey, which means by path alone.
    /// </summary>
    Dictionary<string, ResourceRef> m_dictResourceRefs = new Dictionary<string, ResourceRef>();

    /// <summary>
    /// Passed, together with m_retryMax, into every AssetBundleDownloader.RequestInfo that
    /// DownloadAB builds.
    /// </summary>
    float m_timeout = 30.0f;
    int m_retryMax = 4;

    public void SetUrlBase(string urlBase)
    {
        m_urlBase = urlBase;
    }

    public string errorText
    {
        get { return m_errorText; }
        set { m_errorText = value; }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// キャッシュを削除する
    /// </summary>
    public void CleanCache()
    {
        // まずは解放
        ReleaseAll();
        // ディスク上のAssetBundleを削除する
        Singleton<AssetBundleDownloader>.I.ClearCache();
    }

    public LocalConfig GetLocalConfig()
    {
        return m_localConfig;
    }

    /// <summary>
    /// An auto-property with its own storage; setting it leaves m_localConfig, the value loads
    /// actually read, unchanged.
    /// </summary>
    public LocalConfig localConfig { get; set; }

    public bool ready
    {
        get { return availableUrlBase; }
    }

    public bool availableUrlBase
    {
        get { return !string.IsNullOrEmpty(m_urlBase); }
    }

    /// <summary>
    /// Builds base + "/assets/464/" + platform path + "/" + path + ".unity3d"; with base "B",
    /// platform path "P" and path "ui" the result is "B/assets/464/P/ui.unity3d", and with no
    /// platform path it is "B/assets/464/ui.unity3d".
    /// </summary>
    public string GetUrl(string path)
    {
        var platformPath = Singleton<AssetBundleManifestManager>.I.GetPlatformPath(path);
        if (!string.IsNullOrEmpty(platformPath))
        {
            platformPath += "/";
        }
        return m_urlBase + "/assets/464/" + platformPath + path + ".unity3d";
    }

    /// <summary>
    /// These Safty helpers invoke a callback only when it is not null, so callers may pass null for
    /// any of them.
    /// </summary>
    public void SaftySuccessCallback(AssetBundleSuccessCallback callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    public void SaftyFailedCallback(AssetBundleFailedCallback callback, NetworkErrorCode errorCode)
    {
        if (callback != null)
        {
            callback(errorCode);
        }
    }

    public void SaftyProgressCallback(AssetBundleProgressCallback callback, AssetBundleProgressKind kind, float progress)
    {
        if (callback != null)
        {
            callback(kind, progress);
        }
    }
    
    /// <summary>
    /// When parent is null the loaded asset is not instantiated and successCallback is not called;
    /// failures still reach failedCallback, and no progress is reported.
    /// </summary>
    public void InstantiateGameObjectAsync(string path, string assetName, AssetBundleInstantiateGameObjectSuccessCallback successCallback, AssetBundleFailedCallback failedCallback, Transform parent, Vector3? localPosition = null, bool unloadAsset = false, PosType posType = PosType.TAIL)
    {
        LoadAsync<GameObject>(path, assetName, assetObject =>
        {
            if (parent == null)
            {
                return;
            }
            var newObject = (GameObject)GameObject.Instantiate(assetObject);
            if (parent != null)
            {
                newObject.transform.parent = parent;
            }
            if (localPosition != null)
            {
                newObject.transform.localPosition = localPosition.Value;
            }
            if (successCallback != null)
            {
                successCallback(newObject);
            }
        }, failedCallback, null, unloadAsset, posType);
    }

    /// <summary>
    /// Unlike the GameObject variant, this instantiates even without a parent and then leaves the
    /// clone where it is.
    /// </summary>
    public void InstantiateAsync<T>(string path, string assetName, AssetBundleInstantiateSuccessCallback<T> successCallback, AssetBundleFailedCallback failedCallback, Transform parent = null, Vector3? localPosition = null, bool unloadAsset = false, PosType posType = PosType.TAIL) where T : MonoBehaviour
    {
        LoadAsync<GameObject>(path, assetName, assetObject =>
        {
            var newObject = (GameObject)GameObject.Instantiate(assetObject);
            var comp = newObject.GetComponent<T>();
            if (parent != null)
            {
                comp.transform.parent = parent;
            }
            if (localPosition != null)
            {
                comp.transform.localPosition = localPosition.Value;
            }
            if (successCallback != null)
            {
                successCallback(comp);
            }
        }, failedCallback, null, unloadAsset, posType);
    }

    public bool TryGetValue<T>(AssetBundleLabel label, string assetName, out T value) where T : UnityEngine.Object
    {
        return TryGetValue(label.ToString(), assetName, out value);
    }

    /// <summary>
    /// Looks only in the cache: it never starts a load and never takes a reference.
    /// </summary>
    public bool TryGetValue<T>(string path, string assetName, out T value) where T : UnityEngine.Object
    {
        var version = Singleton<AssetBundleManifestManager>.I.GetVersion(path);
        return TryGetValue<T>(path, assetName, version, false, out value);
    }

    /// <summary>
    /// With addRef true, a hit increments the entry's count; a miss leaves every count unchanged.
    /// </summary>
    bool TryGetValue<T>(string path, string assetName, int version, bool addRef, out T value) where T : UnityEngine.Object
    {
        value = null;

        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(assetName))
        {
            return false;
        }

        var assetBundleObjectKey = ResourceRef.GenerateKey(path, version);

        ResourceRef resourceRef;

        if (m_dictResourceRefs.TryGetValue(assetBundleObjectKey, out resourceRef))
        {
            var obj = resourceRef.Get<T>(assetName);
            // An entry that exists but lacks this asset counts as a miss.
            if (obj == null)
            {
                return false;
            }

            if (addRef)
            {
                resourceRef.AddRef();
            }

            value = obj as T;
            return true;
        }
        return false;
    }

    public T Get<T>(AssetBundleLabel label, string assetName) where T : UnityEngine.Object
    {
        return Get<T>(label.ToString(), assetName);
    }

    /// <summary>
    /// The manifest version is looked up here, but since keys ignore the version it only travels on
    /// to TryGetValue.
    /// </summary>
    public T Get<T>(string path, string assetName, bool log = true) where T : UnityEngine.Object
    {
        var version = Singleton<AssetBundleManifestManager>.I.GetVersion(path);
        return GetWithVersion<T>(path, assetName, version);
    }

    public T GetWithVersion<T>(string path, string assetName, int version) where T : UnityEngine.Object
    {
        T asset;
        if (TryGetValue<T>(path, assetName, version, false, out asset))
        {
            return asset;
        }
        return null;
    }

    public bool TryGetObj<T>(AssetBundleLabel label, string assetName, out T obj) where T : UnityEngine.Object
    {
        return TryGetObj<T>(label.ToString(), assetName, out obj);
    }

    public bool TryGetObj<T>(string path, string assetName, out T obj) where T : UnityEngine.Object
    {
        var version = Singleton<AssetBundleManifestManager>.I.GetVersion(path);
        return TryGetValue<T>(path, assetName, version, false, out obj);
    }

    /// <summary>
    /// An empty list gives true.
    /// </summary>
    public bool IsLoaded(List<string> assetBundleLabels)
    {
        foreach (var label in assetBundleLabels)
        {
            if (!AssetBundleManager.I.IsLoaded(label))
            {
                return false;
            }
        }
        return true;
    }

    public bool IsLoaded(AssetBundleLabel label)
    {
        return IsLoaded(label.ToString());
    }

    /// <summary>
    /// True as soon as an entry exists, including one left empty with isLoaded false after LoadAll
    /// returned nothing.
    /// </summary>
    public bool IsLoaded(string path)
    {
        var version = Singleton<AssetBundleManifestManager>.I.GetVersion(path);
        var resourceRefKey = ResourceRef.GenerateKey(path, version);
        return m_dictResourceRefs.ContainsKey(resourceRefKey);
    }

    public bool IsLoaded<T>(string path, string assetName) where T : UnityEngine.Object
    {
        var version = Singleton<AssetBundleManifestManager>.I.GetVersion(path);
        var resourceRefKey = ResourceRef.GenerateKey(path, version);

        ResourceRef resourceRef;
        if (m_dictResourceRefs.TryGetValue(resourceRefKey, out resourceRef))
        {
            // An empty assetName means any entry for the path is enough.
            if (string.IsNullOrEmpty(assetName))
            {
                return true;
            }
            var obj = resourceRef.Get<T>(assetName);
            if (obj != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs as a coroutine on this component, so StopLoadRequest's StopAllCoroutines halts a batch
    /// that is in progress.
    /// </summary>
    public void LoadAsync<T>(List<LoadInfo> loadInfos, AssetBundleSuccessCallback allSuccessCallback, AssetBundleLoadedSuccessCallback<T> successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallback, bool unloadAssetBundle = false, PosType posType = PosType.TAIL) where T : UnityEngine.Object
    {
        StartCoroutine(_LoadAsync(loadInfos, allSuccessCallback, successCallback, failedCallback, progressCallback, unloadAssetBundle, posType));
    }

    /// <summary>
    /// Loads the items strictly one at a time, in list order. An empty list calls
    /// allSuccessCallback on the first pass. After a failure finish is set, and allSuccessCallback
    /// is never called.
    /// </summary>
    IEnumerator _LoadAsync<T>(List<LoadInfo> loadInfos, AssetBundleSuccessCallback allSuccessCallback, AssetBundleLoadedSuccessCallback<T> successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallback, bool unloadAssetBundle = false, PosType posType = PosType.TAIL) where T : UnityEngine.Object
    {
        var loadedCount = 0;
        var loading = false;
        var finish = false;

        while (!finish)
        {
            // Waits until the success lambda of the previous item clears the loading flag;
            // loadedCount advances only after that item's successCallback has run.
            while (loading)
            {
                yield return null;
            }

            if (loadedCount == loadInfos.Count)
            {
                finish = true;
                if (allSuccessCallback != null)
                {
                    allSuccessCallback();
                }
            }

            if (finish)
            {
                break;
            }

            loading = true;
            // Resolved per item as its turn comes, so manifest changes made during the batch
            // affect later items.
            var version = loadInfos[loadedCount].version;
            if (version == LoadInfo.USE_VERSION_MANIFEST)
            {
                version = Singleton<AssetBundleManifestManager>.I.GetVersion(loadInfos[loadedCount].path);
            }
            var crc = loadInfos[loadedCount].crc;
            // A crc of 0 cannot be asked for explicitly, because it is always replaced by the
            // manifest value.
            if (crc == default(uint))
            {
                crc = Singleton<AssetBundleManifestManager>.I.GetCRC(loadInfos[loadedCount].path);
            }
            LoadAsyncWithVersion<T>(loadInfos[loadedCount].path, loadInfos[loadedCount].assetName, version, crc, loadedAsset =>
            {
                loading = false;
                if (successCallback != null)
                {
                    successCallback(loadedAsset);
                }
                loadedCount++;
            }, failedCode =>
            {
                Singleton<AssetBundleManager>.I.SaftyFailedCallback(failedCallback, failedCode);
                finish = true;
            }, (kind, progress) =>
            {
                if (progressCallback != null)
                {
                    // Progress adds the current item to the share already finished; with 4 items
                    // and 1 done, an item at 0.8 reports (1 + 0.8) / 4 = 0.45.
                    progressCallback(kind, (loadedCount + progress) / (float)loadInfos.Count);
                }
            }, unloadAssetBundle, posType);
        }
    }

    /// <summary>
    /// AssetBundleの読み込み後、指定アセットをロードするメソッド
    /// </summary>
    /// <param name="path">path.</param>
    /// <param name="assetName">Asset name.</param>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="failedCallback">Failed callback.</param>
    public void LoadAsync<T>(string path, string assetName, AssetBundleLoadedSuccessCallback<T> successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallback, bool unloadAssetBundle = false, PosType posType = PosType.TAIL) where T : UnityEngine.Object
    {
        // Both the version and the CRC come from the manifest at call time.
        LoadAsyncWithVersion<T>(path, assetName, Singleton<AssetBundleManifestManager>.I.GetVersion(path), Singleton<AssetBundleManifestManager>.I.GetCRC(path), successCallback, failedCallback, progressCallback, unloadAssetBundle, posType);
    }

    /// <summary>
    /// An empty assetName loads the whole package into the cache and reports success with null; a
    /// named asset is loaded alone and passed to successCallback as T.
    /// </summary>
    public void LoadAsyncWithVersion<T>(string path, string assetName, int version, uint crc, AssetBundleLoadedSuccessCallback<T> successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallback, bool unloadAssetBundle = false, PosType posType = PosType.TAIL) where T : UnityEngine.Object
    {
        // 全体読み込み指定
        if (string.IsNullOrEmpty(assetName))
        {
            // Whole-package requests take a reference up front; if the package is already fully
            // loaded nothing else runs and success is signalled with null at once.
            var objKey = ResourceRef.GenerateKey(path, version);
            ResourceRef cache;
            // A whole-package request takes a reference here even when the entry exists but is not
            // loaded yet; the load then goes on below.
            if (m_dictResourceRefs.TryGetValue(objKey, out cache))
            {
                cache.AddRef();

                if (cache.isLoaded)
                {
                    if (successCallback != null)
                    {
                        successCallback(null);
                    }
                    return;
                }
            }
        }

        // Set on the shared downloader before every load, so the current m_localConfig applies to
        // this request and to any that follow.
        Singleton<AssetBundleDownloader>.I.includeUrlVersion = (m_localConfig != LocalConfig.LocalAssetBundle);
    
        // リソースまで読み込み済みかどうかチェック
        T cachedObj;
        // A cache hit here takes a reference. For an empty assetName TryGetValue returns false at
        // once, so every whole-package request that reaches this point goes on to RequestAsync.
        TryGetValue<T>(path, assetName, version, true, out cachedObj);
        if (cachedObj != null)
        {
            if (successCallback != null)
            {
                successCallback((T)cachedObj);
            }
            return;
        }
    
		// The lambda runs only after the download or local read has finished, and it fetches the
		// package from the downloader by URL and version.
		RequestAsync(path, version, crc, posType, () =>
		    {
				// ダウンロードもしくはビルド済みAssetBundle読み込みが終わっているので、指定リソースを読み込む
			    var assetBundle = Singleton<AssetBundleDownloader>.I.GetAssetBundle(GetUrl(path), version);
			    
			    // アセット名が空の時は丸々ロードする
			    if (string.IsNullOrEmpty(assetName))
			    {
				    bool hasError = false;
	
				    var cacheKey = ResourceRef.GenerateKey(path, version);
	
				    ResourceRef cache;
				    if (!m_dictResourceRefs.TryGetValue(cacheKey, out cache))
				    {
					    // A new entry starts at 1, which stands for this load's reference; an
					    // existing entry already got its AddRef at the top of the method.
					    cache = new ResourceRef(path, version);
					    m_dictResourceRefs.Add(cacheKey, cache);
				    }
				    
				    var objects = assetBundle.LoadAll();
				    
				    if (objects == null)
				    {
					    hasError = true;
				    }
				    else
				    {
					    cache.Add(objects);
				    }
				    
				    // The package is unloaded through the downloader right after LoadAll, whether
				    // or not it produced objects; the cache keeps whatever was added.
				    Unload(path, version);
				    
				    if (hasError)
				    {
					    // The entry created above stays in the dictionary, empty and with isLoaded
					    // false.
					    AssetBundleDownloader.DeleteLocalAssetBundle(GetUrl(path));
					    errorText = "failed AssetBundle load all"+ path;
					    Singleton<AssetBundleManager>.I.SaftyFailedCallback(failedCallback, NetworkErrorCode.ERR_ASSETBUNDLE_LOAD_ALL_FAILD);
					    return;
				    }
				    
				    if (successCallback != null)
				    {
					    successCallback(null);
				    }
				    return;
			    }
			    
			    // Asks AssetBundleLoader for the single asset of type T with this name; its
			    // callbacks run when that request finishes.
			    var loadRequest = new AssetBundleLoader.RequestInfo(path, version, assetBundle, assetName, typeof(T),
				    assetBundleRequest =>
				    {
					    try
					    {
						    if (assetBundleRequest == null)
						    {
							    AssetBundleDownloader.DeleteLocalAssetBundle(GetUrl(path));
							    
							    Singleton<AssetBundleManager>.I.SaftyFailedCallback(failedCallback, NetworkErrorCode.ERR_ASSETBUNDLE_LOAD_REQUEST_INVALID);
							    return;
						    }
						    
						    if (assetBundleRequest.asset == null)
						    {
							    AssetBundleDownloader.DeleteLocalAssetBundle(GetUrl(path));
							    errorText = "AssetBundleObject is null:" + path + ":" + assetName;
							    Singleton<AssetBundleManager>.I.SaftyFailedCallback(failedCallback, NetworkErrorCode.ERR_ASSETBUNDLE_LOAD_REQUEST_ASSET_INVALID);
						    }
						    else
						    {
							    var cacheKey = ResourceRef.GenerateKey(path, version);
	
							    ResourceRef cache;
							    if (!m_dictResourceRefs.TryGetValue(cacheKey, out cache))
							    {
								    // When the entry already exists, loading another asset into it
								    // adds no reference; only cache hits through TryGetValue do.
								    cache = new ResourceRef(path, version);
								    m_dictResourceRefs.Add(cacheKey, cache);
							    }
							    
							    cache.Add(assetBundleRequest.asset);
							    
							    if (successCallback != null)
							    {
								    successCallback(assetBundleRequest.asset as T);
							    }
						    }
						    
						    // assetBundle is tested through UnityEngine.Object's bool conversion;
						    // the unload is only queued here and happens when ExecUnloadRequests
						    // runs.
						    if (unloadAssetBundle && assetBundle)
						    {
							    m_unloadRequests.Add(new UnloadRequest(path, version));
						    }
					    }
					    catch (Exception)
					    {
						    // Any exception in this block, including one thrown by the caller's
						    // successCallback, is reported as a load exception, so a caller can
						    // receive both success and failure.
						    Singleton<AssetBundleManager>.I.SaftyFailedCallback(failedCallback, NetworkErrorCode.ERR_ASSETBUNDLE_LOAD_EXCEPTION);
					    }
				    }, failedCode =>
				    {
					    SaftyFailedCallback(failedCallback, failedCode);
				    }, progress =>
				    {
					    if (progressCallback != null)
					    {
						    // Progress from this stage is always tagged LoadResource, whatever
						    // kind the download stage reported.
						    progressCallback(AssetBundleProgressKind.LoadResource, progress);
					    }
				    }, posType);
    
			    Singleton<AssetBundleLoader>.I.LoadAsyncAssetBundle(loadRequest);
		    },
		    failedCode =>
		    {
			    SaftyFailedCallback(failedCallback, failedCode);
		    },
		    (kind, progress) =>
		    {
			    SaftyProgressCallback(progressCallback, kind, progress);
		    });
	}
    
    /// <summary>
    /// Stops every coroutine on this component, batch loads included, then the downloader and the
    /// loader, and clears m_downloadRef so Update will hide the indicator.
    /// </summary>
    public void StopLoadRequest()
    {
        StopAllCoroutines();

        Singleton<AssetBundleDownloader>.I.Stop();
        Singleton<AssetBundleLoader>.I.Stop();

        m_downloadRef.Clear();
    }

    /// <summary>
    /// キャッシュに保持している全てのAssetBundleを解放する
    /// </summary>
    public void UnloadImmediate()
    {
        StopLoadRequest();
        // Leaves m_dictResourceRefs untouched, unlike ReleaseAll, so cached objects can still be
        // found afterwards.
        Singleton<AssetBundleLoader>.I.Clear();
        Singleton<AssetBundleDownloader>.I.UnloadAll(false);
    }

    public void ExecUnloadRequests()
    {
        var tmpUnloadRequests = new List<UnloadRequest>();
        // Walks a snapshot of the queue and removes only the requests it processed.
        foreach (var request in m_unloadRequests.ToArray())
        {
            Unload(request.path, request.version);
            tmpUnloadRequests.Add(request);
        }
        foreach (var request in tmpUnloadRequests)
        {
            m_unloadRequests.Remove(request);
        }
    }

    /// <summary>
    /// 現在ロードしているリソースをすべて解放する
    /// </summary>
    public void ReleaseAll()
    {
        StopLoadRequest();
        // Queued unloads run before the cache, the loader and the downloader are cleared.
        ExecUnloadRequests();

        m_dictResourceRefs.Clear();
        Singleton<AssetBundleLoader>.I.Clear();
        Singleton<AssetBundleDownloader>.I.Clear();
    }

    public void Release(AssetBundleLabel label)
    {
        Release(label.ToString());
    }

    /// <summary>
    /// リソースの解放を行う。指定リソースが直接使っているAssetBundleのみ解放
    /// </summary>
    public void Release(string path, bool force = false)
    {
        // Because GenerateKey ignores the version, the fixed 0 still finds the entry for this
        // path; the same 0 is also what UnloadAndRelease receives.
        var version = 0;
        var key = ResourceRef.GenerateKey(path, version);

        ResourceRef cache;
        if (m_dictResourceRefs.TryGetValue(key, out cache))
        {
            // The entry survives while its count stays above zero unless force is set: from a
            // count of 2, one Release leaves 1 and returns, and a second Release reaches 0 and
            // removes the entry.
            if (cache.DecRef() > 0 && !force)
            {
                return;
            }

            m_dictResourceRefs.Remove(key);

            UnloadAndRelease(path, version);
        }
    }

    /// <summary>
    /// Releases each label in turn, then runs Resources.UnloadUnusedAssets once at the end when
    /// unloadUnusedAssets is true.
    /// </summary>
    public void Release(List<string> labels, bool force = false, bool unloadUnusedAssets = true)
    {
        foreach (var label in labels)
        {
            Release(label.ToString(), force);
        }

        if (unloadUnusedAssets)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    void Unload(string path, int version)
    {
        Singleton<AssetBundleDownloader>.I.Unload(GetUrl(path), version, false);
    }

    void UnloadAndRelease(string path, int version)
    {
        // The loader's copy is unloaded only when the downloader reports that its own unload
        // succeeded.
        if (Singleton<AssetBundleDownloader>.I.Unload(GetUrl(path), version, false))
        {
            Singleton<AssetBundleLoader>.I.Unload(path, version);
        }
    }

    public void DeleteLocalAssetBundle(AssetBundleLabel label)
    {
        DeleteLocalAssetBundle(label.ToString());
    }

    public void DeleteLocalAssetBundle(string path)
    {
        AssetBundleDownloader.DeleteLocalAssetBundle(GetUrl(path));
    }

    /// <summary>
    /// 非同期でAssetBundleをロードしキャッシュに保持する
    /// </summary>
    void RequestAsync(string path, int version, uint crc, PosType posType, AssetBundleSuccessCallback successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallback)
    {
        // An empty path fails at once; errorText is set only when a failedCallback is present to
        // receive the error.
        if (string.IsNullOrEmpty(path))
        {
            if (failedCallback != null)
            {
                errorText = "AssetBundle path is null(" + path + ")";
                failedCallback(NetworkErrorCode.ERR_ASSETBUNDLE_BUNDLE_PATH_NOT_FOUND);
            }
            return;
        }

        var url = GetUrl(path);
        DownloadAB(url, version, crc, posType, successCallback, failedCallback, progressCallback);
    }

    string GetAssetBundleObjectKey(string path, int version, string assetName, string type)
    {
        return path + version.ToString() + assetName + type;
    }

    /// <summary>
    /// Adding a key that is already present does nothing, so repeated Download progress for one URL
    /// and version counts once.
    /// </summary>
    void AddDownloading(string url, int version)
    {
        var key = url + "?" + version;
        if (!m_downloadRef.ContainsKey(key))
        {
            m_downloadRef.Add(key, 1);
        }
    }

    /// <summary>
    /// Removing a key that is not there does nothing, so the completion, failure and progress paths
    /// may all call this safely.
    /// </summary>
    void DecDownloading(string url, int version)
    {
        var key = url + "?" + version;
        m_downloadRef.Remove(key);
    }

    protected void DownloadAB(string url, int version, uint crc, PosType posType, AssetBundleSuccessCallback successCallback, AssetBundleFailedCallback failedCallback, AssetBundleProgressCallback progressCallBack)
    {
        // Completion and failure both remove the tracking key before the caller's callback runs.
        var info = new AssetBundleDownloader.RequestInfo(url, version, crc, m_retryMax, m_timeout, posType, () =>
        {
            DecDownloading(url, version);

            // AssetBundleのデータ取得
            var www = Singleton<AssetBundleDownloader>.I.GetAssetBundle(url, version);
            // Tested through UnityEngine.Object's bool conversion; a download that finishes
            // without a package is reported as a bad package reference.
            if (www)
            {
                // ダウンロード完了
                Singleton<AssetBundleManager>.I.SaftySuccessCallback(successCallback);
            }
            else
            {
                if (failedCallback != null)
                {
                    errorText = "AssetBundle is null(" + url + ")";
                    failedCallback(NetworkErrorCode.ERR_ASSETBUNDLE_BUNDLE_REF_INVALID);
                }
            }
        }, failedCode =>
        {
            DecDownloading(url, version);

            Singleton<AssetBundleManager>.I.SaftyFailedCallback(failedCallback, failedCode);
        }, (kind, progress) =>
        {
            // Background downloads never enter m_downloadRef. For the others the key is present
            // while progress reports Download and is removed when any other kind is reported.
            if (posType != PosType.BACKGROUND)
            {
                if (kind == AssetBundleProgressKind.Download)
                {
                    AddDownloading(url, version);
                }
                else
                {
                    DecDownloading(url, version);
                }
            }

            if (progressCallBack != null)
            {
                progressCallBack(kind, progress);
            }
        });
        Singleton<AssetBundleDownloader>.I.DownloadAssetBundle(info);
    }

    /// <summary>
    /// Runs every frame and does nothing unless the loading view exists.
    /// </summary>
    void Update()
    {
        // 追加ダウンロード中の場合に「ダウンロード中」を手前に表示する
        if (PostUIView.HasInstance() && PostUIView.I.nowloadingView != null)
        {
            if (m_downloadRef.Count > 0)
            {
                // The downloading label is shown only while the loading view is already active; it
                // is hidden whenever no foreground download is tracked.
                if (PostUIView.I.nowloadingView.IsNowloadingActive())
                {
                    PostUIView.I.nowloadingView.ShowDownloading();
                }
            }
            else
            {
                PostUIView.I.nowloadingView.HiddenDownloading();
            }
        }
    }

    public float timeout
    {
        get { return m_timeout; }
    }

    public int retryMax
    {
        get { return m_retryMax; }
    }
}
