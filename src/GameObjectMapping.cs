using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance per type, made from the type's prefab when first needed, then shown and hidden again.
/// </summary>
public class GameObjectMapping<T, U> : IDisposable
	where T : struct, IComparable, IFormattable, IConvertible
	where U : GameObjectPrefab<T>
{
	protected Dictionary<T, U> m_prefabs = new Dictionary<T, U>();
	protected Dictionary<T, GameObject> m_objects = new Dictionary<T, GameObject>();
	protected List<DepthPriorityPanel> m_depthPriorityPanels = new List<DepthPriorityPanel>();

	public GameObjectMapping(List<U> prefabs)
	{
		if (prefabs == null)
		{
			return;
		}
		foreach (var prefab in prefabs)
		{
			m_prefabs[prefab.Type] = prefab;
		}
	}

	public void AddDepthPriorityPanels(List<DepthPriorityPanel> panels)
	{
		if (panels != null)
		{
			m_depthPriorityPanels.AddRange(panels);
		}
	}

	public void AddDepthPriority(DepthPriority depthPriority, UIPanel panel)
	{
		m_depthPriorityPanels.Add(new DepthPriorityPanel(depthPriority, panel));
	}

	/// <summary>
	/// The prefab object of the type.
	/// </summary>
	public GameObject GetPrefab(T type)
	{
		var prefab = GetPrefabData(type);
		return prefab != null ? prefab.prefab : null;
	}

	private U GetPrefabData(T type)
	{
		U prefab;
		m_prefabs.TryGetValue(type, out prefab);
		return prefab;
	}

	public Transform GetDefaultParent(T type)
	{
		var prefab = GetPrefabData(type);
		if (prefab == null)
		{
			return null;
		}
		foreach (var item in m_depthPriorityPanels)
		{
			if (item.depthPriority == prefab.depthPriority && item.panel != null)
			{
				return item.panel.transform;
			}
		}
		return prefab.parent;
	}

	public bool ContainsKey(T type)
	{
		return m_objects.ContainsKey(type) && m_objects[type] != null;
	}

	/// <summary>
	/// Makes a new instance under parent, with the prefab's own local transform where none is given; the mapping keeps the
	/// last one made of each type.
	/// </summary>
	public GameObject Instantiate(T type, Transform parent = null, Vector3? localScale = null, Vector3? localPosition = null, Quaternion? localRotation = null, int? layer = null)
	{
		var prefab = GetPrefabData(type);
		if (prefab == null || prefab.prefab == null)
		{
			return null;
		}
		var obj = Place((GameObject)UnityEngine.Object.Instantiate(prefab.prefab), prefab.prefab, parent, localScale, localPosition, localRotation, layer);
		m_objects[type] = obj;
		return obj;
	}

	private static GameObject Place(GameObject obj, GameObject asset, Transform parent, Vector3? localScale, Vector3? localPosition, Quaternion? localRotation, int? layer)
	{
		if (parent != null)
		{
			obj.transform.parent = parent;
		}
		obj.transform.localScale = localScale ?? asset.transform.localScale;
		obj.transform.localPosition = localPosition ?? asset.transform.localPosition;
		obj.transform.localRotation = localRotation ?? asset.transform.localRotation;
		if (layer.HasValue)
		{
			foreach (var child in obj.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = layer.Value;
			}
		}
		return obj;
	}

	/// <summary>
	/// The instance of the type, made (with the prefab's own place) when there is none yet.
	/// </summary>
	public GameObject Get(T type)
	{
		return Find(type) ?? Instantiate(type);
	}

	private GameObject Find(T type)
	{
		GameObject obj;
		m_objects.TryGetValue(type, out obj);
		return obj;
	}

	/// <summary>
	/// The instance of the type, made when there is none yet.
	/// </summary>
	public GameObject Get(T type, Transform parent, Vector3? localScale = null, Vector3? localPosition = null, Quaternion? localRotation = null, int? layer = null)
	{
		var obj = Find(type);
		if (obj == null)
		{
			obj = Instantiate(type, parent, localScale, localPosition, localRotation, layer);
		}
		return obj;
	}

	/// <summary>
	/// Shows the type's instance under parent, restarting it; offsetPos moves it from the prefab's position.
	/// </summary>
	public GameObject Show(T type, Transform parent, Vector3? localScale = null, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? offsetPos = null)
	{
		var prefab = GetPrefabData(type);
		if (prefab == null || prefab.prefab == null)
		{
			return null;
		}
		if (offsetPos.HasValue && !localPosition.HasValue)
		{
			localPosition = prefab.prefab.transform.localPosition + offsetPos.Value;
		}
		var obj = Find(type);
		if (obj == null)
		{
			obj = Instantiate(type, parent, localScale, localPosition, localRotation);
		}
		else
		{
			Place(obj, prefab.prefab, parent, localScale, localPosition, localRotation, null);
		}
		obj.SetActive(false);
		obj.SetActive(true);
		return obj;
	}

	/// <summary>
	/// Loads the type's prefab from its asset bundle when the server's bundle info names one, then makes an instance under
	/// parent and hands it on.
	/// </summary>
	public void LoadAsync(T type, Action<GameObject> callback, Transform parent, Vector3? localScale = null, int? layer = null)
	{
		var prefab = GetPrefabData(type);
		if (prefab == null)
		{
			return;
		}
		prefab.LoadAsync(asset =>
		{
			var obj = Place((GameObject)UnityEngine.Object.Instantiate(asset), asset, parent, localScale, null, null, layer);
			m_objects[type] = obj;
			if (callback != null)
			{
				callback(obj);
			}
		});
	}

	public void Hide(T type)
	{
		var obj = Find(type);
		if (obj != null)
		{
			obj.SetActive(false);
		}
	}

	public void HideAll()
	{
		foreach (var obj in m_objects.Values)
		{
			if (obj != null)
			{
				obj.SetActive(false);
			}
		}
	}

	public void Destroy(T type)
	{
		var obj = Find(type);
		if (obj != null)
		{
			UnityEngine.Object.Destroy(obj);
		}
		m_objects.Remove(type);
	}

	public void Dispose()
	{
		foreach (var obj in m_objects.Values)
		{
			if (obj != null)
			{
				UnityEngine.Object.Destroy(obj);
			}
		}
		m_objects.Clear();
	}
}
