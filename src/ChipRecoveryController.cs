/*
 * Plays a scripted talk sequence after the player has lost all chips, then returns to a casino
 * controller. Before init it needs a RecoveryResult parameter: without one it switches straight to
 * the online casino, and with one it queues a bundle-info request for the source game so that
 * server-supplied prefabs, sprites and sounds are parsed before loading. After assets load,
 * OnLoaded builds one of two action lists depending on whether winChip is positive. The recovery
 * action runs PreChipRecoveryEffect before crediting. Touches reach the talk player only once it
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChipRecoveryController : ControllerAbstruct
{
    [SerializeField]
    private Camera m_cam2dNGUI;

    private TalkPlayer m_talkPlayer = null;
    /// <summary>
    /// Loads the prefab under this transform on first read and caches it; HandleTouchEvent reads
    /// the field instead, so touches arriving before the first read are dropped.
    /// </summary>
    public TalkPlayer talkPlayer
    {
        get
        {
            if (m_talkPlayer != null) return m_talkPlayer;
            Util.GetResourceObject(ref m_talkPlayer, "prefabs/View/Common/TalkPLayer", transform, Vector3.zero);
            return m_talkPlayer;
        }
    }

    private Transform parent2dNGUI { get { return m_cam2dNGUI.transform.parent; } }

    /// <summary>
    /// With no main BGM, OnLoad adds no BGM bundle and OnLoadWaiting starts no track; OnInit also
    /// stops whatever sound was playing.
    /// </summary>
    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }

    /// <summary>
    /// Registered in OnInit; the base label adder ignores a label already in the list.
    /// </summary>
    private static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Animations__Character__CommonV42,
        AssetBundleLabel.Sprites__ChipRecovery,
    };

    /// <summary>
    /// Besides joining the load list, each of these labels is handed to SoundManager by
    /// AddLoadingSeAndJingleAssetBundleLabels.
    /// </summary>
    private static readonly List<AssetBundleLabel> loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Sounds__Se__ChipRecovery,
        AssetBundleLabel.Sounds__Se__Casino,
    };

    private RecoveryResult m_recoveryResult;
    /// <summary>
    /// Stores the result before any later step runs, since OnLoaded and the finish callback both
    /// read it. If the parameter is not a RecoveryResult, it switches controllers and returns null,
    /// so WillInit queues no requests.
    /// </summary>
    protected override List<NetworkManager.Request> GetWillInitRequests(object param = null)
    {
        m_recoveryResult = param as RecoveryResult;
        if (m_recoveryResult == null)
        {
            Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino);
            return null;
        }

        var requests = base.GetWillInitRequests(param);
        if (requests == null) requests = new List<NetworkManager.Request>();

        // The response fills the alter-bundle maps. WillInit counts this success before calling
        // OnInit, so the effect mapping built there already sees a server-supplied PreChipRecovery
        // prefab.
        requests.Add(new NetworkManager.Request(
            NetworkManager.Request.Method.Post, "/ajax/onlinegameapp/getbundleinfo",
            new string[] { "gameId", m_recoveryResult.fromGameId.ToString(), "isChipRecovery", "1" },
            null,
            (Dictionary<string, object> dic) =>
            {
                _ParseAlterBundleInfo(dic);
            }
        ));
        return requests;
    }

    public override void OnInit(object param)
    {
        base.OnInit(param);

        // Added after base.OnInit, which has already added the alter-bundle labels; OnLoad later
        // loads all of them together.
        AddLoadingAssetBundleLabels (loadingAssetBundleLabels);
        AddLoadingSeAndJingleAssetBundleLabels (loadingSeAndJingleAssetBundleLabels);

        Singleton<SoundManager>.I.StopSound();
    }

    protected override void OnLoaded(object param)
    {
        base.OnLoaded(param);

        var trackIds = new TalkChara[] { new TalkChara(1, 3010101) };
        var anims = new[] { Util.GetTutorialAnimationKind("LOST_ALL_CHIP_RECOVERY_MESAGE_01"),
            Util.GetTutorialAnimationKind("LOST_ALL_CHIP_RECOVERY_MESAGE_02"),
            Util.GetTutorialAnimationKind("LOST_ALL_CHIP_RECOVERY_MESAGE_03"),
            Util.GetTutorialAnimationKind("LOST_ALL_CHIP_RECOVERY_MESAGE_04"),
            Util.GetTutorialAnimationKind("LOST_ALL_CHIP_RECOVERY_MESAGE_05"),
            Util.GetTutorialAnimationKind("LOST_ALL_CHIP_RECOVERY_MESAGE_06"),
        };
        var texts = new[] { 
            Util.GetTutorialString ("LOST_ALL_CHIP_RECOVERY_MESAGE_01"),
            Util.GetTutorialString ("LOST_ALL_CHIP_RECOVERY_MESAGE_02"),
            Util.GetTutorialString ("LOST_ALL_CHIP_RECOVERY_MESAGE_03"),
            Util.GetTutorialString ("LOST_ALL_CHIP_RECOVERY_MESAGE_04"),
            Util.GetTutorialString ("LOST_ALL_CHIP_RECOVERY_MESAGE_05"),
            Util.GetTutorialString ("LOST_ALL_CHIP_RECOVERY_MESAGE_06"),
        };
        // Both lists share the first six actions: messages 01–03, a 0.2 s wait, a hide and the
        // chip recovery. With winChip above 0 the list ends with message 04 (7 actions). With
        // winChip 0 or below it ends with messages 05 and 06 (8 actions).
        var actions = m_recoveryResult.winChip > 0 ? new TalkAction[]{
            new TalkActionSecretaryFukidashi (1, anims [0], texts [0], false),
            new TalkActionSecretaryFukidashi (1, anims [1], texts [1], false),
            new TalkActionSecretaryFukidashi (1, anims [2], texts [2], false),
            new TalkActionWait (0.2f),
            new TalkActionHide (),
            new TalkActionRecoveryChip (m_cam2dNGUI.transform.parent, m_recoveryResult, PreChipRecoveryEffect),
            new TalkActionSecretaryFukidashi (1, anims [3], texts [3], false),
        } : new TalkAction[]{
            new TalkActionSecretaryFukidashi (1, anims [0], texts [0], false),
            new TalkActionSecretaryFukidashi (1, anims [1], texts [1], false),
            new TalkActionSecretaryFukidashi (1, anims [2], texts [2], false),
            new TalkActionWait (0.2f),
            new TalkActionHide (),
            new TalkActionRecoveryChip (m_cam2dNGUI.transform.parent, m_recoveryResult, PreChipRecoveryEffect),
            new TalkActionSecretaryFukidashi (1, anims [4], texts [4], false),
            new TalkActionSecretaryFukidashi (1, anims [5], texts [5], false),
        };
        // When the last action finishes, control passes to the casino controller along with the
        // same recovery result.
        talkPlayer.Play(trackIds, actions, false, false, () =>
            {
                OnlineCasinoControllerAbstract.SwitchCasinoController(m_recoveryResult);
            });
    }

    /// <summary>
    /// Runs the effect only when the server bundle info listed a PreChipRecovery prefab and a
    /// parent is given; otherwise it invokes the callback at once. It polls every frame until
    /// LoadAsync reports the instance, then plays the prefab's sound and waits on prefab.Wait
    /// before calling back.
    /// </summary>
    IEnumerator PreChipRecoveryEffect(Transform parent, System.Action callback)
    {
        AlterBundlePrefab prefab;
        if (m_alterBundlePrefabMap.TryGetValue((int)ControllerAbstruct.CommonEffectType.PreChipRecovery, out prefab) && parent != null)
        {
            bool isLoaded = false;
            m_commonEffectMapping.LoadAsync(ControllerAbstruct.CommonEffectType.PreChipRecovery, (go) => { isLoaded = true; }, parent);
            while (!isLoaded)
            {
                yield return null;
            }
            prefab.PlaySound();
            yield return StartCoroutine(prefab.Wait());
        }
        callback();
    }

    protected override void OnLoadedFadeInFinish()
    {
        base.OnLoadedFadeInFinish();
    }

    public override void HandleTouchEvent()
    {
        // Null-checked because the talk player exists only after the talkPlayer getter has been
        // read.
        if (m_talkPlayer != null) m_talkPlayer.HandleTouchEvent();
    }

    protected override void OnDestroy()
    {
        m_talkPlayer = null;
    }
}
