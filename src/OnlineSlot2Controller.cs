using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// オンラインスロット2のコントローラ
/// </summary>
public class OnlineSlot2Controller : OnlineSlotControllerAbstruct
{
	/// <summary>Parent of a slot's own 3D objects, such as a 3D background.</summary>
	[SerializeField]
	protected Transform m_parent3d;

	[SerializeField]
	protected GameObject m_Background2D;

	/// <summary>A slot with a 3D background turns the 2D one off.</summary>
	protected bool m_bUseBackground2D = true;

	protected List<AssetBundleLabel> m_loadingAssetBundleLabels = new List<AssetBundleLabel>();
	protected List<AssetBundleLabel> m_loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>();

	protected string m_jackpotAssetBundleLabel;
	protected string m_jackpotChanceAssetBundleLabel;

	/************************************************************
	 * コンストラクタ
	 ************************************************************/

	protected OnlineSlot2Controller() : base()
	{
		m_urlBase = "/ajax/slot2";
		// Symbols come from the sprites asset bundle rather than from Resources.
		m_symbolImagePathBase = string.Empty;
	}

	/************************************************************
	 * オーバーライドメソッド
	 ************************************************************/

	/** ヘルプURL取得 */
	protected override string GetCasinoHelpUrl()
	{
		return "/help/slot2";
	}

	/** ローディングアセットバンドルセット */
	protected virtual void _SetLoadingAssetBundle()
	{
		m_loadingAssetBundleLabels = new List<AssetBundleLabel>()
		{
			AssetBundleLabel.Animations__Character__OnlineSlot2,
			AssetBundleLabel.Effects__Casino__OnlineSlot2__JackPot,
			AssetBundleLabel.Effects__Casino__OnlineSlot2__JackPotChance,
			AssetBundleLabel.Sprites__OnlineSlot2__BG,
			AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
		};

		m_loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>()
		{
			AssetBundleLabel.Sounds__Jingle__OnlineSlot2,
		};

		m_jackpotAssetBundleLabel = "Effects__Casino__OnlineSlot2__JackPot";
		m_jackpotChanceAssetBundleLabel = "Effects__Casino__OnlineSlot2__JackPotChance";
	}

	public override void OnInit(object param)
	{
		base.OnInit(param);

		_SetLoadingAssetBundle();
		AddLoadingAssetBundleLabels(m_loadingAssetBundleLabels);
		AddLoadingAssetBundleLabel(m_jackpotAssetBundleLabel);
		AddLoadingAssetBundleLabel(m_jackpotChanceAssetBundleLabel);
		AddLoadingSeAndJingleAssetBundleLabels(m_loadingSeAndJingleAssetBundleLabels);
		AddLoadingBgmIds(m_alterBundleBgmIds);
	}

	/** アセットバンドルロード完了通知 */
	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);

		if (m_Background2D != null)
		{
			m_Background2D.SetActive(m_bUseBackground2D);
		}
	}

	/** レートパネル: one paytable a bet */
	protected override void InitRatePanel()
	{
		base.InitRatePanel();

		for (int i = 0; i < m_betChipList.Count; i++)
		{
			m_RatePanelSprite.Add(Singleton<AssetBundleManager>.I.Get<Sprite>(m_uiSpritesAssetBundleLabel, "paytable" + (i + 1)));
		}
	}

	/// <summary>
	/// サーバーから返ってくる情報のパース　requestInfo
	/// </summary>
	/// <returns>パース可能ならtrue</returns>
	protected override bool ParseInfo(Dictionary<string, object> response)
	{
		if (!base.ParseInfo(response))
		{
			return false;
		}

		if (response.ContainsKey("betChipList"))
		{
			List<object> betChipList = response["betChipList"] as List<object>;
			m_betChipList = betChipList.ConvertAll<long>(x => Util.ConvertLong(x));
		}

		// A missing or non-positive line or bet falls back to every line and the first bet.
		int line = Util.ParseInt(response, "line", 0);
		m_LineChips = (0 < line) ? line : MaxLineCount;
		long bet = Util.ParseLong(response, "bet");
		m_BetChips = (0 < bet || m_betChipList.Count == 0) ? bet : m_betChipList[0];

		// A regular game left unfinished is shown again.
		m_Result = new SlotResult(response);
		if (m_Result.IsRegular())
		{
			_ShowRegular();
		}
		return true;
	}

	/** 抽選結果表示: a regular result opens the regular view once the reels have shown it */
	protected override float ShowResult(SlotResult result, float delay = 0f)
	{
		float duration = base.ShowResult(result, delay);
		if (result != null && result.IsRegular())
		{
			SetTimeOut(duration, _ShowRegularResult);
		}
		return duration;
	}

	/// <summary>
	/// 通常画面の出力
	/// </summary>
	protected virtual void _ShowRegular()
	{
		_ShowRegularResult();
	}

	/// <summary>
	/// 通常画面のリザルト表示
	/// </summary>
	protected virtual void _ShowRegularResult()
	{
		if (IsRegularView())
		{
			return;
		}

		Singleton<SoundManager>.I.PlayBgm(GetBgmId(BgmTypeSpin), false, 1.8f);
		ResetReelEffect();

		SlotRegularView.Show(m_BetChips, m_Result, null, delegate() {
			SlotRegularView.Hide();
			// The regular result is replaced by an empty one, so the Regular state moves on.
			m_Result = new SlotResult(0, 0);
			Singleton<SoundManager>.I.PlayBgm(GetMainBgmId(), false, 1.8f);
			ChangeState(SpinState.SpinResult);
		});
	}

	/// <summary>
	/// The tutorial's spin, started once the slot is built; the server decides its outcome.
	/// </summary>
	public void PlaySpinTutorial()
	{
		StartCoroutine(SpinTutorial());
	}

	private IEnumerator SpinTutorial()
	{
		while (m_slotLines.Count == 0 || m_SpinState != SpinState.Stop)
		{
			yield return null;
		}

		OnPreSpin(delegate {
			m_Result = null;
			Singleton<NetworkManager>.I.Post(
				string.Format("{0}/spin", m_urlBase),
				new string[] {
					"gameId",		gameId.ToString(),
					"line",			m_LineChips.ToString(),
					"bet",			m_BetChips.ToString(),
					"isTutorial",	m_isSlotTutorial.ToString() },
				null, delegate(Dictionary<string, object> response) {
					ParseSpin(response);
				}
			);
			StartCoroutine(StartReelSpin());
		});
	}
}
