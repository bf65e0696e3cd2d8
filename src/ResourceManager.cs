using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from Resources and from asset bundles through AssetBundleManager, and keeps the progress of the bundles a scene waits for.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
	private List<string> m_loadingAssetBundles = new List<string>();
	private List<string> m_syncAssetBundles = new List<string>();
	private float m_currentProgress;

	/// <summary>
	/// The share of the bundles asked for by LoadAssetBundleAsync that is loaded, from 0 to 1.
	/// </summary>
	public float loadingProgress
	{
		get
		{
			if (m_loadingAssetBundles.Count == 0)
			{
				return 1f;
			}
			int loaded = 0;
			foreach (var label in m_loadingAssetBundles)
			{
				if (Singleton<AssetBundleManager>.I.IsLoaded(label))
				{
					loaded++;
				}
			}
			if (loaded == m_loadingAssetBundles.Count)
			{
				return 1f;
			}
			return Mathf.Clamp01((loaded + m_currentProgress) / m_loadingAssetBundles.Count);
		}
	}

	public Object Load(string path)
	{
		return Resources.Load(path);
	}

	public T Load<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}

	/// <summary>
	/// Loads an asset from its bundle and hands it on; with syncLoading an asset already loaded is handed on at once.
	/// </summary>
	public void LoadAsync<T>(string path, string assetName, AssetBundleLoadedSuccessCallback<T> successCallback, AssetBundleFailedCallback failedCallback = null, AssetBundleProgressCallback progressCallback = null, bool unloadAssetBundle = false, PosType posType = PosType.TAIL, bool syncLoading = false) where T : Object
	{
		T asset;
		if (syncLoading && Singleton<AssetBundleManager>.I.TryGetValue<T>(path, assetName, out asset))
		{
			if (successCallback != null)
			{
				successCallback(asset);
			}
			return;
		}
		Singleton<AssetBundleManager>.I.LoadAsync<T>(path, assetName, successCallback, failedCallback, progressCallback, unloadAssetBundle, posType);
	}

	public void InstantiateGameObjectAsync(string path, string assetName, AssetBundleInstantiateGameObjectSuccessCallback successCallback, AssetBundleFailedCallback failedCallback = null, Transform tempParent = null, Vector3? localPosition = null, bool unloadAsset = false, PosType posType = PosType.TAIL, bool syncLoading = false)
	{
		LoadAsync<GameObject>(path, assetName, asset =>
		{
			var newObject = (GameObject)Object.Instantiate(asset);
			if (tempParent != null)
			{
				newObject.transform.parent = tempParent;
			}
			if (localPosition != null)
			{
				newObject.transform.localPosition = localPosition.Value;
			}
			if (successCallback != null)
			{
				successCallback(newObject);
			}
		}, failedCallback, null, unloadAsset, posType, syncLoading);
	}

	/// <summary>
	/// Loads whole bundles for the scene; the bundles of the scene before are released when the next scene starts (ReleaseSyncAssetBundle).
	/// </summary>
	public void LoadAssetBundleAsync(List<string> labels, AssetBundleSuccessCallback successCallback = null)
	{
		m_syncAssetBundles.AddRange(labels);
		LoadAssetBundleAsyncWithoutClearCache(labels, successCallback, true);
	}

	public void LoadAssetBundleAsyncWithoutClearCache(List<string> labels, AssetBundleSuccessCallback successCallback = null, bool trackProgress = true)
	{
		var loadInfos = new List<AssetBundleManager.LoadInfo>();
		foreach (var label in labels)
		{
			if (trackProgress && !m_loadingAssetBundles.Contains(label))
			{
				m_loadingAssetBundles.Add(label);
			}
			if (!Singleton<AssetBundleManager>.I.IsLoaded(label))
			{
				loadInfos.Add(new AssetBundleManager.LoadInfo(label, null));
			}
		}
		m_currentProgress = 0f;
		Singleton<AssetBundleManager>.I.LoadAsync<Object>(loadInfos, () =>
		{
			m_currentProgress = 0f;
			Singleton<AssetBundleManager>.I.SaftySuccessCallback(successCallback);
		}, null, errorCode =>
		{
			Debug.LogError("ResourceManager: loading bundles failed: " + errorCode);
		}, (kind, progress) =>
		{
			m_currentProgress = progress;
		});
	}

	public void StopLoadingAssetBundles()
	{
		m_loadingAssetBundles.Clear();
		Singleton<AssetBundleManager>.I.StopLoadRequest();
	}

	public void ReleaseSyncAssetBundle()
	{
		if (m_syncAssetBundles.Count > 0)
		{
			Singleton<AssetBundleManager>.I.Release(new List<string>(m_syncAssetBundles));
			m_syncAssetBundles.Clear();
		}
		m_loadingAssetBundles.Clear();
	}

	/// <summary>
	/// Frees unused assets; with releaseAll also every loaded bundle.
	/// </summary>
	public void GC(bool releaseAll)
	{
		if (releaseAll)
		{
			Singleton<AssetBundleManager>.I.ReleaseAll();
			m_syncAssetBundles.Clear();
			m_loadingAssetBundles.Clear();
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
