/*
 * Shows a three-tab achievement window. Show fetches the achievement list from the server and
 * sorts it by id, then _OnShow plays the secretary talk animation and opens the requested tab.
 * ChangeTab swaps the panels and tab highlights, clears the old rows and runs _CreateList.
 * _CreateList updates progress, flags newly reached goals as achieved, filters and dedupes the
 * entries by condition, and lays out one row prefab for each one that remains. HandleTouchEvent
 * reads Unity's per-frame input to route taps and Escape, and it ignores input while the
 * speech-bubble tween runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NativeAchievementView : MonoBehaviour
{
	/// <summary>
	/// Tab identifiers. RESORT and CASINO are also compared against Achievement.icon in
	/// _CreateList, so an achievement's icon value decides which of those two tabs lists it.
	/// </summary>
	public const int TYPE_RESORT = 1;
	public const int TYPE_CASINO = 2;
	public const int TYPE_ACHIEVEMENT = 3;

	[SerializeField] Camera m_cam = null;

	bool m_isOpen;

	/// <summary>
	/// Spawned rows keyed by achievement id. Dictionary.Add throws on a repeated id, so
	/// ClearObjects must empty this before _CreateList rebuilds it.
	/// </summary>
	[SerializeField] Dictionary<int, NativeAchievementList> m_nativeAchievementListPrefabList = new Dictionary<int, NativeAchievementList>();
	[SerializeField] NativeAchievementList m_prefabNativeAchievementList;

	[SerializeField] List<Achievement> m_nativeAchievementList = new List<Achievement>();
	/// <summary>
	/// Achievements that _CreateList found newly complete, keyed by id. It is cleared on each Show
	/// and exposed to callers through laterNotifyNativeAchievementList.
	/// </summary>
	[SerializeField] Dictionary<int, Achievement> m_laterNotifyNativeAchievementList = new Dictionary<int, Achievement>();

	[SerializeField] UIPanel				m_nativeAchievementListResortPos;
	[SerializeField] UIScrollBar			m_scrollAchievementListResort;

	[SerializeField] UIPanel 				m_nativeAchievementListCasinoPos;
	[SerializeField] UIScrollBar			m_scrollAchievementListCasino;

	[SerializeField] UIPanel 				m_nativeAchievementListPos;
	[SerializeField] UIScrollBar			m_scrollAchievementList;

	[SerializeField] Camera m_mainCamera	= null;
	System.Action m_closeCallBack			= null;

	[SerializeField] GameObject	m_objSignInButton;
	[SerializeField] UILabel m_clearAchievementText;
	System.Action m_closeAction = null;

	/// <summary>
	/// Pool of remaining secretary line indices. GetSecretaryStringKey removes each pick, so a line
	/// is not repeated until the pool is refilled.
	/// </summary>
	[SerializeField] List<int> m_secretaryStringKeys = new List<int>();

	[SerializeField] public TypingText m_talkPlayerText;

	TalkPlayer m_talkPlayer;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public Camera MainCamera
	{
		get { return m_mainCamera; }
		set { m_mainCamera = value; }
	}
	
	public Dictionary<int, Achievement> laterNotifyNativeAchievementList
	{
		get { return m_laterNotifyNativeAchievementList; }
	}

	public System.Action CloseCallBack
	{
		set { m_closeCallBack = value; }
	}

	/// <summary>
	/// Toggles the label's parent object as a badge; a count of zero or below hides it and leaves
	/// the old text in place.
	/// </summary>
	public void DrawClearAchievementText(int count)
	{
		if(count > 0)
		{
			m_clearAchievementText.text = count.ToString();
			m_clearAchievementText.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_clearAchievementText.transform.parent.gameObject.SetActive(false);
		}
	}

	void Awake() 
	{
		m_objSignInButton.SetActive(false);
	}
	
	void ClearObjects()
	{
		// The string form matches the coroutine that ChangeTab starts by name, and StopCoroutine
		// by name only affects coroutines started that way.
		StopCoroutine("_CreateList");
	
		foreach(Transform obj in m_nativeAchievementListResortPos.transform.GetChildren())
		{
			Destroy(obj.gameObject);
		}
		
		foreach(Transform obj in m_nativeAchievementListCasinoPos.transform.GetChildren())
		{
			Destroy(obj.gameObject);
		}
		
		foreach(Transform obj in m_nativeAchievementListPos.transform.GetChildren())
		{
			Destroy(obj.gameObject);
		}

		m_nativeAchievementListPrefabList.Clear();

		m_scrollAchievementListResort.value = 0.0f;
		m_scrollAchievementListCasino.value = 0.0f;
		m_scrollAchievementList.value = 0.0f;
	}
	
	/// <summary>
	/// Ignored while already open. The window stays hidden and the bubble stays at zero scale until
	/// the server reply arrives. m_activeTab is reset to 0 so that ChangeTab does not skip the
	/// requested tab as already active.
	/// </summary>
	public void Show(int showTab, System.Action closeAction=null)
	{
		if ( m_isOpen ) { return; } 
		m_isOpen = true;
		m_isTween = true;
		m_laterNotifyNativeAchievementList.Clear();
		ClearObjects();
		m_activeTab = 0;
		gameObject.SetActive(false);
		m_objFukidashi.transform.localScale = Vector3.zero;
		m_closeAction = closeAction;

		Singleton<NetworkManager>.I.Post(
			"/ajax/nativeachievement/list"
			,null
			,null
			,dic =>
			{
				gameObject.SetActive(true);
				m_nativeAchievementList = Singleton<ServerDataManager>.I.ParseAchievement(dic);
				// Sorts by ascending id. This order also decides which achievement wins the
				// per-condition dedupe in _CreateList.
				m_nativeAchievementList.Sort	(
				(p1, p2)=>
				{
					return (p1.id - p2.id);
				}
				);

				_OnShow(showTab);
				CheckClearAchievement();
			}
			,null
			,NetworkManager.RequestOptions.NONE
		);
	}
	
	/// <summary>
	/// The count is read before CreateClearAchievement runs. When it is 0, the badge is therefore
	/// drawn from that 0 and stays hidden in this call.
	/// </summary>
	public void CheckClearAchievement()
	{
		int count = Singleton<LocalDataManager>.I.ClearAchievementCount();
		if(count == 0)
		{
			Singleton<LocalDataManager>.I.CreateClearAchievement();
		}

		DrawClearAchievementText(count);
	}

	/// <summary>
	/// Loads the prefab under this transform on first access, scales it by 350 and gives it empty
	/// play and hide handlers. Later reads return the same instance.
	/// </summary>
	public TalkPlayer talkPlayer
	{
		get
		{
			if (m_talkPlayer == null)
			{
				Util.GetResourceObject(ref m_talkPlayer
					 , "prefabs/View/Common/TalkPLayer", transform, Vector3.zero);

				m_talkPlayer.transform.localScale = Vector3.one * 350f;
				m_talkPlayer.OnPlay = () => {};
				m_talkPlayer.OnHide = () => {};
			}

			return m_talkPlayer;
		}
	}
	
	/// <summary>
	/// Refills the pool with 0 to 13 when it is empty, then draws one index at random and removes
	/// it. For example, drawing 7 gives "PROJECT7", and 7 cannot come up again until the other 13
	/// are used.
	/// </summary>
	string GetSecretaryStringKey()
	{
		if (m_secretaryStringKeys.Count == 0)
		{
			for (int i=0; i<=13; i++)
			{
				m_secretaryStringKeys.Add(i);
			}
		}

		int idx = Random.Range(0, m_secretaryStringKeys.Count);
		string key = string.Format("PROJECT{0}", m_secretaryStringKeys[idx]);
		m_secretaryStringKeys.RemoveAt(idx);

		return key;
	}

	/// <summary>
	/// A showTab value other than resort or casino opens no tab and builds no rows.
	/// </summary>
	void _OnShow(int showTab)
	{
		TalkChara[] talkCharas = new TalkChara[]{new TalkChara(1, 3010101)};

		string stringKey = GetSecretaryStringKey();
		string text = Util.GetSecretaryString(stringKey);
		SecretaryCharaView.AnimationKind anim = Util.GetSecretaryAnimationKind(stringKey);
		m_talkPlayerText.SetText(text);

		var talkActions = new TalkAction[]{new TalkActionSecretaryAchievement(1, anim)};

		talkPlayer.SetPos(new Vector3(-280.0f, 0f, 0f));
		// If Play returns false, the character is shown directly; otherwise it is shown from
		// Play's finish callback.
		if(!talkPlayer.Play(talkCharas, talkActions, false, false, () => {talkPlayer.ShowCharacter(1, anim, false);}))
		{
			talkPlayer.ShowCharacter(1, anim, false);
		}

		switch (showTab)
		{
		case TYPE_RESORT:
			ChangeTab(TYPE_RESORT);
			break;
		case TYPE_CASINO:
			ChangeTab(TYPE_CASINO);
			break;
		}

		StartCoroutine(CoroutineShowFukidashi()); 
	}

	//吹き出し演出
	[SerializeField] GameObject m_objFukidashi;
	bool m_isTween;

	/// <summary>
	/// The bubble scales to full size over 0.4s, while input stays blocked for 0.6s, a 0.2s margin
	/// after the tween.
	/// </summary>
	IEnumerator CoroutineShowFukidashi()
	{
		m_isTween = true;
		
		iTween.ScaleTo(m_objFukidashi.gameObject,
					   iTween.Hash(
					   "scale", Vector3.one,
					   "time",	0.4f,
					   "islocal", true,
					   "easetype", iTween.EaseType.easeOutBack));
		
		yield return new WaitForSeconds(0.6f);
		
		m_isTween = false;
	}

	/// <summary>
	/// All the work runs before the single yield, so StartCoroutine completes the build within the
	/// calling frame.
	/// </summary>
	IEnumerator _CreateList(int type)
	{
		int paddingY = 96;
		int count = 0;
		Dictionary<int, bool> conditionMap = new Dictionary<int, bool>();

		foreach(Achievement achievement in m_nativeAchievementList)
		{
			switch(achievement.condition)
			{
			case 19:
				// For condition 19, progress comes from GetMovingUserBusCount instead of the
				// server value.
				achievement.prog = Singleton<ServerDataManager>.I.GetMovingUserBusCount();
				break;
			}

			// Because the achievement is flagged as achieved here, the check fails on later tab
			// builds, and each entry is added to the notify map at most once per fetched list.
			if( achievement.isAchieved == false && achievement.prog >= achievement.goal )
			{
				achievement.isAchieved = true;
				m_laterNotifyNativeAchievementList.Add( achievement.id, achievement );
			}

			// Resort and casino keep only unachieved entries whose icon matches the tab; the
			// achievement tab keeps only achieved entries.
			switch(type)
			{
			case TYPE_RESORT:
			case TYPE_CASINO:
				if(achievement.icon != type || achievement.isAchieved)
				{
					continue;
				}

				break;
			case TYPE_ACHIEVEMENT:
				if(!achievement.isAchieved)
				{
					continue;
				}
				break;
			}

			// Apart from conditions 36, 37 and 16, only the first unachieved entry per condition
			// is shown. Since the list is sorted by id, if ids 10 and 12 share a condition, only
			// 10 appears. Achieved entries never register a condition, so the achievement tab
			// lists every achieved entry.
			if(achievement.condition == 36 ||
			   achievement.condition == 37 ||
			   achievement.condition == 16)
			{
			}
			else
			{
				if(conditionMap.ContainsKey(achievement.condition))
				{
					continue;
				}
				
				if(!achievement.isAchieved)
				{
					conditionMap.Add(achievement.condition, true);
				}
			}

			var prefab = (NativeAchievementList)GameObject.Instantiate(m_prefabNativeAchievementList);

			switch (type)
			{
			case TYPE_RESORT:
				prefab.transform.parent = m_nativeAchievementListResortPos.transform;
				break;
			case TYPE_CASINO:
				prefab.transform.parent = m_nativeAchievementListCasinoPos.transform;
				break;
			case TYPE_ACHIEVEMENT:
				prefab.transform.parent = m_nativeAchievementListPos.transform;
				break;
			}
			
			// Rows stack downward 96 units apart, so the third row (count 2) sits at y = -192.
			prefab.transform.localPosition = Vector3.down * (count*paddingY);
			prefab.transform.localScale = Vector3.one;

			prefab.Init(achievement);

			count++;
			m_nativeAchievementListPrefabList.Add(achievement.id, prefab);
		}

		// The badge is drawn from the count before RemoveClearAchievementCount runs.
		if(type == TYPE_ACHIEVEMENT)
		{
			CheckClearAchievement();
			Singleton<LocalDataManager>.I.RemoveClearAchievementCount();
		}

		yield return null;
	}

	/// <summary>
	/// A tap is resolved by raycasting at button-down and reading hitButton at button-up. Only the
	/// part of the name before the first underscore is matched, so "BtnTab0_x" still selects the
	/// resort tab.
	/// </summary>
	public void HandleTouchEvent()
	{
		if(m_isTween)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Close();
			return;
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			// Touch Began
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			// Touch Ended
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			
			if(hitButton != null)
			{
				string[] splits = hitButton.btnName.Split( '_' );
				switch(splits[0])
				{
				case "BtnTab0":
					ChangeTab(TYPE_RESORT);
					break;
				case "BtnTab1":
					ChangeTab(TYPE_CASINO);
					break;
				case "BtnTab2":
					ChangeTab(TYPE_ACHIEVEMENT);
					break;
				case "BtnClose":
					Close();
					break;
				case "BtnSignIn":
					break;
				}
			}
		}
	}

	/// <summary>
	/// Active tabs are white with a background depth of 4. Inactive tabs are gray at depth -2,
	/// which puts them behind the active one.
	/// </summary>
	[System.Serializable] public struct TabSprites
	{
		public UI2DSprite Icon;
		public UISprite Bg;
		public UILabel Label;

		public void SetActive(bool active)
		{
			var i = Icon;
			var c = active ? Color.white : Color.gray;
			Label.color = c;
			Bg.color = c; 
			i.color = c;
			Bg.depth = active ? 4 : -2;
		}
	}

	[SerializeField] public GameObject m_panelResort;
	[SerializeField] TabSprites m_tabResort;
	
	[SerializeField] public GameObject m_panelCasino;
	[SerializeField] TabSprites m_tabCasino;
	
	[SerializeField] public GameObject m_panelAchievement;
	[SerializeField] TabSprites m_tabAchievement;

	/// <summary>
	/// 0 means no tab is selected.
	/// </summary>
	int m_activeTab = 0;

	/// <summary>
	/// Rows are cleared before the rebuild, so the row dictionary holds one tab's entries at a
	/// time.
	/// </summary>
	public void ChangeTab(int type)
	{
		if (m_activeTab == type)
		{
			return;
		}

		m_activeTab = type;

		StopCoroutine("_CreateList");
		ClearObjects();

		switch(type)
		{
		case TYPE_RESORT:
			m_panelResort.SetActive(true);
			m_tabResort.SetActive(true);

			m_panelCasino.SetActive(false);
			m_tabCasino.SetActive(false);

			m_panelAchievement.SetActive(false);
			m_tabAchievement.SetActive(false);
	
			break;
		case TYPE_CASINO:
			m_panelResort.SetActive(false);
			m_tabResort.SetActive(false);
			
			m_panelCasino.SetActive(true);
			m_tabCasino.SetActive(true);
			
			m_panelAchievement.SetActive(false);
			m_tabAchievement.SetActive(false);

			break;
		case TYPE_ACHIEVEMENT:
			m_panelResort.SetActive(false);
			m_tabResort.SetActive(false);
			
			m_panelCasino.SetActive(false);
			m_tabCasino.SetActive(false);
			
			m_panelAchievement.SetActive(true);
			m_tabAchievement.SetActive(true);

			break;
		}

		StartCoroutine("_CreateList", type);
	}

	/// <summary>
	/// Ignored when the window is not open. The close action passed to Show runs first, and the
	/// object is deactivated one frame later through CoroutineClose.
	/// </summary>
	public void Close()
	{
		if(!m_isOpen)
		{
			return;
		}

		m_isOpen = false;
		
		m_talkPlayer.HideCharacter();
		m_talkPlayer.Hide();

		if (m_closeAction != null)
		{
			m_closeAction();
		}

		StartCoroutine(CoroutineClose());
	}
	
	IEnumerator CoroutineClose()
	{
		yield return null;
		
		gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		m_prefabNativeAchievementList = null;
	}
}
