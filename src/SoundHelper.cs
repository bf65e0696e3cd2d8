/*
 * Plays background music and sound effects, crossfading BGM between two AudioSources used in turn.
 * m_currentBgmAudioSourceNo marks the source now heard. PlayBgm loads the other source and fades
 * the current one out and the other in with iTween; the index flips only when the fade-in
 * completes. The normalize methods dip the current BGM volume and bring it back, for example
 * around a sound effect. PlayBgm and the effect players return early when the matching local
 * setting read from LocalDataManager converts to false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンド再生のヘルパークラス.
/// </summary>
[ExecuteInEditMode]
public class SoundHelper : MonoBehaviour {

    #region BGM用

    /// <summary>
    /// BGMコンポーネント二つ持たせる.
    /// </summary>
    private enum BgmAudioKind {
        /// <summary>
        /// Current is 0, the index Awake starts from; the switching code uses only indices 0 and 1.
        /// </summary>
        Current = 0,
        Next,
        Count
    }

    /// <summary>
    /// ヘルパ-内部で保持するBGM用Audio管理クラス.
    /// </summary>
    [System.Serializable]
    class BgmAudioSource {
        /// <summary>
        /// BGMのオーディオソース.
        /// </summary>
        public AudioSource audioSource;

        /// <summary>
        /// デフォルトの再生音量.
        /// </summary>
        public float defaultVolume;
    }

    /// <summary>
    /// BGM情報.
    /// </summary>
    [SerializeField]
    List<BgmAudioSource> m_bgmAudioSources = new List<BgmAudioSource>();

    /// <summary>
    /// 現在のBGM番号.
    /// </summary>
    [SerializeField]
    int m_currentBgmAudioSourceNo;

    #endregion

    #region SE用

    /// <summary>
    /// SEのオーディオソース.
    /// </summary>
    [SerializeField]
    AudioSource m_soundAudioSource;

    #endregion

    /// <summary>
    /// IDによるBGMタグ設定.
    /// </summary>
    public BgmTagList bgmTagList;

    /// <summary>
    /// IDによるSEタグ設定.
    /// </summary>
    public SoundTagList soundTagList;

    #region BGM

    /// <summary>
    /// 次のBGM番号.
    /// </summary>
    int nextBgmAudioSourceNo {
        get {
            // Any current index other than 0 maps to 0, so the pair alternates 0, 1, 0 and so on.
            if ( m_currentBgmAudioSourceNo == 0 ) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// BGM番号を切り替える.
    /// </summary>
    void RefreshCurrentBgmAudioSourceNo() {
        // Called only when a fade-in has finished, so the source that was next becomes current.
        m_currentBgmAudioSourceNo = nextBgmAudioSourceNo;
    }

    #endregion

    #region SE

    /// <summary>
    /// SEを鳴らす audioSource
    /// </summary>
    public AudioSource seAudioSource {
        // Exposes the same AudioSource that PlaySound and NormalizePlaySound use.
        get { return m_soundAudioSource; }
    }

    /// <summary>
    /// フェード種別.
    /// </summary>
    public enum FadeKind {
        None = 0,
        FadeIn,
        FadeOut,
    };

    #endregion

    #region シーンを跨いで使い回しのための処理

    /// <summary>
    /// 初期化処理.
    /// </summary>
    void Awake() {
        // 重複チェック
        AudioListener[] listeners = this.GetComponents<AudioListener>();
        // Each AudioListener on this object is switched off and then the first is switched back
        // on, so at most one listener here stays active; ExecuteInEditMode makes this run in the
        // editor too.
        foreach( var audioListener in listeners ) {
            audioListener.enabled = false;
        }
        if ( listeners.Length > 0 ) {
            listeners[ 0 ].enabled = true;
        }

        // 現在のBGMをデフォに
        m_currentBgmAudioSourceNo = (int)BgmAudioKind.Current;
    }

    #endregion


    #region BGM

    /// <summary>
    /// BGMを再生.
    /// </summary>
    /// <param name="bgm">BGM.</param>
    /// <param name="noLoop">ループの有無.</param>
    /// <param name="fadeTime">フェード時間.</param>
    public void PlayBgm( AudioClip bgm, bool noLoop, float fadeTime ) {

        // With the BGM setting off, the call returns before touching any source, so the current
        // track keeps playing.
        if (!Convert.ToBoolean(Singleton<LocalDataManager>.I.CheckLocalSettingOnOffBgm()))
        {
            return;
        }

        // Crossfading needs both slots; with fewer than two entries nothing happens.
        if( m_bgmAudioSources.Count < 2 ) {
            return;
        }

        //同じBGMが設定されていたら新しく設定しない。

        if( m_bgmAudioSources[ m_currentBgmAudioSourceNo ] != null ) {
            // Only the current source is compared: asking for the clip already playing there
            // neither restarts nor refades it.
            if( m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.clip == bgm &&
                m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.isPlaying ) {
                return;
            }
        }

        // 次に流す曲を差し替える.
        m_bgmAudioSources[ nextBgmAudioSourceNo ].audioSource.clip = bgm;

        // 次の曲のループ設定.
        m_bgmAudioSources[ nextBgmAudioSourceNo ].audioSource.loop = !noLoop;

        // 切り替え時にフェード.
        iTween.Stop( gameObject );
        // The iTween.Stop above cancels any fade or normalize tween on this object; then the
        // current source fades out while the next fades in over the same time. A null bgm leaves
        // the next clip empty, so FadeInBgm returns and the call acts as a fade-out.
        FadeOutBgm( fadeTime );
        FadeInBgm( fadeTime );
    }

    /// <summary>
    /// 現在のBGMのフェードアウト.
    /// </summary>
    /// <param name="fadeTime">フェードさせる時間</param>
    void FadeOutBgm( float fadeTime ) {

        // There is nothing to fade when the current source has no clip, as for the first BGM or
        // after a stop.
        if( m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.clip == null ) {
            return;
        }

        // A zero or negative time stops the track at once.
        if( fadeTime <= float.Epsilon ) {
            CompleteFadeOutBgm();
            return;
        }

        // The update and completion callbacks are named by string, so iTween finds them on this
        // GameObject by name; renaming them breaks the fade.
        iTween.ValueTo( gameObject, iTween.Hash(
            "from", m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.volume,
            "to", 0.0f,
            "time", (float)fadeTime,
            "onupdate", "UpdateFadeOutBgmVolumeHandler",
            "oncomplete", "CompleteFadeOutBgm",
            "easetype", iTween.EaseType.easeInOutQuad
        ) );
    }

    /// <summary>
    /// 次のBGMのフェードイン.
    /// </summary>
    /// <param name="fadeTime">フェードさせる時間</param>
    void FadeInBgm( float fadeTime ) {

        if( m_bgmAudioSources[ nextBgmAudioSourceNo ].audioSource.clip == null ) {
            return;
        }

        // Instant switch: play at the default volume and flip the index straight away.
        if( fadeTime <= float.Epsilon ) {
            m_bgmAudioSources[ nextBgmAudioSourceNo ].audioSource.Play();
            UpdateFadeInBgmVolumeHandler( m_bgmAudioSources[ nextBgmAudioSourceNo ].defaultVolume );
            CompleteFadeInBgm();
            return;
        }

        // Playback starts at volume 0 so the new track is not heard at full level before the tween
        // begins.
        m_bgmAudioSources[ nextBgmAudioSourceNo ].audioSource.Play();
        UpdateFadeInBgmVolumeHandler( 0.0f );

        iTween.ValueTo( gameObject, iTween.Hash(
            "from", 0.0f,
            "to", m_bgmAudioSources[ nextBgmAudioSourceNo ].defaultVolume,
            "time", (float)fadeTime,
            "onupdate", "UpdateFadeInBgmVolumeHandler",
            "oncomplete", "CompleteFadeInBgm",
            "easetype", iTween.EaseType.easeInOutQuad
        ) );
    }

    /// <summary>
    /// BGMのフェードアウトが完了.
    /// </summary>
    void CompleteFadeOutBgm() {
        // Clearing the clip makes later FadeOutBgm and normalize calls return early until another
        // track plays on this source.
        m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.Stop();
        m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.clip = null;
    }

    /// <summary>
    /// BGMのフェードアウト更新.
    /// </summary>
    /// <param name="value"></param>
    void UpdateFadeOutBgmVolumeHandler( float value ) {
        m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.volume = value;
    }

    /// <summary>
    /// BGMのフェードインが完了.
    /// </summary>
    void CompleteFadeInBgm() {
        // BGM切り替わり完了タイミングで BGM番号を切り替える.
        RefreshCurrentBgmAudioSourceNo();
    }

    /// <summary>
    /// BGMのフェードイン更新.
    /// </summary>
    /// <param name="value"></param>
    void UpdateFadeInBgmVolumeHandler( float value ) {
        // Writes to the next source, which is why the index may flip only after the fade-in
        // completes.
        m_bgmAudioSources[ nextBgmAudioSourceNo ].audioSource.volume = value;
    }

    /// <summary>
    /// 指定した音量と時間でBGMをノーマライズする.
    /// </summary>
    /// <param name="normalizeVolume">ノーマライズする音量.</param>
    /// <param name="normalizeTime">ノーマライズする秒数.</param>
    public void NormalizeBgm( float normalizeVolume, float normalizeTime ) {
        // Starts the dip and the return one after the other in the same call.
        NormalizeDownBgm( normalizeVolume, normalizeTime );
        NormalizeUpBgm( normalizeVolume, normalizeTime );
    }

    /// <summary>
    /// 指定した音量と時間にBGM音量を変える.
    /// </summary>
    /// <param name="normalizeVolume">ボリューム.</param>
    /// <param name="normalizeTime">変化させる時間.</param>
    void NormalizeDownBgm( float normalizeVolume, float normalizeTime ) {

        if( m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.clip == null ) {
            return;
        }

        // A zero time leaves the volume unchanged, since there is no instant path here.
        if( normalizeTime <= float.Epsilon ) {
            return;
        }

        iTween.ValueTo( gameObject, iTween.Hash(
            "from", m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.volume,
            "to", normalizeVolume,
            "time", (float)normalizeTime,
            "onupdate", "UpdateNormalizeBgmVolumeHandler",
            "easetype", iTween.EaseType.easeInOutQuad
        ) );
    }

    /// <summary>
    /// 規定の音量に戻す.
    /// </summary>
    /// <param name="normalizeVolume">一旦変更するボリューム.</param>
    /// <param name="normalizeTime">変更する時間.</param>
    void NormalizeUpBgm( float normalizeVolume, float normalizeTime ) {

        if( m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.clip == null ) {
            return;
        }

        if( normalizeTime <= float.Epsilon ) {
            return;
        }

        // The volume jumps to normalizeVolume, then rises to the default: with default 0.8,
        // normalizeVolume 0.3 and time 0.5, it drops to 0.3 and climbs back to 0.8 over half a
        // second.
        UpdateNormalizeBgmVolumeHandler( normalizeVolume );

        iTween.ValueTo( gameObject, iTween.Hash(
            "from", m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.volume,
            "to", m_bgmAudioSources[ m_currentBgmAudioSourceNo ].defaultVolume,
            "time", (float)normalizeTime,
            "onupdate", "UpdateNormalizeBgmVolumeHandler",
            "easetype", iTween.EaseType.easeInOutQuad
        ) );
    }

    /// <summary>
    /// ボリューム変更更新.
    /// </summary>
    /// <param name="value"></param>
    void UpdateNormalizeBgmVolumeHandler( float value ) {
        // Acts on the current source, unlike the fade-in handler.
        m_bgmAudioSources[ m_currentBgmAudioSourceNo ].audioSource.volume = value;
    }

    /// <summary>
    /// BGMの停止.
    /// </summary>
    /// <param name="fadeTime">フェードさせる時間(0の場合、即)</param>
    public void StopBgm( float fadeTime = 0 ) {
        // Only the current source is faded and its clip cleared; the index does not flip, so the
        // next PlayBgm loads the other slot.
        FadeOutBgm( fadeTime );
    }

    #endregion

    #region SE

    /// <summary>
    /// SEを再生.
    /// </summary>
    /// <param name="sound">SE.</param>
    /// <param name="seVolume">音量.</param>
    public void PlaySound( AudioClip sound, float seVolume ) {

        if (!Convert.ToBoolean(Singleton<LocalDataManager>.I.CheckLocalSettingSoundEffect()))
        {
            return;
        }

        // PlayOneShot lets effects overlap on the single source; seVolume scales this shot only.
        m_soundAudioSource.PlayOneShot( sound, seVolume );
    }

    /// <summary>
    /// SEをBGMをへこませながら再生.
    /// </summary>
    public void NormalizePlaySound( AudioClip sound, float normalizeVolume, float normalizeTime ) {

        if (!Convert.ToBoolean(Singleton<LocalDataManager>.I.CheckLocalSettingSoundEffect()))
        {
            return;
        }

        // The effect plays between starting the dip and starting the return, at a volume scale of
        // 1.
        NormalizeDownBgm( normalizeVolume, normalizeTime );
        m_soundAudioSource.PlayOneShot( sound );
        NormalizeUpBgm( normalizeVolume, normalizeTime );
    }

    /// <summary>
    /// SEの停止.
    /// </summary>
    public void StopSound() {
        m_soundAudioSource.Stop();
    }
    #endregion

}
