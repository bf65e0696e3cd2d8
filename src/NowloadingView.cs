/*
 * Controls the loading overlay: a connecting/downloading label, a full nowloading panel with
 * progress bar and optional tip, and a character animation shared by both. Connecting is reference
 * counted while downloading is an on/off flag, and RefreshDownloadingAndNowloading derives from
 * the two which label shows and whether the cycling connecting text runs. The character view must
 * be created by Init before LoadCharaAsync. A tip picked by TipsImageLoadAsync appears only if its
 * sprite has finished loading by the time the object is enabled. Hidden clears the download flag
 * and deactivates the whole overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NowloadingView : MonoBehaviour
{
    //　0.5秒
    private const float CONNECTION_ANIME_SECONDS = 0.5f;

    /// キャラアニメ
    [SerializeField]
    private UICharaView        m_uiCharaView;

    [SerializeField]
    UIPanel m_rootPanel;

    /// 「nowloading...」
    [SerializeField]
    UILabel m_nowloadingLabel;

    /// 「接続中….」
    [SerializeField]
    UILabel m_connectingLabel;

    /// 「nowloading...」＆その有効オブジェクト
    [SerializeField]
    GameObject      m_nowloadingObj;

    /// Tips＆その有効オブジェクト
    [SerializeField]
    GameObject      m_tipsObj;

    /// UIAnchor
    [SerializeField]
    UIAnchor        m_downloadingAnchor;

    /// UIAnchor
    [SerializeField]
    UIAnchor        m_connectingAnchor;

    /// UIAnchor
    [SerializeField]
    UIAnchor        m_nowloadingAnchor;

    /// UIAnchor
    [SerializeField]
    UIAnchor        m_charaAnchor;

    /// 自分の下に作成したオブジェクト
    [SerializeField]
    GameObject      m_charaRoot;

    /// UIAnchor
    [SerializeField]
    UIAnchor        m_tipsAnchor;

    /// Tipsの画像
    [SerializeField]
    SpriteRenderer  m_tipsImage;

    /// Tipsのテキスト
    [SerializeField]
    UILabel         m_tipsLabel;

    /// Tipsのタイトル
    [SerializeField]
    UILabel         m_tipsTitle;

    /// Tips,Nowloadinのバー
    [SerializeField]
    BarView         m_nowloadingBarView;

    /// 進捗率のラベル
    [SerializeField]
    UILabel         m_nowloadingProgressLabel;
    
    /// <summary>
    /// A single enumerator is created in Awake and reused for every start and stop, so restarting
    /// continues the text cycle from where it stopped rather than from its first step.
    /// </summary>
    IEnumerator m_startConnectingAnimationEnumerator;    
    
    // 準備に使う参照カウンタ
    [SerializeField]
    int     m_downloadingRef;
    /// <summary>
    /// Incremented by each ShowConnecting and decremented by each HideConnecting, never below zero;
    /// the download counter beside it is only ever set to 0 or 1.
    /// </summary>
    [SerializeField]
    int     m_connectingRef;

    // Tips
    Tips    m_nextTips;

    // Tips
    [SerializeField]
    GameObject  m_objTips;

    public NowloadingView()
    {
    }

    /// <summary>
    /// Resets both counters, which hides the label however many ShowConnecting calls are still
    /// outstanding.
    /// </summary>
    public void ClearRefCount()
    {
        m_downloadingRef = 0;
        m_connectingRef = 0;
        RefreshDownloadingAndNowloading();
    }

    private void RefreshDownloadingAndNowloading()
    {
        if( 0 == m_connectingRef)
        {
            StopCoroutine(m_startConnectingAnimationEnumerator);
        }

        // With both at zero the label hides, and the character hides too unless the nowloading
        // panel still uses it. Because downloading is at most 1, the download text wins only when
        // connecting is 0 or 1: downloading 1 with connecting 1 shows DOWNLOADING, while
        // downloading 1 with connecting 2 shows the connecting animation.
        if( 0 >= m_downloadingRef && 0 >= m_connectingRef)
        {
            StopCoroutine(m_startConnectingAnimationEnumerator);
            m_connectingLabel.gameObject.SetActive(false);

            if(!m_nowloadingObj.gameObject.activeSelf)
            {
                m_uiCharaView.gameObject.SetActive(false);
            }
        }
        else if(m_downloadingRef >= m_connectingRef)
        {
            StopCoroutine(m_startConnectingAnimationEnumerator);
            m_connectingLabel.text = Util.GetString("DOWNLOADING");
            m_connectingLabel.gameObject.SetActive(true);
            this.gameObject.SetActive(true);
            m_uiCharaView.gameObject.SetActive(true);
        }
        else
        {
            StopCoroutine(m_startConnectingAnimationEnumerator);
            m_connectingLabel.text = Util.GetString("CONNECTING");
            m_connectingLabel.gameObject.SetActive(true);
            this.gameObject.SetActive(true);
            m_uiCharaView.gameObject.SetActive(true);
            // Started after the label is set, so text is visible at once even though the reused
            // enumerator may resume mid-wait.
            StartCoroutine(m_startConnectingAnimationEnumerator);
        }
    }
    public void ShowConnecting(bool charaActive = true)
    {
        m_connectingRef++;
        RefreshDownloadingAndNowloading();
    }
    public void HideConnecting()
    {
        m_connectingRef--;
        // Extra Hide calls clamp at zero, so a single later ShowConnecting is enough to show the
        // label again.
        m_connectingRef = Mathf.Max(m_connectingRef, 0);
        RefreshDownloadingAndNowloading();
    }
    /// ダウンロード中
    public void ShowDownloading()
    {
        m_downloadingRef = 1;
        RefreshDownloadingAndNowloading();
    }
    public void HiddenDownloading()
    {
        if( 0 == m_downloadingRef)
        {
            return;
        }
        m_downloadingRef = 0;
        RefreshDownloadingAndNowloading();
    }
    public void ShowNowloading(bool showTips = true)
    {
        m_nowloadingBarView.gameObject.SetActive( true );
        m_nowloadingLabel.text = Util.GetString("NOWLOADING");
        m_nowloadingObj.SetActive(true);
        //部屋から出る時にはTipsを出さない
        if ( showTips )
        {
            m_tipsObj.SetActive( true );
        }
        // Activating the object triggers OnEnable, and thus SetTips, only if the object was
        // inactive; an overlay that is already visible keeps its current tip.
        this.gameObject.SetActive(true);
        m_uiCharaView.gameObject.SetActive(true);
    }
    public bool IsNowloadingActive()
    {
        return m_nowloadingObj.activeSelf;
    }
    void OnEnable()
    {
        // Tip content is decided each time the overlay becomes active, from whatever
        // TipsImageLoadAsync prepared.
        SetTips();
    }

    private void SetTips()
    {
        //見て分からないと困るのでTipsはあれば出す
        if ( m_nextTips != null )
        {
            m_objTips.SetActive(true);
            
            string key = PartialAssetBundleLabel.Sprites__Tips__.ToString() + m_nextTips.id.ToString();
            //ロード済み
            if (Singleton<AssetBundleManager>.I.IsLoaded<Sprite>( key, m_nextTips.id.ToString()))
            {
                // The sprite is taken and the bundle released straight away; if the load has not
                // finished, the tip area stays hidden for this showing.
                m_tipsImage.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>( key, m_nextTips.id.ToString(), true );
                Singleton<AssetBundleManager>.I.Release(key, true);
                // Tip text stores line breaks as a literal backslash followed by n, which is
                // replaced here with real newlines.
                m_tipsLabel.text = m_nextTips.text.Replace( "\\n", Environment.NewLine );
                m_tipsLabel.UpdateNGUIText();
            }
            else
            {
                m_objTips.SetActive(false);
            }
        }
        else
        {
            m_objTips.SetActive(false);
        }
    }

    /// tips取得
    public void TipsImageLoadAsync()
    {
        // A null tip leaves m_nextTips null, which makes SetTips hide the tip area.
        m_nextTips = Singleton<ServerDataManager>.I.GetRandomTips();
        if ( m_nextTips == null )
        {
            return;
        }

        string labelTherd = PartialAssetBundleLabel.Sprites__Tips__.ToString();
        // The callbacks are empty; completion is detected later by SetTips through IsLoaded.
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(
            labelTherd + m_nextTips.id.ToString(),
            m_nextTips.id.ToString(),
            (onFinished) => { },
            (onError)    => { },
            null,
            true,
            PosType.TAIL,
            true );
    }

    /// アニメ中
    private IEnumerator StartConnectingAnimation()
    {
        // Loops until stopped, changing the label every 0.5 seconds through four strings, so one
        // cycle lasts 2 seconds.
        while (true)
        {
            m_connectingLabel.text = Util.GetString("CONNECTING");
            
            yield return new WaitForSeconds(CONNECTION_ANIME_SECONDS);
            
            m_connectingLabel.text = Util.GetString("CONNECTING1");
            
            yield return new WaitForSeconds(CONNECTION_ANIME_SECONDS);
            
            m_connectingLabel.text = Util.GetString("CONNECTING2");
            
            yield return new WaitForSeconds(CONNECTION_ANIME_SECONDS);
            
            m_connectingLabel.text = Util.GetString("CONNECTING3");
            
            yield return new WaitForSeconds(CONNECTION_ANIME_SECONDS);
        }
    }

    public void Hidden()
    {
        StopCoroutine(m_startConnectingAnimationEnumerator);

        //非表示の時にダウンロード中・接続中ラベルも非表示にする。
        m_downloadingRef = 0;
        // The connecting count is kept; if it is above zero, this refresh re-shows the label and
        // the object, and the SetActive(false) below hides the object again.
        RefreshDownloadingAndNowloading();

        m_nowloadingObj.SetActive(false);
        m_tipsObj.SetActive(false);
        this.gameObject.SetActive(false);
    }

    void StartConnectingCoroutine()
    {
        StopCoroutine(m_startConnectingAnimationEnumerator);
        StartCoroutine(m_startConnectingAnimationEnumerator);
    }

    private void Awake()
    {
        m_downloadingRef = 0;
        m_connectingRef = 0;
        // Created before Hidden because the refresh that Hidden calls passes this enumerator to
        // StopCoroutine.
        m_startConnectingAnimationEnumerator = StartConnectingAnimation();
        Hidden();
    }

    public void Init(Camera camera)
    {
        // Replaces any serialized character view with one created under m_charaRoot;
        // LoadCharaAsync depends on this having run.
        m_uiCharaView = UICharaView.Create(m_charaRoot.transform, Vector3.zero);

        m_uiCharaView.transform.localScale = Vector3.one;
		m_uiCharaView.transform.localEulerAngles = Vector3.zero;
        
        m_tipsTitle.text = Util.GetString("LOADING_TIPS_TITLE");

    }

    /// キャラ読み込み
    public void LoadCharaAsync(System.Action finishAction)
    {
        m_uiCharaView.InitAsync(2030101,
            instantiatedObj =>
            {
                //子オブジェクトのレイヤ変更
                Renderer[] renderers = m_uiCharaView.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer renderer in renderers)
                {
                    renderer.gameObject.layer = 17;
                }
                //読込完了後、インスタンスにアニメータを設定する.
                instantiatedObj.SetAnimator<NowloadingCharaAnimator>();
                finishAction.Invoke();
            },
            -1,
            true,
            false);
    }

    /// nowloadingの進捗率流しこみ
    public void SetNowloadingRate(float rate)
    {
        // The percentage is truncated and capped while the bar gets the raw rate: 0.456 shows 45,
        // and 1.2 shows 100.
        int per = (int)Mathf.Min(100, rate * 100);
        this.m_nowloadingProgressLabel.text = string.Format( Util.GetString( "PLUS_PER" ), per );
        m_nowloadingBarView.SetRate( rate );
    }
    public float GetNowloadingRate()
    {
        return m_nowloadingBarView.rate;
    }

    /// AssetSingletonManager用の補間計算
    public float ParseProgress( AssetBundleProgressKind kind, float progress )
    {
        // Splits overall progress into halves: a download or storage load fills 0 to 0.5 and a
        // resource load fills 0.5 to 1, so LoadResource at 0.4 gives 0.7. Any other kind reports
        // complete.
        switch( kind )
        {
            case AssetBundleProgressKind.Download:
                return progress * .5f;

            case AssetBundleProgressKind.LoadFromStorage:
                return progress * .5f;

            case AssetBundleProgressKind.LoadResource:
                return ( progress * .5f + .5f );

            default:
                return 1f;
        }
    }

    // Nowloading専用のAnimator
    public class NowloadingCharaAnimator : AnimatorAbstract
    {
        // ランタイムロード
        public override void GetRuntimeAnimatorController(ref RuntimeAnimatorController animationController, int id, int charaId)
        {
            // The controller path is the fixed prefix plus the id, e.g. id 3 loads
            // "Animations/Character/NowloadingChara_3".
            Util.GetResource<RuntimeAnimatorController>(ref animationController, "Animations/Character/NowloadingChara_" + id);
        }
    }
}
