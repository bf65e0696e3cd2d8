using System.Collections.Generic;
using UnityEngine;

public static class ExtensionMethod
{
	public static bool GetActive(this GameObject gameObject)
	{
		return gameObject.activeInHierarchy;
	}

	public static bool GetActive(this Component component)
	{
		return component.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// The transform's direct children, the inactive ones too unless includeInactive is false.
	/// </summary>
	public static List<Transform> GetChildren(this Transform transform, bool includeInactive = true)
	{
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			if (includeInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		return children;
	}

	public static void SetLayer(this GameObject gameObject, int layer, bool recursive = false)
	{
		gameObject.layer = layer;
		if (!recursive)
		{
			return;
		}
		foreach (var child in gameObject.GetComponentsInChildren<Transform>(true))
		{
			child.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Puts the transform under parent (where one is given; else it stays where it is) with no offset, rotation or scale of its own.
	/// </summary>
	public static void Initialize(this Transform transform, Transform parent = null)
	{
		if (parent != null)
		{
			transform.parent = parent;
		}
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
	{
		var component = gameObject.GetComponent<T>();
		if (component == null)
		{
			component = gameObject.AddComponent<T>();
		}
		return component;
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		return component.gameObject.GetOrAddComponent<T>();
	}
}
