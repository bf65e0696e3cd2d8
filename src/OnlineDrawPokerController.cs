/*
 * Adds the draw round to the shared online poker flow. A "draw" message opens the draw phase: the
 * player's hand is shown, taps on cards mark them for change, and the Change button sends the
 * marked indexes and closes the phase. A "change" message redraws the player's hand once the
 * server has dealt the new cards. m_isDrawTime gates both kinds of tap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// オンラインドローポーカーのコントローラ
/// </summary>
public class OnlineDrawPokerController : OnlinePokerControllerAbstruct
{
	private const int BgmTypeMain = 0;
	private const int BgmTypeAllIn = 1;

	// The draw's button: the cards chosen are changed
	[SerializeField]
	private GameObject m_btnChange;
	private List<int> m_changeIndexes = new List<int>();
	private bool m_isDrawTime;

	public override void OnInit(object param)
	{
		base.OnInit(param);

		m_btnChange.SetActive(false);
	}

	public override bool OnMessage(BestHTTP.WebSocket.WebSocket web, Dictionary<string, object> json)
	{
		// The base class sees every message first; when it returns false, this class handles
		// nothing.
		if (!base.OnMessage(web, json)) { return false; }

		// A message without "msg" switches on null, which matches neither case.
		switch (json.ContainsKey("msg") ? json["msg"] as string : null)
		{
		case "draw":
			PlayScene(new SceneMessage(DrawCoroutine, json));
			break;
		case "change":
			PlayScene(new SceneMessage(ChangeCoroutine, json));
			break;
		}
		return true;
	}

	// The time to change cards: the player's are taken by taps
	private IEnumerator DrawCoroutine(Dictionary<string, object> json)
	{
		ParseTs(json);
		m_changeIndexes.Clear();
		m_isDrawTime = true;
		ShowHand(myNumber, m_pokerPlayerMap[myNumber].trumps, true);
		m_btnChange.SetActive(true);
		ShowMyTimerGauge();
		yield break;
	}

	// A seat's cards changed: the player's new hand
	private IEnumerator ChangeCoroutine(Dictionary<string, object> json)
	{
		if (Util.ParseInt(json, "num", 0) == myNumber)
		{
			ShowHand(myNumber, Trump.ParseTrumps(Util.ParseString(json, "trumps")));
		}
		yield return new WaitForSeconds(0.5f);
	}

	protected override void HandleHandButtonEvent(string btnName)
	{
		string[] args = btnName.Split('_');
		switch (args[0])
		{
		case "Trump":				// a card to change, or to keep again
			if (!m_isDrawTime) { break; }
			int index = int.Parse(args[1]);
			// Remove returns false when the index was not marked, so one tap marks a card and a
			// second tap unmarks it.
			if (!m_changeIndexes.Remove(index)) { m_changeIndexes.Add(index); }
			var view = m_trumpViewsMap[myNumber][index];
			// A marked card is raised 30 units and an unmarked one goes back to 0.
			view.transform.localPosition = new Vector3(view.transform.localPosition.x, m_changeIndexes.Contains(index) ? 30 : 0, 0);
			break;
		case "Change":
			if (!m_isDrawTime) { break; }
			// The phase is closed before the send, so a second tap on Change sends nothing.
			m_isDrawTime = false;
			m_btnChange.SetActive(false);
			ClearMyTimerGauge();
			m_changeIndexes.Sort();
			// The indexes are sorted and comma-joined, so taps on cards 3 then 0 send "0,3"; with
			// no card marked, an empty string is sent.
			Singleton<WebSocketManager>.I.Send(new object[]{"send", "change", "changeCards", string.Join(",", m_changeIndexes)});
			break;
		}
	}

	protected override string GetCasinoHelpUrl()
	{
		return "/help/drawpoker";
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
