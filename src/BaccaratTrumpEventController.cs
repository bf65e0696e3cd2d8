/*
 * Runs the card-peel event of an online baccarat table. A card slides in and the current player
 * peels it by swiping, while other clients replay that peel from received messages. When it
 * finishes, the card's value is added to its side's score. Show resets state and starts PreStart;
 * after its delays, PreStart turns on swipe input, buttons and the timer, and sets m_isPlaying.
 * Local swipes move m_currentFrame and are sent at most once per playSendSpan, while queued
 * messages are replayed one per playSendSpan through AutoPlay. Reaching frame 1 by swipe, replay
 * or time-up runs OnFinish, which updates the score and hides the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaccaratTrumpEventController : MonoBehaviour
{
    [SerializeField]
    private Transform m_parentTrump2D;
    [SerializeField]
    private Transform m_parentTrump2DNGUI;
    [SerializeField]
    private GameObject m_flipButton;
    [SerializeField]
    private GameObject m_tateButton;
    [SerializeField]
    private GameObject m_yokoButton;
    [SerializeField]
    private BaccaratTrumpMekuri m_BaccaratTrumpMekuriPrefab;
    /// <summary>
    /// Instance created once from the prefab in Init under m_parentTrump2D and destroyed in
    /// OnDestroy.
    /// </summary>
    private BaccaratTrumpMekuri m_BaccaratTrumpMekuri;
    [SerializeField]
    private TimeData m_timeData;

    /// <summary>
    /// 現在迎えている再生フレーム
    /// </summary>
    private float m_currentFrame;

    [SerializeField]
    private PlayerViewSetting m_myViewSetting;

    [SerializeField]
    private PlayerViewSetting m_otherViewSetting;

    [SerializeField]
    private SideViewSetting m_playerViewSetting;

    [SerializeField]
    private SideViewSetting m_bankerViewSetting;

    [SerializeField]
    private Transform m_parentOtherTurn;
    /// <summary>
    /// Banner created once in Init; SetEventPlayer shows it only when the event player is not the
    /// local player.
    /// </summary>
    private OtherTurn m_otherTurn;

    private SwipeReceiver m_swipeReceiver;
    private NGUIBetGamePlayer m_eventPlayer;
    /// <summary>
    /// Current card orientation. Clear resets it to Tate, the tate/yoko/naname buttons and Flip
    /// change it, and it is sent as "dir" by its int value.
    /// </summary>
    private RealTrump.Direction m_direction;
    private Trump m_trump;
    /// <summary>
    /// Together with m_point, identifies the card being peeled; Validate drops queued messages
    /// whose point or index differ.
    /// </summary>
    private int m_index;
    /// <summary>
    /// Set at the end of PreStart's first wait and cleared by Clear or OnFinish. It gates
    /// LateUpdate replay and makes OnFinish run its body at most once.
    /// </summary>
    private bool m_isPlaying;
    /// <summary>
    /// Time the last queued model started replaying; LateUpdate compares it with playSendSpan.
    /// </summary>
    private float m_lastPlayTime;
    /// <summary>
    /// Time of the last SendPlay; OnSwipe uses it to throttle outgoing frames.
    /// </summary>
    private float m_lastSendTime;
    private UICharaView m_loadedUiCharaView;
    private OnlineBaccaratController m_controller;

    /// <summary>
    /// Expected to be "player" or "banker". It picks the rotation direction, score emphasis, intro
    /// effect, and which score receives the card.
    /// </summary>
    private string m_point = string.Empty;
    /// <summary>
    /// Messages are replayed in arrival order.
    /// </summary>
    private Queue<SyncAnimationModel> m_syncAnimationQueue = new Queue<SyncAnimationModel>();

    [Serializable]
    private class PlayerViewSetting
    {
        public Vector3 trumpScale = Vector3.one * 1100;
        public Vector3 trumpTatePosition = Vector3.zero;
        public Vector3 trumpTatePositionNGUI = Vector3.zero;
    }

    [Serializable]
    private class SideViewSetting
    {
        public BaccaratScoreNumber scoreNumber;

        public void Destroy()
        {
            scoreNumber = null;
        }
    }

    [Serializable]
    private class SyncAnimationModel
    {
        public int playerNum;
        public int playId;
        public int index;
        public string point;
        public float frame;
        public RealTrump.Direction direction;
    }

    [Serializable]
    private class TimeData
    {
        /// <summary>
        /// Seconds given to the timer; also the base for the "ts" value in SendFinishPlay.
        /// </summary>
        public float eventTime = 8.0f;
        /// <summary>
        /// Used both as the minimum gap between replays or sends and as the tween length of one
        /// replay step.
        /// </summary>
        public float playSendSpan = 0.5f;
        /// <summary>
        /// A swipe reaching this frame snaps to 1, so with 0.95 a frame of 0.96 ends the peel.
        /// </summary>
        public float thresholdAnimationFrame = 0.95f;
    }

    /// <summary>
    /// False when no player is set or the seat is empty; everything local-only (buttons, swipes,
    /// effects, sending) depends on it.
    /// </summary>
    private bool IsMyPlayer
    {
        get
        {
            return m_eventPlayer != null && !m_eventPlayer.IsEmpty() && m_eventPlayer.OnlinePlayer.number == m_controller.myNumber;
        }
    }

    /// <summary>
    /// Starts at most one queued replay per frame, and only after playSendSpan has passed since the
    /// last one. With span 0.5 and three messages arriving together, they start at about 0, 0.5 and
    /// 1.0 seconds. A model failing Validate is dropped without updating m_lastPlayTime, so the
    /// next one can start on the following frame.
    /// </summary>
    private void LateUpdate()
    {
        if (!m_isPlaying)
        {
            return;
        }

        if (0 < m_syncAnimationQueue.Count && m_timeData.playSendSpan <= Time.time - m_lastPlayTime)
        {
            var model = m_syncAnimationQueue.Dequeue();
            if (!Validate(model))
            {
                return;
            }

            StartCoroutine(AutoPlay(model));
            m_lastPlayTime = Time.time;
        }
    }

    private bool Validate(SyncAnimationModel model)
    {
        return model.point == m_point && model.index == m_index;
    }

    /// <summary>
    /// Must run before Show, because Show, Clear and the swipe methods use m_controller,
    /// m_swipeReceiver and the card instance. Calling it again reuses the existing card and banner.
    /// </summary>
    public void Init(OnlineBaccaratController ctrl)
    {
        m_controller = ctrl;
        // The receiver lives on the NGUI camera's object, so handlers are added and removed
        // explicitly around each event.
        m_swipeReceiver = m_controller.cam2dNGUI.gameObject.GetOrAddComponent<SwipeReceiver>();

        if (m_BaccaratTrumpMekuri == null)
        {
            m_BaccaratTrumpMekuri = Util.GetInstantiateObject(m_BaccaratTrumpMekuriPrefab, m_parentTrump2D);
            m_BaccaratTrumpMekuri.transform.Initialize();
        }

        if (m_otherTurn == null)
        {
            m_otherTurn = OtherTurn.CreateOtherTurn(m_parentOtherTurn);
        }
    }

    public void SetEventTime(float time)
    {
        m_timeData.eventTime = time;
    }

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    public void ClearAnimationQueue()
    {
        m_syncAnimationQueue.Clear();
    }

    /// <summary>
    /// Keys that are absent leave defaults: 0 for numbers, Tate's int 0 for direction, and a null
    /// point, which fails Validate against any non-null m_point. No check is made here; validation
    /// happens at dequeue.
    /// </summary>
    public void AddAnimationQueue(Dictionary<string, object> response)
    {
        var model = new SyncAnimationModel();

        if (response.ContainsKey("num"))
        {
            model.playerNum = Util.ParseInt(response, "num");
        }

        if (response.ContainsKey("playId"))
        {
            model.playId = Util.ParseInt(response, "playId");
        }

        if (response.ContainsKey("index"))
        {
            model.index = Util.ParseInt(response, "index");
        }

        if (response.ContainsKey("frame"))
        {
            model.frame = Util.ParseFloat(response, "frame");
        }

        if (response.ContainsKey("dir"))
        {
            model.direction = (RealTrump.Direction)Util.ParseInt(response, "dir");
        }

        if (response.ContainsKey("point"))
        {
            model.point = response["point"] as string;
        }

        m_syncAnimationQueue.Enqueue(model);
    }

    /// <summary>
    /// Clear runs first to stop any previous event. m_point and m_index are updated even when
    /// eventPlayer is null, in which case nothing is shown.
    /// </summary>
    public void Show(Trump trump, NGUIBetGamePlayer eventPlayer, string point, int playerPoint, int bankerPoint, int index)
    {
        Clear();

        // 初期化
        m_point = point;
        m_index = index;
        m_eventPlayer = eventPlayer;
        if (m_eventPlayer == null)
        {
            return;
        }

        Singleton<SoundManager>.I.PlaySound(69, false, false, 1.0f);
        Singleton<SoundManager>.I.PlayBgm(m_controller.GetMainBgmIdSqueeze(), false, (float)TimeSpan.FromMilliseconds(1800).TotalSeconds);

        SetEventPlayer();
        m_playerViewSetting.scoreNumber.ShowNumber(playerPoint);
        m_bankerViewSetting.scoreNumber.ShowNumber(bankerPoint);
        // The timer is only initialised here; PreStart starts it after the intro.
        m_controller.timeGauge.Init(m_timeData.eventTime);

        var suit = (RealTrump.SUIT)trump.suit;
        // The face is set before the card becomes visible. m_direction is Tate here because Clear
        // just reset it.
        m_BaccaratTrumpMekuri.SetParam(suit, trump.number, m_controller.trumpOtherAssetBundleLabel, true);
        m_BaccaratTrumpMekuri.ShowTrump(m_direction);

        m_trump = trump;
        m_parentTrump2D.localScale = IsMyPlayer ? m_myViewSetting.trumpScale : m_otherViewSetting.trumpScale;
        var toPosition = IsMyPlayer ? m_myViewSetting.trumpTatePosition : m_otherViewSetting.trumpTatePosition;
        // Starts 1000 units above the target so MoveToTrumpView slides it down into place.
        m_parentTrump2D.localPosition = Vector3Utils.AddY(toPosition, 1000.0f);
        m_parentTrump2DNGUI.localPosition = IsMyPlayer ? m_myViewSetting.trumpTatePositionNGUI : m_otherViewSetting.trumpTatePositionNGUI;
        gameObject.SetActive(true);

        // Both coroutines run together: the slide takes 0.5 seconds, while PreStart waits 2
        // seconds before enabling input.
        StartCoroutine(MoveToTrumpView(toPosition.y, iTween.EaseType.easeOutQuad));
        StartCoroutine(PreStart());
    }

    /// <summary>
    /// Tweens the card's local y over 0.5 seconds while spinning it a half turn, clockwise for
    /// "player" and counter-clockwise otherwise. On completion the starting angles are restored, so
    /// later Flip lerps begin from them.
    /// </summary>
    private IEnumerator MoveToTrumpView(float toY, iTween.EaseType easeType)
    {
        var time = 0.5f;

        iTween.MoveTo(m_parentTrump2D.gameObject, iTween.Hash(
            "y", toY,
            "time", time,
            "easetype", easeType,
            "islocal", true
        ));

        var fromAngles = m_parentTrump2D.localEulerAngles;
        var toAngles = fromAngles + (m_point == "player" ?
            new Vector3(0, 0, -180.0f) : new Vector3(0, 0, 180.0f));
        iTween.RotateTo(m_parentTrump2D.gameObject, iTween.Hash(
            "z", toAngles.z,
            "time", time,
            "easetype", easeType,
            "islocal", true,
            "oncomplete", (Action)(() => m_parentTrump2D.localEulerAngles = fromAngles)    // 見た目の回転が本物なので戻してもよい
        ));

        // Waiting the tween length lets OnFinish's yield resume only after the slide-out ends.
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Emphasises the side being dealt: its score at full scale, the other at 0.6. A point other
    /// than "player" or "banker" leaves both scales unchanged.
    /// </summary>
    private void SetEventPlayer()
    {
        if (IsMyPlayer)
        {
            m_otherTurn.Hide();
        }
        else
        {
            m_otherTurn.Show();
            m_otherTurn.SetText(Util.GetStringFormat("BACCARAT_TRUMP_MEKURI_OTHER", m_eventPlayer.OnlinePlayer.name));
            m_otherTurn.SetBackgroundColor(m_eventPlayer.betChipColor);
        }

        switch (m_point)
        {
            case "player":
                m_playerViewSetting.scoreNumber.transform.localScale = Vector3.one;
                m_bankerViewSetting.scoreNumber.transform.localScale = Vector3.one * 0.6f;
                break;
            case "banker":
                m_playerViewSetting.scoreNumber.transform.localScale = Vector3.one * 0.6f;
                m_bankerViewSetting.scoreNumber.transform.localScale = Vector3.one;
                break;
        }
    }

    /// <summary>
    /// Timeline: 2 seconds of intro, with a side-specific effect, vibration and sound only for the
    /// local player. Then input, buttons and the timer go live. After 2 more seconds come the
    /// DokiDoki effect and the sound of prefab entry 102 if it is loaded, then a final 2-second
    /// wait.
    /// </summary>
    private IEnumerator PreStart()
    {
        if (IsMyPlayer)
        {
            var type = OnlineBaccaratController.EffectType.MaxBetPlayer;
            switch (m_point)
            {
                case "player":
                    type = OnlineBaccaratController.EffectType.MaxBetPlayer;
                    break;
                case "banker":
                    type = OnlineBaccaratController.EffectType.MaxBetBanker;
                    break;
            }

            Vibrate.Play();
            Singleton<SoundManager>.I.PlaySound(600, false, false, 1.0f);
            m_controller.effectMapping.Show(type, m_controller.effectMapping.GetDefaultParent(type));
            yield return new WaitForSeconds((float)TimeSpan.FromMilliseconds(2000).TotalSeconds);
            m_controller.effectMapping.Destroy(type);
        }
        else
        {
            yield return new WaitForSeconds((float)TimeSpan.FromMilliseconds(2000).TotalSeconds);
        }

        // AddSwipeEvent subscribes only for the local player, and EnableOpeButtons shows buttons
        // only for them, so other clients rely solely on the queue.
        AddSwipeEvent();
        EnableOpeButtons(true, true);
        m_controller.timeGauge.StartTimer(m_timeData.eventTime, OnTimeUp);
        m_isPlaying = true;

        yield return new WaitForSeconds((float)TimeSpan.FromMilliseconds(2000).TotalSeconds);
        m_controller.effectMapping.Show(OnlineBaccaratController.EffectType.DokiDoki, m_parentTrump2D.parent, null, Vector3.forward * 200);
        AlterBundlePrefab cardCharaPrefab;
        if (m_controller.alterBundlePrefabMap.TryGetValue(102, out cardCharaPrefab))
        {
            cardCharaPrefab.PlaySound();
        }

        yield return new WaitForSeconds((float)TimeSpan.FromMilliseconds(2000).TotalSeconds);
    }

    /// <summary>
    /// Also destroys effects that OnFinish or PreStart may have left.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        m_controller.timeGauge.Reset();
        m_controller.effectMapping.Destroy(OnlineBaccaratController.EffectType.Ase);
        m_controller.effectMapping.Destroy(OnlineBaccaratController.EffectType.Syutyu);
        m_controller.effectMapping.Destroy(OnlineBaccaratController.EffectType.DokiDoki);
    }

    /// <summary>
    /// EnableOpeButtons runs before m_eventPlayer is nulled, but both of its branches hide all
    /// buttons when given false, false.
    /// </summary>
    private void Clear()
    {
        m_isPlaying = false;
        ResetAnimation();
        RemoveSwipeEvent();
        m_controller.timeGauge.Reset();
        EnableOpeButtons(false, false);
        m_eventPlayer = null;
        // Resets the orientation and both parents' rotation so Show always starts from an upright
        // card.
        m_direction = RealTrump.Direction.Tate;
        m_parentTrump2D.localEulerAngles = Vector3.zero;
        m_parentTrump2DNGUI.localEulerAngles = Vector3.zero;

        if (m_loadedUiCharaView != null)
        {
            Destroy(m_loadedUiCharaView.gameObject);
        }
    }

    /// <summary>
    /// Not driven by Update here; the caller must poll it each frame.
    /// </summary>
    public void HandleTouchEvent()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnMouseDown();
        }

        if (Input.GetMouseButtonUp(0))
        {
            OnMouseUp();
        }
    }

    /// <summary>
    /// Ignored while a button is already recorded as hit. Otherwise a hit direction button assigns
    /// m_direction directly, with no tween or animation reset.
    /// </summary>
    private void OnMouseDown()
    {
        if (Singleton<ButtonManager>.I.hitButton != null)
        {
            return;
        }

        if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_controller.cam2dNGUI))
        {
            var hitButton = Singleton<ButtonManager>.I.hitButton;
            switch (hitButton.btnName)
            {
                case "tate":
                    m_direction = RealTrump.Direction.Tate;
                    break;
                case "yoko":
                    m_direction = RealTrump.Direction.Yoko;
                    break;
                case "naname":
                    m_direction = RealTrump.Direction.Naname;
                    break;
            }
        }
    }

    /// <summary>
    /// "flip" toggles between Tate and Yoko; with Naname the flip button does nothing.
    /// </summary>
    private void OnMouseUp()
    {
        var hitButton = Singleton<ButtonManager>.I.hitButton;
        if (hitButton != null)
        {
            switch (hitButton.btnName)
            {
                case "flip":
                    switch (m_direction)
                    {
                        case RealTrump.Direction.Tate:
                            Flip(RealTrump.Direction.Yoko);
                            break;
                        case RealTrump.Direction.Yoko:
                            Flip(RealTrump.Direction.Tate);
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing if already in that direction. A 0.1-second tween moves both parents from their
    /// current rotation and position to z 0 (Tate) or 90 (Yoko), and Yoko drops y to 0 while
    /// keeping x and z. The peel is reset to frame 0 at once. m_direction is set right after the
    /// tween starts, so the completion callback shows the new orientation.
    /// </summary>
    private void Flip(RealTrump.Direction direction)
    {
        if (m_direction != direction)
        {
            EnableOpeButtons(false, false);
            var fromAngles = m_parentTrump2D.localEulerAngles;
            var toAngles = direction == RealTrump.Direction.Tate ?
                Vector3.zero : new Vector3(0, 0, 90.0f);
            var fromPosition = m_parentTrump2D.localPosition;
            var fromNGUIPosition = m_parentTrump2DNGUI.localPosition;
            var toPosition = IsMyPlayer ? m_myViewSetting.trumpTatePosition : m_otherViewSetting.trumpTatePosition;
            var toNGUIPosition = IsMyPlayer ? m_myViewSetting.trumpTatePositionNGUI : m_otherViewSetting.trumpTatePositionNGUI;
            if (direction == RealTrump.Direction.Yoko)
            {
                toPosition = IsMyPlayer ? new Vector3(m_myViewSetting.trumpTatePosition.x, 0, m_myViewSetting.trumpTatePosition.z) : new Vector3(m_otherViewSetting.trumpTatePosition.x, 0, m_otherViewSetting.trumpTatePosition.z);
                toNGUIPosition = IsMyPlayer ? new Vector3(m_myViewSetting.trumpTatePositionNGUI.x, 0, m_myViewSetting.trumpTatePositionNGUI.z) : new Vector3(m_otherViewSetting.trumpTatePositionNGUI.x, 0, m_otherViewSetting.trumpTatePositionNGUI.z);
            }

            Action<float> action = (float value) => {
                m_parentTrump2D.localEulerAngles = Vector3.Lerp(fromAngles, toAngles, value);
                // The NGUI parent uses the 2D parent's starting angles, so both end on the same
                // rotation.
                m_parentTrump2DNGUI.localEulerAngles = Vector3.Lerp(fromAngles, toAngles, value);
                m_parentTrump2D.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
                m_parentTrump2DNGUI.localPosition = Vector3.Lerp(fromNGUIPosition, toNGUIPosition, value);
            };
            Util.TweenValueToWithParam(gameObject, 0, 1, 0.1f, action, () =>
            {
                // Buttons come back only if the event is still running, because a finish during
                // the flip must not re-enable them.
                if (m_isPlaying)
                {
                    EnableOpeButtons(true, true);
                    m_BaccaratTrumpMekuri.ShowTrump(m_direction);
                }
            }, iTween.Hash(
                "easetype", iTween.EaseType.easeInOutQuad
            ));

            ResetAnimation();
            m_direction = direction;
        }
    }

    /// <summary>
    /// Replays one step. If the direction differs, it flips, waits the 0.1-second flip tween and
    /// shortens the step, so a 0.5 span leaves 0.4 seconds. Flip has reset m_currentFrame to 0, so
    /// that tween starts from 0. The tween then scrubs the animation to model.frame, and reaching 1
    /// runs OnFinish.
    /// </summary>
    private IEnumerator AutoPlay(SyncAnimationModel model)
    {
        var duration = m_timeData.playSendSpan;
        if (m_direction != model.direction)
        {
            Flip(model.direction);
            yield return new WaitForSeconds(0.1f);
            duration -= 0.1f;
        }

        Util.TweenValueToWithParam(m_parentTrump2D.gameObject, m_currentFrame, model.frame, duration, (float value) => m_BaccaratTrumpMekuri.PlayAnimation(m_direction, value), () =>
        {
            m_currentFrame = model.frame;
            if (1.0f <= m_currentFrame)
            {
                StartCoroutine(OnFinish());
            }
        }, iTween.Hash(
            "easetype", iTween.EaseType.easeInOutQuad
        ));
    }

    private void OnTimeUp()
    {
        FinishAnimation();
    }

    /// <summary>
    /// The m_isPlaying guard lets swipe, replay and time-up all call this while only the first call
    /// does work. It waits 1.2 seconds, then slides the card up 1000 units before hiding.
    /// </summary>
    private IEnumerator OnFinish()
    {
        if (!m_isPlaying)
        {
            yield break;
        }

        m_isPlaying = false;
        m_controller.timeGauge.Stop();
        if (IsMyPlayer)
        {
            // Reads the remaining time after stopping the timer, so the sent elapsed time matches
            // what was shown.
            SendFinishPlay(m_controller.timeGauge.CurrentTime);
        }

        Singleton<SoundManager>.I.PlaySound(33, false, false, 1.0f);
        Singleton<SoundManager>.I.PlayBgm(m_controller.GetMainBgmIdPublic(), false, (float)TimeSpan.FromMilliseconds(1800).TotalSeconds);

        var localPosition = m_parentTrump2D.transform.localPosition;
        localPosition.z = 200;
        m_controller.effectMapping.Show(OnlineBaccaratController.EffectType.Syutyu, m_parentTrump2D.parent, null, localPosition);

        var scoreNumber = m_point == "player" ? m_playerViewSetting.scoreNumber : m_bankerViewSetting.scoreNumber;
        // Baccarat scores keep only the last digit, so 7 plus a card worth 5 shows 2.
        scoreNumber.ShowNumber((scoreNumber.currentNumber + m_trump.BaccaratNumber) % 10);

        if (m_BaccaratTrumpMekuri != null)
        {
            m_BaccaratTrumpMekuri.ShowNumber();
        }

        yield return new WaitForSeconds((float)TimeSpan.FromMilliseconds(1200).TotalSeconds);

        yield return StartCoroutine(MoveToTrumpView(m_parentTrump2D.localPosition.y + 1000.0f, iTween.EaseType.easeInQuad));

        Hide();
    }

    /// <summary>
    /// Rewinds every orientation's animator, not only the current one.
    /// </summary>
    private void ResetAnimation()
    {
        m_currentFrame = 0;
        m_BaccaratTrumpMekuri.ResetAnimation();
    }

    /// <summary>
    /// Stops input and auto-plays to frame 1 in the current direction. The model is started
    /// directly, bypassing the queue and Validate, so its point and index are not needed.
    /// </summary>
    public void FinishAnimation()
    {
        RemoveSwipeEvent();
        EnableOpeButtons(false, false);
        StartCoroutine(AutoPlay(new SyncAnimationModel()
        {
            direction = m_direction,
            frame = 1
        }));
    }

    /// <summary>
    /// The arrow button shown is the one matching the current direction, so Naname shows neither.
    /// For other players every button stays hidden.
    /// </summary>
    private void EnableOpeButtons(bool enableFlip, bool enableArrow)
    {
        if (IsMyPlayer)
        {
            m_flipButton.SetActive(enableFlip);
            m_tateButton.SetActive(enableArrow && m_direction == RealTrump.Direction.Tate);
            m_yokoButton.SetActive(enableArrow && m_direction == RealTrump.Direction.Yoko);
        }
        else
        {
            m_flipButton.SetActive(false);
            m_tateButton.SetActive(false);
            m_yokoButton.SetActive(false);
        }
    }

    /// <summary>
    /// Removing first prevents duplicate handlers if called twice.
    /// </summary>
    private void AddSwipeEvent()
    {
        RemoveSwipeEvent();

        if (IsMyPlayer)
        {
            m_swipeReceiver.OnSwipe += OnSwipe;
            m_swipeReceiver.OnSwipeStart += OnSwipeStart;
            m_swipeReceiver.OnSwipeEnd += OnSwipeEnd;
        }
    }

    private void RemoveSwipeEvent()
    {
        m_swipeReceiver.OnSwipe -= OnSwipe;
        m_swipeReceiver.OnSwipeStart -= OnSwipeStart;
        m_swipeReceiver.OnSwipeEnd -= OnSwipeEnd;
    }

    private void OnSwipeStart(SwipeReceiver.SwipeInfo swipeInfo)
    {
        EnableOpeButtons(false, false);
    }

    /// <summary>
    /// Turns vertical swipe distance into animation progress. The card height (Tate) or width
    /// (other directions) is scaled by Screen.height/640. On a 1280-pixel screen the rate is 2, so
    /// the Tate size is 1106.2, and a delta of 110.62 adds 0.1. The frame is clamped to 0–1 and
    /// snapped to 1 past the threshold.
    /// </summary>
    private void OnSwipe(SwipeReceiver.SwipeInfo swipeInfo)
    {
        var toRate = Screen.height / 640.0f;
        var boundsSize = m_BaccaratTrumpMekuri.BoundsSize;
        var size = (m_direction == RealTrump.Direction.Tate ? boundsSize.y : boundsSize.x) * toRate;
        var fixedDelta = swipeInfo.delta.y / size;
        m_currentFrame = Mathf.Clamp(m_currentFrame + fixedDelta, 0, 1);
        if (m_timeData.thresholdAnimationFrame <= m_currentFrame)
        {
            m_currentFrame = 1f;
        }

        m_BaccaratTrumpMekuri.PlayAnimation(m_direction, m_currentFrame);

        // The final frame is not sent here; OnFinish sends it with the "ts" value instead.
        if (1.0f <= m_currentFrame)
        {
            RemoveSwipeEvent();
            EnableOpeButtons(false, false);
            StartCoroutine(OnFinish());
        }
        else if (m_timeData.playSendSpan <= Time.time - m_lastSendTime)
        {
            SendPlay();
            m_lastSendTime = Time.time;
        }
    }

    /// <summary>
    /// Only the flip button returns after a swipe; the arrow buttons stay hidden.
    /// </summary>
    private void OnSwipeEnd()
    {
        EnableOpeButtons(true, false);
    }

    /// <summary>
    /// Uses the keys AddAnimationQueue reads, except "num"; "playId" is always 0.
    /// </summary>
    private Dictionary<string, object> GetSendParam()
    {
        var param = new Dictionary<string, object>();
        param.Add("send", "play");
        param.Add("playId", 0);
        param.Add("index", m_index);
        param.Add("point", m_point);
        param.Add("dir", (int)m_direction);
        param.Add("frame", m_currentFrame);

        return param;
    }

    private void SendPlay()
    {
        Singleton<WebSocketManager>.I.Send(GetSendParam());
    }

    private void SendFinishPlay(float remainTime)
    {
        var param = GetSendParam();
        // Elapsed seconds rounded up: eventTime 8 with 5.3 remaining gives ceil(2.7) = 3.
        param.Add("ts", Mathf.CeilToInt(m_timeData.eventTime - remainTime));
        Singleton<WebSocketManager>.I.Send(param);
    }

    /// <summary>
    /// Compares by reference; if the peeling player leaves while the view is open, the card is
    /// auto-finished.
    /// </summary>
    public void OutPlayer(NGUIBetGamePlayer outPlayer)
    {
        if (gameObject.GetActive() && m_eventPlayer == outPlayer)
        {
            OnTimeUp();
        }
    }

    /// <summary>
    /// Destroys the card instance, which lives under m_parentTrump2D rather than on this object.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (m_BaccaratTrumpMekuri != null)
        {
            Destroy(m_BaccaratTrumpMekuri.gameObject);
        }

        m_BaccaratTrumpMekuri = null;
        m_BaccaratTrumpMekuriPrefab = null;

        m_controller = null;

        m_playerViewSetting.Destroy();
        m_playerViewSetting = null;

        m_bankerViewSetting.Destroy();
        m_bankerViewSetting = null;
    }
}
