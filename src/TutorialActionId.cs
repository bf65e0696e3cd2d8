/*
 * Numeric IDs for tutorial actions, explicitly assigned from None = 0 through StartVipSicBoEffect
 * = 45. Each value is written out, so reordering members does not change any ID.
 */
using UnityEngine;

public enum TutorialActionId
{
  /// <summary>
  /// None = 0 is the value of an unassigned TutorialActionId.
  /// </summary>
  None = 0,
  Talk = 1,
  Trigger = 2,
  Camera = 3,
  SetActive = 4,
  SetCameraDepth = 5,
  SpeedUp = 6,
  ShowArrow = 7,
  MoveEndCharaAI = 8,
  Show = 9,
  Wait = 10,         // 指定のアクション終了まで待つ
  SetLevelupPopupStop = 11,  // レベルアップポップアップをストップ
  StartTitlePlay = 12,     // チュートリアル開始直前に表示するタイトル
  ReturnResort = 13,
  SendMessage = 14,     // メッセージを送信するシーケンス
  ShowArrow3d = 15,     // 3d矢印表示
  PlayAnim = 16,          //アニメを起動する
  ResetAnim = 17,         //アニメをリセットする
  StopAnim = 18,          //アニメをストップする
  CasinoCameraTarget = 19, // 実機カジノの２D用カメラターゲットセット
  Fade = 20,               // フェードイン、フェードアウトの登録
  CasinoBGEffectPlay = 21, // カジノ背景エフェクトを起動する
  CasinoUIShow = 22,       // カジノUIを表示させる
  CreateRival = 23,         // ライバルキャラを作成する
  DeleteRival = 24,         // ライバルキャラを削除する
  WaitRival = 25,           // ライバルキャラの待機関連
  WalkRival = 26,           // ライバルキャラの歩行関連
  MoveSp = 27,
  DispMesh = 28,            // 3Dオブジェクト等の表示、非表示
  SoundPlay = 29,           // サウンドplayのアクションID
  OwnerCasino = 30,         // モデルの組み変えを行うアクションID
  CreateMyChara = 31,       // 実機用キャラを作成する
    
  /// <summary>
  /// Numbering continues from CreateMyChara = 31 with no gap across the blank line.
  /// </summary>
  SwitchController = 32,    // コントローラー切り変えを行う
  TalkFadeOut = 33,         // 吹き出しのフェードアウト
  OtherTalk = 34,
  ShowChara = 35,           // ３Dキャラを表示する
  ShowOther = 36,           // 3Dオブジェクト等の表示、非表示
  VipStartCameraMove = 37,  // VIPカジノ用のカメラ移動
  InitPlayerChara = 38,     // プレイヤーキャラを初期位置に配置する
  StartVipSlotEffect = 39,
  MoveVipSlotEffect = 40,
  ResetSlotEffectShader = 41, // スロットシェーダーを初期化する
  WarpRival = 42,           // 対戦相手のキャラクターをワープさせる
  DispChara2D = 43,         // 2Dキャラの表示・非表示をする
  ResetPlayerCharaPos = 44,
  /// <summary>
  /// Values run from 0 to 45 with no gaps or repeats, so each ID maps to exactly one member.
  /// </summary>
  StartVipSicBoEffect = 45,
}
