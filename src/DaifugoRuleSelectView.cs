/*
 * Shows online games as room cards, two per page, with bouncing page arrows. Init must run first:
 * it stores the camera, registers the template room as the first room and starts the arrow tweens.
 * Open loads the sprite bundle, restores the saved page and reveals the view once the bundle is
 * ready. DrawRooms fills the current page and saves it. HandleTouchEvent routes button releases by
 * name prefix, and Close plays the open animation backwards before hiding the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DaifugoRuleSelectView : MonoBehaviour
{
    private const int OnlineGameCountPerPage = 2;


    private List<OnlineGame> m_onlineGames;
    [SerializeField]
    private int m_page = 1;
    [SerializeField]
    private int m_maxPage = 1;

	private Camera m_cam;

	[SerializeField]
	private DaifugoRuleSelectRoom m_roomOriginal;
	[SerializeField]
	private UIGrid m_roomGrid;

	private List<DaifugoRuleSelectRoom> m_rooms = new List<DaifugoRuleSelectRoom>();

	[SerializeField]
	private Transform m_transBtnPageNext;
	[SerializeField]
	private Transform m_transBtnPagePrev;

	[SerializeField]
	private UILabel m_pageText;
	[SerializeField]
	private UILabel m_maxPageText;   

	private bool m_isOpen = false;

	public bool isOpen { get { return m_isOpen; } }


	readonly private List<string> m_loadAssetBundle = new List<string>
	{ 
		AssetBundleLabel.Sprites__OnlineCasino__DaifugoRuleSelect.ToString()
	};


	void Start() 
	{
	}

	/// <summary>
	/// Tweens a value from 0 to 1 over 0.3 seconds in ping-pong and moves the button along x
	/// between startX and endX with it. This also sets its local y and z to zero.
	/// </summary>
	private void SetPageButtonITween (Transform trans, float startX, float endX) 
	{
		Vector3 startPos = new Vector3 (startX, 0, 0);
		Vector3 endPos = new Vector3 (endX, 0, 0);
		iTween.ValueTo (trans.gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1.0f,
			"time", 0.3f, 
			"looptype", iTween.LoopType.pingPong, 
			"easetype", iTween.EaseType.easeOutQuad, 
			"onupdate", (System.Action<float>)(
				(nowValue) => {
					trans.localPosition = Vector3.Slerp (startPos, endPos, nowValue);
				})));
	}

	public void Init(Camera cam)
	{
		m_cam = cam;
		
		m_rooms.Add (m_roomOriginal);

		SetPageButtonITween (m_transBtnPageNext, 410f, 425f);
		SetPageButtonITween (m_transBtnPagePrev, -410f, -425f);
	}

	public void Open(List<OnlineGame> onlineGames)
	{
		// A second Open call is ignored while the view is open. That includes the closing
		// animation, because m_isOpen is cleared only when the animation finishes.
		if (m_isOpen) return;
		m_isOpen = true;

		m_onlineGames = onlineGames;
		// Page count rounds up: 5 games at 2 per page give 3 pages.
		m_maxPage = Mathf.CeilToInt(m_onlineGames.Count / ((float)OnlineGameCountPerPage));
		m_maxPageText.text = m_maxPage.ToString();
		m_page = Singleton<LocalDataManager>.I.LoadDaifugoRuleSelectPage();
		// A saved page outside 1..m_maxPage falls back to page 1.
		if (m_page < 1 || m_page > m_maxPage) m_page = 1;


		Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle);

		gameObject.SetActive (true);
		StartCoroutine (_Load ());
	}

	IEnumerator _Load()
	{
		// Zero scale keeps the view invisible until the bundle that the rule tiles read their
		// sprites from is loaded.
		transform.localScale = Vector3.zero;

		while (!Singleton<AssetBundleManager>.I.IsLoaded (m_loadAssetBundle)) 
		{
			yield return null;
		}
		
		transform.localScale = Vector3.one;
		DrawRooms ();

		Util.PlayAnimation (animation);
	}

	public void Close()
	{
		if (!m_isOpen) return;
		Util.PlayBackAnimation(animation, _FinishClose);       
	}

	private void _FinishClose()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
	}

	private void DrawRooms()
	{
		// Rooms are cloned only up to the page size and never beyond the number of games. The
		// template added in Init counts as room 0.
		for (int i = m_rooms.Count; i < m_onlineGames.Count && i < OnlineGameCountPerPage; i++)
		{
			DaifugoRuleSelectRoom room = (DaifugoRuleSelectRoom)Instantiate(m_roomOriginal);
			room.transform.parent = m_roomGrid.transform;
			room.transform.localScale = Vector3.one;
			m_rooms.Add(room);
		}


		// With 5 games on page 3, the range runs from index 4 up to 5, so room 0 shows game 4 and
		// the loop below hides room 1.
		int onlineGameIndex = (m_page - 1) * OnlineGameCountPerPage;
		int limitIndex = Mathf.Min(m_page * OnlineGameCountPerPage, m_onlineGames.Count);
		int roomIndex = 0;
		while (onlineGameIndex < limitIndex)
		{
			m_rooms[roomIndex].gameObject.SetActive(true);
			m_rooms[roomIndex].SetOnlineGame(onlineGameIndex, m_onlineGames[onlineGameIndex]);

			onlineGameIndex++;
			roomIndex++;
		}
		while (roomIndex < OnlineGameCountPerPage && roomIndex < m_rooms.Count)
		{
			m_rooms[roomIndex].gameObject.SetActive(false);
			roomIndex++;
		}

		m_roomGrid.repositionNow = true;

        // Each arrow appears only when a neighbouring page exists, which keeps the page changes in
        // HandleTouchEvent within 1..m_maxPage.
        m_transBtnPageNext.gameObject.SetActive(m_page < m_maxPage);
        m_transBtnPagePrev.gameObject.SetActive(1 < m_page);

        m_pageText.text = m_page.ToString();

		// 現ページ保持
		Singleton<LocalDataManager>.I.SaveDaifugoRuleSelectPage(m_page);
	}

	public void HandleTouchEvent()
	{
		// Multi-touch is ignored. A button acts only on release, using the hit stored by the
		// raycast made on press.
		if (Input.touchCount > 1) return;

		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
		}        
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				string[] strArray = hitButton.btnName.Split('_');
				switch (strArray[0])
				{
					case "BtnPlayGame":
						// The id is the part after '_' in the name set by
						// DaifugoRuleSelectRoom.SetOnlineGame.
						int onlineGameId = int.Parse(strArray[1]);
						OnlineCasinoControllerAbstract.SwitchOnlineGameController(onlineGameId);
						break;
					case "BtnPageNext":
						this.m_page++;
						DrawRooms();
						break;
                    case "BtnPagePrev":
                        this.m_page--;
                        DrawRooms();
                        break;
					case "BtnHelp":
						Singleton<WebViewPopup> .I.Open("/help/daifugo", Util.GetString("GAME_HELP_VIEW_TITLE"));
						break;
					case "BtnClose":
						Close();
						break;
				}
			}
		}
	}


	void OnDestroy()
	{
		// Stops any bundle loading and releases this view's bundle when the object is destroyed.
		Singleton<ResourceManager>.I.StopLoadingAssetBundles();
		Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle);
	}
}
