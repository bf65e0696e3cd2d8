/*
 * Runs the settings screen. Show reads BGM, sound-effect, vibration and start-scene values from
 * LocalDataManager and stopper and family-safe flags from the server's UserSetting, sets each
 * toggle on SettingPopup, and caches each value as a "column,state" string. HandleTouchEvent
 * raycasts through ButtonManager on press and, on release, passes the hit button to
 * UpdateSettingButton. That method compares the request with the cached string and then updates
 * the popup, local storage or the server. Turning family safe on or off opens a password popup
 * whose OK and Cancel take all touches, and SendFamilySafeStatus posts the password and rewrites
 * the cache from the server reply. A lazily created account view takes every touch while it is
 * open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingView : MonoBehaviour
{
    const int ON_STATE = 1;
    const int OFF_STATE = 0;

    /// <summary>
    /// Raised inside Hide's reverse-animation callback, after the animation ends and before the
    /// popup and this object are deactivated.
    /// </summary>
    public event System.Action OnClosed;

	/// <summary>
	/// Set by Init and used for every ButtonManager raycast; it is also passed to the account view
	/// when that view is created, so Init must run before any touch handling.
	/// </summary>
	Camera m_Camera;

    /// <summary>
    /// Switched on and off together by EnableNGUICollider, which blocks the main screen while an
    /// error popup or a family-safe request is pending.
    /// </summary>
    [SerializeField] List<BoxCollider> m_NGUIColliders;


    public enum BgmState
    {
        Check1 = 0,
        Check2 = 1,
        Check3 = 2
    }
    /// <summary>
    /// The column index given to SettingPopup.checkboxControlle for the BGM checkbox row.
    /// </summary>
    public enum CheckBoxColumns
    {
        Bgm = 0,
    }

    /// <summary>
    /// Column indexes passed to SettingPopup's onControlle and offControlle; they also form the
    /// first field of each cached state string.
    /// </summary>
    public enum OnOffColumns
    {
        SoundEffect = 0,
        UseStopper = 1,
        FamilySafe = 2,
        onOffBgm = 3,
        NoticeVib = 4,
        StartScene = 5,
    }

    public enum BgmOnOffState
    {
        Off = 0,
        On = 1
    }
    public enum SoundEffectState
    {
        Off = 0,
        On = 1
    }
    public enum UseStopperState
    {
        Off = 0,
        On = 1
    }
    public enum FamilySafeState
    {
        Off = 0,
        On = 1
    }
    public enum NoticeVibState
    {
        Off = 0,
        On = 1
    }
    public enum StartSceneState
    {
        Resort = 0,
        Casino = 1
    }

	/// <summary>
	/// Cached setting strings in the form "column,state". For example, family safe on is "2,1".
	/// Readers split on ',' and parse field 1; only SendFamilySafeStatus also reads field 0. Show
	/// fills them, and they must be set before any toggle button is handled, because Split on a
	/// null string would throw.
	/// </summary>
	string m_ActiveOnOffBgmState;
	string m_ActiveSoundEffectState;
    string m_ActiveNoticeVibState;
    string m_ActiveUseStopperState;
    string m_ActiveFamilySafeState;
    string m_ActiveStartSceneState;

	[SerializeField]
	SettingPopup m_SettingPopup;

	/// <summary>
	/// Set true by Show and false at once by Hide, even though the objects stay visible until the
	/// close animation ends.
	/// </summary>
	bool m_IsOpen;

    /// <summary>
    /// Container of the password popup. While it is active, HandleTouchEvent routes touches only to
    /// its OK and Cancel buttons.
    /// </summary>
    [SerializeField]
    GameObject m_objInputPopup;
    /// <summary>
    /// Layer shown for turning family safe on; it has two fields that must match.
    /// </summary>
    [SerializeField]
    GameObject m_objInputPopupPassward;
    /// <summary>
    /// Layer shown for turning family safe off; it has a single field.
    /// </summary>
    [SerializeField]
    GameObject m_objInputPopupConfirm;

    [SerializeField]
    UIInput m_uiInputPopup;
    [SerializeField]
    UILabel m_uiTextNameInputPopup;
    [SerializeField]
    GameObject m_objTextNameMask;

    [SerializeField]
    UIInput m_uiInputConfPopup;
    [SerializeField]
    UILabel m_uiTextNameInputConfPopup;
    [SerializeField]
    GameObject m_objTextNameConfMask;

    [SerializeField]
    UIInput m_uiInputResetPopup;
    [SerializeField]
    UILabel m_uiTextNameInputResetPopup;
    [SerializeField]
    GameObject m_objTextNameResetMask;

    /// <summary>
    /// Hidden again every time Show runs.
    /// </summary>
    [SerializeField]
    Button m_debugButton;

    /// <summary>
    /// Shown over the start-scene buttons when the user's level is below the level the server
    /// requires.
    /// </summary>
    [SerializeField]
    Transform m_startSceneMask;

    [SerializeField]
    GameObject m_casinoButton;

    [SerializeField]
    GameObject m_resortButton;

    [SerializeField]
    UILabel m_startSceneLevelLabel;

    [SerializeField]
    GameObject m_startScene;


    /// <summary>
    /// Stored by Show and used only by PlayBgmAction; it may be null.
    /// </summary>
    MenuViewListener m_fromController;
    
    public bool IsOpen()
    {
        return m_IsOpen;
    }

    /// <summary>
    /// Loads the prefab through Util.GetResourceObject and runs Init, so the returned view keeps
    /// its popup and input layers inactive until Show is called.
    /// </summary>
    public static SettingView CreateSettingView(Camera camera)
	{
		SettingView view = null;
		Util.GetResourceObject(ref view, "Prefabs/View/Common/SettingView");
        view.Init(camera);
		return view;
	}

	public void Init(Camera camera)
	{
		m_Camera = camera;
		transform.localPosition = CustomViewPosition.SettingViewPosition;
		m_SettingPopup.Init();
		m_SettingPopup.gameObject.SetActive(false);
    	m_IsOpen = false;
		// Re-sorts NGUI's camera list with UICamera.CompareFunc after this view is placed.
		UICamera.list.Sort (UICamera.CompareFunc);

        m_objInputPopup.SetActive(false);
        m_objInputPopupPassward.SetActive(false);
        m_objInputPopupConfirm.SetActive(false);

        // The start-scene row appears only when the server flag is set. Example: at user level 9
        // with a required level of 10, isEnable is false, so the mask is shown, both buttons lose
        // their colliders and the label reads "10".
        bool startSceneShow = Singleton<ServerDataManager>.I.settingStartSceneShow;
        m_startScene.SetActive(startSceneShow);

        if (startSceneShow) {
            bool isEnable = Singleton<ServerDataManager>.I.user.level >= Singleton<ServerDataManager>.I.settingStartSceneLevel;

            m_startSceneMask.gameObject.SetActive(!isEnable);
            m_casinoButton.collider.enabled = isEnable;
            m_resortButton.collider.enabled = isEnable;
            m_startSceneLevelLabel.text = Singleton<ServerDataManager>.I.settingStartSceneLevel.ToString();
        }
	}


    /// <summary>
    /// Reapplies every stored value on each open, so the toggles always reflect the current
    /// settings rather than what was shown the last time.
    /// </summary>
    public void Show(MenuViewListener fromController)
    {
        m_fromController = fromController;

        gameObject.SetActive(true);
        m_SettingPopup.Show();
        m_SettingPopup.gameObject.SetActive(true);

        Util.PlayAnimation(animation);
        m_IsOpen = true;

        m_debugButton.gameObject.SetActive(false);

        m_SettingPopup.checkboxControlle((int)CheckBoxColumns.Bgm, Singleton<LocalDataManager>.I.CheckLocalSettingBgm());

        // Any stored value other than On is shown and cached as Off.
        if (Singleton<LocalDataManager>.I.CheckLocalSettingOnOffBgm() == (int)BgmOnOffState.On)
        {
            m_ActiveOnOffBgmState = ((int)OnOffColumns.onOffBgm).ToString() + ',' + ((int)BgmOnOffState.On).ToString();
            m_SettingPopup.onControlle((int)OnOffColumns.onOffBgm, (int)BgmOnOffState.On);
        }
        else
        {
            m_ActiveOnOffBgmState = ((int)OnOffColumns.onOffBgm).ToString() + ',' + ((int)BgmOnOffState.Off).ToString();
             m_SettingPopup.offControlle((int)OnOffColumns.onOffBgm, (int)BgmOnOffState.Off);
        }
    
        if (Singleton<LocalDataManager>.I.CheckLocalSettingSoundEffect() == (int)SoundEffectState.On)
        {
          m_ActiveSoundEffectState = ((int)OnOffColumns.SoundEffect).ToString() + ',' + ((int)SoundEffectState.On).ToString(); 
            m_SettingPopup.onControlle((int)OnOffColumns.SoundEffect, (int)SoundEffectState.On);
        }
        else
        {
            m_ActiveSoundEffectState = ((int)OnOffColumns.SoundEffect).ToString() + ',' + ((int)SoundEffectState.Off).ToString();
            m_SettingPopup.offControlle((int)OnOffColumns.SoundEffect, (int)SoundEffectState.Off);
        }

        if (Singleton<LocalDataManager>.I.CheckLocalSettingNoticeVib() == (int)NoticeVibState.On)
        {
          m_ActiveNoticeVibState = ((int)OnOffColumns.NoticeVib).ToString() + ',' + ((int)NoticeVibState.On).ToString(); 
            m_SettingPopup.onControlle((int)OnOffColumns.NoticeVib, (int)NoticeVibState.On);
        }
        else
        {
            m_ActiveNoticeVibState = ((int)OnOffColumns.NoticeVib).ToString() + ',' + ((int)NoticeVibState.Off).ToString();
            m_SettingPopup.offControlle((int)OnOffColumns.NoticeVib, (int)NoticeVibState.Off);
        }

        // Any stored value other than Casino is treated as Resort.
        if (Singleton<LocalDataManager>.I.CheckLocalSettingStartScene() == (int)StartSceneState.Casino)
        {
            m_ActiveStartSceneState = ((int)OnOffColumns.StartScene).ToString() + ',' + ((int)StartSceneState.Casino).ToString(); 
            m_SettingPopup.casinoControlle((int)StartSceneState.Casino);
        }
        else
        {
            m_ActiveStartSceneState = ((int)OnOffColumns.StartScene).ToString() + ',' + ((int)StartSceneState.Resort).ToString();
            m_SettingPopup.resortControlle((int)StartSceneState.Resort);
        }

        // The stopper and family-safe cache strings take the raw server flag. A flag other than 0
        // or 1 is cached as it is, while the popup shows Off.
        UserSetting userSetting = Singleton<ServerDataManager>.I.userSetting;
        m_ActiveUseStopperState = ((int)OnOffColumns.UseStopper).ToString() + ',' + userSetting.useStopperFlag.ToString();
        if (userSetting.useStopperFlag == (int)UseStopperState.On)
        {
            m_SettingPopup.onControlle((int)OnOffColumns.UseStopper, (int)UseStopperState.On);
        }
        else
        {
            m_SettingPopup.offControlle((int)OnOffColumns.UseStopper, (int)UseStopperState.Off);
        }

        m_ActiveFamilySafeState = ((int)OnOffColumns.FamilySafe).ToString() + ',' + userSetting.familySafeFlag.ToString();
        if (userSetting.familySafeFlag == (int)FamilySafeState.On)
        {
            m_SettingPopup.onControlle((int)OnOffColumns.FamilySafe, (int)FamilySafeState.On);
        }
        else
        {
            m_SettingPopup.offControlle((int)OnOffColumns.FamilySafe, (int)FamilySafeState.Off);
        }
    }

    /// <summary>
    /// Starts the reverse animation and clears m_IsOpen at once. The objects stay active until the
    /// animation callback deactivates them.
    /// </summary>
    public void Hide()
    {
        Util.PlayBackAnimation(animation, () =>
        {
            if (OnClosed != null)
            {
                OnClosed();
            }

			m_SettingPopup.gameObject.SetActive(false);
            gameObject.SetActive(false);
        });

        m_IsOpen = false;
    }

	/// <summary>
	/// Same as HandleTouchEvent but discards its result, which suits callers that need a void
	/// method.
	/// </summary>
	public void TouchHandleEvent()
	{
		HandleTouchEvent();
	}

	/// <summary>
	/// Touches go first to an open account view, then to the visible password popup, then to the
	/// main buttons. The method returns true only when a press hit a button or a release was
	/// handled by UpdateSettingButton; both earlier routes always return false.
	/// </summary>
	public bool HandleTouchEvent()
    {

        if (IsOpenCreateAccountView())
        {
            createAccountView.TouchHandleEvent();
            return false;
        }
        

        if (m_objInputPopup.activeSelf)
        {
            // The press raycast stores the hit in ButtonManager.hitButton, and the release branch
            // below reads it back. A hit here returns early so no other button reacts in the same
            // frame.
            if (Input.GetMouseButtonDown(0))
            {
                Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_Camera);
                Button button = Singleton<ButtonManager>.I.hitButton;
                if (button != null)
                {
                    // 何か押すと他は押せないようにする
                    return false;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                Button button = Singleton<ButtonManager>.I.hitButton;
                if (button != null)
                {
                    // Only the part of the name before the first '_' is matched, so a name such as
                    // "BtnOK_2" is treated as BtnOK.
                    string[] buttonList = button.btnName.Split('_');
                
                    switch (buttonList[0])
                    {
                        case "BtnOK":
                            // The "on" layer requires both trimmed fields to be non-empty and
                            // equal. On a mismatch, an error popup is shown and the main colliders
                            // stay disabled until it closes.
                            if (m_objInputPopupPassward.activeSelf)
                            {
                                if (InputLabelValidate(m_uiInputPopup.value.Trim(), m_uiInputConfPopup.value.Trim()))
                                {
                                    SendFamilySafeStatus( m_uiInputPopup.value.Trim() );
                                }
                                else
                                {
                                    this.EnableNGUICollider(false);
                                    Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SETTING_FAMILYSAFE_PASSWORD_NO_MATCH"), delegate()
                                    {
                                        this.EnableNGUICollider(true);
                                    });
                                }
                            }
                            else if (m_objInputPopupConfirm.activeSelf)
                            {
                                // The "off" layer sends its single trimmed field.
                                SendFamilySafeStatus( m_uiInputResetPopup.value.Trim() );
                            }
                            break;
                        case "BtnCancel":
                            // safeOn and safeOff already set the cache to the requested state, so
                            // Cancel flips it back; for example, "2,1" becomes "2,0". The toggle
                            // itself needs no reset because those cases never moved it.
                            string[] states = m_ActiveFamilySafeState.Split(',');                  // family safe on => on,off => on  family safe off => off,on => off
                            int state = System.Convert.ToInt32(states[1]);
                            if ( state == (int)FamilySafeState.On ) m_ActiveFamilySafeState = ((int)OnOffColumns.FamilySafe).ToString() + ',' + ((int)FamilySafeState.Off).ToString();
                            if ( state == (int)FamilySafeState.Off ) m_ActiveFamilySafeState = ((int)OnOffColumns.FamilySafe).ToString() + ',' + ((int)FamilySafeState.On).ToString();
                            StartCoroutine( this.CloseInputPopup() );
                            break;
                        default:
                            break;
                    }
                }
            }
            
            // Returns false whenever the popup is visible, whatever was pressed.
            return false;
        }

        
		bool ret = false;

		if (Input.GetMouseButtonDown (0)) 
		{
			// A press over any button sets ret to true. A release with no hit button leaves ret as
			// the press check left it.
			if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_Camera) != null)
            {
				ret = true;
            }
		}

		if (Input.GetMouseButtonUp (0)) 
		{
            Button button = Singleton<ButtonManager>.I.hitButton;

            if (button == null) 
			{
			} 
			else 
			{
			ret = UpdateSettingButton(button);
			}
		}

		return ret;
	}

	/// <summary>
	/// Variant for touch-state callers: the press raycast only primes hitButton, and the result
	/// comes only from the release.
	/// </summary>
	public bool HandleTouchEventFromTouchState()
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_Camera) != null)
            {
            }
		}

		if (Input.GetMouseButtonUp (0)) 
		{
			Button button = Singleton<ButtonManager>.I.hitButton;

			if (button != null)
			{
				return UpdateSettingButton(button);
			}
		}

		return false;
	}

    /// <summary>
    /// Each toggle case parses the cached state first. If the toggle is already in the requested
    /// state, it returns true with no side effects; otherwise it updates the cache, the popup and
    /// storage. Any name that has no case returns false.
    /// </summary>
    private bool UpdateSettingButton(Button button) {
		switch (button.btnName)
        {
        case "BtnClose":
			Hide();
            return true;

        case "BtnBackTitle":
			// Back-to-title and clear-cache act only after the yes button is chosen. Clear-cache
			// passes "clearCache" = true to the Setup controller.
			Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("BACK_TITLE"), false, () => {
				Singleton<CasinoApp>.I.SwitchController(ControllerName.Title, null);
			});
            return true;
        case "BtnCache":
			Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("TITLE_CLEAR_CACHE_POPUP"), false, () => {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add ("clearCache", true);
				Singleton<CasinoApp>.I.SwitchController(ControllerName.Setup, dic);
			});
            return true;

        // Stores On locally before asking the listener to restart the BGM.
        case "bgmOn":
            string[] bgmOnOffStates = m_ActiveOnOffBgmState.Split(',');
            int bgmOnOffState = System.Convert.ToInt32(bgmOnOffStates[1]);
            if ( bgmOnOffState == (int)BgmOnOffState.On )return true;
            m_ActiveOnOffBgmState = ((int)OnOffColumns.onOffBgm).ToString() + ',' + ((int)BgmOnOffState.On).ToString();
            m_SettingPopup.onControlle((int)OnOffColumns.onOffBgm, (int)BgmOnOffState.On);
            Singleton<LocalDataManager>.I.SetLocalSettingOnOffBgm((int)BgmOnOffState.On);
                PlayBgmAction();

            return true;
        case "bgmOff":
            bgmOnOffStates = m_ActiveOnOffBgmState.Split(',');
            bgmOnOffState = System.Convert.ToInt32(bgmOnOffStates[1]);
            if (bgmOnOffState == (int)BgmOnOffState.Off) return true;
            m_ActiveOnOffBgmState = ((int)OnOffColumns.onOffBgm).ToString() + ',' + ((int)BgmOnOffState.Off).ToString();
            m_SettingPopup.offControlle((int)OnOffColumns.onOffBgm, (int)BgmOnOffState.Off);
            Singleton<LocalDataManager>.I.SetLocalSettingOnOffBgm((int)BgmOnOffState.Off);
            Singleton<SoundManager>.I.StopBgm(0);
            return true;

        case "soundOn":
            string[] onOffStates = m_ActiveSoundEffectState.Split(',');
            int onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)SoundEffectState.On )return true;
            m_ActiveSoundEffectState = ((int)OnOffColumns.SoundEffect).ToString() + ',' + ((int)SoundEffectState.On).ToString();
            m_SettingPopup.onControlle((int)OnOffColumns.SoundEffect, (int)SoundEffectState.On);
            Singleton<LocalDataManager>.I.SetLocalSettingSoundEffect( (int)SoundEffectState.On );
            Singleton<SoundManager>.I.PlaySound( 1 );

            return true;
        case "soundOff":
            onOffStates = m_ActiveSoundEffectState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)SoundEffectState.Off ) return true;
            m_ActiveSoundEffectState = ((int)OnOffColumns.SoundEffect).ToString() + ',' + ((int)SoundEffectState.Off).ToString();
            m_SettingPopup.offControlle((int)OnOffColumns.SoundEffect, (int)SoundEffectState.Off);
            Singleton<LocalDataManager>.I.SetLocalSettingSoundEffect( (int)SoundEffectState.Off );

            return true;

        case "noticeVibOn":
            onOffStates = m_ActiveNoticeVibState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)NoticeVibState.On )return true;
            m_ActiveNoticeVibState = ((int)OnOffColumns.NoticeVib).ToString() + ',' + ((int)NoticeVibState.On).ToString();
            m_SettingPopup.onControlle((int)OnOffColumns.NoticeVib, (int)NoticeVibState.On);
            Singleton<LocalDataManager>.I.SetLocalSettingNoticeVib( (int)NoticeVibState.On );
            Singleton<SoundManager>.I.PlaySound( 1 );

            return true;
        case "noticeVibOff":
            onOffStates = m_ActiveNoticeVibState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)NoticeVibState.Off ) return true;
            m_ActiveNoticeVibState = ((int)OnOffColumns.NoticeVib).ToString() + ',' + ((int)NoticeVibState.Off).ToString();
            m_SettingPopup.offControlle((int)OnOffColumns.NoticeVib, (int)NoticeVibState.Off);
            Singleton<LocalDataManager>.I.SetLocalSettingNoticeVib( (int)NoticeVibState.Off );

            return true;

        // The toggle and the cache change before the server replies. SendUseStopperStatus only
        // shows a message and reloads settings from the reply.
        case "stopperOn":
            onOffStates = m_ActiveUseStopperState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)UseStopperState.On )return true;
            m_ActiveUseStopperState = ((int)OnOffColumns.UseStopper).ToString() + ',' + ((int)UseStopperState.On).ToString();
            m_SettingPopup.onControlle((int)OnOffColumns.UseStopper, (int)UseStopperState.On);

            SendUseStopperStatus( (int)UseStopperState.On );

            return true;
        case "stopperOff":
            onOffStates = m_ActiveUseStopperState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)UseStopperState.Off ) return true;
            m_ActiveUseStopperState = ((int)OnOffColumns.UseStopper).ToString() + ',' + ((int)UseStopperState.Off).ToString();
            m_SettingPopup.offControlle((int)OnOffColumns.UseStopper, (int)UseStopperState.Off);

            SendUseStopperStatus( (int)UseStopperState.Off );

            return true;

        // Only the cache changes here. The toggle moves after the server confirms in
        // SendFamilySafeStatus, and Cancel flips the cache back.
        case "safeOn":
            onOffStates = m_ActiveFamilySafeState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if (onOffState == (int)FamilySafeState.On) return true;
            m_ActiveFamilySafeState = ((int)OnOffColumns.FamilySafe).ToString() + ',' + ((int)FamilySafeState.On).ToString();
            StartCoroutine(this.OpenInputPopup(m_objInputPopupPassward)); 

            return true;
        case "safeOff":
            onOffStates = m_ActiveFamilySafeState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if (onOffState == (int)FamilySafeState.Off) return true;
            m_ActiveFamilySafeState = ((int)OnOffColumns.FamilySafe).ToString() + ',' + ((int)FamilySafeState.Off).ToString();
            StartCoroutine(this.OpenInputPopup(m_objInputPopupConfirm)); 

            return true;

        // Saved locally at once. The popup then shows a text supplied by the server.
        case "startCasino":
            onOffStates = m_ActiveStartSceneState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)StartSceneState.Casino )return true;
            m_ActiveStartSceneState = ((int)OnOffColumns.StartScene).ToString() + ',' + ((int)StartSceneState.Casino).ToString();
            m_SettingPopup.casinoControlle((int)StartSceneState.Casino);
            Singleton<LocalDataManager>.I.SetLocalSettingStartScene( (int)StartSceneState.Casino );

            Singleton<CommonUIManager>.I.ShowPopup(Singleton<ServerDataManager>.I.sesttingStartSceneCasinoText, null);

            return true;
        case "startResort":
            onOffStates = m_ActiveStartSceneState.Split(',');
            onOffState = System.Convert.ToInt32(onOffStates[1]);
            if ( onOffState == (int)StartSceneState.Resort ) return true;
            m_ActiveStartSceneState = ((int)OnOffColumns.StartScene).ToString() + ',' + ((int)StartSceneState.Resort).ToString();
            m_SettingPopup.resortControlle((int)StartSceneState.Resort);
            Singleton<LocalDataManager>.I.SetLocalSettingStartScene( (int)StartSceneState.Resort );

            Singleton<CommonUIManager>.I.ShowPopup(Singleton<ServerDataManager>.I.sesttingStartSceneResortText, null);

            return true;

        case "BtnAccount":
            this.OpenCreateAccount();
            return true;

        // Switches to the Debug controller and destroys this view one second later.
        case "Debug":
            Singleton<CasinoApp>.I.SwitchController(ControllerName.Debug);
            Destroy(gameObject, 1.0f);
            return true;

        default:
            return false;
        }
    }

    /// <summary>
    /// Guarded because Show may have been given a null listener.
    /// </summary>
    private void PlayBgmAction()
    {
        if (m_fromController != null)
        {
            m_fromController.PlayBgm();
        }
    }

	private CreateAccountView m_createAccountView = null;
	/// <summary>
	/// Created on first access under this transform at Vector3.back * 100 and initialized with the
	/// stored camera. Later reads return the same instance until DestroyCreateAccountView runs.
	/// </summary>
	public CreateAccountView createAccountView
	{
		get
		{
			if (m_createAccountView != null)
			{
				return m_createAccountView;
			}
			else
			{
				Util.GetResourceObject(ref m_createAccountView, "prefabs/View/Common/CreateAccount", transform, Vector3.back * 100);
				m_createAccountView.Init (m_Camera);
				return m_createAccountView;
			}
		}
	}
	/// <summary>
	/// After this call, IsOpenCreateAccountView returns false and the next property read creates a
	/// new view.
	/// </summary>
	protected void DestroyCreateAccountView()
	{
		Util.DestroyResourceObject(ref m_createAccountView);
	}

	/// <summary>
	/// Reads the field rather than the property, so checking never creates the view.
	/// </summary>
	public bool IsOpenCreateAccountView()
	{
	    if (m_createAccountView == null) 
		{ 
			return false; 
		}
	    return m_createAccountView.isOpen;
	}


	public void OpenCreateAccount()
	{
		createAccountView.Show (null);
	}

    /// <summary>
    /// Posts the status. Its callback shows the on or off message and, when the reply has
    /// "setting", reloads UserSetting from it. The on message is formatted with the fixed number
    /// 50000 through Util.FormatNumber.
    /// </summary>
    public void SendUseStopperStatus(int status)
    {
        Singleton<NetworkManager>.I.Post("/ajax/setting/usestopper", new string[] {
            "status", status.ToString()
        }, null, (Dictionary<string, object> dic) =>
        {

        if (status == (int)UseStopperState.On)
        {
            Singleton<CommonUIManager>.I.ShowPopup(string.Format(Util.GetString("SETTING_USESTOPPER_ON"), Util.FormatNumber(50000L)), null);
        }
        if (status == (int)UseStopperState.Off)
        {
            Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SETTING_USESTOPPER_OFF"), null);
        }
        // for response data.
        if (dic.ContainsKey("setting"))
        {
            Singleton<ServerDataManager>.I.ParseUserSetting(dic);
        }

    });
    }

    /// <summary>
    /// The requested state and column come from the cache that safeOn or safeOff set. Main
    /// colliders are disabled until a reply arrives. If isSuccess is true, the server flag picks
    /// the toggle side and message, the cache is rewritten from that flag and the popup closes. If
    /// it is false, a wrong-password popup appears and the input popup stays open. The error
    /// callback only re-enables colliders.
    /// </summary>
    public void SendFamilySafeStatus(string password)
    {
        string[] states = m_ActiveFamilySafeState.Split(',');                  // family safe on => on,off   family safe off => off,on
        int columnId = System.Convert.ToInt32(states[0]);
        int state = System.Convert.ToInt32(states[1]);

        EnableNGUICollider(false);

        Singleton<NetworkManager>.I.Post("/ajax/setting/familysafe", new string[] {
            "status", state.ToString(),
            "password", password // InputPopup
        }, null, (Dictionary<string, object> dic) =>
        {
            // for response data.
            if (dic.ContainsKey("setting"))
            {
                Singleton<ServerDataManager>.I.ParseUserSetting(dic);
            }

            // Read after ParseUserSetting, so it reflects this reply whenever the reply carried
            // "setting".
            UserSetting userSetting = Singleton<ServerDataManager>.I.userSetting;
            if (dic.ContainsKey("isSuccess"))
            {
                // show message and request close..
                bool issuccess = System.Convert.ToBoolean(dic["isSuccess"]);
                if (issuccess)
                {
                    if (userSetting.familySafeFlag == (int)FamilySafeState.On)
                    {
                        Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SETTING_FAMILYSAFE_ON_PASSWORD"), delegate()
                        {
                            this.EnableNGUICollider(true);
                        });


                        m_SettingPopup.onControlle(columnId, (int)userSetting.familySafeFlag);
                    }
                    if (userSetting.familySafeFlag == (int)FamilySafeState.Off)
                    {
                        Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SETTING_FAMILYSAFE_OFF_PASSWORD"), delegate()
                        {
                            this.EnableNGUICollider(true);
                        });

                        m_SettingPopup.offControlle(columnId, (int)userSetting.familySafeFlag);
                    }

                    m_ActiveFamilySafeState = ((int)OnOffColumns.FamilySafe).ToString() + ',' + userSetting.familySafeFlag.ToString();

                    StartCoroutine( this.CloseInputPopup() );
                }
                else
                {
                    Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SETTING_FAMILYSAFE_PASSWORD_WRONG"), delegate()
                    {
                        this.EnableNGUICollider(true);
                    });
                }
            }

        }, delegate(string message, Dictionary<string, object> dic) { 
            this.EnableNGUICollider(true);

        });
    }

    /// <summary>
    /// Uses ordinal, case-sensitive equality. For example, "abc" and "abc" pass, "abc" and "ABC"
    /// fail, and two empty strings fail.
    /// </summary>
    private bool InputLabelValidate( string firstLabel, string secondLabel )
    {
        if (firstLabel.Length == 0) return false;
        if (secondLabel.Length == 0) return false;
        if (firstLabel != secondLabel) return false;

        return true;
    }

    /// <summary>
    /// Grows the popup from scale zero over 0.3 seconds with the chosen layer active. Input
    /// colliders stay off during the tween and are re-enabled afterwards. The activeSelf checks
    /// select the right fields because CloseInputPopup deactivates both layers, leaving only the
    /// requested one active.
    /// </summary>
    private IEnumerator OpenInputPopup( GameObject layerObj )
    {
        m_objInputPopup.transform.localScale = Vector3.zero;
        m_objInputPopup.SetActive(true);

        layerObj.SetActive(true);
        // Main colliders are enabled here, which undoes any block left by an earlier request.
        EnableNGUICollider(true);

        if (m_objInputPopupPassward.activeSelf)
        {
            m_uiTextNameInputPopup.text = m_uiInputPopup.defaultText;
            m_objTextNameMask.SetActive(m_uiTextNameInputPopup.text.Trim().Length == 0);
            m_uiInputPopup.transform.GetComponent<BoxCollider>().enabled = false;

            m_uiTextNameInputConfPopup.text = m_uiInputConfPopup.defaultText;
            m_objTextNameConfMask.SetActive(m_uiTextNameInputConfPopup.text.Trim().Length == 0);
            m_uiInputConfPopup.transform.GetComponent<BoxCollider>().enabled = false;
        }

        if (m_objInputPopupConfirm.activeSelf)
        {
            m_uiTextNameInputResetPopup.text = m_uiInputResetPopup.defaultText;
            m_objTextNameResetMask.SetActive(m_uiTextNameInputResetPopup.text.Trim().Length == 0);
            m_uiInputResetPopup.transform.GetComponent<BoxCollider>().enabled = false;
        }

        iTween.ScaleTo(m_objInputPopup, iTween.Hash("scale",  Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        
        yield return new WaitForSeconds(0.3f);

        if (m_objInputPopupPassward.activeSelf)
        {
            m_uiInputPopup.transform.GetComponent<BoxCollider>().enabled = true;
            m_uiInputConfPopup.transform.GetComponent<BoxCollider>().enabled = true;
        }

        if (m_objInputPopupConfirm.activeSelf)
        {
            m_uiInputResetPopup.transform.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Turns off the input colliders, shrinks the popup over 0.3 seconds, and only then clears all
    /// three values and deactivates the container and both layers, so the next open starts empty.
    /// </summary>
    private IEnumerator CloseInputPopup()
    {
        m_uiInputPopup.transform.GetComponent<BoxCollider>().enabled = false;
        m_uiInputConfPopup.transform.GetComponent<BoxCollider>().enabled = false;
        m_uiInputResetPopup.transform.GetComponent<BoxCollider>().enabled = false;
        

        iTween.ScaleTo(m_objInputPopup, iTween.Hash("scale",  Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.3f);

        m_uiInputPopup.value = string.Empty;
        m_uiInputConfPopup.value = string.Empty;
        m_uiInputResetPopup.value = string.Empty;

        m_objInputPopup.SetActive(false);
        m_objInputPopupPassward.SetActive(false);
        m_objInputPopupConfirm.SetActive(false);


    }

    /// <summary>
    /// These handlers keep each placeholder mask visible only while its label text is blank after
    /// trimming.
    /// </summary>
    public void OnChangeInputPassword()
    {
        m_objTextNameMask.SetActive(m_uiTextNameInputPopup.text.Trim().Length == 0);
    }

    public void OnSubmitInputPassword()
    {
        m_objTextNameMask.SetActive(m_uiTextNameInputPopup.text.Trim().Length == 0);
    }
    public void OnChangeInputConf()
    {
        m_objTextNameConfMask.SetActive(m_uiTextNameInputConfPopup.text.Trim().Length == 0);
    }

    public void OnSubmitInputConf()
    {
        m_objTextNameConfMask.SetActive(m_uiTextNameInputConfPopup.text.Trim().Length == 0);
    }

    public void OnChangeInputReset()
    {
        m_objTextNameResetMask.SetActive(m_uiTextNameInputResetPopup.text.Trim().Length == 0);
    }

    public void OnSubmitInputReset()
    {
        m_objTextNameResetMask.SetActive(m_uiTextNameInputResetPopup.text.Trim().Length == 0);
    }

    /// <summary>
    /// Changes only the colliders whose state differs, which gives the same result as setting every
    /// collider.
    /// </summary>
    private void EnableNGUICollider( bool able )
    {
        if (able)  // on
        {
            foreach (BoxCollider co in m_NGUIColliders)
            {
                if ( co.enabled == false ) co.enabled = true;
            }
        }
        else
        {
            foreach (BoxCollider co in m_NGUIColliders)
            {
                if (co.enabled == true) co.enabled = false;
            }
        }
    }
}
