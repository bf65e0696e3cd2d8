/*
 * Fills the casino tab of a user status popup with per-game statistics, each game having a
 * serialized row of labels and today/total buttons. UpdateParams parses the casinostatus entry
 * into m_casinoStatus and refreshes every game row. Switch sets every row to daily or total
 * figures and refreshes only the rows whose mode changed. Each refresh picks the daily or total
 * status for its game and hides the row when that status is null. Otherwise it writes the labels
 * by that game's index enum and swaps the button sprites. Layout is deferred: both paths set
 * m_reposition, and the next Update repositions the table once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UserStatusTabCasino : UserStatusTabBase
{
    /// <summary>
    /// One entry per game type, set in the inspector; each game that gets refreshed needs a
    /// matching entry.
    /// </summary>
    [SerializeField] private ParamList[] m_paramList;

    /// <summary>
    /// Inspector-configured row for one game: labels indexed by that game's ParamId enum, the two
    /// mode buttons, and the row root that is hidden when no statistics exist.
    /// </summary>
    [Serializable]
    private class ParamList
    {
        public OnlineGame.Type type;
        public UILabel[] m_param;
        public UI2DSprite m_todayButton;
        public UI2DSprite m_totalButton;
        public GameObject m_onlineGame;
        public UISprite m_gameSprite;

        /// <summary>
        /// False by default, so rows start out showing total figures.
        /// </summary>
        private bool m_isToday = false;

        public bool isToday
        {
            get { return m_isToday; }
            set { m_isToday = value; }
        }
    }

    /// <summary>
    /// Sprites swapped by updateButton: the selected mode's button gets its enabled sprite and the
    /// other button its disabled one.
    /// </summary>
    [SerializeField] private Sprite m_enabledSpriteToday;
    [SerializeField] private Sprite m_disableSpriteToday;
    [SerializeField] private Sprite m_enabledSpriteTotal;
    [SerializeField] private Sprite m_disableSpriteTotal;

    /// <summary>
    /// Replaced on each Parse that finds casinostatus. The refresh methods read it directly, so a
    /// casinostatus entry must have been parsed before any refresh or Switch.
    /// </summary>
    UserCasinoStatus m_casinoStatus;

    [SerializeField] private UITable m_table;

    /// <summary>
    /// Set by refreshes and cleared in Update, so the table is repositioned at most once per frame.
    /// </summary>
    private bool m_reposition = false;

    private ParamList GetParamList(OnlineGame.Type type)
    {
        // FirstOrDefault returns the first entry with this type, or null when no entry matches.
        ParamList paramList = m_paramList.Where(x => x.type == type).FirstOrDefault();
        return paramList;
    }

    /// <summary>
    /// Only rows whose mode differs are refreshed. For example, calling Switch(true) twice
    /// refreshes every row the first time and none the second.
    /// </summary>
    public void Switch(bool isToday)
    {
        foreach (var paramList in m_paramList)
        {
            if (paramList.isToday != isToday)
            {
                paramList.isToday = isToday;

                // Maps each game type to its refresh method; for a type not listed, only the flag
                // changes.
                switch (paramList.type)
                {
                    case OnlineGame.Type.Roulette:    UpdateRouletteParam();    break;
                    case OnlineGame.Type.Baccarat:    UpdateBaccaratParam();    break;
                    case OnlineGame.Type.Slot:        UpdateSlotParam();        break;
                    case OnlineGame.Type.Blackjack:   UpdateBlackjackParam();   break;
                    case OnlineGame.Type.DrawPoker:   UpdateDrawPokerParam();   break;
                    case OnlineGame.Type.Reversi:     UpdateReversiParam();     break;
                    case OnlineGame.Type.PutterGolf:  UpdatePutterGolfParam();  break;
                    case OnlineGame.Type.TexasHoldEm: UpdateTexasHoldEmParam(); break;
                    case OnlineGame.Type.Daifugo:     UpdateDaifugoParam();     break;
                    case OnlineGame.Type.FiveReels:   UpdateFiveReelsParam();   break;
                    case OnlineGame.Type.SicBo:       UpdateSicBoParam();       break;
                }
            }
        }

        // Set even when no row changed, so Update still repositions the table.
        m_reposition = true;
    }
    
    /// <summary>
    /// Leaves m_casinoStatus unchanged when the response has no casinostatus key; the entry is cast
    /// with as, which yields null for a value that is not a dictionary.
    /// </summary>
    private void Parse(Dictionary<string, object> response)
    {
        if (response.ContainsKey("casinostatus")) {
            Dictionary<string, object> casinostatusDic
                = response["casinostatus"] as Dictionary<string, object>;
            // A fresh status object per parse, so figures from an earlier response are not carried
            // into this one.
            m_casinoStatus = new UserCasinoStatus();
            m_casinoStatus.Parse(casinostatusDic);
        }
    }

    /// <summary>
    /// Runs the deferred reposition in the next frame, once, however many rows were refreshed.
    /// </summary>
    protected override void Update ()
    {
        if(m_reposition)
        {
            m_table.Reposition();
            m_reposition = false;
        }
    }

    /// <summary>
    /// Refreshes every game row in its current daily or total mode from the newly parsed status,
    /// then requests one table reposition.
    /// </summary>
    public override void UpdateParams(Dictionary<string, object> response, int userId)
    {
        Parse(response);

        UpdateRouletteParam();
        UpdateBaccaratParam();
        UpdateSlotParam();
        UpdateDrawPokerParam();
        UpdateReversiParam();
        UpdatePutterGolfParam();
        UpdateBlackjackParam();
        UpdateTexasHoldEmParam();
        UpdateDaifugoParam();
        UpdateFiveReelsParam();
        UpdateSicBoParam();

        // 全てのオンラインゲームデータ更新後にTableを再配置
        m_reposition = true;
    }

    /// <summary>
    /// When isToday is true the today button gets its enabled sprite and the total button its
    /// disabled one; when false the roles are reversed.
    /// </summary>
    private void updateButton(ParamList paramList)
    {
        paramList.m_todayButton.sprite2D = paramList.isToday ? m_enabledSpriteToday : m_disableSpriteToday;
        paramList.m_totalButton.sprite2D = paramList.isToday ? m_disableSpriteTotal : m_enabledSpriteTotal;
    }

    /// <summary>
    /// Label indexes within the roulette row's m_param; that array needs at least five labels in
    /// this order.
    /// </summary>
    private enum RouletteParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        WinCount     = 3,
        PlayCount    = 4,
    }
    /// <summary>
    /// Chip values go through Util.FormatNumber and counts through ToString. A null status for the
    /// selected mode hides the whole row and leaves its labels and buttons as they were.
    /// </summary>
    public void UpdateRouletteParam()
    {
        var paramList = GetParamList(OnlineGame.Type.Roulette);
        var rouletteStatus
            = paramList.isToday ? m_casinoStatus.m_rouletteDaily
                                : m_casinoStatus.m_rouletteTotal;

        if (rouletteStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        // Re-activated explicitly because an earlier refresh in the other mode may have hidden the
        // row.
        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)RouletteParamId.TotalWinChip].text = Util.FormatNumber(rouletteStatus.m_totalWinChip);
        paramList.m_param[(int)RouletteParamId.MaxWinChip  ].text = Util.FormatNumber(rouletteStatus.m_maxWinChip);
        paramList.m_param[(int)RouletteParamId.TotalBetChip].text = Util.FormatNumber(rouletteStatus.m_totalBetChip);
        paramList.m_param[(int)RouletteParamId.WinCount    ].text = rouletteStatus.m_winCount.ToString();
        paramList.m_param[(int)RouletteParamId.PlayCount   ].text = rouletteStatus.m_playCount.ToString();
        updateButton(paramList);
    }

    /// <summary>
    /// Same five-label layout as roulette.
    /// </summary>
    private enum BaccaratParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        WinCount     = 3,
        PlayCount    = 4,
    }
    private void UpdateBaccaratParam()
    {
        var paramList = GetParamList(OnlineGame.Type.Baccarat);
        var baccaratStatus
            = paramList.isToday ? m_casinoStatus.m_baccaratDaily
                                : m_casinoStatus.m_baccaratTotal;
        if (baccaratStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)BaccaratParamId.TotalWinChip].text = Util.FormatNumber(baccaratStatus.m_totalWinChip);
        paramList.m_param[(int)BaccaratParamId.MaxWinChip  ].text = Util.FormatNumber(baccaratStatus.m_maxWinChip);
        paramList.m_param[(int)BaccaratParamId.TotalBetChip].text = Util.FormatNumber(baccaratStatus.m_totalBetChip);
        paramList.m_param[(int)BaccaratParamId.WinCount    ].text = baccaratStatus.m_winCount.ToString();
        paramList.m_param[(int)BaccaratParamId.PlayCount   ].text = baccaratStatus.m_playCount.ToString();
        updateButton(paramList);
    }

    /// <summary>
    /// Slot rows need eight labels; because writes go by enum index, the order of the writes below
    /// does not affect placement.
    /// </summary>
    private enum SlotParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        JackPot      = 3,
        BigBonus     = 4,
        Spin         = 5,
        Rush         = 6,
        PlayCount    = 7,
    }
    private void UpdateSlotParam()
    {
        var paramList = GetParamList(OnlineGame.Type.Slot);
        var slotStatus
            = paramList.isToday ? m_casinoStatus.m_slotDaily
                                : m_casinoStatus.m_slotTotal;
        if (slotStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        // Chip values pass through a long before Util.FormatNumber; play count, jackpot and big
        // bonus are staged in the same long but written with plain ToString, without number
        // formatting.
        long lval = 0;
        lval = slotStatus.m_totalWinChip;
        paramList.m_param[(int)SlotParamId.TotalWinChip].text = Util.FormatNumber(lval);
        lval = slotStatus.m_maxWinChip;
        paramList.m_param[(int)SlotParamId.MaxWinChip  ].text = Util.FormatNumber(lval);
        lval = slotStatus.m_totalBetChip;
        paramList.m_param[(int)SlotParamId.TotalBetChip].text = Util.FormatNumber(lval);
        lval = (int)slotStatus.m_playCount;
        paramList.m_param[(int)SlotParamId.PlayCount   ].text = lval.ToString();
        lval = slotStatus.m_jackpot;
        paramList.m_param[(int)SlotParamId.JackPot     ].text = lval.ToString();
        lval = slotStatus.m_big;
        paramList.m_param[(int)SlotParamId.BigBonus    ].text = lval.ToString();
        // Spin and rush counts are written straight from their fields.
        paramList.m_param[(int)SlotParamId.Spin        ].text = slotStatus.m_spin.ToString();
        paramList.m_param[(int)SlotParamId.Rush        ].text = slotStatus.m_rush.ToString();
        updateButton(paramList);
    }

    /// <summary>
    /// Shared with Texas Hold'em: six labels, the last holding the yaku text.
    /// </summary>
    private enum PokerParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        WinCount     = 3,
        PlayCount    = 4,
        Yaku         = 5,
    }
    private void UpdateDrawPokerParam()
    {
        var paramList = GetParamList(OnlineGame.Type.DrawPoker);
        var pokerStatus
            = paramList.isToday ? m_casinoStatus.m_pokerDaily
                                : m_casinoStatus.m_pokerTotal;
        
        if (pokerStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)PokerParamId.TotalWinChip].text = Util.FormatNumber(pokerStatus.m_totalWinChip);
        paramList.m_param[(int)PokerParamId.MaxWinChip  ].text = Util.FormatNumber(pokerStatus.m_maxWinChip);
        paramList.m_param[(int)PokerParamId.TotalBetChip].text = Util.FormatNumber(pokerStatus.m_totalBetChip);
        paramList.m_param[(int)PokerParamId.WinCount    ].text = pokerStatus.m_winCount.ToString();
        paramList.m_param[(int)PokerParamId.PlayCount   ].text = pokerStatus.m_playCount.ToString();
        // Yaku values 1 to 10 map to the string keys POKER_PAIR_1 to POKER_PAIR_10 through
        // Util.GetString, so yaku 3 reads POKER_PAIR_3; any other value, such as 0, shows ---.
        paramList.m_param[(int)PokerParamId.Yaku        ].text = (pokerStatus.m_yaku >= 1 &&
                                                                  pokerStatus.m_yaku <= 10)
                                                               ? Util.GetString(string.Format("POKER_PAIR_{0}", pokerStatus.m_yaku))
                                                               : "---";
        updateButton(paramList);
    }

    /// <summary>
    /// Reversi rows have three labels, the middle one a combined win/loss text.
    /// </summary>
    private enum ReversiParamId
    {
        TotalWinChip = 0,
        WinLose      = 1,
        TotalBetChip = 2,
    }
    private void UpdateReversiParam()
    {
        var paramList = GetParamList(OnlineGame.Type.Reversi);
        var reversiStatus
            = paramList.isToday ? m_casinoStatus.m_reversiDaily
                                : m_casinoStatus.m_reversiTotal;

        if (reversiStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)ReversiParamId.TotalWinChip].text = Util.FormatNumber(reversiStatus.m_totalWinChip);
        // USER_STATUS_WIN_LOSE_TEXT is formatted with the play, win, loss and draw counts in that
        // argument order, so the localized string's placeholders must follow it.
        paramList.m_param[(int)ReversiParamId.WinLose     ].text = Util.GetStringFormat("USER_STATUS_WIN_LOSE_TEXT",
                                                                                        reversiStatus.m_playCount,
                                                                                        reversiStatus.m_winCount,
                                                                                        reversiStatus.m_loseCount,
                                                                                        reversiStatus.m_drawCount);
        paramList.m_param[(int)ReversiParamId.TotalBetChip].text = Util.FormatNumber(reversiStatus.m_totalBetChip);
        updateButton(paramList);
    }

    /// <summary>
    /// Same three-label layout as reversi.
    /// </summary>
    private enum PutterGolfParamId
    {
        TotalWinChip = 0,
        WinLose      = 1,
        TotalBetChip = 2,
    }
    private void UpdatePutterGolfParam()
    {
        var paramList = GetParamList(OnlineGame.Type.PutterGolf);
        var putterGolfStatus
            = paramList.isToday ? m_casinoStatus.m_putterGolfDaily
                                : m_casinoStatus.m_putterGolfTotal;

        if (putterGolfStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)PutterGolfParamId.TotalWinChip].text = Util.FormatNumber(putterGolfStatus.m_totalWinChip);
        paramList.m_param[(int)PutterGolfParamId.WinLose     ].text = Util.GetStringFormat("USER_STATUS_WIN_LOSE_TEXT",
                                                                                           putterGolfStatus.m_playCount,
                                                                                           putterGolfStatus.m_winCount,
                                                                                           putterGolfStatus.m_loseCount,
                                                                                           putterGolfStatus.m_drawCount);
        paramList.m_param[(int)PutterGolfParamId.TotalBetChip].text = Util.FormatNumber(putterGolfStatus.m_totalBetChip);
        updateButton(paramList);
    }

    /// <summary>
    /// Blackjack rows have four labels, with the blackjack count between the win/loss text and the
    /// total bet.
    /// </summary>
    private enum BlackjackParamId
    {
        TotalWinChip = 0,
        WinLose      = 1,
        Blackjack    = 2,
        TotalBetChip = 3,
    }
    private void UpdateBlackjackParam()
    {
        var paramList = GetParamList(OnlineGame.Type.Blackjack);
        var blackjackStatus
            = paramList.isToday ? m_casinoStatus.m_blackjackDaily
                                : m_casinoStatus.m_blackjackTotal;

        if (blackjackStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)BlackjackParamId.TotalWinChip].text = Util.FormatNumber(blackjackStatus.m_totalWinChip);
        paramList.m_param[(int)BlackjackParamId.WinLose     ].text = Util.GetStringFormat("USER_STATUS_WIN_LOSE_TEXT",
                                                                                          blackjackStatus.m_playCount,
                                                                                          blackjackStatus.m_winCount,
                                                                                          blackjackStatus.m_loseCount,
                                                                                          blackjackStatus.m_drawCount);
        // The blackjack count is formatted with Util.FormatNumber, like the chip values.
        paramList.m_param[(int)BlackjackParamId.Blackjack   ].text = Util.FormatNumber(blackjackStatus.m_blackjackCount);
        paramList.m_param[(int)BlackjackParamId.TotalBetChip].text = Util.FormatNumber(blackjackStatus.m_totalBetChip);
        updateButton(paramList);
    }

    /// <summary>
    /// Five-reel rows need seven labels, with PlayCount at index 6.
    /// </summary>
    private enum FiveReelsParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        JackPot      = 3,
        BigBonus     = 4,
        Scatter      = 5,
        PlayCount    = 6,
    }
    private void UpdateFiveReelsParam()
    {
        var paramList = GetParamList(OnlineGame.Type.FiveReels);
        // Buttons are updated before the null check here, so their sprites follow the selected
        // mode even when the row is then hidden.
        updateButton(paramList);
        var fiveReelsStatus
            = paramList.isToday ? m_casinoStatus.m_fiveReelsDaily
                                : m_casinoStatus.m_fiveReelsTotal;

        if (fiveReelsStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)FiveReelsParamId.TotalWinChip].text = Util.FormatNumber(fiveReelsStatus.m_totalWinChip);
        paramList.m_param[(int)FiveReelsParamId.MaxWinChip  ].text = Util.FormatNumber(fiveReelsStatus.m_maxWinChip);
        paramList.m_param[(int)FiveReelsParamId.TotalBetChip].text = Util.FormatNumber(fiveReelsStatus.m_totalBetChip);
        paramList.m_param[(int)FiveReelsParamId.PlayCount   ].text = fiveReelsStatus.m_playCount.ToString();
        // Jackpot, big bonus and scatter counts use plain ToString.
        paramList.m_param[(int)FiveReelsParamId.JackPot     ].text = fiveReelsStatus.m_jackpod.ToString();
        paramList.m_param[(int)FiveReelsParamId.BigBonus    ].text = fiveReelsStatus.m_big.ToString();
        paramList.m_param[(int)FiveReelsParamId.Scatter     ].text = fiveReelsStatus.m_scatter.ToString();
    }

    /// <summary>
    /// Same layout as draw poker, including the yaku slot.
    /// </summary>
    private enum TexasHoldEmParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        WinCount     = 3,
        PlayCount    = 4,
        Yaku         = 5,
    }
    private void UpdateTexasHoldEmParam()
    {
        var paramList = GetParamList(OnlineGame.Type.TexasHoldEm);
        var texasHoldEmStatus
            = paramList.isToday ? m_casinoStatus.m_texasHoldEmDaily
                                : m_casinoStatus.m_texasHoldEmTotal;

        if (texasHoldEmStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)TexasHoldEmParamId.TotalWinChip].text = Util.FormatNumber(texasHoldEmStatus.m_totalWinChip);
        paramList.m_param[(int)TexasHoldEmParamId.MaxWinChip  ].text = Util.FormatNumber(texasHoldEmStatus.m_maxWinChip);
        paramList.m_param[(int)TexasHoldEmParamId.TotalBetChip].text = Util.FormatNumber(texasHoldEmStatus.m_totalBetChip);
        paramList.m_param[(int)TexasHoldEmParamId.WinCount    ].text = texasHoldEmStatus.m_winCount.ToString();
        paramList.m_param[(int)TexasHoldEmParamId.PlayCount   ].text = texasHoldEmStatus.m_playCount.ToString();
        // Same 1-to-10 rule as draw poker: an in-range value reads POKER_PAIR_n, and anything else
        // shows ---.
        paramList.m_param[(int)TexasHoldEmParamId.Yaku        ].text = (texasHoldEmStatus.m_yaku >= 1 &&
                                                                        texasHoldEmStatus.m_yaku <= 10)
                                                                     ? Util.GetString(string.Format("POKER_PAIR_{0}", texasHoldEmStatus.m_yaku))
                                                                     : "---";
        updateButton(paramList);
    }

    /// <summary>
    /// Daifugo rows have no max-win slot, so total bet sits at index 1; there are six labels in
    /// all.
    /// </summary>
    private enum DaifugoParamId
    {        
        TotalWinChip = 0,
        TotalBetChip = 1,
        WinCount     = 2,
        PlayCount    = 3,
        DaifugoCount = 4,
        KakumeiCount = 5,
    }
    private void UpdateDaifugoParam()
    {
        var paramList = GetParamList(OnlineGame.Type.Daifugo);
        var daifugoStatus 
            = paramList.isToday ? m_casinoStatus.m_daifugoDaily
                                : m_casinoStatus.m_daifugoTotal;

        if (daifugoStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)DaifugoParamId.TotalWinChip].text = Util.FormatNumber(daifugoStatus.m_totalWinChip);
        paramList.m_param[(int)DaifugoParamId.TotalBetChip].text = Util.FormatNumber(daifugoStatus.m_totalBetChip);
        paramList.m_param[(int)DaifugoParamId.WinCount    ].text = daifugoStatus.m_winCount.ToString();
        paramList.m_param[(int)DaifugoParamId.PlayCount   ].text = daifugoStatus.m_playCount.ToString();
        paramList.m_param[(int)DaifugoParamId.DaifugoCount].text = daifugoStatus.m_daifugoCount.ToString();
        paramList.m_param[(int)DaifugoParamId.KakumeiCount].text = daifugoStatus.m_kakumeiCount.ToString();
        updateButton(paramList);
    }

    /// <summary>
    /// Sic bo uses the same five-label layout as roulette and baccarat.
    /// </summary>
    private enum SicBoParamId
    {
        TotalWinChip = 0,
        MaxWinChip   = 1,
        TotalBetChip = 2,
        WinCount     = 3,
        PlayCount    = 4,
    }
    public void UpdateSicBoParam()
    {
        var paramList = GetParamList(OnlineGame.Type.SicBo);
        var sicBoStatus 
            = paramList.isToday ? m_casinoStatus.m_sicBoDaily
                                : m_casinoStatus.m_sicBoTotal;

        if (sicBoStatus == null) {
            paramList.m_onlineGame.gameObject.SetActive(false);
            return;
        }

        paramList.m_onlineGame.gameObject.SetActive(true);

        paramList.m_param[(int)SicBoParamId.TotalWinChip].text = Util.FormatNumber(sicBoStatus.m_totalWinChip);
        paramList.m_param[(int)SicBoParamId.MaxWinChip  ].text = Util.FormatNumber(sicBoStatus.m_maxWinChip);
        paramList.m_param[(int)SicBoParamId.TotalBetChip].text = Util.FormatNumber(sicBoStatus.m_totalBetChip);
        paramList.m_param[(int)SicBoParamId.WinCount    ].text = sicBoStatus.m_winCount.ToString();
        paramList.m_param[(int)SicBoParamId.PlayCount   ].text = sicBoStatus.m_playCount.ToString();
        updateButton(paramList);
    }

    /// <summary>
    /// Runs the base hook, then clears the four sprite references.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_enabledSpriteToday = null;
        m_disableSpriteToday = null;
        m_enabledSpriteTotal = null;
        m_disableSpriteTotal = null;
    }
}
