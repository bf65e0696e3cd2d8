using System;
using UnityEngine;

/// <summary>
/// A prefab of one type of effect, with the parent it is shown under by default. The server's bundle info may replace it by an asset bundle asset.
/// </summary>
[Serializable]
public class GameObjectPrefab<T> where T : struct, IComparable, IFormattable, IConvertible
{
	[SerializeField]
	protected T m_type;

	[SerializeField]
	protected GameObject m_prefab;

	[SerializeField]
	protected Transform m_parent;

	[SerializeField]
	protected DepthPriority m_depthPriority = DepthPriority.None;

	protected string m_assetBundleLabel;
	protected string m_assetName;

	public T Type { get { return m_type; } }

	public Transform parent { get { return m_parent; } }

	public DepthPriority depthPriority { get { return m_depthPriority; } }

	public GameObject prefab
	{
		get
		{
			if (!string.IsNullOrEmpty(m_assetBundleLabel))
			{
				GameObject asset;
				if (Singleton<AssetBundleManager>.I.TryGetValue<GameObject>(m_assetBundleLabel, m_assetName, out asset))
				{
					return asset;
				}
			}
			return m_prefab;
		}
	}

	/// <summary>
	/// Hands on the prefab, loading it from its asset bundle first when it has one.
	/// </summary>
	public void LoadAsync(Action<GameObject> callback)
	{
		if (string.IsNullOrEmpty(m_assetBundleLabel))
		{
			if (m_prefab != null)
			{
				callback(m_prefab);
			}
			return;
		}
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(m_assetBundleLabel, m_assetName, asset => callback(asset));
	}

	public void SetAssetBundle(T type, string label, string name)
	{
		m_type = type;
		m_assetBundleLabel = label;
		m_assetName = name;
	}
}
