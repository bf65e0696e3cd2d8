public enum OnlinePokerEffectType
{
  /// <summary>
  /// None is -1, so the zero value is Sanka, and a default-initialised field therefore means Sanka,
  /// not None.
  /// </summary>
  None = -1,

  Sanka = 0,   // 「参加」
  PlayStart = 1,   // 「Play開始」
  CardTime = 2,   // 「ハンド開始」
  BetTime = 3,   // 「賭け開始」
  EndTime = 4,   // 「Play終了」  
  Youban = 5,   // 「Nプレイです」  
  Countdown = 6,   // カウントダウン  
  JunbanMe = 7,   // 「次は貴方の番です」  
  Kamifubuki = 8,   // 紙吹雪  
  LiveRanking = 9,   // ライブランキング更新  
  Call = 10,  // Call
  Raise = 11,  // Raise
  Fold = 12,  // Fold
  AllIn = 13,  // All In  
  Thinking = 14,  // 思考
  EffectWin = 15,  // 勝利アニメーション
  EffectWinOther = 16,  // 他人の勝利
  Junban = 17,  // 順番
  Collect = 18,  // チップ獲得アニメーション
  EffectSidePotWin = 19,  // サイドポット勝利アニメーション
  EffectSidePotWinOther = 20,  // 他人のサイドポット勝利アニメーション
  Chip = 21,  // チップ演出の再生
  TrumpEffect=22, // トランプ演出の再生

  BetTimePro = 23,   // 「賭け開始　プロ」  

  CutinAllInMy = 24,  //自分のAll In,
  CutinAllInOtherRight = 25,  //他人のAllIn(右から),
  CutinAllInOtherLeft = 26,  //他人のAll In(左から),
  CutinShowDownAllPlayers = 27,     //全員ショーダウン時の演出,
  CutinWinAllIn = 28,  //オールイン時後の勝利演出,
  CutinWinStrongerThanStraight = 29, //ストレート以上で勝利したときの演出,

  /// <summary>
  /// Hand ranks start at 100 and count up implicitly, so FiveOfAKind is 100 and NoPairs is 110,
  /// strongest first.
  /// </summary>
  FiveOfAKind = 100,
  RoyalStraightFlush,
  StraightFlush,
  ForOfAKind,
  FullHouse,
  Flush,
  Straight,
  ThreeOfAKind,
  TwoPairs,
  OnePairs,
  NoPairs,


}
