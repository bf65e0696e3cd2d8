/*
 * Runs a friend panel with four tabs (follow, follower, search and message) that load paged user
 * lists from the server into uid-keyed dictionaries and rebuild one prefab row per user under each
 * tab's scroll view. Every server response goes through ParseUserFriendAll, which merges whichever
 * sections the result holds into the dictionaries. The Draw methods then destroy the old rows and
 * lay out new ones 150 units apart. HandleTouchEvent does nothing until SetCamera has supplied a
 * camera. Update requests the next page once a list is scrolled past a height computed at draw
 * time. A single m_result flag marks a request in flight, and while it is set every request
 * method, HandleTouchEvent and Update return at once.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class FriendListView : MonoBehaviour
{
#region SearchType
    /// <summary>
    /// Decides which search request Update repeats when paging the search tab. The starting value,
    /// none, matches no case there, so Update asks for no search pages until a level or name search
    /// has set the type.
    /// </summary>
    private enum SearchType
    {
        none,
        level,
        name,
    };
    private SearchType m_searchType = SearchType.none;
#endregion

    /// <summary>
    /// Tab numbers are also indices into m_listObjPanel, m_listTabSprite and m_listTabLabel in
    /// ChangeTabImg, and the number after "Tab_" in a button name, so those serialized lists must
    /// be ordered to match these constants.
    /// </summary>
    public const int TAB_FOLLOW        = 0;
    public const int TAB_FOLLOWER      = 1;
    public const int TAB_SEARCH_FRIEND = 2;
    public const int TAB_MESSAGE       = 3;

    /// <summary>
    /// Sprite depths for the selected tab and for the rest; the larger value draws the selected tab
    /// over its neighbours.
    /// </summary>
    private const int DEPTH_FORWARD    = 11;
    private const int DEPTH_BACK       = 1;

    /// <summary>
    /// Last page loaded for each list. -1 means nothing has been loaded yet, so it cannot equal a
    /// max page of 0 or more, and the first ChangeTab to the follow tab always fetches.
    /// </summary>
    int m_followPage = -1;
    Dictionary<int, UserFriend> m_followList = new Dictionary<int, UserFriend>();
    List<Transform> m_objFollowList          = new List<Transform>();
    /// <summary>
    /// Starts at 1 while m_followerPage starts at 0, so the first ChangeTab to the follower tab
    /// sees them differ and fetches page 1.
    /// </summary>
    int m_followerMaxPage                             = 1;
    Dictionary<int, UserFriend> m_followerList = new Dictionary<int, UserFriend>();
    List<Transform> m_objFollowerList          = new List<Transform>();
    int m_searchPage = -1;
    Dictionary<int, UserFriend> m_searchList = new Dictionary<int, UserFriend>();
    List<Transform> m_objSearchList          = new List<Transform>();
    int m_mutualPage = -1;
    Dictionary<int, UserFriend> m_mutualList = new Dictionary<int, UserFriend>();
    List<Transform> m_objMutualList          = new List<Transform>();
    /// <summary>
    /// Rows of the mutual list keyed by uid, rebuilt by DrawMutualList, so that a message button
    /// can hide the unread mark on that user's row.
    /// </summary>
    Dictionary<int, FriendTmpView> m_friendViewList = new Dictionary<int, FriendTmpView>();

    Camera m_cam;

    public void SetCamera(Camera cam)
    {
        m_cam = cam;
    }

    [SerializeField] UIScrollView m_uiScrollViewFollowList = null;
    /// <summary>
    /// Scroll threshold set by the Draw methods: rows times 150 minus 400 (minus 300 for search).
    /// Update fetches the next page once the scroll view's local y passes it; for example, 10 rows
    /// give 1500 - 400 = 1100.
    /// </summary>
    float m_uiScrollViewFollowListHeight                   = 0.0f;
    [SerializeField] UIScrollView m_uiScrollViewFollowerList = null;
    float m_uiScrollViewFollowerListHeight                   = 0.0f;
    [SerializeField] UIScrollView m_uiScrollViewSearchUserList = null;
    float m_uiScrollViewSearchUserListHeight                   = 0.0f;
    [SerializeField] UIScrollView m_uiScrollViewMutualList = null;
    float m_uiScrollViewMutualListHeight                   = 0.0f;
    /// <summary>
    /// Turned off while a message conversation is open and turned back on by HandleTouchEvent on
    /// any call made while the message view is closed.
    /// </summary>
    [SerializeField] private BoxCollider m_colliderScrollMessage = null;

    [SerializeField] UILabel m_listTitle = null;
    [SerializeField] UILabel m_followListTitle = null;
    [SerializeField] UILabel m_followerListTitle = null;
    [SerializeField] UILabel m_searchUserListTitle = null;
    [SerializeField] UILabel m_mutualListTitle = null;
    [SerializeField] UILabel m_searchBtnRandom = null;
    [SerializeField] UILabel m_searchBtnName = null;
    [SerializeField] UILabel m_searchPopupTitle = null;
    [SerializeField] UILabel m_searchPopupBtn = null;
    [SerializeField] UILabel m_searchPopupTouchText = null;
    [SerializeField] UILabel m_inviteCode = null;
    [SerializeField] UILabel m_inviteRemainingCount = null;

    [SerializeField] FriendMessageView m_friendMessageView = null;

    int m_followCount                     = 0;
    int m_followMaxPage                   = 0;
    int m_followerCount                   = 0;
    int m_followerPage                    = 0;
    int m_searchMaxPage                   = 0;
    int m_mutualMaxPage                   = 0;

    [SerializeField] FriendTmpView m_prefabFriendView = null;
    [SerializeField] GameObject     m_objWrapper                    = null;
    [SerializeField] GameObject     m_objBg                         = null;
    [SerializeField] List<GameObject> m_listObjPanel                = null;
    [SerializeField] List<UISprite> m_listTabSprite                 = null;
    [SerializeField] List<UILabel> m_listTabLabel                   = null;
    [SerializeField] UILabel        m_textInfomation                = null;

    bool m_isOpen = false;
    public bool isOpen {get{ return m_isOpen; }}

    [SerializeField] GameObject     m_objSearchPopup                 = null;
    [SerializeField] UIInput        m_uiInputSearchPopup             = null;
    [SerializeField] UILabel        m_uiTextNameSearchPopup          = null;
    [SerializeField] GameObject     m_objTextNameMask                = null;

    /// <summary>
    /// Passed on to the user status popup when a user status button is pressed.
    /// </summary>
    bool m_resort = false;
    int m_maxFollowCount = 0;
    int m_maxFollowerCount = 0;

    [SerializeField] private UILabel m_uiTextFollowCount;
    [SerializeField] private UILabel m_uiTextFollowerCount;

    private AgeDialogView m_ageDialogView;

    [SerializeField] GameObject m_objUnreadAlert;

    public int followCount { get { return m_followCount; } }

    /// <summary>
    /// An existing uid keeps its stored instance and is updated through Copy; only a new uid
    /// inserts the passed object. The other Add methods follow the same rule for their own
    /// dictionaries.
    /// </summary>
    void AddFollowList( UserFriend friend )
    {
        if (m_followList.ContainsKey(friend.uid))
        {
            m_followList[friend.uid].Copy(friend);
            return;
        }
        m_followList.Add( friend.uid, friend );
    }

    /// <summary>
    /// Sets an existing follower entry for this user to FOLLOW_STATUS_PARTNER_ONEWAY. It drops the
    /// mutual entry only when the follow entry being removed was mutual. The follow count falls by
    /// one whether or not an entry was found.
    /// </summary>
    public void RemoveFollowList(int friendId)
    {
        if (m_followerList.ContainsKey(friendId))
        {
            m_followerList[friendId].SetStatus(UserFriend.Status.FOLLOW_STATUS_PARTNER_ONEWAY);
        }
        if (m_followList.ContainsKey(friendId))
        {
            var friend = m_followList[friendId];
            if( friend.status == UserFriend.Status.FOLLOW_STATUS_MUTUAL )
            {
                m_mutualList.Remove(friendId);
            }
            m_followList.Remove(friendId);
        }
        --m_followCount;
    }

    public int followerCount { get {return m_followerCount; }}

    void AddFollowerList( UserFriend friend )
    {
        if (m_followerList.ContainsKey(friend.uid))
        {
            m_followerList[friend.uid].Copy(friend);
            return;
        }
        m_followerList.Add( friend.uid, friend );
    }

    /// <summary>
    /// Mirror of RemoveFollowList: an existing follow entry becomes FOLLOW_STATUS_MY_ONEWAY, and a
    /// mutual entry is dropped only when the removed follower entry was mutual. The follower count
    /// falls by one in every case.
    /// </summary>
    public void RemoveFollowerList(int friendId)
    {
        if (m_followList.ContainsKey(friendId))
        {
            m_followList[friendId].SetStatus(UserFriend.Status.FOLLOW_STATUS_MY_ONEWAY);
        }
        if (m_followerList.ContainsKey(friendId))
        {
            var friend = m_followerList[friendId];
            if( friend.status == UserFriend.Status.FOLLOW_STATUS_MUTUAL )
            {
                m_mutualList.Remove(friendId);
            }
            m_followerList.Remove(friendId);
        }
        --m_followerCount;
    }

    void AddSearchList( UserFriend friend )
    {
        if (m_searchList.ContainsKey(friend.uid))
        {
            m_searchList[friend.uid].Copy(friend);
            return;
        }
        m_searchList.Add( friend.uid, friend );
    }

    /// <summary>
    /// Removing a uid that is not present does nothing.
    /// </summary>
    void RemoveSearchList(int friendId)
    {
        if (!m_searchList.ContainsKey(friendId))
        {
            return;
        }

        m_searchList.Remove(friendId);
    }

    void AddMutualList( UserFriend friend )
    {
        if (m_mutualList.ContainsKey(friend.uid))
        {
            m_mutualList[friend.uid].Copy(friend);
            return;
        }
        m_mutualList.Add( friend.uid, friend );
    }

    /// <summary>
    /// On first access, loads the age dialog prefab as a child placed 30 units toward negative z,
    /// initialises it with m_cam and caches it. m_cam must therefore be set before the first read;
    /// HandleTouchEvent returns before reaching this when the camera is null.
    /// </summary>
    public AgeDialogView ageDialogView
    {
        get
        {
            if (m_ageDialogView != null)
            {
                return m_ageDialogView;
            }

            Util.GetResourceObject(ref m_ageDialogView, "prefabs/View/Common/AgeDialog", transform, Vector3.back * 30f);
            m_ageDialogView.Init(m_cam);
            return m_ageDialogView;
        }
    }

    /// <summary>
    /// Shows the unread icon when at least one user has unread messages. Update calls it on every
    /// frame without a pending request.
    /// </summary>
    void CheckAlertCount()
    {
        m_objUnreadAlert.SetActive(Singleton<LocalDataManager>.I.UnreadMessageUserCount() > 0);
    }

    /// <summary>
    /// Returns at once when already open. ChangeTab may start a request; if it does, the
    /// GetSearchLevelList call right after it finds m_result set and returns without posting. With
    /// the default search tab, ChangeTab has already requested page 1 of the level search.
    /// </summary>
    public void Open(bool resort, int tab = TAB_SEARCH_FRIEND)
    {
        if (m_isOpen)
        {
            return;
        }
        m_isOpen = true;
        m_objSearchPopup.SetActive(false);
        m_objUnreadAlert.SetActive(false);
        // テキスト設定
        m_listTitle.text = Util.GetString("FRIEND_LIST_TITLE");
        m_searchUserListTitle.text = Util.GetString("FRIEND_LIST_TAB_SEARCH");
        m_followListTitle.text = Util.GetString("FRIEND_LIST_TAB_FOLLOW");
        m_followerListTitle.text = Util.GetString("FRIEND_LIST_TAB_FOLLOWER");
        m_mutualListTitle.text = Util.GetString("FRIEND_LIST_TAB_MESSAGE");
        m_searchBtnRandom.text = Util.GetString("FRIEND_LIST_SEARCH_BTN_RANDOM");
        m_searchBtnName.text = Util.GetString("FRIEND_LIST_SEARCH_BTN_NAME");
        m_searchPopupTitle.text = Util.GetString("FRIEND_LIST_SEARCH_POPUP_TITLE");
        m_searchPopupBtn.text = Util.GetString("FRIEND_LIST_SEARCH_BTN");
        m_searchPopupTouchText.text = Util.GetString("FRIEND_LIST_SEARCH_TOUCH_TEXT");
        m_uiTextFollowCount.text = string.Empty;
        m_uiTextFollowerCount.text = string.Empty;

        CheckAlertCount();
        ChangeTab(tab);
        GetSearchLevelList(1, null);

        StartCoroutine(CoroutineOpen());
        m_resort = resort;
    }
#region OPEN
    /// <summary>
    /// Shows the dim background and grows the wrapper from zero scale to full over 0.3 s with an
    /// overshooting ease. The yield only ends the coroutine after the frame.
    /// </summary>
    IEnumerator CoroutineOpen()
    {
        m_objBg.SetActive(true);
        m_objWrapper.transform.localScale = Vector3.zero;
        iTween.ScaleTo( m_objWrapper, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.30f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        yield return new WaitForEndOfFrame();
    }
#endregion
#region CLOSE
    /// <summary>
    /// Clears m_isOpen at once, so repeated close presses during the animation do nothing.
    /// </summary>
    void Close()
    {
        if (!m_isOpen)
        {
            return;
        }
        m_isOpen = false;
        StartCoroutine(CoroutineClose());
    }

    /// <summary>
    /// Shrinks the wrapper over 0.3 s and waits the same time so the tween ends. It then hides the
    /// background and destroys this object, so this instance is gone after closing.
    /// </summary>
    IEnumerator CoroutineClose()
    {
        iTween.ScaleTo( m_objWrapper, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.30f,
            "easetype", iTween.EaseType.easeInBack
            ));

        yield return new WaitForSeconds( 0.30f );
        m_objBg.SetActive(false);
        Destroy( this.gameObject );
    }
#endregion
    /// <summary>
    /// The visible panel only changes in ChangeTabImg, which the network cases reach from the
    /// request callback. If the request returns an error or fails, or is skipped because m_result
    /// is set, the tab stays as it was. Follow and follower refetch page 1 unless the loaded page
    /// already equals the max page; message and search always refetch.
    /// </summary>
    void ChangeTab(int tabNumber)
    {
        if (m_selectTab == tabNumber)
        {
            return;
        }

        switch (tabNumber)
        {
        case TAB_MESSAGE:
            GetUserMutualList(1, () =>
            {
                ChangeTabImg(tabNumber);
            });
            break;
        case TAB_FOLLOW:
            if (m_followPage != m_followMaxPage)
            {
                GetUserFollowList(1, () =>
                {
                    ChangeTabImg(tabNumber);
                });
            }
            else
            {
                ChangeTabImg(tabNumber);
            }
            break;
        case TAB_FOLLOWER:
            if (m_followerPage != m_followerMaxPage)
            {
                GetUserFollowerList(1, () =>
                {
                    ChangeTabImg(tabNumber);
                });
            }
            else
            {
                ChangeTabImg(tabNumber);
            }
            break;
        // Clears old search results and resets the search scroll view before a fresh level search
        // from page 1. The old rows remain until DrawSearchUserList destroys them.
        case TAB_SEARCH_FRIEND:
            m_searchList.Clear();
            CheckScrollEnable(m_uiScrollViewSearchUserList,0);
            m_searchType = SearchType.level;
            GetSearchLevelList(1, () =>
            {
                ChangeTabImg(tabNumber);
            });
            break;
        default:
            ChangeTabImg(tabNumber);
            break;
        }
    }

    int m_selectTab = -1;
    /// <summary>
    /// Walks every panel index, activating and whitening the one equal to tabNumber and greying and
    /// hiding the rest. It then shows the empty message for that tab. The check uses the row lists,
    /// so it reflects what was last drawn rather than the dictionaries.
    /// </summary>
    void ChangeTabImg(int tabNumber)
    {
        if(m_selectTab == tabNumber)
        {
            return;
        }

        m_selectTab = tabNumber;

        m_textInfomation.text = string.Empty;

        for( int i = 0;i < m_listObjPanel.Count;i++ )
        {
            if(i == tabNumber)
            {
               m_listObjPanel[i].SetActive(true);
               m_listTabLabel[i].color = Color.white;
               m_listTabSprite[i].color = Color.white;
               m_listTabSprite[i].depth = DEPTH_FORWARD;
            }else
            {
               m_listObjPanel[i].SetActive(false);
               m_listTabLabel[i].color = Color.gray;
               m_listTabSprite[i].color = Color.gray;
               m_listTabSprite[i].depth = DEPTH_BACK;
            }
        }

        m_textInfomation.text = string.Empty;
        switch (tabNumber)
        {
        case TAB_FOLLOW:
            if(m_objFollowList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_FOLLOW");
            }
            break;
        case TAB_FOLLOWER:
            if(m_objFollowerList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_FOLLOWER");
            }
            break;
        case TAB_SEARCH_FRIEND:
            if(m_objSearchList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_SEARCH");
            }
            break;
        case TAB_MESSAGE:
            if(m_objMutualList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_MUTUAL");
            }
            break;
        }
    }

    /// <summary>
    /// Applies a new follow status for one user. A follow entry is dropped for NO or
    /// PARTNER_ONEWAY, and a missing one is added for MY_ONEWAY or MUTUAL when friend is given. A
    /// follower entry is only refreshed through Copy, never added or removed. A mutual entry is
    /// dropped for any status but MUTUAL, and added for MUTUAL. Only the dictionaries change; rows
    /// update on the next Draw call. The same friend object may end up in both the follow and
    /// mutual dictionaries.
    /// </summary>
    public void UpdateUserFriend( int id, UserFriend.Status status, UserFriend friend )
    {
        UserFriend tmpUserFriend;
        if(m_followList.TryGetValue(id, out tmpUserFriend))
        {
            if(status == UserFriend.Status.FOLLOW_STATUS_NO || status == UserFriend.Status.FOLLOW_STATUS_PARTNER_ONEWAY)
            {
                m_followList.Remove(id);
            }
        }else
        {
            if(status == UserFriend.Status.FOLLOW_STATUS_MY_ONEWAY || status == UserFriend.Status.FOLLOW_STATUS_MUTUAL)
            {
                if(friend!=null){
                    m_followList.Add(id, friend);   
                }
            }
        }
        if (m_followerList.TryGetValue( id, out tmpUserFriend ))
        {
            if (friend != null)
            {
                m_followerList[id].Copy(friend);
            }
        }
        if (m_mutualList.TryGetValue( id, out tmpUserFriend ))
        {
            if (status != UserFriend.Status.FOLLOW_STATUS_MUTUAL)
            {
                m_mutualList.Remove(id);
            }
        }else
        {
            if(status == UserFriend.Status.FOLLOW_STATUS_MUTUAL)
            {
                if(friend!=null){
                    m_mutualList.Add(id, friend);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the follow rows from scratch: it destroys old rows, then creates one prefab row per
    /// dictionary value in the dictionary's enumeration order. It then sets the scroll threshold
    /// and the "count / max" label from the last parsed or adjusted values.
    /// </summary>
    public void DrawFollowList()
    {
        foreach (var obj in m_objFollowList)
        {
            Destroy(obj.gameObject);
        }
        m_objFollowList.Clear();
        m_uiScrollViewFollowListHeight = 0;
        foreach( var friend in m_followList.Values )
        {
            var view = GameObject.Instantiate(m_prefabFriendView) as FriendTmpView;
            view.SetUserData( friend, false );

            view.transform.parent        = m_uiScrollViewFollowList.transform;
            // Count is read before Add, so it is this row's index: row 0 sits at y 0 and row 3 at
            // y -450.
            view.transform.localPosition = Vector3.down * (150 * m_objFollowList.Count);
            view.transform.localScale    = Vector3.one;

            m_objFollowList.Add( view.transform );
        }

        // With few rows this is negative; for example, 2 rows give 300 - 400 = -100.
        // CheckScrollEnable then parks the view at y 0, which already exceeds the threshold, so
        // Update keeps loading pages until the last one.
        m_uiScrollViewFollowListHeight = 150 * m_objFollowList.Count - 400;
        m_uiTextFollowCount.text = string.Format("{0} / {1}", m_followCount, m_maxFollowCount);
        // The shared information label is only touched when this list's tab is the one showing.
        if(m_selectTab == TAB_FOLLOW){
            if(m_objFollowList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_FOLLOW");
            }else
            {
                m_textInfomation.text = string.Empty;
            }
        }
        CheckScrollEnable(m_uiScrollViewFollowList, m_objFollowList.Count);
    }

    /// <summary>
    /// Same rebuild as DrawFollowList, applied to the follower dictionary, threshold and count
    /// label.
    /// </summary>
    public void DrawFollowerList()
    {
        foreach (var obj in m_objFollowerList)
        {
            Destroy(obj.gameObject);
        }
        m_objFollowerList.Clear();
        m_uiScrollViewFollowerListHeight = 0;

        foreach( var friend in m_followerList.Values )
        {
            var view = GameObject.Instantiate(m_prefabFriendView) as FriendTmpView;
            view.SetUserData( friend, false );

            view.transform.parent        = m_uiScrollViewFollowerList.transform;
            view.transform.localPosition = Vector3.down * (150 * m_objFollowerList.Count);
            view.transform.localScale    = Vector3.one;

            m_objFollowerList.Add( view.transform );
        }

        m_uiScrollViewFollowerListHeight = 150 * m_objFollowerList.Count - 400;
        m_uiTextFollowerCount.text = string.Format("{0} / {1}", m_followerCount, m_maxFollowerCount);
        if(m_selectTab == TAB_FOLLOWER){
            if(m_objFollowerList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_FOLLOWER");
            }else
            {
                m_textInfomation.text = string.Empty;
            }
        }
        CheckScrollEnable(m_uiScrollViewFollowerList, m_objFollowerList.Count);
    }

    /// <summary>
    /// Uses an offset of 300 instead of 400. It only ever sets the empty message; both search
    /// callbacks clear m_textInfomation before calling it, so a non-empty result leaves the label
    /// blank.
    /// </summary>
    void DrawSearchUserList()
    {
        foreach (var obj in m_objSearchList)
        {
            Destroy(obj.gameObject);
        }
        m_objSearchList.Clear();

        foreach( var friend in m_searchList.Values )
        {
            var view = GameObject.Instantiate(m_prefabFriendView) as FriendTmpView;
            view.SetUserData( friend, false );

            view.transform.parent        = m_uiScrollViewSearchUserList.transform;
            view.transform.localPosition = Vector3.down * (150 * m_objSearchList.Count);
            view.transform.localScale    = Vector3.one;

            m_objSearchList.Add( view.transform );
        }

        m_uiScrollViewSearchUserListHeight = 150 * m_objSearchList.Count - 300;

        if(m_selectTab == TAB_SEARCH_FRIEND && m_objSearchList.Count == 0)
        {
            m_textInfomation.text = Util.GetString("FRIEND_NO_SEARCH");
        }
        CheckScrollEnable(m_uiScrollViewSearchUserList, m_objSearchList.Count);
    }

    /// <summary>
    /// Unlike the other lists, rows are built with SetUserData's second argument true and recorded
    /// in m_friendViewList by uid. Both collections are cleared together, so that map only points
    /// at live rows.
    /// </summary>
    public void DrawMutualList()
    {
        foreach (var obj in m_objMutualList)
        {
            Destroy(obj.gameObject);
        }
        m_objMutualList.Clear();
        m_friendViewList.Clear();

        foreach( var friend in m_mutualList.Values )
        {
            var view = GameObject.Instantiate(m_prefabFriendView) as FriendTmpView;
            view.SetUserData( friend, true );

            view.transform.parent        = m_uiScrollViewMutualList.transform;
            view.transform.localPosition = Vector3.down * (150 * m_objMutualList.Count);
            view.transform.localScale    = Vector3.one;

            m_objMutualList.Add( view.transform );
            m_friendViewList.Add( friend.uid, view );
        }

        m_uiScrollViewMutualListHeight = 150 * m_objMutualList.Count - 400;

        if(m_selectTab == TAB_MESSAGE){
            if(m_objMutualList.Count == 0)
            {
                m_textInfomation.text = Util.GetString("FRIEND_NO_MUTUAL");
            }else
            {
                m_textInfomation.text = string.Empty;
            }
        }
        CheckScrollEnable(m_uiScrollViewMutualList, m_objMutualList.Count);

    }

    /// <summary>
    /// With two rows or fewer, the view is moved back to its origin with zero clip offset and the
    /// scroll view component is disabled; with more rows it stays enabled. Callers pass 0 to reset
    /// a view before a fresh search.
    /// </summary>
    void CheckScrollEnable(UIScrollView scrollView,int listCount)
    {
        scrollView.enabled = true;
        if( listCount <= 2 )
        {
            scrollView.transform.localPosition = Vector3.zero;
            scrollView.panel.clipOffset        = Vector2.zero;
            scrollView.enabled = false;
        }
    }

    bool m_result = false;
    /// <summary>
    /// Handles input in priority order. There is nothing to do without a camera or while a request
    /// is pending. The age dialog, then the message view, take all input while open. The search
    /// popup takes only its OK and Cancel buttons; otherwise the main buttons respond. A press is
    /// raycast on mouse-down and acted on at mouse-up using ButtonManager's hitButton.
    /// </summary>
    public void HandleTouchEvent(MenuViewListener listner)
    {
        if (m_cam == null)return;
        if (m_result) return;

        if (ageDialogView.isOpen)
        {
            ageDialogView.HandleTouchEvent();
            return;
        }

        if(m_friendMessageView.isOpen)
        {
            m_friendMessageView.HandleTouchEvent(m_cam);
            return ;
        }else {
            // Re-enabled on every call made while the message view is closed, which undoes the
            // disabling done when a conversation opens.
            m_colliderScrollMessage.enabled = true;
        }

        if(m_objSearchPopup.activeSelf)
        {
            if(Input.GetMouseButtonDown(0)) {
                Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Button button = Singleton<ButtonManager>.I.hitButton;
                if(button != null)
                {
                    // Button names take the form "Action_argument"; temp[0] picks the action. For
                    // example, "BtnSearchOK" gives just the action.
                    string[] temp = button.btnName.Split('_');
                    switch(temp[0])
                    {
                    case "BtnSearchOK":
                        // The popup shrinks over 0.3 s, but the search list is cleared and the
                        // scroll reset at once, and the name search starts from page 1 with the
                        // trimmed label text.
                        StartCoroutine(CloseSearchPopup());
                        m_searchList.Clear();
                        CheckScrollEnable(m_uiScrollViewSearchUserList,0);
                        m_searchType = SearchType.name;
                        GetSearchNameList(m_uiTextNameSearchPopup.text.Trim());
                        break;
                    case "BtnSearchCancel":
                        StartCoroutine(CloseSearchPopup());
                        break;
                    }
                }
            }
            // Returning here keeps the main buttons behind the popup from responding while it is
            // active.
            return;
        }

        if(Input.GetMouseButtonDown(0)) {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Button button = Singleton<ButtonManager>.I.hitButton;
            if(button != null)
            {
                // For example, "BtnFollowUser_42" gives temp[1] "42", which the cases below parse
                // as the target user id.
                string[] temp = button.btnName.Split('_');

                int toUserId = 0;
                switch(temp[0])
                {
                case "BtnClose":
                    Close();
                    break;
                case "BtnFriendResort":
                    toUserId = int.Parse(temp[1]);
                    Singleton<PostEffectManager>.I.DeactiveDoF();
                    Singleton<CasinoApp>.I.SwitchController(ControllerName.OtherResort, toUserId);
                    break;
                case "BtnUserStatus":
                    toUserId = int.Parse(temp[1]);
                    listner.GetUserStatusPopupView().Show(UserStatusPopup.MODE.FRIEND_STATUS, toUserId, m_resort);
                    break;
                case "BtnResort":
                    toUserId = int.Parse(temp[1]);
                    Singleton<CasinoApp>.I.SwitchController(ControllerName.OtherResort, toUserId, null, 0.6f, true);
                    break;
                case "BtnFollowUser":
                    toUserId = int.Parse(temp[1]);
                    SendFollowRequest(toUserId);
                    break;
                case "BtnUnfollowUser":
                    // The id is parsed only when the user confirms with Yes; the lambda captures
                    // temp for that.
                    Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("FRIEND_UNFOLLOW_MESSAGE").Replace("\\n",System.Environment.NewLine),false,()=>{
                        toUserId = int.Parse(temp[1]);
                        SendUnfollowRequest(toUserId);
                    });
                    break;

                case "BtnMessageUser":
                    toUserId = int.Parse(temp[1]);
                    // Fetches the message list for toUserId and opens the message view, passing a
                    // callback that scales the wrapper back to full size. It shrinks the wrapper,
                    // disables the message scroll collider, hides the unread mark on that user's
                    // row, removes the stored unread record and refreshes the icon. It indexes
                    // m_friendViewList directly, so the user must have a row from the last
                    // DrawMutualList.
                    Action callAction =()=>{
                        m_friendMessageView.GetFriendMessageList(toUserId);
                        m_friendMessageView.Open(()=>{
                            iTween.ScaleTo( m_objWrapper, iTween.Hash(
                                "scale", Vector3.one,
                                "time", 0.30f,
                                "easetype", iTween.EaseType.easeOutBack
                            ));
                        });

                        iTween.ScaleTo( m_objWrapper, iTween.Hash(
                            "scale", Vector3.zero,
                            "time", 0.30f,
                            "easetype", iTween.EaseType.easeInBack
                        ));

                        m_colliderScrollMessage.enabled = false;

                        m_friendViewList[toUserId].HideAlertObject();
                        Singleton<LocalDataManager>.I.RemoveUnreadMessageUser(toUserId);

                        CheckAlertCount();
                    };

                    // Id 0 skips the age and community checks and opens the conversation with the
                    // input button hidden.
                    if (toUserId == 0)
                    {
                        m_friendMessageView.HiddenInputButton();
                        callAction();
                        return ;
                    }

                    // Before the age check has been answered once, the server decides. After that,
                    // the locally stored community flag decides without a request.
                    if (!Singleton<LocalDataManager>.I.IsAnswerdAgeCheck())
                    {
                        // 最初の 1 回は各ユーザにお返事出来るか確認するだけ
                        m_result = true;
                        // m_result stays set until either callback runs, blocking every other
                        // touch and request meanwhile.
                        Singleton<NetworkManager>.I.Post("/ajax/userage/my",null,null,(res)=>{
                            m_result = false;

                            var userAge = res["userAge"] as Dictionary<string, object>;
                            string birthday = null;
                            if (userAge["birthday"] != null)
                            {
                                birthday = Convert.ToString(userAge["birthday"]);
                            }

                            // A missing birthday opens the age dialog and stops. No answered flag
                            // is stored, so the next press asks the server again.
                            if (birthday == null)
                            {
                                // 未入力
                                ageDialogView.Show(null);
                                return ;
                            }
                            // 一回判定済みのフラグを立てる
                            Singleton<LocalDataManager>.I.SetAnswerdAgeCheckOKFlag();
                            // 18歳に入力したチェックの結果
                            var ageLimit = res["ageLimit"] as Dictionary<string, object>;
                            string community = null;

                            // The value may arrive as a boolean or as text; both become text that
                            // bool.Parse reads, for example true becomes "True", which parses to
                            // true.
                            community = Convert.ToString(ageLimit["community"]);
                            if (!bool.Parse(community))
                            {
                                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_MESSAGE_NOT_COMMUNITY"));
                                // The NG flag makes later presses refuse locally through the else
                                // branch below without another request.
                                Singleton<LocalDataManager>.I.SetPassedCommunityCheckNGFlag();
                                return ;
                            }
                            Singleton<LocalDataManager>.I.SetPassedCommunityCheckOKFlag();
                            // Input is shown and the conversation opened only after the user
                            // accepts the confirmation.
                            Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("FRIEND_MESSAGE_ALERT").Replace("\\n",System.Environment.NewLine),false,()=>{
                                m_friendMessageView.ShowInputButton();
                                callAction();
                            });
                        },(error,code)=>{
                            m_result = false;
                        });
                    }else
                    {
                        if (!Singleton<LocalDataManager>.I.IsPassedCommunityCheck())
                        {
                            Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_MESSAGE_NOT_COMMUNITY"));
                        }else
                        {
                            Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("FRIEND_MESSAGE_ALERT").Replace("\\n",System.Environment.NewLine),false,()=>{
                                m_friendMessageView.ShowInputButton();
                                callAction();
                            });
                        }
                    }

                    break;

                case "BtnMessageNo":
                    Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_MESSAGE_FOLLOWER_NOT_COMMUNITY").Replace("\\n",System.Environment.NewLine));
                    break;

                case "Tab":
                    // For example, "Tab_1" switches to the follower tab.
                    int tabNumber = int.Parse(temp[1]);
                    ChangeTab(tabNumber);
                    break;

                // Restarts the level search from page 1 without a callback, so the visible tab
                // does not change.
                case "BtnRandomSearch":
                    m_searchList.Clear();
                    CheckScrollEnable(m_uiScrollViewSearchUserList,0);
                    m_searchType = SearchType.level;
                    GetSearchLevelList(1);
                    break;

                case "BtnNameSearch":
                    StartCoroutine(OpenSearchPopup());
                    break;
                }
            }
        }
    }

    /// <summary>
    /// On a response with "result", it refreshes user data and merges the returned follow entry
    /// into the follow list. If that user is already a follower, the same data is copied into the
    /// follower entry. The user is then dropped from search results. The count increment and the
    /// redraw of all four lists wait until the confirmation popup's callback runs. A response
    /// without "result", or an error, only clears m_result.
    /// </summary>
    public void SendFollowRequest( int toUserId )
    {
        if (m_result) return;

        m_result = true;
        Singleton<NetworkManager>.I.Post( "/ajax/friend/follow",
            new string[] {
                "id", toUserId.ToString()
            }, null, (res) =>
        {
            m_result = false;
            if (res.ContainsKey("result"))
            {
                var result = res["result"] as Dictionary<string,object>;
                // ユーザー情報取得
                Singleton<ServerDataManager>.I.ParseUser(res);
                // フォロー情報取得
                if(result.ContainsKey("follow")){
                    var followData = result["follow"] as Dictionary<string,object>;
                    UserFriend followFriend = UserFriend.ParseDictionary(followData);

                    // フォローリスト更新
                    AddFollowList( followFriend );

                    if(m_followerList.ContainsKey(followFriend.uid)){
                        AddFollowerList( followFriend );
                    }
                }
                RemoveSearchList(toUserId);


                // フォローしました。
                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_FOLLOW"),()=>{
                    m_followCount++;
                    DrawFollowList();
                    DrawFollowerList();
                    DrawMutualList();
                    DrawSearchUserList();
                });
            }
        }, (error,code)=>{
            m_result = false;
        });
    }

    /// <summary>
    /// The unread record is removed as soon as any response arrives. The list and count changes
    /// happen only when "result" is present, and only after the popup's callback runs. Search rows
    /// are not redrawn here.
    /// </summary>
    public void SendUnfollowRequest( int toUserId )
    {
        if (m_result) return;

        m_result = true;
        Singleton<NetworkManager>.I.Post( "/ajax/friend/unfollow",
            new string[] {
                "id", toUserId.ToString()
            }, null, (res) =>
        {
            m_result = false;
            Singleton<LocalDataManager>.I.RemoveUnreadMessageUser(toUserId);
            if (res.ContainsKey("result"))
            {
                // ユーザー情報取得
                Singleton<ServerDataManager>.I.ParseUser(res);
                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_UNFOLLOW"),()=>{
                    // フォローリスト更新
                    RemoveFollowList( toUserId );

                    DrawFollowList();
                    DrawFollowerList();
                    DrawMutualList();
                });
            }
        }, (error,code)=>{
            m_result = false;
        });
    }

    /// <summary>
    /// The page number is stored only after a successful parse, so after an error Update asks for
    /// the same page again on a later frame while the threshold is still passed. The callback runs
    /// only on success.
    /// </summary>
    public void GetUserFollowList(int page = 1, Action callback = null)
    {
        if (m_result) return;

        m_result = true;
        Singleton<NetworkManager>.I.Post( "/ajax/friend/followlist",
            new string[] {
                "page",     page.ToString()
            }, null, (res) =>
        {
            m_result = false;
            if (res.ContainsKey("error"))
            {
                Singleton<CommonUIManager>.I.ShowPopup(res["error"] as string);
                return;
            }
            m_followPage = page;
            // Parsing merges into the existing dictionaries, so pages accumulate. Entries missing
            // from a later response are not removed.
            ParseUserFriendAll(res);
            DrawFollowList();

            if (callback != null)
            {
                callback();
            }
        }, (error,code)=>{
            m_result = false;
        });
    }

    public void GetUserFollowerList(int page = 1, Action callback = null)
    {
        if (m_result) return;
        m_result = true;
        Singleton<NetworkManager>.I.Post( "/ajax/friend/followerlist",
            new string[] {
                "page",     page.ToString()
            }, null, (res) =>
        {
            m_result = false;
            if (res.ContainsKey("error"))
            {
                Singleton<CommonUIManager>.I.ShowPopup(res["error"] as string);
                return;
            }
            m_followerPage = page;
            ParseUserFriendAll(res);
            DrawFollowerList();
            
            if (callback != null)
            {
                callback();
            }
        }, (error,code)=>{
            m_result = false;
        });
    }

    public void GetUserMutualList(int page = 1, Action callback = null)
    {
        if (m_result) return;
        m_result = true;
        Singleton<NetworkManager>.I.Post( "/ajax/friend/mutuallist",
            new string[] {
                "page",     page.ToString()
            }, null, (res) =>
        {
            m_result = false;
            if (res.ContainsKey("error"))
            {
                Singleton<CommonUIManager>.I.ShowPopup(res["error"] as string);
                return;
            }
            m_mutualPage = page;
            ParseUserFriendAll(res);
            DrawMutualList();

            if (callback != null)
            {
                callback();
            }
        }, (error,code)=>{
            m_result = false;
        });
    }


    /// <summary>
    /// Pages are 1-based here but sent zero-based: page 1 posts "0" and page 3 posts "2".
    /// m_searchPage is updated after the rows are drawn, and the callback runs only on success.
    /// </summary>
    public void GetSearchLevelList(int page=1, Action callback = null)
    {
        if (m_result) return;
        m_result = true;

        Singleton<NetworkManager>.I.Post( "/ajax/friend/searchbylevel",
            new string[] {
                "page",     (page-1).ToString()
            }, null, (res) =>
        {
            m_result = false;
            // A null response clears the flag and stops without drawing or calling back.
            if (res == null)
            {
                return;
            }
            if (res.ContainsKey("error"))
            {
                Singleton<CommonUIManager>.I.ShowPopup(res["error"] as string);
                return;
            }
            ParseUserFriendAll(res);

            m_textInfomation.text = string.Empty;
            DrawSearchUserList();

            m_searchPage = page;

            if (callback != null)
            {
                callback();
            }
        }, (error,code)=>{
            m_result = false;
        });
    }

    /// <summary>
    /// Same zero-based paging as the level search, for example page 2 posts "1". It takes no
    /// callback and passes the response straight to ParseUserFriendAll, so results from each page
    /// accumulate in m_searchList.
    /// </summary>
    public void GetSearchNameList(string name, int page=1)
    {
        if (m_result) return;
        m_result = true;

        Singleton<NetworkManager>.I.Post( "/ajax/friend/searchbyname",
            new string[] {
                "name",     name,
                "page",     (page-1).ToString()
            }, null, (res) =>
        {
            m_result = false;
            ParseUserFriendAll(res);

            m_textInfomation.text = string.Empty;
            DrawSearchUserList();

            m_searchPage = page;
        }, (error,code)=>{
            m_result = false;
        });
    }

    /// <summary>
    /// Fills targetList from the result's "random" array, skipping items that are not dictionaries.
    /// targetList is cleared only when that array is present, so a response without it leaves the
    /// list as it was.
    /// </summary>
    public void ParseUserFriends(Dictionary<string,object> res, List<UserFriend> targetList)
    {
        if (!res.ContainsKey("result")) return;
        var result = res["result"] as Dictionary<string,object>;
        var list = result["random"] as List<object>;
        if (list == null) return;
        targetList.Clear();
        foreach (var obj in list)
        {
            var dic = obj as Dictionary<string,object>;
            if (dic == null) continue;

            UserFriend friend = UserFriend.ParseDictionary(dic);
            targetList.Add( friend );
        }
    }

    /// <summary>
    /// Each parser returns when its key is absent, so one response can update any subset of the
    /// lists. A response without "result" changes nothing.
    /// </summary>
    private void ParseUserFriendAll (Dictionary<string,object> res)
    {
        if (!res.ContainsKey("result")) return;
        var result = res["result"] as Dictionary<string,object>;
        ParseFollow (result);
        ParseFollower (result);
       ParseMutual (result);
        ParseSearchName (result);
        ParseSearchLevel (result);
    }

    /// <summary>
    /// The section is one dictionary mixing user dictionaries with scalar fields. The loop skips
    /// values that are not dictionaries, such as maxPage, and reads those afterwards. For example,
    /// two users plus maxPage 3, followCount 12 and mFollowCount 50 add two entries, and
    /// DrawFollowList then shows "12 / 50". Missing fields keep their previous values.
    /// </summary>
    private void ParseFollow (Dictionary<string,object> dic) 
    {
        if(!dic.ContainsKey("follow")) {
            return;
        }
        var list = dic ["follow"] as Dictionary<string,object>;
        foreach(KeyValuePair<string,object> entry in list){
            var data = entry.Value as Dictionary<string,object>;
            if(data == null) {
                continue;
            }
            UserFriend friend = UserFriend.ParseDictionary( data );
            AddFollowList( friend );
        }

        if(list.ContainsKey("maxPage")){
            m_followMaxPage = Util.ParseInt( list, "maxPage" );
        }

        if(list.ContainsKey("followCount"))
        {
            m_followCount = Util.ParseInt( list, "followCount");
        }

        if(list.ContainsKey("mFollowCount"))
        {
            m_maxFollowCount = Util.ParseInt( list, "mFollowCount");
        }
    }
    /// <summary>
    /// Same layout as the follow section, filling the follower dictionary, m_followerMaxPage,
    /// m_followerCount and m_maxFollowerCount.
    /// </summary>
    private void ParseFollower (Dictionary<string,object> dic) 
    {
        if(!dic.ContainsKey("follower")) {
            return;
        }
        var list = dic ["follower"] as Dictionary<string,object>;
        foreach(KeyValuePair<string,object> entry in list){
            var data = entry.Value as Dictionary<string,object>;
            if(data == null) {
                continue;
            }

            UserFriend friend = UserFriend.ParseDictionary( data );
            AddFollowerList( friend );
        }

        if(list.ContainsKey("maxPage")){
            m_followerMaxPage = Util.ParseInt( list, "maxPage" );
        }

        if(list.ContainsKey("followerCount"))
        {
            m_followerCount = Util.ParseInt( list, "followerCount");
        }
        if(list.ContainsKey("mFollowerCount"))
        {
            m_maxFollowerCount = Util.ParseInt( list, "mFollowerCount");
        }
    }

    /// <summary>
    /// Same layout, but only maxPage is read besides the user entries.
    /// </summary>
    private void ParseMutual (Dictionary<string,object> dic) 
    {
        if(!dic.ContainsKey("mutual")) {
            return;
        }
        var list = dic ["mutual"] as Dictionary<string,object>;
        foreach(KeyValuePair<string,object> entry in list){
            var data = entry.Value as Dictionary<string,object>;
            if(data == null) {
                continue;
            }

            UserFriend friend = UserFriend.ParseDictionary( data );
            AddMutualList( friend );
        }

        if(list.ContainsKey("maxPage")){
            m_mutualMaxPage = Util.ParseInt( list, "maxPage" );
        }
    }

    /// <summary>
    /// Unlike the follow parsers, this one returns when the section is not a dictionary. The page
    /// count comes from "pages" at the result level, not inside the section. Both search parsers
    /// write the same m_searchMaxPage and the same m_searchList.
    /// </summary>
    private void ParseSearchName (Dictionary<string,object> dic) 
    {
        if(!dic.ContainsKey("name")) {
            return;
        }
        var list = dic ["name"] as Dictionary<string,object>;
        if (list == null) return;
        foreach(KeyValuePair<string,object> entry in list){
            var data = entry.Value as Dictionary<string,object>;
            if(data == null) {
                continue;
            }

            UserFriend friend = UserFriend.ParseDictionary( data );
            AddSearchList( friend );
        }
        if(dic.ContainsKey("pages")){
            m_searchMaxPage = Util.ParseInt( dic, "pages" );
        }
    }
    /// <summary>
    /// Same as ParseSearchName for the "level" section.
    /// </summary>
    private void ParseSearchLevel (Dictionary<string,object> dic) 
    {
        if(!dic.ContainsKey("level")) {
            return;
        }
        var list = dic ["level"] as Dictionary<string,object>;
        if (list == null) return;
        foreach(KeyValuePair<string,object> entry in list){
            var data = entry.Value as Dictionary<string,object>;
            if(data == null) {
                continue;
            }

            UserFriend friend = UserFriend.ParseDictionary( data );
            AddSearchList( friend );
        }
        if(dic.ContainsKey("pages")){
            m_searchMaxPage = Util.ParseInt( dic, "pages" );
        }
    }

    

    /// <summary>
    /// Fills the label from the input's defaultText, where TrimingText stores the last cut name,
    /// and shows the placeholder mask when it is blank. The input's collider stays off until the
    /// 0.3 s pop-in ends.
    /// </summary>
    IEnumerator OpenSearchPopup()
    {
        m_uiTextNameSearchPopup.text = m_uiInputSearchPopup.defaultText;
        m_objTextNameMask.SetActive(false);
        if(m_uiTextNameSearchPopup.text.Trim().Length == 0)
        {
            m_objTextNameMask.SetActive(true);
        }
        m_uiInputSearchPopup.transform.GetComponent<BoxCollider>().enabled = false;
        m_objSearchPopup.transform.localScale = Vector3.zero;
        m_objSearchPopup.SetActive(true);

        iTween.ScaleTo( m_objSearchPopup, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.30f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        yield return new WaitForSeconds( 0.30f );
        m_uiInputSearchPopup.transform.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// HandleTouchEvent checks activeSelf, so it keeps treating the popup as open until the popup
    /// is deactivated after the 0.3 s shrink.
    /// </summary>
    IEnumerator CloseSearchPopup()
    {
        m_uiInputSearchPopup.transform.GetComponent<BoxCollider>().enabled = false;
        iTween.ScaleTo( m_objSearchPopup, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.30f,
            "easetype", iTween.EaseType.easeInBack
        ));

        yield return new WaitForSeconds( 0.30f );
        m_objSearchPopup.SetActive(false);
    }

    /// <summary>
    /// Drives paging for the visible tab. Before any tab is selected m_selectTab is -1, and no case
    /// runs.
    /// </summary>
    void Update()
    {
        if (m_result) return;

        switch (m_selectTab)
        {
        case TAB_FOLLOW:
            if (m_uiScrollViewFollowList.transform.localPosition.y > m_uiScrollViewFollowListHeight)
            {
                // For example, with page 2 loaded and a max page of 3, page 3 is requested; once
                // the page equals the max page, requests stop.
                if (m_followPage < m_followMaxPage)
                {
                    GetUserFollowList(m_followPage + 1);
                }
            }
            break;

        case TAB_FOLLOWER:
            if (m_uiScrollViewFollowerList.transform.localPosition.y > m_uiScrollViewFollowerListHeight)
            {
                if (m_followerPage < m_followerMaxPage)
                {
                    GetUserFollowerList(m_followerPage + 1);
                }
            }
            break;

        case TAB_MESSAGE:
            if (m_uiScrollViewMutualList.transform.localPosition.y > m_uiScrollViewMutualListHeight)
            {
                if (m_mutualPage < m_mutualMaxPage)
                {
                    GetUserMutualList(m_mutualPage + 1);
                }
            }
            break;

        case TAB_SEARCH_FRIEND:
            if (m_uiScrollViewSearchUserList.transform.localPosition.y > m_uiScrollViewSearchUserListHeight)
            {
                if (m_searchPage < m_searchMaxPage)
                {
                    // SearchType.none matches no case, so no search page is requested.
                    switch(m_searchType)
                    {
                    case SearchType.level:
                        GetSearchLevelList(m_searchPage + 1);
                        break;
                    case SearchType.name:
                        // Re-reads the label text for each page rather than storing the name
                        // searched.
                        GetSearchNameList(m_uiTextNameSearchPopup.text.Trim(),m_searchPage + 1);
                        break;
                    }

                }
            }
            break;
        }
        // Runs on every frame that has no pending request.
        CheckAlertCount();
    }

    /// <summary>
    /// Shows the mask only when the trimmed text is empty; "   " shows it.
    /// </summary>
    void CheckNameLength()
    {
        m_objTextNameMask.SetActive(false);
        if(m_uiTextNameSearchPopup.text.Trim().Length == 0)
        {
            m_objTextNameMask.SetActive(true);
        }
    }

    /// <summary>
    /// Cuts text longer than 8 characters to its first 8 and writes it to both defaultText and
    /// value. For example, "abcdefghij" becomes "abcdefgh", and OpenSearchPopup later shows it
    /// again.
    /// </summary>
    void TrimingText()
    {
        int length = m_uiTextNameSearchPopup.text.Length;
        if(length > 8)
        {
            string backText = m_uiTextNameSearchPopup.text.Substring(0,8);
            m_uiInputSearchPopup.defaultText = backText;
            m_uiInputSearchPopup.value = backText;
        }
    }

    public void OnChange()
    {
        CheckNameLength();
    }

    /// <summary>
    /// Cuts the text first so the mask check sees the stored value.
    /// </summary>
    public void OnSubmit()
    {
        TrimingText();
        CheckNameLength();
    }

    /// <summary>
    /// Looks for a ResortController on the current controller first and falls back to an
    /// OnlineCasinoController. When neither is found, nothing happens.
    /// </summary>
    private void checkUserPresent()
    {
        ResortController rs = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
        if(rs!=null)
        {
            rs.CheckUserPresent();
        }else
        {
            OnlineCasinoController oc = Singleton<CasinoApp>.I.currentController.GetComponent<OnlineCasinoController>();
            if(oc!=null)
            {
                oc.CheckUserPresent();
            }
        }
    }
}
