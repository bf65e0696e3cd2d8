/*
 * Base for screen controllers that drives a fixed startup chain: WillInit sends server requests,
 * then OnInit, OnLoad, OnLoadWaiting, OnLoaded, a fade-in and OnLoadedFadeInFinish, after which
 * ready is set. Subclasses add labels to m_loadAssetBundleLabels during OnInit, and OnLoad loads
 * that list. _ParseAlterBundleInfo fills the alter-bundle maps from server data, and
 * InitEffectMapping then uses them to redirect or extend the common effect prefabs. Update and
 * LateUpdate forward only while ready. OnFinal clears ready and stops loading and response
 * handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class ControllerAbstruct : MonoBehaviour
{
    // アサインはプレハブの方でやる
    [SerializeField]
    private ControllerName m_controllerName;
    public ControllerName controllerName { get { return m_controllerName; } }

    /// <summary>
    /// Set true only in the fade-in callback and false in OnFinal; Update and LateUpdate do nothing
    /// while it is false.
    /// </summary>
    [SerializeField]
    private bool m_ready;
    public bool ready { get { return m_ready; } }

    protected UserStatusPopupView m_UserStatusPopupView = null;
    /// <summary>
    /// Creates the popup on first read and parents it under the controller;
    /// IsOpenUserStatusPopupView checks the field, so it never creates one.
    /// </summary>
    public virtual UserStatusPopupView UserStatusPopupView
    {
        get
        {
            if (m_UserStatusPopupView == null)
            {
                m_UserStatusPopupView = global::UserStatusPopupView.CreateUserStatusPopupView();
                m_UserStatusPopupView.transform.parent = this.transform;
            }
            return m_UserStatusPopupView;
        }
    }

    /// <summary>
    /// A subclass can hold this false to keep the loading screen up after the bundles finish,
    /// because IsLoaded requires both.
    /// </summary>
    [SerializeField]
    protected bool m_IsLoaded = true;

    /// <summary>
    /// AddLoadingAssetBundleLabel skips labels already present, while the BGM adders and OnLoad
    /// append directly.
    /// </summary>
    private List<string> m_loadAssetBundleLabels = new List<string>();

    protected virtual void Awake()
    {

    }

    public bool IsOpenUserStatusPopupView()
    {
        return m_UserStatusPopupView != null && m_UserStatusPopupView.IsOpen();
    }

    protected virtual List<NetworkManager.Request> GetWillInitRequests(object param = null)
    {
        return null;
    }

    /// <summary>
    /// Only the wrapped success callbacks increment this, so OnWillInitWaiting finishes waiting
    /// only after every request has succeeded.
    /// </summary>
    private int m_willInitRequestSuccessCount;
    private List<NetworkManager.Request> m_willInitRequests;
    /// <summary>
    /// 最初に呼ぶ関数。独自に使用したい時には使ってください。
    /// </summary>
    public virtual void WillInit(object param, PostEffectManager.LoadingKind loadingKind)
    {
        // Clears the previous screen's sound labels and releases synchronously loaded bundles
        // before any new requests go out.
        Singleton<SoundManager>.I.ClearLoadedAssetBundleLabels();
        Singleton<ResourceManager>.I.ReleaseSyncAssetBundle();

        // 最初に取得するリクエストがあれば呼ぶ。
        m_willInitRequests = GetWillInitRequests(param);
        if (m_willInitRequests != null)
        {
            for (int i = 0; i < m_willInitRequests.Count; i++)
            {
                // Declared inside the loop body so each lambda captures its own request.
                var request = m_willInitRequests[i];

                // Re-wraps the request so that the original success callback runs first and the
                // counter increments after it; the other fields are passed through unchanged, and
                // force: true is given.
                Singleton<NetworkManager>.I.Exec(
                    new NetworkManager.Request(
                        request.method, 
                        request.url,
                        request.postData,
                        request.progressCallback,
                        (Dictionary<string, object> obj) =>
                        {
                            request.ExecSuccessCallback(obj);
                            m_willInitRequestSuccessCount++;
                        },
                        request.failedCallback,
                        request.requestOptions,
                        request.showConnectionTime
                    ),
                    force: true
                );
            }
        }

        StartCoroutine(OnWillInitWaiting(param, loadingKind));
    }

    /// <summary>
    /// When GetWillInitRequests returned null the loop is skipped and OnInit and OnLoad run right
    /// away; otherwise they wait, checking once per frame.
    /// </summary>
    private IEnumerator OnWillInitWaiting(object param, PostEffectManager.LoadingKind loadingKind)
    {
        while (m_willInitRequests != null && m_willInitRequestSuccessCount != m_willInitRequests.Count)
        {
            yield return null;
        }

        OnInit(param);

        OnLoad(param, loadingKind);
    }

    protected virtual bool IsLoaded()
    {
        // Maps bundle progress onto the range from m_initNowloadingRate to 1. For example, with a
        // start of 0.2 and progress of 0.5, the rate is 0.8 × 0.5 + 0.2 = 0.6.
        Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate((1f - m_initNowloadingRate) * Singleton<ResourceManager>.I.loadingProgress + m_initNowloadingRate);
        if (!IsAssetBundleLoaded() || !m_IsLoaded)
        {
            return false;
        }

        // ここでtrueを返すと直ぐにロードを止める
        Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate(1f);
        return true;
    }
    /// <summary>
    /// Returns true for an empty label list.
    /// </summary>
    protected bool IsAssetBundleLoaded()
    {
        foreach (var resource in m_loadAssetBundleLabels)
        {
            if (!Singleton<AssetBundleManager>.I.IsLoaded(resource))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Captured in OnLoad, right after the bar has been reset to 0.
    /// </summary>
    private float m_initNowloadingRate;
    /// <summary>
    /// ローディングを始める。
    /// </summary>
    /// <param name="param"></param>
    public virtual void OnInit(object param)
    {
        Singleton<PostEffectManager>.I.DeactiveDoF();
        // Folds the server alter-bundle prefabs into m_commonEffectPrefabs and adds their labels,
        // so _ParseAlterBundleInfo must already have run; WillInit's wait makes sure of that.
        InitEffectMapping(ref m_commonEffectMapping, m_commonEffectPrefabs);

        if (m_depthPriorityPanels != null)
        {
            m_commonEffectMapping.AddDepthPriorityPanels(m_depthPriorityPanels);
        }
    }

    protected virtual void AddLoadingAssetBundleLabels(List<AssetBundleLabel> paths)
    {
        foreach (var path in paths)
        {
            AddLoadingAssetBundleLabel(path.ToString());
        }
    }

    /// <summary>
    /// List.Contains does a linear check that keeps each label at most once.
    /// </summary>
    protected virtual void AddLoadingAssetBundleLabel(string path)
    {
        if (!m_loadAssetBundleLabels.Contains(path))
        {
            m_loadAssetBundleLabels.Add(path);
        }
    }

    protected virtual void AddLoadingAssetBundleLabels(List<string> paths)
    {
        foreach (var path in paths)
        {
            AddLoadingAssetBundleLabel(path);
        }
    }

    protected virtual void AddLoadingBgmIds(List<BgmId> bgmIds)
    {
        foreach (var bgmId in bgmIds)
        {
            m_loadAssetBundleLabels.Add(PartialAssetBundleLabel.Sounds__Bgm__ + bgmId.ToString());
        }
    }

    protected virtual void AddLoadingBgmId(BgmId bgmId)
    {
        m_loadAssetBundleLabels.Add(PartialAssetBundleLabel.Sounds__Bgm__ + bgmId.ToString());
    }

    protected virtual void AddLoadingSeAndJingleAssetBundleLabels(List<AssetBundleLabel> paths)
    {
        foreach (var path in paths)
        {
            // SoundManager's label list is cleared at the start of each WillInit, so these
            // registrations last for one screen.
            AddLoadingAssetBundleLabel(path.ToString());
            Singleton<SoundManager>.I.AddLoadedAssetBundleLabels(path);
        }
    }

    /// <summary>
    /// Resets the bar, appends the main BGM label when there is one and always appends DataV66,
    /// then starts one async load over every collected label and polls for completion.
    /// </summary>
    protected virtual void OnLoad(object param, PostEffectManager.LoadingKind loadingKind)
    {
        Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate(0f);
        m_initNowloadingRate = Singleton<PostUIView>.I.nowloadingView.GetNowloadingRate();

        var mainBgmId = GetMainBgmId();
        if (mainBgmId != BgmId.None)
        {
            m_loadAssetBundleLabels.Add(PartialAssetBundleLabel.Sounds__Bgm__ + mainBgmId.ToString());
        }

        m_loadAssetBundleLabels.Add (AssetBundleLabel.DataV66.ToString ());
        Singleton<ResourceManager>.I.LoadAssetBundleAsync(m_loadAssetBundleLabels);
        StartCoroutine(OnLoadWaiting(param, loadingKind));
    }

    protected abstract BgmId GetMainBgmId();

    private IEnumerator OnLoadWaiting(object param, PostEffectManager.LoadingKind loadingKind)
    {
        float startTime = Time.time;
        // Polls IsLoaded every frame; it also keeps the bar updated.
        while (!IsLoaded())
        {
            yield return null;
        }
        var mainBgmId = GetMainBgmId();
        if (mainBgmId != BgmId.None)
        {
            Singleton<SoundManager>.I.PlayBgm(mainBgmId, false, 1.8f);
        }
        // OnLoaded runs before the 0.1 s pause and the 0.6 s fade. OnLoadedFadeInFinish runs
        // before ready becomes true, so Update is still off during it.
        OnLoaded(param);
        yield return new WaitForSeconds(0.1f);
        Singleton<PostEffectManager>.I.FadeIn(() =>
        {
            OnLoadedFadeInFinish();
            m_ready = true;
        }, 0.6f);
    }

    /// <summary>
    /// Opens a tutorial if one is triggered for this controller, always hides both arrows when a
    /// TutorialManager exists, and starts the tips image load; overrides call base for these.
    /// </summary>
    protected virtual void OnLoaded(object param)
    {
                
        if (Singleton<TutorialManager>.HasInstance())
        {
            var id = Singleton<TutorialManager>.I.IsTriggerOpenControllerLoad(controllerName);
            if (id != TutorialId.None)
            {
                Singleton<TutorialManager>.I.Open(id);
            }
            Singleton<TutorialManager>.I.SetArrow(false);
            Singleton<TutorialManager>.I.SetArrow3d(false);
        }
        Singleton<PostUIView>.I.nowloadingView.TipsImageLoadAsync();
    }

    protected virtual void OnLoadedFadeInFinish()
    {
    }

    public virtual void OnRefresh() { }

    public virtual void OnSync(Dictionary<string, object> dic)
    {

    }

    protected virtual void Update()
    {
        if (!m_ready) return;

        // The subclass update runs before the tutorial update in each frame.
        OnUpdate();

        if (Singleton<TutorialManager>.HasInstance())
        {
            Singleton<TutorialManager>.I.OnUpdate();
        }
    }

    protected virtual void LateUpdate()
    {
        if (!m_ready) return;

        OnLateUpdate();
    }

    protected virtual void OnUpdate()
    {

    }
    protected virtual void OnLateUpdate()
    {

    }

    public virtual void OnFinal()
    {
        // Cleared first so that Update and LateUpdate stop before the web view is closed, bundle
        // loading is stopped and response callbacks are disabled.
        m_ready = false;
        if (WebViewPopup.isOpen)
        {
            Singleton<WebViewPopup>.I.Close();
        }
        Singleton<ResourceManager>.I.StopLoadingAssetBundles();
        Singleton<NetworkManager>.I.DisableResponseCallbacks();
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void OnApplicationPause(bool pause)
    {

    }

    public virtual void HandleTouchEvent()
    {
    }

    // タイムアウト付き関数
    protected void SetTimeOut(float sec, System.Action func)
    {
        // Schedules nothing when the game object is inactive, since no coroutine could run on it.
        if (this.gameObject.GetActive())
        {
            StartCoroutine(_SetTimeOut(sec, func));
        }
    }

    IEnumerator _SetTimeOut(float sec, System.Action func)
    {
        yield return new WaitForSeconds(sec);

        // Unity's overloaded equality makes this false once the controller is destroyed, so the
        // callback is skipped if the object dies during the wait.
        if (this != null)
        {
            func();
        }
    }

    protected virtual void OnApplicationQuit() { }

    [System.Serializable]
    protected class CommonEffectPrefab : GameObjectPrefab<CommonEffectType> {
    }
    /// <summary>
    /// Values other than None are the int keys looked up in m_alterBundlePrefabMap, so
    /// PreChipRecovery matches a server typeVal of 1005.
    /// </summary>
    protected enum CommonEffectType
    {
        None,
        /// <summary>
        /// 大勝金額強制
        /// </summary>
        TotalWin = 1000,
        /// <summary>
        /// 大負け金額強制
        /// </summary>
        TotalLose = 1001,
        /// <summary>
        /// 全負け時吐息
        /// </summary>
        LostAllChip = 1002,
        /// <summary>
        /// 大勝ち金額5千以上
        /// </summary>
        TotalWinOver5000 = 1003,
        /// <summary>
        /// 大勝ち金額1万以上
        /// </summary>
        TotalWinOver10000 = 1004,
        /// <summary>
        /// ﾁｯﾌﾟ復活開始時
        /// </summary>
        PreChipRecovery = 1005
    }

    [SerializeField]
    protected List<CommonEffectPrefab> m_commonEffectPrefabs = new List<CommonEffectPrefab>();
    protected GameObjectMapping<CommonEffectType, CommonEffectPrefab> m_commonEffectMapping;
    /// <summary>
    /// Keyed by each prefab's typeVal; Dictionary.Add throws if the same key is parsed twice into
    /// one instance.
    /// </summary>
    protected Dictionary<int, AlterBundlePrefab> m_alterBundlePrefabMap = new Dictionary<int, AlterBundlePrefab>();
    protected Dictionary<string, AlterBundleSprite> m_alterBundleSpriteMap = new Dictionary<string, AlterBundleSprite>();
    protected Dictionary<string, AlterBundleOption> m_alterBundleOptionMap = new Dictionary<string, AlterBundleOption>();

    protected List<BgmId> m_alterBundleBgmIds = new List<BgmId>();
    public Dictionary<int, AlterBundlePrefab> alterBundlePrefabMap { get { return m_alterBundlePrefabMap; } }

    protected List<long> m_selectBets = new List<long> { 1L, 5L, 10L, 50L, 100L, 500L, 1000L, 5000L, 10000L, 50000L };

    protected BgmId m_alterBundleBgmId;
    protected GameStartEffect m_gameStartEffect;

    [SerializeField]
    protected List<DepthPriorityPanel> m_depthPriorityPanels;

    /// <summary>
    /// Returns the panel of the first entry with a matching priority, or null when none matches.
    /// </summary>
    protected UIPanel GetDepthPriorityPanel(DepthPriority depthPriority)
    {
        foreach (var item in m_depthPriorityPanels)
        {
            if (item.depthPriority == depthPriority)
            {
                return item.panel;
            }
        }

        return null;
    }
    protected Transform GetDepthPriorityTrans(DepthPriority depthPriority)
    {
        var panel = GetDepthPriorityPanel(depthPriority);
        return panel.cachedTransform;
    }

    /// <summary>
    /// Each section is optional, and a missing or wrongly typed section is skipped. bgmIds replaces
    /// the stored list only when present, yet AddLoadingBgmIds runs either way. Sound names that
    /// are not AssetBundleLabel members are dropped.
    /// </summary>
    protected virtual void _ParseAlterBundleInfo(Dictionary<string, object> dic)
    {
        //prefabs
        if (dic.ContainsKey("prefabs"))
        {
            var prefabDic = dic["prefabs"] as Dictionary<string, object>;
            if (prefabDic != null)
            {
                foreach (var key in prefabDic)
                {
                    AlterBundlePrefab prefab = new AlterBundlePrefab(key.Key, key.Value);
                    m_alterBundlePrefabMap.Add(prefab.typeVal, prefab);
                }
            }
        }

        //sprites
        if (dic.ContainsKey("sprites"))
        {
            var spriteDic = dic["sprites"] as Dictionary<string, object>;
            if (spriteDic != null)
            {
                foreach (var key in spriteDic)
                {
                    var sprite = new AlterBundleSprite(key.Value);
                    m_alterBundleSpriteMap.Add(key.Key, sprite);
                }
            }
        }

        object bgmIdsData = null;
        if (dic.TryGetValue("bgmIds", out bgmIdsData))
        {
            var bgmIds = Util.ConvertListInt(bgmIdsData);
            m_alterBundleBgmIds.Clear();
            foreach (var id in bgmIds)
            {
                m_alterBundleBgmIds.Add((BgmId)id);
            }
        }
        AddLoadingBgmIds(m_alterBundleBgmIds);

        //options
        if (dic.ContainsKey("options"))
        {
            var optionDic = dic["options"] as Dictionary<string, object>;
            if (optionDic != null)
            {
                foreach (var key in optionDic)
                {
                    var option = new AlterBundleOption(key.Value);
                    m_alterBundleOptionMap.Add(key.Key, option);
                }
            }
        }

        //sounds
        if (dic.ContainsKey("sounds"))
        {
            var soundAssetBundleLabels = dic["sounds"] as List<object>;
            if (soundAssetBundleLabels != null)
            {
                foreach (var soundAssetBundleLabel in soundAssetBundleLabels)
                {
                    if (System.Enum.IsDefined(typeof (AssetBundleLabel), soundAssetBundleLabel))
                    {
                        string name = soundAssetBundleLabel as string;
                        AssetBundleLabel label = (AssetBundleLabel)System.Enum.Parse(typeof (AssetBundleLabel), name);
                        AddLoadingSeAndJingleAssetBundleLabels(new List<AssetBundleLabel>{label});
                    }
                }
            }
        }

        //start effect
        if (dic.ContainsKey("startEffect"))
        {
            var effectDic = dic["startEffect"];
            if (effectDic != null)
            {
                // The raw value is passed as is; only a null value is filtered here.
                m_gameStartEffect = new GameStartEffect(effectDic);
            }
        }
    }
		
    protected void InitEffectMapping<T,U>(ref GameObjectMapping<T,U> mapping, List<U> prefabs)
        where T : struct, System.IComparable, System.IFormattable, System.IConvertible
		where U : GameObjectPrefab< T >, new()
    {
        AlterBundlePrefab<T, U>(prefabs);
        mapping = new GameObjectMapping<T, U>(prefabs);
        AddLoadingAssetBundleLabels(getAlterBundleLabels());
    }

    /// <summary>
    /// For each server prefab whose typeVal is defined in T, it finds the entry with that Type, or
    /// appends a new one, and points it at the server label and name. For example, 1005 with
    /// CommonEffectType retargets PreChipRecovery, while an undefined value is skipped.
    /// </summary>
    protected void AlterBundlePrefab<T, U>(List<U> prefabs)
        where T : struct, System.IComparable, System.IFormattable, System.IConvertible
        where U : GameObjectPrefab<T>, new()
    {
        if (m_alterBundlePrefabMap != null)
        {
            foreach (AlterBundlePrefab value in m_alterBundlePrefabMap.Values)
            {
                if (!System.Enum.IsDefined (typeof(T), value.typeVal))
                {
                    continue;
                }
                object typeVal = System.Enum.Parse (typeof(T), value.typeVal.ToString ());

                U prefab = prefabs.Find((U x) => {
                    return x.Type.CompareTo (typeVal) == 0;
                });
                if (prefab == null)
                {
                    prefab = new U();
                    prefabs.Add(prefab);
                }
                prefab.SetAssetBundle((T)typeVal, value.label, value.name);
            }
        }
    }

    /// <summary>
    /// Collects the labels of prefabs flagged load and of every sprite; the HashSet keeps each
    /// label once.
    /// </summary>
    protected List<string> getAlterBundleLabels()
    {
        HashSet<string> set = new HashSet<string>();
        if (m_alterBundlePrefabMap != null)
        {
            foreach (AlterBundlePrefab value in m_alterBundlePrefabMap.Values.Where (x => x.load == true))
            {
                set.Add (value.label);
            }
        }
        if (m_alterBundleSpriteMap != null)
        {
            foreach (AlterBundleSprite value in m_alterBundleSpriteMap.Values)
            {
                set.Add(value.label);
            }
        }
        return set.ToList();
    }

    protected BgmId GetBgmId(int index = 0)
    {
        // An index at or beyond the count returns None. With one stored id, index 1 gives None.
        if (m_alterBundleBgmIds.Count <= index)
        {
            return BgmId.None;
        }
        return m_alterBundleBgmIds[index];
    }

    /// <summary>
    /// Returns null when the map lacks the key.
    /// </summary>
    protected AlterBundlePrefab getAlterBundlePrefab(int key)
    {
        if (m_alterBundlePrefabMap == null || !m_alterBundlePrefabMap.ContainsKey(key))
        {
            return null;
        }
        return m_alterBundlePrefabMap[key];
    }
}
