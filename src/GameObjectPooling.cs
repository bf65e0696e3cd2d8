/*
 * Keeps reusable instances of prefabs, with one stack of idle objects per type key. Get pops an
 * idle object of that type, or instantiates the registered prefab when none is left. Save
 * deactivates an object and pushes it on its type's stack. Every instance created is also listed
 * in m_objects, so Dispose destroys them all, whether idle or still handed out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances of each type's prefab, handed out by Get and taken back by Save for reuse.
/// </summary>
public class GameObjectPooling<T, U> : IDisposable
	where T : struct, IComparable, IFormattable, IConvertible
	where U : GameObjectPrefab<T>
{
	protected Dictionary<T, U> m_prefabs = new Dictionary<T, U>();
	protected Dictionary<T, Stack<GameObject>> m_pools = new Dictionary<T, Stack<GameObject>>();
	protected List<GameObject> m_objects = new List<GameObject>();

	public GameObjectPooling(List<U> prefabs)
	{
		if (prefabs == null)
		{
			return;
		}
		foreach (var prefab in prefabs)
		{
			// A later prefab with the same Type replaces an earlier one; a null list leaves the
			// map empty, so Get then returns null.
			m_prefabs[prefab.Type] = prefab;
		}
	}

	public GameObject Get(T type, Transform parent, Vector3 scale)
	{
		GameObject obj = null;
		Stack<GameObject> pool;
		if (m_pools.TryGetValue(type, out pool))
		{
			// Destroyed objects compare equal to null in Unity, so stale entries are popped and
			// dropped until a live one turns up or the stack is empty.
			while (obj == null && pool.Count > 0)
			{
				obj = pool.Pop();
			}
		}
		if (obj == null)
		{
			U prefab;
			if (!m_prefabs.TryGetValue(type, out prefab) || prefab.prefab == null)
			{
				return null;
			}
			obj = (GameObject)UnityEngine.Object.Instantiate(prefab.prefab);
			m_objects.Add(obj);
		}
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = scale;
		obj.SetActive(true);
		return obj;
	}

	public void Save(T type, GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		obj.SetActive(false);
		Stack<GameObject> pool;
		if (!m_pools.TryGetValue(type, out pool))
		{
			pool = new Stack<GameObject>();
			m_pools.Add(type, pool);
		}
		// Without this check, an object saved twice could be handed out by two Gets at once.
		if (!pool.Contains(obj))
		{
			pool.Push(obj);
		}
	}

	public void Dispose()
	{
		foreach (var obj in m_objects)
		{
			if (obj != null)
			{
				UnityEngine.Object.Destroy(obj);
			}
		}
		m_objects.Clear();
		m_pools.Clear();
	}
}
