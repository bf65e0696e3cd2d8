/*
 * Stores a poker seat's number, bet, cards and chosen action as public fields; the constructor
 * sets only the number, so trumps starts out null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region PokerPlayerクラス
[Serializable]
public class PokerPlayer
{
    #region サーバーと通信に使用するスペルのstring定義文

    public int number;
    public long bet;
    public List<Trump> trumps;
    public Action action;

    #endregion

    #region テーブル選択状態
    public enum Action
    {
        None, Check, Call, Raise, Fold, AllIn
    }
    #endregion

    public PokerPlayer(int number)
    {
        this.number = number;
    }
}

#endregion
