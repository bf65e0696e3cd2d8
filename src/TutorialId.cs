/// <summary>
/// チュートリアルの ID
/// :: 管理番号で＞  JPZ-000533 【13-013】チュートリアルの登録作業
/// </summary>
public enum TutorialId
{
  /// <summary>
  /// Explicit values keep IDs stable; 19 to 29 are unused, and 30 marks the end of the first-run
  /// tutorials.
  /// </summary>
  None = 0,
  // Opening
  Opening = 1,

  // Resort
  ResortOpening = 2,
  ResortHeadOffice = 3,        // ヘッドオフィス
  ResortGround = 4,            // グラウンド
  ResortCasino = 5,
  CasinoOpening = 6,
  CasinoAvatar = 7,
  ResortReturn = 8,            // リゾート復帰

  // チュートリアルが終わった人向けのチュートリアル
  ResortHotel = 9,
  ResortHamburger = 10,
  ResortFerry = 11,            // フェリー
  ResortBus = 12,              // バス
  ResortBusMoveEnd = 13,       // バス移動完了
  ResortLevelup = 14,          // レベルアップ
  ResortCollectSpeedupPrepare = 15, // 集金速度アップ宣伝チュートリアル（準備）
  ResortCollectSpeedup = 16,   // 集金速度アップ宣伝チュートリアル
  ResortCollectSpeedupError = 17, // 集金速度アップ宣伝チュートリアル（誤操作）
  ResortDeco = 18,             // リゾートデコ

  // 初回ここまで
  TutorialAfterNone = 30,

  ResortArea = 31,              // エリアイベント
  ResortAreaOpen = 32,          // エリア解放
  ResortHeadOfficeUpdate = 33,  // ヘッドオフィスが強化される
  ResortNextAreaBuilding = 34,
  ResortBusRouteReset = 35, //! バスのルートが最新状態に更新されたときのチュートリアル

  // カイジコラボ用
  CasinoGiftExplain = 36, //! カイジギフトテキスト（初回起動時のテキスト）

  // VIPルーム用
  VipRoom01 = 37, //! チュートリアル走行
  VipRoom02 = 38, //! VIPチュートリアルに関するアナウンスが流れる
  VipRoom03 = 39, //! VIPルームの説明②（テキスト）
  VipRoom04 = 40, //! VIPルームの説明①（テキスト）
  VipRoom05 = 41, //! VIPルームへようこそ（テキスト）
  VipRoom06 = 42, //! TL補足（画像）
  VipRoom07 = 43, //! ルーレットの説明（3D）
  /// <summary>
  /// VipRoom08 is 46, out of declaration order, because 44 and 45 are taken by GamePlay and
  /// LeagueRankup; the next free ID is 50.
  /// </summary>
  VipRoom08 = 46, //! チュートリアル演出③の1 リーグ情報(3D)
  GamePlay = 44, //! シミュレートゲームです。
  LeagueRankup = 45, //! リーグランクアップ演出
  VipRoom09 = 47, //! ブラックジャックの説明（3D）
  VipRoom10 = 48, //! ブラックジャックの説明（3D）その２
  VipRoom11 = 49, //! リーグ４・５のデモゲーム説明（画像）

  // Steps the server records as cleared tutorials.
  Page2 = 50,
  Page4 = 51,
  Page5 = 52,
  Page6 = 53,
  Page8 = 54,
  SendMailToOwl = 55,
  StartBuildClockTower = 56,
  BuyingHouseInStore = 57,
  HaveSpendingGold = 58,
  BUILD_NO_LEVELUP = 59,
  route_look = 60,
  route_get = 61,
  LeagueRankupVip = 62,
  Chip1000 = 63,
}
