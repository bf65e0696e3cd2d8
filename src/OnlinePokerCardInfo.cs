/*
 * Splits a two-character card code into a suit string and a rank read as one hexadecimal digit;
 * for example "xC" gives suit "x" and rank 12.
 */
using System;
using UnityEngine;

[Serializable]
public class OnlinePokerCardInfo
{
    private string m_cardInfo;
    private string m_cardSuit;
    private int m_cardNum;

    public OnlinePokerCardInfo(string info)
    {
        m_cardInfo = info;
        m_cardSuit = info.Substring(0,1);
        m_cardNum = Convert.ToInt32(info.Substring(1, 1), 16);
    }

    public string cardInfo
    {
        get { return m_cardInfo; }
    }

    public string cardSuit
    {
        get { return m_cardSuit; }
    }

    public int cardNum
    {
        get { return m_cardNum; }
    }
}
