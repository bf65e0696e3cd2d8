/*
 * Runs the setup sequence as a chain of phase objects and advances at most one phase per update.
 * OnLoaded stores the parameters and starts Phase1; OnUpdate calls the current phase's Update each
 * frame, and when it returns a new phase, initializes it with the old phase's GetProgressMax as
 * its progress floor. The phases release asset bundles, reload meta and init data, load the
 * manifest and the common sound bundle, then wait for the tutorial manager and the loading
 * character before switching to another controller. When a timed-out download's retry popup is
 * answered, the current phase reports an error and the chain restarts at Phase1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssetBundleLoadResult = System.Collections.Generic.Dictionary<AssetBundleLabel, float>;

public class SetupController : ControllerAbstruct
{
    /// <summary>
    /// Init starts a phase's work and returns the phase; Update returns null to stay or the phase
    /// to switch to; GetProgressMax is the loading-bar fraction the phase ends at.
    /// </summary>
    public interface PhaseState
    {
        PhaseState Init(SetupController controller, float progressMin);
        PhaseState Update(SetupController controller);
        float GetProgressMax();
    }

    public class PhaseStateAbstract : PhaseState
    {
        /// <summary>
        /// Set only by OccurError; makes the next Update return a fresh Phase1.
        /// </summary>
        private bool m_error;
        private bool m_finish;
        /// <summary>
        /// Bar fraction this phase starts at, taken from the previous phase's GetProgressMax.
        /// </summary>
        private float m_progressMin;
        #region State Method

        public PhaseStateAbstract()
        {
        }
        public virtual PhaseState Init(SetupController controller, float progressMin)
        {
            m_error = false;
            m_finish = false;
            m_progressMin = progressMin;
            return this;
        }

        public virtual PhaseState Update(SetupController controller)
        {
            // Maps local progress 0..1 into [min, max]; for Phase4 with min 0.15, max 0.2 and
            // progress 0.5: 0.15 + 0.5 * 0.05 = 0.175.
            float currentProgress = m_progressMin + GetProgress() * (GetProgressMax() - m_progressMin);
            Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate(Mathf.Min(currentProgress, 1));
            // Error is checked before finish, so an errored phase restarts at Phase1 even if it
            // had also finished.
            if (m_error)
            {
                return new Phase1State();
            }
            else if (m_finish)
            {
                // The base NextPhaseState returns null, so a finished phase without an override is
                // not replaced.
                PhaseState nextPhase = NextPhaseState();
                return nextPhase;
            }
            return null;
        }

        /// <summary>
        /// Lets Phase1 reset the bar to 0 on a restart, whose floor would otherwise be the failed
        /// phase's maximum, for example 1 after Phase5.
        /// </summary>
        protected void ClearProgressMin()
        {
            m_progressMin = 0;
        }

        protected void Finish()
        {
            m_finish = true;
        }
        #endregion

        #region Implementation Method
        protected virtual PhaseState NextPhaseState()
        {
            return null;
        }

        protected virtual float GetProgress()
        {
            return 0;
        }

        public virtual float GetProgressMax()
        {
            return 0;
        }


        /// <summary>
        /// Only a download timeout gets a retry popup whose callback calls OccurError; other codes
        /// only show an error popup and do not set m_error.
        /// </summary>
        protected void ShowAssetBundleErrorPopup(NetworkErrorCode errorCode)
        {
            switch (errorCode)
            {
                case NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT:
                    Singleton<NetworkManager>.I.ShowRetryPopup(errorCode, Util.GetString("CONNECTION_ERROR_RETRY"), () =>
                    {
                        OccurError();
                    });
                    break;
                default:
                    Singleton<NetworkManager>.I.ShowErrorPopup(errorCode);
                    break;
            }
        }

        /// <summary>
        /// Drops cached resources, the socket and server data and notifies the app before flagging
        /// the error that Update turns into a restart.
        /// </summary>
        private void OccurError()
        {
            Singleton<ResourceManager>.I.GC(true);
            Singleton<WebSocketManager>.I.Close();
            Singleton<CasinoApp>.I.ClearServerData();
            Singleton<CasinoApp>.I.OccurError();
            m_error = true;
        }
        #endregion
    }

    /// <summary>
    /// Releases the bundles Phase5 loads and any tutorial manager, then finishes at once so the
    /// next Update moves to Phase2.
    /// </summary>
    private class Phase1State : PhaseStateAbstract
    {
        #region State Method
        public Phase1State()
        {
        }
        public override PhaseState Init(SetupController controller, float progressMin)
        {
            base.Init(controller, progressMin);
            foreach (var loadingAssetbundleLabel in controller.m_loadingAssetBundleLabels)
            {
                Singleton<AssetBundleManager>.I.Release(loadingAssetbundleLabel);
            }

            if (Singleton<TutorialManager>.HasInstance())
            {
                Singleton<TutorialManager>.Destroy();
            }
            ClearProgressMin();
            Finish();

            return this;
        }
        #endregion
        #region Implementation Method
        protected override PhaseState NextPhaseState()
        {
            return new Phase2State();
        }
        #endregion
    }

    private class Phase2State : PhaseStateAbstract
    {
        private float m_progress;
        #region State Method
        public Phase2State()
        {
        }
        public override PhaseState Init(SetupController controller, float progressMin)
        {
            base.Init(controller, progressMin);
            m_progress = 0;
            // Server data is cleared before meta is reloaded; Finish runs from the success
            // callback, so the phase waits until then.
            Singleton<ServerDataManager>.I.ClearAll();
            Singleton<CasinoApp>.I.LoadMetaCallback(() =>
            {
                Finish();
            },
             () =>
             {//errorback
             });
            return this;
        }
        #endregion
        #region Implementation Method
        protected override PhaseState NextPhaseState()
        {
            return new Phase3State();
        }

        /// <summary>
        /// Returns m_progress, which is set to 0 in Init, so the bar stays at the phase floor until
        /// the phase finishes.
        /// </summary>
        protected override float GetProgress()
        {
            return m_progress;
        }

        public override float GetProgressMax()
        {
            // With Phase1's maximum of 0 as its floor, this phase spans the bar from 0 to 0.1.
            return 0.1f;
        }
        #endregion
    }

    private class Phase3State : PhaseStateAbstract
    {
        private float m_progress;
        #region State Method
        public Phase3State()
        {
        }
        public override PhaseState Init(SetupController controller, float progressMin)
        {
            base.Init(controller, progressMin);
            m_progress = 0;
            Singleton<CasinoApp>.I.LoadInitCallback(() =>
            {
                Finish();
            },
             () =>
             {//errorback
             });
            return this;
        }
        #endregion
        #region Implementation Method
        protected override PhaseState NextPhaseState()
        {
            return new Phase4State();
        }

        protected override float GetProgress()
        {
            return m_progress;
        }

        public override float GetProgressMax()
        {
            return 0.15f;
        }
        #endregion
    }

    private class Phase4State : PhaseStateAbstract
    {
        private float m_progress;

        #region State Method
        public Phase4State()
        {
        }

        public override PhaseState Init(SetupController controller, float progressMin)
        {
            base.Init(controller, progressMin);
            m_progress = 0;
            // Shows the loading view before the manifest download starts reporting progress.
            Singleton<PostUIView>.I.nowloadingView.ShowNowloading(true);
            Singleton<CasinoApp>.I.LoadAsyncAssetBundleManifest(() =>
                {
                    // Completion forces local progress to 1 so the bar reaches this phase's 0.2
                    // maximum before Phase5 starts there.
                    m_progress = 1;
                    Finish();
                },
                errorCode =>
                {
                    ShowAssetBundleErrorPopup(errorCode);
                },
                (kind, progress) =>
                {
                    // ParseProgress turns the download kind and raw progress into the fraction
                    // used for the bar.
                    m_progress = Singleton<PostUIView>.I.nowloadingView.ParseProgress(kind, progress);
                });
            return this;
        }
        #endregion
        #region Implementation Method
        protected override PhaseState NextPhaseState()
        {
            return new Phase5State();
        }

        protected override float GetProgress()
        {
            return m_progress;
        }

        public override float GetProgressMax()
        {
            return 0.2f;
        }
        #endregion
    }

    private class Phase5State : PhaseStateAbstract
    {
        /// <summary>
        /// Separate from the base class's error flag; only stops a second error popup within this
        /// phase instance.
        /// </summary>
        private bool m_error;
        /// <summary>
        /// Per-label progress from 0 to 1, averaged by GetProgress; a new Phase5 each run starts
        /// with an empty map.
        /// </summary>
        private readonly Dictionary<AssetBundleLabel, float> m_progressMap = new Dictionary<AssetBundleLabel, float>();

        #region State Method
        public Phase5State()
        {
        }

        public override PhaseState Init(SetupController controller, float progressMin)
        {
            base.Init(controller, progressMin);
            foreach (var loadingAssetBundleLabel in controller.m_loadingAssetBundleLabels)
            {
                LoadAssetBundle(loadingAssetBundleLabel);
            }
            return this;
        }

        private void LoadAssetBundle(AssetBundleLabel loadingAssetbundleLabel)
        {
            // Dictionary.Add throws on a duplicate key, so each label must appear once in
            // m_loadingAssetBundleLabels.
            m_progressMap.Add(loadingAssetbundleLabel, 0);
            Singleton<AssetBundleManager>.I.LoadAsync<GameObject>(loadingAssetbundleLabel.ToString(), (string)null,
                assetObject => { m_progressMap[loadingAssetbundleLabel] = 1; },
                errorCode =>
                {
                    if (m_error)
                    {
                        return;
                    }
                    m_error = true;
                    ShowAssetBundleErrorPopup(errorCode);
                },
                (kind, progress) => { m_progressMap[loadingAssetbundleLabel] = Singleton<PostUIView>.I.nowloadingView.ParseProgress(kind, progress); });
        }
        #endregion
        #region Implementation Method
        protected override PhaseState NextPhaseState()
        {
            return new Phase6State();
        }

        public override PhaseState Update(SetupController controller)
        {
            // Base runs first so an error or finish transition wins over the load check below.
            PhaseState state = base.Update(controller);
            if (state != null)
            {
                return state;
            }

            // Finishes only when every label reports IsLoaded; with an empty list it finishes
            // immediately, and the next Update moves to Phase6.
            foreach (var loadingAssetBundleLabel in controller.m_loadingAssetBundleLabels)
            {
                if (Singleton<AssetBundleManager>.I.IsLoaded(loadingAssetBundleLabel))
                {
                    continue;
                }
                return null;
            }
            Finish();
            return null;
        }

        protected override float GetProgress()
        {
            float totalProgress = 0;
            foreach (var progress in m_progressMap.Values)
            {
                totalProgress += progress;
            }
            // Skipping the division when the total is 0 avoids dividing by Count of an empty map;
            // two labels at 1 and 0.5 give 1.5 / 2 = 0.75.
            if (totalProgress > 0)
            {
                totalProgress /= m_progressMap.Count;
            }

            return Mathf.Min(totalProgress, 1);
        }

        public override float GetProgressMax()
        {
            return 1;
        }
        #endregion
    }

    private class Phase6State : PhaseStateAbstract
    {
        private bool m_loadLoadingChara;

        #region State Method
        public Phase6State()
        {
        }

        public override PhaseState Init(SetupController controller, float progressMin)
        {
            base.Init(controller, progressMin);
            // The callback's flag is one of the two conditions Update waits on.
            Singleton<PostUIView>.I.LoadLoadingCharaAsync(() => { m_loadLoadingChara = true; });
            if (Singleton<TutorialManager>.HasInstance())
            {
                Singleton<TutorialManager>.Destroy();
            }
            // After any old instance is destroyed, a TutorialManager is obtained from the
            // Prefabs/Manager/TutorialManager resource; Update waits for its ready flag.
            TutorialManager tutorialManager = null;
            Util.GetResourceObject(ref tutorialManager, "Prefabs/Manager/TutorialManager");
            Singleton<PostUIView>.I.ShowConnecting(true);
            return this;
        }

        #endregion
        #region Implementation Method

        public override float GetProgressMax()
        {
            return 1;
        }

        public override PhaseState Update(SetupController controller)
        {
            PhaseState state = base.Update(controller);
            if (state != null)
            {
                return state;
            }
            // Until both the tutorial manager is ready and the loading character has loaded, the
            // phase keeps waiting.
            if (!Singleton<TutorialManager>.I.ready || !m_loadLoadingChara)
            {
                return null;
            }
            Singleton<PostUIView>.I.HideConnecting();

            // A nextControllerParam entry in the OnLoaded param sends control straight to that
            // controller; a target of Setup, which would rerun this sequence, is sent to Title
            // instead.
            if (controller.m_param != null)
            {
                Dictionary<string, object> param = controller.m_param as Dictionary<string, object>;
                if (param != null)
                {
                    object nextControllerParam;
                    if (param.TryGetValue("nextControllerParam", out nextControllerParam))
                    {
                        CasinoApp.SwitchControllerParam switchControllerParam = nextControllerParam as CasinoApp.SwitchControllerParam;
                        if (switchControllerParam.controllerName == ControllerName.Setup)
                        {
                            controller.SwitchController(ControllerName.Title);
                            Finish();
                            return null;
                        }
                        Singleton<CasinoApp>.I.SwitchController(switchControllerParam.controllerName, switchControllerParam.param, switchControllerParam.switchedAction, switchControllerParam.fadeSpeed);
                        Finish();
                        return null;
                    }
                }
            }
            Singleton<TutorialManager>.I.SetUp();
            // A start from the app with the title already watched and a registered account, or a
            // start after account authentication, skips the title screen.
            if ((controller.m_fromCasinoAppOnStart && Singleton<LocalDataManager>.I.IsWatchedTitleFlag() && Singleton<CasinoApp>.I.IsRegistered()) || controller.m_fromAuthAccount)
            {
                // False from the start-scene setting goes to Resort, true to OnlineCasino;
                // TitleController uses the same rule.
                if (!Convert.ToBoolean(Singleton<LocalDataManager>.I.CheckLocalSettingStartScene()))
                {
                    controller.SwitchController(ControllerName.Resort);
                }
                else
                {
                    controller.SwitchController(ControllerName.OnlineCasino);
                }
            }
            else
            {
                // 进入title界面
                controller.SwitchController(ControllerName.Title);
            }
            Finish();

            return null;
        }
        #endregion
    }

    /// <summary>
    /// Loaded in Phase5 and released in Phase1 when setup restarts.
    /// </summary>
    private readonly List<AssetBundleLabel> m_loadingAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Sounds__Se__Common,
    };

    /// <summary>
    /// True while the clear-cache popup is open; IsLoaded reports false until it is dismissed.
    /// </summary>
    private bool m_clearCachePopupActive;

    private bool m_fromCasinoAppOnStart;

    private bool m_fromAuthAccount;

    /// <summary>
    /// Kept for Phase6, which reads its nextControllerParam entry.
    /// </summary>
    private object m_param;

    private PhaseState m_phaseState;

    #region Unity Method

    /// <summary>
    /// The common sound cache is cleared here, before Phase5 reloads the common sound bundle.
    /// </summary>
    private void Awake()
    {
        Singleton<SoundManager>.I.StopBgm(0);
        Singleton<SoundManager>.I.ClearSoundCommonCache();
    }
    #endregion

    #region Controller Method

    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }
    
    protected override void AddLoadingAssetBundleLabels(List<AssetBundleLabel> paths)
    {
    }

    /// <summary>
    /// The presence of a clearCache key, whatever its value, triggers the clear and the popup;
    /// TitleController sends it.
    /// </summary>
    public override void OnInit(object param)
    {
        var data = param as Dictionary<string, object>;
        if (data != null && data.ContainsKey("clearCache"))
        {
            m_clearCachePopupActive = true;
            Singleton<CasinoApp>.I.ClearCache();
            Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("TITLE_CLEAR_CACHE_SUCCESS"), () => { m_clearCachePopupActive = false; });
        }
    }

    protected override bool IsLoaded()
    {
        return base.IsLoaded() && !m_clearCachePopupActive;
    }

    protected override void OnLoaded(object param)
    {
        m_param = param;
        base.OnLoaded(param);
        m_fromCasinoAppOnStart = false;
        Dictionary<string, object> data = param as Dictionary<string, object>;
        if (data != null)
        {
            // Only key presence counts, and fromCasinoAppOnStart takes precedence when both keys
            // are present.
            if (data.ContainsKey("fromCasinoAppOnStart"))
            {
                m_fromCasinoAppOnStart = true;
            }
            else if (data.ContainsKey("fromAuthAccount"))
            {
                m_fromAuthAccount = true;
            }
        }
        // Setup starts from Phase1 with a bar floor of 0.
        m_phaseState = new Phase1State().Init(this, 0);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_phaseState != null)
        {
            // Init's return value is ignored; the phase object Update returned becomes current.
            PhaseState nextPhaseState = m_phaseState.Update(this);
            if (nextPhaseState != null)
            {
                // The finished phase's maximum becomes the next floor, so Phase5 starts the bar at
                // Phase4's 0.2.
                float progress = m_phaseState.GetProgressMax();
                m_phaseState = nextPhaseState;
                m_phaseState.Init(this, progress);
            }

        }
    }
    #endregion

    #region Script Method

    private void SwitchController(ControllerName nextControllerName)
    {
        Singleton<CasinoApp>.I.SwitchController(nextControllerName, null, null, 0.6f, false);
    }
    #endregion
}
