/*
 * Runs the five-reel online slot screen: it sets up the reel camera and assets, reads the server's
 * room info and spin results, and drives each spin through a timed state machine in OnUpdate. A
 * spin goes PreSpin, then StartReelSpin, which plays an optional pre-notice effect, then
 * SpinStart, SpinOrder and SpinStop, where reels stop one per tick with reach and bonus-chance
 * effects, then SpinStopping and SpinResult, where StartShowResult applies the new bonus state.
 * The field currentBonus is shared by most methods and picks the stage, background music, win line
 * colour, stop sounds and button states. Jackpot figures are eased toward their target each frame,
 * and reel lamps are created once per reel and reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class OnlineFiveReelsController : OnlineSlotControllerAbstruct
{
    #region Serializable fields
    
    
    /// <summary>
    /// Its parent transform is exposed as parent3d for placing 3D effects.
    /// </summary>
    [SerializeField]
    protected Camera m_Camera3d;
    /// <summary>
    /// Its parent transform is the anchor for 3D background effects such as the Act pre-notice
    /// effects.
    /// </summary>
    [SerializeField]
    protected Camera m_Camera3dBackground;


    /// <summary>
    /// Sky camera; its parent anchors the sky effects, and ShakeCockpit animates its field of view.
    /// </summary>
    [SerializeField]
    protected Camera Camera3dSky;
    [SerializeField]
    protected Camera m_Camera2dBackground;
    /// <summary>
    /// Cameras shaken by ShakeCockpit and switched together by EnableRenderCameras.
    /// </summary>
    [SerializeField]
    List<Camera> m_cockpitCameras = new List<Camera>();
    /// <summary>
    /// Bonus spins left; set from "bonusCount" in ParseInfo and from each result, and while above
    /// zero ShowSpinCount shows it in place of the free spin counter.
    /// </summary>
    [SerializeField]
    protected int          m_bonusSpinCount;
    

    [SerializeField]
    UILabel                m_BonusCountLabel;
    [SerializeField]
    UILabel                m_FreeCountLabel;

    [SerializeField]
    UILabel m_TotalWinChipsLabel;

    [SerializeField]
    SideNumbersController m_SideNumbersController;
    [SerializeField]
    UILabel m_JackpotLabel;
    /// <summary>
    /// Jackpot amount per bet step, read with CurrentBetChipsIndex; replaced from the server in
    /// ParseInfo and ParseSpin.
    /// </summary>
    [SerializeField]
    List<double> m_JackpotList = new List<double>(){10000d};
  
    /// <summary>
    /// Target jackpot amount that UpdateJackpotNumbers moves the shown value toward.
    /// </summary>
    double         m_JackpotChips;
    /// <summary>
    /// Jackpot amount now on the label; it trails m_JackpotChips and is eased toward it each frame.
    /// </summary>
    double         m_ShowJackpotChips;

    /// <summary>
    /// Reel lamp objects keyed by reel index; ShowReelLamp fills it lazily and the hide methods
    /// only deactivate entries, so each lamp is instantiated once and reused.
    /// </summary>
    Dictionary<int, GameObject> m_wakuEffects = new Dictionary<int, GameObject>();
    
    /// <summary>
    /// Local offset used when showing Sky1 and Sky2 under the sky camera's parent.
    /// </summary>
    [SerializeField]
    Vector3 m_skyLocalPosition = new Vector3(0f, 500f, 0f);

    EffectType       currentSky;

    /// <summary>
    /// Bonus mode of the room; BigBonus counts as IsBonus, while Boost only changes stage, music
    /// and win line colour.
    /// </summary>
    SlotResult.BonusType currentBonus;

    /// <summary>
    /// Objects active in normal play; ChangeStage swaps them with m_boostBodyList when Boost starts
    /// and back in the default case.
    /// </summary>
    [SerializeField]
    protected List<GameObject> m_normalBodyList = new List<GameObject>();
    [SerializeField]
    protected List<GameObject> m_boostBodyList = new List<GameObject>();


    [SerializeField]
    private GameObject m_earth;

    /// <summary>
    /// Guards BackToCasino so the end request is posted once; it is cleared only in the success
    /// callback.
    /// </summary>
    protected GameObject m_tmpSpinBonus;

    bool m_isOnPost;

    #endregion

    #region Constants

    /// <summary>
    /// Bundles queued for loading in OnInit.
    /// </summary>
    static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Textures__OnlineFiveReels,
        AssetBundleLabel.Effects__Casino__OnlineFiveReels,
        AssetBundleLabel.Sprites__OnlineFiveReels,
        AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
    };

    static readonly List<AssetBundleLabel> loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Sounds__Se__OnlineFiveReels,
    };

    /// <summary>
    /// Every BGM the getters below return, preloaded so the reach, boost, bonus and main tracks can
    /// switch without waiting.
    /// </summary>
    static readonly List<BgmId> s_loadingBgmIds = new List<BgmId>()
    {
        BgmId.M96,
        BgmId.M20,
        BgmId.M21,
		BgmId.M22,
    };

    #endregion

    #region Properties

    /// <summary>
    /// The four parent properties read the camera field each time, so the camera must be assigned
    /// before any effect is placed with them.
    /// </summary>
    protected Transform parent3d
    {
        get {  return m_Camera3d.transform.parent;  }
    }

    protected Transform parent3dBackground
    {
        get {  return m_Camera3dBackground.transform.parent;  }
    }

    protected Transform parent3dSky
    {
        get {  return Camera3dSky.transform.parent;  }
    }

    protected Transform parent2dBackground
    {
        get {  return m_Camera2dBackground.transform.parent;  }
    }

    #endregion
    
    #region Methods
    
    /// <summary>
    /// Sets the endpoint base used for the "/end" request in BackToCasino and the symbol sprite
    /// path.
    /// </summary>
    private OnlineFiveReelsController()
    {
        m_urlBase = "/ajax/fivereels";
        m_symbolImagePathBase = "Sprites/OnlineFiveReels/Symbols";
    }

	/// <summary>
	/// ボーナス中判定
	/// </summary>
	protected override bool IsBonus { get { return currentBonus == SlotResult.BonusType.BigBonus; } }

	/// <summary>
	/// フリー判定
	/// </summary>
	protected bool IsFree { get { return 0 < m_freeSpinCount; } }

    /// <summary>
    /// Shows at most one counter: the bonus counter wins over the free spin counter, and both are
    /// hidden when neither count is above zero. The pop-in animation only plays when a panel goes
    /// from inactive to active, so repeated calls during a run just refresh the number.
    /// </summary>
    void ShowSpinCount()
    {
        Transform parent = m_BonusCountLabel.transform.parent;
        Transform parent2 = m_FreeCountLabel.transform.parent;
        
        if (0 < m_bonusSpinCount) {
            bool wasActive = parent.gameObject.activeSelf;
            parent.gameObject.SetActive(true);
            parent2.gameObject.SetActive(false);
            m_BonusCountLabel.text = m_bonusSpinCount.ToString();
            if (!wasActive) {
                Util.PlayAnimation(parent.animation, null);
            }
        } else if (IsFree) {
            bool wasActive = parent2.gameObject.activeSelf;
            parent2.gameObject.SetActive(true);
            parent.gameObject.SetActive(false);
            m_FreeCountLabel.text = m_freeSpinCount.ToString();
            if (!wasActive) {
                Util.PlayAnimation(parent2.animation, null);
            }
        } else {
            parent2.gameObject.SetActive(false);
            parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The label's grandparent is the panel that is shown and animated, so the label must stay two
    /// levels under it.
    /// </summary>
    void ShowTotalWinChips(long totalWinChips)
    {
        Transform transform = m_TotalWinChipsLabel.transform.parent.parent;
        m_TotalWinChipsLabel.text = Util.FormatNumber(totalWinChips);

        transform.gameObject.SetActive(true);

        Util.PlayAnimation(transform.animation, null);
        Singleton<SoundManager>.I.PlaySound(352);
    }

    /// <summary>
    /// Hides the same grandparent panel that ShowTotalWinChips shows; ClearEffects calls it before
    /// every spin.
    /// </summary>
    void HideTotalWinChips()
    {
        Transform parent = m_TotalWinChipsLabel.transform.parent.parent;
        parent.gameObject.SetActive(false);
    }

    protected override string GetCasinoHelpUrl()
    {
        return "/help/fivereels";
    }


    protected override BgmId GetMainBgmId()
    {
        return BgmId.M22;
    }

    /// <summary>
    /// The four BGM getters are virtual so a variant can swap tracks; every id they return must
    /// appear in s_loadingBgmIds.
    /// </summary>
    protected virtual BgmId GetBonusBgmId()
    {
        return BgmId.M21;
    }

    protected virtual BgmId GetBoostBgmId()
    {
        return BgmId.M20;
    }

    protected virtual BgmId GetReachBgmId()
    {
        return BgmId.M96;
    }


    #endregion

    #region implemented abstract members of ex2D.Module

    /// <summary>
    /// Sizes the reel camera so it renders only a 290-unit-high band around the reels, as a
    /// fraction of the content height. For example, with a content height of 1160 and the reel
    /// camera at local y 0, the size is 0.25 and the viewport bottom is (0 - 145) / 1160 + 0.5 =
    /// 0.375, giving a rect from 0.375 to 0.625 of the screen height.
    /// </summary>
    public override void OnInit(object param)
    {
        base.OnInit(param);

        const float kOriginalHeight = 290f; // リールを含むレンダリング想定高さ

        // リールUIのみを表示するカメラを作成
        float orthographicSize = kOriginalHeight / Aspect.contentHeight;
        float y = (m_cameraReel.transform.localPosition.y - (kOriginalHeight * 0.5f)) / Aspect.contentHeight + 0.5f;

        m_cameraReel.orthographicSize = orthographicSize;
        m_cameraReel.rect  = new Rect(0f, y, 1f, orthographicSize);

        // Labels must be queued here, before loading begins, for OnLoaded and later steps to find
        // their assets.
        AddLoadingAssetBundleLabels(loadingAssetBundleLabels);
        AddLoadingSeAndJingleAssetBundleLabels(loadingSeAndJingleAssetBundleLabels);
        AddLoadingBgmIds(s_loadingBgmIds);

        // With auto stop on, the SpinStop state stops the reels itself one by one; manual Stop
        // buttons still work while that state lasts.
        this.m_isAutoStop = true;

    }

    /// <summary>
    /// Shows the fixed 2D foreground and sets the ranking view to its VIP panel art, hidden until
    /// opened.
    /// </summary>
    protected override void OnLoaded(object param)
    {
        base.OnLoaded(param);

        m_EffectMapping.Show(EffectType.Forground2D_1, parent2d, Vector3.one, Vector3.zero);
        
        gameRankingView.ChangeRankingView(false);
        gameRankingView.SetSlotPanelUI(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "slot_panel_tab_vip", "slot_window_vip");
        gameRankingView.HidePanel();
    }

    protected override void InitRatePanel()
    {
        base.InitRatePanel();

        // Adds the paytable sprite after the base panels, so it is the last page in the rate
        // panel.
        m_RatePanelSprite.Add(Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineFiveReels, "paytable1"));

    }

    /// <summary>
    /// Slowly drops and enlarges the earth object over 30 seconds once the screen has faded in;
    /// ChangeStage deactivates it when a bonus or boost stage starts.
    /// </summary>
    protected override void OnLoadedFadeInFinish()
    {
        base.OnLoadedFadeInFinish();

        iTween.MoveTo(m_earth, iTween.Hash("y", -10000f, "time", 30f, "easetype", iTween.EaseType.easeInCirc, "islocal", true));
        iTween.ScaleTo(m_earth, iTween.Hash("x", 40.0f, "y", 40.0f, "time", 30f, "easetype", iTween.EaseType.easeInCirc, "islocal", true));
    }

    /// <summary>
    /// Reads the room state; each key is optional and keeps the earlier value when absent. A line
    /// of 0 or less falls back to MaxLineCount and a bet of 0 or less to the first bet chip, so
    /// betChipList must be present or already filled. The jackpot target is only picked when "bet"
    /// is present, using the jackpot list already parsed above.
    /// </summary>
    protected override bool ParseInfo(Dictionary<string, object> response)
    {
        if (!base.ParseInfo(response))
        {
            return false;
        }

        if (response.ContainsKey("jackpotList"))
        {
            List<object> jackpotList = response["jackpotList"] as List<object>;
            m_JackpotList = jackpotList.ConvertAll<double>(x => Convert.ToDouble(x));
        }

        if (response.ContainsKey("betChipList"))
        {
            List<object> betChipList = response["betChipList"] as List<object>;
            m_betChipList = betChipList.ConvertAll<long>(x => Util.ConvertLong(x));
        }

        if (response.ContainsKey("line"))
        {
            var line = Util.ParseInt(response, "line");
            m_LineChips = (0 < line) ? line : MaxLineCount;
        }

        if (response.ContainsKey("bet"))
        {
            var bet = Util.ParseLong(response,"bet");
            m_BetChips = (0 < bet) ? bet : m_betChipList[0];
            m_JackpotChips = m_JackpotList[CurrentBetChipsIndex];
        }

        // Runs even when neither bet nor line was in the response, redrawing the current values.
        UpdateBetLineText(m_BetChips, m_LineChips);

        if (response.ContainsKey("replay"))
        {
            m_freeSpinCount = Util.ParseInt(response,"replay");
        }
      
        if(response.ContainsKey("bonus"))
        {    
            currentBonus= (SlotResult.BonusType)Util.ParseInt(response, "bonus");
        }

        if(response.ContainsKey("bonusCount"))
        {
            m_bonusSpinCount = Util.ParseInt(response, "bonusCount");
        }

        // Applied after all keys are read so the stage, music and counters match the restored
        // bonus state on entry.
        ChangeStage(currentBonus);
        ChangeBgm(currentBonus);
        ShowSpinCount();

        return true;
    }

    /// <summary>
    /// After the base parse fills m_Result, the jackpot list from the spin result replaces the
    /// stored one and the target is reset for the current bet step; the label then eases to it in
    /// UpdateJackpotNumbers.
    /// </summary>
    protected override bool ParseSpin(Dictionary<string, object> response)
    {
        if (!base.ParseSpin(response))
        {
            return false;
        }

        m_JackpotList = m_Result.JackpotList;
        m_JackpotChips = m_JackpotList[CurrentBetChipsIndex];

        return true;
    }

    /// <summary>
    /// Per-frame state machine. Jackpot numbers update every frame, but state steps wait until
    /// m_NextStateTime, which each step pushes forward to pace the reels and effects.
    /// </summary>
    protected override void OnUpdate()
    {
        UpdateNumbers();

        if (Time.time < m_NextStateTime)
        {
            return;
        }

        switch (m_SpinState)
        {
            // Idle: sets the button layout for the next spin. During BigBonus bet, line and auto
            // spin are locked and only Spin is offered; with auto spin on the next spin starts at
            // once; otherwise bet and line unlock except during free spins.
            case SpinState.Stop:
                // Resets the pause between automatic reel stops; a screen tap or the Spin button
                // lowers it to 0.2.
                m_stopIntervalTime = 0.44f;

                //スピンボタンのパーティクルをOFF
                m_SpinButtonParticle.SetActive(false);

                if(IsBonus)
                {
                    AutoSpinChange(false);
                    AutoSpinDarkChange(true);
                    EnableButton(m_BetButton, false, true);
                    EnableButton(m_LineButton, false, true);


                    m_SpinButton.SetActive(true);
                    EnableButton(m_SpinButton, true);
                    m_StopButton.SetActive(false);

                    //ストップボタンのパーティクルをOFF
                    m_StopButtonParticle.SetActive(false);

                    EnableButton(m_StopButton, false);

                }
                else if (m_isAutoSpin)
                {
                    Spin();
                    m_SpinButton.SetActive(false);
                    EnableButton(m_SpinButton, false);

                    EnableButton(m_BetButton, false, true);
                    EnableButton(m_LineButton, false, true);

                    m_StopButton.SetActive(true);
                    //ストップボタンのパーティクルをOFF
                    m_StopButtonParticle.SetActive(false);

                    EnableButton(m_StopButton, true);
                }
                else
                {
                    // ここはリールが全て止まって演出もない時に来る所
                    AutoSpinDarkChange(false);

                    EnableButton(m_BetButton, !IsFree, true);
                    EnableButton(m_LineButton, !IsFree, true);

                    m_SpinButton.SetActive(true);
                    EnableButton(m_SpinButton, true);
                    m_StopButton.SetActive(false);

                    //ストップボタンのパーティクルをOFF
                    m_StopButtonParticle.SetActive(false);

                    EnableButton(m_StopButton, false);
                }
                break;

            // SpinStart and SpinOrder only step forward after 0.2 seconds each, so the first
            // automatic stop comes at least 0.4 seconds after the spin starts.
            case SpinState.SpinStart:
                ChangeState(SpinState.SpinOrder);
                m_NextStateTime = (Time.time + 0.2f); // ボーナスシンボル演出待ち
                break;

            case SpinState.SpinOrder:
                ChangeState(SpinState.SpinStop);
                m_NextStateTime = (Time.time + 0.2f);
                break;

            // Stops only the first reel still spinning on each tick, then sets how long to wait
            // before the next. A reel that joins a bonus chance line on a jackpot chance symbol
            // waits 2 seconds at reel 0, which also starts the reach BGM, 3 seconds at reels 1 and
            // 2 and 4 seconds after that. A plain bonus chance from reel 1 on waits 3 seconds.
            // Otherwise the music returns to the stage track, lamps and masks clear, and the wait
            // is 1 second if a scatter chance is live or m_stopIntervalTime if not.
            case SpinState.SpinStop:
                if (m_isAutoStop)
                {
                    int reelIndex = 0;
                    foreach (ReelAbstract slotReel in m_SlotReels)
                    {
                        if (slotReel.CurrentState == ReelAbstract.State.Spining)
                        {
                            var bonusChanceLineColumnIdListList = GetBonusChanceLineColumnIdListList(reelIndex);
                            var reachLineColumnIdListList = GetReachLineColumnIdListList(reelIndex);
                            var scatterChanceReelColumnIdMap = GetScatterChanceReelCoulmnIdMap(reelIndex);
                            // The second argument is true only for the last reel (index 4) while a
                            // bonus chance line is still open.
                            slotReel.SpinStop(GetStopSoundId(reelIndex, reachLineColumnIdListList), ((reelIndex == 4) && (0 < bonusChanceLineColumnIdListList.Count)) );

                            EffectReelStop(reelIndex, bonusChanceLineColumnIdListList, reachLineColumnIdListList,scatterChanceReelColumnIdMap);

                            if ((0 < (bonusChanceLineColumnIdListList.Count)) && bonusChanceLineColumnIdListList.Exists(list => list.Exists(columnId => slotReel.IsJackpotChanceSymbol(slotReel.GetSymbolId(columnId)))))
                            {

                                ShowReelMask(reelIndex);
                                HideReelLamp(reelIndex);
                                if(reelIndex +1 < m_SlotReels.Count)
                                {
                                    ShowReelLamp(reelIndex + 1);
                                }

                                // Brings forward, on this reel, the symbol at each open bonus
                                // chance line's column for this reel so it shows above the mask.
                                bonusChanceLineColumnIdListList.Select<List<int>, int>(list => list[reelIndex]).ToList()
                                                               .ForEach(columnIndex => slotReel.SymbolBringToFront(columnIndex));

                                Singleton<SoundManager>.I.PlaySound(348);
   
                                if(reelIndex == 0)
                                {
                                    m_NextStateTime = (Time.time + 2f);
                                    Singleton<SoundManager>.I.PlayBgm(GetReachBgmId(), false, 1.8f);
                                }
                                else if(  2 < reelIndex)
                                {
                                    m_NextStateTime = (Time.time + 4f);
                                }
                                else if (0 < reelIndex)
                                {
                                    m_NextStateTime = (Time.time + 3f);
                                }

                            }
                            else if (0 < reelIndex && 0 < (bonusChanceLineColumnIdListList.Count))
                            {
                                ShowReelMask(reelIndex);
                                HideReelLamp(reelIndex);

                                if (reelIndex + 1 < m_SlotReels.Count)
                                {
                                    ShowReelLamp(reelIndex + 1);
                                }

                                bonusChanceLineColumnIdListList.Select<List<int>, int>(list => list[reelIndex]).ToList()
                                                               .ForEach(columnIndex => slotReel.SymbolBringToFront(columnIndex));


                                Singleton<SoundManager>.I.PlaySound(348);

                                //最初からリーチ演出にすると1、2個目停止時から
                                //3個目停止時のタイミングで揃いが確定していることが分かるので、
                                //リーチ演出を行うのはここからにする

                                if (reelIndex == 1)
                                {
                                    ShowReelMask(0);
                                    bonusChanceLineColumnIdListList.Select<List<int>, int>(list => list[0]).ToList()
                                                   .ForEach(columnIndex => m_SlotReels[0].SymbolBringToFront(columnIndex));

                                    Singleton<SoundManager>.I.PlayBgm(GetReachBgmId(), false, 1.8f);       
                                }

                                m_NextStateTime = (Time.time + 3f);
                            }
                            else  
                            {
                                ChangeBgm(currentBonus);
                                HideReelLamp();
                                HideReelMask();

                                if (0 < scatterChanceReelColumnIdMap.Count    )
                                {
                                    Singleton<SoundManager>.I.PlaySound(348);
                                    m_NextStateTime = (Time.time + 1f);
                                }
                                else
                                {
                                    m_NextStateTime = (Time.time + m_stopIntervalTime);
                                }

                            }

                            // Leaves the loop after one reel so each tick stops at most one reel.
                            break;
                        }

                        reelIndex++;
                    }

                    // reelIndex holds the index of the reel just stopped, or the reel count if
                    // none was spinning; the stop button's collider is turned off when the third
                    // reel stops.
                    if (reelIndex == 2)
                    {
                        m_StopButton.collider.enabled = false;
                    }

                }

                // Moves on only once every reel reports stopped, whether stopped here or by Stop
                // buttons.
                if (GetStopReelCount() == m_SlotReels.Count)
                {
                    ChangeState(SpinState.SpinStopping);
                }
                break;

            // Starts the result display once and moves straight to SpinResult, which waits until
            // onComplete sets the state back to Stop.
            case SpinState.SpinStopping:
                Action onComplete = (() =>
                {
                    EnableExchange();
                    ChangeState(SpinState.Stop);
                });
                
                
                StartCoroutine(StartShowResult(m_Result, onComplete));
                ChangeState(SpinState.SpinResult);
                break;

            case SpinState.SpinResult:
                break;

            default:
                break;
        }


    }

    /// <summary>
    /// Clears the last spin's effects and shakes the cockpit cameras for 0.5 seconds in every bonus
    /// mode before the base pre-spin runs.
    /// </summary>
    protected override void OnPreSpin(Action onFinished)
    {
        ClearEffects();

        switch (this.currentBonus)
        {
            case SlotResult.BonusType.BigBonus:
                ShakeCockpit(0.5f);
                break;

            case SlotResult.BonusType.Boost:
                ShakeCockpit(0.5f);
                break;

            default:
                ShakeCockpit(0.5f);
                break;
        }
        
        ChangeState(SpinState.PreSpin);

        base.OnPreSpin(onFinished);
    }

    /// <summary>
    /// Plays the start sound, waits each frame until the spin result has arrived, then starts the
    /// reels in the way the result's pre-notice type asks. ByLeft and ByRight start reels one at a
    /// time 0.4 seconds apart from either end; SpinBack types start all reels backwards; Light and
    /// Act types show an effect first and start the reels after 2 to 6 seconds. OnSpinResponse runs
    /// last, after every reel has been started.
    /// </summary>
    protected override IEnumerator StartReelSpin()
    {
        Singleton<SoundManager>.I.PlaySound(100);

        while (m_Result == null)
        {
            yield return null;
        }
		switch (m_Result.PreNotice)
		{
			case SlotResult.NoticeType.ByLeft:
				for (var i = 0; i < m_SlotReels.Count; i++)
				{
					Singleton<SoundManager>.I.PlaySound(20);
					m_SlotReels[i].SpinStart();
					yield return new WaitForSeconds(0.4f);
				}
				break;

			case SlotResult.NoticeType.ByRight:
				for (var i = m_SlotReels.Count - 1; 0 <= i; i--)
				{
					Singleton<SoundManager>.I.PlaySound(20);
					m_SlotReels[i].SpinStart();
					yield return new WaitForSeconds(0.4f);
				}
				break;

            case SlotResult.NoticeType.SpinBackLow:
                Singleton<SoundManager>.I.PlaySound(122);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Back, ReelAbstract.Speed.Normal));
                yield return new WaitForSeconds(0.5f);
                break;

            case SlotResult.NoticeType.SpinBackHigh:
                Singleton<SoundManager>.I.PlaySound(122);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Back, ReelAbstract.Speed.High));
                yield return new WaitForSeconds(0.5f);
                break;

            case SlotResult.NoticeType.LightLow:

                Singleton<SoundManager>.I.PlaySound(123);
                m_EffectMapping.Show(EffectType.Forground2D_3, parent2d, Vector3.one, Vector3.zero);
                m_EffectMapping.Show(EffectType.Background2D_3, parent2dBackground, Vector3.one, Vector3.zero);
                yield return new WaitForSeconds(2f);

                m_EffectMapping.Hide(EffectType.Forground2D_3);
                m_EffectMapping.Hide(EffectType.Background2D_3);

                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.Normal));
                yield return new WaitForSeconds(0.5f);

                break;
			case SlotResult.NoticeType.LightHigh:
                Singleton<SoundManager>.I.PlaySound(124);
                m_EffectMapping.Show(EffectType.Forground2D_4, parent2d, Vector3.one, Vector3.zero);
                m_EffectMapping.Show(EffectType.Background2D_4, parent2dBackground, Vector3.one, Vector3.zero);
                yield return new WaitForSeconds(2f);

                m_EffectMapping.Hide(EffectType.Forground2D_4);
                m_EffectMapping.Hide(EffectType.Background2D_4);

                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.High));
                yield return new WaitForSeconds(0.5f);

                break;

            case SlotResult.NoticeType.Act1:
                m_EffectMapping.Show(EffectType.Background3D_4, parent3dBackground, Vector3.one, Vector3.zero);

                // The SetTimeOut hide is scheduled later than the yield, so the Act effect is
                // still showing when the reels begin to spin.
                SetTimeOut(1, () => 
                {
                    Singleton<SoundManager>.I.PlaySound(126);
                });

                SetTimeOut((1 + 4), () => 
                {
                    m_EffectMapping.Hide(EffectType.Background3D_4);
                });
                yield return new WaitForSeconds(3f);

                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.Normal));
                yield return new WaitForSeconds(0.5f);

                break;

            case SlotResult.NoticeType.Act2:
                m_EffectMapping.Show(EffectType.Background3D_5, parent3dBackground, Vector3.one, Vector3.zero);
                
                SetTimeOut(1, () =>
                {
                    Singleton<SoundManager>.I.PlaySound(120);
                });
                
                SetTimeOut((1 + 4), () =>
                {
                    m_EffectMapping.Hide(EffectType.Background3D_5);
                });

                yield return new WaitForSeconds(3f);

                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.High));
                yield return new WaitForSeconds(0.5f);

                break;
                
			case SlotResult.NoticeType.Act3:
                m_EffectMapping.Show(EffectType.Background3D_6, parent3dBackground, Vector3.one, Vector3.zero);
                
                SetTimeOut(1, () =>
                {
                    Singleton<SoundManager>.I.PlaySound(351);
                });
                
                // This Act3 hide delay adds 0.5 to the Act1 and Act2 value, matching the longer
                // 4-second wait before the reels start.
                SetTimeOut((1 + 4 + 0.5f), () =>
                {
                    m_EffectMapping.Hide(EffectType.Background3D_6);
                });

                yield return new WaitForSeconds(4f);

                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.Normal));
                yield return new WaitForSeconds(0.5f);

                break;

            case SlotResult.NoticeType.Act4:
                m_EffectMapping.Show(EffectType.Background3D_7, parent3dBackground, Vector3.one, Vector3.zero);
                
                SetTimeOut(1, () =>
                {
                    Singleton<SoundManager>.I.PlaySound(118);
                });
                
                SetTimeOut(1 + 3 + 4, () =>
                {
                    m_EffectMapping.Hide(EffectType.Background3D_7);
                });

                yield return new WaitForSeconds(6f);

                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.High));
                yield return new WaitForSeconds(0.5f);

                break;

            default:
                Singleton<SoundManager>.I.PlaySound(20);
                m_SlotReels.ForEach(reel => reel.SpinStart());
                yield return new WaitForSeconds(0.5f);
                break;
        }
        
        OnSpinResponse();
    }

    // +演出時間によりの演出戻り時間
    protected override void OnSpinResponse()
    {
        base.OnSpinResponse();

        m_noticeEffectType = NoticeEffectType.NONE;

        float effectTime = 0;

        m_NextStateTime += effectTime;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Posts the end request with a Unix timestamp and leaves the room only in the success
    /// callback. Repeat calls while a post is pending return at once.
    /// </summary>
    protected override void BackToCasino(bool isShowResult = true, OnlineGameControllerAbstruct.RoomOutType roomOutType = OnlineGameControllerAbstruct.RoomOutType.NONE, string customMessage = null)
    {
        if (m_isOnPost)
        {
            return;
        }
        
        m_isOnPost = true;
        
        Singleton<NetworkManager>.I.Post ( string.Format("{0}/end", this.m_urlBase)
                                        , new string[] { "ts", Util.UnixTimestamp.ToString() }
                                        , null
                                        , (Dictionary<string, object> response) => 
                                            {
                                                base.BackToCasino(isShowResult, roomOutType,customMessage);
                                                m_isOnPost = false;
                                            },
                                          null
                                        , NetworkManager.RequestOptions.NONE
                                        , 1);
               
    }

    /// <summary>
    /// Button names are split on '_', so "Stop_2" stops reel 2. Stop is ignored outside SpinStop or
    /// on a reel already stopped. A screen tap spins when spinning is possible and otherwise speeds
    /// up the remaining stops and turns auto spin off.
    /// </summary>
    protected override void OnMouseButtonDown()
    {
        base.OnMouseButtonDown();

        var hitButton = Singleton<ButtonManager>.I.hitButton;
        if (hitButton != null)
        {
            var names = hitButton.btnName.Split(new[] { '_' });
            switch (names[0])
            {
                case "Stop":
                    if (m_SpinState != SpinState.SpinStop)
                    {
                        return;
                    }

                    var reelIndex = int.Parse(names[1]);
                    if (m_SlotReels[reelIndex].CurrentState == ReelAbstract.State.Spining)
                    {
                        OnButtonStop(reelIndex);
                    }
                    break;

                case "Screen":
                    if (IsSpinable)
                    {
                        gameRankingView.HidePanel();
                        Spin();
                    }
                    else
                    {
                        m_stopIntervalTime = 0.2f;
                        EnableButton(m_StopButton, false, true);
                        AutoSpinChange(false);
                    }
                    break;

                case "Spin":
					gameRankingView.HidePanel();
                    m_stopIntervalTime = 0.2f;
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Plays a feedback sound when Spin is released while no spin can start, before the base
    /// handling.
    /// </summary>
    protected override void OnMouseButtonUp()
    {
        var hitButton = Singleton<ButtonManager>.I.hitButton;
        if (hitButton != null)
        {
            var names = hitButton.btnName.Split(new[] { '_' });

            switch (names[0])
            {

                case "Spin":
                    
                    if (!IsSpinable)
                    {
                        Singleton<SoundManager>.I.PlaySound(349);
                    }
                    
                    break;
            }
        }

        base.OnMouseButtonUp();
    }

    /// <summary>
    /// Manual stop of one reel: stops it with the same sound choice and effects as the automatic
    /// path but without the scatter chance map, then marks the reel stopped and reports it through
    /// OnReelStop.
    /// </summary>
    protected override void OnButtonStop(int reelIndex)
    {
        var reel = m_SlotReels[reelIndex];

        var bonusChanceLineColumnIdListList = GetBonusChanceLineColumnIdListList(reelIndex);
        var reachLineColumnIdListList = GetReachLineColumnIdListList(reelIndex);

        reel.SpinStop(GetStopSoundId(reelIndex, reachLineColumnIdListList), ((reelIndex == 4) && (0 < bonusChanceLineColumnIdListList.Count)));

        EffectReelStop(reelIndex,bonusChanceLineColumnIdListList , reachLineColumnIdListList);


        reel.HideStopButton();
        reel.ChangeState(ReelAbstract.State.Stop);
        OnReelStop(reelIndex);
    }

    protected override void UpdateNumbers()
    {
        base.UpdateNumbers();

        UpdateJackpotNumbers();
    }

    /// <summary>
    /// Side numbers are indexed from zero, so line count n lights index n - 1; a line of 0 leaves
    /// them unchanged.
    /// </summary>
    protected override void UpdateBetLineText(long bet = 0, int line = 0)
    {
        base.UpdateBetLineText(bet, line);

        if (0 < line)
        {
            m_SideNumbersController.ActiveNumbers(line - 1);
        }
    }

    /// <summary>
    /// Moves the shown jackpot toward the target by five times the gap times the frame time, and
    /// snaps once the gap is within 1. For example, shown 0 and target 10000 with a 0.02-second
    /// frame add 1000, then 900 the next frame, and so on. The overshoot checks clamp to the
    /// target, and the label is written only while the two differ.
    /// </summary>
    protected void UpdateJackpotNumbers()
    {
        if (m_ShowJackpotChips != m_JackpotChips)
        {
            double distance = (m_JackpotChips - m_ShowJackpotChips);
            if ((-1 <= distance) && (distance <= 1))
            {
                m_ShowJackpotChips = m_JackpotChips;
            }
            else if (m_ShowJackpotChips < m_JackpotChips)
            {
                m_ShowJackpotChips += (Time.deltaTime * (m_JackpotChips - m_ShowJackpotChips) * 5.0);
                if (m_JackpotChips < m_ShowJackpotChips)
                {
                    m_ShowJackpotChips = m_JackpotChips;
                }
            }
            else if (m_JackpotChips < m_ShowJackpotChips)
            {
                m_ShowJackpotChips -= (Time.deltaTime * (m_ShowJackpotChips - m_JackpotChips) * 5.0);
                if (m_ShowJackpotChips < m_JackpotChips)
                {
                    m_ShowJackpotChips = m_JackpotChips;
                }
            }
            m_JackpotLabel.text = m_ShowJackpotChips.ToString("N0");
        }
    }

    void EnableRenderCameras(bool enable)
    {
        foreach (var camera in m_cockpitCameras)
        {
            camera.enabled = enable;
        }
    }


    /// <summary>
    /// Sets the layer on the object and, depth first, on every descendant.
    /// </summary>
    public static void SetLayerRecursively(GameObject self, int layer)
    {
        self.layer = layer;
        foreach (Transform transform in self.transform)
        {
            SetLayerRecursively(transform.gameObject, layer);
        }
    }

	/// <summary>
	/// Switches the scene for the bonus mode. BigBonus shows Sky1 with the bonus background; Boost
	/// swaps the normal bodies for boost bodies and shows Sky2, a brief Sky3 removed by a
	/// SetTimeOut delay of 1 + 15, and boost layers; any other value restores normal bodies and
	/// Sky1. Each case hides the layers that other cases show.
	/// </summary>
	void ChangeStage(SlotResult.BonusType bonusType)
	{
		switch (bonusType)
		{
			case SlotResult.BonusType.BigBonus:

                m_EffectMapping.Hide(EffectType.Forground2D_2);
                m_EffectMapping.Hide(EffectType.Background2D_2);
                m_EffectMapping.Hide(EffectType.Sky2);

                m_EffectMapping.Show(EffectType.Sky1, parent3dSky, Vector3.one, m_skyLocalPosition);

                m_EffectMapping.Show(EffectType.Background2D_5, parent2dBackground, Vector3.one, Vector3.zero);
                m_earth.SetActive(false);
                break;

            case SlotResult.BonusType.Boost:

                m_normalBodyList.ForEach(body => body.SetActive(false));
                m_boostBodyList.ForEach(body => body.SetActive(true));

                m_EffectMapping.Hide(EffectType.Background2D_5);
                m_EffectMapping.Hide(EffectType.Sky1);


                m_EffectMapping.Show(EffectType.Sky2, parent3dSky, Vector3.one, m_skyLocalPosition);
                m_EffectMapping.Show(EffectType.Sky3, parent3dSky, Vector3.one, Vector3.zero);

                SetTimeOut(1 + 15, () => {
                    m_EffectMapping.Hide(EffectType.Sky3);
                });



                m_EffectMapping.Show(EffectType.Forground2D_2, parent2d, Vector3.one, Vector3.zero);
                m_EffectMapping.Show(EffectType.Background2D_2, parent2dBackground, Vector3.one, Vector3.zero);
                m_earth.SetActive(false);
                break;

            default:
                m_normalBodyList.ForEach(body => body.SetActive(true));
                m_boostBodyList.ForEach(body => body.SetActive(false));

                m_EffectMapping.Hide(EffectType.Forground2D_2);
                m_EffectMapping.Hide(EffectType.Background2D_2);
                m_EffectMapping.Hide(EffectType.Background2D_5);
                m_EffectMapping.Hide(EffectType.Sky2);

                m_EffectMapping.Show(EffectType.Sky1, parent3dSky, Vector3.one, m_skyLocalPosition);



                break;



		}

       

    }

    /// <summary>
    /// Every mode change crossfades with the same 1.8 value; any value other than BigBonus or Boost
    /// plays the main track.
    /// </summary>
    private void ChangeBgm(SlotResult.BonusType bonusType)
	{
		switch (bonusType)
		{
			case SlotResult.BonusType.BigBonus:
                Singleton<SoundManager>.I.PlayBgm(GetBonusBgmId(), false, 1.8f);
				break;

			case SlotResult.BonusType.Boost:
                Singleton<SoundManager>.I.PlayBgm(GetBoostBgmId(), false, 1.8f);
				break;

			default:
                Singleton<SoundManager>.I.PlayBgm(GetMainBgmId(), false, 1.8f);
				break;
		}
	}

    /// <summary>
    /// Clamps the time to 0.5 to 10 and shakes each cockpit camera by a range scaled by its
    /// parent's local scale. At 0.5 the range is 0.5 + 0.05 + 3.0 = 3.55 and the sky field of view
    /// starts at 1.11 times its value and tweens back over the same time.
    /// </summary>
    void ShakeCockpit(float time =0.5f)
    {
        if (time < 0.5f) time = 0.5f;
        else if (time > 10f) time = 10f;

        // The shake range rises from 3.55 at 0.5 to 4.5 at 10, so longer shakes are only slightly
        // stronger.
        float effectRangle = 0.5f + (time / 10f) + 3.0f;
        float fovRange = 1.1f + (time / 50f);
        float fovTime =  0.9f + (10-time) * 0.1f;

        foreach (var cameraObj in m_cockpitCameras)
        {
            var camera = cameraObj;
            var scaleX = camera.transform.parent.transform.localScale.x;
            var scaleY = camera.transform.parent.transform.localScale.y;
            var orthoSize = camera.orthographicSize;
           iTween.ShakePosition(camera.gameObject,iTween.Hash("x",effectRangle*scaleX,"y",effectRangle*scaleY,"time",time));
        }

        var camSky = Camera3dSky;

        var bernFov = camSky.fieldOfView;
        iTween.ValueTo(camSky.gameObject,iTween.Hash("from",bernFov*fovRange,"to",bernFov,"time",time,"onupdate",(Action<float>)((float value) =>{

            camSky.fieldOfView = value;
        })));

    }

    /// <summary>
    /// Recolours the renderer the base call just added, taken as the last one in
    /// m_WinLineRenderers: red in Boost, yellow in BigBonus, default otherwise. Each line is
    /// removed a second later by DelWinLine.
    /// </summary>
    protected override void ShowWinLine(int lineIndex, bool useEffect = true)
    {
        base.ShowWinLine(lineIndex, useEffect);

        var lineRend = m_WinLineRenderers.Last();

        if(currentBonus == SlotResult.BonusType.Boost)
        {
            lineRend.SetColor(Color.red);
        }
        else if ( currentBonus == SlotResult.BonusType.BigBonus)
        {
            lineRend.SetColor(Color.yellow);
        }

        StartCoroutine(DelWinLine(lineRend));
    }

    /// <summary>
    /// Shows a spin's result, then takes on the bonus state it brings: free spins won, the bonus
    /// and its spins left, with their stage and music.
    /// </summary>
    IEnumerator StartShowResult(SlotResult result, Action onComplete)
    {
        // ShowResult returns how long the result display takes, so the bonus state below is
        // applied only after it ends.
        yield return new WaitForSeconds(ShowResult(result));

        // Free spins are added to the count left, while the bonus count replaces it with the
        // server value.
        m_freeSpinCount += result.replay;
        m_bonusSpinCount = result.bonusCount;
        // Stage and music are changed only when the mode changes, so the BGM is not restarted
        // every spin of a bonus.
        if (currentBonus != result.Bonus)
        {
            currentBonus = result.Bonus;
            ChangeStage(currentBonus);
            ChangeBgm(currentBonus);
        }
        ShowSpinCount();

        onComplete();
    }

    /// <summary>
    /// Waits a second, then destroys the line and drops it from the list; a null renderer does
    /// nothing.
    /// </summary>
    IEnumerator DelWinLine(LineRendererExt delLineRender)
    {
        if(delLineRender != null)
        {
            yield return new WaitForSeconds(1);
            Destroy(delLineRender.gameObject);
            m_WinLineRenderers.Remove(delLineRender);
        }
    }


    /// <summary>
    /// Also hides the reel lamps and the total win panel, so each spin starts without the last
    /// spin's highlights.
    /// </summary>
    protected override void ClearEffects()
    {
        base.ClearEffects();

        m_EffectMapping.Hide(EffectType.Background2D_7);
        m_EffectMapping.Hide(EffectType.Background2D_8);
        m_EffectMapping.Hide(EffectType.Background2D_6);

        HideReelLamp();
        HideTotalWinChips();
    }

    /// <summary>
    /// Collects scatter chance symbols on reels 0 to reelIndex, keyed by reel with the column as
    /// value, and gives up early with an empty map once the reels left plus the symbols found can
    /// no longer make 3. With 5 reels and none found, reel 1 gives 5 - 2 + 0 = 3 and continues, but
    /// reel 2 gives 5 - 3 + 0 = 2 and returns empty; one find on reel 0 keeps it alive at reel 2
    /// with 5 - 3 + 1 = 3.
    /// </summary>
    Dictionary<int, int> GetScatterChanceReelCoulmnIdMap(int reelIndex)
    {
        Dictionary<int ,int> scatterReelColumnMap = new Dictionary<int,int>();

        for (int i = 0; i <= reelIndex; i++)
        {
            var ri = i;
            var slotReel = m_SlotReels[ri];
            for (int col = 0; col < slotReel.Columns; col++)
            {
                var ci = col;

                if(slotReel.IsScatterChanceSymbol(slotReel.GetSymbolId(ci)))
                {
                    scatterReelColumnMap.Add(ri, ci); 
                }
            }

            

            if(m_SlotReels.Count - (ri+1) + scatterReelColumnMap.Count < 3)
            {
                return new Dictionary<int, int>();
            }
        }

        return scatterReelColumnMap;
    }

    /// <summary>
    /// Picks a stop sound from the symbols this reel shows on the reach lines. In BigBonus a
    /// jackpot chance gives 113 plus the reel index; outside it a bonus chance gives a fixed id for
    /// each reel, with reel 0 needing the favourable check; normal, wild or any BigBonus symbols
    /// give 103 plus the index from reel 1 on; all other cases give 101.
    /// </summary>
    protected override int  GetStopSoundId(int reelIndex, List<List<int>> reachLineColumnIdListList)
    {
        bool isFavorableState = false;

        if (!IsBonus)
        {
            // For reel 0 the reach lines as they stand once reel 1 is counted are checked, taking
            // each line's reel 0 column, to see whether reel 0 shows a bonus chance symbol on
            // them.
            if (0 == reelIndex)
            {
               var columnIndexList  = GetReachLineColumnIdListList(reelIndex + 1).Select(list => list[reelIndex]).ToList();
               var symbolIdList     = columnIndexList.Select(columnId => m_SlotReels[reelIndex].GetSymbolId(columnId)).ToList();
               isFavorableState    = m_SlotReels[reelIndex].IsBonusChanceSymbol(symbolIdList);
            }
        }
        var columnIndexList2 = reachLineColumnIdListList.Select(list => list[reelIndex]).ToList();
        var symbolIdList2 = columnIndexList2.Select(columnId => m_SlotReels[reelIndex].GetSymbolId(columnId)).ToList();

        if (IsBonus && m_SlotReels[reelIndex].IsJackpotChanceSymbol(symbolIdList2))
        {
            //ジャックポット確定演出停止音
            return 113 +reelIndex;
        }

        if (!IsBonus && m_SlotReels[reelIndex].IsBonusChanceSymbol(symbolIdList2))
        {

            if(reelIndex == 0)
            {
                if(isFavorableState)
                {
                    //ボーナス成立確定演出停止音(1)
                    return 309;
                }
            }
            else
            {
                if (reelIndex == 1)
                {
                    //ボーナス成立確定演出停止音(2)
                    return 310;
                }
                else if(reelIndex == 2)
                {
                    //ボーナス成立確定演出停止音(3)
                    return 327;
                }
                else if (reelIndex == 3)
                {
                    //ボーナス失敗演出停止音(1)
                    return 617;
                }
                else if (reelIndex == 4)
                {
                    //ボーナス失敗演出停止音(2)
                    return 618;
                }
            }


        }
		else if (IsBonus || m_SlotReels[reelIndex].IsNormalSymbol(symbolIdList2) || m_SlotReels[reelIndex].IsWildSymbol(symbolIdList2))
		{
			if (0 < reelIndex)
			{
                //確定演出用停止音
				return 103 + reelIndex;
			}
            
		}

        return 101;
    }

    /// <summary>
    /// Runs the base reel stop effects, then, if the reel just stopped holds a scatter chance,
    /// plays one sound per recorded scatter with ids rising from 108 and starts the reach effect on
    /// each recorded symbol, including those on earlier reels.
    /// </summary>
    protected void EffectReelStop(int reelIndex, List<List<int>> bonusChanceLineColumnIdListList, List<List<int>> reachLineColumnIdListList, Dictionary<int, int> scatterChanceReelColumnIdMap)
    {
        EffectReelStop(reelIndex, bonusChanceLineColumnIdListList, reachLineColumnIdListList);

        if (scatterChanceReelColumnIdMap.ContainsKey(reelIndex))
        {
            int ereelId = 108;
            foreach (var reelColumnPair in scatterChanceReelColumnIdMap)
            {
                Singleton<SoundManager>.I.PlaySound(ereelId);
                ereelId++;
                m_SlotReels[reelColumnPair.Key].GetSymbolView(reelColumnPair.Value).EffectReach();
            }
        }
    }

    /// <summary>
    /// Reuses the cached lamp for the reel if there is one; otherwise creates it once under
    /// parent2d, placed over the reel by going from the NGUI camera's screen point to a world point
    /// on m_Camera2d, with its local z set to 0.
    /// </summary>
    protected void ShowReelLamp(int reelIndex)
    {
        var slotReel = m_SlotReels[reelIndex];

        if (m_wakuEffects.ContainsKey(reelIndex))
        {
            m_wakuEffects[reelIndex].SetActive(true);
        }
        else
        {
            var prefab     = m_EffectMapping.GetPrefab(EffectType.WakuEffect);
            var wakuEffect = Util.GetInstantiateGameObject(prefab, parent2d);

            // リールのスクリーン座標をワールド座標に変換して座標を入れる
            var reelWorldPosition = m_camera2dNGUI.WorldToScreenPoint(slotReel.CachedTrans.position);
            var wakuPosition      = m_Camera2d.ScreenToWorldPoint(reelWorldPosition);
            wakuEffect.transform.position = wakuPosition;

            // エフェクトのZ位置を0にする
            var wakuLocalPosition = wakuEffect.transform.localPosition;
            wakuEffect.transform.localPosition = new Vector3(wakuLocalPosition.x, wakuLocalPosition.y, 0f);

            wakuEffect.SetActive(true);
            m_wakuEffects.Add(reelIndex, wakuEffect);
        }
    }

    /// <summary>
    /// Leaves unknown reel indexes alone, since lamps exist only for reels ShowReelLamp has been
    /// called on.
    /// </summary>
    protected void HideReelLamp(int reelIndex)
    {
        if (m_wakuEffects.ContainsKey(reelIndex))
        {
            m_wakuEffects[reelIndex].SetActive(false);
        }
    }

    /// <summary>
    /// Deactivates every cached lamp; none are destroyed, so later calls reuse them.
    /// </summary>
    protected void HideReelLamp()
    {
        foreach (var waku in m_wakuEffects)
        {
            waku.Value.SetActive(false);
        }
    }

    protected void ShowReelMask(int reelIndex)
    {
        m_SlotReels[reelIndex].ShowMask();
    }

    /// <summary>
    /// Unlike ShowReelMask, which masks one reel, this clears the mask on every reel.
    /// </summary>
    protected void HideReelMask()
    {
        foreach (var reel in m_SlotReels)
        {
            reel.HideMask();
        }
    }

    #endregion
}
