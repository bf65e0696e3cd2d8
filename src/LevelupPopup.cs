/*
 * Runs the level-up popup. ShowLevelupEffect turns on the camera, fires the animator trigger and
 * waits 0.5 s before updateLevelupData fills in the texts. That method makes one LevelupNewItem
 * for each new building, bus and plane/ferry entry in the dictionary, lays them out in a centred
 * row, and works out the old and new exchange chip values. The chip panel then appears through
 * DispExchangeChip, which is either started by a 1.6 s coroutine when no items were made or called
 * from outside. SetCamera must come before showing, since m_camera is used without checks.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class LevelupPopup : MonoBehaviour
{
	private Camera m_camera;
	
	private bool m_isOpen = false;

	/// <summary>
	/// Set when the chip panel replaces the item row and cleared on close, so IsDispExchangeChip
	/// answers true at most once per opening.
	/// </summary>
	private bool m_isExchange = false;

	public bool isOpen { get { return m_isOpen;} }
	
	[SerializeField] private Animator m_animator;
	
	[SerializeField] private exSpriteFont m_messageText;
	
	[SerializeField] private exSpriteFont m_levelText;

	/// <summary>
	/// One entry parsed from "newBuildings". Any missing key falls back to 0 through Util.ParseInt.
	/// </summary>
	private struct NewBuildingInfo
	{
		public int buildingId;
		public int buildCount;
		public int newFlag;
		public int oldCount;
	}
	
	private List<NewBuildingInfo>	m_newBuildingInfo = new List<NewBuildingInfo>();

	/// <summary>
	/// Reads m_level and m_dic when the delay ends, not when it starts, so a later
	/// ShowLevelupEffect call changes what gets shown.
	/// </summary>
	private IEnumerator setLevelupData()
	{
		yield return new WaitForSeconds(0.5f);
		updateLevelupData(m_level, m_dic);
		yield break;
	}

	public void ShowLevelupEffect(int level, Dictionary<string, object> dic)
	{
		m_isOpen = true;
		
		// Stops a pending closeCamera, so reopening within 1 s of a close does not switch the
		// camera off during the new display.
		if (m_closeCamera != null)
		{
			StopCoroutine(m_closeCamera);
			m_closeCamera = null;
		}

		m_camera.gameObject.SetActive(true);

		m_level = level;
		m_dic = dic;

		m_animator.SetTrigger("ShowLevelup");

		StartCoroutine(setLevelupData());
	}
	
	public void CloseLevelupEffect()
	{
		m_isOpen = false;

		m_animator.SetTrigger("CloseLevelup");

		m_chipParent.SetActive(false);
		m_waku.gameObject.SetActive(true);
		m_transNewItems.gameObject.SetActive(true);

		m_isExchange = false;

		// The coroutine is kept so ShowLevelupEffect can stop it.
		m_closeCamera = closeCamera();
        StartCoroutine(m_closeCamera);
	}
	
	private IEnumerator closeCamera()
	{
		yield return new WaitForSeconds(1f);
		m_camera.gameObject.SetActive(false);
	}
	
	public void ShowLevelupLoop()
	{
		m_animator.SetTrigger("ShowLevelupLoop");

		// Only items built by the latest updateLevelupData are in this list.
		foreach (var newItem in m_objNewItems)
		{
			newItem.ActivateEffect();
		}
	}

	void PlaySound(int sound)
	{
        Singleton<SoundManager>.I.PlaySound( sound, false, false, 1 );
	}
	
	public void SetCamera(Camera cam)
	{
		m_camera = cam;
		m_messageText.renderCamera = cam;
		m_levelText.renderCamera = cam;
		
		m_Bg.renderCamera = cam;
		m_waku.renderCamera = cam;
		
		// The camera stays off until ShowLevelupEffect turns it on.
		m_camera.gameObject.SetActive(false);
	}

	public int NewBuildingCount { get { return m_newBuildingCount; } }

	public void AddNewBuildingCount(int newBuildingCount)
	{
		// Adds to the serialized total instead of replacing it.
		m_newBuildingCount += newBuildingCount;
	}

	private List<NewBuildingInfo> ParseNewBuildings(Dictionary<string, object> dic)
	{
		var result = new List<NewBuildingInfo>();
		// A missing key or a value that is not a list gives an empty result, so no building items
		// are made.
		if (!dic.ContainsKey("newBuildings"))
		{
			return result;
		}

		var newBuildingsArray = dic["newBuildings"] as List<object>;
		if (newBuildingsArray == null)
		{
			return result;
		}

		for (int i = 0; i < newBuildingsArray.Count; i++)
		{
			var value = newBuildingsArray[i];
			var dict = value as Dictionary<string,object>;
			NewBuildingInfo tmpNewBuildingInfo;
			tmpNewBuildingInfo.buildingId = Util.ParseInt (dict, "bId", 0);
			tmpNewBuildingInfo.buildCount = Util.ParseInt (dict, "addCnt", 0);
			tmpNewBuildingInfo.newFlag = Util.ParseInt (dict, "new", 0);
			tmpNewBuildingInfo.oldCount = Util.ParseInt (dict, "oldCnt", 0);
			result.Add(tmpNewBuildingInfo);
		}
		return result;
	}

	private void updateLevelupData(int level, Dictionary<string, object> dic)
	{
		m_messageText.text = string.Empty;
		m_levelText.text = level.ToString();
		m_levelText.transform.gameObject.SetActive(false);

		m_popup.transform.localPosition = Vector3.zero;
		m_Bg.transform.localPosition = new Vector3(0, 0, 100);

		m_messageText.text = Util.GetString("LEVELUP_MESSAGE");
		
		//もし、建物があれば取得して表示する（新規データ取得のたびに更新する）
		foreach (var newItem in m_objNewItems)
		{
			// Items from the previous level-up are destroyed first, so repeated popups do not pile
			// items up.
			Destroy(newItem.gameObject);
		}
		m_objNewItems.Clear();
		m_newBuildingInfo = ParseNewBuildings(dic);
		if (m_newBuildingInfo.Count > 0)
		{
			foreach(NewBuildingInfo newBuilding in m_newBuildingInfo)
			{
				// 建物名を取得、1件も建っていない場合はnullで帰ってくる
				Building building = Singleton<ServerDataManager>.I.GetBuilding(newBuilding.buildingId);
				
				LevelupNewItem newItem = (LevelupNewItem)Instantiate(m_prefabNewItem);

				// The count shown is addCnt minus oldCnt. For example, 5 and 3 give 2, shown after
				// the UNIT_PLUS string, and only when newFlag is not 1.
				int buildCount = newBuilding.buildCount - newBuilding.oldCount;
                newItem.InitBuildingSpriteRenderer(building.id, new Vector3(0f, -50f, -1.5f), Vector3.one * 0.7f, building.name, m_camera, newBuilding.newFlag, buildCount);
				newItem.transform.parent = m_transNewItems;
				newItem.transform.localScale = Vector3.one;
				
				m_objNewItems.Add(newItem);
			}
		}

		// 車取得
		if (dic.ContainsKey("newBusIds"))
		{
			List<object> newBusIds = dic["newBusIds"] as List<object>;
			foreach( object busId in newBusIds )
			{
				// Ids come in as boxed objects, and Convert.ToInt32 accepts any numeric boxed
				// type.
				int id = System.Convert.ToInt32(busId);
				Bus bus = Singleton<CasinoApp>.I.GetBus(id);

				LevelupNewItem newItem = (LevelupNewItem)Instantiate(m_prefabNewItem);

				newItem.InitTrafficSpriteRenderer(bus.modelId, new Vector3(0f, 10f, -1.5f), Vector3.one * 0.8f, bus.name, m_camera);
				newItem.transform.parent = m_transNewItems;
				newItem.transform.localScale = Vector3.one;
				
				m_objNewItems.Add(newItem);
			}
		}

		// フェリー取得
		if (dic.ContainsKey("newPlaneFerryIds"))
		{
			List<object> newPlaneFerryIds = dic["newPlaneFerryIds"] as List<object>;
			foreach(object planeFerryId in newPlaneFerryIds)
			{
				int id = System.Convert.ToInt32(planeFerryId);
				PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(id);
				
				LevelupNewItem newItem = (LevelupNewItem)Instantiate(m_prefabNewItem);

				newItem.InitTrafficSpriteRenderer(planeFerry.modelId, new Vector3(0f, 10f, -1.5f), Vector3.one * 0.8f, planeFerry.name, m_camera);
				newItem.transform.parent = m_transNewItems;
				newItem.transform.localScale = Vector3.one;
				
				m_objNewItems.Add(newItem);
			}
		}
		
		if(m_objNewItems.Count > 0)
		{
			// Items are spaced 260 apart around zero. With 3 items startX is -260, so x = -260, 0,
			// 260, and the frame below becomes 240 + 780 = 1020 wide.
			float startX = -130 * (m_objNewItems.Count - 1);

			var index = 0;

			foreach (var newItem in m_objNewItems)
			{
				newItem.transform.localPosition = new Vector3(260 * index + startX, 0, -10);
				index++;
			}

			m_waku.width = 240f + 260f * m_objNewItems.Count;
		}
		else
		{
			// With no items, the frame and the message are hidden.
			m_waku.gameObject.SetActive(false);
			m_messageText.gameObject.SetActive(false);
		}

		// A rate of zero or less is treated as 1, which avoids dividing by zero.
		// IsDispExchangeChip uses the same rule, so both compare values on the same scale.
		var rate = Singleton<ServerDataManager>.I.user.breakThroughEffectRate;
		if (rate <= 0)
		{
			rate = 1;
		}

		var nowExchange = Util.ConvertLong(Singleton<ServerDataManager>.I.user.exchangeChip / rate);
		var add = Util.ParseLong( dic, "addExChip" );
		// exchangeChip 1200 with rate 2 gives 600 now. An addExChip of 100 makes the old value
		// 500.
		m_oldExchange = nowExchange - add;
		m_chipOldText.text = m_oldExchange.ToString();
		m_chipNewText.text = nowExchange.ToString();

		// 建物追加処理呼ばない場合はここでスフィアを表示させる
		if (m_objNewItems.Count <= 0)
		{
			StartCoroutine(firstDispExchangeChip());
		}
	}

	private long m_oldExchange;

	public void ShowSpecular()
	{
		m_buleStarSpecular.startSpecular = true;
	}

	public bool IsDispExchangeChip()
	{
		var rate = Singleton<ServerDataManager>.I.user.breakThroughEffectRate;
		if (rate <= 0)
		{
			rate = 1;
		}

		var nowExchange = Util.ConvertLong(Singleton<ServerDataManager>.I.user.exchangeChip / rate);

		// True only while the chip panel is not yet shown and the scaled chip count is above the
		// value before the level-up.
		return !m_isExchange && nowExchange > m_oldExchange;
	}

	private IEnumerator firstDispExchangeChip()
	{
		yield return new WaitForSeconds(1.6f);
		DispExchangeChip();
	}

	/// <summary>
	/// Swaps the frame and item row for the chip panel. CloseLevelupEffect switches them back.
	/// </summary>
	public void DispExchangeChip()
	{
		m_chipParent.SetActive(true);
		m_waku.gameObject.SetActive(false);
		m_transNewItems.gameObject.SetActive(false);

		m_isExchange = true;
	}

	private Dictionary<string, object> m_dic;

	private int m_level;
	
	[SerializeField] private GameObject m_popup;
	
	private List<LevelupNewItem> m_objNewItems = new List<LevelupNewItem>();
	[SerializeField] private exSprite m_Bg;
	[SerializeField] private exSpriteBorder m_waku;
	
	[SerializeField] private LevelupNewItem m_prefabNewItem;

	[SerializeField] private Transform m_transNewItems;

	[SerializeField] private BlueStarSpecular m_buleStarSpecular;

	[SerializeField] private GameObject m_chipParent;

	[SerializeField] private exSpriteFont m_chipOldText;

	[SerializeField] private exSpriteFont m_chipNewText;

	private System.Collections.IEnumerator m_closeCamera = null;

	[SerializeField] private int m_newBuildingCount;
}
