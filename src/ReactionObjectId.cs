using UnityEngine;

public enum ReactionObjectId
{
  /// <summary>
  /// Numbering starts at 1, so 0 is not a defined reaction and is what an unset field holds.
  /// </summary>
  Volcano = 1,
  Shark = 2,
  Trash = 3,
  Treasure = 4,
  DropChip = 5,
  SecretaryTalk = 6,      // 秘書の発言
  BuildingCreate = 7,     // 建物の建設
  BuildingUpgrade = 8,    // 建物のアップグレード
  Umineko = 9,
  ExchangeChip = 10,      // チップ交換所
  BuildingLvMax = 11,     // 施設LvMax
  OnceTotalChipForReview = 12,     // JPZ-000924 【レビュー】【R-018】 一定量のチップ取得後、ユーザーレビューを促す事の出来るシステムを実装する
  SharkOther = 13,		  // 他人のご訪問の時のサメ
  TrashOther = 14,		  // 他人のご訪問の時のゴミ箱
  VipBuildingCreate = 15, // VIP解放時のユーザリアクション // JPZ-000929
  VipBuildingUpgrade = 16, // VIP施設アップグレード後のご褒美リアクション // JPZ-001056 15-013 陸路船路 継続処理の実装

  Kraken = 17,
}
