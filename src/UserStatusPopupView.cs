/*
 * Drives a user status popup. It is created from a prefab and starts hidden. Show fetches the
 * other user's data and then their casino statistics through two chained posts. Per-frame touch
 * handling routes button presses to tab switches, follow actions, sub-popups and server updates.
 * Show loads the bundles in m_loadAssetBundle, and OnDestroy releases the same list. The view is
 * activated only inside the first post's callback, while m_IsOpen turns true as soon as Show
 * returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserStatusPopupView : MonoBehaviour
{
    [SerializeField] Camera m_Camera;
    [SerializeField] UserStatusPopup m_UserStatusPopup;

    /// <summary>
    /// Open state reported to callers; Show sets it before any response arrives, and Hide clears it
    /// before the closing animation ends.
    /// </summary>
    private bool m_IsOpen = false;
    /// <summary>
    /// Latest isAbleRemoveFollower value from the othersdata response, passed to the follow,
    /// unfollow and follower-removal requests.
    /// </summary>
    private bool m_IsAbleRemoveFollower = false;

    /// <summary>
    /// Raised after Hide's back animation finishes, before the inner popup is reset and the view
    /// deactivated.
    /// </summary>
    new public event Action OnClosed;

    private readonly List<String> m_loadAssetBundle = new List<String>();

    /// <summary>
    /// Fills the label list at construction so Show and OnDestroy load and release the same
    /// bundles.
    /// </summary>
    public UserStatusPopupView()
    {
        m_loadAssetBundle.Add(
            AssetBundleLabel.Sprites__Machine.ToString());
    }

    /// <summary>
    /// Id of the user the inner popup is showing; sent as the id in the update posts and used as
    /// the target of the resort switch.
    /// </summary>
    public int StatusUserId {
        get {
            return m_UserStatusPopup.GetStatusId ();
        }
    }

    /// <summary>
    /// Loads the prefab into ret through the ref argument and runs Init, so the returned view is
    /// inactive and closed until Show is called.
    /// </summary>
    public static UserStatusPopupView CreateUserStatusPopupView()
    {
        UserStatusPopupView ret = null;
        Util.GetResourceObject<UserStatusPopupView>(
            ref ret, "Prefabs/View/Common/UserStatusPopupView");
        ret.Init();
        return ret;
    }

    public bool IsOpen()
    {
        return m_IsOpen;
    }

    void Init()
    {
        m_Camera.depth = CustomCameraDepth.UserStatusPopupViewDepth;
        transform.localPosition = CustomViewPosition.UserStatusPopupViewPosition;
        gameObject.SetActive(false);
        m_IsOpen = false;

        // Re-sorted after the depth change so the order of UICamera.list reflects the new camera
        // depth.
        UICamera.list.Sort(UICamera.CompareFunc);
    }
    
    /// <summary>
    /// With resort true the Resort tab is selected once user data arrives, and the later casino
    /// response leaves it selected; otherwise the Status tab is selected when the casino response
    /// arrives.
    /// </summary>
    public void Show(UserStatusPopup.MODE mode, int userId, bool resort = false)
    {
        // show pupup
        Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(
            m_loadAssetBundle, null);

        m_UserStatusPopup.FriendBtnDeactive ();
        m_UserStatusPopup.Show(mode, userId, resort);

        // The casino statistics post is made only inside this callback, so the Status and Income
        // tabs are filled after the user data and the Resort tab response.
        Singleton<NetworkManager>.I.Post("/ajax/friend/othersdata", new string[]{
            "id", userId.ToString()
        }, null, (othersdataRes) => {

            m_UserStatusPopup.SetUserData(othersdataRes);
            m_UserStatusPopup.SetResponse(UserStatusPopup.Tab.Resort, othersdataRes);

            if (resort) {
                m_UserStatusPopup.ChangeTab(UserStatusPopup.Tab.Resort);
            }

            // フレンド状態を取得
            if (!User.IsBigBear(userId) && userId != Singleton<ServerDataManager>.I.user.id) {
                if (othersdataRes.ContainsKey("friendStatus")) {
                    int friendStatus = Util.ParseInt(othersdataRes, "friendStatus");
                    // フォローを解除できたらtrue
                    m_IsAbleRemoveFollower = false;
                    // Without this key the flag keeps the false set just above.
                    if (othersdataRes.ContainsKey("isAbleRemoveFollower")) {
                        m_IsAbleRemoveFollower = Util.ParseBoolean(othersdataRes, "isAbleRemoveFollower");
                    }
                    m_UserStatusPopup.SetFriendStatus((UserFriend.Status)friendStatus, m_IsAbleRemoveFollower);
                }
            }

            // The view is activated and its animation played only here, once the first response
            // arrives, although m_IsOpen is already true.
            gameObject.SetActive(true);
            Util.PlayAnimation(animation);

            Singleton<NetworkManager>.I.Post("/ajax/userstatus/casino/", new string[]{
                "userId", userId.ToString()
            }, null, (casinoRes) => {
                m_UserStatusPopup.SetResponse(UserStatusPopup.Tab.Status, casinoRes);
                m_UserStatusPopup.SetResponse(UserStatusPopup.Tab.Income, casinoRes);
                if (!resort) {
                    m_UserStatusPopup.ChangeTab(UserStatusPopup.Tab.Status);
                }
            });
        });

        m_IsOpen = true;
    }

    /// <summary>
    /// m_IsOpen drops to false at once; OnClosed, the popup reset and the deactivation wait until
    /// the back animation has finished.
    /// </summary>
    public void Hide()
    {
        Util.PlayBackAnimation(animation, () => {
            if (OnClosed != null) {
                OnClosed();
            }
            m_UserStatusPopup.Init();
            gameObject.SetActive(false);
        });
        m_IsOpen = false;
    }

    /// <summary>
    /// Kept as a field because the press, hold and release of an item arrive in separate per-frame
    /// calls.
    /// </summary>
    bool isTouchItem = false;
    /// <summary>
    /// Call once per frame. Returns true when a press hits one of this popup's buttons. On a
    /// release over a button, the result is UpdateFriendButton's, so tab and sub-popup buttons
    /// yield false.
    /// </summary>
    public bool HandleTouchEvent(FriendListView friendListView = null)
    {
        bool isTouch = false;

        {
            if (Input.GetMouseButtonDown(0)) {
                if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_Camera)) {
                    isTouch = true;

                    // Item buttons are named UserItem_<number>, and the second part is read with
                    // int.Parse; for example UserItem_12 splits into UserItem and 12, and item
                    // 12's detail is shown.
                    string[] nameInfo = Singleton<ButtonManager>.I.hitButton.btnName.Split('_');
                    if (nameInfo[0] == "UserItem") {
                        isTouchItem = true;
                        UserItem useritem = Singleton<CasinoApp>.I.GetUserItem(int.Parse(nameInfo[1]));
                        m_UserStatusPopup.GetUserStatusItemDetailView().ShowItemDetail(useritem);
                    }
                }
            }

            if (Input.GetMouseButton(0)) {
                if (isTouchItem) {
                    // アイテムの詳細表示マウス追従
                    Vector3 pos = m_Camera.ScreenToWorldPoint(Input.mousePosition);
                    m_UserStatusPopup.GetUserStatusItemDetailView().transform.position = pos;
                }

                // Hides the item detail when the held pointer is no longer over any button.
                if (Singleton<ButtonManager>.I.hitButton == null) {
                    if (isTouchItem) {
                        isTouchItem = false;
                        m_UserStatusPopup.GetUserStatusItemDetailView().Hide();
                    }
                }
            }

            if (Input.GetMouseButtonUp(0)) {
                if (isTouchItem) {
                    isTouchItem = false;
                    m_UserStatusPopup.GetUserStatusItemDetailView().Hide();
                }

                // A release over a button runs its action; any item detail has already been hidden
                // above.
                Button button = Singleton<ButtonManager>.I.hitButton;
                if (button != null) {
                    isTouch = UpdateFriendButton(button, friendListView);
                }
            }
        }
        return isTouch;
    }
    
    /// <summary>
    /// Touch-state variant with no item detail handling: only a release over a button has an
    /// effect, returning UpdateFriendButton's result, and every other frame returns false.
    /// </summary>
    public bool HandleTouchEventFromTouchState(FriendListView friendListView = null)
    {
        if(Input.GetMouseButtonDown(0))
        {
            if(Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_Camera)!=null)
            {
            }
            
        }
        
        if(Input.GetMouseButtonUp(0))
        {
            Button button=Singleton<ButtonManager>.I.hitButton;
            
            if(button!=null)
            {
                return UpdateFriendButton(button, friendListView);
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns true only for buttons that close the popup, switch to the shown user's resort or
    /// send a follow change; every other button returns false.
    /// </summary>
    private bool UpdateFriendButton(Button button, FriendListView friendListView = null) {
        // While the comment popup is open only its own buttons act, and every other button is
        // ignored.
        if (m_UserStatusPopup.AppealCommentPopupViewIsOpen()) {
            switch (button.btnName) {
                case ("BtnAppealCancel"):
                    m_UserStatusPopup.appealCommentPopupView.Close();
                    break;
                case ("BtnAppealOK"):
                    m_UserStatusPopup.appealCommentPopupView.Close();
                    // ステマ表示文言の更新
                    SendUpdateComment();
                    break;
                default:
                    break;
            }
            return false;
        }

        // While the name popup is open only its own buttons act, and every other button is
        // ignored.
        if (m_UserStatusPopup.ChangeNamePopupViewIsOpen()) {
            switch (button.btnName) {
                case ("BtnChangeNameCancel"):
                    m_UserStatusPopup.changeNamePopuView.Close();
                    break;
                case ("BtnChangeNameOK"):
                    m_UserStatusPopup.changeNamePopuView.TrimingText();
                    // After TrimingText, a name shorter than two characters keeps the popup open
                    // and sends nothing; for example a single letter followed by spaces trims to
                    // length 1.
                    if (m_UserStatusPopup.changeNamePopuView.uiTextName.Length < 2) {
                        return false;
                    }
                    m_UserStatusPopup.changeNamePopuView.Close();
                    // 順名文言の更新
                    SendUpdateName();
                    break;
                default:
                    break;
            }
            return false;
        }

        switch (button.btnName) {
        case ("BtnClose"):
            Hide();
            return true;
        case ("BtnResort"):
            // Switches to the shown user's resort and destroys this view one second later, which
            // also runs OnDestroy and releases its asset bundles.
            Singleton<PostEffectManager>.I.DeactiveDoF(null);
            Singleton<CasinoApp>.I.SwitchController(
                ControllerName.OtherResort, StatusUserId);
            Destroy(gameObject, 1f);
            return true;
        case ("BtnFollow"):
            m_UserStatusPopup.SendFollow(friendListView, m_IsAbleRemoveFollower);
            return true;
        case ("BtnRemoveFollow"):
            m_UserStatusPopup.SendRemove(friendListView, m_IsAbleRemoveFollower);
            return true;
        case ("BtnRemoveFollower"):
            m_UserStatusPopup.SendRemoveFollower(friendListView, m_IsAbleRemoveFollower);
            return true;
        // These buttons only change what the popup displays, so they break out and the method
        // returns false.
        case ("BtnCasinoToday"):
            m_UserStatusPopup.ChangeButton(true);
            break;
        case ("BtnCasinoTotal"):
            m_UserStatusPopup.ChangeButton(false);
            break;
        case ("BtnIncomeToday"):
            m_UserStatusPopup.ChangeButtonIncome(true);
            break;
        case ("BtnIncomeTotal"):
            m_UserStatusPopup.ChangeButtonIncome(false);
            break;
        case ("BtnTab0"):
            m_UserStatusPopup.ChangeTab(UserStatusPopup.Tab.Resort);
            break;
        case ("BtnTab1"):
            m_UserStatusPopup.ChangeTab(UserStatusPopup.Tab.Status);
            break;
        case ("BtnTab2"):
            m_UserStatusPopup.ChangeTab(UserStatusPopup.Tab.Income);
            break;
        // ステマ表示
        case ("BtnAppeal"):
            m_UserStatusPopup.OpenAppealCommentPopup();
            break;
        // 名前変更
        case("BtnChangeName"):
            m_UserStatusPopup.OpenChangeNamePopup();
            break;
        default:
            break;
        }
        return false;
    }
    
    /// <summary>
    /// ステマ表示更新
    /// </summary>
    public void SendUpdateComment()
    {
        // The text is trimmed before appealComment is read into the request.
        m_UserStatusPopup.appealCommentPopupView.TrimingText();

        Singleton<NetworkManager>.I.Post("/ajax/user/updateappeal", new string[] {
            "id", StatusUserId.ToString(),
            "ac", m_UserStatusPopup.appealCommentPopupView.appealComment
        }, null, (dic) => {
            // The popup is refreshed only when the response parses to a user.
            User user = Singleton<ServerDataManager>.I.ParseUser(dic);
            if (user != null) {
                m_UserStatusPopup.SetUser(user);
            }
        });
    }

    /// <summary>
    /// 順名更新
    /// </summary>
    public void SendUpdateName()
    {
        // When reached from BtnChangeNameOK, the name has already been trimmed and checked to be
        // at least two characters long.
        Singleton<NetworkManager>.I.Post("/ajax/user/updatename", new string[] {
            "id", StatusUserId.ToString(),
            "name", m_UserStatusPopup.changeNamePopuView.uiTextName
        }, null, (dic) => {
            User user = Singleton<ServerDataManager>.I.ParseUser(dic);
            if (user != null) {
                m_UserStatusPopup.SetUser(user);
                // レベルフレームのアップデートフラグの設定
                Singleton<LocalDataManager>.I.userLevelRefresh = true;
            }
        });
    }

    /// <summary>
    /// Stops pending bundle loads and releases the labels that Show requested.
    /// </summary>
    void OnDestroy() {
        Singleton<ResourceManager>.I.StopLoadingAssetBundles();
        Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle);
    }

}
