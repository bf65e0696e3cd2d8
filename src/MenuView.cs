/*
 * Drives the slide-out side menu of the resort and online casino screens and routes touches to the
 * popups it opens. Init picks sprites and background for the controller type, and MenuOpen and
 * MenuClose animate the panel and its buttons with iTween. Each popup view is created lazily by
 * its property on first access and kept in a field. TouchHandleEvent checks those fields in a
 * fixed priority so only the first open popup receives the touch, and it reports closes to the
 * stored MenuViewListener. Separate key sets let several callers hide the menu or navigator, which
 * come back only once every key is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuView : MonoBehaviour
{
    /// <summary>
    /// True between MenuOpen and MenuClose; both check it so repeated calls do not restart the
    /// animations.
    /// </summary>
    private bool m_isMenuOpen = false;
    [SerializeField]
    private GameObject m_objMapper;

    [SerializeField]
    private GameObject m_buttonMenuImage;

    [SerializeField]
    private UI2DSprite m_rendererBtnMenu;

    [SerializeField]
    private Sprite m_spriteBtnMenuResort;

    [SerializeField]
    private Sprite m_spriteBtnMenuOnlineCasino;

    [SerializeField]
    private UI2DSprite m_rendererBtnMenuBack;

    [SerializeField]
    private Sprite m_spriteBtnMenuBackResort;

    [SerializeField]
    private Sprite m_spriteBtnMenuBackOnlineCasino;

    [SerializeField]
    private UISprite m_rendererBgNormal;

    [SerializeField]
    private UISprite m_rendererBgVip;

    /// <summary>
    /// Set by Init: true for the two resort controllers and false for the casino ones; it is passed
    /// to the status and friend list popups.
    /// </summary>
    private bool m_resort;

    [SerializeField]
    private List<GameObject> m_listButtons;

    /// <summary>
    /// Tracks whether the listener was last told the menu is shown, so ForceMenuOn and ForceMenuOff
    /// notify only on a change.
    /// </summary>
    [SerializeField]
    private bool m_showMenu = true;

    /// <summary>
    /// Keys of callers currently hiding the menu panel; the panel returns only when the set is
    /// empty. m_hideNavigatorKey does the same for the navigator.
    /// </summary>
    private HashSet<string> m_hideMenuKey = new HashSet<string>();
    public HashSet<string> m_hideNavigatorKey = new HashSet<string>();

    /// <summary>
    /// Camera and parent transform handed to every lazily created popup; TouchHandleEvent fills
    /// them from the listener if Init never ran.
    /// </summary>
    private Camera m_cam2dNGUI;
    private Transform m_trans2dNGUI;

    private FriendListView m_friendListView;
    private DiaShopView m_diaShopView;
    private ChipExtensionShopView m_chipExtensionShopView;
    private ChipExtensionBreakThroughShopPopup m_chipExtensionBreakThroughShopPopup;
    private BuilderExtensionShopView m_builderExtensionShopView;
    private SettingView m_settingView;
    private CreateAccountView m_createAccountView;
    private InputSerialCodePopup m_inputSerialCodePopup;

    /// <summary>
    /// Assigned on every TouchHandleEvent call; several open methods check it for null because they
    /// can be called before the first touch.
    /// </summary>
    private MenuViewListener m_listener;

    [SerializeField]
    private GameObject m_objUnreadMessageAlert;
    [SerializeField]
    private GameObject m_objUnreadMessageAlertFriendIcon;

    /// <summary>
    /// Seconds since the unread-message badges were refreshed; starting at 1 makes the first
    /// refresh happen on the second Update.
    /// </summary>
    private float m_unreadMessageTimer = 1f;

    public bool isMenuOpen
    {
        get { return m_isMenuOpen; }
    }

    public void SetButtonActive(bool active)
    {
        m_buttonMenuImage.SetActive(active); 
    }

    /// <summary>
    /// Must run before the menu is shown: it sets the button and back-button sprites and the normal
    /// or VIP background for the controller type. Resort and OtherResort get identical setup, and
    /// OnlineVipRoom differs from OnlineCasino only by showing the VIP background. A value outside
    /// these four cases leaves the serialized sprites and m_resort untouched.
    /// </summary>
    public void Init(ControllerName ctrlName, Camera cam2dNGUI, Transform trans2dNGUI)
    {
        m_cam2dNGUI = cam2dNGUI;
        m_trans2dNGUI = trans2dNGUI;

        switch (ctrlName)
        {
            case ControllerName.Resort:
                m_rendererBtnMenu.sprite2D = m_spriteBtnMenuResort;
                m_rendererBtnMenuBack.sprite2D = m_spriteBtnMenuBackResort;
                m_rendererBgNormal.gameObject.SetActive(true);
                m_rendererBgVip.gameObject.SetActive(false);
                m_resort = true;
                break;
            case ControllerName.OtherResort:
                m_rendererBtnMenu.sprite2D = m_spriteBtnMenuResort;
                m_rendererBtnMenuBack.sprite2D = m_spriteBtnMenuBackResort;
                m_rendererBgNormal.gameObject.SetActive(true);
                m_rendererBgVip.gameObject.SetActive(false);
                m_resort = true;
                break;
            case ControllerName.OnlineCasino:
                m_rendererBtnMenu.sprite2D = m_spriteBtnMenuOnlineCasino;
                m_rendererBtnMenuBack.sprite2D = m_spriteBtnMenuBackOnlineCasino;
                m_rendererBgNormal.gameObject.SetActive(true);
                m_rendererBgVip.gameObject.SetActive(false);
                m_resort = false;
                break;
            case ControllerName.OnlineVipRoom:
                m_rendererBtnMenu.sprite2D = m_spriteBtnMenuOnlineCasino;
                m_rendererBtnMenuBack.sprite2D = m_spriteBtnMenuBackOnlineCasino;
                m_rendererBgNormal.gameObject.SetActive(false);
                m_rendererBgVip.gameObject.SetActive(true);
                m_resort = false;
                break;
        }

        // Buttons start collapsed to zero scale so CoroutineMenuOpen can grow them in, and the
        // closed state shows the menu icon, not the back icon.
        foreach (var button in m_listButtons)
        {
            button.transform.localScale = Vector3.zero;
        }

        m_rendererBtnMenu.gameObject.SetActive(true);
        m_rendererBtnMenuBack.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the help page in the shared web view with a localized title; the message callback
    /// accepts every message and does nothing with it.
    /// </summary>
    private void ShowHelpView()
    {
        Singleton<WebViewPopup>.I.Open("/help/top", Util.GetString("GAME_HELP_VIEW_TITLE"), null, delegate(string msg)
            {
                switch (msg)
                {
                    default:
                        break;
                }
            });
    }

    /// <summary>
    /// Index 0 opens the news list; any other value opens one article, for example 12 gives
    /// "/news/show/id/12".
    /// </summary>
    private void ShowNewsView(int index = 0)
    {
        string url = index == 0 ? "/news/top" : "/news/show/id/" + (index).ToString();

        Singleton<WebViewPopup>.I.Open(url, Util.GetString("GAME_HELP_VIEW_NEWS"), null, delegate(string msg)
        {
            switch (msg)
            {
                default:
                    break;
            }
        });

    }

    /// <summary>
    /// Creates the friend list on first access through Util.GetResourceObject under m_trans2dNGUI,
    /// 100 units back on z, then resets its scale and gives it the camera; later accesses return
    /// the same instance. Reading this property can therefore create the view, which is why the
    /// IsOpen checks read the field instead.
    /// </summary>
    public FriendListView friendListView
    {
        get
        {
            if (m_friendListView != null) return m_friendListView;
            Util.GetResourceObject(ref m_friendListView, "prefabs/View/Resort/FriendList2", m_trans2dNGUI, Vector3.back * 100f);
            m_friendListView.transform.localScale = Vector3.one;
            m_friendListView.SetCamera(m_cam2dNGUI);
            return m_friendListView;
        }
    }

    /// <summary>
    /// Releases the friend list through Util.DestroyResourceObject with zero delay; the property
    /// builds a new one whenever the field is null again.
    /// </summary>
    protected void DestroyFriendListView()
    {
        Util.DestroyResourceObject(ref m_friendListView, 0f);
    }

    /// <summary>
    /// Returns false when the view was never created, without creating it.
    /// </summary>
    public bool IsOpenFriendListView()
    {
        if (m_friendListView == null) return false;
        return m_friendListView.isOpen;
    }

    /// <summary>
    /// Same lazy pattern as friendListView, but the shop is initialized with the listener, so it
    /// keeps the listener held at its first access.
    /// </summary>
    public DiaShopView diaShopView
    {
        get
        {
            if (m_diaShopView != null) return m_diaShopView;
            Util.GetResourceObject(ref m_diaShopView, "prefabs/View/Common/DiaShop", m_trans2dNGUI, Vector3.back * 100f);
            m_diaShopView.transform.localScale = Vector3.one;
            m_diaShopView.Init(m_cam2dNGUI, m_listener);
            return m_diaShopView;
        }
    }

    protected void DestroyDiaShopView()
    {
        Util.DestroyResourceObject(ref m_diaShopView, 0f);
    }

    public bool IsOpenDiaShopView()
    {
        if (m_diaShopView == null) return false;
        return m_diaShopView.isOpen;
    }

    /// <summary>
    /// Lazily created like diaShopView and also bound to the listener that was current when first
    /// accessed.
    /// </summary>
    public ChipExtensionShopView chipExtensionShopView
    {
        get
        {
            if (m_chipExtensionShopView != null) return m_chipExtensionShopView;
            Util.GetResourceObject(ref m_chipExtensionShopView, "prefabs/View/Common/ChipExtensionShop", m_trans2dNGUI, Vector3.back * 100f);
            m_chipExtensionShopView.transform.localScale = Vector3.one;
            m_chipExtensionShopView.Init(m_cam2dNGUI, m_listener);
            return m_chipExtensionShopView;
        }
    }

    protected void DestroyChipExtensionChopView()
    {
        Util.DestroyResourceObject(ref m_chipExtensionShopView, 0f);
    }

    public bool IsOpenChipExtensionShopView()
    {
        if (m_chipExtensionShopView == null) return false;
        return m_chipExtensionShopView.isOpen;
    }

    /// <summary>
    /// Lazily created and listener-bound in the same way as chipExtensionShopView.
    /// </summary>
    public ChipExtensionBreakThroughShopPopup chipExtensionBreakThroughShopPopup
    {
        get
        {
            if (m_chipExtensionBreakThroughShopPopup != null) return m_chipExtensionBreakThroughShopPopup;
            Util.GetResourceObject(ref m_chipExtensionBreakThroughShopPopup, "prefabs/View/Common/ChipExtensionBreakThroughPopup", m_trans2dNGUI, Vector3.back * 100f);
            m_chipExtensionBreakThroughShopPopup.transform.localScale = Vector3.one;
            m_chipExtensionBreakThroughShopPopup.Init(m_cam2dNGUI, m_listener);
            return m_chipExtensionBreakThroughShopPopup;
        }
    }

    protected void DestroyChipExtensionBreakThroughShopView()
    {
        Util.DestroyResourceObject(ref m_chipExtensionBreakThroughShopPopup, 0f);
    }

    public bool IsOpenChipExtensionBreakThroughShopView()
    {
        if (m_chipExtensionBreakThroughShopPopup == null) return false;
        return m_chipExtensionBreakThroughShopPopup.isOpen;
    }

    /// <summary>
    /// Lazily created and listener-bound in the same way as the other shops.
    /// </summary>
    public BuilderExtensionShopView builderExtensionShopView
    {
        get
        {
            if (m_builderExtensionShopView != null) return m_builderExtensionShopView;
            Util.GetResourceObject(ref m_builderExtensionShopView, "prefabs/View/Common/BuilderExtensionShop", m_trans2dNGUI, Vector3.back * 100f);
            m_builderExtensionShopView.transform.localScale = Vector3.one;
            m_builderExtensionShopView.Init(m_cam2dNGUI, m_listener);
            return m_builderExtensionShopView;
        }
    }

    protected void DestroyBuilderExtensionChopView()
    {
        Util.DestroyResourceObject(ref m_builderExtensionShopView, 0f);
    }

    /// <summary>
    /// Reads OpenCheck rather than isOpen, unlike the other IsOpen checks.
    /// </summary>
    public bool IsOpenBuilderExtensionShopView()
    {
        if (m_builderExtensionShopView == null) return false;
        return m_builderExtensionShopView.OpenCheck;
    }

    /// <summary>
    /// Built by SettingView.CreateSettingView instead of the resource helper, then reparented under
    /// m_trans2dNGUI at local origin, so unlike the other popups it gets no z offset or scale
    /// reset.
    /// </summary>
    public SettingView settingView
    {
        get
        {
            if (m_settingView != null) return m_settingView;
            m_settingView = SettingView.CreateSettingView(m_cam2dNGUI);
            m_settingView.transform.parent = m_trans2dNGUI;
            m_settingView.transform.localPosition = Vector3.zero;
            return m_settingView;
        }
    }

    public bool IsOpenSettingView()
    {
        if (m_settingView == null) return false;
        return m_settingView.IsOpen(); 
    }

    /// <summary>
    /// Created like the shops but without a scale reset, and initialized with the camera only, not
    /// the listener.
    /// </summary>
    public CreateAccountView createAccountView
    {
        get
        {
            if (m_createAccountView != null) return m_createAccountView;
            Util.GetResourceObject(ref m_createAccountView, "prefabs/View/Common/CreateAccount", m_trans2dNGUI, Vector3.back * 100f);
            m_createAccountView.Init(m_cam2dNGUI);
            return m_createAccountView;
        }
    }

    protected void DestroyCreateAccountView()
    {
        Util.DestroyResourceObject(ref m_createAccountView, 0f);
    }

    public bool IsOpenCreateAccountView()
    {
        if (m_createAccountView == null) return false;
        return m_createAccountView.isOpen;
    }

    /// <summary>
    /// Swaps the menu icon for the back icon at once and leaves the sliding to the coroutine; the
    /// guard makes a second call while open do nothing.
    /// </summary>
    public void MenuOpen()
    {
        if (m_isMenuOpen)
        {
            return;
        }

        m_isMenuOpen = true;

        m_rendererBtnMenu.gameObject.SetActive(false);
        m_rendererBtnMenuBack.gameObject.SetActive(true);

        StartCoroutine(CoroutineMenuOpen());
    }

    /// <summary>
    /// Slides the panel to local x -570 over 0.4 s, and 0.1 s later starts growing every button to
    /// full scale over 0.3 s, so the two tweens overlap.
    /// </summary>
    private IEnumerator CoroutineMenuOpen()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
                      "x", -570f,
                      "time", 0.4f,
                      "easetype", iTween.EaseType.easeOutBack,
                      "islocal", true
                      ));

        yield return new WaitForSeconds(0.1f);

        foreach (var button in m_listButtons)
        {
            iTween.ScaleTo(button, iTween.Hash(
                          "scale", Vector3.one,
                          "time", 0.3f,
                          "easetype", iTween.EaseType.easeOutBack
                          ));
        }
    }

    /// <summary>
    /// Mirror of MenuOpen: restores the menu icon and starts the closing animation only if the menu
    /// is currently open.
    /// </summary>
    public void MenuClose()
    {
        if (!m_isMenuOpen)
        {
            return;
        }

        m_isMenuOpen = false;

        m_rendererBtnMenu.gameObject.SetActive(true);
        m_rendererBtnMenuBack.gameObject.SetActive(false);

        StartCoroutine(CoroutineMenuClose());
    }

    /// <summary>
    /// Runs the opening steps in reverse order: buttons shrink to zero first, and after 0.1 s the
    /// panel slides back to local x 0.
    /// </summary>
    private IEnumerator CoroutineMenuClose()
    {
        foreach (var button in m_listButtons)
        {
            iTween.ScaleTo(button, iTween.Hash(
                          "scale", Vector3.zero,
                          "time", 0.3f,
                          "easetype", iTween.EaseType.easeInBack
                          ));
        }

        yield return new WaitForSeconds(0.1f);

        iTween.MoveTo(gameObject, iTween.Hash(
                      "x", 0f,
                      "time", 0.4f,
                      "easetype", iTween.EaseType.easeInBack,
                      "islocal", true
                      ));
    }

    /// <summary>
    /// Routes one touch frame and returns true when a popup or menu action consumed it. The web
    /// view comes first, then the user status popup, friend list, the shops, settings, account
    /// creation and the serial code popup; only the first open one receives the touch. Each branch
    /// re-checks its popup afterwards and calls OnHidePopup when the touch closed it. With no popup
    /// open, a release over a named button runs that button's action.
    /// </summary>
    public bool TouchHandleEvent(MenuViewListener listener)
    {
        m_listener = listener;

        // Covers callers that never ran Init: the camera and parent come from the listener
        // instead.
        if (m_cam2dNGUI == null || m_trans2dNGUI == null)
        {
            m_cam2dNGUI = m_listener.GetCam2dNGUI();
            m_trans2dNGUI = m_listener.GetTrans2dNGUI();
        }

        if (WebViewPopup.isOpen)
        {
            Singleton<WebViewPopup>.I.HandleTouchEvent();
            return true;
        }

        if (m_listener.IsOpenUserStatusPopupView())
        {
            // The friend list is passed only when already open, so reading the property here never
            // creates it.
            FriendListView friend = (IsOpenFriendListView()) ? friendListView : null;
            listener.GetUserStatusPopupView().HandleTouchEvent(friend);
            // OnHidePopup is sent only when both the status popup and any friend list under it
            // have closed.
            if (!m_listener.IsOpenUserStatusPopupView() && !IsOpenFriendListView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenFriendListView())
        {
            friendListView.HandleTouchEvent(m_listener);
            // On close, the follow and follower counts are reported for achievement checks; the
            // two controller types differ only in which callback receives the result. Other
            // listener types skip the report but still get OnHidePopup.
            if (!IsOpenFriendListView())
            {
                if (m_listener is OnlineCasinoController)
                {
                    OnlineCasinoController onlineCasinoController = (m_listener as OnlineCasinoController);
                    onlineCasinoController.achievementNotification.SendNotifyAchievement((int)InformationSrvCom.CheckPresentType.FRIEND_LIST, friendListView.followCount, onlineCasinoController.popupQueue, new GameInformationView.GameInformationViewCallback(onlineCasinoController.GameInformationViewCallback), false);
                    onlineCasinoController.achievementNotification.SendNotifyAchievement((int)InformationSrvCom.CheckPresentType.BLOG_FOLLOWER_LIST, friendListView.followerCount, onlineCasinoController.popupQueue, new GameInformationView.GameInformationViewCallback(onlineCasinoController.GameInformationViewCallback), false);
                }
                else if (m_listener is ResortController)
                {
                    ResortController resortController = (m_listener as ResortController);
                    resortController.achievementNotification.SendNotifyAchievement((int)InformationSrvCom.CheckPresentType.FRIEND_LIST, friendListView.followCount, resortController.popupQueue, new GameInformationView.GameInformationViewCallback(resortController.SetGameInformationAndCheckPresentCallback), false);
                    resortController.achievementNotification.SendNotifyAchievement((int)InformationSrvCom.CheckPresentType.BLOG_FOLLOWER_LIST, friendListView.followerCount, resortController.popupQueue, new GameInformationView.GameInformationViewCallback(resortController.SetGameInformationAndCheckPresentCallback), false);
                }

                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenDiaShopView())
        {
            diaShopView.TouchHandleEvent();
            if (!IsOpenDiaShopView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenChipExtensionShopView())
        {
            chipExtensionShopView.TouchHandleEvent();
            if (!IsOpenChipExtensionShopView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenChipExtensionBreakThroughShopView())
        {
            chipExtensionBreakThroughShopPopup.TouchHandleEvent();
            if (!IsOpenChipExtensionBreakThroughShopView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenBuilderExtensionShopView())
        {
            builderExtensionShopView.TouchHandleEvent(this);
            if (!IsOpenBuilderExtensionShopView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenSettingView())
        {
            settingView.HandleTouchEvent();
            if (!IsOpenSettingView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        if (IsOpenCreateAccountView())
        {
            createAccountView.TouchHandleEvent();
            if (!IsOpenCreateAccountView())
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        // The serial code popup has no lazy property, so the field is null-checked directly.
        if (m_inputSerialCodePopup != null && m_inputSerialCodePopup.isOpen)
        {
            m_inputSerialCodePopup.TouchHandleEvent(this);
            if (!m_inputSerialCodePopup.isOpen)
            {
                m_listener.OnHidePopup();
            }
            return true;
        }

        // A multi-finger touch closes the menu and is left unconsumed.
        if (Input.touchCount > 1)
        {
            MenuClose();
            return false;
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release over no button closes the menu and returns false.
            Button button = Singleton<ButtonManager>.I.hitButton;

            if (button == null)
            {
                MenuClose();
                return false;
            }

            // Button names carry an optional argument after an underscore: the first part picks
            // the action and the second, when present, is its argument.
            string[] names = button.btnName.Split('_');

            switch (names[0])
            {
                // Toggles the menu and returns false, leaving the touch unconsumed.
                case "BtnMenu":
                    if (!m_isMenuOpen)
                    {
                        MenuOpen();
                    }
                    else
                    {
                        MenuClose();
                    }
                    return false;
                case "BtnInfomation":
                    // For example "BtnInfomation_7" opens article 7, while a plain "BtnInfomation"
                    // opens the news list.
                    if (names.Length > 1)
                        ShowNewsView(Util.ConvertInt(names[1]));
                    else
                        ShowNewsView();
                    return true;
                case "BtnMyStatus":
                    m_listener.GetUserStatusPopupView().Show(UserStatusPopup.MODE.MY_STATUS, Singleton<ServerDataManager>.I.user.id, m_resort);
                    m_listener.OnShowPopup();
                    return true;
                case "BtnFriendList":
                    // Page 2 unless the name has exactly two parts, so "BtnFriendList_1" opens
                    // page 1 while a three-part name still opens page 2.
                    int page = 2;
                    if (names.Length == 2)
                    {
                        page = Util.ConvertInt(names[1]);
                    }
                    friendListView.Open(m_resort, page);
                    m_listener.OnShowPopup();
                    return true;
                case "BtnSetting":
                    // Uses the parameter, which equals m_listener since it was assigned at the top
                    // of this method.
                    settingView.Show(listener);
                    m_listener.OnShowPopup();
                    return true;
                case "BtnShop":
                    OpenDiaShop();
                    return true;
                case "BtnCreateAccount":
                    OpenCreateAccount();
                    return true;
                case "BtnHelp":
                    ShowHelpView();
                    return true;
                case "BtnSerialCode":
                    // The helper's return value is initialized with the camera, and Open is then
                    // called through the field, which the serial code branch above checks on later
                    // touches.
                    Util.GetResourceObject(ref m_inputSerialCodePopup, "prefabs/View/Common/InputSerialCodePopup", m_trans2dNGUI, Vector3.back * 100f).Init(m_cam2dNGUI);
                    m_inputSerialCodePopup.Open();
                    m_listener.OnShowPopup();
                    return true;
                // Unrecognized names fall through to return false.
                default:
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Shows the shop only when its view has not yet been created; once the field is set, this
    /// returns the view's current open state without showing it. Returns true after a fresh show.
    /// </summary>
    public bool OpenDiaShop()
    {
        if (m_diaShopView != null) return m_diaShopView.isOpen;
        diaShopView.Show();
        if (m_listener != null)
        {
            m_listener.OnShowPopup();
        }
        return true;
    }

    /// <summary>
    /// Same rule as OpenDiaShop, applied to the chip extension shop.
    /// </summary>
    public bool OpenChipExtensionShop()
    {
        if(m_chipExtensionShopView != null) return m_chipExtensionShopView.isOpen;
        chipExtensionShopView.Show();
        if (m_listener != null)
        {
            m_listener.OnShowPopup();
        }
        return true;
    }

    /// <summary>
    /// Shows the popup on every call, creating it on first use, and tells the listener if one is
    /// set.
    /// </summary>
    public void OpenChipExtensionBreakThroughShop()
    {
        chipExtensionBreakThroughShopPopup.Show();
        if (m_listener != null)
        {
            m_listener.OnShowPopup();
        }
    }

    /// <summary>
    /// The callback goes to the shop's Show; the listener is notified only if TouchHandleEvent has
    /// already stored one.
    /// </summary>
    public void OpenBuilderExtensionShop(System.Action callback = null)
    {
        builderExtensionShopView.Show(callback);
        if (m_listener != null)
        {
            m_listener.OnShowPopup();
        }
    }

    /// <summary>
    /// Unlike the other open methods, this one does not check m_listener, so it needs
    /// TouchHandleEvent to have run first.
    /// </summary>
    public void OpenCreateAccount(System.Action suggestPopupCallback = null)
    {
        createAccountView.Show(suggestPopupCallback);
        m_listener.OnShowPopup();
    }

    /// <summary>
    /// Ignores the key sets: notifies the listener only when the menu was flagged hidden, but
    /// always slides m_objMapper back to local x 0 over 0.4 s.
    /// </summary>
    public void ForceMenuOn()
    {
        if (m_listener != null && !m_showMenu)
        {
            m_showMenu = true;
            m_listener.OnShowMenu();
        }
        iTween.MoveTo(m_objMapper, iTween.Hash(
                      "x", 0f,
                      "time", 0.4f,
                      "easetype", iTween.EaseType.linear,
                      "islocal", true
                      ));
    }

    /// <summary>
    /// Counterpart of ForceMenuOn: notifies only on a change, then always slides m_objMapper out to
    /// local x 750.
    /// </summary>
    public void ForceMenuOff()
    {
        if (m_listener != null && m_showMenu)
        {
            m_showMenu = false;
            m_listener.OnHideMenu();
        }
        iTween.MoveTo(m_objMapper, iTween.Hash(
                      "x", 750f,
                      "time", 0.4f,
                      "easetype", iTween.EaseType.linear,
                      "islocal", true
                      ));
    }

    /// <summary>
    /// Adds the caller's key and slides the panel out; a key already present leaves the set
    /// unchanged but still starts another tween. It does not touch m_showMenu or the listener.
    /// </summary>
    public void MenuOff(string key)
    {
        m_hideMenuKey.Add(key);
        iTween.MoveTo(m_objMapper, iTween.Hash(
                      "x", 750f,
                      "time", 0.4f,
                      "easetype", iTween.EaseType.linear,
                      "islocal", true
                      ));
    }

    /// <summary>
    /// Removes the key and slides the panel back only when no key remains. For example after
    /// MenuOff("a") and MenuOff("b"), MenuOn("a") keeps it hidden and MenuOn("b") shows it.
    /// </summary>
    public void MenuOn(string key)
    {
        m_hideMenuKey.Remove(key);
        if (m_hideMenuKey.Count > 0) return;
        iTween.MoveTo(m_objMapper, iTween.Hash(
                      "x", 0f,
                      "time", 0.4f,
                      "easetype", iTween.EaseType.linear,
                      "islocal", true
                      ));
    }

    /// <summary>
    /// Same key counting for the navigator: each call tells the listener to hide, so a listener
    /// must already be set.
    /// </summary>
    public void NaviMenuOff(string key)
    {
        m_hideNavigatorKey.Add(key);
        m_listener.OnHideMenu();
    }

    /// <summary>
    /// The listener is told to show only once the last key is removed; removing an unknown key
    /// still shows it when the set is empty.
    /// </summary>
    public void NaviMenuOn(string key)
    {
        m_hideNavigatorKey.Remove(key);
        if (m_hideNavigatorKey.Count > 0) return;
        m_listener.OnShowMenu();
    }

    /// <summary>
    /// Forwards a popup close to the stored listener; requires TouchHandleEvent to have set it.
    /// </summary>
    public void OnHidePopup()
    {
        m_listener.OnHidePopup();
    }

    public void SetInterractable(bool interractable)
    {

    }

    /// <summary>
    /// Refreshes both unread-message badges about once a second: when the timer passes one second
    /// it resets to zero and shows them only if the unread user count is non-zero.
    /// </summary>
    private void Update()
    {
        if (m_unreadMessageTimer > 1.0f)
        {
            m_unreadMessageTimer = 0f;
            m_objUnreadMessageAlert.SetActive(Singleton<LocalDataManager>.I.UnreadMessageUserCount() != 0);
            m_objUnreadMessageAlertFriendIcon.SetActive(Singleton<LocalDataManager>.I.UnreadMessageUserCount() != 0);
        }
        else
        {
            m_unreadMessageTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Drops the sprite references held by the serialized fields when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        m_spriteBtnMenuResort = null;
        m_spriteBtnMenuOnlineCasino = null;
        m_spriteBtnMenuBackResort = null;
        m_spriteBtnMenuBackOnlineCasino = null;
    }
}
