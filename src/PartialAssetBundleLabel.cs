/// <summary>
/// Partial asset bundle labels, all with implicit values counted up from Sprites__BuildingLearge__
/// = 0.
/// </summary>
public enum PartialAssetBundleLabel {
  Sprites__BuildingLearge__ = 0,
  Sprites__Traffic__,
  CharaPrefabs__,
  CharaTextures__,
  CharaSpecialTextures__g__,
  CharaSpecialTextures__s__,    //スペシャルキャラ用のパーシャルバンドルです
  CharaSpecialTextures__b__,    //スペシャルキャラ用のパーシャルバンドルです
  TrafficModels__,
  TrafficTextures__,

  /// <summary>
  /// Implicit numbering continues across blank lines, so Sprites__Deco__ is 9.
  /// </summary>
  Sprites__Deco__,  //!< 建物デコレーションスプライト

  ResortModels__AirPort__,
  ResortModels__FerryPort__,
  HeadOfficeModels__,
  HeadOfficeItemModels__,	//!< ヘッドオフィスアイテム
  DecorationModels__,
  BuildingDecoModels__,
  Textures__Resort__Trophy__,
  Sprites__AvatarThumbnail__,
  Movies__CasinoTutorials__,
  Sprites__TrafficLarge__,
  CategoryOfficeModels__,
  CharaItemModels__,
  ResortModels__SeaIn__,
  Sprites__AvatarSnapshot__,
  Sprites__OnlineCasino__LeagueIconLarge__,
  MapCarModel__,	//マッピング用の車モデル

  /// <summary>
  /// Sounds__Bgm__ is 26; inserting a member above any label shifts every later value up by one.
  /// </summary>
  Sounds__Bgm__,			//!< BGM
  BuildingCollider__,

  Effects__Common__Flag__,  //Common_FlagEffect/Flag
  Effects__Common__Flag__FlagImage__,  //Common_FlagEffect/FlagImage
  Sprites__Tips__,  //!< Tipsのアイテム（JPZ-000226 【16-020】デバック機能>エフェクト確認）
  Sprites__Collabo__Kaiji__OnlineCasino__Sprites,	// カイジの台用スプライト
  Sprites__Collabo__Kaiji__OnlineCasino__UI,		//!< カイジの台UI（ボタンなど）
  Sprites__BreakThrough,	//ブレイキングスルー系、勝率表示スプライト

  Effects__Casino__Common__Start__,		//!< エフェクト/Casino/Common/Start係の共通エフェクト
  Sprites__OnlineCasino__Emblem__,		//!< エンブレムアイコン
  CasinoModels__LimitedPrefab__,		//カジノ():期間限定グッズの賞品画像格納用
  CasinoModels__LimitedTexture__,		//カジノ():期間限定グッズの賞品テクスチャ格納用
  Sprites__OnlineCasino__TokenExchange__LimitedReward__, //カジノ():交換所の期間限定グッズ一覧用
  Sprites__EventScheduleV2__EventBanner__,  // JPZ-001616 【17-007】イベントバナーを表示する
  /// <summary>
  /// The last label, Effects__Resort__Login__, is 40, so the enum has 41 members.
  /// </summary>
  Effects__Resort__Login__,  // JPZ-001630 【17-007】ログインエフェクト
}
