using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Condition codes are not declared in numeric order (the ranking-entry codes 63 to 69 are
/// interleaved), so never infer a code from its position in this list.
/// </summary>
public class AchievementNotification {

	/// <summary>条件 : プレイヤーレベル </summary>
	public const int CONDITION_PLAYER_LEVEL	  				= 1;
	/// <summary>条件 : ホテル建設数 </summary>
	public const int CONDITION_BUILDING_HOTEL 				= 2;
	/// <summary>条件 : カジノ建設数 </summary>
	public const int CONDITION_BUILDING_CASINO 				= 3;
	/// <summary>条件 : ショップ建設数 </summary>
	public const int CONDITION_BUILDING_SHOP 				= 4;
	/// <summary>条件 : フード建設数 </summary>
	public const int CONDITION_BUILDING_FOOD 				= 5;
	/// <summary>条件 : レジャー建設数 </summary>
	public const int CONDITION_BUILDING_LEISURE 			= 6;
	/// <summary>条件 : アバター数 </summary>
	public const int CONDITION_AVATAR_COUNT 				= 7;
	/// <summary>条件 : 相手をフォロー中 </summary>
	public const int CONDITION_FOLLOW_COUNT 				= 8;
	/// <summary>条件 : 相手フォロワー数 </summary>
	public const int CONDITION_FOLLOWER_COUNT 				= 9;
	/// <summary>条件 : 置き物の設置数 </summary>
	public const int CONDITION_DECORATION_COUNT 			= 10;
	/// <summary>条件 : ブルーリゾート売却 </summary>
	public const int CONDITION_RESORT_SALE 					= 11;
	/// <summary>条件 : リアクション：宝箱 </summary>
	public const int CONDITION_REACTION_TREASURE 			= 12;
	/// <summary>条件 : リアクション：悪夢（サメ指定） </summary>
	public const int CONDITION_REACTION_SHARK 				= 13;
	/// <summary>条件 : リアクション：悪夢（火山噴火） </summary>
	public const int CONDITION_REACTION_VOLCANO 			= 14;
	/// <summary>条件 : リアクション：悪夢（ゴミ指定） </summary>
	public const int CONDITION_REACTION_TRASH 				= 15;
	/// <summary>条件 : 所持金：一の位（2桁以上指定） </summary>
	public const int CONDITION_MONEY_LAST_DIGIT 			= 16;
	/// <summary>条件 : 建物の新規建設 </summary>
	public const int CONDITION_BUILDING_CREATE 				= 17;
	/// <summary>条件 : 建物のアップグレード完了 </summary>
	public const int CONDITION_BUILDING_UPGRADE 			= 18;
	/// <summary>条件 : バスの新規運行 </summary>
	public const int CONDITION_BUS_COUNT 					= 19;
	/// <summary>条件 : バスの新規運行 => リムジン運行開始 </summary>
	public const int CONDITION_BUS_ROUTE_LIMOUSINE 			= 20;
	/// <summary>条件 : フェリーの新規運行 => ミニフェリー運行開始 </summary>
	public const int CONDITION_FERRY_MINI_FERRY 			= 21;
	/// <summary>条件 : フェリーの新規運行 => フェリー運行開始 </summary>
	public const int CONDITION_FERRY_FERRY 					= 22;
	/// <summary>条件 : フェリーの新規運行 => 豪華客船運行開始 </summary>
	public const int CONDITION_FERRY_LUXURY_BOAT 			= 23;
	/// <summary>条件 : 飛行機の新規運行 => ジェットアリエ運行開始 </summary>
	public const int CONDITION_PLANE_JET_AIRLINER 			= 24;
	/// <summary>条件 : 飛行機の新規運行 => ジャンボジェット運行開始 </summary>
	public const int CONDITION_PLANE_JUMBO_JET 				= 25;
	/// <summary>条件 : 飛行機の新規運行 => スーパージャンボ運行開始 </summary>
	public const int CONDITION_PLANE_SUPER_JUMBO 			= 26;
	/// <summary>条件 : カジノ総獲得チップ数 </summary>
	public const int CONDITION_TOTAL_WIN_CHIP 				= 27;
	/// <summary>条件 : 対戦回数：ブラックジャック </summary>
	public const int CONDITION_PLAY_COUNT_BLACKJACK			= 28;
	/// <summary>条件 : 対戦回数：スロットマシン </summary>
	public const int CONDITION_PLAY_COUNT_SLOT				= 29;
	/// <summary>条件 : 対戦回数：ルーレット </summary>
	public const int CONDITION_PLAY_COUNT_ROULETTE			= 30;
	/// <summary>条件 : 対戦回数：ドローポーカー </summary>
	public const int CONDITION_PLAY_COUNT_POKER				= 31;
	/// <summary>条件 : 対戦回数：バカラ </summary>
	public const int CONDITION_PLAY_COUNT_BACCARAT			= 32;
	/// <summary>条件 : 対戦回数：パターゴルフ </summary>
	public const int CONDITION_PLAY_COUNT_PUTTER			= 33;
	/// <summary>条件 : 対戦回数：リバーシ </summary>
	public const int CONDITION_PLAY_COUNT_REVERSI			= 34;
	/// <summary>条件 : ランキング：自分のいる階級のランク </summary>
	public const int CONDITION_DIVISION_RANK				= 35;
	/// <summary>条件 : ライブランキング一位 </summary>
	public const int CONDITION_LIVE_RANK_FIRST				= 36;
	/// <summary>条件 : ライブランキング7位以内 </summary>
	public const int CONDITION_LIVE_RANK_SEVENTH			= 37;
	/// <summary>条件 : 現在のページ経営からジャックポットを任意の回数引く </summary>
	public const int CONDITION_JACKPOT_COUNT_1				= 38;
	/// <summary>条件 : 現在のページ経営からジャックポットを任意の回数引く </summary>
	public const int CONDITION_JACKPOT_COUNT_5				= 39;
	/// <summary>条件 : 現在のページ経営からジャックポットを任意の回数引く </summary>
	public const int CONDITION_JACKPOT_COUNT_10				= 40;
	/// <summary>条件 : ヤシの木造成数 </summary>
	public const int CONDITION_PALM_COUNT					= 41;
	/// <summary>条件 : リアクション:チップゲット </summary>
	public const int CONDITION_REACTION_DROP_CHIP			= 42;
	/// <summary>条件 : ロイヤルストレートフラッシュ </summary>
	public const int CONDITION_ROYAL_STRAIGHT_FLASH			= 43;
	/// <summary>条件 : リバーシ 全マス占領状態勝利 </summary>
	public const int CONDITION_REVERSI_COMPLETE_WIN			= 44;
	/// <summary>条件 : リバーシ 全マス占領状態敗北 </summary>
	public const int CONDITION_REVERSI_COMPLETE_LOSE		= 45;
	/// <summary>条件 : リバーシ 引き分け </summary>
	public const int CONDITION_REVERSI_DRAW					= 46;
	/// <summary>条件 : ドローポーカー ファイブカード  </summary>
	public const int CONDITION_FIVE_CARD					= 47;
	/// <summary>条件 : ドローポーカー ストレートフラッシュ  </summary>
	public const int CONDITION_STRAIGHT_FLASH				= 48;
	/// <summary>条件 : ドローポーカー フルハウス  </summary>
	public const int CONDITION_FULL_HOUSE					= 49;
	/// <summary>条件 : ドローポーカー ノーペア（役なし）で勝利  </summary>
	public const int CONDITION_NO_PAIR_WIN					= 50;
	/// <summary>条件 : ブラックジャック 連勝 </summary>
	public const int CONDITION_STREAK_BLACKJACK				= 51;
	/// <summary>条件 : ドローポーカー 連勝 </summary>
	public const int CONDITION_STREAK_POKER					= 52;
	/// <summary>条件 : リバーシ 連勝 </summary>
	public const int CONDITION_STREAK_REVERSI				= 53;
	/// <summary>条件 : パターゴルフ 連続勝利 </summary>
	public const int CONDITION_STREAK_PUTTER				= 54;
	/// <summary>条件 : バカラ 連勝 </summary>
	public const int CONDITION_STREAK_BACCARAT				= 55;
	/// <summary>条件 : ルーレット 連勝 </summary>
	public const int CONDITION_STREAK_ROULETTE				= 56;
	/// <summary>条件 : スロット 単発でのチップ獲得数 </summary>
	public const int CONDITION_SLOT_WIN_CHIP				= 57;
	/// <summary>条件 : 交換したカジノ景品 </summary>
	public const int CONDITION_CASINO_REWARD_EXC			= 58;
	/// <summary>条件 : カジノで所持したチップ総数 </summary>
	public const int CONDITION_TOTAL_BET_CHIP				= 59;
	/// <summary>条件 : カジノでチップ交換 </summary>
	public const int CONDITION_CASINO_CHIP_EXC				= 60;
	/// <summary>条件 : 対戦回数：パターゴルフ 勝利回数 </summary>
	public const int CONDITION_PUTTER_WIN_COUNT				= 61;
	/// <summary>条件 : 対戦回数：リバーシ 勝利回数 </summary>
	public const int CONDITION_REVERSI_WIN_COUNT			= 62;
	/// <summary>条件: ルーレットのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_ROULETTE		= 68;
	/// <summary>条件: ドローポーカーのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_DRAWPOKER		= 65;
	/// <summary>条件: スロットのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_SLOT			= 63;
	/// <summary>条件: バカラのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_BACCARAT		= 69;
	/// <summary>条件: リバーシのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_REVERSI		= 66;
	/// <summary>条件: パターゴルフのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_PUTTERGOLF		= 67;
	/// <summary>条件: ブラックジャックのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_BLACKJACK		= 64;
	/// <summary>条件: スロット回転回数 </summary>
	public const int CONDITION_SLOT_SPIN_COUNT				= 70;
	/// <summary>条件: パターゴルフで特定のスコアでボールが入った回数  </summary>
	public const int CONDITION_PUTTER_PERFECT_COUNT			= 71;
	/// <summary>条件: 建物を任意の回数[設置段階から見て1]アップグレードする    </summary>
	public const int CONDITION_BUILDING_UPGRADE_MAX			= 72;
	/// <summary>条件: カジノ総獲得チップ数(au)   </summary>
	public const int CONDITION_ONCE_TOTAL_WIN_CHIP			= 73;
	/// <summary>条件: 秘書の会話数  </summary>
	public const int CONDITION_SECRETARY_TALK_COUNT	 		= 74;
	/// <summary>条件 : 対戦回数：テキサスホールデム </summary>
	public const int CONDITION_PLAY_COUNT_TEXAS				= 75;
	/// <summary>条件 : テキサスホールデム ストレートフラッシュ  </summary>
	public const int CONDITION_STRAIGHT_FLASH_TEXAS			= 76;
	/// <summary>条件 : テキサスホールデム フルハウス  </summary>
	public const int CONDITION_FULL_HOUSE_TEXAS				= 77;
	/// <summary>条件 : テキサスホールデム ハイカードで勝利  </summary>
	public const int CONDITION_NO_PAIR_WIN_TEXAS			= 78;
	/// <summary>条件 : テキサスホールデム　連勝 </summary>
	public const int CONDITION_STREAK_TEXAS					= 79;
	/// <summary>条件: テキサスホールデムのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_TEXAS			= 80;
	/// <summary>条件 : リアクション：悪夢（サメ指定）ＮＰＣその他のリアクション  </summary>
	public const int CONDITION_REACTION_SHARK_OTHER			= 81;
	/// <summary>条件 : リアクション：悪夢（ゴミ指定）ＮＰＣその他のリアクション  </summary>
	public const int CONDITION_REACTION_TRASH_OTHER			= 82;
	/// <summary>条件 : チップ回収回数  </summary>
	public const int CONDITION_CHIP_RECOVERY_COUNT			= 83;
	/// <summary>条件 : 対戦回数：5-REELS  </summary>
	public const int CONDITION_PLAY_COUNT_FIVEREELS			= 84;
	/// <summary>条件 : 5-REELSギャラクシー獲得回数  </summary>
	public const int CONDITION_FIVEREELS_GALAXY_COUNT		= 85;
	/// <summary>条件 : 5-REELSスキャッター獲得回数  </summary>
	public const int CONDITION_FIVEREELS_SCATTER_COUNT		= 86;
	/// <summary>条件 : 5-REELSポイント獲得回数  </summary>
	public const int CONDITION_FIVEREELS_JACKPOT_COUNT		= 87;
	/// <summary>条件: ビルド5建設開始</summary>
	public const int CONDITION_VIP_BUILDING_CREATE			= 88;
	/// <summary>条件: ビルド5建設完了  (ビルド5のアップグレード完了)</summary>
	public const int CONDITION_VIP_BUILDING_UPGRADE			= 89;
	/// <summary>条件: スロットのラッシュ回数    </summary>
	public const int CONDITION_SLOT_RUSH_COUNT				= 90;
	/// <summary>条件: スロットトレジャーのプレイ回数    </summary>
	public const int CONDITION_PLAY_COUNT_SLOT_TREASURE		= 91;
	/// <summary>条件 : テキサスホールデム ロイヤルストレートフラッシュ  </summary>
	public const int CONDITION_ROYAL_STRAIGHT_FLASH_TEXAS	= 92;
	/// <summary>条件: 大富豪の対戦回数 </summary>
	public const int CONDITION_PLAY_COUNT_DAIFUGO			= 93;
	/// <summary>条件: スペードの3で大富豪  </summary>
	public const int CONDITION_SPADE_3_BACK					= 94;
	/// <summary>条件: 大富豪革命成立  </summary>
	public const int CONDITION_KAKUMEI						= 95;
	/// <summary>条件: 大富豪革命返し成立  </summary>
	public const int CONDITION_KAKUMEI_GAESHI				= 96;
	/// <summary>条件: 大富豪のランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_DAIFUGO		= 97;
	/// <summary>条件 : 対戦回数：犬レースbゲーム </summary>
	public const int CONDITION_PLAY_COUNT_SICBO				= 98;
	/// <summary>条件: 犬レースのランキングにエントリーする</summary>
	public const int CONDITION_RANKING_ENTRY_SICBO			= 99;

	/// <summary>
	/// アチーブメントの達成を通知する
	/// </summary>
	/// <param name="condition">条件</param>
	/// <param name="value">条件の現在値</param>
	/// /// <param name="popupQueue">ポップアップキュー(リザルト系のNotif表示調整用)</param>
	/// <param name="callback">ポップアップ用のコールバック</param>
	public void SendNotifyAchievement(int condition, long value, Queue<Action> popupQueue = null, GameInformationView.GameInformationViewCallback callback = null, bool isEqual = false) {

		// A zero or negative current value returns here, before any lookup or request.
		if (value <= 0) {
			// 最初から達成してるアチーブメントはスルー
			return;
		}

		// The number of achievements sent is discarded here; only the private method reports it.
		_SendNotifyAchievement(condition, value, popupQueue, callback, isEqual);
	}

	/// <summary>
	/// アチーブメントの達成を通知する
	/// </summary>
	/// <param name="condition">条件</param>
	/// <param name="value">条件の現在値</param>
	/// /// <param name="popupQueue">ポップアップキュー(リザルト系のNotif表示調整用)</param>
	/// <param name="callback">ポップアップ用のコールバック</param>
	/// <returns>達成したアチーブメント数</returns>
	private int _SendNotifyAchievement(int condition, long value, Queue<Action> popupQueue = null, GameInformationView.GameInformationViewCallback callback = null, bool isEqual = false) {

		// 対象条件のアチーブメント一覧を取得（IDの小さい順）
		Dictionary<int, Achievement> achievementMap = ServerDataManager.I.GetAchievementMap(condition);
		// A condition with no known achievements sends nothing and reports 0.
		if (achievementMap == null || achievementMap.Count == 0) {
			return 0;
		}

		// 未達成のアチーブメントIDリストを作成
		List<int> lackIdList = new List<int>();
		// Each qualifying achievement is collected first and posted in its own request afterwards.
		foreach (Achievement achievement in achievementMap.Values) {

			// ローカルで達成済みなら通知済みにする
			if (achievement.isAchieved) {
				// Achievements already achieved locally are only marked notified here, never
				// re-sent, and so never produce a popup.
				if (achievement.isNotified != true) {
					achievement.isNotified = true;
				}

				continue;
			}

			// By default an achievement qualifies when its threshold is at most the current value.
			// With thresholds 10, 50 and 100 and a value of 60, ids for 10 and 50 are posted.
			if (!isEqual && achievement.value > value) {
				// 条件を満たしていないのでスルー
				continue;
			}

			// With isEqual, only an exact threshold match qualifies. The same 60 would post none
			// of 10, 50 or 100.
			if (isEqual && achievement.value != value) {
				// 条件を満たしていないのでスルー
				continue;
			}

			// 未達成のIDをストック
			lackIdList.Add(achievement.id);
		}

		// 条件を満たした未達成アチーブメントを通知
		foreach (int id in lackIdList) {
			
			// One POST goes out per id. Replies arrive later, so the returned count means requests
			// sent, not achievements confirmed.
			Singleton<NetworkManager>.I.Post("/ajax/nativeachievement/create",
			                                 new string[] {
				"achievementId", id.ToString()
			},
			                                 null,
			                                 new HttpAuthSuccessCallback((Dictionary<string, object> dic) => {
				// Present data is parsed on every successful reply, even when no achievements key
				// is returned.
				ServerDataManager.I.ParseUserPresent(dic);
				if (dic.ContainsKey("achievements")) {
					List<Achievement> list = ServerDataManager.I.ParseAchievement(dic);
					foreach (Achievement achievement in list) {
						LocalDataManager.I.AddClearAchievement(achievement.id, achievement.id.ToString());	// チャットで達成情報を送信する際利用
						// The indexer throws if the server returns a condition or id missing from
						// the local map.
						ServerDataManager.I.GetAchievementMap(achievement.condition)[achievement.id].isNotified = true;
						
						// ポップアップ表示
						if (popupQueue != null && callback != null) {
							// When a popup queue and a callback are given, the popup text goes to the callback
							// instead of being shown directly. The queue itself is not touched
							// here.
							callback(
								string.Format(Util.GetString("NATIVE_ACHIEVEMENT_TITLE"), achievement.title), 
								GameInformationView.IconType.None, 
								0
							);
						}
						else {
							Singleton<CommonUIManager>.I.ShowPopup(
								string.Format(Util.GetString("NATIVE_ACHIEVEMENT_TITLE"), achievement.title), 
								null
								);
						}
					}
				}
			}),
			                                 new NetworkManager.FailedCallback((string error, Dictionary<string, object> dic) => {
				// A failed request still parses any returned achievements so local state follows
				// the server, but no popup is shown.
				if (dic.ContainsKey("achievements")) {
					ServerDataManager.I.ParseAchievement(dic);
				}
			}),
			                                 NetworkManager.RequestOptions.NONE, 1f
			                                 );
		}

		// Counts requests issued, including ones that may later fail.
		return lackIdList.Count;
	}

	/// <summary>
	/// アチーブメントの達成通知なしで達成済みにする
	/// </summary>
	public void SendOnlyNotifyAll() {
		// 各条件のアチーブメントをすべて取得しなおす
		foreach (Achievement achievement in ServerDataManager.I.achievements) {
			// Only achieved entries change. Unachieved ones stay as they are, and no request is
			// made.
			if (achievement.isAchieved) {
				// すでに通知済みならスルー
				if (achievement.isNotified) {
					continue;
				}

				achievement.isNotified = true;
			}
		}
	}
}
