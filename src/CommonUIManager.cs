/*
 * Runs one shared modal popup. Each Show method sets button labels, picks which of the OK, Cancel
 * and Gold buttons are visible, stores the callbacks and plays the open animation. While the popup
 * root is active, HandleTouchEvent routes input to PopupHandleTouchEvent, which raycasts on press,
 * acts on the hit button's name on release and treats Escape as cancel. Hide plays the animation
 * backwards and then deactivates the root, unless another popup was shown in the meantime. Only
 * one set of callbacks is held, so a new popup replaces the previous one's handlers.
 */
using System;
using System.Collections;
using UnityEngine;

public class CommonUIManager : Singleton<CommonUIManager>
{
    public event Action OnOpening;

    public void SetMessageColor(Color32 color)
    {
        m_Message.color = color;
    }

    private enum PopupType
    {
        OK,
        YesNo,
        Gold,
        NoButton,
    };

    /// <summary>
    /// Restored by HideCoroutine after each close, undoing any SetMessageColor.
    /// </summary>
    readonly Color32 defaultColor = new Color32(100, 50, 30, 255);

    PopupType m_type;

    [SerializeField]
    GameObject m_popupRoot;

    [SerializeField]
    Camera m_UiCamera;

    [SerializeField]
    UILabel m_Message;

    [SerializeField]
    GameObject m_BtnClose;

    [SerializeField]
    GameObject m_BtnOk;
    [SerializeField]
    UILabel m_BtnOkText;

    [SerializeField]
    GameObject m_BtnCancel;
    [SerializeField]
    UILabel m_BtnCancelText;

    [SerializeField]
    GameObject m_BtnGold;
    [SerializeField]
    UILabel m_BtnGoldText;

    [SerializeField]
    CasinoUIGrid m_Buttons;

    /// <summary>
    /// Set by Hide and cleared by every Show; it blocks input to a closing popup and lets
    /// HideCoroutine skip deactivation when a new popup opened during the close animation.
    /// </summary>
    bool m_Hide;

    /// <summary>
    /// Callbacks of the current popup only; each Show overwrites all three, with null where none is
    /// given.
    /// </summary>
    Action OnOkButton;
    Action OnCancelButton;
    Action OnClosed;

    [SerializeField]
    private Animation m_popupAnimation;

    [SerializeField]
    private TapEffectView m_tapEffectView;

    private void Start()
    {
        m_UiCamera.depth = CustomCameraDepth.CommonUiDepth;
    }

    protected override void Init()
    {
        m_popupRoot.SetActive(false);
        m_tapEffectView.SetUICamera(m_UiCamera);
    }

    public void ShowPopup(string message, Action onOkButton = null)
    {
        m_BtnOkText.text = Util.ReplaceNewLine(Util.GetString("BUTTON_TEXT_OK"));
        ShowPopupInternal(PopupType.OK, message, false, onOkButton, null, null);
    }

    public void ShowTextButtonPopup(string message, string btnText, Action onOkButton = null, Action onClosed = null)
    {
        m_BtnOkText.text = btnText;
        ShowPopupInternal(PopupType.OK, message, true, onOkButton, null, onClosed);
    }

    public void ShowPopupYesNo(string message, bool useClose = false, Action onOkButton = null, Action onCancelButton = null, Action onClosed = null)
    {
        ShowPopupUserButtonText(message, Util.GetString("BUTTON_TEXT_YES"), Util.GetString("BUTTON_TEXT_NO"), useClose, onOkButton, onCancelButton, onClosed);
    }

    public void ShowPopupUserButtonText(string message, string okText, string cancelText, bool useClose = false, Action onOkButton = null, Action onCancelButton = null, Action onClosed = null)
    {
        m_BtnOkText.text = okText;
        m_BtnCancelText.text = cancelText;
        ShowPopupInternal(PopupType.YesNo, message, useClose, onOkButton, onCancelButton, onClosed);
    }

    public void ShowGoldPopup(string message, int gold, Action onOkButton = null, Action onClosed = null)
    {
        m_BtnGoldText.text = gold.ToString();
        ShowPopupInternal(PopupType.Gold, message, true, onOkButton, null, onClosed);
    }

    public void ShowNoButtonPopup(string message)
    {
        ShowPopupInternal(PopupType.NoButton, message, false, null, null, null);
    }

    /// <summary>
    /// Only toggles visibility, so button label texts must be set before this call; an unknown type
    /// returns after storing message and callbacks, without opening anything.
    /// </summary>
    void ShowPopupInternal(PopupType type, string message, bool useClose = true, Action onOkButton = null, Action onCancelButton = null, Action onClosed = null)
    {
        m_type = type;

        m_Hide = false;
        m_Message.text = Util.ReplaceNewLine(message);
        OnOkButton = onOkButton;
        OnCancelButton = onCancelButton;
        OnClosed = onClosed;

        switch (type)
        {
            case PopupType.YesNo:
                m_BtnOk.SetActive(true);
                m_BtnCancel.SetActive(true);
                m_BtnGold.SetActive(false);
                break;
            case PopupType.Gold:
                m_BtnOk.SetActive(false);
                m_BtnCancel.SetActive(false);
                m_BtnGold.SetActive(true);
                break;
            case PopupType.OK:
                m_BtnOk.SetActive(true);
                m_BtnCancel.SetActive(false);
                m_BtnGold.SetActive(false);
                break;
            case PopupType.NoButton:
                m_BtnOk.SetActive(false);
                m_BtnCancel.SetActive(false);
                m_BtnGold.SetActive(false);
                break;
            default:
                return;
        }

        m_BtnClose.SetActive(useClose);

        m_popupRoot.SetActive(true);
        // Runs after the button visibility changes so the grid layout reflects them.
        m_Buttons.Reposition();

        Util.PlayAnimation(m_popupAnimation);

        // Subscribers are notified on every open, whatever the popup type.
        if (OnOpening != null)
        {
            OnOpening();
        }

        // WebViewを表示している時は強制終了する
        if (WebViewPopup.isOpen)
        {
            WebViewPopup.I.Close();
        }
    }

    public void ShowPopupConnectionError(NetworkErrorCode errorCode)
    {
        // Pressing OK on this popup closes the socket, clears server data and raises the app-level
        // error.
        CommonUIManager.I.ShowPopup(Util.GetErrorCodeString(errorCode, Util.GetString("CONNECTION_ERROR")), () =>
       {
           WebSocketManager.I.Close();

           CasinoApp.I.ClearServerData();
           CasinoApp.I.OccurError();
       });
    }

    public void ShowPopupRetry(NetworkErrorCode errorCode, Action onRetryNoAction)
    {
        // useClose is false, so this popup is answered only by Yes, No or Escape; Yes runs
        // onRetryNoAction, while No and Escape both lead to the connection error popup.
        CommonUIManager.I.ShowPopupYesNo(Util.GetErrorCodeString(errorCode, Util.GetString("CONNECTION_ERROR_RETRY")),
            false,
           () =>
           {
               onRetryNoAction();
           },
       () =>
       {
           // The No callback runs right after Hide starts, while the root is still active, so the
           // coroutine waits for the close to finish before opening the error popup.
           StartCoroutine(ShowPopupErrorCoroutine(errorCode));
       }, null);
    }

    IEnumerator ShowPopupErrorCoroutine(NetworkErrorCode errorCode)
    {
        while (CommonUIManager.I.IsActive())
        {
            yield return null;
        }
        ShowPopupConnectionError(errorCode);
    }

    public void Hide()
    {
        m_Hide = true;
        StartCoroutine(HideCoroutine());
    }

    IEnumerator HideCoroutine()
    {
        // Waits for the duration returned by the reverse animation before hiding.
        yield return new WaitForSeconds(Util.PlayBackAnimation(m_popupAnimation));
        m_Message.color = defaultColor;
        // Skipped if a Show ran meanwhile and cleared m_Hide, so the new popup stays open.
        if (m_Hide)
        {
            m_popupRoot.SetActive(false);
        }
    }

    void PopupHandleTouchEvent()
    {
        // Ignores input while closing, so one tap can't fire a callback twice.
        if (m_Hide)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            ButtonManager.I.Raycast(Input.mousePosition, m_UiCamera);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (ButtonManager.I.hitButton != null)
            {
                switch (ButtonManager.I.hitButton.btnName)
                {
                    // OK and Gold share the OK callback; Hide starts first, so a callback that
                    // opens a new popup clears m_Hide and keeps that popup from being hidden.
                    case "OK":
                    case "Gold":
                        Hide();
                        if (OnOkButton != null)
                        {
                            OnOkButton();
                        }
                        break;
                    case "Cancel":
                        Hide();
                        if (OnCancelButton != null)
                        {
                            OnCancelButton();
                        }
                        break;
                    case "Close":
                        Hide();
                        if (OnClosed != null)
                        {
                            OnClosed();
                        }
                        break;
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape prefers the cancel callback, then the close callback, and runs the OK
            // callback only on plain OK popups; a Gold or NoButton popup with neither callback
            // just closes.
            Hide();
            if (OnCancelButton != null)
            {
                OnCancelButton();
            }
            else if (OnClosed != null)
            {
                OnClosed();
            }
            else if (m_type == PopupType.OK)
            {
                if (OnOkButton != null)
                {
                    OnOkButton();
                }
            }
        }
    }

    public bool HandleTouchEvent()
    {
        m_tapEffectView.HandleTouchEvent();

        // Returns true while a popup is open so the caller can skip its own input handling; tap
        // effects are handled either way.
        if (m_popupRoot.activeSelf)
        {
            CommonUIManager.I.PopupHandleTouchEvent();
            return true;
        }

        return false;
    }

    public bool IsActive()
    {
        return m_popupRoot.activeSelf;
    }
}
