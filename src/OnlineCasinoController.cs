/*
 * Runs the casino hall scene: it builds the 3D background, spawns the player, dealers, guards and
 * top-rank statues, and turns server and WebSocket data into UI. Loading runs through
 * GetWillInitRequests (creates the background and adds gameId, x and z to the init parameters),
 * OnInit (queues asset bundles and creates the login/news helper), OnLoaded (builds scene objects,
 * sends the ranking, reward and division requests and queues popups) and OnLoadedFadeInFinish
 * (starts the login bonus and news coroutine). Popups are not shown directly but pushed onto
 * m_popupQueue; LateUpdate runs at most one per frame, and only while the default touch state is
 * active and no tutorial is open. A popup usually switches m_touchEventState to one of the nested
 * TouchEventState singletons, which route touches to its view and give control back by returning
 * DefaultTouchEventState. The static s_playerInitPos carries the player's position from OnDestroy
 * to the next scene load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using System.Linq;
using System;

//--------------------------------------------------------------------------------
/// <summary>
/// オンラインカジノコントローラ.
/// </summary>
public class OnlineCasinoController
	: OnlineCasinoControllerAbstract
{
	//----------------------------------------------------------------
	// linking variable.
	private const int ROOM_ID_HALL = 1;

	/// <summary>カジノ背景</summary>
	[SerializeField] private Transform m_casinoBgViewRoot;

	// データ構造
	private CasinoBgView m_casinoBgView;
	/// <summary>
	/// Read-only view of the background; the instance is created in GetWillInitRequests, so it is
	/// null before that runs.
	/// </summary>
	public CasinoBgView casinoBgView { get { return m_casinoBgView; } }

	/// <summary>
	/// Badge object for the count of newly exchangeable tokens; OnLoaded and EnqueueUnlockReward
	/// toggle it, while RewardUnlockTouchEventState toggles the parent of
	/// m_NewTokenExchangeCountText instead.
	/// </summary>
	[SerializeField] private GameObject m_ObjNewTokenExchangeCountText;
	[SerializeField] public GameObject m_vipCameraRoot;

	/// <summary>
	/// Created in OnInit; CheckLoginNews and ShowSuggestAccountPopup do nothing while it is still
	/// null.
	/// </summary>
	public LoginAndNewsHelper m_loginAndNewsHelper;

	// ロード中に読み込みを開始するアセットバウンドのパス
	private static readonly List<AssetBundleLabel> casinoLoadingAssetBundlePathes
		= new List<AssetBundleLabel>
		{
			AssetBundleLabel.Animations__Character__OnlineCasino,
			AssetBundleLabel.Animations__Character__OnlinePutterGolf,
			AssetBundleLabel.CasinoModels__MonitorV2,
			AssetBundleLabel.Sprites__OnlineCasino__LeagueIconSmall,
			AssetBundleLabel.Sprites__OnlineCasino__SpritesV42,
			AssetBundleLabel.Sprites__Machine,
			AssetBundleLabel.Sprites__CasinoSkill__Common,
		};

	// ロード中に読み込みを開始するジングルのアセットバウンドパス
	private static readonly List<AssetBundleLabel> loadingSeAndJingleAssetBundleLabels
		= new List<AssetBundleLabel>
		{
			AssetBundleLabel.Sounds__Jingle__OnlineCasino,
		};

	// ロード中に読み込みを開始するBGMID
	private static readonly List<BgmId> s_loadingBgmIds
		= new List<BgmId>
		{};

	// チュートリアル管理
	private bool m_bArrow3dFirst = false;
	/// <summary>
	/// Passed by ref to TutorialManager.CasinoArrow on every LateUpdate, and m_bArrow3dFirst is
	/// replaced by that call's return value, so both hold the arrow tutorial's progress between
	/// frames.
	/// </summary>
	private float m_arrowTime = 0.0f;

	//ランキング
	private LeagueRankingResultPopup m_leagueRankingResultPopup;
	/// <summary>
	/// Set by the queued live-ranking popup; LiveRankingResultViewTouchEventState routes touches to
	/// it and destroys its game object in Terminate.
	/// </summary>
	private LiveRankingResultView m_liveRankingResultView;

	// 新規アンロックされているカジノチケットリスト
	private List<CasinoReward> m_newRewardList = new List<CasinoReward>();

	// 収集エフェクトを表示するリスト
	private List<UserBuildingCollectEffect> m_collectEffectList = new List<UserBuildingCollectEffect>();

	/// <summary>
	/// Cleared at the start of GetLeagueTopRanking and refilled from its response; BtnMachineStatue
	/// indexes into it, so a statue tapped before the response arrives finds no entry and nothing
	/// happens.
	/// </summary>
	private List<LeagueTopRank> m_leagueTopRank = new List<LeagueTopRank>();
	/// <summary>
	/// Pair of ids read from each "topRankUsers" entry; the whole list is handed to
	/// CreateTopRankCharas, and m_uId is passed to TapChara when a statue is tapped.
	/// </summary>
	public class LeagueTopRank
	{
		/// <summary>
		/// Parsed from "uId" with default 0 when the key is missing; "aId" below uses the same
		/// default.
		/// </summary>
		public int m_uId;
		public int m_aId;
		public LeagueTopRank(int uId, int aId)
		{
			m_uId = uId;
			m_aId = aId;
		}
	}

	// プレイヤーの座標（初期座標）
	private static Vector3 s_playerInitPos = Vector3.zero;

	// チェックニュース画面タッチイベント状態
	class CheckNewsTouchEventState
		: SimpleSingleton<CheckNewsTouchEventState>
		, TouchEventState
	{
		/// <summary>
		/// Does nothing until the end tutorial is cleared, or if a news check has already set
		/// newsViewFlag. Otherwise it posts for the latest news; the callback marks the flag, opens
		/// the news web page only when the server id differs from the locally stored one, and then
		/// stores any unclaimed presents and refreshes the present icon.
		/// </summary>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
				return;
			if (Singleton<LocalDataManager>.I.newsViewFlag)//新規ユーザー、メンテ前にコンテンツを押した場合を弾く
				return;
			// プレゼント、お知らせの有無を取得する.
			Singleton<NetworkManager>.I.Post(
				"/ajax/news/latestnews",
				null,
				null,
				(res)=>{
					// Raising the flag here is what HandleTouchEvent waits for: once it is true
					// the next touch handling resets it and moves to StartTouchEventState.
					Singleton<LocalDataManager>.I.newsViewFlag = true;//新規ユーザーまたはメンテ前にコンテンツを押した場合
					// 最新のお知らせのが取得できた場合、ポップアップで表示する
					if (res.ContainsKey("latestNewsId"))
					{
						int latestId = Util.ParseInt(res, "latestNewsId" );
						// The id is stored before the page opens, so each news id is shown once.
						// Example: stored 41, server 42, so 42 is saved and the page opens; on the
						// next visit both are 42 and no page opens.
						if (latestId != Singleton<LocalDataManager>.I.CheckLocalLastNewsId())
						{
							Singleton<LocalDataManager>.I.SetLocalLastNewsId(latestId);
							// The page's message callback only has a default branch, so any
							// message from the page is ignored.
							Singleton<WebViewPopup>.I.Open("/news/top", Util.GetString("GAME_HELP_VIEW_NEWS"), null, (msg)=>{
								switch(msg)
								{
									default:
										break;
								}	
							});
						}
					}

					if (res.ContainsKey("presents"))
					{
						//未受取のプレゼントがあったら保存
						Singleton<ServerDataManager>.I.ParseUserPresent(res);
						// CheckUserPresent runs after ParseUserPresent so the icon reflects the
						// presents just parsed.
						ctrl.CheckUserPresent();
					}
				});
			return;
		}

		// タッチ処理
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Before the end tutorial is cleared this state hands over to StartTouchEventState at
			// once, since Init sent no request.
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
				return StartTouchEventState.I;//create画面へ

			// The flag is reset while leaving, so the next news check can run again; until the
			// response has set it, this state stays active.
			if (Singleton<LocalDataManager>.I.newsViewFlag)
			{
				Singleton<LocalDataManager>.I.newsViewFlag = false;
				return StartTouchEventState.I;//create画面へ
			}
			
			return null;//TouchEventStateは次に進めず、通常の処理を行う
		}

		// 終了処理
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			return;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
		}
	}

	/// <summary>Login bonus TouchEventState.</summary>
	class LoginBonusTouchEventState
		: SimpleSingleton<LoginBonusTouchEventState>
		, TouchEventState
	{
		//--------------------------------------------------------------------------------
		/// <summary>
		/// ボタン表示は行わないため関数なにもしない
		/// </summary>
		/// <param name="ctrl"></param>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 終了関数も使わないため中身は何もしない
		/// </summary>
		/// <param name="ctrl"></param>
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// ログインボーナスのタッチイベント処理を行う
		/// </summary>
		/// <param name="ctrl"></param>
		/// <returns></returns>
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Every touch is forwarded to the helper's login bonus popup, and this method returns
			// null whatever the helper reports, so the state is left from outside, for example by
			// the onComplete callback in CheckLoginNews switching to CheckNewsTouchEventState.
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if(controller != null)
			{
				if(controller.m_loginAndNewsHelper.LoginBonusGetPopupHandleTouchEvent())
				{
					return null;
				}
			}
			return null;
		}
	}

	// 報酬アンロック画面タッチイベント状態
	class RewardUnlockTouchEventState
		: SimpleSingleton<RewardUnlockTouchEventState>
		, TouchEventState
	{
		/// <summary>
		/// Nothing to do here: EnqueueUnlockReward has already shown the first reward before
		/// switching to this state.
		/// </summary>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
			return;
		}

		// タッチ処理
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Works through m_newRewardList one reward at a time in the same popup object. Example
			// with three new rewards: EnqueueUnlockReward shows the first and leaves two; each
			// time the popup closes, the next one is shown and removed here; after the third close
			// the list is empty and the state returns to DefaultTouchEventState.
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if(controller != null)
			{
				// Before the popup object has been fetched there is nothing to drive, so the state
				// just stays.
				if(controller.m_rewardUnlockPopup == null)
					return null;
					
				if(!controller.m_rewardUnlockPopup.m_isOpen)
				{
					if(controller.m_newRewardList.Count > 0)
					{
						controller.m_rewardUnlockPopup.Init(controller.m_newRewardList[0]);
						// Each reward shown is recorded in the local new-token-exchange list,
						// which is where the badge count below comes from.
						Singleton<LocalDataManager>.I.AddNewTokenExchangeList(
							controller.m_newRewardList[0].id
							,controller.m_newRewardList[0].id+""//dataIdはなく、masterIdとanmTypeが同一であるため
						);
						// A positive count shows the number and the badge (the text's parent
						// object); zero hides the badge.
						int ntecCnt = Singleton<LocalDataManager>.I.NewTokenExchangeCount();
						if( controller.m_NewTokenExchangeCountText != null )
						{
							if (ntecCnt > 0)
							{
								controller.m_NewTokenExchangeCountText.text = ntecCnt.ToString();
								controller.m_NewTokenExchangeCountText.transform.parent.gameObject.SetActive(true);
							}
							else
								controller.m_NewTokenExchangeCountText.transform.parent.gameObject.SetActive(false);
						}
						// Removing from the front after showing keeps the list holding only
						// rewards not yet shown.
						controller.m_newRewardList.RemoveAt(0);
						return null;
					}
					else
						return DefaultTouchEventState.I;
				}

				// On press, buttons are hit-tested with the 2D UI camera and each name is cut at
				// '_' and compared by its first part; any button other than a "RewardUnlock_..."
				// one has its animation stopped.
				if (Input.GetMouseButtonDown(0))
				{
					Button dwButton = Singleton<ButtonManager>.I.Raycast(
								Input.mousePosition,
								controller.cam2dNGUI );
					if(dwButton != null)
					{
						string[] dwa = dwButton.btnName.Split( '_' );
						switch (dwa[0])
						{
						case "RewardUnlock":
							break;
						default:
							dwButton.animation.Stop();
							break;
						}
					}
				}

				// On release the button the ButtonManager recorded as hit is checked; closing the
				// popup clears its open flag, so the next call shows the next reward or leaves the
				// state.
				if (Input.GetMouseButtonUp(0))
				{
					Button hButton = Singleton<ButtonManager>.I.hitButton;
					if(hButton != null)
					{
						string[] a = hButton.btnName.Split( '_' );
						switch (a[0])
						{
						case "RewardUnlock":
							controller.m_rewardUnlockPopup.Close();
							break;
						default:
							break;
						}
					}
				}
			}

			return null;//TouchEventStateは次に進めず、通常の処理を行う
		}

		// 終了処理
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			return;
		}
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
		}
	}

	// ランキング結果画面タッチイベント状態
	class LiveRankingResultViewTouchEventState
		: SimpleSingleton<LiveRankingResultViewTouchEventState>
		, TouchEventState
	{
		/// <summary>
		/// Nothing to set up: the queued live-ranking popup creates and shows the view before
		/// switching here.
		/// </summary>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
		}

		// 終了処理
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			// Presents are re-checked before the view is destroyed; both steps are skipped when
			// the view no longer exists.
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if (controller != null && controller.m_liveRankingResultView != null)
			{
				controller.CheckUserPresent();
				GameObject.Destroy(controller.m_liveRankingResultView.gameObject);
			}
		}

		// タッチ処理
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Once the view is missing or closed the state hands back to DefaultTouchEventState,
			// which triggers Terminate; while it is open, touches are forwarded to the view.
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if (controller != null)
			{
				if (controller.m_liveRankingResultView == null)
					return DefaultTouchEventState.I;

				if (!controller.m_liveRankingResultView.isOpen)
					return DefaultTouchEventState.I;

				controller.m_liveRankingResultView.HandleTouchEvent();
			}

			return null;//TouchEventStateは次に進めず、通常の処理を行う
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
		}
	}

	// リーグランキング結果ポップアップタッチイベント状態
	class LeagueRankingResultPopupTouchEventState
		: SimpleSingleton<LeagueRankingResultPopupTouchEventState>
		, TouchEventState
	{
		/// <summary>
		/// Set when Init finds the league rank-up tutorial not yet cleared, and read once the popup
		/// closes to re-enable tutorials that OnLoaded forcibly deactivated. The state object is a
		/// singleton, so its fields persist between uses.
		/// </summary>
		bool m_isTutorialDeactive = false;
		bool m_isTutorial = false;
		/// <summary>
		/// Sends the rank-up tutorial as cleared as soon as the popup state starts, and resets
		/// m_isTutorial for this run.
		/// </summary>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.LeagueRankup))
			{
				m_isTutorialDeactive = true;
				Singleton<TutorialManager>.I.SendClearTutorial((int)TutorialId.LeagueRankup);
			}
			m_isTutorial = false;
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if (controller != null && controller.m_leagueRankingResultPopup != null)
			{
				GameObject.Destroy(controller.m_leagueRankingResultPopup.gameObject);
				controller.CheckUserPresent();
				controller.GetDivisionRanking(true);
			}
		}

		/// <summary>
		/// Flow: no popup goes back to default; an open popup gets the touch. After it closes, if a
		/// rank-up tutorial was opened earlier the state waits while that tutorial is open and
		/// returns to default once it closes. Otherwise tutorials are re-enabled if needed, the
		/// ordinary rank-up trigger is checked for the popup's Rank, then the VIP trigger; the
		/// first match is opened and the state stays, and with no match it returns to default.
		/// </summary>
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if (controller != null)
			{
				if (controller.m_leagueRankingResultPopup == null)
					return DefaultTouchEventState.I;

				if (!controller.m_leagueRankingResultPopup.IsOpen)
				{
					// チュートリアル判定
					if (this.m_isTutorial)
					{
						// チュートリアル開いてたら放置
						if (!Singleton<TutorialManager>.I.IsOpened())
							return DefaultTouchEventState.I;
						return null;
					}

					if (m_isTutorialDeactive)
					{
						// Undoes the ForceDeactive(true, ...) that OnLoaded applies under the same
						// tutorial condition.
						Singleton<TutorialManager>.I.ForceDeactive(false, TutorialId.LeagueRankup);
					}

					// The ordinary rank-up tutorial takes precedence; the VIP one is only checked
					// when it returns None.
					TutorialId newTutorialId = Singleton<TutorialManager>.I.IsTriggerLeageRankup(controller.m_leagueRankingResultPopup.Rank);
					if (newTutorialId != TutorialId.None)
					{
						Singleton<TutorialManager>.I.Open(newTutorialId, null);
						m_isTutorial = true;
					}
					else
					{
						newTutorialId = Singleton<TutorialManager>.I.IsTriggerLeageRankupVip(controller.m_leagueRankingResultPopup.Rank);
						if (newTutorialId != TutorialId.None)
						{
							Singleton<TutorialManager>.I.Open(newTutorialId, null);
							m_isTutorial = true;
						}
						else
						{
							return DefaultTouchEventState.I;
						}
					}
				}

				// Reached while the popup is open, or right after a tutorial was opened in this
				// same call.
				controller.m_leagueRankingResultPopup.HandleTouchEvent();
			}

			return null;//TouchEventStateは次に進めず、通常の処理を行う
		}

		/// <summary>
		/// Only acts after the popup object is gone and no tutorial is open.
		/// </summary>
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
			OnlineCasinoController controller = (OnlineCasinoController)ctrl;
			if(controller != null)
			{
				if (controller.m_leagueRankingResultPopup != null)
					return;

				// チュートリアル開いてたら放置
				if (Singleton<TutorialManager>.I.IsOpened())
					return;

				// チュートリアル判定
				if (this.m_isTutorial)
				{
					// The state is swapped by hand in the order Terminate, assign, Init, so this
					// state's cleanup runs before DefaultTouchEventState starts.
					controller.m_touchEventState.Terminate(ctrl);
					controller.m_touchEventState = DefaultTouchEventState.I;
					controller.m_touchEventState.Init(ctrl);
				}
				else
				{
					TutorialId newTutorialId = Singleton<TutorialManager>.I.IsTriggerLeageRankup(controller.m_leagueRankingResultPopup.Rank);
					if (newTutorialId != TutorialId.None)
					{
						Singleton<TutorialManager>.I.Open(newTutorialId, null);
						this.m_isTutorial = true;
					}
					else
					{
						newTutorialId = Singleton<TutorialManager>.I.IsTriggerLeageRankupVip(controller.m_leagueRankingResultPopup.Rank);
						if (newTutorialId != TutorialId.None)
						{
							Singleton<TutorialManager>.I.Open(newTutorialId, null);
							this.m_isTutorial = true;
						}
					}
				}
			}
		}
	}

	/// <summary>カジノ大会のタッチイベント状態</summary>
	public class CasinoGrandPrixViewTouchEventState
		: SimpleSingleton<CasinoGrandPrixViewTouchEventState>
		, TouchEventState
	{
		/// <summary>
		/// Cached on the singleton: Init creates the view only when none exists, Terminate destroys
		/// it, and because the platform reports destroyed objects as null, the next Init creates a
		/// fresh one.
		/// </summary>
		private CasinoGrandPrixView m_casinoGrandPrixView;

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="ctrl">Online casino controller.</param>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
			// The menu is hidden and depth of field turned off while the view is up; Terminate
			// turns both back.
			ctrl.HideMenu();
			ctrl.ActiveDoF( false );
			if(m_casinoGrandPrixView == null)
			{
				//ポップアップ生成
				m_casinoGrandPrixView = CasinoGrandPrixView.CreateCasinoGrandPrixView(
					ctrl.transform );
			}
			//ポップアップアニメーション開始
			m_casinoGrandPrixView.Show();
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 終了処理（ポップアップを消す）
		/// </summary>
		/// <param name="ctrl">Controller.</param>
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			// Restores the menu and depth of field before the view is destroyed.
			ctrl.ShowMenu();
			ctrl.DeactiveDoF();
			if (m_casinoGrandPrixView != null)
			{
				GameObject.Destroy(m_casinoGrandPrixView.gameObject);
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// タッチイベント処理
		/// </summary>
		/// <param name="ctrl">Ctrl.</param>
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// A missing or closed view hands control back to the default state; otherwise touches
			// go to the view and the state stays.
			if (m_casinoGrandPrixView == null)
				return DefaultTouchEventState.I;

			if (!m_casinoGrandPrixView.isOpen)
				return DefaultTouchEventState.I;

			m_casinoGrandPrixView.HandleTouchEvent();
			return null;
		}

		/// <summary>処理なしのため何もしない</summary>
		/// <param name="ctrl">Ctrl.</param>
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
			return;
		}
	}

	/// <summary>win review TouchEventState.</summary>
	class WinReviewTouchEventState
		: SimpleSingleton<WinReviewTouchEventState>
		, TouchEventState
	{
		/// <summary>関数内容なし</summary>
		/// <param name="ctrl"></param>
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
		}
		/// <summary>関数内容なし</summary>
		/// <param name="ctrl"></param>
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
		}
		/// <summary>関数内容なし</summary>
		/// <param name="ctrl"></param>
		/// <returns></returns>
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Returning null keeps this state until one of the review popup callbacks in
			// GetUnlockedReward switches to DefaultTouchEventState, which blocks the popup queue
			// meanwhile.
			return null;
		}
		/// <summary>関数内容なし</summary>
		/// <param name="ctrl"></param>
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl)
		{
		}
	}

	//----------------------------------------------------------------
	/// <summary>
	/// Awake this object.
	/// </summary>
	protected override void Awake()
	{
		// The base setup runs first; the AI manager component is added only when none is assigned,
		// and OnLoaded repeats the same check before casting it to CasinoAIManager.
		base.Awake();
		// 受け皿的なものがない場合は生成
		if(m_aiManager == null)
		{
			m_aiManager = gameObject.AddComponent<CasinoAIManager>();
		}
	}

	/// <summary>
	/// Uses the BGM set for index 0 and falls back to M05 when none is set.
	/// </summary>
	protected override BgmId GetMainBgmId()
	{
		BgmId bgmId = GetBgmId(0);
		if (bgmId == BgmId.None)
		{
			bgmId = BgmId.M05;	// カジノのデフォルトをM05
		}
		return bgmId;
	}

	protected override void OnLoaded(object param)
	{
		// With Chip1000 cleared but LeagueRankup not yet cleared, tutorials are forcibly
		// deactivated during loading; the rank-up popup is queued further down under the same
		// condition, and LeagueRankingResultPopupTouchEventState re-enables them.
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Chip1000) && !Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.LeagueRankup))
		{
			Singleton<TutorialManager>.I.ForceDeactive(true, TutorialId.None);
		}
		// The background is wired to the UI camera and the casino main and ray cameras before
		// base.OnLoaded runs.
		m_casinoBgView.Init(
				m_camera3dUI,
				m_casinoCamera.mainCamera,
				m_casinoCamera.rayCamera
				);
		base.OnLoaded(param);
		menu.Init(this.controllerName, cam2dNGUI, trans2dNGUI);

		//ステータスを隠しておく
		gameInformationView.gameObject.SetActive(false);

		if (m_aiManager == null)
		{
			m_aiManager = gameObject.AddComponent<CasinoAIManager>();
		}
		// The cast relies on m_aiManager being the CasinoAIManager added in Awake or just above.
		CasinoAIManager aiManager = (CasinoAIManager)m_aiManager;
		aiManager.Init(m_camera3dUI, m_casinoCamera.rayCamera, m_casinoBgView, m_characterRoot.transform);
		aiManager.CreateDealers( m_casinoBgView.dealerPoses );
		// Guard positions depend on whether the VIP room is open; ResetVipDisp makes the same
		// choice when that state changes later.
		List<Transform> securityPolicePoses = (!Singleton<TutorialManager>.I.IsTutorialVipRoomOpen())
			? m_casinoBgView.securityPolicePoses
			: m_casinoBgView.securityPolicePosesVipOpen;
		aiManager.CreateSecurityPolices(securityPolicePoses);

		// ストックプレイヤー生成
		foreach (WatchingPlayer player in m_stockWatchingPlayerMap.Values)
		{
			// Watchers that arrived before loading finished were stocked in the map; they are
			// added now and the map is cleared so none is added twice.
			AddWatchingPlayer(player);
		}
		m_stockWatchingPlayerMap.Clear();

		// プレイヤー生成
		m_casinoPlayerView = CasinoPlayerView.Create(
			this.m_trans3d.transform,
			Vector3.zero );
		// The player view is created at the origin and then moved to s_playerInitPos, which
		// GetWillInitRequests or OnDestroy filled.
		m_casinoPlayerView.SetPlayerNameActive(false);
		m_casinoPlayerView.transform.localScale = Vector3.one;
		m_casinoPlayerView.transform.position = s_playerInitPos;

		// カメラターゲット設定
		CasinoPlayerCamera casinoPlayerCamera = m_casinoCamera.gameObject.GetComponent<CasinoPlayerCamera>();
		// The camera follows the player view created just above.
		casinoPlayerCamera.SetTarget(m_casinoPlayerView.gameObject);

		m_trans2d.gameObject.SetActive( true );
		m_objTitle.gameObject.SetActive( false );
		userStatus.SetUser(Singleton<ServerDataManager>.I.user);
		userStatus.SetGold(CasinoApp.I.gold);
		userStatus.SkipAnimation();

		// Switches post effects to the "Casino" profile for this scene.
		Singleton<PostEffectManager>.I.Refresh("Casino");

		m_transOnlineGameListEffect.gameObject.SetActive(false);
		m_transGameList.gameObject.SetActive(false);
		m_transRateList.gameObject.SetActive(false);
		m_PresentButton.SetActive(false);

		// 交換可の表示
		Singleton<LocalDataManager>.I.CreateNewTokenExchangeList();
		// The exchange list is rebuilt first so this count reflects it; a positive count shows the
		// badge, zero hides it.
		int ntec = Singleton<LocalDataManager>.I.NewTokenExchangeCount();
		if (ntec > 0) {
			m_NewTokenExchangeCountText.text = ntec+"";
			m_ObjNewTokenExchangeCountText.SetActive(true);
		} else
			m_ObjNewTokenExchangeCountText.SetActive(false);

		// 階級表示
		m_userDivisionStatusView.Init();
		// Called with false, so touches are not blocked while the division ranking loads during
		// scene start.
		GetDivisionRanking(false);
		// The top-rank statues appear only when this request's response arrives.
		GetLeagueTopRanking();
		Singleton<ServerDataManager>.I.RequestWinRankingGetState(ServerDataManager.WinRankingStateTiming.Lobby);

		// カジノ→キック移行用
		aiManager.RefreshCasinoQuestChara();

		//新着アバター数セットアップ
		this.RefreshNewAvatarCount();

		// 既に獲得済みの報酬を取得
		GetUnlockedReward();

		// ランキング結果ポップアップ
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.GamePlay))
			EnqueueRankingPopup();

		// ニュース・ログインボーナスはWARNING対応のため、3. OnLoadFadeInFinish()へ移行

		// チュートリアル対応
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Chip1000) && !Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.LeagueRankup))
		{
			// While the rank-up tutorial is pending only its popup is queued; the external-action
			// popup and the interrupted-game result are queued only when no tutorial is open.
			this.m_popupQueue.Enqueue(ShowTutorialLeagueRankup);
		}
		else if (!Singleton<TutorialManager>.I.IsOpened())
		{
			// 外部ログからの当選
			EnqueueGotoExchangePopup();
		
		//ゲーム中断
			EnqueueInterruptedOnlineGameResult();
		}

		

		//カジノデビューとVIPルーム開放前まないしDAを取得したユーザーは取りこぼす（複数取れないので影響ない）
		CheckUserPresent();

		//報酬タイミングクラッシュ回避用
		CheckClearAchievement();

		// 表示設定
		if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
		{
			// Until the end tutorial is cleared, the side menu, schedule, token and both exchange
			// buttons and the free chat are hidden, and the chip and gold buttons are made
			// non-interactive.
			m_rightMenu.SetActive(false);
			m_scheduleButton.SetActive(false);
			m_tokenButton.SetActive(false);
			m_exchangeButton.SetActive(false);
			m_exchangeButton2.SetActive(false);
			userStatus.chipButton.SetInteractable(false,false);//カジノチップ
			userStatus.goldButton.SetInteractable(false,false);//EGチップ
			freeChatView.gameObject.SetActive(false);
		}

        // オンラインカジノ一覧情報のキャッシュ
        CacheOnlineGameMenu();

		// クエストクリア
		if (param != null && param.GetType() == typeof(RecoveryResult))
		{
			// A RecoveryResult parameter reports its totalCount to achievement 83 through the
			// popup queue.
			RecoveryResult recovery = (RecoveryResult)param;
			this.m_achievementNotification.SendNotifyAchievement(83, recovery.totalCount, this.m_popupQueue, GameInformationViewCallback);
		}

		if( !Singleton<TutorialManager>.I.IsTutorialVipRoomOpen())
		{
			// Without the VIP room open the room-change object is hidden and the bottom menu
			// repositioned; ResetVipDisp updates both again after the division ranking response.
			this.ObjChange.SetActive( false );
			setBottomMenuPosition();
		}

		// プレイヤーのシャドウが残るので再描画させる 
		m_camera3dUI.gameObject.SetActive(false);                  
		m_camera3dUI.gameObject.SetActive(true); 
	}

	/// <summary>
	/// A present "texas" key of 1 enables the table and any other value disables it; a missing key
	/// leaves it unchanged.
	/// </summary>
	protected override void checkCasinoBgTexas(Dictionary<string, object> res)
	{
			if( res.ContainsKey("texas") )
			{
				int casinoBgLThTexas = Util.ParseInt(res, "texas", 0);
				m_casinoBgView.TexasEnable(casinoBgLThTexas == 1);
			}
	}

	protected override void checkCasinoBgDaifugo(Dictionary<string, object> res)
	{
			if( res.ContainsKey("daifugo") )
			{
				int casinoDaifugo = Util.ParseInt(res, "daifugo", 0);
				// The daifugo flag is also kept in m_daifugo, unlike the texas and sicbo flags.
				m_daifugo = casinoDaifugo == 1;
				m_casinoBgView.DaifugoEnable( m_daifugo );
			}
	}

	protected override void checkCasinoBgSicBo(Dictionary<string, object> res)
	{
			if( res.ContainsKey("sicbo") )
			{
				int casinoSicbo = Util.ParseInt(res, "sicbo", 0);
				// Same rule as texas: 1 enables, any other value disables, a missing key changes
				// nothing.
				m_casinoBgView.SicBoEnable(casinoSicbo == 1);
			}
	}

	/// <summary>
	/// Three cases by id: the fixed exchange id shows the existing object only once the tutorial
	/// has ended; ids below FIXED_LIMITED_ID_BEGIN instantiate the bundle prefab "LimitedObject"
	/// plus the id (id 3 gives "LimitedObject3"); other ids go through loadFixedLimitedObject. When
	/// the fixed id arrives but m_limitedObject is null, neither branch runs.
	/// </summary>
	protected override void checkCasinoBgAvailableObject(int id, int buttonType, int texId, int rand)
	{
		// カジノBGに利用可能オブジェクトを表示する
		if( m_casinoBgView.m_limitedObject != null && id == CasinoBgView.FIXED_LIMITED_ID )//両替所
		{
			m_casinoBgView.m_limitedObject.gameObject.SetActive(Singleton<TutorialManager>.I.IsEndTutorial());
			// Only the direct button type gets a collider on the fixed object; other types leave
			// it without one.
			if( buttonType == CasinoBgView.BUTTON_TYPE_DIRECT )
				m_casinoBgView.AddTokenExchangeColliderComponent(m_casinoBgView.m_limitedObject.gameObject);
		}
		else if( id != CasinoBgView.FIXED_LIMITED_ID )
		{
			if( id < CasinoBgView.FIXED_LIMITED_ID_BEGIN )
			{
				GameObject prefab = Singleton<AssetBundleManager>.I.Get<GameObject>(
						AssetBundleLabel.CasinoModels__Bg,
						"LimitedObject"+id);

				GameObject obj = Instantiate(prefab) as GameObject;
				// Shaders on the new instance are refreshed before it is parented into the scene.
				Util.RefreshShader(obj);
				// Assigning the parent this way keeps the instance's world position.
				obj.transform.parent = m_casinoBgView.m_limitedObjectParent;
				// Direct buttons get the token exchange collider, search buttons the background
				// collider, other types none.
				if( buttonType == CasinoBgView.BUTTON_TYPE_DIRECT )
					m_casinoBgView.AddTokenExchangeColliderComponent(obj.gameObject);
				else if( buttonType == CasinoBgView.BUTTON_TYPE_SEARCH )
					m_casinoBgView.AddCasinoBgColliderComponent(obj.gameObject);
				// Each instantiated object is registered as a player-height trigger.
				CasinoBgView.SetPlayerPosYTrigger( obj.transform );
			}
			else
			{
				if( m_casinoBgView != null && m_casinoBgView.m_limitedObjectParent != null )
				{
					// Fixed objects are loaded at the local origin of the parent, and only when
					// the view and its parent exist.
					loadFixedLimitedObject(id, buttonType, texId, m_casinoBgView.m_limitedObjectParent, new Vector3(0,0,0) );
				}
			}
		}
	}

	/// <summary>
	/// Same collider rule as in checkCasinoBgAvailableObject, applied to an object supplied by the
	/// caller; nothing happens before the background view exists.
	/// </summary>
	protected override void setCasinoBgAvailableButton(GameObject obj, int buttonType)
	{
		if( m_casinoBgView != null )
		{
			if( buttonType == CasinoBgView.BUTTON_TYPE_DIRECT )
				m_casinoBgView.AddTokenExchangeColliderComponent(obj.gameObject);
			else if( buttonType == CasinoBgView.BUTTON_TYPE_SEARCH )
				m_casinoBgView.AddCasinoBgColliderComponent(obj.gameObject);
		}

	}

	protected override void OnLoadedFadeInFinish ()
	{
		base.OnLoadedFadeInFinish();//プッシュ許諾があるとログインボーナスお出ししたまま放置されるため、前のfinishに記載していたが、一番後ろにした

		//WARNING対応の為、ログインボーナスの処理見直し
		//（ローディング終了後、ログインボーナス等を起動する）
 		StartCoroutine(CheckLoginNews());
	}

	/// <summary>
	/// ログインボーナス・お知らせChkをコルーチンで起動
	/// </summary>
	private IEnumerator CheckLoginNews()
	{
		// Does nothing without the helper. Otherwise it checks the age update, starts the login
		// bonus check and polls isExec once per second, so the coroutine ends up to a second after
		// the helper's completion callback.
		if(m_loginAndNewsHelper != null)
		{
			m_loginAndNewsHelper.CheckUserAgeUpdate();
			bool isExec = true;
			System.Action onComplete = () =>
			{
				// Completion is the only place that clears isExec, and it moves on to the news
				// check state.
				isExec = false;
				SetNextTouchEventState(CheckNewsTouchEventState.I);
			};
			System.Action onLoginBonus = ()=>
			{
				// When a login bonus is shown, the present icon is refreshed after a delay and
				// touches go to the login bonus state.
				StartCoroutine(ShowUserPresentIcon());
				SetNextTouchEventState(LoginBonusTouchEventState.I);
			};
			m_loginAndNewsHelper.CheckLoginBonus(onComplete,onLoginBonus,m_UserPresentListView,gameInformationView);
			while(isExec)
			{
				yield return new WaitForSeconds(1.0f);
			}
		}
	}

	private IEnumerator ShowUserPresentIcon()
	{
		// Waits 1.8 seconds before re-checking presents.
		yield return new WaitForSeconds( 1.8f);
		CheckUserPresent();
	}
	/// <summary>
	/// 入会/移行後のグロナレ登録を促す
	/// </summary>
	public void ShowSuggestAccountPopup()
	{
		if( m_loginAndNewsHelper == null)
			return;
		// Wraps each action from the helper in the popup queue, so it runs from LateUpdate under
		// the same rules as other popups.
		System.Action<System.Action> onQueueEnq = (System.Action action)=>
			{
				m_popupQueue.Enqueue(()=>{
					action();
				});
			};
		System.Action onDeActive = ()=>
			{
				DeactiveDoF();
			};
		m_loginAndNewsHelper.ShowSuggestAccountPopup(onQueueEnq,onDeActive,cam2dNGUI,menu,this);
	}

	/// <summary>交換画面の取得</summary>
	public ExchangePopupViewAbstract exchangePopupView
	{
		// Created lazily under the 2D root, 50 units toward the camera (Vector3.back times 50),
		// and initialized only on creation; CloseExchangePopupView destroys it, after which the
		// next access creates a new one.
		get
		{
			if (m_exchangePopupView != null)
				return m_exchangePopupView;

			Util.GetResourceObject<ExchangePopupViewAbstract>(
					ref m_exchangePopupView,
					"prefabs/View/Casino/ExchangePopupView",
					trans2d,
					Vector3.back * 50.0f);
			m_exchangePopupView.Init(cam2d, m_flexibleScreen,this);
			return m_exchangePopupView;
		}
	}

	/// <summary>トークン交換画面</summary>
	public TokenExchangeViewAbstract tokenExchangeView
	{
		// Same lazy pattern as the exchange view, placed 15 units toward the camera.
		get
		{
			if (m_tokenExchangeView != null)
				return m_tokenExchangeView;

			Util.GetResourceObject<TokenExchangeViewAbstract>(
					ref m_tokenExchangeView,
					"prefabs/View/Casino/TokenExchangeView",
					trans2d,
					Vector3.back * 15.0f);
			m_tokenExchangeView.Init(cam2d, cam2dNGUI, m_flexibleScreen);
			return m_tokenExchangeView;
		}
	}


	/// <summary>フリー掲示板</summary>
	public FreeChatView freeChatView
	{
		// Unlike the two views above, Init and the scale reset run on every access, not only when
		// the chat is created; OnUpdate and OnMessage read this property often.
		get
		{
			if (m_freeChatView == null)
			{
				Util.GetResourceObject(
					ref m_freeChatView,
					"Prefabs/View/Casino/FreeChat/FreeChat",
					m_rightMenu.transform,//トランスフォーム
					Vector3.zero);//相対位置
			}
			m_freeChatView.Init(m_cam2dNGUI);
			m_freeChatView.transform.localScale = Vector3.one;
			return m_freeChatView;
		}
	}
		

	/// <summary>初期化リクエストの取得</summary>
	/// <param name="param">初期化パラメータ</param>
	protected override List<NetworkManager.Request> GetWillInitRequests(object param)
	{
		// The background view is created here, before OnLoaded uses it. A zero s_playerInitPos
		// means no saved position, so the start comes from the background; a non-dictionary param
		// is replaced by a new dictionary holding only the keys set below.
		Util.GetResourceObject<CasinoBgView>(
				ref m_casinoBgView,
				"Prefabs/View/Casino/CasinoBgView",
				m_casinoBgViewRoot);
		if( s_playerInitPos == Vector3.zero )
		{
			s_playerInitPos = m_casinoBgView.GetPlayerStartPos();
		}

		Dictionary<string,object> dic = param as Dictionary<string,object>;
		if( dic == null )
		{
			dic = new Dictionary<string,object>();
		}
		// gameId overwrites any value the caller passed, and x and z send the player's start
		// position to the server.
		dic["gameId"] = 1;//カジノホール
		dic["x"] = s_playerInitPos.x;
		dic["z"] = s_playerInitPos.z;

		return base.GetWillInitRequests(dic);
	}

	/// <summary>初期化時の処理</summary>
	/// <param name="param">初期化パラメータ</param>
	public override void OnInit(object param)
	{
		// Queues this scene's asset bundles, jingles and BGM list (currently empty) for loading,
		// and creates the login/news helper, which stays null until this runs.
		base.OnInit(param);

		AddLoadingAssetBundleLabels(casinoLoadingAssetBundlePathes);
		AddLoadingSeAndJingleAssetBundleLabels(loadingSeAndJingleAssetBundleLabels);
		AddLoadingBgmIds(s_loadingBgmIds);

		// マルチポップアップ戦略で利用するためのデータをセットアップ
		SimpleSingleton<MultiPopupTouchEventState>.I.Init(this);
		m_loginAndNewsHelper = new LoginAndNewsHelper(trans2d,trans2dNGUI);
	}

	//--------------------------------------------------------------------------------
	/// <summary>
	/// 交換画面を閉じる
	/// </summary>
	public override void CloseExchangePopupView()
	{
		// Depth of field is turned off and the menu shown before the view closes; it is destroyed
		// 0.1 seconds later, and the getter would create a new one on the next access.
		DeactiveDoF();
		OnShowMenu();
		if(m_exchangePopupView != null)
		{
			exchangePopupView.Close();
			GameObject.Destroy(exchangePopupView.gameObject,0.1f);
		}
	}

	/// <summary>バーチャルスティックが不可であるかを判定</summary>
	/// <returns><c>true</c>, if virtual stick is disable, <c>false</c> otherwise.</returns>
	private bool isDisableVirtualStick()
	{
		// ポップアップ表示中、誰か話してるよ中、チュートリアルのときはバーチャルスティックを非表示にする
		return
			Singleton<CommonUIManager>.I.IsActive()
				|| this.IsPlayingTalkPlayer()
				|| Singleton<TutorialManager>.I.IsOpened();
	}

	/// <summary>更新時の処理</summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();

		// The chat is shown only in the default touch state and after the end tutorial, so any
		// popup state hides it on the next frame.
		freeChatView.gameObject.SetActive(m_touchEventState == DefaultTouchEventState.I &&
											Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()));

		// バーチャルスティック利用可否
		if (this.isDisableVirtualStick())
		{
			// The stick is hidden and deactivated while blocked; this method does not re-enable
			// it.
			if (m_virtualStick != null)
			{
				m_virtualStick.SetVirtualStickDisp(false);
				m_virtualStick.gameObject.SetActive(false);
			}
		}

		m_playerHandleTouchEvent.OnUpdate();

		m_casinoBgView.OnUpdate();
		if( m_casinoBgView != null && m_casinoBgView.dropChipViews != null )
		{
			// Chips to remove are gathered during the loop and removed only after it, so the
			// collection being iterated is not changed.
			List<DropChipView> removeList = new List<DropChipView>();
			foreach( DropChipView dropChipView in m_casinoBgView.dropChipViews )
			{
				// CheckTimeUp must run first to update timeUp; an expired chip is removed without
				// collection even if it was picked up.
				dropChipView.CheckTimeUp();
				if( dropChipView.timeUp )
				{
					removeList.Add( dropChipView );
				}
				else if( dropChipView.pickUp )
				{
					// A picked-up chip is collected only when its drop info is still known, but it
					// is removed either way.
					DropInfo dropInfo = Singleton<ServerDataManager>.I.GetDropInfo( dropChipView.dropInfoId );
					if( dropInfo != null )
					{
						this.CollectChip( dropChipView.transform.position, dropInfo);
					}
					removeList.Add( dropChipView );
				}
			}
			m_casinoBgView.RemoveDropChipViews(removeList);
		}
		// When the user's avatar maps to a model other than the one shown, the player model is
		// reloaded asynchronously.
		int avatorId = Singleton<ServerDataManager>.I.GetAvatarModelId(Singleton<ServerDataManager>.I.user.avatarId);
		if( m_casinoPlayerView != null && Singleton<ServerDataManager>.I.user != null &&
			m_casinoPlayerView.charaId != avatorId )
		{
			m_casinoPlayerView.RefreshModelAsync(avatorId);
		}
		// The flag is consumed here so the name is set once per refresh request.
		if( Singleton<LocalDataManager>.I.userLevelRefresh )
		{
			Singleton<LocalDataManager>.I.userLevelRefresh = false;
			m_casinoPlayerView.SetPlayerName( Singleton<ServerDataManager>.I.user.name );
		}
		// いいね受信チェック処理
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())
			&& Singleton<ServerDataManager>.I.CheckMessageCountTime())
		{
			// Once the end tutorial is cleared, message counts are refreshed whenever the server
			// data manager's time check allows it.
			Singleton<ServerDataManager>.I.MessageCountRefresh();
		}
	}

	/// <summary>Late update this object.</summary>
	protected override void LateUpdate()
	{
		// Nothing runs until the scene is ready.
		if (!ready)
			return;

		// チュートリアル管理
		m_bArrow3dFirst = Singleton<TutorialManager>.I.CasinoArrow(m_bArrow3dFirst, ref m_arrowTime, this );

		// One popup per frame, and only in the default state with no tutorial open. Example: two
		// league results queued; the first runs and switches to the league popup state; the second
		// waits until that state returns to default, then runs on the next frame.
		if (0 < m_popupQueue.Count && m_touchEventState == DefaultTouchEventState.I && !Singleton<TutorialManager>.I.IsOpened())
		{
			Action popup = m_popupQueue.Dequeue();
			popup();
		}
	}

	/// <summary>WebSocketメッセージ受信時の処理</summary>
	/// <param name="web">WebSocket</param>
	/// <param name="json">受信したメッセージ（辞書）</param>
	public override bool OnMessage(WebSocket web, Dictionary<string, object> json)
	{
		// If the base handling rejects the message, it is not processed further.
		if( !base.OnMessage(web, json) )
			return false;

		// Messages without "msg" count as handled.
		if (!json.ContainsKey("msg"))
			return true;

		string recvMsg = json["msg"] as string;
		switch (recvMsg)
		{
		// 入場
		case "in":
			{
				// On entering, the chat alert is cleared and the history added from last to first:
				// with 3 entries, i goes 3, 2, 1 and reads indices 2, 1, 0.
				freeChatView.EnabledChatAlert(false);
				if( json.ContainsKey("chatFrees") )
				{
					var chatFrees = json["chatFrees"] as List<object>;
					for (int i = chatFrees.Count; 0 < i; --i)
					{
						var chatFree = chatFrees[i-1] as Dictionary<string, object>;
						AddFreeChat(chatFree);
					}

					// After loading the history, the alert is switched on again if the newest post
					// is recent.
					CheckChatTime();
				}
			}
			break;
		// 誰か見てるよ
		case "watching":
			{
				// 配列メッセージを一括通知
				var newPlayers = Util.ParseListDictionary(json, "players");
				// All players in the message are added as watchers in one pass.
				foreach (Dictionary<string, object> newPlayer in newPlayers)
				{
					AddWatchingPlayer(new WatchingPlayer(newPlayer));
				}
			}
			break;
		// 誰か見てるの終了
		case "unsetWatching":
			{
				// Watcher removal is keyed by the sender's uid.
				int fromUid = Util.ParseInt(json, "uid");
				RemoveWatchingPlayer(fromUid);
			}
			break;
		// フリー掲示板
		case "chatFree":
			{
				// A new post shows the alert only while the chat view is closed.
				AddFreeChat(json);

				if (!freeChatView.isOpen)
					freeChatView.EnabledChatAlert(true);
			}
			break;
			
		// フリー掲示板を非公開
		case "rmChatFree":
			{
				var rmId = Util.ParseInt(json, "rmId");
				// The post named by "rmId" is removed from the chat view.
				freeChatView.RemoveFreeChat(rmId);
			}
			break;

		// ゲーム開始
		case "create":
			{
				// The room id and code from the server are passed on to switch to the online game
				// controller.
				var newGameId = Util.ParseInt(json, "gameId");
				var roomId = Util.ParseInt(json, "roomId");
				var roomCode = Util.ParseString(json, "code");
				SwitchOnlineGameController(newGameId, roomId, roomCode);
			}
			break;
		}

		return true;
	}

	/// <summary>
	/// Sends a "create" request with this node's host, uri and ports; the server's reply arrives as
	/// a "create" message that OnMessage handles by switching controllers.
	/// </summary>
	public void CreateRoom(int gameId)
	{
		// ゲーム生成
		OnlineGameAppInfoModel nodeInfo = WebSocketManager.I.NodeInfo;
		Dictionary<string, object> msg = new Dictionary<string, object>();
		msg.Add("send", "create");
		msg.Add("host", nodeInfo.NodeHost);
		msg.Add("uri", nodeInfo.NodeUri);
		msg.Add("ports", nodeInfo.NodePorts);
		msg.Add("gameId", gameId);
		WebSocketManager.I.Send(msg);
	}

	/// <summary>フリー掲示板を追加</summary>
	/// <param name="json">WebSocketメッセージ</param>
	private void AddFreeChat(Dictionary<string, object> json)
	{
		// "nm" and "text" are read with as-casts, so non-string values become null; "ts" uses
		// TryGetValue, so a missing timestamp passes null to ConvertLong.
		var id = Util.ParseInt(json, "id");
		var person = json["nm"] as string;
		var text = json["text"] as string;
		object dateTimeObj;
		json.TryGetValue("ts", out dateTimeObj);
		var dateTime = Util.ConvertLong( dateTimeObj );

		var freeChat = FreeChat.ParseFreeChat(id, person, text, dateTime);
		freeChatView.SetFreeChat(freeChat);
	}

	/// <summary>フリー掲示板の最終投稿時間をチェック</summary>
	private void CheckChatTime()
	{
		// With no posts the alert is left as it is.
		var freeChatCount = freeChatView.GetFreeChatCount();
		if (freeChatCount == 0)// 投稿がある場合のみ制限
			return;

		// The newest post is taken from the end of the list.
		var freeChat = freeChatView.GetFreeChat(freeChatCount - 1);	// ソートされているので一番最後
		var nowTime = Util.UnixTimestamp;
		// Example: newest post at 1000, now 1045, so a delay of 45 seconds, within the 60-second
		// window, turns the alert on; at 1061 it would be off.
		var delayTime = nowTime - freeChat.dateTime;
		var noChatDelayTime = 60;	// 本来は60秒
		if (delayTime <= noChatDelayTime)
		{
			freeChatView.EnabledChatAlert(true);
		}
		else
		{
			freeChatView.EnabledChatAlert(false);
		}
	}

	/// <summary>チップ追加リクエスト</summary>
	private void SendAddLittleChip(DropInfo dropInfo)
	{
		// Sends the collected amount and drop id; the response updates the status bar when a user
		// is parsed, refreshes drop infos, and reads reactionCounts under the key formed from
		// OnlineGame.Type.Reversi's integer value as a string, notifying the Baccarat_Reaction
		// achievement for a positive count.
		Singleton<NetworkManager>.I.Post(
			"/ajax/user/addlittlechip",
			new string[]
			{
				"addChip", dropInfo.collectNum.ToString(),
				"dcId", dropInfo.id.ToString(),
			},
			null,
			dic =>
			{
				User user = Singleton<ServerDataManager>.I.ParseUser(dic);
				if( user != null )
				{
					userStatus.SetUser( user );
				}
				Singleton<ServerDataManager>.I.ParseDropInfos(dic);
				if( dic.ContainsKey("reactionCounts") )
				{
					var reactionCounts = dic["reactionCounts"] as Dictionary<string, object>;
					var key = ((int)OnlineGame.Type.Reversi).ToString();
					if( reactionCounts.ContainsKey(key) )
					{
						int reactionCount = Util.ParseInt( reactionCounts, key, 0 );
						if( reactionCount > 0 )
						{
							m_achievementNotification.SendNotifyAchievement(
								AchievementMaster.Achievement_Media.Baccarat_Reaction, reactionCount, this.m_popupQueue, GameInformationViewCallback );
						}
					}
				}
			});
	}

	/// <summary>収集時のエフェクトを表示</summary>
	/// <param name="controller">リゾートコントローラー</param>
	public void ShowCollectEffect(ResortController controller = null)
	{
		// Starts the coroutine that shows queued collect icons one after another.
		StartCoroutine( CollectEffect(controller) );
	}
	/// <summary>
	/// Example with three queued effects: show, wait 0.8 s, show, wait 0.8 s, show, then a final 2
	/// s wait, 3.6 s in all. With an empty list the loop ends at once and only the 2 s wait
	/// remains.
	/// </summary>
	private IEnumerator CollectEffect(ResortController controller)
	{
		// リゾートマップ画面の場合は、画面遷移できないようにする
		if (controller != null)
			controller.SubEffectEntryCount();                               

		while(true)
		{
			if( m_collectEffectList.Count > 0 )
			{
				m_collectEffectList[0].ShowIcon();
				m_collectEffectList.RemoveAt(0);
			}
			if( m_collectEffectList.Count == 0 )
			{
				break;
			}
			else
			{
				// 0.8秒間隔で次のエフェクトを起動
				yield return new WaitForSeconds( 0.8f);
			}
		}

		// 実際の収集演出の時間を稼ぐために待機
		yield return new WaitForSeconds( 2.0f);
	}

	/// <summary>チップ回収</summary>
	private void CollectChip(Vector3 initPos, DropInfo dropInfo)
	{
		// The server request and the local chip animation start together; the animation does not
		// wait for the response.
		this.SendAddLittleChip( dropInfo );
		userStatus.CollectChip( dropInfo.collectNum, initPos, m_casinoCamera.rayCamera, dropInfo.effectNum );
	}

	/// <summary>破棄時の処理</summary>
	protected override void OnDestroy()
	{
		// The player's position is kept only when the view exists and m_saveCachedPlayerPos is
		// set; otherwise it is reset to zero so GetWillInitRequests takes the background start
		// position next time.
		base.OnDestroy();

		// プレイヤー座標の保持
		if (m_casinoPlayerView != null && m_saveCachedPlayerPos)
		{
			s_playerInitPos = m_casinoPlayerView.transform.position;
		}
		else
		{
			s_playerInitPos = Vector3.zero;
		}
	}

	//--------------------------------------------------------------------------------
	/// <summary>
	/// リーグ・ランキングチュートリアルポップ表示
	/// </summary>
	private void ShowTutorialLeagueRankup()
	{
		// Creates the league popup in tutorial mode and hands touches to its state, the same path
		// as real league results.
		m_leagueRankingResultPopup = LeagueRankingResultPopup.CreateLeagueRankingResultPopup(this.transform);
		m_leagueRankingResultPopup.ShowTutorial();
		SetNextTouchEventState(LeagueRankingResultPopupTouchEventState.I);
	}

	//--------------------------------------------------------------------------------
	/// <summary>
	/// 階級ランキング情報の取得
	/// </summary>
	public void GetDivisionRanking(bool wait = false)
	{
		// Before the rank-up tutorial is cleared, the placeholder rank "ZZZ" is shown on the
		// status view and player and no request is sent; EnqueueRankingPopup checks the same value
		// to skip popups.
		if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.LeagueRankup))
		{
			m_userDivisionStatusView.SetDummyDivisionRanking("ZZZ");
			if (m_casinoPlayerView != null)
			{
				m_casinoPlayerView.SetLeagueRank("ZZZ");
			}
			return;
		}

		if(wait)
		{
			// With wait set, default touches stay blocked until the response arrives; the callback
			// is the only place here that clears the flag.
			m_defaultTouchDisable = true;
		}
		Singleton<NetworkManager>.I.Post(
			"/ajax/ranking/mydivision",
			null,
			null,
			(dic) =>
			{
				// ランキングデータの取得
				if (dic.ContainsKey("my") && dic.ContainsKey("rNum"))
				{
					// Ranking data is applied only when both "my" and "rNum" are present; the
					// player's rank label is updated either way.
					Singleton<ServerDataManager>.I.ParseUser(dic);
					m_userDivisionStatusView.SetDivisionRanking(dic);
				}
				if (m_casinoPlayerView != null)
				{
					m_casinoPlayerView.SetLeagueRank(Singleton<ServerDataManager>.I.user.rank1);
				}
				// The VIP display is refreshed after each ranking response, since VIP room access
				// can change with it.
				ResetVipDisp();
				m_defaultTouchDisable = false;
			});
	}

	private void GetLeagueTopRanking()
	{
		// Cleared before sending, so stale statues' ids are not kept while the request is pending.
		m_leagueTopRank.Clear();
		Singleton<NetworkManager>.I.Post(
			"/ajax/ranking/leaguetop",
			null,
			null,
			(dic) =>
			{
				// ランキングデータの取得
				if(dic.ContainsKey("topRankUsers"))
				{
					var topRankUsers = dic["topRankUsers"] as List<object>;
					// A missing or non-list "topRankUsers" leaves the list empty and creates no
					// statues.
					if(topRankUsers == null)
						return;

					foreach(var userObj in topRankUsers)
					{
						var user = userObj as Dictionary<string, object>;
						// Entries that are not dictionaries are skipped, and missing ids default
						// to 0.
						if(user == null)
							continue;
						var uId = Util.ParseInt( user, "uId", 0 );
						var aId = Util.ParseInt( user, "aId", 0 );
						m_leagueTopRank.Add(new LeagueTopRank(uId, aId));
					}
					CasinoAIManager aiManager = (CasinoAIManager)m_aiManager;
					// Statues are placed at the background's top-rank positions in list order.
					aiManager.CreateTopRankCharas( m_leagueTopRank, m_casinoBgView.topRankCharaPoses );
				}
			});
	}
	
	//--------------------------------------------------------------------------------
	/// <summary>
	/// ResultPopupからの誘導ポップアップ
	/// </summary>
	private void EnqueueGotoExchangePopup()
	{
		// Reads "action" from the init parameters and queues one popup for it; unknown actions
		// queue nothing. Most cases also clear m_bPlayTitle, but TokenExchange does not.
		var param = dicInitParam;
		if (param == null)
			return;

		if (!param.ContainsKey("action"))
			return;

		// 外部ログから
		switch((string)param["action"])
		{
			case "GoToExchange":
				m_bPlayTitle = false;
				this.m_popupQueue.Enqueue(() =>
				{
					// Depth of field is turned off before the exchange popup opens, and touches
					// move to the exchange state.
					this.ActiveDoF( false );
					this.exchangePopupView.Open();
					SetNextTouchEventState(OnlineCasinoControllerAbstract.ExchangePopUpTouchEventState.I);
				});
				break;
			case "TokenExchange":
				this.m_popupQueue.Enqueue(()=>
				{
					// With "requiredItems" the view opens filtered by those items and without a
					// controller; otherwise it opens listing all items.
					if( param.ContainsKey("requiredItems") )
						this.tokenExchangeView.Open(null,TokenExchangeViewAbstract.SearchType.Item, (string)param["requiredItems"]);
					else
						this.tokenExchangeView.Open( this,TokenExchangeViewAbstract.SearchType.All,string.Empty );

					float timeStart;
					// If the gift-open tutorial is triggered, it opens after the returned delay.
					var tutorialId = Singleton<TutorialManager>.I.IsTriggerGiftOpen( out timeStart );
					if( tutorialId != TutorialId.None )
					{
						Util.SetTimeOut( timeStart, () =>
						{
							Singleton<TutorialManager>.I.Open( tutorialId );
						});
					}

					SetNextTouchEventState(TokenExchangeTouchState.I);
				});
				break;
			case "ChipExtensionShop":
				m_bPlayTitle = false;
				this.m_popupQueue.Enqueue(() =>
				{
					// Only the shop is opened; no touch state change is made here.
					this.menu.OpenChipExtensionShop();
				});
				break;
			case "AvatarSelect":
				m_bPlayTitle = false;
				this.m_popupQueue.Enqueue(()=>
				{
					// The avatar view is opened with false and touches move to the avatar state.
					avatarSelectView.Open( false );
					SetNextTouchEventState(AvatarSelectTouchEventState.I);
				});
				break;
            case "TapGameListButton":
                            m_bPlayTitle = false;
                            this.m_popupQueue.Enqueue(() =>
                                                {
                                                    // 通常とイベント
                                bool isEvent = Util.ParseInt(param, "isEvent", 0) == 1;
                                // Only the middle two digits give the game type. Example: value
                                // 10305 becomes 305 after % 10000, then 3 after / 100, so type 3.
                                int indexCode = Util.ParseInt(param, "value", 0);
                                indexCode = indexCode % 10000;
                                indexCode = indexCode / 100;
                                OnlineGame.Type type = (OnlineGame.Type)indexCode;                                                  
                                TapGameListButton(isEvent, type);
                                                    });
                            break;
            case "ShowRateList":
                            m_bPlayTitle = false;
                            this.m_popupQueue.Enqueue(() =>
                                                {
                                bool isEvent = Util.ParseInt(param, "isEvent", 0) == 1;
                                // Same decoding as above, plus the last two digits as the room
                                // code: 10305 gives type 3 and room code 5.
                                int indexCode = Util.ParseInt(param, "value", 0);
                                indexCode = indexCode % 10000;
                                int indexValue = indexCode / 100;
                                OnlineGame.Type type = (OnlineGame.Type)indexValue;
                                int roomCode = indexCode % 100;
                                BootGame(isEvent, type, roomCode);
                                                    });
                            break;
			case "ShowRateRoomsList":
							m_bPlayTitle = false;
							this.m_popupQueue.Enqueue(() =>
									{
										bool isEvent = Util.ParseInt(param, "isEvent", 0) == 1;
										// Here "value" supplies only the type, and the room level
										// comes from the separate "level" key.
										int indexCode = Util.ParseInt(param, "value", 0);
										indexCode = indexCode % 10000;
										OnlineGame.Type type = (OnlineGame.Type)(indexCode / 100);
										// salonでメニューから参照できないパターン
										int roomLevel = Util.ParseInt(param, "level", 0);
										BootGame(isEvent, type, roomLevel);
									});
							break;
		}
	}

	
	//--------------------------------------------------------------------------------
	/// <summary>
	/// ランキング結果ポップアップ
	/// </summary>
	private void EnqueueRankingPopup()
	{
		// Fetches ranking results with KeepResult. The callback does nothing for the placeholder
		// rank "ZZZ", otherwise stores presents, queues one league popup per league entry and a
		// live-results popup, and reports achievements from "rankingResult" and "gameCounts".
		Singleton<NetworkManager>.I.Get(
			"/ajax/ranking/result",
			null,
			null,
			(response) =>
			{
				// 非ログイン中ならポップアップ出さないように
				if (Singleton<ServerDataManager>.I.user.rank1 == "ZZZ")
					return;

				// 入手したプレゼントチェック. 最新情報取得のため、パース処理はここで実行する
				Singleton<ServerDataManager>.I.ParseUserPresent( response );

				// Presents are parsed before this check, so they are stored even when no ranking
				// result was sent.
				if ( !response.ContainsKey("rankingResult"))
					return;	// ランキング結果はたまに送られてくるみたい

				// リーグ/ライブ結果ポップアップ
				var rankingResult = response["rankingResult"] as Dictionary<string, object>;
				if (rankingResult.ContainsKey("leagues"))
				{
					var leagues = rankingResult["leagues"] as Dictionary<string, object>;
					// Each league entry gets its own queued popup capturing its own data; each
					// popup replaces m_leagueRankingResultPopup when it runs.
					foreach (KeyValuePair<string, object> leagueResult in leagues)
					{
						Dictionary<string, object> leagueData = leagueResult.Value as Dictionary<string, object>;
						m_popupQueue.Enqueue(() =>
						{
							m_leagueRankingResultPopup = LeagueRankingResultPopup.CreateLeagueRankingResultPopup(this.transform);
							m_leagueRankingResultPopup.Show(leagueData);
							SetNextTouchEventState(LeagueRankingResultPopupTouchEventState.I);
						});
					}

					// The "casinoLeague" value, default 0, is reported as the league rank
					// achievement.
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Win_LeagueRank, Util.ParseInt(rankingResult, "casinoLeague", 0), this.m_popupQueue, GameInformationViewCallback);
				}
				else
				{
					// Without league results, a queued check still offers the VIP rank-up
					// tutorial, passing a null rank.
					m_popupQueue.Enqueue(() =>
					{
						var newTutorialId = Singleton<TutorialManager>.I.IsTriggerLeageRankupVip(null);
						if (newTutorialId != TutorialId.None)
						{
							Singleton<TutorialManager>.I.Open(newTutorialId, null);
						}
					});
				}

				// All live entries are shown in one view, queued only when the list exists and is
				// non-empty.
				if (rankingResult.ContainsKey("live") && rankingResult["live"] is List<object> liveResponse && liveResponse.Count > 0)
				{
					m_popupQueue.Enqueue(() =>
					{
						m_liveRankingResultView = LiveRankingResultView.CreateLiveRankingResultView(this.transform);
						m_liveRankingResultView.Show(liveResponse);
						SetNextTouchEventState(LiveRankingResultViewTouchEventState.I);
					});

					// 1位チェック
					for (int i = 0; i < liveResponse.Count; i++)
					{
						// Only rankings 1 and 7 report an achievement, with the game type as the
						// value; other rankings report nothing.
						var rankingResultDic = liveResponse[i] as Dictionary<string, object>;
						var resultData = RankingResultListViewItem.RankingResultDataModel.ParseRankingResultDataModel(rankingResultDic);
						bool doCheck = true;	// 日付降順に来る
						if (resultData.ranking == 1)
						{
							this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Win_Live_1, (int)resultData.gameType, this.m_popupQueue, GameInformationViewCallback, doCheck);
						}
						else if (resultData.ranking == 7)
						{
							this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Win_Live_Entry, (int)resultData.gameType, this.m_popupQueue, GameInformationViewCallback, doCheck);
						}
					}
				}

				if (response.ContainsKey("gameCounts"))
				{
					// The counts are positional: targetIndex is 1-based and reads
					// gameCounts[targetIndex - 1]. Putter reads index 6 and baccarat index 5. A
					// list of 10 entries fills the first block plus slot302 at index 9; daifugo
					// needs 11.
					var gameCounts = Util.ParseListInt(response, "gameCounts");
					// slotトータルスピン数（全BET+全FS）
					int targetIndex = 0;
					int achieveId = 0;
					// Fewer than 8 entries skip this block; the checks below still run on their
					// own lengths.
					if ( 8 <= gameCounts.Count )
						{
							targetIndex = 1; achieveId = (int)AchievementMaster.Achievement_Media.Slot_TotalSpin;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback);
							// rouletteトータルPlay回数
							targetIndex = 2; achieveId = (int)AchievementMaster.Achievement_Media.Roulette_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback);
							// pokerトータルPlay回数
							targetIndex = 3; achieveId = (int)AchievementMaster.Achievement_Media.Poker_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback);
							// blackjackトータルPlay回数
							targetIndex = 4; achieveId = (int)AchievementMaster.Achievement_Media.Blackjack_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
							// reversiトータルPlay回数
							targetIndex = 5; achieveId = (int)AchievementMaster.Achievement_Media.Reversi_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
							// putterトータルPlay回数
							targetIndex = 7; achieveId = (int)AchievementMaster.Achievement_Media.Putter_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
							// baccaratトータルPlay回数
							targetIndex = 6; achieveId = (int)AchievementMaster.Achievement_Media.Baccarat_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
							// texasトータルPlay回数
							targetIndex = 8; achieveId = (int)AchievementMaster.Achievement_Media.Texas_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
						}
					if ( 10 <= gameCounts.Count )
						{
							// slot302トータルPlay回数Id
							targetIndex = 10; achieveId = (int)AchievementMaster.Achievement_Media.Slot302_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
						}
					if ( 11 <= gameCounts.Count )
						{
							// daifugoトータルPlay回数Id
							targetIndex = 11; achieveId = (int)AchievementMaster.Achievement_Media.Daifugo_PlayCount;
							this.m_achievementNotification.SendNotifyAchievement(achieveId, gameCounts[targetIndex - 1], this.m_popupQueue, GameInformationViewCallback );
						}
				}
			}, null, NetworkManager.RequestOptions.KeepResult);
	}
	//--------------------------------------------------------------------------------
	/// <summary>
	/// GameResultView表示（ランキング結果優先・GameResultは未受取で保存しておく・次表示時受取表示す）
	/// </summary>
	private void GetUnlockedReward()
	{
		// リザルト画面からの場合のみ処理を行う
		OnlineGame.Type playGame = OnlineGame.Type.None;
		// The game is sent only when rewards are held and the scene was not reached from another
		// game; otherwise OnlineGame.Type.None's value is sent. The from-game flag is reset in
		// both cases.
		if( Singleton<ServerDataManager>.I.casinoRewards.Count > 0 && !Singleton<LocalDataManager>.I.fromGameToGameFlag )
		{	// リゾート→カジノマップでは処理しない
			playGame = Singleton<LocalDataManager>.I.latestOnlineGameType;
		}
		Singleton<LocalDataManager>.I.ResetFromGameToGameFlag();

		// アンロックされている報酬の取得
		Singleton<NetworkManager>.I.Post(
			"/ajax/casinoreward/getunlocked",
			new string[]{ "game", ((int)playGame).ToString() },
			null,
			(dic) => {
				// Stays true and is passed to the poker and texas hand achievements below.
				bool atFirst = true;

				// ゲーム実績情報の取得
				if (dic.ContainsKey("gameTextInfoes"))
				{
					var gameTextInfoes = dic["gameTextInfoes"] as List<object>;
					gameInformationView.AddGameTextInfoList(gameTextInfoes);
				}

				// 取得した報酬アンロック情報を更新.
				Singleton<ServerDataManager>.I.ExpireCasinoRewards();
				// Expired rewards are dropped before the new ones are parsed.
				var casinoRewardList = Singleton<ServerDataManager>.I.ParseCasinoReward(dic);
				Singleton<ServerDataManager>.I.ParseCasinoRewardLimitedGroup(dic);
				// プレイ数が変化したかもしれないので、開放対象を算出する
				List<CasinoReward> casinoRewardListUpdate = new List<CasinoReward>();

				// クリアデータチェック
				m_newRewardList.Clear();				// 報酬アンロック（ベース）
				// A reward can be both new and next-open and then goes into both lists; the
				// next-open ones get their play counts from the summary below.
				foreach (var casinoReward in casinoRewardList)
				{
					if (casinoReward.isNew)	// 新規
					{
						m_newRewardList.Add(casinoReward);
					}
					if (casinoReward.isNextOpen)	// アンロックチェック対象.特典ID005:開通したて（開通状数更新）
					{
						casinoRewardListUpdate.Add(casinoReward);
					}
				}
				if (dic.ContainsKey("exCnt"))// 交換回数
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Exchange_Count, Util.ParseInt(dic, "exCnt"), this.m_popupQueue, GameInformationViewCallback);
				}

				// totalBetChip and totalWinChip are reported without a key check, unlike the
				// per-game keys below.
				var casinoPlaySummary = dic["casinoPlaySummary"] as Dictionary<string,object>;
				this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Casino_Use_Chip, Util.ParseInt(casinoPlaySummary, "totalBetChip"), this.m_popupQueue, GameInformationViewCallback );
				this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Win_Chip, Util.ParseInt(casinoPlaySummary, "totalWinChip"), this.m_popupQueue, GameInformationViewCallback );
				// blackjackトータルプレイ回数
				if (casinoPlaySummary.ContainsKey("blackjack"))//新規、メンテ前にコンテンツを押した場合、キーが存在しない
				{
					// Each game key follows the same pattern: report its total-play achievement,
					// then copy the count into the next-open rewards for that game.
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Blackjack_TotalPlay, Util.ParseInt(casinoPlaySummary, "blackjack" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Blackjack)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "blackjack");
						}
					}
				}
				if (casinoPlaySummary.ContainsKey("slot301"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Slot2_TotalPlay, Util.ParseInt(casinoPlaySummary, "slot301"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("slot302"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Slot3_TotalPlay, Util.ParseInt(casinoPlaySummary, "slot302"), this.m_popupQueue, GameInformationViewCallback);
				}
				// slotトータルスピン数（全BET+全FS）
				if (casinoPlaySummary.ContainsKey("slot"))
				{
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Slot)
						{
							// "slot" only sets play counts; "slot301" and "slot302" above only
							// report achievements.
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "slot");
						}
					}
				}
				// rouletteトータルPlay回数
				if (casinoPlaySummary.ContainsKey("roulette"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Roulette_TotalPlay, Util.ParseInt(casinoPlaySummary, "roulette" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Roulette)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "roulette" );
						}
					}
				}
				// pokerトータルPlay回数
				if (casinoPlaySummary.ContainsKey("poker"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Poker_TotalPlay, Util.ParseInt(casinoPlaySummary, "poker" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.DrawPoker)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "poker" );
						}
					}
				}
				// baccaratトータルPlay回数
				if (casinoPlaySummary.ContainsKey("baccarat" ))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Baccarat_TotalPlay, Util.ParseInt(casinoPlaySummary, "baccarat" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Baccarat)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "baccarat" );
						}
					}
				}
				// putterトータルPlay回数
				if (casinoPlaySummary.ContainsKey("putter"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Putter_TotalPlay, Util.ParseInt(casinoPlaySummary, "putter"), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.PutterGolf)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "putter");
						}
					}
				}
				// reversiトータルPlay回数
				if (casinoPlaySummary.ContainsKey("reversi"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Reversi_TotalPlay, Util.ParseInt(casinoPlaySummary, "reversi" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Reversi)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "reversi" );
						}
					}
				}
								// texasトータルPlay回数
				if (casinoPlaySummary.ContainsKey("texas"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Texas_TotalPlay, Util.ParseInt(casinoPlaySummary, "texas" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.TexasHoldEm)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "texas" );
						}
					}
				}
								// slot302トータルPlay回数
				if (casinoPlaySummary.ContainsKey("fivereel"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Slot302_TotalPlay, Util.ParseInt(casinoPlaySummary, "fivereel" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Slot)
						{
							// Slot rewards also received the "slot" count above; this runs later,
							// so with both keys present the "fivereel" value is what remains.
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "fivereel" );
						}
					}
				}
				// daifugoトータルPlay回数
				if (casinoPlaySummary.ContainsKey("daifugo"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Daifugo_TotalPlay, Util.ParseInt(casinoPlaySummary, "daifugo" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.Daifugo)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "daifugo" );
						}
					}
				}
				// sicboトータルPlay回数
				if (casinoPlaySummary.ContainsKey("sicbo"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Sicbo_TotalPlay, Util.ParseInt(casinoPlaySummary, "sicbo" ), this.m_popupQueue, GameInformationViewCallback );
					foreach (var casinoRewardUpdate in casinoRewardListUpdate)
					{
						if (casinoRewardUpdate.game == (int)OnlineGame.Type.SicBo)
						{
							casinoRewardUpdate.playCount = Util.ParseInt(casinoPlaySummary, "sicbo" );
						}
					}
				}
				// slot3JPトータル獲得数
				if (casinoPlaySummary.ContainsKey("slotJPs"))
				{
					var slotJPs = casinoPlaySummary["slotJPs"] as List<object>;
					// All three jackpot counts are reported only when at least three entries
					// exist, read in the order Blue, Grand, Mega.
					if( 3 <= slotJPs.Count )
					{
						var jpList = Util.ParseListInt(casinoPlaySummary, "slotJPs");
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.SlotJP_Blue, jpList[0], this.m_popupQueue, GameInformationViewCallback);
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.SlotJP_Grand, jpList[1], this.m_popupQueue, GameInformationViewCallback);
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.SlotJP_Mega, jpList[2], this.m_popupQueue, GameInformationViewCallback);
					}
				}
				// slotMW総獲得数(MaxWinChips)
				if (casinoPlaySummary.ContainsKey("slotMWC"))
				{
					// Parsed as long, as is maxOnceTotal below.
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.SlotMW_MaxWinChips, Util.ParseLong(casinoPlaySummary, "slotMWC"), this.m_popupQueue, GameInformationViewCallback);
				}
				// slot302連続votariu増加回数
				if (casinoPlaySummary.ContainsKey("slot302RC"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Slot302_VoutariWin, Util.ParseInt(casinoPlaySummary, "slot302RC"), this.m_popupQueue, GameInformationViewCallback);
				}
				// 高勝ち
				if (casinoPlaySummary.ContainsKey("blackjackWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Blackjack_winningStreak, Util.ParseInt(casinoPlaySummary, "blackjackWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("rouletteWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Roulette_winningStreak, Util.ParseInt(casinoPlaySummary, "rouletteWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("pokerWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Poker_winningStreak, Util.ParseInt(casinoPlaySummary, "pokerWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("baccaratWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Baccarat_winningStreak, Util.ParseInt(casinoPlaySummary, "baccaratWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("putterWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Putter_winningStreak, Util.ParseInt(casinoPlaySummary, "putterWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("reversiWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Reversi_winningStreak, Util.ParseInt(casinoPlaySummary, "reversiWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				if (casinoPlaySummary.ContainsKey("texasWS"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Texas_DW, Util.ParseInt(casinoPlaySummary, "texasWS"), this.m_popupQueue, GameInformationViewCallback);
				}
				// putter葉巻
				if (casinoPlaySummary.ContainsKey("putterWin"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Putter_Reach, Util.ParseInt(casinoPlaySummary, "putterWin"), this.m_popupQueue, GameInformationViewCallback);
				}
				// rev2枚返し
				if (casinoPlaySummary.ContainsKey("revWin"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Reversi_TwoChips, Util.ParseInt(casinoPlaySummary, "revWin"), this.m_popupQueue, GameInformationViewCallback);
				}
				// putter最大パット数
				if (casinoPlaySummary.ContainsKey("putterPC"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Putter_MaxPut, Util.ParseInt(casinoPlaySummary, "putterPC"), this.m_popupQueue, GameInformationViewCallback);
				}
				// slot2スライド回数
				if (casinoPlaySummary.ContainsKey("slotSC"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Slot_SlideCount, Util.ParseInt(casinoPlaySummary, "slotSC"), this.m_popupQueue, GameInformationViewCallback);
				}
				// 各ゲーム役
				if (casinoPlaySummary.ContainsKey("pokerPCs"))
				{
					// Hand counts are read at indices 0, 1, 2 and 4; index 3 is not read. Each
					// read is guarded by the list length.
					var pokerPCs = casinoPlaySummary["pokerPCs"] as List<object>;
					int pokerPCIndex = 0;
					// 役1
					if (pokerPCs.Count >= 1)        
						{
							this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Poker_Royal, Util.ConvertInt(pokerPCs[pokerPCIndex]), this.m_popupQueue, GameInformationViewCallback, atFirst);
						}
					pokerPCIndex = 1;
					// 役2
					if (pokerPCs.Count > pokerPCIndex)
						{
							this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Poker_Flash, Util.ConvertInt(pokerPCs[pokerPCIndex]), this.m_popupQueue, GameInformationViewCallback, atFirst);
						}
					// 役3
					pokerPCIndex = 2;
					if (pokerPCs.Count > pokerPCIndex)
						{
							this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Poker_Full, Util.ConvertInt(pokerPCs[pokerPCIndex]), this.m_popupQueue, GameInformationViewCallback, atFirst);
						}
					// 役4
					pokerPCIndex = 4;
					if (pokerPCs.Count > pokerPCIndex)
						{
							this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Poker_Three, Util.ConvertInt(pokerPCs[pokerPCIndex]), this.m_popupQueue, GameInformationViewCallback, atFirst);
						}
				}
				//blackjack10枚以下
				if(casinoPlaySummary.ContainsKey("noPairWin"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Blackjack_Bet10, Util.ParseInt(casinoPlaySummary, "noPairWin"), this.m_popupQueue, GameInformationViewCallback );
				}
				//texas役別
				if (casinoPlaySummary.ContainsKey("texasPCs"))
				{
					// Texas hand counts are read at indices 1, 2 and 4.
					var texasPCs = casinoPlaySummary["texasPCs"] as List<object>;
					int texasPCIndex = 1;
					//役2
					if ( (texasPCs.Count > texasPCIndex))
					{
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Texas_Play_2, Util.ConvertInt(texasPCs[texasPCIndex]), this.m_popupQueue, GameInformationViewCallback, atFirst );
					}
					texasPCIndex = 2;
					//役3
					if ( (texasPCs.Count > texasPCIndex))
					{
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Texas_Flash, Util.ConvertInt(texasPCs[texasPCIndex]), this.m_popupQueue, GameInformationViewCallback, atFirst );
					}
					texasPCIndex = 4;
					//役4
					if ( (texasPCs.Count > texasPCIndex))
					{
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Texas_Full, Util.ConvertInt(texasPCs[texasPCIndex]), this.m_popupQueue, GameInformationViewCallback , atFirst);
					}
				}
				//texasspot退店数
				if(casinoPlaySummary.ContainsKey("texasNPW"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Texas_Quit, Util.ParseInt(casinoPlaySummary, "texasNPW"), this.m_popupQueue, GameInformationViewCallback );
				}
				//DaifugoランキングID
				if (casinoPlaySummary.ContainsKey("daifugoACs"))
				{
					// Daifugo placement counts are read at indices 0, 1 and 2.
					var daifugoACs = casinoPlaySummary["daifugoACs"] as List<object>;
					int daifugoACIndex = 0;
					//1位獲得数
					if ( (daifugoACs.Count >= 1) )
					{
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Daifugo_Rank_Master, Util.ConvertInt(daifugoACs[daifugoACIndex]), this.m_popupQueue, GameInformationViewCallback );
					}
					daifugoACIndex = 1;
					//3位獲得数
					if ( (daifugoACs.Count > daifugoACIndex) )
					{
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Daifugo_Rank_Third, Util.ConvertInt(daifugoACs[daifugoACIndex]), this.m_popupQueue, GameInformationViewCallback );
					}
					daifugoACIndex = 2;
					//5位獲得数
					if ( (daifugoACs.Count > daifugoACIndex))
					{
						this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Daifugo_Rank_Fifth, Util.ConvertInt(daifugoACs[daifugoACIndex]), this.m_popupQueue, GameInformationViewCallback );
					}
				}

				// 転ばぬ先の平花
				if (casinoPlaySummary.ContainsKey("palm"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Slot2_Palm, Util.ParseInt(casinoPlaySummary, "palm"), this.m_popupQueue, GameInformationViewCallback);
				}
				// rev総獲得公白数
				if (casinoPlaySummary.ContainsKey("revCW"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Reversi_EverythingWon, Util.ParseInt(casinoPlaySummary, "revCW"), this.m_popupQueue, GameInformationViewCallback);
				}
				// rev総獲得公黒数
				if (casinoPlaySummary.ContainsKey("revCL"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Reversi_EverythingLost, Util.ParseInt(casinoPlaySummary, "revCL"), this.m_popupQueue, GameInformationViewCallback);
				}
				// rev総獲得公灰数
				if (casinoPlaySummary.ContainsKey("revDraw"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Reversi_EverythingDraw, Util.ParseInt(casinoPlaySummary, "revDraw"), this.m_popupQueue, GameInformationViewCallback);
				}

				// 一発総獲得
				if (casinoPlaySummary.ContainsKey("maxOnceTotal"))
				{
					this.m_achievementNotification.SendNotifyAchievement(AchievementMaster.Achievement_Media.Win_OneShot_Total, Util.ParseLong(casinoPlaySummary, "maxOnceTotal"), this.m_popupQueue, GameInformationViewCallback);
				}

				// 大当たり時のレビューの評価促進
				if (dic.ContainsKey("onceTotalForReview"))
				{
					// The review prompt is queued and puts touches into WinReviewTouchEventState;
					// both the OK and the other callback show a follow-up message whose close
					// returns touches to the default state, with OK first calling goReview.
					this.m_popupQueue.Enqueue(() =>
					{
						CommonUIManager.I.ShowTextButtonPopup(Util.GetString("WIN_REVIEW_MESSAGE"), Util.GetString("BUTTON_TEXT_OK"), () =>
						{
							NetworkNative.goReview();
							CommonUIManager.I.ShowPopup(Util.GetString("WIN_REVIEW_AFTER"), () =>
							{
								SetNextTouchEventState(DefaultTouchEventState.I);
							});
						}, () =>
						{
							CommonUIManager.I.ShowPopup(Util.GetString("WIN_REVIEW_AFTER"), () =>
							{
								SetNextTouchEventState(DefaultTouchEventState.I);
							});
						});

						SetNextTouchEventState(WinReviewTouchEventState.I);
					});
				}
				
				// Machine icons are refreshed after the rewards and play counts above are updated.
				m_casinoBgView.RefreshMachineIconInfo();

				// ログイン・VIPルーム解放時にもらうプレゼントを処理
				List<UserPresent> presentList = Singleton<ServerDataManager>.I.ParseUserPresent(dic);
				// The present button and count are updated only when this response carried
				// presents.
				if( presentList != null && presentList.Count > 0 )
				{
					int cnt = Singleton<ServerDataManager>.I.presentCount;
					m_PresentButton.SetActive(cnt > 0);
					m_PresentCountText.text = cnt.ToString();
				}

				// A once-only information message is added when "incentive" is true.
				if( Util.ParseBoolean(dic, "incentive") )
				{
					gameInformationView.AddOnceMessage(
						Util.GetString("INFORMATION_PRESENT_FOR_YOU"), GameInformationView.IconType.CasinoGp, 540, 3.0f );
				}
				// リストア遷移用の値を渡す
				SimpleSingleton<RestoreViewTouchEventState>.I.Set((OnlineCasinoControllerAbstract)this, dic);

				return
					;
			}, null, NetworkManager.RequestOptions.NONE);
	}
	//--------------------------------------------------------------------------------
	/// <summary>
	/// Raises the unlock reward event.
	/// </summary>
	public void EnqueueUnlockReward()
	{
		// The list is checked when queuing and again when the popup runs, since a later
		// GetUnlockedReward response clears and refills it in the meantime.
		if( m_newRewardList.Count > 0 )
		{
			m_popupQueue.Enqueue( () =>{
				if( m_newRewardList.Count > 0 )
				{
					GameObject rewardUnlockPopupObj = RewardUnlockPopupObj;
					rewardUnlockPopupObj.SetActive(true);
					m_rewardUnlockPopup = rewardUnlockPopupObj.GetComponent<RewardUnlockPopup>();
					// The open and close hooks are reassigned on each run: opening plays a sound
					// and fades the mask in, closing fades it out.
					m_rewardUnlockPopup.OnOpen = () =>
					{
						Singleton<SoundManager>.I.PlaySound(SoundId.ENTER_AUDIENCE, false);

						m_mask.FadeIn();
					};
					m_rewardUnlockPopup.OnClose = () =>
					{
						m_mask.FadeOut();
					};
					// The first reward is shown here; RewardUnlockTouchEventState shows the rest
					// after each close.
					m_rewardUnlockPopup.Init(m_newRewardList[0]);
					Singleton<LocalDataManager>.I.AddNewTokenExchangeList(
						m_newRewardList[0].id
						,m_newRewardList[0].id+""//dataIdはなく、masterIdとanmTypeが同一であるため
					);
					int ntecCnt = Singleton<LocalDataManager>.I.NewTokenExchangeCount();
					if (ntecCnt > 0)
					{
						m_NewTokenExchangeCountText.text = ntecCnt.ToString();
						m_ObjNewTokenExchangeCountText.SetActive(true);
					}
					else
						m_ObjNewTokenExchangeCountText.SetActive(false);
					m_newRewardList.RemoveAt(0);
					// Touches move to the reward state only after the first reward has been
					// removed from the list.
					SetNextTouchEventState(RewardUnlockTouchEventState.I);
				}
			});
		}
	}
	/// <summary>戻る</summary>
	protected override void OnEscapeKey()
	{
	}
   	//--------------------------------------------------------------------------------
	/// <summary>
	/// 所持チップ、所持トークン、アバター更新
	/// </summary>
	public override void UpdateUserStatus()
	{
		// Chip, token and avatar data come from the current server user and the app's gold value.
		userStatus.SetUser(Singleton<ServerDataManager>.I.user);
		userStatus.SetGold(CasinoApp.I.gold );
		// 表示しているUS更新時にはStartPositionにする
		if( IsOpenExchangePopup() )
		{
			// While the exchange popup is open, it is reset to its start position and its items
			// rebuilt from the new status.
			exchangePopupView.SetStartPosition();
			exchangePopupView.DestroyExchangeItemAll();
			exchangePopupView.DrawChipExtensionBreakThrough();
		}
	}

	public override UserStatusPopupView GetUserStatusPopupView()
	{
		return UserStatusPopupView;
	}

	//--------------------------------------------------------------------------------
	/// <summary>
	/// VIPルームに移動
	/// </summary>
	public void BtnMachineVip()
	{
		// With the VIP room open, the socket is closed and reconnected before switching to the VIP
		// room controller. Otherwise the guard character speaks two lines: after-rank-up lines if
		// LeagueRankupVip is cleared, the base lines the first time (marking that as seen), and
		// otherwise lines by rank group; ranks not listed keep the base lines.
		if( Singleton<TutorialManager>.I.IsTutorialVipRoomOpen())
		{
			//ルーム分裂時抜けずに切断するので、ここで切っておく
			Singleton<WebSocketManager>.I.Close();
			
			ReconnectWebSocket(null, true);
			CasinoApp.I.SwitchController(ControllerName.OnlineVipRoom, null, null, 0.6f, false, false);

		}
		else
		{
			TalkChara[] talkchara = {
				new TalkChara(CasinoAIManagerAbstract.CHARA_BALANCE_ID_POLICE, CasinoAIManagerAbstract.GetSecurityPoliceCharacterModelId()),
			};

			// バランスちゃんのセリフ
			int talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_1;
			int talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_2;

			if( Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.LeagueRankupVip) )
			{
				talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVipAfterLeagueRankup_1;
				talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVipAfterLeagueRankup_2;
			}
			else if( !Singleton<LocalDataManager>.I.IsVipTalkFirstClear() )
			{
				talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_1;
				talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_2;
				Singleton<LocalDataManager>.I.ClearVipTalkFirstClear();
			}
			else
			{
				switch (Singleton<ServerDataManager>.I.user.rank1)
				{
				case "VIP":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_VIP_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_VIP_2;
					break;
				case "S1":
				case "S2":
				case "S3":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_S_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_S_2;
					break;
				case "A1":
				case "A2":
				case "A3":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_A_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_A_2;
					break;
				case "B1":
				case "B2":
				case "B3":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_B_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_B_2;
					break;
				case "C1":
				case "C2":
				case "C3":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_C_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_C_2;
					break;
				case "D1":
				case "D2":
				case "D3":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_D_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_D_2;
					break;
				case "E1":
				case "E2":
				case "E3":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_E_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_E_2;
					break;
				case "F1":
				case "F2":
				case "F3":
				case "G":
				case "ZZZ":
					talkId_A = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_FG_1;
					talkId_B = (int)TalkCharaCsv.TalkId.PublicRoomViewVip_Rank_FG_2;
					break;
				}
			}

			// The talk list is indexed by talk id to get each line's text id.
			string text1 = Util.GetCharaTalkString(Util.GetCharaTalkList().list[talkId_A].textId);
			string text2 = Util.GetCharaTalkString(Util.GetCharaTalkList().list[talkId_B].textId);
			TalkAction[] talkAction = {
				new TalkActionFukidashi(CasinoAIManagerAbstract.CHARA_BALANCE_ID_POLICE, text1, false),
				new TalkActionFukidashi(CasinoAIManagerAbstract.CHARA_BALANCE_ID_POLICE, text2, false)
			};
			// Both lines are played in order by the same guard character.
			talkPlayer.Play(talkchara, talkAction, false, false);
		}
	}

	//--------------------------------------------------------------------------------
	/// <summary>
	/// 上位ランカー像をタップ
	/// </summary>
	public void BtnMachineStatue(int index)
	{
		// Indices at or past the list's end are ignored, which covers taps before the top-rank
		// response arrives.
		if (m_leagueTopRank.Count > index)
		{
			TapChara(m_leagueTopRank[index].m_uId);
		}
	}

	/// <summary>
	/// VIPルーム開放時の有効化処理（アップデートコール）
	/// </summary>
	public void ResetVipDisp()
	{
		// Called after each division ranking response: updates the room-change object, menu
		// position, background and guard positions from whether the VIP room is open.
		ObjChange.SetActive( Singleton<TutorialManager>.I.IsTutorialVipRoomOpen() );
		setBottomMenuPosition();
		m_casinoBgView.ResetVipDisp();
		List<Transform> securityPolicePoses = (!Singleton<TutorialManager>.I.IsTutorialVipRoomOpen())
			? m_casinoBgView.securityPolicePoses
			: m_casinoBgView.securityPolicePosesVipOpen;
		CasinoAIManager aiManager = (CasinoAIManager)m_aiManager;
		aiManager.ResetVipDisp(securityPolicePoses);
	}

	protected override void DrawGameList(OnlineGame.Type type = OnlineGame.Type.None, bool isEvent=false)
	{
		// 通常とイベント
		base.DrawGameList(type, isEvent);
		// Normal lists use the standard header and frames with the header text shown; event lists
		// use the event header and friend frames with the header text hidden.
		if(!isEvent)
			{
				m_frameHeaderRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_header1");
				m_gameFrameBaseLRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under");//blue
				m_gameFrameBaseRRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under");//blue
				m_frameHeaderText.SetActive(true);
			}
		else
			{
				m_frameHeaderRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_header_event");
				m_gameFrameBaseLRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under_friend");//gold
				m_gameFrameBaseRRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under_friend");//gold
				m_frameHeaderText.SetActive(false);
			}
	}

	/// <summary>
	/// Friend frames are used for event rates, and for the friend room only when at least one
	/// friend game exists; otherwise the standard frames.
	/// </summary>
	protected override void DrawGameRates(OnlineGame.Type type, OnlineGame.RoomLevel roomLevel, bool isEvent)
	{
		// 通常とイベント
		base.DrawGameRates(type, roomLevel, isEvent);
		//friendroomのみ特殊仕様
		if((type == OnlineGame.Type.FriendRoom && 0 < m_friendGames.Count) || isEvent)
		{
			m_rateFrameBaseLRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under_friend");//gold
			m_rateFrameBaseRRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under_friend");//gold
		}
		else
		{
			m_rateFrameBaseLRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under");//blue
			m_rateFrameBaseRRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__SpritesV42, "frame_under");//blue
		}
	}



	/// <summary>
	/// Returns the shared grand prix touch state so callers can switch to it.
	/// </summary>
	public OnlineCasinoControllerAbstract.TouchEventState GetCasinoGrandPrixViewTouchEventState()
	{
		return CasinoGrandPrixViewTouchEventState.I;
	}
}
