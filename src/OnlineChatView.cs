/*
 * Runs the chat overlay and the per-player action ("commu") menu of an online game. Open and Close
 * slide the chat list in and out. SetChatList fills a grid from one category or from the local
 * chat log, and HandleTouchEvent turns button taps into chat selections reported through
 * OnSelectedChat. ShowOnlineChat places chat bubbles at screen points, keeping one bubble per
 * caller key. The commu part places a lazily loaded button menu next to a tapped player, limits
 * how often each target can be acted on, plays the chosen effect locally and sends it over the web
 * socket. Init must run first, since the positioning methods read the menu field that Init
 * creates.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

/// <summary>
/// Built from a resource prefab by CreateOnlineChatView, so the serialized references below are
/// wired in that prefab.
/// </summary>
public class OnlineChatView : MonoBehaviour
{
	[SerializeField] private Camera m_camera2dNGUI;
	[SerializeField] private Camera m_cameraEffect;

	[SerializeField] private OnlineChatListViewItem m_onlineChatListViewItemPrefab;
	[SerializeField] private OnlineChat m_onlineChatPrefab;
	[SerializeField] private Transform m_chatListRoot;
	[SerializeField] private UIGrid m_itemsParent;
	/// <summary>
	/// Rows times columns caps the grid: with the defaults 3 and 6, at most 18 items are shown.
	/// </summary>
	[SerializeField] private int m_maxRowCount = 3;
	[SerializeField] private int m_maxColumnCount = 6;
	/// <summary>
	/// ActiveTab treats index i as the tab for category i+1, and index 5 as the tab for every
	/// category numbered 10 or above.
	/// </summary>
	[SerializeField] private List<CasinoUI2DSprite> m_tabButtons;

	/// <summary>
	/// Starts at the enum's zero value. SetChatList reads it to skip rebuilding the same list, and
	/// HandleTouchEvent reads it to decide whether a selection is logged.
	/// </summary>
	private OnlineChat.Category m_currentCategory;
	private List<OnlineChatListViewItem> m_items = new List<OnlineChatListViewItem>();
	/// <summary>
	/// Keyed by the caller's key, so each key has at most one live bubble.
	/// </summary>
	private Dictionary<int, OnlineChatData> m_onlineChatDic = new Dictionary<int, OnlineChatData>();

	private class OnlineChatData
	{
		public OnlineChat onlineChat;
		/// <summary>
		/// Called with true when the bubble is replaced early. The same delegate is also given to
		/// the bubble's DestroyChat coroutine.
		/// </summary>
		public Action<bool> onComplete;
	}

	private bool m_isOpen;
	/// <summary>
	/// Local x and y of the menu after it was placed at this player's screen point, with z zeroed.
	/// Commu effects start from here.
	/// </summary>
	private Vector3 m_myPlayerPos;

	public event Action<int> OnSelectedChat;

	public bool isOpen
	{
		get{ return m_isOpen; }
	}

	/// <summary>
	/// Loads the prefab, parents it, then runs Init, which sets up cameras, parents and the menu
	/// before the instance is returned.
	/// </summary>
	public static OnlineChatView CreateOnlineChatView(Transform parent, Vector3 screenPoint, Pivot pivot, Param param)
	{
		OnlineChatView onlineChatView = null;
		Util.GetResourceObject<OnlineChatView>(ref onlineChatView, "prefabs/View/Casino/OnlineChatView");
		onlineChatView.transform.Initialize(parent);
		onlineChatView.Init(screenPoint, pivot, param);
		return onlineChatView;
	}

	/// <summary>
	/// Camera depths are set on the serialized cameras before param.effectCamera can replace
	/// m_cameraEffect, so a camera passed in keeps its own depth.
	/// </summary>
	private void Init(Vector3 screenPoint, Pivot pivot, Param param)
	{
		m_camera2dNGUI.depth = CustomCameraDepth.OnlineChatViewDepth;
		m_cameraEffect.depth = CustomCameraDepth.OnlineChatViewEffectDepth;
		transform.localPosition = CustomViewPosition.OnlineChatViewPosition;

		m_effectTargetPanel = param.effectTargetPanel;
		// Must be assigned before HideCommuView below, because the OnlineCommuView getter parents
		// the new menu under m_effectButtonParent.
		if (param.buttonParent != null)
		{
			m_effectButtonParent = param.buttonParent;
		}
		m_chatParent = param.chatParent;
		if(m_chatParent == null)
		{
			m_chatParent = transform;
		}
		m_crapParent = param.crapParent;
		// Crap, present and happy effects fall back to the serialized m_effectParent when the
		// caller gives no parent.
		if(m_crapParent == null) 
		{
			m_crapParent = m_effectParent;
		}
		m_presentParent = param.presentParent;
		if(m_presentParent == null) 
		{
			m_presentParent = m_effectParent;
		}
		m_happyParent = param.happyParent;
		if(m_happyParent == null) 
		{
			m_happyParent = m_effectParent;
		}
		// A replacement camera is used from here on by GetPosition and by the menu's SetCamera
		// call in the OnlineCommuView getter.
		if (param.effectCamera != null)
		{
			m_cameraEffect = param.effectCamera;
		}

		// Reading OnlineCommuView creates the menu, and SetMyPlayerPos on the next line depends on
		// that, since it reads m_onlineCommuView directly.
		HideCommuView();

		SetMyPlayerPos(screenPoint, pivot);
	}

	/// <summary>
	/// Uses the menu's Bg3 sprite size as the offset for the pivot. It leaves the menu at this spot
	/// and stores its local position as the origin for later commu effects.
	/// </summary>
	public void SetMyPlayerPos(Vector3 screenPoint, Pivot pivot)
	{
		SpriteRenderer sr = m_onlineCommuView.Bg3.GetComponent<SpriteRenderer>();
		Vector3 size = Vector3.zero;
		if(sr != null)
		{
			size = sr.sprite.bounds.size;
		}
		m_onlineCommuView.transform.position = GetPosition(screenPoint, size, pivot);

		m_myPlayerPos = new Vector3(m_onlineCommuView.transform.localPosition.x, m_onlineCommuView.transform.localPosition.y, 0);
	}

	/// <summary>
	/// Computes the same local position as SetMyPlayerPos without storing it. Afterwards it sets
	/// the menu's world position to bakPos, which is Vector3.zero.
	/// </summary>
	public Vector3 GetPos(Vector3 screenPoint, Pivot pivot)
	{
		SpriteRenderer sr = m_onlineCommuView.Bg3.GetComponent<SpriteRenderer>();
		Vector3 size = Vector3.zero;
		if(sr != null)
		{
			size = sr.sprite.bounds.size;
		}
		Vector3 bakPos = Vector3.zero;

		m_onlineCommuView.transform.position = GetPosition(screenPoint, size, pivot);
		Vector3 resultPos = new Vector3(m_onlineCommuView.transform.localPosition.x, m_onlineCommuView.transform.localPosition.y, 0);
		m_onlineCommuView.transform.position = bakPos;
		return resultPos;
	}

	public void Open(OnlineGame.Type onlineGameType)
	{
		// Repeated calls while open do nothing, so the list is not rebuilt and the slide is not
		// restarted.
		if (m_isOpen)
		{
			return;
		}
		m_isOpen = true;
		// The extra button's name becomes "CategoryChat_" plus the game type value plus 10, so
		// tapping it goes through HandleTouchEvent to that category. For example, type 2 gives
		// "CategoryChat_12", which is category 12.
		m_bttonSonota.SetBtnName("CategoryChat_" + ((int)onlineGameType +  10));
		// Opens on the log tab when any chat was logged before, and on greetings otherwise.
		if(Singleton<LocalDataManager>.I.chatLogList.Count > 0)
		{
			SetChatList(OnlineChat.Category.LOG);
		}
		else
		{
			SetChatList(OnlineChat.Category.GREETING);
		}

		// Slides the list root to local y 100 over 0.333 seconds. Close moves it back to y -200
		// with the matching ease-in.
		iTween.MoveTo(m_chatListRoot.gameObject,
						  iTween.Hash("y", 100f,
			                          "islocal", true,
			                          "time", 0.333f,
			                          "easetype", iTween.EaseType.easeOutQuad));
	}

	public void Close()
	{
		if (!m_isOpen)
		{
			return;
		}
		// Close only hides the list. Items stay until the next SetChatList call clears them.
		m_isOpen = false;

		iTween.MoveTo(m_chatListRoot.gameObject,
		              iTween.Hash("y", -200f,
		                          "islocal", true,
		                          "time", 0.333f,
		                          "easetype", iTween.EaseType.easeInQuad));
	}

	public void OpenOrClose(OnlineGame.Type onlineGameType)
	{
		if (!m_isOpen)
		{
			Open(onlineGameType);
		}
		else
		{
			Close();
		}
	}

	public void HandleTouchEvent(OnlineGameControllerAbstruct ctrl)
	{
		// The raycast runs on press with the NGUI camera, and the release reads the hit button
		// that the press stored.
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2dNGUI);
		}
		if (Input.GetMouseButtonUp(0))
		{

			Button btn = Singleton<ButtonManager>.I.hitButton;
	
			// Releasing over no button dismisses the list.
			if (btn == null)
			{
				Close();
				return;
			}

			// ボタン処理
			string[] split = btn.btnName.Split('_');
			switch(split[0])
			{
			case "Message":
				int chatId = int.Parse(split[1]);
				if (OnSelectedChat != null)
				{
					OnSelectedChat(chatId);
				}
				// Only selections from categories numbered 10 or lower are added to the local chat
				// log.
				if((int)m_currentCategory <= 10)
				{
					Singleton<LocalDataManager>.I.AddChatLogList(chatId);	
				}
				Close();
				ctrl.TempMaskShout(3);
				break;
			case "CategoryChat":
				int category = int.Parse(split[1]);
				SetChatList ((OnlineChat.Category)category);
				break;
			}
		}
	}	
	
	public void SetChatList(OnlineChat.Category category)
	{
		// Picking the same category again does nothing, except while the log is shown: the log is
		// always rebuilt because its contents change.
		if(m_currentCategory != OnlineChat.Category.LOG)
		{
			if (m_currentCategory == category)
			{
				return;
			}
		}
		m_currentCategory = category;
		ClearItems();
	
		List<OnlineChatParamList.OnlineChatParam> paramList = GetChatListParams(category);
		Transform parentTransform = m_itemsParent.transform;
		int maxItemCount = m_maxRowCount * m_maxColumnCount;

		foreach (OnlineChatParamList.OnlineChatParam onlineChatParam in paramList)
		{
			// The cap is checked before each instantiation. With 18 slots, the 19th entry ends the
			// loop and later entries are dropped.
			if (maxItemCount <= m_items.Count) { break; }
			
			OnlineChatListViewItem item = (OnlineChatListViewItem)Instantiate(m_onlineChatListViewItemPrefab);
			item.Init(onlineChatParam.id, onlineChatParam.text);
			item.transform.Initialize(parentTransform);
			m_items.Add(item);
		}
		// Reposition lays out the new children in the UIGrid after all of them have been added.
		m_itemsParent.Reposition();

		ActiveTab(category);
	}
	
	private List<OnlineChatParamList.OnlineChatParam> GetChatListParams(OnlineChat.Category category)
	{
		// Regular categories come from Util. The log builds its list from stored chat ids.
		if(category != OnlineChat.Category.LOG)
		{
			return Util.GetOnlineChatParamList(category);
		}

		List<OnlineChatParamList.OnlineChatParam> paramList = new List<OnlineChatParamList.OnlineChatParam>();
		List<int> logList = Singleton<LocalDataManager>.I.chatLogList;
		
		// Walks the log from its last entry to its first. For example, a log [4, 9, 2] gives the
		// params for 2, then 9, then 4.
		for(int i = logList.Count; i > 0; i--)
		{
			int logId = logList[i-1];
			paramList.Add(Util.GetOnlineChatParam(logId));
		}
		return paramList;

	}
	/// <summary>
	/// Scales the selected tab to 1.2 and every other tab to 1. The "Sonota" text is shown only for
	/// categories 10 and above.
	/// </summary>
	private void ActiveTab(OnlineChat.Category category)
	{
		m_objTextSonota.SetActive(false);

		for (int i = 0; i < m_tabButtons.Count; ++i)
		{
			CasinoUI2DSprite tabButton = m_tabButtons[i];
			Transform tabTransform = tabButton.transform;
			if((int)category >= 10)
			{
				m_objTextSonota.SetActive(true);
				if(i == 5)
				{
					tabTransform.localScale = Vector3.one * 1.2f;
				}
				else
				{
					tabTransform.localScale = Vector3.one;
				}
			}
			else
			{
				// The tab at index category-1 is the selected one, so category 3 enlarges index 2.
				// A category with no matching index leaves every tab at normal size.
				if((int)category == i + 1)
				{
					tabTransform.localScale = Vector3.one * 1.2f;
				}
				else
				{
					tabTransform.localScale = Vector3.one;
				}
			}
		}
	}

	private  void ClearItems()
	{
		if (m_items != null)
		{
			foreach (OnlineChatListViewItem vItem in m_items)
			{
				// Destroy takes effect only at the end of the frame, so deactivating first hides
				// the old items right away.
				vItem.gameObject.SetActive(false);
				GameObject.Destroy(vItem.gameObject);
			}
			m_items.Clear();
		}
	}

	/// <param name="chatId">Chat identifier.</param>
	/// <param name="screenPoint">Screen point.</param>
	/// <param name="pivot">Pivot.</param>
	public void ShowOnlineChat(int key, int chatId, Vector3 screenPoint, Pivot pivot = Pivot.Center, Action<bool> onComplete = null)
	{
		// An earlier bubble under the same key is ended early and its callback gets true, before
		// the new bubble is created and stored in its place.
		if (m_onlineChatDic.ContainsKey(key))
		{
			OnlineChatData onlineChatData = m_onlineChatDic[key];
			onlineChatData.onlineChat.DestroyChatEarly();
			if (onlineChatData.onComplete != null)
			{
				onlineChatData.onComplete(true);
			}
			m_onlineChatDic.Remove(key);
		}
		OnlineChat onlineChat = (OnlineChat)Instantiate(m_onlineChatPrefab);
		onlineChat.Init(chatId);
		AddDepthHelper(onlineChat.gameObject);

		// 出現位置の決定
		Transform trans = onlineChat.transform;
		// The bubble is parented before positioning so that the z reset below is in the parent's
		// local space. That keeps the bubble on the parent's plane.
		trans.parent = m_chatParent;
		trans.position = GetPosition(screenPoint, onlineChat.Size, pivot);
		trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0);

		// Centered bubbles appear in place. Every other pivot slides outward.
		if(pivot != Pivot.Center)PlayAnimation(onlineChat, pivot);

		m_onlineChatDic[key] = new OnlineChatData(){onlineChat = onlineChat, onComplete = onComplete};
		// The stored callback and the coroutine's callback are the same delegate.
		StartCoroutine(onlineChat.DestroyChat(onComplete));
	}

	/// <summary>
	/// Converts the screen point to world space with m_cameraEffect, passing screenPoint.z as the
	/// camera distance. It then shifts by half the size so the pivot's edge or corner sits on the
	/// point. For example, TopRight with size (4, 2) moves 2 left and 1 down.
	/// </summary>
	private Vector3 GetPosition(Vector3 screenPoint, Vector3 size, Pivot pivot)
	{
		Vector3 position = m_cameraEffect.ScreenToWorldPoint(screenPoint);

		switch(pivot)
		{
		case Pivot.Left:
		case Pivot.TopLeft:
		case Pivot.BottomLeft:
			position += Vector3.right * (size.x/2);
			break;
		case Pivot.Right:
		case Pivot.BottomRight:
		case Pivot.TopRight:
			position += Vector3.left * (size.x/2);
			break;
		}
		
		switch(pivot)
		{
		case Pivot.Top:
		case Pivot.TopLeft:
		case Pivot.TopRight:
			position += Vector3.down * (size.y/2);
			break;
		case Pivot.Bottom:
		case Pivot.BottomLeft:
		case Pivot.BottomRight:
			position += Vector3.up * (size.y/2);
			break;
		}
		return position;
	}
	private void PlayAnimation(OnlineChat onlineChat, Pivot pivot)
	{
		// Moves 20 units per axis in the same direction GetPosition shifted, away from the pivot
		// edge. For example, TopLeft moves by (20, -20).
		float offset = 20;
		Vector3 move = Vector3.zero;
		switch(pivot)
		{
		case Pivot.Left:
		case Pivot.TopLeft:
		case Pivot.BottomLeft:
			move += Vector3.right * offset;
			break;
		case Pivot.Right:
		case Pivot.BottomRight:
		case Pivot.TopRight:
			move += Vector3.left * offset;
			break;
		}
		
		switch(pivot)
		{
		case Pivot.Top:
		case Pivot.TopLeft:
		case Pivot.TopRight:
			move += Vector3.down * offset;
			break;
		case Pivot.Bottom:
		case Pivot.BottomLeft:
		case Pivot.BottomRight:
			move += Vector3.up * offset;
			break;
		}
		if(move != Vector3.zero)
		{
			Transform trans = onlineChat.transform;
			Vector3 fromPosition = trans.position;
			Vector3 toPosition = fromPosition + move;

			// The lambda captures the start position from the moment of the call and lerps the
			// world position as the tween drives value from 0 to 1 over 1.5 seconds.
			Action<float> action = delegate(float value) {
				trans.position = Vector3.Lerp(fromPosition, toPosition, value);
			};
			Util.TweenValueToWithParam(onlineChat.gameObject, 0f, 1f, 1.5f,
			                           action, null, iTween.Hash("easetype", iTween.EaseType.easeOutQuad));

		}
	}

	
	/*
	 * コミュ
	*/

	// ボタンのエフェクトの親
	[SerializeField] private Transform m_effectButtonParent;
	/// <summary>
	/// Fallback parent for the crap, present and happy effects when Init's Param leaves them null.
	/// </summary>
	[SerializeField] private Transform m_effectParent;
	/// <summary>
	/// Renamed in Open so that tapping it selects the current game's own category.
	/// </summary>
	[SerializeField] private Button m_bttonSonota;
	[SerializeField] private GameObject m_objTextSonota;
	/// <summary>
	/// When null, AddDepthHelper does nothing.
	/// </summary>
	private UIPanel m_effectTargetPanel;

	private Transform m_happyParent;

	private Transform m_chatParent;

	private Transform m_crapParent;
	
	private Transform m_presentParent;

	private UserBuildingButtonsView m_onlineCommuView;

	/// <summary>
	/// Created on first read, with both cameras and a depth helper attached. Other members read
	/// m_onlineCommuView directly and depend on Init having read this property.
	/// </summary>
	public UserBuildingButtonsView OnlineCommuView {
		get {
			if(m_onlineCommuView == null)
			{
				Util.GetResourceObject<UserBuildingButtonsView>(ref m_onlineCommuView, "prefabs/View/Resort/UserBuildingButtons", m_effectButtonParent, Vector3.zero);
				m_onlineCommuView.SetCamera(m_cameraEffect, m_camera2dNGUI);
				AddDepthHelper(m_onlineCommuView.gameObject);
			}
			return m_onlineCommuView;
		}
	}
	public void HideCommuView()
	{
		// Zero here marks that no target is selected, and commuViewNumber reports it.
		m_commuViewNumber = 0;
		OnlineCommuView.Deactive();
	}

	/// <summary>
	/// The user id is used only for the info popup. The number names the target in throttling, in
	/// sendCommu and in the effect offset lookup.
	/// </summary>
	private int m_commuViewUserId;
	private int m_commuViewNumber;
	public int commuViewNumber
	{
		get{ return m_commuViewNumber; }
	}

	private ModelThumbnailView m_modelThumbnailView;
	private OnlineGame m_onlineGame;
	public void ShowOnlineCommuView(Vector3 screenPoint, Pivot pivot, int userId, int number, ModelThumbnailView modelThumbnailView, int gameId)
	{
		// 時間チェック
		if(!CheckExecTime(number))
		{
			return;
		}

		// Stored for ShowCommuItem's campaign case as well as for picking buttons below.
		m_onlineGame = Singleton<ServerDataManager>.I.onlineGameList.Find(x => x.id == gameId);

		SpriteRenderer sr = m_onlineCommuView.Bg3.GetComponent<SpriteRenderer>();
		Vector3 size = Vector3.zero;
		if(sr != null)
		{
			Bounds bounds = sr.sprite.bounds;
			size = bounds.size;
		}

		// If the sprite box around the point, widened by a margin of 15, crosses a screen edge,
		// the point moves inward by the margin only, not all the way inside. For example, x 5 with
		// width 4 gives 5-2-15 = -12, so x becomes 20.
		float margin = 15;
		float leftTop = screenPoint.x - size.x/2 - margin;
		float rightTop = screenPoint.x + size.x/2 + margin;
		float leftBottom = screenPoint.y - size.y/2 - margin;
		float rightBottom = screenPoint.y + size.y/2 + margin;

		if(leftTop < 0)
		{
			screenPoint.x += margin;
		}
		if(Screen.width < rightTop)
		{
			screenPoint.x -= margin;
		}
		if(leftBottom < 0)
		{
			screenPoint.y += margin;
		}
		if(Screen.height < rightBottom)
		{
			screenPoint.y -= margin;
		}

		UserBuildingButton[] buttons;
		// Event type 1 adds the Noisy button, giving four buttons. Every other value gives three.
		int eventType = m_onlineGame.GetEvent();

		switch(eventType) {
		case 1:
			buttons = new UserBuildingButton[] { UserBuildingButton.CommuCrap, UserBuildingButton.CommuPresent, UserBuildingButton.Noisy, UserBuildingButton.Info };
			break;
		default:
			buttons = new UserBuildingButton[] { UserBuildingButton.CommuCrap, UserBuildingButton.CommuPresent, UserBuildingButton.Info };
			break;
		}

		m_onlineCommuView.Active(GetPosition(screenPoint, size, pivot), buttons, 0, true);
		// When the menu lands at a positive local x, it is mirrored horizontally through its scale
		// and SetTurn is told so.
		bool isLeft = m_onlineCommuView.transform.localPosition.x > 0;
		m_onlineCommuView.transform.localScale = new Vector3(isLeft ? -1f : 1f, 1f, 1f);
		m_onlineCommuView.SetTurn(isLeft);

		m_commuViewUserId = userId;
		m_commuViewNumber = number;
		m_modelThumbnailView = modelThumbnailView;
	}

	// コミュタイプ
	public enum COMMU_TYPE {
		NONE = 0,
		CRAP = 1,	// ガラクタ
		PRESENT = 2,	// プレゼント(餌)
		CHIP = 3, // おこづかい(チップ)
		CAMPAIGN = 4, // キャンペーン
	}

	// 共通コミュレートリミット
	private Dictionary<int, float> m_lastExecTimeTable = new Dictionary<int, float>();
	private float m_execCommuSpan = 7f;

	/// <summary>
	/// Returns true for a target never acted on, or once at least m_execCommuSpan has passed. With
	/// last at 100, 106 returns false and 107 returns true.
	/// </summary>
	private bool CheckExecTime(int toNumber) {
		if(!m_lastExecTimeTable.ContainsKey(toNumber)) {
			return true;
		}
		float last = m_lastExecTimeTable[toNumber];
		return m_execCommuSpan <= Util.launchElapsedTime - last;
	}

	// ランダム餌取得
	public int getRandomFoodItemId(){
		// Collects commu item ids from open buildings and from owned decorations, asking for each
		// distinct id with both flag values. Repeated item ids stay in the list, so they are more
		// likely to be drawn.
		List<int> foodIds = new List<int>();	

		List<int> buildingIds = new List<int>();
		foreach(UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings){
			if( userBuilding.state == UserBuilding.State.Open
				 && buildingIds.Find(x => x == userBuilding.buildingId) != userBuilding.buildingId){
				buildingIds.Add(userBuilding.buildingId);
			}
		}

		foreach(int bid in buildingIds){
			List<ResortCharaItem> items_1 = Singleton<ServerDataManager>.I.GetResortCharaItem(bid, false, ResortCharaItem.BUILDING_ID_TYPE.BUILDING);
			foreach(ResortCharaItem rci in items_1){
				if(rci.commuItem){
					foodIds.Add(rci.itemId);
				}
			}
			List<ResortCharaItem> items_2 = Singleton<ServerDataManager>.I.GetResortCharaItem(bid, true, ResortCharaItem.BUILDING_ID_TYPE.BUILDING);
			foreach(ResortCharaItem rci in items_2){
				if(rci.commuItem){
					foodIds.Add(rci.itemId);
				}
			}
		}

		List<int> decoIds = new List<int>();

		foreach(UserDecoration userDeco in Singleton<CasinoApp>.I.userDecorations){
			if(decoIds.Find(x => x == userDeco.decorationId) != userDeco.decorationId){
				decoIds.Add(userDeco.decorationId);
			}
		}

		foreach(int did in decoIds){
			List<ResortCharaItem> items_1 = Singleton<ServerDataManager>.I.GetResortCharaItem(did, false, ResortCharaItem.BUILDING_ID_TYPE.DECO);
			foreach(ResortCharaItem rci in items_1){
				if(rci.commuItem){
					foodIds.Add(rci.itemId);
				}
			}
			List<ResortCharaItem> items_2 = Singleton<ServerDataManager>.I.GetResortCharaItem(did, true, ResortCharaItem.BUILDING_ID_TYPE.DECO);
			foreach(ResortCharaItem rci in items_2){
				if(rci.commuItem){
					foodIds.Add(rci.itemId);
				}
			}
		}

		if(foodIds.Count <= 0){
			// Falls back to a fixed item id when no candidate was found.
			return 1007;
		}
		// The integer overload of Random.Range excludes its upper bound, so every index from 0 to
		// Count-1 can be drawn.
		return foodIds[UnityEngine.Random.Range(0, foodIds.Count)];
	}
	public void HandleTouchEventCommu(OnlineGameControllerAbstruct ctrl)
	{
		// Unlike HandleTouchEvent, this raycasts with the effect camera, which was given to the
		// menu through SetCamera.
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cameraEffect);
		}
		if (Input.GetMouseButtonUp(0)) {
			
			Button btn = Singleton<ButtonManager>.I.hitButton;
			// Releasing over no button, or over a button with an unknown name, closes the menu.
			if (btn == null) {
				HideCommuView();
				return;
			}
			
			// ボタン処理
			string[] split = btn.btnName.Split('_');
			switch (split [0]) {
			case "BtnUserBuildingCommuCrap":
				// Each effect runs from this player's stored position to the menu's current spot.
				// It is then sent, and the target's cooldown starts.
				ShowCommuItem(m_commuViewNumber, m_myPlayerPos, m_onlineCommuView.transform.localPosition, OnlineChatView.COMMU_TYPE.CRAP, 0, ctrl, m_modelThumbnailView);
				sendCommu(ctrl.myNumber, m_commuViewNumber, OnlineChatView.COMMU_TYPE.CRAP, 0);
				m_lastExecTimeTable[m_commuViewNumber] = (float)Util.launchElapsedTime;
				HideCommuView();
				break;
			case "BtnUserBuildingCommuPresent":
				int foodItemId = getRandomFoodItemId();
				ShowCommuItem(m_commuViewNumber, m_myPlayerPos, m_onlineCommuView.transform.localPosition, OnlineChatView.COMMU_TYPE.PRESENT, foodItemId, ctrl, m_modelThumbnailView);
				sendCommu(ctrl.myNumber, m_commuViewNumber, OnlineChatView.COMMU_TYPE.PRESENT, foodItemId);
				m_lastExecTimeTable[m_commuViewNumber] = (float)Util.launchElapsedTime;
				HideCommuView();
				break;
			case "BtnUserBuildingInfo":
				// Info opens the stored user's popup without starting a cooldown.
				ctrl.UserStatusPopupView.Show(UserStatusPopup.MODE.CASINO_GAME, m_commuViewUserId, false);
				HideCommuView();
				break;
			case "BtnCampaign":
				ShowCommuItem(m_commuViewNumber, m_myPlayerPos, m_onlineCommuView.transform.localPosition, OnlineChatView.COMMU_TYPE.CAMPAIGN, 0, ctrl, m_modelThumbnailView);
				sendCommu(ctrl.myNumber, m_commuViewNumber, OnlineChatView.COMMU_TYPE.CAMPAIGN, 0);
				m_lastExecTimeTable[m_commuViewNumber] = (float)Util.launchElapsedTime;
				HideCommuView();
				break;
			default :
				HideCommuView();
				break;
			}
		}
	}
	
	/// <summary>
	/// Sends a "commu" message as key and value pairs, with the type as its integer value.
	/// </summary>
	private void sendCommu(int fromNumber, int toNumber, COMMU_TYPE type, int id) {
		Singleton<WebSocketManager>.I.Send("send", "commu"
											, "from", fromNumber
											, "to", toNumber
											, "type", (int)type
											, "id", id);
	}


	/// <summary>
	/// Only when Init received a target panel is a SyncNGUIDepthHelper added, tying the object's
	/// depth to that panel.
	/// </summary>
	private void AddDepthHelper(GameObject obj)
	{
		if (m_effectTargetPanel != null)
		{
			SyncNGUIDepthHelper ngx = obj.AddComponent<SyncNGUIDepthHelper>();
			ngx.SetTarget(m_effectTargetPanel, 0);
		}
	}

	public static int EFFECT_DEPTH_INVALID = -1;

	/// <summary>
	/// Loads the effect prefab for the type at fromPos under its parent and plays it toward toPos.
	/// Each effect destroys its own object when its callback fires.
	/// </summary>
	public void ShowCommuItem(int toNumber, Vector3 fromPos, Vector3 toPos, COMMU_TYPE type, int id, OnlineGameControllerAbstruct ctrl, ModelThumbnailView modelThumbnailView)
	{
		switch (type)
		{
		case COMMU_TYPE.CRAP:
			Singleton<SoundManager>.I.PlaySound(607);
			OnlineCommuCrap obj = null;
			Util.GetResourceObject<OnlineCommuCrap>(ref obj, "prefabs/view/casino/OnlineCommuCrap", m_crapParent, fromPos);
			obj.gameObject.transform.localScale = Vector3.one;
			obj.Init(toPos, ctrl.GetOnlineCommuClapStampOffset(toNumber), delegate (OnlineCommuCrap x) {
				Destroy(x.gameObject);
			});
			AddDepthHelper(obj.gameObject);
			break;
		case COMMU_TYPE.PRESENT:
			Singleton<SoundManager>.I.PlaySound(62);
			OnlineCommuPresent obj2 = null;
			Util.GetResourceObject<OnlineCommuPresent>(ref obj2, "prefabs/view/casino/OnlineCommuPresent", m_presentParent, fromPos);
			// The sprite name pads the id to five digits, so 1007 becomes "itm_01007".
			obj2.Init("itm_" + id.ToString("00000"), toPos, modelThumbnailView, m_happyParent, m_effectTargetPanel, delegate (OnlineCommuPresent x) {
				Destroy(x.gameObject);
			});
			AddDepthHelper(obj2.gameObject);

			break;
		case COMMU_TYPE.CAMPAIGN:
			// The campaign effect needs the game stored by ShowOnlineCommuView. Only event type 1
			// plays an effect.
			if(m_onlineGame == null) return;
			
			
			int eventType = m_onlineGame.GetEvent();
			switch(eventType) {
			case 1:
				OnlineCommuCampaign obj3 = null;
				Util.GetResourceObject<OnlineCommuCampaign>(ref obj3, "prefabs/view/casino/OnlineCommuCampaign", m_crapParent, fromPos);
				obj3.gameObject.transform.localScale = Vector3.one;
				string effectPath = "Effects__Collabo__Kaiji__Common";
				obj3.Init(toPos, ctrl.GetOnlineCommuClapStampOffset(toNumber), effectPath, "small_zawa", "zawazawa_botan", 702, delegate (OnlineCommuCampaign x) {
					Destroy(x.gameObject);
				});
				AddDepthHelper(obj3.gameObject);
				
				break;
			}



			break;
		}
	}

	/// <summary>
	/// Any null field except the target panel and button parent falls back to a default in Init.
	/// </summary>
	public class Param
	{
		public Camera effectCamera;
		public UIPanel effectTargetPanel;
		public Transform buttonParent;
		public Transform chatParent;
		public Transform crapParent;
		public Transform presentParent;
		public Transform happyParent;

		public Param()
		{
		}

		public Param(Camera effectCamera, UIPanel effectTargetPanel, Transform buttonParent, Transform chatParent, Transform crapParent, Transform presentParent, Transform happyParent)
		{
			this.effectCamera = effectCamera;
			this.effectTargetPanel = effectTargetPanel;
			this.buttonParent = buttonParent;
			this.chatParent = chatParent;
			this.crapParent = crapParent;
			this.presentParent = presentParent;
			this.happyParent = happyParent;
		}
	}

	/// <summary>
	/// Names which edge or corner of the placed object lands on the screen point. Center applies no
	/// offset and no slide.
	/// </summary>
	public enum Pivot {
		Center = 0,
		Top = 1,
		Left = 2,
		Bottom = 3,
		Right = 4,
		TopLeft = 5,
		BottomLeft = 6,
		BottomRight = 7,
		TopRight = 8,
	}
}
