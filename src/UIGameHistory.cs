/*
 * Keeps a bounded queue of result objects laid out by the attached CasinoUIGrid. AddResult
 * instantiates children of this transform until m_MaxHistoryCount exist, then recycles the oldest;
 * Reposition renames them by age and asks the grid to lay them out again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(CasinoUIGrid))]
public class UIGameHistory : MonoBehaviour
{
	[SerializeField]
	protected Camera m_RenderCamera;
	[SerializeField]
	protected GameObject m_ResultPrefab;
	protected CasinoUIGrid m_Grid;

	/// <summary>
	/// 履歴表示する件数
	/// </summary>
	[SerializeField]
	protected int m_MaxHistoryCount = 10;
	protected Queue<GameObject> m_ResultHistory = new Queue<GameObject>();

	// Use this for initialization
	void Start()
	{
		m_Grid = GetComponent<CasinoUIGrid>();
	}

	protected GameObject AddResult()
	{
		GameObject obj;
		if (m_ResultHistory.Count < m_MaxHistoryCount)
		{
			obj = (GameObject)Object.Instantiate(m_ResultPrefab);
			var _transform = obj.transform;
			_transform.parent        = transform;
			_transform.localScale    = Vector3.one;
			_transform.localRotation = Quaternion.identity;
		}
		else
		{
			// At capacity the oldest object is taken and re-enqueued at the back, so the caller
			// overwrites it as the newest entry.
			obj = m_ResultHistory.Dequeue();
		}
		m_ResultHistory.Enqueue(obj);

		return obj;
	}

	/// <summary>
	/// GameHistoryは常に表示する。
	/// </summary>
	public void UpdateShow()
	{
		foreach (var obj in m_ResultHistory)
		{
			obj.SetActive(true);
		}

		Reposition();
	}

	protected void Reposition()
	{
		var count = m_ResultHistory.Count;
		foreach (var obj in m_ResultHistory)
		{
			// Names count down in queue order: with 3 entries the oldest becomes Result_03 and the
			// newest Result_01.
			obj.name = string.Format("Result_{0:00}", count);
			count--;
		}

		m_Grid.Reposition();
	}
}
