/// <summary>
/// チュートリアルを発生させるトリガーのタイプ
/// </summary>
public enum TutorialTriggerType
{
  /// <summary>
  /// Explicit values from 0 to 21 without gaps; add new triggers at 22.
  /// </summary>
  ControllerLoad = 0,             // コントローラーがロードされた
  BuildingOpen = 1,               // 建物が解放された
  FerryCameraEnd = 2,             // フェリー用のカメラアニメ終了
  BusRouteOpen = 3,               // バスのルート解放
  Levelup = 4,                    // レベルアップした
  UserBuildingNum = 5,            // ユーザ建物総数
  BusMoveEnd = 6,                 // バスの移動終了
  PartitionOpen = 7,              // 区画が解放された後の画面に遷移した
  AvaterSelectAfter = 8,          // アバター選択後
  BackResortButton = 9,           // リゾートに戻るボタン押下
  GiftOpen = 10,                  // ギフトが開いた
  GiftClose = 11,                 // ギフトが閉じた
  DecoOpen = 12,                  // デコレーション画面が開かれた
  PersonAchievement = 13,         // 達成率更新
  HeadOfficeUpdate = 14,          // ヘッドオフィスが最新に更新された
  BuildingOpenNewPartition = 15,  // 解放された区画内の建物が開かれたとき
  RouteEndTutorialAfter = 16,     // 走行チュートリアル後
  Cutting = 17,                   // カジノ中断
  LeageRankup = 18,               // リーグのランクアップ演出
  LeageRankupVip = 19,            // VIP専用スロットリーグのランクアップ演出
  CollectSpeed = 20,              // 集金速度アップ
  CollectSpeedError = 21,         // 集金速度アップメッセージの台詞を出したとき
}
