/*
 * Shows one row of the event schedule list and keeps its countdown and notification reservation
 * current. Set lays the row out for an open or closed schedule and starts asynchronous sprite
 * loads whose callbacks fill the images later. For a closed schedule it reads the reservation from
 * LocalDataManager, and it restarts the StartTimer coroutine. StartTimer refreshes the
 * remaining-time label through SetTimer until the deadline (cachedTime + limit) passes, then
 * raises OnTimeUp. ReserveSchedule toggles the reservation: it schedules or cancels a local
 * notification, updates the stored reservation and the on/off buttons, and flips isReserved.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class EventScheduleListViewItem : CasinoScrollViewItemBase<EventScheduleDataModel>
{
    /// <summary>
    /// Offsets that turn a schedule id into a local notification id. scheduleType 0 uses the event
    /// offset and any other type the live offset, so id 15 gives 20015 or 30015.
    /// </summary>
    public static int LOCAL_RESERVE_SCHEDULE_NOTIFICATION_EVENT_ID = 20000;
    public static int LOCAL_RESERVE_SCHEDULE_NOTIFICATION_LIVE_ID = 30000;
    
    [SerializeField]
    private GameObject m_nowOpen;
    [SerializeField]
    private UI2DSprite m_backgroundCenterImage;
    [SerializeField]
    private UI2DSprite m_backgroundLeftImage;
    [SerializeField]
    private UI2DSprite m_wakuImage;
    [SerializeField]
    private UI2DSprite m_gameTitleSprite;
    [SerializeField]
    private UI2DSprite m_eventNameSprite;
    [SerializeField]
    private UI2DSprite m_gameIconImage;
    [SerializeField]
    private UILabel m_startTimeLabel;
    [SerializeField]
    private UILabel m_endTimeLabel;
    [SerializeField]
    private UILabel m_remainTitleLabel;
    [SerializeField]
    private UILabel m_remainTimerLabel;

    [SerializeField]
    private UIData m_defaultUi;
    [SerializeField]
    private UIData m_openUi;

    [SerializeField]
    private CasinoUI2DSprite m_roomLevel;
    
    [SerializeField]
    private GameObject m_detailButton;

    [SerializeField]
    private Button m_scheduleRightButton;

    [SerializeField]
    private GameObject m_gameReservBtn;
    [SerializeField]
    private GameObject m_gameGoBtn;
    
    [SerializeField]
    private GameObject m_titleGame;

    [SerializeField]
    private GameObject m_reserveOnButton;
    [SerializeField]
    private GameObject m_reserveOffButton;

    /// <summary>
    /// Set updates this only for closed schedules, and ReserveSchedule flips it.
    /// </summary>
    private bool m_isReserved;

    private Coroutine m_timerCoroutine;

    public event System.Action<EventScheduleListViewItem> OnTimeUp;

    public bool isReserved { get { return m_isReserved; } }
    
    /// <summary>
    /// isOpen picks the open or default UIData colours, which buttons and marker images are shown,
    /// the background sprite and the remaining-time title.
    /// </summary>
    public void Set(EventScheduleDataModel model, bool isOpen)
    {
        base.Set(model);
        
        ///////////////////////////////////////
        // レイアウト
        ///////////////////////////////////////
        m_nowOpen.gameObject.SetActive(isOpen);
        m_wakuImage.gameObject.SetActive(isOpen);
        
        // ボタン出し分け
        m_gameReservBtn.SetActive(!isOpen);
        m_gameGoBtn.SetActive(isOpen);
        
        // UI
        UIData ui = (isOpen) ? m_openUi : m_defaultUi;
        
        ///////////////////////////////////////
        // ゲーム名
        ///////////////////////////////////////
        OnlineGame.LoadGameImage(
            model.gameType,
            AssetBundleLabel.Sprites__EventScheduleV2__GameName,
            sprite =>
            {
                // The load completes later, possibly after this row is destroyed; Unity's
                // overloaded null comparison catches that before the sprite is assigned.
                if (this != null &&
                    m_gameTitleSprite != null)
                {
                    m_gameTitleSprite.sprite2D = sprite;
                }
            }
        );
        
        OnlineGame.LoadGameImage(
            model.gameType,
            AssetBundleLabel.Sprites__EventScheduleV2__GameIcon,
            sprite =>
            {
                if (this != null &&
                    m_gameIconImage != null)
                {
                    m_gameIconImage.sprite2D = sprite;
                }
            }
        );

        // /////////////////////////////////////
        // Live名
        // /////////////////////////////////////
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(
            AssetBundleLabel.Sprites__EventScheduleV2.ToString(),
            "Tex_Live",
            assetObject =>
            {
                m_eventNameSprite.sprite2D = assetObject;
            },
            (errorCode) =>
            {
            }
        );
        
        ///////////////////////////////////////
        // 時間
        ///////////////////////////////////////
        m_startTimeLabel.text = model.startTime.ToString("HH:mm");
        m_startTimeLabel.color = ui.timeFontColor;
        m_endTimeLabel.text = model.endTime.ToString("HH:mm");
        m_endTimeLabel.color = ui.timeFontColor;

        ///////////////////////////////////////
        // 背景
        ///////////////////////////////////////
        if (isOpen)
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(
                AssetBundleLabel.Sprites__EventScheduleV2.ToString(),
                "list_green",
                assetObject =>
                {
                    m_backgroundCenterImage.sprite2D = assetObject;
                },
                (errorCode) =>
                {
                }
            );
        }
        else
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(
                AssetBundleLabel.Sprites__EventScheduleV2.ToString(),
                "list_black",
                assetObject =>
                {
                    m_backgroundCenterImage.sprite2D = assetObject;
                },
                (errorCode) =>
                {
                }
            );
        }

        // /////////////////////////////////////
        // // ScheduleType0   EventBANNER
        // /////////////////////////////////////
        if (model.scheduleType == 0 && model.assetName != string.Empty)
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(
                PartialAssetBundleLabel.Sprites__EventScheduleV2__EventBanner__.ToString() + model.assetName,
                model.assetName,
                assetObject =>
                {
                    m_backgroundLeftImage.sprite2D = assetObject;
                },
                (errorCode) =>
                {
                }
            );

            m_titleGame.SetActive(false);
        }
        else 
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(
                AssetBundleLabel.Sprites__EventScheduleV2.ToString(),
                "event_bar_silver",
                assetObject =>
                {
                    m_backgroundLeftImage.sprite2D = assetObject;
                },
                (errorCode) =>
                {
                }
            );
            m_titleGame.SetActive(true);
        }

        ///////////////////////////////////////
        // 残り時間
        ///////////////////////////////////////
        m_remainTitleLabel.text = isOpen ? Util.GetString("EVENT_SCHEDULE_REMAIN_OPEN_TITLE") : Util.GetString("EVENT_SCHEDULE_REMAIN_TITLE");
        m_remainTimerLabel.color = ui.remainTimerFontColor;
        
        ///////////////////////////////////////
        // ルームレベル
        ///////////////////////////////////////
        SetRoomLevel(model);

        // こだわり報酬ボタン
        m_detailButton.SetActive(model.specialRewards != null &&
                                 0 < model.specialRewards.Count);

        ///////////////////////////////////////
        // 右側ボタン
        ///////////////////////////////////////
        if (isOpen)
        {
            // 開いているスケジュール
            m_scheduleRightButton.SetBtnName("GoToGame_" + model.gameId);
        }
        else
        {
            // 閉じているスケジュール
            m_scheduleRightButton.SetBtnName("ReservedGame_" + model.gameId);
            
            // 通知が予約されていれば有効に 
            if (Singleton<LocalDataManager>.I.CheckReservedEventSchedule(model.id,
                                                                              model.scheduleType))
            {
                m_isReserved = true;
                m_reserveOnButton.SetActive(true);
                m_reserveOffButton.SetActive(false);
            }
            else
            {
                m_isReserved = false;
                m_reserveOnButton.SetActive(false);
                m_reserveOffButton.SetActive(true);
            }
        }
            
        // タイマ開始
        if (m_timerCoroutine != null)
        {
            StopCoroutine(m_timerCoroutine);
        }
        // StartCoroutine runs StartTimer up to its first yield at once, so the label is filled now
        // and an already expired schedule raises OnTimeUp during this call.
        m_timerCoroutine = StartCoroutine(StartTimer(model));
        
        m_model = model;
    }
    
    /// <summary>
    /// RoomLevel.None hides the badge; any other level loads the sprite named by its integer value,
    /// such as "3" for level 3.
    /// </summary>
    private void SetRoomLevel(EventScheduleDataModel model)
    {
        if (model.roomLevel != OnlineGame.RoomLevel.None)
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(
                AssetBundleLabel.Sprites__EventScheduleV2__RoomLevel.ToString(),
                string.Format("{0}", (int)model.roomLevel),
                assetBundle =>
                {
                    m_roomLevel.sprite2D = assetBundle;
                },
                (errorCode) =>
                {
                }
            );
            // The badge is shown at once, and its sprite appears when the load finishes.
            m_roomLevel.gameObject.SetActive(true);
        }
        else
        {
            m_roomLevel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows at most two units and drops the smaller ones. 90061 s (1 day 1 h 1 min 1 s) shows days
    /// and hours only, while 86460 s shows 1 day 1 minute because its hours are zero.
    /// </summary>
    private void SetTimer(int remainTime)
    {
        TimeSpan t = new TimeSpan(0, 0, remainTime);
        StringBuilder timeLabel = new StringBuilder();

        if (0 < t.Days)
        {
            if (0 < t.Hours)
            {
                timeLabel.AppendFormat("{0}{1}{2}{3}",
                                       t.Days,
                                       Util.GetString("UNIT_DAY"),
                                       t.Hours,
                                       Util.GetString("UNIT_HOUR"));
            }
            else if (0 < t.Minutes)
            {
                timeLabel.AppendFormat("{0}{1}{2}{3}",
                                       t.Days,
                                       Util.GetString("UNIT_DAY"),
                                       t.Minutes,
                                       Util.GetString("UNIT_MINUTE"));
            }
            else
            {
                timeLabel.AppendFormat("{0}{1}",
                                       t.Days,
                                       Util.GetString("UNIT_DAY"));
            }
        }
        else if (0 < t.Hours)
        {
            if (0 < t.Minutes)
            {
                timeLabel.AppendFormat("{0}{1}{2}{3}",
                                       t.Hours,
                                       Util.GetString("UNIT_HOUR"),
                                       t.Minutes,
                                       Util.GetString("UNIT_MINUTE"));
            }
            else
            {
                timeLabel.AppendFormat("{0}{1}",
                                       t.Hours,
                                       Util.GetString("UNIT_HOUR"));
            }
        }
        else
        {
            // Under one hour, leftover seconds round the minutes up: 61 s shows 2 minutes and 3599
            // s shows 60 minutes. At 0 s nothing is appended and the label becomes empty.
            int totalMinutes = (0 < t.Seconds) ? t.Minutes + 1 : t.Minutes;
            if (0 < totalMinutes)
            {
                timeLabel.AppendFormat("{0}{1}",
                                       (totalMinutes),
                                       Util.GetString("UNIT_MINUTE"));
            }
        }

        m_remainTimerLabel.text = timeLabel.ToString();
    }

    IEnumerator StartTimer(EventScheduleDataModel model)
    {
        // The deadline is on the launchElapsedTime clock, so it stays fixed however long the row
        // waits. CeilToInt makes 0.2 s left count as 1.
        float endTime = model.cachedTime + (float)model.limit;
        int remainTime = Mathf.CeilToInt(endTime - Util.launchElapsedTime);
        if (remainTime < 0)
        {
            remainTime = 0;
        }
        
        SetTimer(remainTime);
        
        int remainSeconds = remainTime;
        // Each wait runs to the next whole-minute boundary of the remaining time, where the
        // minute-rounded label changes. With 130 s left it sleeps 10 s to reach 120, then in 60 s
        // steps.
        while (0 < remainSeconds)
        {
            int sleepTime = remainSeconds % (60);   // 60秒ごとで処理(GC.Alloc対策)
            if (sleepTime == 0)
            {
                sleepTime = 60;
            }
            yield return new WaitForSeconds(sleepTime);
            
            // Remaining time is recomputed from the clock instead of subtracting the wait, so late
            // wakeups don't drift. The clamp keeps it between 0 and the starting value, and 0 ends
            // the loop.
            remainSeconds = Mathf.Clamp(Mathf.CeilToInt(endTime - Util.launchElapsedTime), 0, remainTime);

            SetTimer(remainSeconds);
        }

        // Also reached when the schedule was already over at start, after a single SetTimer(0).
        if (OnTimeUp != null)
        {
            OnTimeUp(this);
        }
    }

    /// <summary>
    /// isReserved is the current state, not the wanted one: false reserves, true cancels, and
    /// m_isReserved ends as its negation.
    /// </summary>
    public void ReserveSchedule(EventScheduleDataModel model, bool isReserved)
    {
        int scheduleType = 0;

        if (model.scheduleType == 0)
        {
            scheduleType = LOCAL_RESERVE_SCHEDULE_NOTIFICATION_EVENT_ID + model.id;
        }
        else
        {
            scheduleType = LOCAL_RESERVE_SCHEDULE_NOTIFICATION_LIVE_ID + model.id;
        }


        if (isReserved == false)
        {
            string message = string.Empty;
            string tinyurl = string.Empty;

            if (!string.IsNullOrEmpty(model.lnMessage))
            {
                // The part before the first underscore becomes the notification text and the part
                // after it, up to any next underscore, becomes tinyurl, so "A_B_C" yields "A" and
                // "B". With no underscore no notification is made and the buttons stay as they
                // were, though the reservation is still stored below.
                string[] splitedMessage = model.lnMessage.Split('_');

                if (splitedMessage.Length > 1)
                {
                    if (splitedMessage[0] != null)
                    {
                        message = splitedMessage[0];
                    }

                    if (splitedMessage[1] != null)
                    {
                        tinyurl = splitedMessage[1];
                    }

                    // The notification fires when the countdown ends, matching the countdown
                    // deadline.
                    Native.MakeLocalNotification(scheduleType,
                        Mathf.Max(0, Mathf.CeilToInt(model.cachedTime + (float)model.limit - Util.launchElapsedTime)), message, 
                        tinyurl, "http://casino.example/");

                    m_reserveOnButton.SetActive(true);
                    m_reserveOffButton.SetActive(false);
                }
            }

            Singleton<LocalDataManager>.I.AddReservedEventSchedule(model.id, model.scheduleType);
        }
        else
        {
            // Cancels by the same offset id that reserving used, so id and scheduleType must match
            // those used when reserving.
            Native.CancelLocalNotification(scheduleType);
            m_reserveOnButton.SetActive(false);
            m_reserveOffButton.SetActive(true);

            Singleton<LocalDataManager>.I.RemoveReservedEventSchedule(model.id, model.scheduleType);
        }
        
        m_isReserved = isReserved == false;
    }
    
    [System.Serializable]
    class UIData
    {
        /// <summary>
        /// Inspector defaults give white times and a yellow remaining timer unless a state's UIData
        /// overrides them.
        /// </summary>
        public Color32 timeFontColor = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
        public Color32 remainTimerFontColor = new Color32(0xFF, 0xFF, 0x00, 0xFF);
    }
}
