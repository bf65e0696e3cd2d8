/*
 * Drives the account registration screen as a small state machine: a terms-of-use panel, then a
 * name-entry panel, then a confirmation popup, with the background and panels animated in and out
 * by iTween scale and move tweens. Touches are raycast into buttons and dispatched by button name
 * in HandleTouchEvent, where the current State gates which buttons have any effect. Once a name of
 * at least two trimmed characters is confirmed, CreateUser posts it to the server, seeds local
 * settings from the parsed response, and switches to the next controller. When the app's
 * skipTutorial flag is set, the panels are bypassed entirely and a random name is registered after
 * a one-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RegisterController : ControllerAbstruct
{
    #region typedef
    /// <summary>
    /// The first three values double as indices into m_uiPanels (Policy 0, ReadPolicy 1, Name 2),
    /// so the inspector list must keep that order; NamePopup is never used as a panel index.
    /// </summary>
    enum State
    {
        //利用規約
        Policy = 0,
        ReadPolicy,
        //名前入力
        Name,
        NamePopup
    }
    #endregion typedef

    #region serialize field
    [SerializeField]
    UnityEngine.Camera m_camera = null;
    [SerializeField]
    float m_fadeInSpeed = 0.6f;

    [SerializeField]
    UILabel m_textTitle = null;

    //利用規約
    [SerializeField]
    UILabel m_textInfoPolicy = null;
    [SerializeField]
    UILabel m_textPanelInfoPolicy1 = null;
    [SerializeField]
    UILabel m_textPanelInfoPolicy2 = null;
    [SerializeField]
    UILabel m_textBtnPolicy = null;
    //名前入力
    [SerializeField]
    UILabel m_textInfoSignUp = null;
    [SerializeField]
    UILabel m_textPanelInfoSignUp1 = null;
    [SerializeField]
    UILabel m_textPanelInfoSignUp2 = null;
    [SerializeField]
    UILabel m_textBtnSignUp = null;
    [SerializeField]
    UILabel m_textNameTouchSignUp = null;
    [SerializeField]
    UILabel m_textInputLabelSignUp= null;

    //名前入力ポップアップ
    [SerializeField]
    UILabel m_textNamePopup = null;

    [SerializeField]
    Transform m_transNameTouchText = null;
    [SerializeField]
    Transform m_transBtnMask = null;
    [SerializeField]
    UIInput m_uiInput = null;
    [SerializeField]
    UILabel m_uiTextName = null;

    /// <summary>
    /// Whitespace is trimmed before every length check, so "  ab " counts as 2 characters and "   "
    /// counts as 0.
    /// </summary>
    string uiTextName
    {
        get { return m_uiTextName.text.Trim(); }
    }
    [SerializeField]
    Transform m_uiPanelBackground = null;
    [SerializeField]
    Transform m_transBtnReturn = null;
    [SerializeField]
    List<Transform> m_uiPanels = null;
    #endregion serialize field

    #region private members
    /// <summary>
    /// Every button handler checks this before acting, so a tap that arrives in the wrong state,
    /// for example during a panel transition or while the web view is open, is ignored.
    /// </summary>
    State m_state;

    [SerializeField]
    Transform m_transCheckMark = null;
    /// <summary>
    /// Flipped by the CheckPolicy button; PolicyOK refuses to advance while it is false.
    /// </summary>
    bool m_policyFlag;

    [SerializeField]
    UILabel m_uiNamePopup = null;
    [SerializeField]
    Transform m_transPanelPopup = null;
    [SerializeField]
    UISprite m_popupBg = null;


    static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>() {
        AssetBundleLabel.Sprites__Title,
    };
    #endregion private members

    #region implement ControllerAbstruct
    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }
    public override void OnInit(object param)
    {
        base.OnInit(param);

        // Adds the title sprite bundle to the labels gathered by the base controller for loading.
        AddLoadingAssetBundleLabels(loadingAssetBundleLabels);
    }
    protected override void OnLoaded(object param)
    {
        // Clearing the label and re-running the length check shows the touch hint and the button
        // mask before any input, since an empty name is below both thresholds.
        m_uiTextName.text = string.Empty;
        CheckNameLength();

        m_state = State.Policy;

        StartCoroutine(Init());
    }
    /// <summary>
    /// Resets every panel, the return button, the checkbox and the popup to hidden, fills all
    /// labels from the string table, then either auto-registers or animates the background and the
    /// first panel into view.
    /// </summary>
    IEnumerator Init()
    {
        // すべてのパネルを非表示にして、初期の状態にする
        foreach (var panel in m_uiPanels)
        {
            panel.gameObject.SetActive(false);
        }
        m_transBtnReturn.gameObject.SetActive(false);
        m_policyFlag = false;
        m_transCheckMark.gameObject.SetActive(false);
        m_transPanelPopup.gameObject.SetActive(false);
        m_popupBg.alpha = 0f;

        //文言表示
        {
            //タイトル
            m_textTitle.text = Util.GetString("REGISTER_TITLE_POLICY");

            //利用規約
            m_textInfoPolicy.text = Util.GetString("REGISTER_INFO_POLICY");
            m_textPanelInfoPolicy1.text = Util.GetString("REGISTER_PANELINFO_POLICY_1");
            m_textPanelInfoPolicy2.text = Util.GetString("REGISTER_PANELINFO_POLICY_2");
            m_textBtnPolicy.text = Util.GetString("REGISTER_PANELBTN_POLICY");

            //名前入力
            m_textInfoSignUp.text = Util.GetString("REGISTER_INFO_SIGN_UP");
            m_textPanelInfoSignUp1.text = Util.GetString("REGISTER_PANELINFO_SIGN_UP_1");
            m_textPanelInfoSignUp2.text = Util.GetString("REGISTER_PANELINFO_SIGN_UP_2");
            m_textBtnSignUp.text = Util.GetString("REGISTER_BTNSTART_SIGN_UP");
            m_textNameTouchSignUp.text = Util.GetString("REGISTER_NAMETOUCH_SIGN_UP");
            m_textInputLabelSignUp.text = string.Empty;

            //名前入力 Touch
            m_textNamePopup.text = Util.GetString("REGISTER_LABEL_NAME_POPUP");
        }

        // ブラウンの登場
        m_uiPanelBackground.localPosition = Vector3.up * 700f;

        if (Singleton<CasinoApp>.I.skipTutorial)
        {
            yield return new WaitForSeconds(1.0f);

            // Unity's integer Random.Range excludes the upper bound, so the generated name runs
            // from "name1" to "name999", for example "name42"; it is always at least five
            // characters, so it passes the two-character rule.
            int rand = Random.Range(1, 1000);
            m_uiTextName.text = "name" + rand;

            CreateUser();
        }
        else
        {
            iTween.MoveTo(m_uiPanelBackground.gameObject,
                iTween.Hash("y", 0f, "time", 0.8f, "easetype", iTween.EaseType.easeOutBounce, "islocal", true));
            yield return new WaitForSeconds(1.0f);

            // 最初のボードを登場させる
            m_uiPanels[0].gameObject.SetActive(true);
            // Starting from zero scale lets the easeOutBack tween pop the panel open to full size.
            m_uiPanels[0].localScale = Vector3.zero;
            iTween.ScaleTo(m_uiPanels[0].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        }
    }
    void ChangePanel(int beforePanel, int afterPanel)
    {
        StartCoroutine(CoroutineChangePanel(beforePanel, afterPanel));
    }
    /// <summary>
    /// The outgoing panel shrinks over 0.3 seconds and the 0.4 second wait lets the tween end
    /// before the panel is deactivated; only then is the target panel titled, shown and scaled up.
    /// The return button is hidden only on the first Policy panel.
    /// </summary>
    IEnumerator CoroutineChangePanel(int beforePanel, int afterPanel)
    {
        iTween.ScaleTo(m_uiPanels[beforePanel].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.4f);
        m_uiPanels[beforePanel].gameObject.SetActive(false);
        
        // A target of NamePopup matches no case here, so the title and the return button stay as
        // they were.
        switch (afterPanel)
        {
            case (int)State.Policy:
                m_textTitle.text = Util.GetString("REGISTER_TITLE_POLICY");
                m_transBtnReturn.gameObject.SetActive(false);
                break;
            case (int)State.ReadPolicy:
                m_textTitle.text = Util.GetString("REGISTER_TITLE_POLICY");
                m_transBtnReturn.gameObject.SetActive(true);
                break;
            case (int)State.Name:
                m_textTitle.text = Util.GetString("REGISTER_TITLE_SIGN_UP");
                m_transBtnReturn.gameObject.SetActive(true);
                break;
        }
        m_uiPanels[afterPanel].gameObject.SetActive(true);
        m_uiPanels[afterPanel].localScale = Vector3.zero;
        iTween.ScaleTo(m_uiPanels[afterPanel].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
    }
    #endregion implement ControllerAbstruct

    #region event handle
    /// <summary>
    /// A left press raycasts into the button manager, and the release reads whichever button that
    /// raycast recorded, so a button reacts on release.
    /// </summary>
    public override void HandleTouchEvent()
    {
        // While the web view is open, every touch goes to it and the buttons of this screen never
        // see it.
        if (WebViewPopup.isOpen)
        {
            Singleton<WebViewPopup>.I.HandleTouchEvent();
            return;
        }

        if (Input.GetMouseButtonDown((int)MouseButton.Left))
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
        }

        if (Input.GetMouseButtonUp((int)MouseButton.Left))
        {
            var button = Singleton<ButtonManager>.I.hitButton;
            if (button == null)
            {
                return;
            }

            switch (button.btnName)
            {
                case "CheckPolicy":
                    {
                        m_policyFlag = !m_policyFlag;
                        m_transCheckMark.gameObject.SetActive(m_policyFlag);
                    }
                    break;
                case "ReadPolicy":
                    {
                        // The state stays ReadPolicy while the terms page is shown and the close
                        // callback returns it to Policy, so PolicyOK and CheckPolicy's neighbours
                        // that check for Policy do nothing until the page is closed.
                        if (m_state == State.Policy)
                        {
                            m_state = State.ReadPolicy;
                            Singleton<WebViewPopup>.I.Open(
                                "/help/terms",
                                Util.GetString("REGISTER_TITLE_POLICY"),
                                () =>
                                {
                                    m_state = State.Policy;
                                },
                                null);
                        }
                    }
                    break;
                case "PolicyOK":
                    {
                        if (m_state == State.Policy)
                        {
                            // Unchecked box: a popup is shown and the state stays Policy.
                            if (m_policyFlag)
                            {
                                m_state = State.Name;
                                ChangePanel((int)State.Policy, (int)State.Name);
                            }
                            else
                            {
                                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("REGISTER_TITLE_NOT_POLICY"), null);
                            }
                        }
                    }
                    break;

                case "BtnReturn":
                    {
                        if (m_state == State.ReadPolicy)
                        {
                            m_state = State.Policy;
                            ChangePanel((int)State.ReadPolicy, (int)State.Policy);
                        }
                        else if (m_state == State.Name)
                        {
                            m_state = State.Policy;
                            ChangePanel((int)State.Name, (int)State.Policy);
                        }
                    }
                    break;
                case "OpenNamePopup":
                    {
                        if (m_state == State.Name)
                        {
                            // The name panel passes when the trimmed name has at least two
                            // characters or the popup panel is already active; the name is cut to
                            // eight characters before the popup text is built.
                            if (uiTextName.Length >= 2 || m_transPanelPopup.gameObject.activeSelf)
                            {
                                m_state = State.NamePopup;
                                TrimingText();
                                OpenNamePopup();
                            }      
                        }
                    }
                    break;
                case "CreateUser":
                    {
                        if (m_state == State.NamePopup)
                        {
                            // The length is checked again here even though the popup could only
                            // open with a valid name.
                            if (uiTextName.Length < 2)
                            {
                                return; // セーフティ
                            }
                            CreateUser();
                        }
                    }
                    break;
                case "BtnClose":
                    {
                        if (m_state == State.NamePopup)
                        {
                            if (m_transPanelPopup.gameObject.activeSelf)
                            {
                                m_state = State.Name;
                                CloseNamePopup();
                            }
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Shrinks the name panel, waits 0.4 seconds for that tween, then writes the name in double
    /// quotes into the popup and scales the popup up from zero.
    /// </summary>
    void OpenNamePopup()
    {
        StartCoroutine(CoroutineOpenNamePopup());
    }
    IEnumerator CoroutineOpenNamePopup()
    {
        iTween.ScaleTo(m_uiPanels[(int)State.Name].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.4f);

        m_uiNamePopup.text = "\"" + uiTextName + "\"";
        m_transPanelPopup.localScale = Vector3.zero;
        m_transPanelPopup.gameObject.SetActive(true);
        iTween.ScaleTo(m_transPanelPopup.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
    }

    void CloseNamePopup()
    {
        StartCoroutine(CoroutineCloseNamePopup());
    }
    /// <summary>
    /// Reverses CoroutineOpenNamePopup: the popup shrinks and is deactivated after 0.4 seconds,
    /// then the name panel scales back to full size. The name panel stays active throughout, which
    /// is why only its scale is restored.
    /// </summary>
    IEnumerator CoroutineCloseNamePopup()
    {
        iTween.ScaleTo(m_transPanelPopup.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack, "islocal", true));
        yield return new WaitForSeconds(0.4f);
        m_transPanelPopup.gameObject.SetActive(false);

        iTween.ScaleTo(m_uiPanels[(int)State.Name].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
    }

    /// <summary>
    /// Set while a create request is in flight so repeated taps or the auto path cannot post twice;
    /// both the success and the failure callbacks clear it, letting the user retry after an error.
    /// </summary>
    bool m_isCreatingUser;
    void CreateUser()
    {
        if (m_isCreatingUser)
        {
            return;
        }
        m_isCreatingUser = true;

        // The request arguments are a flat array of alternating keys and values; a null device id
        // or referrer field is sent as an empty string, and the three extra pairs are only added
        // when an install referrer was returned.
        string[] kv;
        var fromData = NetworkNative.GetInstallReferrer();
        if (fromData != null)
        {
            kv = new string[]
            {
                "name",uiTextName,
                "uniqueId",NetworkNative.getUniqueDeviceId() ?? string.Empty,
                "c",fromData.fromCode ?? string.Empty,
                "p",fromData.fromParam ?? string.Empty,
                "a",fromData.fromAffiliate ?? string.Empty,
            };
        }
        else
        {
            kv = new string[]
            {
                "name",uiTextName,
                "uniqueId",NetworkNative.getUniqueDeviceId() ?? string.Empty,
            };
        }

        Singleton<NetworkManager>.I.Post("/ajax/user/create",
            kv,
            null,
        (Dictionary<string, object> resObject) =>
        {
            m_isCreatingUser = false;
                        
            // The response is parsed into app and server data before CreatePlayerPrefsList runs,
            // because that method reads the buildings, buses and plane ferries these calls fill.
            Singleton<CasinoApp>.I.ParseAllInfo(resObject);
            Singleton<ServerDataManager>.I.ParseAll(resObject);
            CreatePlayerPrefsList();

            // The auto path chains three requests, each started from the previous one's success:
            // set avatar 1, mark tutorials 1 through the end id as cleared, add 25 experience, and
            // only after the last does it switch scene.
            if (Singleton<CasinoApp>.I.skipTutorial)
            {
                // 一番初めのアバターをつける
                Singleton<NetworkManager>.I.Post("/ajax/user/setavatarid",
                new string[] { "avatarId", 1.ToString() },
                null,
                (Dictionary<string, object> dic) =>
                {
                    Singleton<ServerDataManager>.I.ParseUser(dic);
                    // チュートリアルをクリア済み処理
                    for (int i = 1; i <= (int)Singleton<TutorialManager>.I.GetEndTutorialId(); i++)
                    {
                        Singleton<TutorialManager>.I.SendClearTutorial(i);
                    }
                    //プロローグ終わり処理
                    Singleton<NetworkManager>.I.Post("/ajax/debug/addexp",
                    new string[] { "exp", 25.ToString() },
                    null,
                    (Dictionary<string, object> dic2) =>
                    {
                        Singleton<ServerDataManager>.I.ParseUser(dic2);
                        // A level-up in the experience response carries building data that must be
                        // parsed too.
                        if (dic2.ContainsKey("levelup"))
                        {
                            Singleton<ServerDataManager>.I.ParseBuildings(dic2["levelup"] as Dictionary<string, object>);
                        }

                        //ゲーム開始シーンのローカル設定がない場合はリゾートシーン、ある場合はオンラインシーンから始める
                        if (!System.Convert.ToBoolean(Singleton<LocalDataManager>.I.CheckLocalSettingStartScene()))
                        {
                            Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort, null, null, 0.6f, false, false);
                        }
                        else
                        {
                            Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, null, null, 0.6f, false, false);
                        }
                    }, null, NetworkManager.RequestOptions.NONE, 1f);
                }, null, NetworkManager.RequestOptions.NONE, 1f);
            }
            else
            {
                // The normal path opens the slot controller in tutorial mode with the fixed game
                // S21 and passes SwitchdTutorialSlot to run once the new controller exists.
                Dictionary<string, object> option = new Dictionary<string, object>();
                option.Add("gameId", (int)SlotDefine.GameType.S21);
                option.Add("isTutorial", true);
                Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineSlot2, option, SwitchdTutorialSlot, m_fadeInSpeed, false, false);
            }
        },
        (string message, Dictionary<string, object> resObject) =>
        {
            m_isCreatingUser = false;
        }, NetworkManager.RequestOptions.NONE, 1f);
    }
    /// <summary>
    /// Seeds local data with the items available at user level 1: buildings that have no event
    /// flag, buses sold in the shop, and every plane or ferry, each keyed by its id with the id
    /// string as its value, then creates a set of local flags.
    /// </summary>
    void CreatePlayerPrefsList()
    {
        // ローカルに初期値にする設定を行う
        foreach (var building in Singleton<ServerDataManager>.I.buildings)
        {
            if (building.requiredUserLevel == 1 && building.eventFlag == (int)BuildingEventFlag.None)
            {
                Singleton<LocalDataManager>.I.AddNewBuildingList(building.id, building.id.ToString());
            }
        }

        foreach (var bus in Singleton<CasinoApp>.I.buses)
        {
            if (bus.requiredUserLevel == 1 && bus.saleType == SaleType.Shop)
            {
                Singleton<LocalDataManager>.I.AddNewBusList(bus.id, bus.id.ToString());
            }
        }

        foreach (var planeFerry in Singleton<ServerDataManager>.I.planeFerries)
        {
            if (planeFerry.requiredUserLevel == 1)
            {
                Singleton<LocalDataManager>.I.AddNewPlaneFerryList(planeFerry.id, planeFerry.id.ToString());
            }
        }
        Singleton<LocalDataManager>.I.CreateAreaOpenItemGetFocusFlag();
        Singleton<LocalDataManager>.I.CreateFerryAutoCameraFlag();
        Singleton<LocalDataManager>.I.CreateCarAutoCameraFlag();
        Singleton<LocalDataManager>.I.CreateRivalCompleteFlag();
        Singleton<LocalDataManager>.I.CreateRivalReturnFlag();
        Singleton<LocalDataManager>.I.CreateUminekoParam();
        Singleton<LocalDataManager>.I.CreateVipTalkFirstClear();
    }
    /// <summary>
    /// Static callback handed to SwitchController; it receives the controller being switched to,
    /// casts it to the slot controller and starts its spin tutorial.
    /// </summary>
    static void SwitchdTutorialSlot(ControllerAbstruct controller)
    {
        var slot = controller as OnlineSlot2Controller;

        slot.PlaySpinTutorial();
    }

    /// <summary>
    /// Fades the popup backdrop in at one alpha unit per second while the popup is open and out at
    /// the same rate otherwise, clamping at the cap and at zero. At 60 frames per second each frame
    /// adds about 0.0167, so the cap is reached in about 0.39 seconds.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if(m_state == State.NamePopup && m_transPanelPopup.gameObject.activeSelf)
        {
            m_popupBg.alpha += Time.deltaTime;
            if (m_popupBg.alpha >= 0.3921569f)
            {
                m_popupBg.alpha = 0.3921569f;
            }
        }
        else
        {
            // Returning early once fully transparent avoids touching the sprite every frame when
            // no popup is involved.
            if (m_popupBg.alpha == 0f)
            {
                return;
            }

            m_popupBg.alpha -= Time.deltaTime;
            if (m_popupBg.alpha <= 0f)
            {
                m_popupBg.alpha = 0f;
            }
        }
    }

    /// <summary>
    /// A non-empty name hides the touch hint, and a name shorter than two characters keeps the mask
    /// over the button. Example: "a" hides the hint but keeps the mask; "ab" hides both.
    /// </summary>
    void CheckNameLength()
    {
        int length = uiTextName.Length;

        if (length > 0)
        {
            m_transNameTouchText.gameObject.SetActive(false);
        }
        else
        {
            m_transNameTouchText.gameObject.SetActive(true);
        }

        if (length < 2)
        {
            m_transBtnMask.gameObject.SetActive(true);
        }
        else
        {
            m_transBtnMask.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Names longer than eight trimmed characters are cut to their first eight, written into both
    /// the input's default text and its value; "abcdefghij" becomes "abcdefgh", and eight or fewer
    /// are left alone.
    /// </summary>
    void TrimingText()
    {
        int length = uiTextName.Length;

        if (length > 8)
        {
            var text = uiTextName.Substring(0, 8);

            m_uiInput.defaultText = text;
            m_uiInput.value = text;
        }
    }

    /// <summary>
    /// Public entry points that re-run the length check after the name changes; OnSubmit also trims
    /// to eight characters first, so the check sees the shortened name.
    /// </summary>
    public void OnChange()
    {
        CheckNameLength();
    }

    public void OnSubmit()
    {
        TrimingText();

        CheckNameLength();
    }
    #endregion event handle
}
