public enum DaifugoEffect
{
  /// <summary>
  /// None is -1 and no member is 0, so a default DaifugoEffect matches no effect.
  /// </summary>
  None = -1,

  Junban = 1,               // 順番                   
  JunbanMe = 2,             // 自分の順番                 
  ShowPass = 3,             // パス表示               
  EffectWin = 4,            // 自分の勝利アニメーション           
  EffectWinOther = 5,       // 他人の勝利              
  Youban = 6,               // 最終出し手               
  Chip = 7,                 // チップ演出の再生             
  Collect = 8,              // チップ獲得アニメーション表示            
  BoradReverse = 9,         // フィールドの反転            
  HidePass = 10,            // フィールドパスを解除        
  Thinking = 11,            // 思考
  WinStreak = 12,

  //全体演出
  WholeDaifugo = 101,       //大富豪決定！
  WholeFugo = 102,          //富豪決定！
  WholeHeimin = 103,        //平民決定！
  WholeHinmin = 104,        //貧民決定！
  WholeDaihinmin = 105,     //大貧民決定！
  WholeGameStart = 106,     //大富豪ゲーム開始！ 
  WholeChangeTrump = 107,   //カード交換！
  WholeKinshiAgari = 108,   //禁止上がり！
  WholeKakumei = 111,       //カイジコラボルール！
  WholeHachigiri = 112,     //カイジコラボルール！
  WholeElevenBack = 113,    //カイジコラボルール！
  WholeSpadeThree = 114,    //カイジコラボルール！
  WholeLockSuit = 115,      //カイジコラボルール！
  WholeKakumeiGaeshi = 116, //カイジコラボルール！
  WholeSpaceThree = 117,    //カイジコラボルール！
  WholeMiyakoOchi = 118,    //カイジコラボルール！
  WholeLockNumber = 119,    //カイジコラボルール！
  WholeMiyakoOchiSmall = 120, //カイジコラボルール！
}
