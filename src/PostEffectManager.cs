/*
 * Runs a full-screen blur layer and fade-to-colour screen transitions. Awake adds a SceneTexture
 * component, builds a quarter-size shrink render texture, loads the blur and location materials,
 * and points the finish plane at the scene texture. ActiveDoF puts the gauss material on the
 * offscreen object and switches cameras over to the shrink path. DeactiveDoF switches the cameras
 * back, and Update then lowers the blur rate frame by frame until the default material returns and
 * the stored callback runs. FadeIn and FadeOut tween the PostUIView fade plane through iTween
 * callbacks that share m_postUIAlpha and m_fadeKind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PostEffectManager : Singleton<PostEffectManager>
{
    /// <summary>
    /// Records which fade tween is running so CompleteAction can finish it early. It returns to
    /// None when either completion handler runs.
    /// </summary>
    public enum FadeKind
    {
        None,
        FadeIn,
        FadeOut
    }

    /// <summary>
    /// ShowLoading shows a view only for Nowloading and Downloading. FadeOut keeps the value in the
    /// fade-out request info.
    /// </summary>
    public enum LoadingKind
    {
        None,
        Nowloading,
        Downloading,
        FadeNone
    }

    /// <summary>
    /// A single instance is reused. Each FadeIn call overwrites its callback, so only the latest
    /// fade-in's action is kept.
    /// </summary>
    private class RequestFadeInInfo
    {
        public Action finishFadeInAction;
    }

    /// <summary>
    /// A single instance is reused. Each FadeOut call overwrites both fields.
    /// </summary>
    private class RequestFadeOutInfo
    {
        public Action finishFadeOutAction;

        public PostEffectManager.LoadingKind loadingKind;
    }

    /// <summary>
    /// Passed to iTween as the tween "time", so it is a duration in seconds rather than a speed.
    /// </summary>
    public const float DEFAULT_FADE_SPEED = 0.6f;

    /// <summary>
    /// Passing exactly this value makes FadeIn or FadeOut complete synchronously with no tween. It
    /// is matched by exact float equality, so any other large value still tweens.
    /// </summary>
    public const float IMMEDIATE_FADE_SPEED = 10000f;

    /// <summary>
    /// Created with AddComponent in Awake, so it is null until Awake has run. The finish plane and
    /// the casino and resort materials all take their texture from it.
    /// </summary>
    private SceneTexture m_sceneTexture;

    [SerializeField]
    private GameObject m_offscreenObject;

    [SerializeField]
    private Camera m_clearCamera;

    [SerializeField]
    private Camera m_shrinkCamera;

    [SerializeField]
    private Camera m_postEffectCamera;

    [SerializeField]
    private SimplePlane m_finishSceneSimplePlane;

    [SerializeField]
    private ShrinkTexture m_shrinkTexture;

    [SerializeField]
    private ResolveSceneTexture m_resolveSceneTexture;

    private Material m_defaultMaterial;

    private Material m_gaussMaterial;

    private Material m_casinoMaterial;

    private Material m_resortMaterial;

    /// <summary>
    /// Blur amount from 0 to 1. UpdateGaussParam writes it to the offscreen material as _GaussRate.
    /// </summary>
    [SerializeField]
    private float m_gaussRate;

    /// <summary>
    /// A value of 1 raises the blur rate and -1 lowers it. At 0, UpdateGaussRate does nothing; it
    /// is set to 0 whenever the rate reaches either end.
    /// </summary>
    [SerializeField]
    private float m_gaussSpeedDir;

    /// <summary>
    /// Change in blur rate per second, scaled by the direction.
    /// </summary>
    [SerializeField]
    private float m_gaussSpeed = 0.001f;

    [SerializeField]
    private bool m_fadeEnabled;

    private bool m_renderShrinkTexture;

    private bool m_activeDoF;

    private Action m_onPostApplicationPauseDelegate;

    private Action m_onPostApplicationPause2Delegate;

    /// <summary>
    /// Set by ActiveDoF and DeactiveDoF so the next Update does not advance the rate. Update then
    /// clears it.
    /// </summary>
    private bool m_noUpdate;

    private bool m_fadeColor;

    /// <summary>
    /// Held until the ramp-down reaches zero. If ActiveDoF is called first, it invokes the callback
    /// at once.
    /// </summary>
    private Action m_deactiveDoFCompletedDelegate;

    /// <summary>
    /// The start value for both fade tweens, from 1 (fully covered) to 0 (clear). Both completion
    /// handlers snap it to their end value.
    /// </summary>
    private float m_postUIAlpha = 1f;

    /// <summary>
    /// Grey level applied to R, G and B of the fade plane during a fade-out: 0 is black and 1 is
    /// white.
    /// </summary>
    private float m_postUIColor;

    private PostEffectManager.FadeKind m_fadeKind;

    private PostEffectManager.RequestFadeInInfo m_requestFadeInInfo = new PostEffectManager.RequestFadeInInfo();

    private PostEffectManager.RequestFadeOutInfo m_requestFadeOutInfo = new PostEffectManager.RequestFadeOutInfo();

    public SceneTexture mainSceneTexture
    {
        get
        {
            return this.m_sceneTexture;
        }
    }

    public void Refresh(string defaultMaterial)
    {
        this.m_postEffectCamera.gameObject.SetActive(true);
        this.m_finishSceneSimplePlane.gameObject.SetActive(true);
        // An unrecognised name leaves the previous default material in place. That material is
        // then applied on the next line either way.
        this.SetDefaultMaterial(defaultMaterial);
        this.m_offscreenObject.renderer.material = this.m_defaultMaterial;
        this.m_shrinkCamera.gameObject.SetActive(false);
        this.m_shrinkTexture.gameObject.SetActive(false);
        List<Camera> list = new List<Camera>();
        Camera[] allCameras = Camera.allCameras;
        for (int i = 0; i < allCameras.Length; i++)
        {
            Camera camera = allCameras[i];
            // Only cameras that draw before the shrink camera (lower depth) and are not on layer
            // 23 are passed to SceneTexture.
            if (this.m_shrinkCamera.depth > camera.depth && camera.gameObject.layer != 23)
            {
                list.Add(camera);
            }
        }
        this.m_sceneTexture.Refresh(list);
    }

    public void Initialize()
    {
        Singleton<PostUIView>.I.InitNowloadingView();
    }

    protected override void Awake()
    {
        base.Awake();
        this.m_sceneTexture = base.gameObject.AddComponent<SceneTexture>();
        float num = SceneTexture.sceneSizeX;
        float num2 = SceneTexture.sceneSizeY;
        // The shrink texture and the gauss, casino and resort materials are set up only when a
        // shrink camera is assigned. The methods that depend on them check the same field.
        if (this.m_shrinkCamera)
        {
            // The shrink texture is a quarter of the scene in each axis. For example, a 960x640
            // scene gives a 240x160 texture, and the full size is passed truncated to ints.
            int num3 = Mathf.FloorToInt(SceneTexture.sceneSizeX * 0.25f);
            int num4 = Mathf.FloorToInt(SceneTexture.sceneSizeY * 0.25f);
            Util.GetResourceObject<ShrinkTexture>(ref this.m_shrinkTexture, "Prefabs/Texture/ShrinkRenderTexture", this.m_sceneTexture.transform, Vector3.zero);
            this.m_shrinkTexture.Init(num3, num4, (int)num, (int)num2, this.m_sceneTexture.texture);
            this.m_shrinkTexture.gameObject.SetActive(false);
            this.m_shrinkCamera.targetTexture = this.m_shrinkTexture.renderTexture;
            // The offscreen object's own material is captured here. It is restored when the blur
            // fully ramps down, and it remains the default if SetDefaultMaterial never matches a
            // name.
            this.m_defaultMaterial = this.m_offscreenObject.renderer.material;
            Util.GetResource<Material>(ref this.m_gaussMaterial, "Materials/PostEffects/PostEffectGauss");
            Util.GetResource<Material>(ref this.m_casinoMaterial, "Materials/PostEffects/PostEffectCasino");
            this.m_casinoMaterial.mainTexture = this.m_sceneTexture.texture;
            Util.GetResource<Material>(ref this.m_resortMaterial, "Materials/PostEffects/PostEffectResort");
            this.m_resortMaterial.mainTexture = this.m_sceneTexture.texture;
        }
        this.m_finishSceneSimplePlane.width = num;
        this.m_finishSceneSimplePlane.height = num2;
        this.m_finishSceneSimplePlane.renderer.material.mainTexture = this.m_sceneTexture.texture;
        this.m_finishSceneSimplePlane.transform.localScale = new Vector3(SceneTexture.GetScaleX(), 1f, 1f);
        this.m_resolveSceneTexture.Init(this.m_postEffectCamera);
        // DeactiveDoF returns early unless the shrink camera is already active. This call
        // therefore only resets blur state when the scene starts with that camera enabled.
        this.DeactiveDoF(null);
    }

    protected void SetDefaultMaterial(string defaultMaterial)
    {
        // The comparison is ordinal and case-sensitive. Only "Resort" and "Casino" change the
        // default.
        if (defaultMaterial == "Resort")
        {
            this.m_defaultMaterial = this.m_resortMaterial;
        }
        else if (defaultMaterial == "Casino")
        {
            this.m_defaultMaterial = this.m_casinoMaterial;
        }
    }

    public void ActiveDoF(bool fadeEnabled = false, bool fadeColor = false)
    {
        if (!this.m_shrinkCamera)
        {
            return;
        }
        this.m_activeDoF = true;
        this.m_fadeColor = fadeColor;
        // A pending ramp-down is abandoned here, so its completion callback runs now instead of
        // when the rate reaches zero.
        if (this.m_deactiveDoFCompletedDelegate != null)
        {
            this.m_deactiveDoFCompletedDelegate();
            this.m_deactiveDoFCompletedDelegate = null;
        }
        this.m_gaussMaterial.SetTexture("_GaussTex", this.m_shrinkTexture.renderTexture);
        this.m_gaussMaterial.SetFloat("_GaussDx", 0.004f);
        this.m_gaussMaterial.SetFloat("_GaussDy", 0.004f);
        this.m_gaussMaterial.SetFloat("_Alpha", 1f);
        this.m_gaussMaterial.SetColor("_Color", Color.white);
        this.m_offscreenObject.renderer.material = this.m_gaussMaterial;
        // The scene's target cameras are turned off and the shrink path turned on. DeactiveDoF
        // reverses exactly these switches.
        this.m_sceneTexture.DeactiveTargetCameras();
        this.m_clearCamera.gameObject.SetActive(false);
        this.m_shrinkCamera.gameObject.SetActive(true);
        this.m_shrinkTexture.gameObject.SetActive(true);
        this.m_finishSceneSimplePlane.renderer.material.mainTexture = this.m_sceneTexture.texture;
        this.m_gaussSpeedDir = 1f;
        this.m_fadeEnabled = fadeEnabled;
        // The rate always restarts at 0, even if a ramp-down was partway through, so the blur
        // always builds up from none.
        this.m_gaussRate = 0f;
        this.UpdateGaussParam();
        this.m_noUpdate = true;
        this.m_renderShrinkTexture = true;
    }

    public void DeactiveDoF(Action completedDelegate = null)
    {
        if (!this.m_shrinkCamera)
        {
            return;
        }
        // A call while the shrink camera is inactive, including a second call during a ramp-down,
        // returns before storing completedDelegate, so that delegate is never invoked.
        if (!this.m_shrinkCamera.gameObject.activeSelf)
        {
            return;
        }
        this.m_activeDoF = false;
        this.m_sceneTexture.ActiveTargetCameras();
        this.m_clearCamera.gameObject.SetActive(true);
        // The gauss material stays on the offscreen object here. UpdateGaussRate swaps the default
        // material back once the rate reaches 0.
        this.m_deactiveDoFCompletedDelegate = completedDelegate;
        this.m_shrinkCamera.gameObject.SetActive(false);
        this.m_shrinkTexture.gameObject.SetActive(false);
        this.m_gaussSpeedDir = -1f;
        this.UpdateGaussParam();
        this.m_noUpdate = true;
    }

    private void UpdateGaussParam()
    {
        if (this.m_offscreenObject != null)
        {
            this.m_offscreenObject.renderer.material.SetFloat("_GaussRate", this.m_gaussRate);
            if (this.m_fadeColor)
            {
                // Grey tint scales from 1 at rate 0 down to 0.5 at rate 1. For example, rate 0.5
                // gives (0.5 × 0.5) + 0.5 = 0.75.
                float num = (1f - this.m_gaussRate) * 0.5f + 0.5f;
                this.m_offscreenObject.renderer.material.SetColor("_Color", new Color(num, num, num, 1f));
            }
        }
    }

    private void UpdateGaussRate()
    {
        if (this.m_gaussSpeedDir != 0f)
        {
            // For example, with a speed of 0.5, direction -1 and deltaTime 0.02, the rate drops by
            // 0.01 per frame. It is clamped at either end and the direction is zeroed.
            this.m_gaussRate += Time.deltaTime * (this.m_gaussSpeedDir * this.m_gaussSpeed);
            if (this.m_gaussRate >= 1f)
            {
                this.m_gaussRate = 1f;
                this.m_gaussSpeedDir = 0f;
            }
            if (this.m_gaussRate <= 0f)
            {
                this.m_gaussRate = 0f;
                this.m_gaussSpeedDir = 0f;
                // Reaching zero ends the blur: the default material returns and the deactivate
                // callback runs once.
                this.m_offscreenObject.renderer.material = this.m_defaultMaterial;
                this.m_finishSceneSimplePlane.renderer.material.mainTexture = this.m_sceneTexture.texture;
                if (this.m_deactiveDoFCompletedDelegate != null)
                {
                    this.m_deactiveDoFCompletedDelegate();
                    this.m_deactiveDoFCompletedDelegate = null;
                }
            }
            this.UpdateGaussParam();
        }
    }

    /// <summary>
    /// iTween invokes this by its message name given in FadeIn. Renaming it breaks the tween
    /// without a compile error.
    /// </summary>
    private void UpdateFadeInHandler(float value)
    {
        this.m_postUIAlpha = value;
        Singleton<PostUIView>.I.SetAlpha(value);
    }

    private void CompleteFadeInHandler()
    {
        this.m_postUIAlpha = 0f;
        Singleton<PostUIView>.I.SetAlpha(this.m_postUIAlpha);
        Singleton<PostUIView>.I.HideFadePlane();
        // m_fadeKind is cleared before the callback so a later CompleteAction does not run it
        // again. A callback that starts a new fade also sees no fade in progress.
        this.m_fadeKind = PostEffectManager.FadeKind.None;
        if (this.m_requestFadeInInfo.finishFadeInAction != null)
        {
            this.m_requestFadeInInfo.finishFadeInAction();
        }
    }

    /// <summary>
    /// Finishes a fade that is still running by calling its completion handler directly. This snaps
    /// the alpha to the end value and fires that fade's callback before a new fade replaces it.
    /// </summary>
    private void CompleteAction()
    {
        if (this.m_fadeKind == PostEffectManager.FadeKind.FadeIn)
        {
            this.CompleteFadeInHandler();
        }
        else if (this.m_fadeKind == PostEffectManager.FadeKind.FadeOut)
        {
            this.CompleteFadeOutHandler();
        }
    }

    public void FadeIn(Action finishFadeInAction, float fadeSpeed = 0.6f)
    {
        // Because the previous fade is completed first, a fade-in that interrupts a fade-out
        // always starts from alpha 1.
        this.CompleteAction();
        iTween.Stop(base.gameObject);
        // Any active blur is ramped down as part of the fade-in.
        this.DeactiveDoF(null);
        this.m_fadeKind = PostEffectManager.FadeKind.FadeIn;
        Singleton<PostUIView>.I.nowloadingView.Hidden();
        base.StopCoroutine("FadeInAction");
        Singleton<PostUIView>.I.ShowFadePlane();
        Singleton<PostUIView>.I.SetAlpha(this.m_postUIAlpha);
        this.m_requestFadeInInfo.finishFadeInAction = finishFadeInAction;
        // On the immediate path, finishFadeInAction runs before FadeIn returns.
        if (fadeSpeed == 10000f)
        {
            this.CompleteFadeInHandler();
        }
        else
        {
            // The alpha is tweened from its current value to 0 over fadeSpeed seconds. Handlers
            // are named as strings, so they must stay methods on this GameObject.
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
            {
                "from",
                this.m_postUIAlpha,
                "to",
                0f,
                "time",
                fadeSpeed,
                "onupdate",
                "UpdateFadeInHandler",
                "oncomplete",
                "CompleteFadeInHandler",
                "easetype",
                iTween.EaseType.easeInCirc
            }));
        }
    }

    public void FadeOut(PostEffectManager.LoadingKind loadingKind, Action finishFadeOutAction, float fadeColor = 0f, float fadeSpeed = 0.6f)
    {
        // Completing the previous fade first means its callback runs before this request
        // overwrites the fade-out info.
        this.CompleteAction();
        iTween.Stop(base.gameObject);
        this.m_fadeKind = PostEffectManager.FadeKind.FadeOut;
        // For example, fadeColor 0 fades to black and 1 fades to white. The alpha is applied
        // separately.
        this.m_postUIColor = fadeColor;
        Singleton<PostUIView>.I.ShowFadePlane();
        this.m_requestFadeOutInfo.loadingKind = loadingKind;
        this.m_requestFadeOutInfo.finishFadeOutAction = finishFadeOutAction;
        // The immediate path sets alpha to 1 without calling UpdateFadeOutHandler; the plane
        // colour is set in CompleteFadeOutHandler.
        if (fadeSpeed == 10000f)
        {
            this.CompleteFadeOutHandler();
        }
        else
        {
            // The alpha is tweened from its current value to 1. Unlike FadeIn, an active blur is
            // left running.
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
            {
                "from",
                this.m_postUIAlpha,
                "to",
                1f,
                "time",
                fadeSpeed,
                "onupdate",
                "UpdateFadeOutHandler",
                "oncomplete",
                "CompleteFadeOutHandler",
                "easetype",
                iTween.EaseType.easeOutCirc
            }));
        }
    }

    private void UpdateFadeOutHandler(float value)
    {
        this.m_postUIAlpha = value;
        Singleton<PostUIView>.I.SetColor(new Color(this.m_postUIColor, this.m_postUIColor, this.m_postUIColor, this.m_postUIAlpha));
    }

    private void CompleteFadeOutHandler()
    {
        this.m_postUIAlpha = 1f;
        Singleton<PostUIView>.I.SetColor(new Color(this.m_postUIColor, this.m_postUIColor, this.m_postUIColor, this.m_postUIAlpha));
        this.m_fadeKind = PostEffectManager.FadeKind.None;
        if (this.m_requestFadeOutInfo.finishFadeOutAction != null)
        {
            this.m_requestFadeOutInfo.finishFadeOutAction();
        }
    }

    public void ShowLoading(PostEffectManager.LoadingKind loadingKind, bool showTips = false)
    {
        // None and FadeNone show nothing.
        switch (loadingKind)
        {
            case PostEffectManager.LoadingKind.Nowloading:
                Singleton<PostUIView>.I.nowloadingView.ShowNowloading(showTips);
                break;
            case PostEffectManager.LoadingKind.Downloading:
                Singleton<PostUIView>.I.nowloadingView.ShowDownloading();
                break;
        }
    }

    /// <summary>
    /// The scene's target cameras are re-enabled for one frame after a frame's wait.
    /// </summary>
    private IEnumerator ApplicationPauseCoroutine()
    {
        yield return null;
        this.m_sceneTexture.ActiveTargetCameras();
        yield return null;
        // DoF may have been turned off during the wait, so the state is checked again before
        // switching the cameras back off.
        if (this.m_activeDoF)
        {
            this.m_sceneTexture.DeactiveTargetCameras();
        }
        yield break;
    }

    public void Update()
    {
        // The blur advances only on frames not marked by ActiveDoF or DeactiveDoF.
        if (!this.m_noUpdate)
        {
            this.UpdateGaussRate();
        }
        this.m_noUpdate = false;
    }

    protected override void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);
        // pauseStatus is not checked, so the coroutine starts on both pause and resume while DoF
        // is active.
        if (this.m_activeDoF)
        {
            base.StartCoroutine(this.ApplicationPauseCoroutine());
        }
    }
}
