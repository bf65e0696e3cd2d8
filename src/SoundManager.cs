/*
 * Singleton that plays BGM and sound effects through a SoundHelper, which it finds or creates on
 * first use. Each play of a sound id is counted, and a second play is refused until
 * ClearSoundCount resets the counts. Effect clips are searched in the cache, then in the loaded
 * asset-bundle labels plus the common label, then in Resources, and the result is cached even when
 * null. Looping effects are recorded so StopSound can stop them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays BGM and sound effects by id through the main SoundHelper, and counts the sounds played each frame.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    /// <summary>
    /// How often one sound may start in one frame.
    /// </summary>
    private const int SameFrameSoundMax = 1;

    /// <summary>
    /// Serialized reference; when it is empty, mainSoundHelper fills it on first access.
    /// </summary>
    [SerializeField]
    private SoundHelper m_mainSoundHelper;

    /// <summary>
    /// Keyed by sound id; it also holds null results, so a missing clip is not searched again until
    /// the cache is cleared.
    /// </summary>
    private Dictionary<int, AudioClip> m_soundCache = new Dictionary<int, AudioClip>();
    /// <summary>
    /// Plays per sound id; only ClearSoundCount resets them.
    /// </summary>
    private Dictionary<int, int> m_soundCounts = new Dictionary<int, int>();
    private List<AssetBundleLabel> m_loadedAssetBundleLabels = new List<AssetBundleLabel>();
    /// <summary>
    /// Sources started with loop set; StopSound stops and clears them.
    /// </summary>
    private List<AudioSource> m_loopSources = new List<AudioSource>();

    public SoundHelper mainSoundHelper
    {
        get
        {
            // Uses the serialized helper, else one among the children, else a new one added to
            // this object.
            if (m_mainSoundHelper == null)
            {
                m_mainSoundHelper = GetComponentInChildren<SoundHelper>();
                if (m_mainSoundHelper == null)
                {
                    m_mainSoundHelper = gameObject.AddComponent<SoundHelper>();
                }
            }
            return m_mainSoundHelper;
        }
    }

    public GameObject objMainSoundHelper { get { return mainSoundHelper.gameObject; } }

    public int GetSoundCount(int soundId)
    {
        int count;
        m_soundCounts.TryGetValue(soundId, out count);
        return count;
    }

    public void ClearSoundCount()
    {
        m_soundCounts.Clear();
    }

    public void ClearSoundCommonCache()
    {
        m_soundCache.Clear();
    }

    public void AddLoadedAssetBundleLabels(AssetBundleLabel label)
    {
        if (!m_loadedAssetBundleLabels.Contains(label))
        {
            m_loadedAssetBundleLabels.Add(label);
        }
    }

    public void ClearLoadedAssetBundleLabels()
    {
        m_loadedAssetBundleLabels.Clear();
        // The clip cache is cleared too, since cached clips may come from these labels' bundles.
        m_soundCache.Clear();
    }

    public void PlayBgm(BgmId bgmId, bool noLoop, float fadeTime)
    {
        // None and Ignore return early, leaving the current BGM playing.
        if (bgmId == BgmId.None || bgmId == BgmId.Ignore)
        {
            return;
        }
        AudioClip clip;
        string label = PartialAssetBundleLabel.Sounds__Bgm__ + bgmId.ToString();
        // The bundle under the BGM's label is tried first, then Resources under the same name.
        if (!Singleton<AssetBundleManager>.I.TryGetValue<AudioClip>(label, bgmId.ToString(), out clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/Bgm/" + bgmId.ToString());
        }
        mainSoundHelper.PlayBgm(clip, noLoop, fadeTime);
    }

    public void StopBgm(float fadeTime = 0f)
    {
        mainSoundHelper.StopBgm(fadeTime);
    }

    public void PlaySound(int soundId, bool loop = false, bool ignoreSoundCount = false, float volume = 1f)
    {
        PlaySoundWithHelper(mainSoundHelper, soundId, loop, ignoreSoundCount, volume);
    }

    public void PlaySoundWithHelper(SoundHelper soundHelper, int soundId, bool loop = false, bool ignoreSoundCount = false, float volume = 1f)
    {
        // A null helper is rejected before counting, so it uses up no play.
        if (soundHelper == null || !CountSound(soundId, ignoreSoundCount))
        {
            return;
        }
        var clip = GetClip(soundId);
        if (loop)
        {
            // Loops play on the helper's effect source directly, so a new looped sound on the same
            // helper replaces the clip already there.
            var source = soundHelper.seAudioSource;
            source.clip = clip;
            source.loop = true;
            source.volume = volume;
            source.Play();
            m_loopSources.Add(source);
            return;
        }
        soundHelper.PlaySound(clip, volume);
    }

    public void NormalizePlaySound(int soundId, float normalizeVolume, float normalizeTime)
    {
        if (!CountSound(soundId, false))
        {
            return;
        }
        mainSoundHelper.NormalizePlaySound(GetClip(soundId), normalizeVolume, normalizeTime);
    }

    public void StopSound()
    {
        mainSoundHelper.StopSound();
        foreach (var source in m_loopSources)
        {
            // Sources destroyed since they were started are skipped.
            if (source != null)
            {
                source.Stop();
            }
        }
        m_loopSources.Clear();
    }

    private bool CountSound(int soundId, bool ignoreSoundCount)
    {
        int count = GetSoundCount(soundId);
        // With a limit of 1, the first play sees count 0 and goes ahead; a second play before
        // ClearSoundCount sees 1 and is refused. Plays that ignore the limit still raise the
        // count.
        if (!ignoreSoundCount && count >= SameFrameSoundMax)
        {
            return false;
        }
        m_soundCounts[soundId] = count + 1;
        return true;
    }

    private AudioClip GetClip(int soundId)
    {
        AudioClip clip;
        if (m_soundCache.TryGetValue(soundId, out clip))
        {
            return clip;
        }
        // Three digits with zero padding: id 7 gives "se_007" and 1234 gives "se_1234".
        string assetName = "se_" + soundId.ToString("D3");
        // A copy, so adding the common label does not change the stored list; the common label is
        // searched last.
        var labels = new List<AssetBundleLabel>(m_loadedAssetBundleLabels);
        labels.Add(AssetBundleLabel.Sounds__Se__Common);
        foreach (var label in labels)
        {
            // The first loaded label that holds the asset wins.
            if (Singleton<AssetBundleManager>.I.IsLoaded(label) && Singleton<AssetBundleManager>.I.TryGetValue<AudioClip>(label, assetName, out clip))
            {
                break;
            }
        }
        if (clip == null)
        {
            // The Resources fallback uses the same asset name under Sounds/Se.
            clip = Resources.Load<AudioClip>("Sounds/Se/" + assetName);
        }
        // Stored even when null.
        m_soundCache[soundId] = clip;
        return clip;
    }
}
