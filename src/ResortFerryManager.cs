/*
 * Runs a rotation of ferry views that take turns sailing between an outside point and a port point
 * in the resort background. Each frame, Update reads every ferry's path state. When the current
 * ferry is Standing, Update sends it to the port or back outside. When a ferry's path ends, a
 * coroutine either unloads the port queue and spawns passengers, or hides the ferry for a wait and
 * then hands the turn to the next ferry. Init must run before AddFerry or Update, because both
 * read the background view and the AI manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResortFerryManager : MonoBehaviour
{
	private ResortBgView m_bgView;

	private ResortAIManager m_aiManager;

	[SerializeField]
	private List<FerryView> m_ferryViews = new List<FerryView>();

	[SerializeField]
	private Dictionary<int, FerryView> m_ferryViewIdMap = new Dictionary<int, FerryView>();

	[SerializeField]
	private int m_currentFerryIndex;

	private List<ResortCharaView> m_ferryPortCharaList = new List<ResortCharaView>();

	private bool m_active = true;

	/// <summary>
	/// Base wait in seconds before a hidden ferry may return; WaitOutsideFerry multiplies it by
	/// GameTime.timeScale.
	/// </summary>
	private float FERRY_WAIT_TIME = 7.5f;

	private const float NORMAL_ADD_X = -1f;

	private const float NORMAL_ADD_Z = -2f;

	private const int FERRY_PORT_ENTRY_MAX = 5;

	public void Init(ResortBgView bgView, ResortAIManager aiManager)
	{
		m_bgView = bgView;
		m_aiManager = aiManager;
	}

	public List<FerryView> ferryViews
	{
		get
		{
			return m_ferryViews;
		}
	}

	public Dictionary<int, FerryView> ferryViewIdMap
	{
		get
		{
			return m_ferryViewIdMap;
		}
	}

	public FerryView GetFerryView(int id)
	{
		return m_ferryViews.Find((FerryView x) => x.id == id);
	}

	public FerryView currentFerryView
	{
		get
		{
			return m_ferryViews[m_currentFerryIndex];
		}
	}

	public int ferryCount
	{
		get
		{
			return m_ferryViews.Count;
		}
	}

	public bool ExistFerry(int ferryId)
	{
		return m_ferryViewIdMap.ContainsKey(ferryId);
	}

	/// <summary>
	/// A ferry id that is already known is ignored. A new ferry goes into both the list and the id
	/// map. Refresh then makes it the current ferry, so the rotation restarts from the newly added
	/// ferry.
	/// </summary>
	public void AddFerry(UserPlaneFerry userPlaneFerry, int ferryResourceId, ResortController ctrl)
	{
		if (ExistFerry(userPlaneFerry.id))
		{
			return;
		}
		FerryView ferryView = null;
		FerryView.Create(ref ferryView, userPlaneFerry, m_bgView.ferryRoot, ferryResourceId, false, ctrl, delegate(FerryView instantiatedView)
		{
		});
		m_ferryViews.Add(ferryView);
		m_ferryViewIdMap.Add(userPlaneFerry.id, ferryView);
		Refresh(userPlaneFerry.id);
	}

	/// <summary>
	/// The removed id no longer matches any list entry, so Refresh keeps the old current index. If
	/// that index is now past the end, Update wraps it back to 0.
	/// </summary>
	public void RemoveFerry(int userPlaneFerryId)
	{
		if (ExistFerry(userPlaneFerryId))
		{
			FerryView ferryView = m_ferryViewIdMap[userPlaneFerryId];
			UnityEngine.Object.Destroy(ferryView.gameObject);
			m_ferryViews.Remove(ferryView);
			m_ferryViewIdMap.Remove(userPlaneFerryId);
			Refresh(userPlaneFerryId);
		}
	}

	public void ClearFerry()
	{
		StopAllCoroutines();
		foreach (FerryView ferryView in m_ferryViews)
		{
			UnityEngine.Object.Destroy(ferryView.gameObject);
			UnityEngine.Object.Destroy(m_ferryViewIdMap[ferryView.id].gameObject);
		}
		m_ferryViews.Clear();
		m_ferryViewIdMap.Clear();
	}

	/// <summary>
	/// With the default of -1, the current index stays as it is. The current ferry is placed at the
	/// in point and played, and every other ferry is stopped at the outside point. Clearing
	/// goOutside makes the next Standing trip head to the port.
	/// </summary>
	public void Refresh(int startFerryId = -1)
	{
		StopAllCoroutines();
		if (startFerryId != -1)
		{
			for (int i = 0; i < m_ferryViews.Count; i++)
			{
				if (m_ferryViews[i].id == startFerryId)
				{
					m_currentFerryIndex = i;
				}
			}
		}
		for (int j = 0; j < m_ferryViews.Count; j++)
		{
			m_ferryViews[j].ResetState();
			if (j == m_currentFerryIndex)
			{
				m_ferryViews[j].Play();
				m_ferryViews[j].SetPos(m_bgView.ferryInPoint.position);
			}
			else
			{
				m_ferryViews[j].Stop();
				m_ferryViews[j].SetPos(m_bgView.ferryOutsidePoint.position);
			}
			m_ferryViews[j].goOutside = false;
		}
	}

	public void Active()
	{
		m_active = true;
		m_bgView.ferryPoints[0].gameObject.SetActive(true);
	}

	public void Deactive()
	{
		m_active = false;
		m_bgView.ferryPoints[0].gameObject.SetActive(false);
	}

	/// <summary>
	/// Matches ferries by their Model object, and only the first match is paused.
	/// </summary>
	public void StopFerry(GameObject obj)
	{
		foreach (FerryView ferryView in m_ferryViews)
		{
			if (ferryView.Model == obj)
			{
				ferryView.SetWait(true);
				ferryView.Pause(true);
				break;
			}
		}
	}

	public void PlayFerry(GameObject obj)
	{
		foreach (FerryView ferryView in m_ferryViews)
		{
			if (ferryView.Model == obj)
			{
				ferryView.SetWait(false);
				ferryView.Pause(false);
				break;
			}
		}
	}

	/// <summary>
	/// Copies and clears the port queue first, so characters that register while this coroutine
	/// waits are kept for the next stop. Passenger spawning waits until the AI manager reports its
	/// item bundle as loaded. If fewer distinct model ids come back than requested, they are reused
	/// by modulo. For example, with 5 passengers and 3 ids, the models used are 0, 1, 2, 0, 1. At
	/// the end the ferry is set to Standing with goOutside, so the next Update sends it outside.
	/// </summary>
	private IEnumerator StoppingFerry(FerryView ferryView, int addCharacterCount)
	{
		List<ResortCharaView> list = new List<ResortCharaView>();
		foreach (ResortCharaView item in m_ferryPortCharaList)
		{
			list.Add(item);
		}
		m_ferryPortCharaList.Clear();
		foreach (ResortCharaView item2 in list)
		{
			item2.Remove();
			item2.m_removeLcd = true;
			yield return new WaitForSeconds(0.5f * GameTime.timeScale);
		}
		yield return new WaitForSeconds(1f * GameTime.timeScale);
		while (!m_aiManager.IsItemAssetBundleLoaded())
		{
			yield return null;
		}
		if (addCharacterCount > 0)
		{
			List<int> modelIds = ResortAIManager.GetResortCharacterModelIdsNotRepeat(addCharacterCount);
			for (int i = 0; i < addCharacterCount; i++)
			{
				m_aiManager.AddCharacterGotoBusstop(m_bgView.getOffFerryAppearancePoint.position, ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID, modelIds[i % modelIds.Count], i == 0, false);
				yield return new WaitForSeconds(UnityEngine.Random.Range(1.75f * GameTime.timeScale, 2f * GameTime.timeScale));
			}
			yield return new WaitForSeconds(5f * GameTime.timeScale);
		}
		ferryView.state = PathAgentView.State.Standing;
		ferryView.goOutside = true;
	}

	/// <summary>
	/// Keeps waiting while people entry is over and the port queue is empty. The turn advances only
	/// if this ferry is still the current one, and the index wraps around; with 3 ferries, index 2
	/// becomes 0.
	/// </summary>
	private IEnumerator WaitOutsideFerry(FerryView ferryView)
	{
		ferryView.gameObject.SetActive(false);
		ferryView.SetPos(m_bgView.ferryInPoint.position);
		yield return new WaitForSeconds(FERRY_WAIT_TIME * GameTime.timeScale);
		while (m_aiManager.IsPeopleEntryOver() && m_ferryPortCharaList.Count <= 0)
		{
			yield return null;
		}
		ferryView.state = PathAgentView.State.Standing;
		ferryView.goOutside = false;
		if (m_ferryViews[m_currentFerryIndex].id != ferryView.id)
		{
			yield break;
		}
		if (++m_currentFerryIndex >= m_ferryViews.Count)
		{
			m_currentFerryIndex = 0;
		}
	}

	private void Update()
	{
		foreach (FerryView ferryView in m_ferryViews)
		{
			switch (ferryView.state)
			{
			case PathAgentView.State.Standing:
			{
				// Guards against an index left out of range after a removal.
				if (m_currentFerryIndex >= m_ferryViews.Count)
				{
					m_currentFerryIndex = 0;
				}
				if (m_ferryViews[m_currentFerryIndex].id != ferryView.id)
				{
					break;
				}
				ferryView.Play();
				ferryView.gameObject.SetActive(true);
				if (ferryView.goOutside)
				{
					ferryView.StartPath(new List<Vector3>
					{
						m_bgView.ferryOutsidePoint.position
					}.AsReadOnly());
				}
				else
				{
					ferryView.StartPath(new List<Vector3>
					{
						m_bgView.ferryPoints[0].position
					}.AsReadOnly());
				}
				break;
			}
			case PathAgentView.State.End:
				ferryView.Stop();
				ferryView.state = PathAgentView.State.Stop;
				if (!ferryView.goOutside)
				{
					FerryView component = m_ferryViewIdMap[ferryView.id].gameObject.GetComponent<FerryView>();
					// An arrival spawns no passengers while m_storageOutFirst is set. The flag is
					// then cleared, so the next arrival spawns the ferry's passenger count.
					int addCharacterCount = ((!component.m_storageOutFirst) ? component.userPlaneFerry.passengers : 0);
					StartCoroutine(StoppingFerry(ferryView, addCharacterCount));
					component.m_storageOutFirst = false;
				}
				else
				{
					StartCoroutine(WaitOutsideFerry(ferryView));
				}
				break;
			}
		}
	}

	public void EntryFerryPortChara(ResortCharaView view)
	{
		m_ferryPortCharaList.Add(view);
	}

	/// <summary>
	/// Offset grows along x for the first five characters, then along z. A count of 3 gives (-3, 0,
	/// 0). A count of 7 gives x = -5 and num = -4, so the result is (-5, 0, 4).
	/// </summary>
	public Vector3 GetDiffPos()
	{
		int count = m_ferryPortCharaList.Count;
		float x = ((count > 5) ? (-5f) : ((float)count * -1f));
		float num = ((count <= 5) ? 0f : ((float)(count - 5) * -2f));
		return new Vector3(x, 0f, 0f - num);
	}

	/// <summary>
	/// The port accepts new characters only while fewer than five are queued.
	/// </summary>
	public bool IsFerryPortEntry()
	{
		return m_ferryPortCharaList.Count < 5;
	}
}
