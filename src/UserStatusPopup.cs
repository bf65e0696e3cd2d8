/*
 * Shows a user's profile (name, appeal comment, invite code, level, avatar, frame, division icon)
 * along with tabs whose detail views are created on first use. A caller first calls Show to set
 * the mode and id, stores per-tab server data with SetResponse, and fills the profile with SetUser
 * or SetUserData. ChangeTab then hands the stored response and m_id to the selected tab's view.
 * The follow, unfollow and remove-follower methods post m_id to friend endpoints, and when the
 * result popup's callback runs they re-lay out the buttons through SetFriendStatus and can refresh
 * a FriendListView. Tutorial completion decides the state of the resort and follow buttons, both
 * in Show and in every Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UserStatusPopup : MonoBehaviour {

	[SerializeField]
	Transform m_tabParent;

	[SerializeField]
	List<TabData> m_tabDataList;

	/// <summary>
	/// Id of the user being shown. Show sets it, every friend request sends it as the target, and
	/// tab views receive it in UpdateParams.
	/// </summary>
	[SerializeField]
	int m_id;


	[SerializeField]
	UILabel m_name;

	[SerializeField]
	UILabel m_appeal;

	[SerializeField]
	GameObject m_objAppealButton;

	[SerializeField]
	GameObject m_objChangeNameButton;

	[SerializeField]
	GameObject m_objInvite;

	[SerializeField]
	UILabel m_inviteCode;

	[SerializeField]
	UI2DSprite m_avater;

	[SerializeField]
	UILabel m_noAvatarText;

	[SerializeField]
	UILabel m_level;
	[SerializeField]
	GameObject m_resortButton;
	[SerializeField]
	UISprite m_resortButtonSprite;
	[SerializeField]
	UILabel m_resortButtonLabel;

	[SerializeField]
	GameObject m_followButton;
	[SerializeField]
	UISprite m_followButtonSprite;
	[SerializeField]
	UILabel m_followButtonLabel;
	[SerializeField]
	GameObject m_followRemoveButton;
	[SerializeField]
	GameObject m_followerRemoveButton;

	[SerializeField]
	Sprite m_enableSprite;
	[SerializeField]
	Sprite m_disableSprite;
	[SerializeField]
	UI2DSprite m_followIcon;

	[SerializeField]
	private UI2DSprite m_avatarFrame;
	[SerializeField]
	private UI2DSprite m_divisionIcon;

	public enum MODE {
		CASINO_LOBBY,
		CASINO_GAME,
		MY_STATUS,
		FRIEND_STATUS,
		FRIEND_STATUS_OTHER_RESORT
	}
	/// <summary>
	/// Set by Show. Show reads it to choose whether the resort button is enabled, and SetUser reads
	/// it to reveal the own-profile controls in MY_STATUS.
	/// </summary>
	MODE m_mode;

	public enum Tab {
		Resort,
		Status,
		Income
	}

	User m_user;


	/// <summary>
	/// One inspector-configured entry per tab. tabDetail stays null until the first ChangeTab to
	/// this tab loads it from tabDetailResourcesPath, and after that it is reused. response holds
	/// whatever SetResponse stored and is passed to the view each time the tab is shown.
	/// </summary>
	[Serializable]
	class TabData {
		public Tab type;
		public UISprite tabImage;
		public UILabel tabLabel;
		public BoxCollider tabCollider;
		public string tabDetailResourcesPath = string.Empty;

		public UserStatusTabBase tabDetail { get; set; }
		public Dictionary<string, object> response { get; set; }
	}

	void Awake() {
		Init();
	}

	void Update() {
		// Until the end tutorial is recorded, this turns the follow button's collider off again on
		// every frame, so anything that re-enables it is undone on the next frame.
		if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I. GetEndTutorialId()) && m_followButton.collider.enabled) {
			m_followButton.collider.enabled = false;
		}
	}

	/// <summary>
	/// Clears the text and images and hides the friend and own-profile controls. Tab views that
	/// were already created are hidden but kept, so a later ChangeTab reuses them.
	/// </summary>
	public void Init() {
		m_name.text = string.Empty;
		m_appeal.text = string.Empty;
		m_level.text = string.Empty;
		m_inviteCode.text = string.Empty;
		m_avater.sprite2D = null;
		m_avatarFrame.sprite2D = null;
		m_divisionIcon.sprite2D = null;
		m_noAvatarText.text = Util.GetString("NO_AVATAR_SET");

		m_followButton.SetActive(false);
		m_followRemoveButton.SetActive(false);
		m_followerRemoveButton.SetActive(false);
		m_followIcon.gameObject.SetActive(false);

		m_objAppealButton.SetActive(false);
		m_objChangeNameButton.SetActive(false);
		m_objInvite.SetActive(false);

		foreach (TabData d in m_tabDataList) {
			if (d.tabDetail != null) {
				d.tabDetail.Hide();
			}
		}
	}

	public void FriendBtnDeactive() {
		m_followButton.SetActive(false);
		m_followRemoveButton.SetActive(false);
		m_followerRemoveButton.SetActive(false);
		m_followIcon.gameObject.SetActive(false);
	}

	public void SetResponse(Tab type, Dictionary<string, object> response) {
		// GetTabData returns null when no entry matches, so a tab type missing from m_tabDataList
		// throws here.
		GetTabData(type).response = response;
	}


	public void Show(MODE mode, int id, bool resort) {
		m_id = id;
		m_mode = mode;

		// After the tutorial is done, the resort button is clickable only in CASINO_LOBBY and
		// FRIEND_STATUS. Before that, both the resort and follow buttons are greyed and have their
		// colliders off.
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I. GetEndTutorialId())) {
			switch (m_mode) {
				case MODE.CASINO_GAME:
				case MODE.MY_STATUS:
				case MODE.FRIEND_STATUS_OTHER_RESORT:
				m_resortButtonSprite.color = Color.gray;
				m_resortButtonLabel.color = Color.gray;
				m_resortButton.collider.enabled = false;
				break;
				case MODE.CASINO_LOBBY:
				case MODE.FRIEND_STATUS:
				m_resortButtonSprite.color = Color.white;
				m_resortButtonLabel.color = Color.white;
				m_resortButton.collider.enabled = true;
				break;
				default:
				break;
			}
		} else {
			m_resortButtonSprite.color = Color.gray;
			m_resortButtonLabel.color = Color.gray;
			m_resortButton.collider.enabled = false;

			m_followButtonSprite.color = Color.gray;
			m_followButtonLabel.color = Color.gray;
			m_followButton.collider.enabled = false;
		}

		// Viewing your own id hides the resort button, and so does id 1. The Income tab is visible
		// and clickable only on your own status.
		bool isMyStatus = Singleton<ServerDataManager>.I.user.id == id;
		m_resortButton.gameObject.SetActive(!isMyStatus && id != 1);
		TabData tabData = GetTabData(Tab.Income);
		tabData.tabImage.transform.gameObject.SetActive(isMyStatus);
		tabData.tabCollider.enabled = isMyStatus;
	}

	TabData GetTabData(Tab type) {
		// List.Find returns the first entry whose type matches, or null when there is none.
		TabData tabData = m_tabDataList.Find(x => x.type == type);
		return tabData;
	}

	public int GetStatusId() {
		return m_id;
	}

	/// <summary>
	/// Show must run first, because the MY_STATUS check reads m_mode. updateUser runs only after
	/// m_user is assigned, since every field it sets comes from it.
	/// </summary>
	public void SetUser(User user) {
		m_user = user;
		updateUser();

		if (m_mode == MODE.MY_STATUS) {
			m_objAppealButton.SetActive(true);
			m_objChangeNameButton.SetActive(true);
			m_objInvite.SetActive(true);
			m_Buttons.SetActive(false);
		}
	}

	[SerializeField]
	public GameObject m_Buttons;


	public void SetUserData(Dictionary<string, object> response) {
		// Does nothing when "othersData" is absent. Parsing happens outside the try, but any
		// exception from SetUser or updateUser is caught and dropped.
		if (response.ContainsKey("othersData")) {
			Dictionary<string, object> userData = response["othersData"] as Dictionary<string, object>;

			User user = new User();
			user.Parse(userData);
			try {				
				SetUser(user);
			} catch (Exception) {
			}
		}
	}

	void updateUser() {
		m_name.text = m_user.name;
		m_appeal.text = m_user.appealComment;
		m_inviteCode.text = m_user.inviteCode;

		int modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(m_user.avatarId);
		// A model id of 0 shows the no-avatar text. Otherwise the thumbnail loads asynchronously,
		// and once it arrives the widget is sized to the sprite's bounds, nudged up by one unit,
		// and the text is hidden.
		if (modelId != 0) {
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(), modelId.ToString(), m_avater, () => {
				Sprite tempSprite = m_avater.sprite2D;
				m_avater.SetDimensions((int)tempSprite.bounds.size.x, (int)tempSprite.bounds.size.y);
				m_avater.transform.localPosition = Vector3.up;
				m_noAvatarText.gameObject.SetActive(false);
			});
		} else {
			m_noAvatarText.gameObject.SetActive(true);
		}

		if (m_avatarFrame != null) {
			Util.LoadAvatarFrame(m_user.rank1, (Sprite sprite) => {
				// In Unity a destroyed object compares equal to null, so a callback that arrives
				// after this popup is destroyed does nothing.
				if (this != null) {
					m_avatarFrame.sprite2D = sprite;
				}
			});
		}
		if (m_divisionIcon != null) {
			// The flag is true when the profile is the logged-in user's own. In that case the
			// division icon appears only if tutorial 45 is recorded; any other user's icon is
			// always loaded.
			bool isFriend = m_user.id == Singleton<ServerDataManager>.I.user.id;
			if (!isFriend || Singleton<ServerDataManager>.I.ExistUserTutorial(45)) {
				Util.LoadLeagueFont(m_user.rank1, (Sprite sprite) => {
					if (this != null) {
						m_divisionIcon.gameObject.SetActive(true);
						m_divisionIcon.sprite2D = sprite;
						m_divisionIcon.SetDimensions((int)sprite.bounds.size.x, (int)sprite.bounds.size.y);
					}
				});
			} else {
				m_divisionIcon.gameObject.SetActive(false);
			}
		}

		m_level.text = m_user.level.ToString();
	}

	public void ChangeButton(bool isToday) {
		TabData tabData = GetTabData(Tab.Status);
		// tabDetail is null until ChangeTab(Tab.Status) has created it, so calling this earlier
		// throws. The cast assumes the loaded view is a UserStatusTabCasino.
		UserStatusTabCasino userStatusTabCasino = (UserStatusTabCasino)tabData.tabDetail;
		userStatusTabCasino.Switch(isToday);
	}

	public void ChangeButtonIncome(bool isToday) {
		TabData tabData = GetTabData(Tab.Income);
		// Same as ChangeButton, but it needs the Income tab to have been opened once and its view
		// to be a UserStatusTabIncome.
		UserStatusTabIncome userStatusTabIncome = (UserStatusTabIncome)tabData.tabDetail;
		userStatusTabIncome.Switch(isToday);
	}

	/// <summary>
	/// The selected tab is drawn white at depth 1, and the others are grey at depth 0 with their
	/// views hidden. The selected view is created and parented under m_tabParent on first use, then
	/// refreshed with the stored response and m_id every time it is shown.
	/// </summary>
	public void ChangeTab(Tab tab) {
		m_Buttons.gameObject.SetActive(true);
		foreach (TabData data in m_tabDataList) {
			if (data.type != tab) {
				data.tabImage.depth = 0;
				data.tabImage.color = Color.gray;
				data.tabLabel.color = Color.gray;

				if (data.tabDetail != null) {
					data.tabDetail.Hide();
				}
			} else {
				data.tabImage.depth = 1;
				data.tabImage.color = Color.white;
				data.tabLabel.color = Color.white;

				if (data.tabDetail == null) {
					UserStatusTabBase userStatusTabBase = null;
					Util.GetResourceObject<UserStatusTabBase>(ref userStatusTabBase, data.tabDetailResourcesPath);
					data.tabDetail = userStatusTabBase;
					data.tabDetail.transform.Initialize(m_tabParent);
				}

				data.tabDetail.UpdateParams(data.response, m_id);
				data.tabDetail.Show();
			}
		}
	}

	/// <summary>
	/// With two buttons visible, they sit at x -125 and 125. When remove-follower is also shown,
	/// the three spread to -210, 0 and 210. The icon sprite is loaded from Resources for each
	/// status. A status not listed here leaves the layout unchanged.
	/// </summary>
	public void SetFriendStatus(UserFriend.Status status, bool isAbleRemoveFollower) {
		switch (status) {
		case UserFriend.Status.FOLLOW_STATUS_NONE:
			m_resortButton.transform.localPosition = new Vector3(-125.0f, 0.0f, 0.0f);
            m_followButton.gameObject.SetActive(true);
			m_followButton.transform.localPosition = new Vector3(125.0f, 0.0f, 0.0f);
			m_followRemoveButton.gameObject.SetActive(false);
			m_followerRemoveButton.gameObject.SetActive(false);
			m_followIcon.gameObject.SetActive(false);
			break;
		case UserFriend.Status.FOLLOW_STATUS_MY_ONEWAY:
			m_resortButton.transform.localPosition = new Vector3(-125.0f, 0.0f, 0.0f);
			m_followButton.gameObject.SetActive(false);
			m_followRemoveButton.gameObject.SetActive(true);
			m_followRemoveButton.transform.localPosition = new Vector3(125.0f, 0.0f, 0.0f);
			m_followerRemoveButton.gameObject.SetActive(false);
			m_followIcon.gameObject.SetActive(true);
			m_followIcon.sprite2D = Resources.Load<Sprite>("Sprites/Common/icon_follow");
			break;
		case UserFriend.Status.FOLLOW_STATUS_PARTNER_ONEWAY:
			m_followButton.gameObject.SetActive(true);
			m_followRemoveButton.gameObject.SetActive(false);
			if(isAbleRemoveFollower) {
				m_followerRemoveButton.SetActive(isAbleRemoveFollower);
				m_resortButton.transform.localPosition = new Vector3(-210.0f, 0.0f, 0.0f);
				m_followButton.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_followerRemoveButton.transform.localPosition = new Vector3(210.0f, 0.0f, 0.0f);
			} else {
				m_followerRemoveButton.SetActive(false);
				m_resortButton.transform.localPosition = new Vector3(-125.0f, 0.0f, 0.0f);
				m_followButton.transform.localPosition = new Vector3(125.0f, 0.0f, 0.0f);
			}
			m_followIcon.gameObject.SetActive(true);
			m_followIcon.sprite2D = Resources.Load<Sprite>("Sprites/Common/icon_follower");
			break;
		case UserFriend.Status.FOLLOW_STATUS_MUTUAL:
			m_followButton.gameObject.SetActive(false);
			m_followRemoveButton.gameObject.SetActive(true);
			if(isAbleRemoveFollower) {
				m_followerRemoveButton.SetActive(isAbleRemoveFollower);
				m_resortButton.transform.localPosition = new Vector3(-210.0f, 0.0f, 0.0f);
				m_followRemoveButton.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_followerRemoveButton.transform.localPosition = new Vector3(210.0f, 0.0f, 0.0f);
			} else {
				m_followerRemoveButton.SetActive(false);
				m_resortButton.transform.localPosition = new Vector3(-125.0f, 0.0f, 0.0f);
				m_followRemoveButton.transform.localPosition = new Vector3(125.0f, 0.0f, 0.0f);
			}
			m_followIcon.gameObject.SetActive(true);
			m_followIcon.sprite2D = Resources.Load<Sprite>("Sprites/Common/icon_sougo");
			break;
		}
	}

	private AppealCommentPopupView m_appealCommentPopupView;
	/// <summary>
	/// The first access instantiates the prefab under this popup's parent and resets its local
	/// position and scale. Later accesses return the cached instance.
	/// </summary>
	public AppealCommentPopupView appealCommentPopupView
	{
		get
		{
			if(m_appealCommentPopupView != null) {
				return m_appealCommentPopupView;
			}
			Util.GetResourceObject(ref m_appealCommentPopupView, "Prefabs/View/Common/AppealCommentPopup", base.transform.parent, Vector3.zero);
			m_appealCommentPopupView.transform.localPosition = Vector3.zero;
			m_appealCommentPopupView.transform.localScale = Vector3.one;
			return m_appealCommentPopupView;
		}
	}

	public bool AppealCommentPopupViewIsOpen()
	{
		// Returns false when the popup was never created, so checking it does not instantiate it
		// the way the property would.
		if(m_appealCommentPopupView == null) {
			return false;
		}
		return m_appealCommentPopupView.isOpen;
	}

	public void OpenAppealCommentPopup()
	{
		appealCommentPopupView.SetAppealComment(m_user.appealComment);
		appealCommentPopupView.Open();
	}

	private ChangeNamePopupView m_changeNamePopupView;
	/// <summary>
	/// Lazily creates and caches the name popup, the same way as appealCommentPopupView.
	/// </summary>
	public ChangeNamePopupView changeNamePopuView
	{
		get
		{
			if(m_changeNamePopupView != null) {
				return m_changeNamePopupView;
			}
			Util.GetResourceObject(ref m_changeNamePopupView, "Prefabs/View/Common/ChangeNamePopup", base.transform.parent, Vector3.zero);
			m_changeNamePopupView.transform.localPosition = Vector3.zero;
			m_changeNamePopupView.transform.localScale = Vector3.one;
			return m_changeNamePopupView;
		}
	}

	public bool ChangeNamePopupViewIsOpen()
	{
		if(m_changeNamePopupView == null) {
			return false;
		}
		return m_changeNamePopupView.isOpen;
	}

	public void OpenChangeNamePopup()
	{
		// m_user must already be set by SetUser, because the current name is read from it.
		changeNamePopuView.SetName(m_user.name);
		changeNamePopuView.Open();
	}

	/// <summary>
	/// When the response has "result", the user data is parsed again and result.follow is read into
	/// a UserFriend. The buttons and list are updated only if that parse yields an object, and only
	/// inside the popup's callback.
	/// </summary>
	public void SendFollow(FriendListView friendListView = null, bool isAbleRemoveFollower = false) {
		Singleton<NetworkManager>.I.Post("/ajax/friend/follow", new string[]{"id", "" + m_id},
		null,
		(dic) => {
			if (dic.ContainsKey("result")){
				Dictionary<string, object> res = dic["result"] as Dictionary<string, object>;
				Singleton<ServerDataManager>.I.ParseUser(dic);
				UserFriend userFriend = null;

				if(res.ContainsKey("follow")) {
					Dictionary<string, object> follow = res["follow"] as Dictionary<string, object>;
					userFriend = UserFriend.ParseDictionary(follow);
				}

				if(userFriend != null) {
					Singleton<CommonUIManager>.I.ShowPopup (
						Util.GetString ("FRIEND_FOLLOW"), ()=>{
						SetFriendStatus(userFriend.status, isAbleRemoveFollower);
						if(friendListView != null) {
							friendListView.UpdateUserFriend(m_id, userFriend.status, userFriend);
							friendListView.DrawFollowList();
							friendListView.DrawFollowerList();
							friendListView.DrawMutualList();
						}
					});
				}
			}
		}
		);
	}

	/// <summary>
	/// The unfollow response carries no new status, so after the popup the status is fetched
	/// separately through sendFriendStatus. The unread-message record for m_id is also removed.
	/// </summary>
	public void SendRemove(FriendListView friendListView = null, bool isAbleRemoveFollower = false) {
		Singleton<NetworkManager>.I.Post("/ajax/friend/unfollow", new string[]{"id", "" + m_id},
		null,
		(dic) => {
			if (dic.ContainsKey("result")){
				Singleton<LocalDataManager>.I.RemoveUnreadMessageUser(m_id);
				Singleton<ServerDataManager>.I.ParseUser(dic);
                 
				Singleton<CommonUIManager>.I.ShowPopup (
					 Util.GetString ("FRIEND_UNFOLLOW"), ()=>{
					sendFriendStatus(friendListView, isAbleRemoveFollower);
					if(friendListView != null) {
						friendListView.RemoveFollowList(m_id);
						friendListView.DrawFollowList();
						friendListView.DrawFollowerList();
						friendListView.DrawMutualList();
					}
				});	
			}
		}
		);
	}

	/// <summary>
	/// Same flow as SendRemove, except the user is removed from the follower list instead of the
	/// follow list.
	/// </summary>
	public void SendRemoveFollower(FriendListView friendListView = null, bool isAbleRemoveFollower = false) {
		Singleton<NetworkManager>.I.Post("/ajax/friend/removefollower", new string[]{"id", "" + m_id},
		null,
		(dic) => {
			if (dic.ContainsKey("result")){
				Singleton<LocalDataManager>.I.RemoveUnreadMessageUser(m_id);
				Singleton<ServerDataManager>.I.ParseUser(dic);

				Singleton<CommonUIManager>.I.ShowPopup (
					Util.GetString ("FRIEND_REMOVE_FOLLOWER"), ()=>{
					sendFriendStatus(friendListView, isAbleRemoveFollower);
					if(friendListView != null) {
						friendListView.RemoveFollowerList(m_id);
						friendListView.DrawFollowList();
						friendListView.DrawFollowerList();
						friendListView.DrawMutualList();
					}
				});	
			}
		}
		);
	}

	/// <summary>
	/// Asks the server for the current follow status of m_id, casts the integer to
	/// UserFriend.Status, and applies it to the buttons and the optional list. The follower list is
	/// not redrawn here.
	/// </summary>
	void sendFriendStatus(FriendListView friendListView = null, bool isAbleRemoveFollower = false) {
		Singleton<NetworkManager>.I.Post("/ajax/friend/followstatus", new string[]{"toUserId", "" + m_id},
		null,
		(res) => {
			if (res.ContainsKey ("status")) {
				int status = Util.ParseInt (res, "status", 0);
				SetFriendStatus((UserFriend.Status)status, isAbleRemoveFollower);
				if(friendListView != null) {
					friendListView.UpdateUserFriend(m_id, (UserFriend.Status)status, null);
					friendListView.DrawFollowList();
					friendListView.DrawMutualList();
				}
			}
		}
		);
	}

	public UserStatusItemDetailView GetUserStatusItemDetailView() {
		TabData tabData = GetTabData(Tab.Resort);
		// tabDetail is null until the Resort tab has been shown once. The cast assumes that view
		// is a UserStatusTabResort.
		UserStatusTabResort res = (UserStatusTabResort)tabData.tabDetail;
		return res.userStatusItemDetailView;
	}
}
