/*
 * Building action button IDs, explicitly numbered 0 through 18 with no gaps or repeats.
 */
using UnityEngine;

public enum UserBuildingButton {

  OK = 0,
  Cancel = 1,
  Info = 2,
  Speedup = 3,
  Upgrade = 4,
  UpgradeWithAnime = 5,
  Coin = 6,
  Wide = 7,
  Sell = 8,
  Put = 9,   // 設置する　の略
  Rotate = 10,
  Building = 11,
  Airplane = 12,
  CaneUp = 13,
  CommuCrap = 14,
  CommuChip = 15,
  CommuPresent =16,
  Move = 17,
  Noisy = 18,
}
