/*
 * Keeps a running bet total and shows it formatted in a label; SetBet replaces the total and
 * AddBet adds to it.
 */
using UnityEngine;

public class NGUIOtherBetCount : MonoBehaviour
{
    [SerializeField]
    private UILabel m_text;
    private long m_bet;

    public long bet
    {
        get
        {
            return this.m_bet;
        }
    }

    public void SetBet(long bet)
    {
        this.m_bet = bet;
        this.m_text.text = Util.FormatNumber(this.m_bet);
    }

    public void AddBet(long addBet)
    {
        this.m_bet += addBet;
        this.m_text.text = Util.FormatNumber(this.m_bet);
    }
}
