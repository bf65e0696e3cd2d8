/*
 * Shows each online game's casino income (chips won, chips bet and net income) in a user status
 * tab, with each game's row switchable between daily and total figures. UpdateParams reads the
 * "casinoincome" entry of a response into a UserCasinoIncome and then refreshes every row. Switch
 * refreshes only the rows whose mode changes. Both set a flag so that the next Update repositions
 * the table once. A row is hidden when there is no data for its game in the chosen mode.
 */
using System.Collections.Generic;



using System.Linq;






using UnityEngine;







public class UserStatusTabIncome : UserStatusTabBase
{
    #region enum

    /// <summary>
    /// Members are used as indexes into m_param, so each row needs at least two labels there.
    /// </summary>
    private enum IncomeParamId
    {
        TotalWinChip = 0,
        TotalBetChip = 1,

        //以降は自動で取得
        Sum,
    }

    #endregion

    #region class

    [System.Serializable]
    private class IncomeList
    {
        public OnlineGame.Type type;
        public UILabel[] m_param;
        public UILabel m_paramPlus;
        public UILabel m_paramMinus;

        public GameObject m_onlineGame;

        public UISprite m_gameSprite;

        public UI2DSprite m_todayButton;
        public UI2DSprite m_totalButton;

        /// <summary>
        /// Starts false, so rows show total figures until Switch(true) is called.
        /// </summary>
        private bool m_isToday = false;

        public bool isToday
        {
            get { return m_isToday; }
            set { m_isToday = value; }
        }
    }

    #endregion

    #region val

    [SerializeField]
    private IncomeList[] m_incomeList;

    [SerializeField] private Sprite m_enabledSpriteToday;
    [SerializeField] private Sprite m_disableSpriteToday;
    [SerializeField] private Sprite m_enabledSpriteTotal;
    [SerializeField] private Sprite m_disableSpriteTotal;


    private UserCasinoIncome m_casinoIncome = null;

    [SerializeField] private UITable m_table;

    private bool m_reposition = false;

    #endregion

    #region public

    private IncomeList GetIncomeList(OnlineGame.Type type)
    {
        // Takes the first row with this type, or null if none matches, in which case UpdateIncome
        // does nothing.
        var incomeList = m_incomeList.Where(x => x.type == type).FirstOrDefault();

        return incomeList;
    }

    public void Switch(bool isToday)
    {
        foreach (var incomeList in m_incomeList)
        {
            // Rows already in the requested mode are neither changed nor redrawn.
            if (incomeList.isToday == isToday)
                continue;

            incomeList.isToday = isToday;

            UpdateIncome(incomeList.type);
        }

        m_reposition = true;
    }

    #endregion

    #region func

    private void Parse(Dictionary<string, object> response)
    {
        if (response.ContainsKey("casinoincome"))
        {
            var income =
                response["casinoincome"] as Dictionary<string, object>;

            // Replaced only when the key is present, so a response without it keeps the earlier
            // data; before any data, UpdateIncome returns early.
            m_casinoIncome = new UserCasinoIncome();
            m_casinoIncome.Parse(income);
        }
    }

    protected override void Update()
    {
        if (m_reposition)
        {
            // Deferred to Update so that many row refreshes lead to a single layout pass, which is
            // needed because rows may have been shown or hidden.
            m_table.Reposition();
            m_reposition = false;
        }
    }

    public override void UpdateParams(Dictionary<string, object> response, int userId)
    {
        Parse(response);

        foreach (var incomeList in m_incomeList)
        {
            UpdateIncome(incomeList.type);
        }

        m_reposition = true;
    }

    private void UpdateIncome(OnlineGame.Type type)
    {
        var incomeList = GetIncomeList(type);
        if (incomeList == null || m_casinoIncome == null)
        {
            return;
        }

        var param = incomeList.isToday ? m_casinoIncome.GetDailyParam(type) : m_casinoIncome.GetTotalParam(type);

        if (param == null)
        {
            incomeList.m_onlineGame.SetActive(false);
            return;
        }
        else
        {
            incomeList.m_onlineGame.SetActive(true);
        }

        incomeList.m_param[(int) IncomeParamId.TotalWinChip].text = Util.FormatNumber(param.m_totalWinChip);
        incomeList.m_param[(int) IncomeParamId.TotalBetChip].text = Util.FormatNumber(param.m_totalBetChip);

        var income = param.m_income;

        // Zero counts as a gain, so it is displayed as "+0".
        if (income >= 0)
        {
            incomeList.m_paramPlus.text = "+" + Util.FormatNumber(income);
            incomeList.m_paramPlus.gameObject.SetActive(true);
            incomeList.m_paramMinus.gameObject.SetActive(false);
        }
        else
        {
            incomeList.m_paramMinus.text = Util.FormatNumber(income);
            incomeList.m_paramMinus.gameObject.SetActive(true);
            incomeList.m_paramPlus.gameObject.SetActive(false);
        }

        //switchボタン
        incomeList.m_todayButton.sprite2D = incomeList.isToday ? m_enabledSpriteToday : m_disableSpriteToday;
        // The two buttons always get opposite states, enabled for the active mode.
        incomeList.m_totalButton.sprite2D = !incomeList.isToday ? m_enabledSpriteTotal : m_disableSpriteTotal;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Sprite references are dropped only after the base cleanup has run.
        m_enabledSpriteToday = null;
        m_disableSpriteToday = null;
        m_enabledSpriteTotal = null;
        m_disableSpriteTotal = null;
    }

    #endregion
}
