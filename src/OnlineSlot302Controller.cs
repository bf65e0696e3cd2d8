/*
 * Drives the slot302 variant of the online slot. It points requests at its own URL base, loads its
 * dungeon effect, sound and BGM bundles, and adds a 3D dungeon background with pre-spin notice
 * effects. When bundles finish loading, OnLoaded builds the background, picks its normal and shake
 * cameras and creates hidden effect objects under it. StartReelSpin later waits for the server
 * result and plays the notice chosen by its preNotice value before starting the reels. A Rush
 * bonus in a spin or info response rebuilds m_Result from the same response, and an info response
 * also opens the regular view, whose close callback resets the result and moves to SpinResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// オンラインスロット302のコントローラ
/// </summary>
public class OnlineSlot302Controller : OnlineSlot2Controller
{
	/// <summary>
	/// Sound ids passed to _PlaySe for the pre-spin notices; the rolling-rock notices play a
	/// rockfall sound and SeTypeNoticeRockRoll together.
	/// </summary>
	private const int SeTypeNoticeRockfall1			= 22;	//地震(小)
	private const int SeTypeNoticeRockfall3			= 23;	//地震(大)
	private const int SeTypeNoticeRockRoll			= 24;	//岩石
	private const int SeTypeNoticeBat1				= 25;	//コウモリ(小)
	private const int SeTypeNoticeBat3				= 26;	//コウモリ(大)
	
	/// <summary>
	/// Values of the server's preNotice field as read by StartReelSpin; a number outside 0 to 6
	/// matches no case, so no notice is played and the reels start at once.
	/// </summary>
	private enum ePreNotice
	{
		NOTICE_NONE			= 0,
		NOTICE_ROCKFALL_1	= 1,
		NOTICE_ROCKFALL_3	= 2,
		NOTICE_BAT_1		= 3,
		NOTICE_BAT_3		= 4,
		NOTICE_ROLLING_1	= 5,
		NOTICE_ROLLING_3	= 6,
	}

	// Bgダンジョン
	protected GameObject m_BgDungeon;
	
	/// <summary>
	/// Effect instances created hidden in OnLoaded as children of m_BgDungeon, switched on by
	/// StartReelSpin and switched off again by timers.
	/// </summary>
	protected GameObject m_EffRockfall1;
	protected GameObject m_EffRockfall3;
	protected GameObject m_EffBat1;
	protected GameObject m_EffBat3;
	protected GameObject m_EffRockRolling;

	/// <summary>
	/// Two cameras found under the background; _ShakeCamera keeps exactly one of them active once
	/// both are set.
	/// </summary>
	protected Camera m_BgCameraNomal;
	protected Camera m_BgCameraShake;

	/************************************************************
	 * コンストラクタ
	 ************************************************************/

	protected OnlineSlot302Controller() : base()
	{
		// Base path for this slot's requests; SendRushEnd appends /rush to it, giving
		// /ajax/slot302/rush.
		m_urlBase = "/ajax/slot302";

		m_symbolOffsetY = 105f;
		m_jackpotEffectSec = 18f;

		// The background for this slot is the 3D dungeon built in OnLoaded rather than a 2D one.
		m_bUseBackground2D = false;
	}

	/************************************************************
	 * オーバーライドメソッド
	 ************************************************************/
	
	/** ヘルプURL取得 */
	protected override string GetCasinoHelpUrl()
	{
		return "/help/slot302";
	}

	/** ローディングアセットバンドルセット */
	protected override void _SetLoadingAssetBundle()
	{
		// アニメーションアセット
		m_loadingAssetBundleLabels = new List<AssetBundleLabel>()
		{
			AssetBundleLabel.Animations__Character__OnlineSlot2,

			AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon,
			AssetBundleLabel.Effects__Casino__OnlineSlot302__BigBonus,
			AssetBundleLabel.Effects__Casino__OnlineSlot302__JackPot,
			AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
		};

		// Seのみのアセット
		m_loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>()
		{
			AssetBundleLabel.Sounds__Se__OnlineSlot302,
			AssetBundleLabel.Sounds__Jingle__OnlineSlot302,
		};

		m_jackpotAssetBundleLabel = "Effects__Casino__OnlineSlot302__JackPot";
		m_jackpotChanceAssetBundleLabel = "Effects__Casino__OnlineSlot302__JackPotChance";

		// Cleared before adding, so a repeated call doesn't append the same BGM ids a second time.
		m_alterBundleBgmIds.Clear();
		m_alterBundleBgmIds.Add(BgmId.M27);
		m_alterBundleBgmIds.Add(BgmId.M29);
		m_alterBundleBgmIds.Add(BgmId.M28);
		m_alterBundleBgmIds.Add(BgmId.M90);
		m_alterBundleBgmIds.Add(BgmId.M10);
		m_alterBundleBgmIds.Add(BgmId.M91);

		// Rebuilt from empty on each call; id 140 is added twice, so the list ends with 27 entries
		// in the order written here.
		m_slotSeIds.Clear();
		m_slotSeIds.Add(1033);
		m_slotSeIds.Add(1034);
		m_slotSeIds.Add(1035);
		m_slotSeIds.Add(1036);
		m_slotSeIds.Add(1037);
		m_slotSeIds.Add(144);
		m_slotSeIds.Add(320);
		m_slotSeIds.Add(136);
		
		m_slotSeIds.Add(134);
		m_slotSeIds.Add(135);
		m_slotSeIds.Add(143);
		m_slotSeIds.Add(137);
		m_slotSeIds.Add(138);
		m_slotSeIds.Add(139);
		m_slotSeIds.Add(142);
		
		m_slotSeIds.Add(140);
		m_slotSeIds.Add(140);
		
		m_slotSeIds.Add(141);
		m_slotSeIds.Add(331);
		m_slotSeIds.Add(332);
		m_slotSeIds.Add(333);
		m_slotSeIds.Add(145);
		m_slotSeIds.Add(155);
		m_slotSeIds.Add(156);
		m_slotSeIds.Add(157);
		m_slotSeIds.Add(159);
		m_slotSeIds.Add(160);
		
	}

	/// <summary>
	/// サーバーから返ってくる情報のパース　requestSpin
	/// </summary>
	/// <param name="response">サーバーからのレスポンス</param>
	/// <returns>パース可能ならtrue</returns>
	protected override bool ParseSpin(Dictionary<string, object> response)
	{
		if(base.ParseSpin(response) == false) {
			return false;
		}

		// The base parse has already filled m_Result, so its bonus decides whether the result has
		// to be rebuilt for Rush.
		SlotResult.BonusType bonusType = m_Result.Bonus;

		switch(bonusType){
			case SlotResult.BonusType.Rush:
				// For Rush the whole response is parsed again into a fresh SlotResult, replacing
				// what the base stored.
				m_Result = new SlotResult(response);
				break;
		}

		return true;
	}

	/// <summary>
	/// サーバーから返ってくる情報のパース　requestInfo
	/// </summary>
	/// <param name="response">サーバーからのレスポンス</param>
	/// <returns>パース可能ならtrue</returns>
	protected override bool ParseInfo(Dictionary<string,object> response)
	{
		if(base.ParseInfo(response) == false) {
			return false;
		}
		
		SlotResult.BonusType bonusType = m_Result.Bonus;
		
		switch(bonusType){
		case SlotResult.BonusType.Rush:
			m_Result = new SlotResult(response);
			// Marked to skip the next attraction, then the regular view is opened straight away,
			// so a Rush found at info load is shown immediately.
			m_Result.bSkipMoji = true;
			_ShowRegularResult();
			break;
		}
		return true;
	}

	/** アセットバンドルロード完了通知 */
	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);

		// 背景生成
		GameObject bgObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon, "bg_dungeon");
		m_BgDungeon = Util.GetInstantiateGameObject(bgObj);
		Util.RefreshShader(m_BgDungeon);
		m_BgDungeon.transform.SetParent(m_parent3d);
		// Placed 10000 units along x, away from the origin of m_parent3d.
		m_BgDungeon.transform.localPosition = new Vector3(10000f, 0f, 0f);

		// 二つあるカメラのうちから通常・シェイク用を取得、覚えておく
		Camera[] cameras = m_BgDungeon.GetComponentsInChildren<Camera>(true);
		// Inactive cameras are included; any camera whose name contains shake becomes the shake
		// camera and every other one the normal camera, with the last match winning if there are
		// several.
		foreach(Camera camera in cameras)
		{
			if(camera.name.Contains("shake"))
			{
				m_BgCameraShake = camera;
			}
			else
			{
				m_BgCameraNomal = camera;
			}
		}

		// エフェクト系もオブジェクトに含まれているのでとってくる
		bgObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon, "eff_rockfall1");
		// Each effect is instantiated under the background so it moves with it, then hidden until
		// a notice turns it on.
		Util.InstantiateGameObject(ref m_EffRockfall1, bgObj, m_BgDungeon.transform);
		m_EffRockfall1.SetActive(false);
		
		bgObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon, "eff_rockfall3");
		Util.InstantiateGameObject(ref m_EffRockfall3, bgObj, m_BgDungeon.transform);
		m_EffRockfall3.SetActive(false);
		
		bgObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon, "eff_bat1");
		Util.InstantiateGameObject(ref m_EffBat1, bgObj, m_BgDungeon.transform);
		m_EffBat1.SetActive(false);
		
		bgObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon, "eff_bat3");
		Util.InstantiateGameObject(ref m_EffBat3, bgObj, m_BgDungeon.transform);
		m_EffBat3.SetActive(false);
		
		bgObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__OnlineSlot302__Dungeon, "eff_rockrolling");
		Util.InstantiateGameObject(ref m_EffRockRolling, bgObj, m_BgDungeon.transform);
		m_EffRockRolling.SetActive(false);
	}

	/** マウスボタン */
	protected override void OnMouseButtonDown ()
	{
		// In the regular view the click is only raycast against the overlay camera and then the
		// regular view's camera; the base handler is not called here, whether or not a button was
		// hit.
		if( IsRegularView() )
		{
			// 全画面分カバーするカメラ
			Button button = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2dNGUI_Overwrap);
			if( button != null )
			{
				// ボタン処理だったためリターン
			}
			else if(Singleton<ButtonManager>.I.Raycast(Input.mousePosition, SlotRegularView.GetCamera()))
			{
				// 3Dボタンだったらここで終了
			}
		}
		else
		{
			base.OnMouseButtonDown();
		}
	}
	
	/** リールスピンスタート演出 */
	protected override IEnumerator StartReelSpin()
	{
		// Both sounds start before the wait below, so they play even while the server result is
		// still pending.
		_PlaySe(8);

		_PlaySe(7);
		// Polls once per frame until a result has been assigned, because both the notice and the
		// reel start depend on it.
		while(m_Result == null){
			yield return null;
		}

		// Each notice shakes the camera, plays its sound and shows its effect; a timer hides the
		// effect after 2 or 3 seconds, while the shake stops after the 1 second wait, so the
		// effect outlives the shake.
		switch((ePreNotice)m_Result.PreNoticeInt){
			case ePreNotice.NOTICE_NONE:
			break;

			case ePreNotice.NOTICE_ROCKFALL_1:
			{
				_ShakeCamera(true);
				_PlaySe(SeTypeNoticeRockfall1);
				m_EffRockfall1.SetActive(true);
				SetTimeOut(2f, delegate(){
					m_EffRockfall1.SetActive(false);
				});


				yield return new WaitForSeconds(1f);
				_ShakeCamera(false);
			}
			break;

			case ePreNotice.NOTICE_ROCKFALL_3:
			{
				_ShakeCamera(true);
				_PlaySe(SeTypeNoticeRockfall3);
				m_EffRockfall3.SetActive(true);
				SetTimeOut(2f, delegate(){
					m_EffRockfall3.SetActive(false);
				});

				yield return new WaitForSeconds(1f);
                _ShakeCamera(false);
			}
			break;

			case ePreNotice.NOTICE_BAT_1:
			{
				_ShakeCamera(true);
				_PlaySe(SeTypeNoticeBat1);
				m_EffBat1.SetActive(true);
				SetTimeOut(3f, delegate(){
					m_EffBat1.SetActive(false);
				});

				yield return new WaitForSeconds(1f);
                _ShakeCamera(false);
			}
			break;

			case ePreNotice.NOTICE_BAT_3:
			{
				_ShakeCamera(true);
				_PlaySe(SeTypeNoticeBat3);
				m_EffBat3.SetActive(true);
				SetTimeOut(3f, delegate(){
					m_EffBat3.SetActive(false);
				});

				yield return new WaitForSeconds(1f);
                _ShakeCamera(false);
			}
			break;

			case ePreNotice.NOTICE_ROLLING_1:
			{
				_ShakeCamera(true);
				_PlaySe(SeTypeNoticeRockfall1);
				m_EffRockfall1.SetActive(true);
				SetTimeOut(2f,delegate(){
					m_EffRockfall1.SetActive(false);
				});
				// The rolling rock runs alongside the rockfall effect; its timer hides it at 4
				// seconds, which is 0.6 seconds after the 3.4 second wait ends and the reels
				// begin.
				_PlaySe(SeTypeNoticeRockRoll);
				m_EffRockRolling.SetActive(true);
				SetTimeOut(4f,delegate(){
					m_EffRockRolling.SetActive(false);
				});

				yield return new WaitForSeconds(3.4f);
                _ShakeCamera(false);
			}
			break;

			case ePreNotice.NOTICE_ROLLING_3:
			{
				_ShakeCamera(true);
				_PlaySe(SeTypeNoticeRockfall3);
				m_EffRockfall3.SetActive(true);
				SetTimeOut(2f,delegate(){
					m_EffRockfall3.SetActive(false);
				});
				_PlaySe(SeTypeNoticeRockRoll);
				m_EffRockRolling.SetActive(true);
				SetTimeOut(4f,delegate(){
					m_EffRockRolling.SetActive(false);
				});

				yield return new WaitForSeconds(3.4f);
                _ShakeCamera(false);
			}
			break;
		}

		// 各リールから一定の感覚を開けて開始する
		foreach(ReelAbstract slotReel in m_SlotReels)
		{
			slotReel.SpinStart(ReelAbstract.Spin.Normal, ReelAbstract.Speed.Normal);
			yield return new WaitForSeconds(0.1f);
		}

		OnSpinResponse();
	}

	/// <summary>
	/// スピンした結果が来た！
	/// </summary>
	protected override void OnSpinResponse()
	{
		base.OnSpinResponse();

		// Adds nothing, so the next state time stays as the base set it.
		float extraDelay = 0f;
		m_NextStateTime += extraDelay;
	}

	// カメラのシェイク
	protected void _ShakeCamera(bool bShake)
	{
		// Does nothing until OnLoaded has found both cameras.
		if(m_BgCameraNomal != null && m_BgCameraShake != null)
		{
			m_BgCameraNomal.gameObject.SetActive(!bShake);
			m_BgCameraShake.gameObject.SetActive(bShake);
		}
	}

	/// <summary>
	/// 通常画面の出力
	/// </summary>
	protected override void _ShowRegular()
	{
	}

	/// <summary>
	/// 通常画面のリザルト表示
	/// </summary>
	protected override void _ShowRegularResult()
	{
		// Returns when a regular view already exists, so a second call can't open another one.
		if(m_SlotRegularView != null){
			return;
		}

		_PlaySe(0);

		// 通常演出専用BGM
		Singleton<SoundManager>.I.PlayBgm(GetBgmId(2), false, 1.8f);
		
		// リール演出を一旦落ち着かせる
		ResetReelEffect();
		
		// 通常画面の出力
		SlotRegularView.Show(m_BetChips, m_Result, null, delegate() {
			// On close the result is replaced with an empty one whose bonus is None, the follow-up
			// BGM starts and the state moves to SpinResult; the view object is destroyed one frame
			// later.
			SlotRegularView.Hide();
			m_Result = new SlotResult(0, 0);

			// 通常演出専用BGM
			Singleton<SoundManager>.I.PlayBgm(GetBgmId(3), false, 1.8f);

			ChangeState(SpinState.SpinResult);
			Destroy(m_SlotRegularView.gameObject, Util.OneFrameTime);
		});
	}

	/** ラッシュ終了通知 */
	public void SendRushEnd(int iSumTap)
	{
		// Sends the summed tap count as tp; the callback needs the current regular view to be a
		// SlotRushView, shows the response there and adds the chips it returns to the total win.
		Singleton<NetworkManager>.I.Post(string.Format("{0}/rush", m_urlBase), new string[]{ "tp", iSumTap.ToString() }, null, delegate(Dictionary<string, object> response)
		{
			SlotRushView rushView = (SlotRushView)SlotRegularView;
			long jackpotChip = rushView.ShowResult(response);

			m_TotalWinChip += jackpotChip;
		}, null, NetworkManager.RequestOptions.NONE, 1f);
	}
	
	/** 破棄通知 */
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Each object is destroyed only if it still exists, and its field is cleared either way;
		// the cameras live under the background, so only their references are dropped.
		if(m_BgDungeon != null)
		{
			GameObject.Destroy(m_BgDungeon);
		}
		m_BgDungeon = null;

		if(m_EffRockfall1 != null)
		{
			GameObject.Destroy(m_EffRockfall1);
		}
		m_EffRockfall1 = null;
		
		if(m_EffRockfall3 != null)
		{
			GameObject.Destroy(m_EffRockfall3);
		}
		m_EffRockfall3 = null;
		
		if(m_EffBat1 != null)
		{
			GameObject.Destroy(m_EffBat1);
		}
		m_EffBat1 = null;
		
		if(m_EffBat3 != null)
		{
			GameObject.Destroy(m_EffBat3);
		}
		m_EffBat3 = null;
		
		if(m_EffRockRolling != null)
		{
			GameObject.Destroy(m_EffRockRolling);
		}
		m_EffRockRolling = null;

		m_BgCameraNomal = null;
		m_BgCameraShake = null;
	}
}
