/*
 * Shows the title screen and routes its buttons to the next controller. Awake hides the start
 * button and auth content and fills the version and auth labels; OnInit asks for the
 * opening-effect and title-start sprite bundles. OnLoaded builds the opening effect under
 * m_openingRoot and sets the start sprite from those bundles. After the load fade-in ends,
 * RequestAssetBundle fades in, plays the opening and starts a coroutine that, after m_waitTime,
 * shows the start button, shows auth content to unregistered users and enables touch handling.
 * HandleTouchEvent acts on button releases: clearing the cache, opening account authentication or
 * starting the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class TitleController : ControllerAbstruct
{
    #region Inspector
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private GameObject m_objStartButton;
    [SerializeField]
    private UI2DSprite m_titleStart;
    [SerializeField]
    private UILabel m_versionLabel;
    [SerializeField]
    private UILabel m_authAccountLabel;
    [SerializeField]
    private GameObject m_authAccountContent;
    [SerializeField]
    private TitleBG m_titleBG;
    [SerializeField]
    private GameObject m_openingRoot;
    [SerializeField]
    private float m_waitTime;
    [SerializeField]
    private GameObject m_authAccountButton;
    #endregion

    /// <summary>
    /// Touches are ignored until activeButton sets this after its delay.
    /// </summary>
    private bool m_active = false;

    #region Unity Method
    /// <summary>
    /// Static list passed to AddLoadingAssetBundleLabels in OnInit; OnLoaded reads assets from both
    /// bundles.
    /// </summary>
    private static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Effects__Opening,
        AssetBundleLabel.Sprites__TitleStart,
    };

    private int m_loadBuildingCount = 0;

    private int m_loadedBuildingCount = 0;

    private void Awake()
    {
        m_objStartButton.SetActive(false);
        // The localized VERSION string is used as a format with the native version name as its
        // first argument.
        m_versionLabel.text = String.Format(Util.GetString("VERSION"), NetworkNative.getNativeVersionName());
        m_authAccountLabel.text = Util.GetString("TITLE_AUTH_ACCOUNT");
        m_authAccountContent.SetActive(false);
        m_authAccountButton.transform.localPosition = new Vector3(0, 0, -1);
    }
    #endregion

    #region ControllerAbstract Method
    public override void OnInit(object param)
    {
        base.OnInit(param);
        AddLoadingAssetBundleLabels(loadingAssetBundleLabels);
    }
    #endregion

    #region Original Method

    private string CreateLocalCacheURL(string path)
    {
        string localcache = "file://" + CreateCachePath(path);
        return localcache;
    }

    protected virtual string CreateCachePath(string filepath)
    {
        // Only the file name is kept, so "a/b/c.png" maps to c.png directly under the temporary
        // cache folder.
        string localPath = System.IO.Path.Combine(Application.temporaryCachePath, System.IO.Path.GetFileName(filepath));
        return localPath;
    }
    #endregion

    #region ControllerAbstract Methods

    protected override BgmId GetMainBgmId()
    {
        return BgmId.M04;
    }

    protected override void OnLoaded(object param)
    {
        base.OnLoaded(param);
        // Relies on the Effects__Opening bundle requested in OnInit being loaded by now.
        GameObject openingObject = Util.GetInstantiateGameObject(Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Opening, "Opening"), m_openingRoot.transform, Vector3.zero);
        Util.RefreshShader(openingObject);
        // Replaces the serialized m_titleBG with the component on the new instance, which later
        // plays in RequestAssetBundle.
        m_titleBG = openingObject.GetComponent<TitleBG>();
        m_titleBG.transform.localPosition = Vector3.zero;
        m_titleBG.transform.localScale = Vector3.one;
        m_titleStart.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__TitleStart, "touchtostart_text");
    }

    protected override void OnLoadedFadeInFinish()
    {
        base.OnLoadedFadeInFinish();
        RequestAssetBundle();
    }

    private IEnumerator activeButton()
    {
        yield return new WaitForSeconds(m_waitTime);
        m_objStartButton.SetActive(true);
        // Auth content appears only for users who are not yet registered.
        if (!Singleton<CasinoApp>.I.IsRegistered())
        {
            m_authAccountContent.SetActive(true);
        }

        // Set last so touches are accepted only after the buttons are shown.
        m_active = true;
    }

    protected void RequestAssetBundle()
    {
        Singleton<PostEffectManager>.I.FadeIn(() =>
        {
            m_titleBG.Play();
            StartCoroutine(activeButton());
        }, 0.6f);
    }
    #endregion

    public override void HandleTouchEvent()
    {
        if (!m_active)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
        }
        // The press raycasts and records the hit button; the release acts on that recorded button.
        if (Input.GetMouseButtonUp(0))
        {
            Button button = Singleton<ButtonManager>.I.hitButton;
            if (button == null)
            {
                return;
            }
            switch (button.btnName)
            {
                case "BtnClearCache":
                    // Confirming reopens Setup with a clearCache entry, which
                    // SetupController.OnInit uses to clear the cache and show a success popup.
                    Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("TITLE_CLEAR_CACHE_POPUP"), false, () =>
                        {
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            param.Add("clearCache", true);
                            Singleton<CasinoApp>.I.SwitchController(ControllerName.Setup, param);
                        });
                    break;
                case "BtnAuthAccount":
                    Singleton<CasinoApp>.I.SwitchController(ControllerName.AuthAccount, null, null, 0.6f, false);
                    break;
                case "TitleStart":
                    Singleton<SoundManager>.I.PlaySound(1);

                    // Unregistered users go to Register; registered users go to Resort or
                    // OnlineCasino by the same start-scene rule Setup's last phase applies.
                    if (!Singleton<CasinoApp>.I.IsRegistered())
                    {
                        Singleton<CasinoApp>.I.SwitchController(ControllerName.Register);
                    }
                    else if (!Convert.ToBoolean(Singleton<LocalDataManager>.I.CheckLocalSettingStartScene()))
                    {
                        Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort);
                    }
                    else 
                    {
                        Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino);
                    }
                    break;
            }
        }
    }
}
