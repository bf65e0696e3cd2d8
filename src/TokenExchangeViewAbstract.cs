/*
 * Builds and scrolls a vertical column of reward boards. Open stores the search settings and shows
 * the object; once the asset bundles in m_loadAssetBundle have loaded, it lets a subclass set
 * sprites and then fills the list. RefreshList asks GetListedRewards for the filtered, ordered
 * rewards, destroys the previous boards, and lays the rewards on new boards spaced m_boardInterval
 * apart. HandleTouchEvent turns a press into a raycast, a drag into a clamped scroll of
 * m_boardRoot, and a release on a named button into close, popup or info. Subclasses choose the
 * visible rewards and the sprites through isVisible and setSprite.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Token exchange screen: the casino rewards the player can trade chips for, three to a board,
/// the limited ones on boards of their own group, listed top to bottom and dragged to scroll.
/// </summary>
public class TokenExchangeViewAbstract : MonoBehaviour
{
	public enum SearchType
	{
		NONE,
		All,
		Item,
	}

	/// <summary>
	/// A new board starts after this many rewards; for example, seven normal rewards take three
	/// boards holding 3, 3 and 1.
	/// </summary>
	private const int TOKENS_PER_BOARD = 3;

	[SerializeField]
	protected TokenExchangeBg m_prefabTokenExchangeBg;
	[SerializeField]
	protected TokenExchangeBgLimited m_prefabTokenExchangeBgLimited;
	[SerializeField]
	protected Transform m_boardRoot;
	/// <summary>
	/// Vertical spacing between boards in the root's local units; it also sets the upper bound of
	/// the drag scroll.
	/// </summary>
	[SerializeField]
	protected float m_boardInterval = 320.0f;

	/// <summary>
	/// Asset bundles that Open waits for before setSprite and the first RefreshList run.
	/// </summary>
	protected List<string> m_loadAssetBundle = new List<string>();
	protected Camera m_cam2d;
	protected Camera m_cam2dNGUI;
	protected FlexibleScreen m_flexibleScreen;
	protected OnlineCasinoControllerAbstract m_ctrl;

	private SearchType m_searchType = SearchType.NONE;
	private string m_requiredItem = string.Empty;
	private List<TokenExchangeBg> m_boards = new List<TokenExchangeBg>();
	private List<CasinoReward> m_listedRewards = new List<CasinoReward>();
	private bool m_isOpen = false;
	/// <summary>
	/// Pointer y and root y at press time; a drag moves the root by the pointer's offset from these
	/// values.
	/// </summary>
	private float m_dragStartY;
	private float m_dragStartRootY;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	/// <summary>
	/// Only stores the cameras and hides the view; no boards exist until Open has run.
	/// </summary>
	public void Init(Camera cam2d, Camera cam2dNGUI, FlexibleScreen flexibleScreen)
	{
		m_cam2d = cam2d;
		m_cam2dNGUI = cam2dNGUI;
		m_flexibleScreen = flexibleScreen;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the list; with SearchType.Item only the rewards named in requiredItem (item ids,
	/// comma separated) are listed.
	/// </summary>
	public virtual void Open(OnlineCasinoControllerAbstract ctrl, SearchType searchType = SearchType.NONE, string requiredItem = "")
	{
		m_ctrl = ctrl;
		m_searchType = searchType;
		// Null becomes empty; with any search other than Item, the string takes no part in
		// filtering.
		m_requiredItem = requiredItem ?? string.Empty;
		m_isOpen = true;
		gameObject.SetActive(true);
		// The list is built in the load callback, so right after Open returns there are no boards
		// yet, though isOpen is already true.
		Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle, () =>
		{
			setSprite();
			RefreshList(true);
		});
	}

	public void Close()
	{
		m_isOpen = false;
		ClearList();
		gameObject.SetActive(false);
	}

	public void RefreshList(bool resetPosition)
	{
		// Old boards are destroyed first, so a refresh never stacks new boards on top of old ones.
		ClearList();
		m_listedRewards = GetListedRewards(m_searchType, m_requiredItem);

		// Without a board root the boards go under this object, and dragging does nothing, since
		// the drag code requires m_boardRoot.
		Transform root = m_boardRoot != null ? m_boardRoot : transform;
		TokenExchangeBg board = null;
		int tokenCount = 0;
		// Asset id of the last limited reward placed; a change in it marks the first reward of a
		// new group.
		string limitedAssetId = null;
		foreach (CasinoReward casinoReward in m_listedRewards)
		{
			// A limited reward's asset id names its group.
			CasinoRewardLimitedGroup group = null;
			int groupId;
			// Only a limited reward whose asset id parses as an integer naming a known group gets
			// a group; otherwise group stays null and is still passed on.
			if (casinoReward.isLimited && int.TryParse(casinoReward.limitedAssetId, out groupId) && Singleton<ServerDataManager>.I.ExistCasinoRewardLimitedGroup(groupId))
			{
				group = Singleton<ServerDataManager>.I.GetCasinoRewardLimitedGroup(groupId);
			}
			bool isFirst = casinoReward.isLimited && casinoReward.limitedAssetId != limitedAssetId;
			// A new board starts when none exists yet, when the current one holds three, when a
			// limited group begins, or when the reward switches between limited and normal. For
			// example, limited A, A, B followed by normal N1 to N4 gives boards [A,A], [B],
			// [N1,N2,N3] and [N4].
			if (board == null || tokenCount >= TOKENS_PER_BOARD || isFirst || casinoReward.isLimited != (board is TokenExchangeBgLimited))
			{
				board = Util.GetInstantiateObject<TokenExchangeBg>(casinoReward.isLimited ? m_prefabTokenExchangeBgLimited : m_prefabTokenExchangeBg, root);
				// Boards stack downward from the root: the n-th board (counting from 0) sits at y
				// = -n * m_boardInterval, for example -640 for the third board with the default
				// 320.
				board.transform.localPosition = Vector3.down * m_boardInterval * m_boards.Count;
				board.SetCamera(m_cam2d);
				m_boards.Add(board);
				tokenCount = 0;
			}
			++tokenCount;
			// By the board test above, a limited reward always sits on a TokenExchangeBgLimited at
			// this point, so the cast holds; isFirst tells the board that this reward opens its
			// group.
			if (casinoReward.isLimited)
			{
				((TokenExchangeBgLimited)board).SetTokenBuildingLimited(casinoReward, group, isFirst);
				// Remembered so that the next reward with the same asset id joins this group
				// instead of opening a new one.
				limitedAssetId = casinoReward.limitedAssetId;
			}
			else
			{
				board.SetTokenBuilding(casinoReward, null);
			}
		}
		// Each board aligns once, after all rewards have been placed.
		foreach (TokenExchangeBg bg in m_boards)
		{
			bg.Alignment();
		}
		// Passing false keeps the current scroll position.
		if (resetPosition && m_boardRoot != null)
		{
			m_boardRoot.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Limited rewards come first, grouped by their group; a reward the screen does not show
	/// (isVisible) or that the search leaves out is not listed.
	/// </summary>
	public List<CasinoReward> GetListedRewards(SearchType searchType, string requiredItem)
	{
		// Parses the comma list and skips any entry that is not an integer: "12,x,5" gives [12,
		// 5], and an empty string gives none.
		var requiredItemIds = new List<int>();
		foreach (string id in (requiredItem ?? string.Empty).Split(','))
		{
			int itemId;
			if (int.TryParse(id, out itemId))
			{
				requiredItemIds.Add(itemId);
			}
		}

		// A reward is kept if the subclass shows it and its end time has not passed; for an Item
		// search, it must also be an item reward whose id is in the list. An Item search with no
		// valid ids therefore lists nothing.
		var rewards = Singleton<ServerDataManager>.I.casinoRewards.FindAll(x =>
			isVisible(x)
			&& !x.IsOverEndTime()
			&& (searchType != SearchType.Item || (x.type == Reward.Type.Item && requiredItemIds.Contains(x.itemId))));
		var limited = rewards.FindAll(x => x.isLimited);
		// Limited rewards are ordered by asset id with ordinal comparison, so "10" sorts before
		// "9". Equal ids become neighbours, which lets RefreshList group them by comparing each
		// with the previous one. Order within one id is not kept, because List.Sort is unstable.
		limited.Sort((a, b) => string.CompareOrdinal(a.limitedAssetId, b.limitedAssetId));
		// Normal rewards follow in the server's order.
		limited.AddRange(rewards.FindAll(x => !x.isLimited));
		return limited;
	}

	private void ClearList()
	{
		foreach (TokenExchangeBg board in m_boards)
		{
			// Skips boards already destroyed elsewhere, which Unity's null check reports as null.
			if (board != null)
			{
				Destroy(board.gameObject);
			}
		}
		m_boards.Clear();
		m_listedRewards.Clear();
	}

	public OnlineCasinoControllerAbstract.TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
	{
		// A press hit-tests buttons with the 2D camera and records the drag start; the release
		// branch below reads the button that was hit.
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam2d);
			m_dragStartY = Input.mousePosition.y;
			m_dragStartRootY = m_boardRoot != null ? m_boardRoot.localPosition.y : 0.0f;
		}
		else if (Input.GetMouseButton(0) && m_boardRoot != null && Screen.height > 0)
		{
			// The root may rise from 0 up to the last board's offset; for example, 4 boards at 320
			// give a range of 0 to 960, and one board or none gives 0.
			float max = Mathf.Max(0.0f, m_boardInterval * (m_boards.Count - 1));
			// Pixels become world units through the camera's full height over the screen height.
			// For example, with orthographicSize 5 on a 1000-pixel screen, a 100-pixel upward drag
			// moves the root up 1 unit.
			float y = m_dragStartRootY + (Input.mousePosition.y - m_dragStartY) * m_cam2d.orthographicSize * 2.0f / Screen.height;
			m_boardRoot.localPosition = new Vector3(m_boardRoot.localPosition.x, Mathf.Clamp(y, 0.0f, max), m_boardRoot.localPosition.z);
		}

		// Checked even on the frame of a press, so a tap that starts and ends within one frame
		// still acts.
		if (Input.GetMouseButtonUp(0))
		{
			Button button = Singleton<ButtonManager>.I.hitButton;
			if (button != null)
			{
				// Button names take the form kind_id, and reward buttons must carry a numeric id
				// after the first underscore; for example, "CasinoReward_42" opens reward 42.
				string[] strs = button.btnName.Split('_');
				switch (strs[0])
				{
				case "BtnClose":
					Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
					Close();
					break;
				case "CasinoReward":
					Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
					ctrl.tokenExchangePopup.Open(Singleton<ServerDataManager>.I.GetCasinoReward(int.Parse(strs[1])));
					break;
				case "BtnRewardInfo":
					Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
					ctrl.ShowRewardInfo(Singleton<ServerDataManager>.I.GetCasinoReward(int.Parse(strs[1])));
					break;
				}
			}
		}
		// Always null, so the caller gets no state change back from this view.
		return null;
	}

	protected virtual void setSprite()
	{
	}

	/// <summary>
	/// Subclasses override this to hide rewards; the base lists every reward.
	/// </summary>
	protected virtual bool isVisible(CasinoReward casinoReward)
	{
		return true;
	}

	protected virtual void OnDestroy()
	{
		m_prefabTokenExchangeBg = null;
		m_prefabTokenExchangeBgLimited = null;
		m_boards.Clear();
	}
}
