using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// オンラインテキサスホールデムのコントローラ
/// </summary>
public class OnlineTexasHoldEmController : OnlinePokerControllerAbstruct
{
	private const int BgmTypeMain = 0;
	private const int BgmTypeAllIn = 1;

	// The place of the cards on the table, shared by every hand
	[SerializeField]
	private Transform m_transBoard;

	private OnlineTexasHoldEmController() : base()
	{
		// The base class defaults to the draw poker backgrounds.
		m_bgAssetBundleLabelDefault = AssetBundleLabel.Sprites__OnlineTexasHoldEmV41__Bg;
		m_bgAssetBundleNameDefault = "BG_texasholdem";
		m_bgAssetBundleLabelFriend = AssetBundleLabel.Sprites__OnlineTexasHoldEmV41__Friend;
		m_bgAssetBundleNameFriend = "BG_texasholdem_friend";
	}

	public override bool OnMessage(BestHTTP.WebSocket.WebSocket web, Dictionary<string, object> json)
	{
		if (!base.OnMessage(web, json)) { return false; }

		if (json.ContainsKey("msg") && json["msg"] as string == "board")
		{
			PlayScene(new SceneMessage(BoardCoroutine, json));
		}
		return true;
	}

	// The flop, the turn and the river: the cards on the table
	private IEnumerator BoardCoroutine(Dictionary<string, object> json)
	{
		ShowTrumps(0, m_transBoard, Trump.ParseTrumps(Util.ParseString(json, "trumps")));
		yield return new WaitForSeconds(1);
	}

	protected override string GetCasinoHelpUrl()
	{
		return "/help/texasholdem";
	}

	protected override BgmId GetMainBgmId()
	{
		return GetBgmId(BgmTypeMain);
	}

	protected override BgmId GetAllInBgmId()
	{
		return GetBgmId(BgmTypeAllIn);
	}
}
