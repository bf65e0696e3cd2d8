/*
 * Creates and manages casino character views placed on scene nodes. CreateCharacters fills
 * m_charaViewMap with one view per player node for each game type. AddCharacter and
 * RemoveCharacter later switch those placeholder NPC views to a player's avatar and back, rather
 * than creating or destroying views. Dealers, quest characters and a single rival all go through
 * the CreateCharacter helper, and views built by CreateCharacters, CreateDealers and CreateRival
 * are registered for distance culling at 30 units. Tapping a quest character plays a talk sequence
 * and posts a result or remove request, and an avatar reward popup opens only after both the talk
 * and the server response have finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class CasinoAIManagerAbstract : MonoBehaviour {
	/// <summary>
	/// Caps how many walking (type None) views CreateCharacters builds; m_walkingCharaCount counts
	/// toward it and is never decremented here.
	/// </summary>
	private const int MaxWalkingCharaCount = 4; //ウォーキングしていい最大人数

	// カリング時の設定
	protected const float CULLING_OBJECT_CHARA_DISTANCE = 30f;
	
	/// <summary>
	/// Data handed to AddCharacter: avatarId becomes the view's model, uid identifies the view so
	/// it can be found again, and onlineGame selects which list in m_charaViewMap supplies the NPC
	/// to convert.
	/// </summary>
	public class PlayerInfo {
		public int avatarId;
		public string playerName;
		public OnlineGame.Type onlineGame;
		public int uid;
		public string leagueRanking;
		public float x;
		public float z;
		public PlayerInfo(int avatarId, string playerName, OnlineGame.Type onlineGame, int uid, string leagueRanking, float x, float z) {
			this.avatarId = avatarId;
			this.playerName = playerName;
			this.onlineGame = onlineGame;
			this.uid = uid;
			this.leagueRanking = leagueRanking;
			this.x = x;
			this.z = z;
		}
	}

	private int m_walkingCharaCount;

	/// <summary>
	/// ゲーム画面の管理クラス
	/// </summary>
	protected CasinoBgViewAbstract m_casinoBgView;

	/// <summary>
	/// カメラ
	/// </summary>
	private Camera m_camera2d;
	private Camera m_rayCamera;

	/// <summary>
	/// カジノNPC用の親
	/// </summary>
	private Transform m_charaParent;

	/// <summary>
	/// オンラインゲームのプレイヤー情報
	/// </summary>
	private List<PlayerInfo> m_playerInfos;

	/// <summary>
	/// キャラクターを作成したか
	/// </summary>
	private bool m_createdCharacters;

	/// <summary>
	/// ゲーム種別ごとのキャラクターを格納
	/// </summary>
	private Dictionary<OnlineGame.Type, List<CasinoCharaView>> m_charaViewMap = new Dictionary<OnlineGame.Type, List<CasinoCharaView>>();

	/// <summary>
	/// ディーラーのリスト
	/// </summary>
	private List<CasinoCharaView> m_dealers = new List<CasinoCharaView>();

	/// <summary>
	/// CasinoCharaViewのスピード
	/// </summary>
	private float CasinoCharaViewSpeed = 0.68f;

	/// <summary>
	/// Becomes true on the first CreateCharacters call, even when no background view was set and
	/// nothing was built.
	/// </summary>
	public bool createdCharacters {
		get {
			return m_createdCharacters;
		}
	}

	private OnlineGameListItemViewV2 m_onlineGameListItemView;
	/// <summary>
	/// Holds the view matched by the last TapEvent so the talk-end callback can set its bubble; the
	/// callback reads the field when the talk ends, so it sees whatever was stored most recently.
	/// </summary>
	private CasinoCharaView tempView;

	/// <summary>
	/// カジノクエストのキャラアバターゲット情報
	/// </summary>
	private Reward m_casinoQuestCharaAvatar = null;
	/// <summary>
	/// Both flags start true; SendResultCasinoQuestChara and the Completed branch of TapEvent set
	/// them false, and AfterSendResultCasinoQuestChara proceeds only once both are true again.
	/// </summary>
	private bool m_isEndSendResultCasinoQuestChara = true;
	private bool m_isEndTalkPlayer = true;

	/// <summary>
	/// ライバルキャラ
	/// </summary>
	protected CasinoCharaView m_rivalCharaView;
	/// <summary>
	/// Set false by CreateRival and set true in the rival's instantiated callback, so it is false
	/// while the model is still loading.
	/// </summary>
	protected bool m_rivalCreated;
	
	//エフェクト用
	private const float THRESHOLD_START = -4f;
	/// <summary>
	/// _Threshold is computed as THRESHOLD_START + THRESHOLD_SPEED × time, so over FADE_IN_TIME it
	/// goes from -4 to -4 + 4.5 × 1 = 0.5, which equals THRESHOLD_END.
	/// </summary>
	private const float THRESHOLD_END = 0.5f;
	private const float THRESHOLD_SPEED = 4.5f;
	private const float FADE_IN_TIME = 1f;
	private List<Renderer> m_rivalRenderers = new List<Renderer>();
	private float m_nowThreshold = THRESHOLD_START;
	private float m_time;
	private GameObject m_refEffect;
	private GameObject m_outEffect;
	/// <summary>
	/// The color the warp shader starts with, at half alpha; updateWarp sets alpha to 0 when the
	/// fade ends.
	/// </summary>
	private Color EFFECT_COLOR = new Color(1,1,1,0.5f);

	/// <summary>
	/// Stores the cameras, background view and parent that every other method reads, then builds
	/// characters; a repeated call updates these fields but creates no more characters.
	/// </summary>
	public void Init(Camera camera2d, Camera rayCamera, CasinoBgViewAbstract casinoBgView, Transform charaParent) {
		this.m_camera2d = camera2d;
		this.m_rayCamera = rayCamera;
		this.m_casinoBgView = casinoBgView;
		this.m_charaParent = charaParent;
		CreateCharacters();
	}

	/// <summary>
	/// Picks a random id from Util's list and parses it with int.Parse, which throws on non-numeric
	/// text; with an empty list it picks one of four built-in ids, because Random.Range(int, int)
	/// excludes its upper bound.
	/// </summary>
	public static int GetCasinoCharacterModelId() {
		List<string> charaIds = Util.GetCasinoCharaList();
		if (charaIds.Count > 0) {
			int index = Random.Range (0, charaIds.Count);
			return int.Parse (charaIds [index]);
		} else {
			int[] modelIds = new int[]{ 1010101, 2010101, 1020101, 2020101 };
			return modelIds [Random.Range (0, modelIds.Length)];
		}
	}

	/// <summary>
	/// Same scheme as GetCasinoCharacterModelId, but falls back to a single fixed id when the list
	/// is empty.
	/// </summary>
	public static int GetDealerCharacterModelId() {
		List<string> dealerIds = Util.GetDealerCharaList();
		if (dealerIds.Count > 0) {
			int index = Random.Range (0, dealerIds.Count);
			return int.Parse (dealerIds [index]);
		} else {
			return 2070101;
		}
	}

	/// <summary>
	/// The guard speaks from the right of the talk screen.
	/// </summary>
	public const int CHARA_BALANCE_ID_POLICE = TalkChara.PROTRAIT_RIGHT;

	public static int GetSecurityPoliceCharacterModelId() {
        return 1160101;
	}

	/// <summary>
	/// Chooses the model for "ca" dealer nodes: a name containing "2" anywhere (e.g. "ca_2") gives
	/// 2070102, otherwise (e.g. "ca_1") 2070101. Subclasses may override this.
	/// </summary>
	protected virtual int getDealerModelId(string name) {
		return name.Contains("2") ? 2070102 : 2070101;
	}

	/// <summary>
	/// Hook run once a dealer's model is instantiated; empty here so subclasses can rescale.
	/// </summary>
	protected virtual void setDealerScale(CharaModelView view) {
	}

	/// <summary>
	/// Builds one dealer per node, typed by the node name's prefix. Dealers are not added to
	/// m_charaViewMap, so AddCharacter, RemoveCharacter and TapEvent never touch them. Does nothing
	/// before Init has set a background view.
	/// </summary>
	public void CreateDealers(List<Transform> dealerPoses) {
		if (m_casinoBgView == null) {
			return;
		}

		foreach (var node in dealerPoses) {
			var onlineGame = OnlineGame.Type.None;
			var modelId = GetDealerCharacterModelId();
			// Prefixes are tested in order with an anchored, case-sensitive match; a name matching
			// none keeps type None and the random dealer model.
			if(Regex.IsMatch(node.name, "^ru")) {
				onlineGame = OnlineGame.Type.Roulette;
			} else if(Regex.IsMatch(node.name, "^po")) {
				onlineGame = OnlineGame.Type.DrawPoker;
			} else if(Regex.IsMatch(node.name, "^ba")) {
				onlineGame = OnlineGame.Type.Baccarat;
			} else if(Regex.IsMatch(node.name, "^bj")) {
				onlineGame = OnlineGame.Type.Blackjack;
			} else if(Regex.IsMatch(node.name, "^ca")) {
				modelId = this.getDealerModelId(node.name);
				// "ca" nodes get type Max, which is not one of the keys CreateCharacters fills.
				onlineGame = OnlineGame.Type.Max;
			} else if(Regex.IsMatch(node.name, "^th")) {
				onlineGame = OnlineGame.Type.TexasHoldEm;
			} 
				
			// Dealers pass uid -2, unlike the -1 used for crowd NPCs and the -5 used for the
			// rival.
			var character = this.CreateCharacter(onlineGame, modelId, node.gameObject, Vector3.zero, -2, string.Empty, (instantiatedObj) => {
					this.setDealerScale(instantiatedObj.model);
				});

			if (m_casinoBgView != null && character != null) {
				m_casinoBgView.AddCulling3DObject (character.transform, CULLING_OBJECT_CHARA_DISTANCE);
			}
		}
	}

	/// <summary>
	/// Each quest-character record either gets a remove request (no quest started and past
	/// expiringAt) or is put onto a walking NPC through AddCharacter with uid -3. Because -3 is not
	/// above 0, no earlier view is reverted. When AddCharacter finds no NPC left it returns null,
	/// and the record gets no bubble.
	/// </summary>
	public void RefreshCasinoQuestChara() {
		int now = (int)Util.UnixTimestamp;
		foreach (UserCasinoQuestChara questChara in Singleton<ServerDataManager>.I.userCasinoQuestCharas) {
			if (questChara.userCasinoQuestId == 0 && now > questChara.expiringAt) {
				// 出会わない内に契約期間が切れたMID
				SendRemoveCasinoQuestChara(questChara.id);
			} else {
				CasinoCharaView charaView = AddCharacter(new CasinoAIManagerAbstract.PlayerInfo(Singleton<ServerDataManager>.I.GetAvatarModelId(questChara.modelId), null, OnlineGame.Type.None, -3, null, 0f, 0f));
				if (charaView) {
					// Challenge stays when no user quest exists. Otherwise Completed, or Playing
					// with elapsed time over limitTime, gives Finish. Example: startedAt 1000,
					// limitTime 600 and now 1700 give 700 > 600, so Finish.
					FukidashiIcon iconKind = FukidashiIcon.CasinoQuest_Challenge;
					if (Singleton<ServerDataManager>.I.ExistUserCasinoQuest(questChara.userCasinoQuestId)) {
						UserCasinoQuest userCasinoQuest = Singleton<ServerDataManager>.I.GetUserCasinoQuest(questChara.userCasinoQuestId);
						switch (userCasinoQuest.state) {
						case UserCasinoQuest.State.Playing:
							CasinoQuest casinoQuest = Singleton<ServerDataManager>.I.GetCasinoQuest(userCasinoQuest.casinoQuestId);
							if (casinoQuest.limitTime < Util.UnixTimestamp - userCasinoQuest.startedAt) {
								iconKind = FukidashiIcon.CasinoQuest_Finish;
							} else {
								iconKind = FukidashiIcon.CasinoQuest_Playing;
							}
							break;
						case UserCasinoQuest.State.Completed:
							iconKind = FukidashiIcon.CasinoQuest_Finish;
							break;
						}
					}
					charaView.SetFukidashi(iconKind, questChara.id, questChara);
				}
			}
		}
	}

	/// <summary>
	/// Runs only once, guarded by m_createdCharacters. For each type index below Max it builds one
	/// view per player node from the background view, stores it in m_charaViewMap under that type
	/// and registers it for culling.
	/// </summary>
	protected void CreateCharacters() {
		if (m_createdCharacters) {
			return;
		}

		m_createdCharacters = true;
		GameObject charaRoot = new GameObject();
		charaRoot.name = "CharaRoot";
		charaRoot.transform.parent = m_charaParent;
		charaRoot.transform.localPosition = Vector3.zero;
		// Each type gets its own list so that playerInfoMap[gameType] below always finds a key.
		Dictionary<OnlineGame.Type, List<PlayerInfo>> playerInfoMap = new Dictionary<OnlineGame.Type, List<PlayerInfo>>();
		for (int i = 0; i < (int)OnlineGame.Type.Max; i++) {
			playerInfoMap.Add((OnlineGame.Type)i, new List<PlayerInfo>());
		}
		if (m_casinoBgView != null) {
			for (int gameTypeInt = 0; gameTypeInt < (int)OnlineGame.Type.Max; gameTypeInt++) {
				OnlineGame.Type gameType = (OnlineGame.Type)gameTypeInt;
				int nowIndex = 0;
				List<PlayerInfo> playerInfos = playerInfoMap[gameType];
				List<Transform> characterNodeList = m_casinoBgView.GetcasinoMachinePlayerNode(gameType);
				// nowIndex spaces players across nodes: with at least as many infos as nodes it is
				// 1, and with 6 nodes and 2 infos it is 6 / 2 = 3. It stays 0 when either list is
				// empty.
				if (characterNodeList.Count > 0 && playerInfos.Count > 0) {
					if (playerInfos.Count >= characterNodeList.Count) {
						nowIndex = 1;
					} else {
						nowIndex = characterNodeList.Count / playerInfos.Count;
					}
				}
				int putterGolfInstantiatedCount = 0;
				int n = 0;
				// 今の実装だと、キャラクターnodesの長さまで生成する。
				foreach (Transform node in characterNodeList) {
					// Walking characters stop being created once 4 exist; other types create one
					// view per node.
					if (gameType == OnlineGame.Type.None) {
						if (m_walkingCharaCount >= MaxWalkingCharaCount) {
							break;
						}

						m_walkingCharaCount++;
					}

					string playerName = null;
					int characterModelId = GetCasinoCharacterModelId();
					int uid = -1;

					// A node takes player data only when n is a multiple of nowIndex and also
					// below the info count. With nowIndex 3 and 2 infos, only n = 0 qualifies,
					// because at n = 3 the check 3 < 2 fails.
					if (nowIndex > 0 && n % nowIndex == 0 && n < playerInfos.Count) {
						characterModelId = playerInfos[n].avatarId;
						playerName = playerInfos[n].playerName;
						uid = playerInfos[n].uid;
					}

					CasinoCharaView view = null;

					// Table and machine types sit at the node's origin, PutterGolf gets a disable
					// flag, and every other type, None included, gets a random local x offset in
					// [-5, 5].
					switch(gameType) {
					case OnlineGame.Type.Roulette:
					case OnlineGame.Type.DrawPoker:
					case OnlineGame.Type.Slot:
					case OnlineGame.Type.Baccarat:
					case OnlineGame.Type.Reversi:
					case OnlineGame.Type.Blackjack:
					case OnlineGame.Type.TexasHoldEm:
					    case OnlineGame.Type.FiveReels:
					    case OnlineGame.Type.Daifugo:
					    case OnlineGame.Type.SicBo:
					    
						view = this.CreateCharacter(gameType, characterModelId, node.gameObject, Vector3.zero, uid, playerName, (instantiatedObj) => {
							});
						break;
					case OnlineGame.Type.PutterGolf:
						// Only the first PutterGolf view is created with the flag false; every
						// later one in this type passes true.
						bool putterGolfDisable = putterGolfInstantiatedCount > 0;
						view = this.CreateCharacter(gameType, characterModelId, node.gameObject, Vector3.zero, uid, playerName, (instantiatedObj) => {
								}, putterGolfDisable);
						putterGolfInstantiatedCount++;
						break;
					default:
						Vector3 localPos = Vector3.zero;
						localPos.x = Random.Range(-5f, 5f);
						view = this.CreateCharacter(gameType, characterModelId, node.gameObject, localPos, uid, playerName, (instantiatedObj) => {
						});
						break;
					}
					List<CasinoCharaView> charaViews;
					if (m_charaViewMap.TryGetValue(gameType, out charaViews)) {
						charaViews.Add(view);
					} else {
						charaViews = new List<CasinoCharaView>();
						charaViews.Add(view);
						m_charaViewMap.Add(gameType, charaViews);
					}
					n++;
					if (m_casinoBgView != null && view != null) {
						m_casinoBgView.AddCulling3DObject (view.transform, CULLING_OBJECT_CHARA_DISTANCE);
					}
				}
			}
		}

		m_playerInfos = null;
	}

	/// <summary>
	/// Creates the view under parent at initLocalPos, resets its scale and rotation, and gives it
	/// the walking nodes. It returns before the model loads; instantiatedAction runs later from
	/// InitAsync's callback, and walking mode is requested only for type None.
	/// </summary>
	protected CasinoCharaView CreateCharacter(OnlineGame.Type playingOnlineGameType, int characterResourceId, GameObject parent, Vector3 initLocalPos, int uid, string playerName, CasinoCharaView.InstantiatedCallback instantiatedAction, bool putterGolfDisable = false) {
		CasinoCharaView view = CasinoCharaView.Create(parent.transform, initLocalPos);
		view.transform.localScale = Vector3.one;
		view.transform.localEulerAngles = Vector3.zero;

		if(m_casinoBgView != null) {
			view.SetWalkAutTransforms(m_casinoBgView.GetcasinoMachinePlayerNode(OnlineGame.Type.None));
		}

		// The rival (uid -5) skips this snap; CreateRival positions it inside its instantiated
		// callback instead.
		if(uid != -5) {
			view.SetDirectPosition(parent.transform.position);
		}
		view.InitAsync(playingOnlineGameType, m_camera2d, m_rayCamera, characterResourceId, uid, playerName, CasinoCharaViewSpeed, (instantiatedObj) => {
			instantiatedAction.Invoke(instantiatedObj);
		}, playingOnlineGameType == OnlineGame.Type.None, putterGolfDisable);
		return view;
	}

	public void AddCharacters(List<PlayerInfo> playerInfos) {
		foreach (var player in playerInfos) {
			AddCharacter(player);
		}
	}

	/// <summary>
	/// For uid &gt; 0, any view already carrying that uid is first reverted to an NPC, so a player
	/// appears at most once. Then the first NPC in the list for addPlayerInfo.onlineGame is
	/// switched to the player's avatar and returned. Example: uid 42 shown at Roulette and added
	/// again for Baccarat reverts the Roulette view and converts the first Baccarat NPC. Returns
	/// null when the type has no list or no NPC is left.
	/// </summary>
	public CasinoCharaView AddCharacter(PlayerInfo addPlayerInfo) {
		if (addPlayerInfo.uid > 0) {
			// 既に同じuidのキャラが居た場合は一度削除
			List<CasinoCharaView> deleteTargetCharaViews = new List<CasinoCharaView>();
			foreach (var charaViews in m_charaViewMap.Values) {
				foreach (var charaView in charaViews) {
					if (charaView.uid == addPlayerInfo.uid) {
						deleteTargetCharaViews.Add(charaView);
					}
				}
			}
			foreach (var charaView in deleteTargetCharaViews) {
				// Candidates are gathered first because RemoveCharacter changes views while
				// scanning the map.
				RemoveCharacter(charaView.uid);
				if (m_casinoBgView != null) {
					m_casinoBgView.RemoveCulling3DObject(charaView.transform);
				}
			}
		}
		List<CasinoCharaView> charaViews2;
		if (m_charaViewMap.TryGetValue(addPlayerInfo.onlineGame, out charaViews2)) {
			foreach (var charaView in charaViews2) {
				if (charaView.IsNpc()) {
					// The last argument keeps walking behaviour only for views whose own type is
					// None.
					charaView.RefreshModelAsync(addPlayerInfo.onlineGame, addPlayerInfo.avatarId, addPlayerInfo.uid, addPlayerInfo.playerName, null, charaView.playingOnlineGameType == OnlineGame.Type.None);
					charaView.SetLeagueRank(addPlayerInfo.leagueRanking);
					charaView.speed = CasinoCharaViewSpeed;
					return charaView;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Every view with this uid becomes an NPC with a random model. Walking views are also moved to
	/// a random walking node and given the standard speed again, so they resume wandering.
	/// </summary>
	public void RemoveCharacter(int userId) {
		foreach (var idMap in m_charaViewMap) {
			foreach (var character in idMap.Value) {
				if (character.uid == userId) {
					character.SetNpc(GetCasinoCharacterModelId());
					if (character.playingOnlineGameType == OnlineGame.Type.None) {
						List<Transform> characterNodeList = m_casinoBgView != null ? m_casinoBgView.GetcasinoMachinePlayerNode (OnlineGame.Type.None) : null;
						if (characterNodeList != null) {
							Transform node = characterNodeList [Random.Range (0, characterNodeList.Count)];
							character.SetDirectPosition (node.position);
							character.speed = CasinoCharaViewSpeed;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Searches only the walking list for views whose bubble number matches. With no quest started,
	/// it shows the start text and a popup, then sets the bubble to Playing when the talk ends. A
	/// Playing quest either fails (over time) or reopens the popup. A Completed quest reverts the
	/// view to an NPC, plays the success talk and posts the result.
	/// </summary>
	public void TapEvent(OnlineCasinoControllerAbstract ctrl, TalkPlayer talkPlayer, int fukidashiNo) {
		List<CasinoCharaView> charaViews;
		if (m_charaViewMap.TryGetValue(OnlineGame.Type.None, out charaViews)) {
			foreach (var charaView in charaViews) {
				if (charaView.FukidashiNo == fukidashiNo) {
					tempView = charaView;
					TalkChara[] talkCharas = new TalkChara[]{ new TalkChara(TalkChara.PROTRAIT_RIGHT, charaView.GetCharaId()) };
					if (charaView.QuestChara.userCasinoQuestId == 0) {
						TalkAction[] actions = new TalkAction[]{
							new TalkActionWait(0.5f),
							new TalkActionFukidashi(TalkChara.PROTRAIT_RIGHT, charaView.QuestChara.startText, false),
							new TalkActionShowCasinoQuestCharaPopup(charaView.QuestChara)};
                        talkPlayer.Play(talkCharas, actions, false,false, () => {
							this.tempView.SetFukidashi(FukidashiIcon.CasinoQuest_Playing, fukidashiNo, this.tempView.QuestChara);
						});
					} else {
						switch (Singleton<ServerDataManager>.I.GetUserCasinoQuest(charaView.QuestChara.userCasinoQuestId).state) {
						case UserCasinoQuest.State.Playing:
							TalkAction[] actions;
							if (charaView.QuestChara.isOverLimitTime) {
								actions = new TalkAction[]{
									new TalkActionWait(0.5f),
									new TalkActionFukidashi(TalkChara.PROTRAIT_RIGHT, charaView.QuestChara.failText, false)
								};
								int nextUserCasinoQuestCharaModelId = GetCasinoCharacterModelId();
								int nextUserCasinoQuestCharaUserCasinoQuestCharaId = charaView.QuestChara.id;
								// The portrait id was already read into talkCharas above, so the
								// talk still shows the quest character while the view turns back
								// into a plain NPC with uid -1.
								charaView.RefreshModelAsync(OnlineGame.Type.None, nextUserCasinoQuestCharaModelId, -1, null, null, true);
								SendRemoveCasinoQuestChara(nextUserCasinoQuestCharaUserCasinoQuestCharaId);
							} else {
								actions = new TalkAction[]{
									new TalkActionShowCharacter(TalkChara.PROTRAIT_RIGHT),
									new TalkActionShowCasinoQuestCharaPopup(charaView.QuestChara)
								};
							}
							talkPlayer.Play(talkCharas, actions);
							break;
						case UserCasinoQuest.State.Completed:
							int nextCharaViewModelId = GetCasinoCharacterModelId();
							UserCasinoQuestChara userCasinoQuestChara = charaView.QuestChara;
							charaView.RefreshModelAsync(OnlineGame.Type.None, nextCharaViewModelId, -1, null, null, true);
							List<TalkAction> successTalkActions = new List<TalkAction>();
							successTalkActions.Add(new TalkActionWait(0.5f));
							successTalkActions.Add(new TalkActionFukidashi(TalkChara.PROTRAIT_RIGHT, userCasinoQuestChara.successText, false));
							successTalkActions.Add(new TalkActionShowCasinoQuestCharaClear());
							// Avatar rewards are left out of the talk;
							// AfterSendResultCasinoQuestChara opens them once both the talk and
							// the response are done.
							if (userCasinoQuestChara.reward.type != Reward.Type.Avatar) {
								successTalkActions.Add(new TalkActionShowRewardPopup(userCasinoQuestChara.reward));
							}
                            m_isEndTalkPlayer = false; //Play終了検知
                            talkPlayer.Play(talkCharas, successTalkActions.ToArray(), false, false, () =>
							{
                                m_isEndTalkPlayer = true;
                                AfterSendResultCasinoQuestChara(ctrl);
                            });
                            // Sent after the talk starts. Either the talk callback or the response
                            // may finish first, and both call AfterSendResultCasinoQuestChara,
                            // which proceeds only on the later of the two.
                            SendResultCasinoQuestChara(userCasinoQuestChara.id, ctrl);
						    break;
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Opens the avatar popup only when the talk has ended, the response has arrived, and that
    /// response carried an avatar reward; any other combination returns without effect.
    /// </summary>
    private void AfterSendResultCasinoQuestChara(OnlineCasinoControllerAbstract ctrl) {
        // レスポンスとともに結果AvaterIdが確定しているならTalkCompleteの後に表示する。
        if (!m_isEndSendResultCasinoQuestChara || !m_isEndTalkPlayer) {
            return;
        }
        if (m_casinoQuestCharaAvatar == null) {
            return;
        }
        if (m_casinoQuestCharaAvatar.type != Reward.Type.Avatar) {
            return;
        }
        // プレゼントの受け取りを定期的に依頼している為、任務報酬でアバターの報酬を確定表示させてしまうと "this[ItemType]" が null に成る事がある、ここでプレゼントの受け取り最新化をする。
        ctrl.CheckUserPresent();
        ctrl.avatarGetPopup.Open(m_casinoQuestCharaAvatar.itemId);
    }

    /// <summary>
    /// Clears the stored avatar and marks the request pending before posting. The response marks it
    /// done, keeps the reward only if it is an avatar, parses presents and tries the popup. It then
    /// drops any quest or quest-character records the server lists for deletion and parses avatars
    /// when sent.
    /// </summary>
    public void SendResultCasinoQuestChara(int userCasinoQuestCharaId, OnlineCasinoControllerAbstract ctrl)
    {
        m_casinoQuestCharaAvatar = null;
        m_isEndSendResultCasinoQuestChara = false;
        Singleton<NetworkManager>.I.Post(
            "/ajax/casinoquestchara/result",
            new string[] { "ucqcId", userCasinoQuestCharaId.ToString() },
            null,
            delegate(Dictionary<string, object> dic)
            {
                m_isEndSendResultCasinoQuestChara = true;
                Reward reward = ctrl.ParseReward(dic, "reward");
                if (reward != null && reward.type == Reward.Type.Avatar) {
                    m_casinoQuestCharaAvatar = reward;
                }
                Singleton<ServerDataManager>.I.ParseUserPresent(dic);
                AfterSendResultCasinoQuestChara(ctrl);
                if (dic.ContainsKey("deleteUserCasinoQuestId"))
                    {
                        int userCasinoQuestId = Util.ParseInt(dic, "deleteUserCasinoQuestId");
                        Singleton<ServerDataManager>.I.RemoveCasinoQuest(userCasinoQuestId);
                    }
                    if (dic.ContainsKey("deleteUserCasinoQuestCharaId"))
                    {
                        int userCasinoQuestCharaId2 = Util.ParseInt(dic, "deleteUserCasinoQuestCharaId");
                        Singleton<ServerDataManager>.I.RemoveCasinoQuestChara(userCasinoQuestCharaId2);
                    }
                    if (dic.ContainsKey("userAvatars"))
                    {
                        Singleton<ServerDataManager>.I.ParseUserAvatar(dic);
                    }
            }
        );
    }

	/// <summary>
	/// Posts the removal and applies whichever of the two deletion keys the response contains,
	/// updating local server data to match.
	/// </summary>
	public void SendRemoveCasinoQuestChara(int userCasinoQuestCharaId) {
		Singleton<NetworkManager>.I.Post("/ajax/casinoquestchara/remove", new string[]{"ucqcId", userCasinoQuestCharaId.ToString()}, null, delegate(Dictionary<string, object> dic)
			{
				if (dic.ContainsKey("deleteUserCasinoQuestId"))
				{
					int userCasinoQuestId = Util.ParseInt(dic, "deleteUserCasinoQuestId");
					Singleton<ServerDataManager>.I.RemoveCasinoQuest(userCasinoQuestId);
				}
				if (dic.ContainsKey("deleteUserCasinoQuestCharaId"))
				{
					int userCasinoQuestCharaId2 = Util.ParseInt(dic, "deleteUserCasinoQuestCharaId");
					Singleton<ServerDataManager>.I.RemoveCasinoQuestChara(userCasinoQuestCharaId2);
				}
			}
		);
	}

	/// <summary>
	/// Needs m_casinoBgView set, since m_rivalCharaRoot is read before any null check. uid -5 skips
	/// the position snap in CreateCharacter, so the callback places the model at pos with yaw rotY
	/// local to that root, snaps it there and marks the rival as created.
	/// </summary>
	public void CreateRival(int modelId, Vector3 pos, float rotY) {
		m_rivalCreated = false;
		//敵キャラ生成
		m_rivalCharaView = this.CreateCharacter(OnlineGame.Type.None, modelId, m_casinoBgView.m_rivalCharaRoot.gameObject, Vector3.zero, -5, string.Empty, (instantiatedObj) => {
			instantiatedObj.transform.localPosition = pos;
			instantiatedObj.transform.localEulerAngles = new Vector3(0f, rotY, 0f);
			instantiatedObj.transform.localScale = Vector3.one;
			instantiatedObj.SetDirectPosition (instantiatedObj.transform.position);
			m_rivalCreated = true;
		});
		//カリング
		if (m_casinoBgView != null && m_rivalCharaView != null) {
			m_casinoBgView.AddCulling3DObject (m_rivalCharaView.transform, CULLING_OBJECT_CHARA_DISTANCE);
		}
	}

	/// <summary>
	/// Destroys the rival's object and resets the flag so WaitRival reports false again.
	/// </summary>
	public void DeleteRival() {
		if(m_rivalCharaView != null){
			Destroy(m_rivalCharaView.gameObject);
			m_rivalCharaView = null;
			m_rivalCreated = false;
		}
	}

	/// <summary>
	/// Polled by callers: true only once the rival's model has been instantiated.
	/// </summary>
	public bool WaitRival() {
		return m_rivalCreated;
	}

	/// <summary>
	/// ワープエフェクトを開始する。
	/// </summary>
	public void WarpRival() {
		if(m_rivalCharaView != null){
			m_rivalRenderers.Clear();
			m_time = 0f;
			var renderers = m_rivalCharaView.model.root.transform.GetComponentsInChildren<Renderer>(true);
			foreach (var renderer in renderers)
			{
					renderer.material.shader = Resources.Load<Shader>("Shaders/VipRoom/Warp");
					renderer.material.SetColor("_Color", EFFECT_COLOR);
					renderer.material.SetFloat("_Threshold", m_nowThreshold);
					renderer.material.renderQueue = 3020;
					m_rivalRenderers.Add(renderer);
			}

			//エフェクト追加
			m_refEffect = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.VipRoom__Bg,"waapu");
			m_outEffect = Util.GetInstantiateGameObject(m_refEffect, m_rivalCharaView.transform);
			m_outEffect.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			m_outEffect.transform.localPosition = new Vector3(0f,0.35f,0f);

			StartCoroutine(this.updateWarp());
		}

	}

	//ワープのシェーダー
	private IEnumerator updateWarp() {
		yield return new WaitForFixedUpdate();
		m_time += Time.deltaTime;
		if(m_time < FADE_IN_TIME){
			m_nowThreshold = THRESHOLD_START + THRESHOLD_SPEED * m_time;
			foreach (var renderer in m_rivalRenderers)
			{
				renderer.material.SetFloat("_Threshold", m_nowThreshold);
			}
			StartCoroutine(this.updateWarp());
		} else {
			foreach (var renderer in m_rivalRenderers)
			{
				renderer.material.SetColor("_Color", new Color(1,1,1,0));
				// 後始末
				if (m_outEffect != null) {
					Destroy (m_outEffect);
					m_outEffect = null;
				}
				m_refEffect = null;
			}
		}
	}
}
