using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The title's account link: a user types the account and password made on another device
/// (CreateAccountView), the server hands over that account's pass token, and the game starts
/// again from Setup with that user's data.
/// </summary>
public class AuthAccountController : ControllerAbstruct
{
    [SerializeField]
    UnityEngine.Camera m_camera = null;

    [SerializeField]
    UILabel m_textTitle = null;

    [SerializeField]
    UIInput m_uiInputAccount = null;

    [SerializeField]
    UIInput m_uiInputPassword = null;

    bool m_isSending;

    static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>() {
        AssetBundleLabel.Sprites__AuthAccount,
    };

    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }

    public override void OnInit(object param)
    {
        base.OnInit(param);

        AddLoadingAssetBundleLabels(loadingAssetBundleLabels);
    }

    protected override void OnLoaded(object param)
    {
        base.OnLoaded(param);

        m_textTitle.text = Util.GetString("TITLE_AUTH_ACCOUNT");
        m_uiInputAccount.value = string.Empty;
        m_uiInputPassword.value = string.Empty;
    }

    public override void HandleTouchEvent()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
        }

        if (Input.GetMouseButtonUp(0))
        {
            var button = Singleton<ButtonManager>.I.hitButton;
            if (button == null)
            {
                return;
            }

            switch (button.btnName)
            {
                case "AuthAccount":
                    AuthAccount();
                    break;
                case "BtnReturn":
                    Singleton<CasinoApp>.I.SwitchController(ControllerName.Title);
                    break;
            }
        }
    }

    /// <summary>
    /// Sends the account and password as the account requests send them; the answer's pass token
    /// and user hash are taken by HttpAuth, then Setup loads that user. A wrong pair shows the
    /// server's message and the screen stays.
    /// </summary>
    void AuthAccount()
    {
        if (m_isSending)
        {
            return;
        }
        m_isSending = true;

        Singleton<NetworkManager>.I.Post("/ajax/user/authaccount", new string[] {
            "account", m_uiInputAccount.value.Trim(),
            "password", m_uiInputPassword.value.Trim(),
        }, null, (dic) => {
            m_isSending = false;
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("fromAuthAccount", true);
            Singleton<CasinoApp>.I.SwitchController(ControllerName.Setup, param);
        }, (message, dic) => {
            m_isSending = false;
            Singleton<CommonUIManager>.I.ShowPopup(message);
        }, NetworkManager.RequestOptions.NO_ERROR_POPUP);
    }
}
