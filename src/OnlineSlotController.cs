/*
 * Controls the basic online slot. It sets its URL base and symbol offset, turns on auto-stop, and
 * adds one paytable sprite per bet to the rate panel; the other overrides pass straight to the
 * base, and player list, join and leave events are ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;

/// <summary>
/// オンラインスロットのコントローラ
/// </summary>
public class OnlineSlotController : OnlineSlotControllerAbstruct
{
	/************************************************************
	 * コンストラクタ
	 ************************************************************/

	private OnlineSlotController() : base()
	{
		m_urlBase = "/ajax/slot";

		m_symbolOffsetY = 116f;
		m_isAutoStop = true;
	}

	/************************************************************
	 * オーバーライドメソッド
	 ************************************************************/

	/** ヘルプURL取得 */
	protected override string GetCasinoHelpUrl()
	{
		return "/help/slot";
	}

	/** レートパネル: one paytable a bet */
	protected override void InitRatePanel()
	{
		base.InitRatePanel();

		// Sprite names count from 1, so a list of three bets loads paytable1 to paytable3 in bet
		// order.
		for (int i = 0; i < m_betChipList.Count; i++)
		{
			m_RatePanelSprite.Add(Singleton<AssetBundleManager>.I.Get<Sprite>(m_uiSpritesAssetBundleLabel, "paytable" + (i + 1)));
		}
	}

	/** 初期化 */
	public override void OnInit(object param)
	{
		base.OnInit(param);
	}

	/** 抽選結果表示 */
	protected override float ShowResult(SlotResult result, float delay = 0f)
	{
		return base.ShowResult(result, delay);
	}
	
	/** webscoketメッセージ通知 */
	public override bool OnMessage(WebSocket web, Dictionary<string, object> json)
	{
		return base.OnMessage(web, json);
	}
	
	/** webscoketClose通知 */
	public override void OnClosed(WebSocket web, UInt16 code, string msg)
	{
		base.OnClosed(web, code, msg);
	}

	/** プレイヤー受信処理 */
	public override void OnPlayers()
	{}

	/** プレイヤーIN処理 */
	public override void OnInPlayer(OnlinePlayer player)
	{}
	
	/** プレイヤーOUT処理 */
	public override void OnOutPlayer(OnlinePlayer player)
	{}
}
