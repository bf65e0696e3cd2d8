/// <summary>
/// Casino item ids with explicit values; None = 0 is the default.
/// </summary>
public enum HeadOfficeCasinoItemId {
  None = 0,
  Roulette = 1,
  Baccarat = 2,
  Poker = 3,
  Golf = 4,
  Slot = 5,
  Reversi = 6,
  Blackjack = 7,
  TexasHoldEm = 8,
  FiveReels = 9,
  Daifugo = 10,
  SicBo = 11,
}
