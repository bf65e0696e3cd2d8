/*
 * Runs the client side of an online Daifugo table. OnMessage reads server JSON, updates shared
 * fields such as m_state, m_activeNum, m_lastFieldTrumps and the lock settings, and wraps each
 * visible change in a Scene. PlayScene queues the scenes and plays them one at a time. Each scene
 * shown here calls EndScene, which starts the next queued scene or, when the queue is empty, lets
 * ShowUI draw the turn UI. Touch handling selects hand cards by their index in m_myTrumpViews, and
 * GetSelectableMyTrumpMap masks the cards that cannot join the selection. CommitTrumps, SendPass
 * and SendSkip send commands back through WebSocketManager.
 */
using UnityEngine;
using BestHTTP.WebSocket;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class OnlineDaifugoController : OnlineGameControllerAbstruct {

	/// <summary>
	/// Sentinel values for m_lockNumber that GetSelectableMyTrumpMap checks before treating the
	/// value as a card number. 100 leaves only jokers playable, and 101 leaves only the spade 3
	/// playable against a single card.
	/// </summary>
	private const int LOCK_JOKER_ONLY = 100;
	private const int LOCK_SPADE_3_ONLY = 101;

	/// <summary>
	/// Finds the seat view whose other player has this user id. FirstOrDefault yields null when no
	/// seat matches, so chip syncs for users who are not at the table are ignored.
	/// </summary>
	public override void OnSyncChip(int userId, long chip) {
		DaifugoPlayerView otherPlayer = m_playerViewMap.Values.Where (x => x.otherPlayer.OnlinePlayer.UserId == userId).FirstOrDefault ();
		if (otherPlayer != null) {
			otherPlayer.otherPlayer.SetChip (chip);
		}
	}

	/// <summary>
	/// Builds the seat-to-view map on first use. Seats 1 to 5 other than the player's own seat are
	/// mapped onto m_playerViews through GetPlayerIndex. For example, with myNumber 3, seat 4 gets
	/// view 0, seat 5 view 1, seat 1 view 2 and seat 2 view 3. Asking for the player's own seat, or
	/// for any number outside 1 to 5, hits the dictionary indexer and throws KeyNotFoundException.
	/// </summary>
	private DaifugoPlayerView GetPlayerView(int number) {
		if (m_playerViewMap == null) {
			m_playerViewMap = new Dictionary<int, DaifugoPlayerView> ();
			for (var i = 1; i <= 5; i++) {
				if (i == myNumber) {
					continue;
				}
				var playerIndex = GetPlayerIndex (i);
				var view = this.m_playerViews [playerIndex];
				// HandleTouchEvent splits this button name on '_' and parses the seat number from
				// the second part.
				view.SetBtnName ("BtnPlayer_" + i);
				m_playerViewMap [i] = view;
			}
		}
		return m_playerViewMap [number];
	}

	public long myChip {
		get {
			OnlinePlayer player = GetPlayer (myNumber);
			return player.Chip;
		}
	}

	/// <summary>
	/// Seconds left on the current turn timer, measured against the absolute end time that ParseTs
	/// stores. It uses realtimeSinceStartup, so time scaling does not affect it, and it clamps at
	/// zero once the end time has passed. For example, an end time of 105 read at 100 gives 5, and
	/// read at 110 gives 0.
	/// </summary>
	private float remainingTime {
		get {
			float now = Time.realtimeSinceStartup;
			if (now > m_remainingEndTime) {
				return 0f;
			}
			return m_remainingEndTime - now;
		}
	}

	/// <summary>
	/// Lets the base controller handle the message first, and stops here when the base rejects it.
	/// Messages without a "msg" key still count as handled. Most cases only parse fields and queue
	/// scenes; the drawing happens later, when the scenes play.
	/// </summary>
	public override bool OnMessage(WebSocket web, Dictionary<string, object> json) {
		if (!base.OnMessage(web, json)) {
			return false;
		}
		if (!json.ContainsKey("msg")) {
			return true;
		}
		object obj = null;
		string msg = json["msg"] as String;
		switch (msg) {
		// Full snapshot sent on joining. Rules, state, timer and active seat are parsed before
		// SceneIn is queued, so the scene and the following ShowUI see current values. When the
		// round is already under way, the watching banner is shown and the active player's known
		// hand is displayed.
		case "in":
			ParseRules (json);
			ParseState (json);
			ParseTs (json);
			ParseActNum (json);
			DrawStateView (m_state);
			PlayScene (new SceneIn (json));
			switch (m_state) {
			case State.ChangeTrumps:
			case State.Playing:
				m_transWatchingState.gameObject.SetActive (true);
				DeactivateShoutButton (true);
				ShowWatchOtherTrumps (m_activeNum, false);
				break;
			}
			ShowUI ();
			break;
		case "entry":
			ParseState (json);
			PlayScene (new SceneEntry (json));
			break;
		case "start":
			// Records the running game locally before the start scene deals the cards.
			LocalDataManager.I.SetOnlineGameState (this.gameId, this.m_onlineGameType, this.m_roomLevel);
			PlayScene (new SceneStart (json));
			break;
		case "changeTrump":
			PlayScene (new SceneChangeTrump (json));
			break;
		case "changeTrumpOther":
			PlayScene (new SceneChangeTrumpOther (json));
			break;
		case "changeTrumpWatching":
			ParseChangeTrumpWatching (json);
			break;
		case "play":
			// Clears the pending-commit flag and the active seat. ShowUI then offers no turn UI
			// until a nextActNum message names the next player. ScenePlay is queued first, so any
			// rank scenes queued after it play once the cards have landed.
			m_isCommitingTrumps = false;
			m_activeNum = 0;
			PlayScene (new ScenePlay (json));
			// Set when the player's own seat finishes through a win or through the miyakoOchi
			// case. After the rank scenes, the player then starts watching another player's hand.
			bool showRankColony = false;
			if (json.TryGetValue ("winNum", out obj)) {
				int winNumber = Util.ConvertInt (obj);
				DaifugoRank winRank = (DaifugoRank)Util.ParseInt (json, "winRank", 0);
				int winOrder = Util.ParseInt (json, "winOrder", 0);
				PlayScene (new SceneShowRank (winNumber, winRank, winOrder));
				if (winNumber == myNumber) {
					showRankColony = true;
				}
			}
			// The order of the queued scenes matters: the effect plays, then the rank, then the
			// player's own hand is cleared away if it was their seat.
			if (json.TryGetValue ("miyakoOchiNumber", out obj)) {
				int miyakoOchiNumber = Util.ConvertInt (obj);
				DaifugoRank miyakoOchiRank = (DaifugoRank)Util.ParseInt (json, "miyakoOchiRank", 0);
				int miyakoOchiOrder = Util.ParseInt (json, "miyakoOchiOrder", 0);
				PlayScene (new SceneMiyakoOchi (miyakoOchiNumber));
				PlayScene (new SceneShowRank (miyakoOchiNumber, miyakoOchiRank, miyakoOchiOrder));
				if (miyakoOchiNumber == myNumber) {
					PlayScene (new SceneResetMyTrumps ());
				}
				if (miyakoOchiNumber == myNumber) {
					showRankColony = true;
				}
			}
			if (showRankColony) {
				PlayScene (new SceneShowWatchOtherTrumps ());
			}
			break;
		case "playErr":
			m_isCommitingTrumps = false;
			PlayScene (new ScenePlayErr (json));
			break;
		case "pass":
			m_activeNum = 0;
			PlayScene (new ScenePass (json));
			break;
		// ParseState returns the new state, which SceneNextState uses to pick its transition
		// effect. ParseTs restarts the turn timer for that state.
		case "nextState":
			State state = ParseState (json);
			ParseTs (json);
			PlayScene (new SceneNextState (state));
			break;
		// This case updates the turn without queuing a scene and calls ShowUI directly. If a scene
		// is still playing, ShowUI returns at once; m_updateUI, set by ParseActNum, keeps the
		// redraw pending until EndScene calls ShowUI again.
		case "nextActNum":
			m_isCommitingTrumps = false;
			ParseActNum (json);
			ParseTs (json);
			if (json.TryGetValue ("reverse", out obj)) {
				this.m_isStrongReverse = Util.ConvertBoolean (obj);
			}
			if (json.TryGetValue ("lockNum", out obj)) {
				this.m_lockNumber = Util.ConvertInt (obj);
			}
			ShowUI ();
			break;
		case "resetField":
			ParseActNum (json);
			ParseTs (json);
			// Unlike nextActNum, this case sets the reverse flag on every field reset and does not
			// check whether the key is present.
			this.m_isStrongReverse = Util.ParseBoolean (json, "reverse");
			PlayScene (new SceneResetField (json));
			break;
		// SceneHideUIAll is queued first so the play UI closes before the result sequence. The
		// winnings are added to m_TotalWinChip only when the player's own seat is the winner.
		case "result":
			ParseState (json);
			PlayScene (new SceneHideUIAll ());
			int lastNumber = Util.ParseInt (json, "lastNum", 0);
			if (lastNumber != 0) {
				DaifugoRank lastRank = (DaifugoRank)Util.ParseInt (json, "lastRank", 0);
				int lastOrder = Util.ParseInt (json, "lastOrder", 0);
				PlayScene (new SceneShowRank (lastNumber, lastRank, lastOrder));
			}
			Dictionary<string, object> results = Util.ParseDictionary (json, "results");
			if (results.TryGetValue ("winNumber", out obj)) {
				int winNumber = Util.ConvertInt (obj);
				if (winNumber == myNumber) {
					long winChip = Util.ParseLong (results, "winChip");
					m_TotalWinChip += winChip;
				}
			}
			// The server's skip id is passed through to SceneResult, which sends it back when the
			// result sequence has finished.
			int skipId = Util.ParseInt (json, "skipId", 0);
			PlayScene (new SceneResult (json, skipId));
			break;
		case "watch":
			ParseWatchingTrumps (json);
			break;
		}
		return true;
	}

	/// <summary>
	/// A missing "state" key returns Idle and leaves m_state unchanged. Only a real change clears
	/// the active seat and sets m_updateUI, so repeated messages with the same state do not trigger
	/// a second redraw.
	/// </summary>
	private State ParseState(Dictionary<string, object> json) {
		object obj = null;
		if (!json.TryGetValue ("state", out obj)) {
			return State.Idle;
		}
		State state = (State)Util.ConvertInt (obj);
		if (state == this.m_state) {
			return state;
		}
		this.m_state = state;
		this.m_activeNum = 0;
		this.m_updateUI = true;
		return state;
	}

	/// <summary>
	/// Changes the sprite only when the inspector-built map has one for the state; other states
	/// keep the previous sprite.
	/// </summary>
	private void DrawStateView(State state) {
		if (m_stateSrptieMap.ContainsKey (state)) {
			m_stateView.sprite2D = m_stateSrptieMap [state];
		}
		switch (state) {
		case State.ChangeTrumps:
			m_stateView.gameObject.SetActive (false);
			break;
		default:
			m_stateView.gameObject.SetActive (false);
			break;
		}
	}

	/// <summary>
	/// "ts" is the number of seconds remaining, counted from now. It is turned into an absolute end
	/// time: for example, ts 20 received at realtime 300 gives an end time of 320, which
	/// remainingTime and the time gauges read.
	/// </summary>
	private void ParseTs(Dictionary<string, object> json) {
		object obj = null;
		if (!json.TryGetValue ("ts", out obj)) {
			return;
		}
		int ts = Util.ConvertInt (obj);
		this.m_remainingEndTime = Time.realtimeSinceStartup + ts;
	}

	/// <summary>
	/// Sets the active seat and marks the UI for one redraw. When the key is missing, both stay
	/// unchanged.
	/// </summary>
	private void ParseActNum(Dictionary<string, object> json) {
		object obj = null;
		if (!json.TryGetValue ("actNum", out obj)) {
			return;
		}
		m_activeNum = Util.ConvertInt (obj);
		m_updateUI = true;
	}

	/// <summary>
	/// Replaces the rule list entirely. When "rules" is missing, the previous list is kept.
	/// </summary>
	private void ParseRules(Dictionary<string, object> json) {
		object obj = null;
		if (!json.TryGetValue ("rules", out obj)) {
			return;
		}
		var listInt = Util.ConvertListInt (obj);
		m_rules = new List<DaifugoRule> ();
		foreach (int iRule in listInt) {
			m_rules.Add ((DaifugoRule)iRule);
		}
	}

	/// <summary>
	/// The keys are seat numbers written as strings, so int.Parse throws on anything that is not
	/// numeric. The player's own rank goes through SetMyRank, which also changes the tablecloth and
	/// the music. Other seats get the rank only when they have a view, and seats without one are
	/// still recorded in m_numberAndRankMap.
	/// </summary>
	private void ParseRanks(Dictionary<string, object> json, string paramName = "ranks") {
		object obj = null;
		if (!json.TryGetValue (paramName, out obj)) {
			return;
		}
		Dictionary<string, object> dicRank = obj as Dictionary<string, object>;
		m_numberAndRankMap = new Dictionary<int, DaifugoRank> ();
		foreach (string numberKey in dicRank.Keys) {
			int number = int.Parse (numberKey);
			DaifugoRank rank = (DaifugoRank)Util.ConvertInt (dicRank [numberKey]);
			m_numberAndRankMap.Add (number, rank);
			if (number == myNumber) {
				SetMyRank (rank);
			} else if (m_playerViewMap.ContainsKey (number)) {
				DaifugoPlayerView playerView = m_playerViewMap [number];
				playerView.SetRank (rank);
				playerView.ShowInfo ();
			}
		}
	}

	/// <summary>
	/// Removes one matching copy per removed card, then appends the added cards and re-sorts them
	/// into hand order.
	/// </summary>
	private void ChangeWatchingTrumps(List<Trump> trumps, List<Trump> removeTrumps, List<Trump> addTrumps) {
		foreach (Trump removeTrump in removeTrumps) {
			foreach (Trump trump in trumps) {
				if (!trump.Equals (removeTrump)) {
					continue;
				}
				// The inner loop breaks right after Remove, so the enumerator of the changed list
				// is never advanced again.
				trumps.Remove (trump);
				break;
			}
		}
		trumps.AddRange (addTrumps);
		OnlineDaifugoController.SortTrumps (trumps);
	}

	/// <summary>
	/// Each change is an exchange between two seats. The giver loses fromTrumps and gains toTrumps,
	/// and the receiver loses toTrumps and gains fromTrumps. Seats without a known hand are
	/// skipped. The hand being watched is then redrawn with force, so it updates even though the
	/// seat did not change.
	/// </summary>
	private void ParseChangeTrumpWatching(Dictionary<string, object> json) {
		List<Dictionary<string, object>> listDic = Util.ParseListDictionary (json, "changes");
		foreach (Dictionary<string, object> dic in listDic) {
			int fromNum = Util.ParseInt (dic, "fromNum", 0);
			int toNum = Util.ParseInt (dic, "toNum", 0);
			List<Trump> fromTrumps = Trump.ParseTrumps (dic ["fromTrumps"] as string);
			List<Trump> toTrumps = Trump.ParseTrumps (dic ["toTrumps"] as string);
			List<Trump> watchingTrumps = null;
			if (m_watchingTrumpsMap.TryGetValue (fromNum, out watchingTrumps)) {
				ChangeWatchingTrumps (watchingTrumps, fromTrumps, toTrumps);
			}
			if (this.m_watchingTrumpsMap.TryGetValue(toNum, out watchingTrumps)) {
				ChangeWatchingTrumps (watchingTrumps, toTrumps, fromTrumps);
			}
		}
		if (this.m_watchingPlayerNum > 0) {
			ShowWatchOtherTrumps (this.m_watchingPlayerNum, true);
		}
	}

	/// <summary>
	/// Returns false, and sends nothing, while a commit is already waiting for the server, when the
	/// selection size is not valid, or when the state does not allow sending. During ChangeTrumps
	/// at least one card must be selected. During Playing it must be the player's own turn.
	/// </summary>
	private bool CommitTrumps() {
		if (m_isCommitingTrumps) {
			return false;
		}
		if (!IsValidSelectedMyTrumpCount ()) {
			return false;
		}
		string command = null;
		switch (m_state) {
		case State.ChangeTrumps:
			if (m_selectedMyTrumpIndexes.Count <= 0) {
				return false;
			}
			command = "changeTrumps";
			HidePlayUI ();
			HideMessage ();
			ClearMyTimerGauge ();
			break;
		case State.Playing:
			if (myNumber != m_activeNum) {
				return false;
			}
			command = "play";
			break;
		default:
			return false;
		}
		m_commitTrumps.Clear ();
		m_commitTrumpViews.Clear ();
		// Sorting the indexes keeps m_commitTrumps and m_commitTrumpViews in hand order, which
		// ScenePlay relies on when it matches the server's reply.
		m_selectedMyTrumpIndexes.Sort ();
		foreach (int index in m_selectedMyTrumpIndexes) {
			m_commitTrumps.Add (m_myTrumpViews [index].Trump);
			m_commitTrumpViews.Add (m_myTrumpViews [index]);
		}
		ClearMyTimerGauge ();
		ClearMyTrumpMask ();
		// Sent as a flat array: "send", the command, then "trumps" followed by the stringified
		// cards. The flag set below blocks Play, Pass and Back until a play, playErr or nextActNum
		// message, or a UI redraw, clears it.
		WebSocketManager.I.Send (new object[]{ "send", command, "trumps", Trump.StringfyTrumps (m_commitTrumps) });
		m_isCommitingTrumps = true;
		return true;
	}

	private void SendPass() {
		WebSocketManager.I.Send (new object[]{ "send", "pass" });
	}

	private void SendSkip(int skipId) {
		WebSocketManager.I.Send (new object[]{ "send", "skip", "skipId", skipId });
	}

	/// <summary>
	/// Stores the rank first, because PlayNormalBgm, called at the end, chooses the music from
	/// m_myRank. Ranks not listed in the switch leave both sprites as they were but still show the
	/// badge.
	/// </summary>
	private void SetMyRank(DaifugoRank rank) {
		m_myRank = rank;
		switch (rank) {
		case DaifugoRank.Daifugo:
			m_bgPartSpriteRenderer.sprite = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__Bg, "daifugo_tablecloth5");
			m_myRankSprite.sprite2D = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__UI, "millionaire_own");
			break;
		case DaifugoRank.Fugo:
			m_bgPartSpriteRenderer.sprite = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__Bg, "daifugo_tablecloth4");
			m_myRankSprite.sprite2D = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__UI, "rich_man_own");
			break;
		case DaifugoRank.Heimin:
			m_bgPartSpriteRenderer.sprite = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__Bg, "daifugo_tablecloth3");
			m_myRankSprite.sprite2D = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__UI, "commoner_own");
			break;
		case DaifugoRank.Hinmin:
			m_bgPartSpriteRenderer.sprite = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__Bg, "daifugo_tablecloth2");
			m_myRankSprite.sprite2D = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__UI, "poor_man_own");
			break;
		case DaifugoRank.Daihinmin:
			m_bgPartSpriteRenderer.sprite = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__Bg, "daifugo_tablecloth1");
			m_myRankSprite.sprite2D = AssetBundleManager.I.Get<UnityEngine.Sprite> (AssetBundleLabel.Sprites__OnlineDaifugo__UI, "penniless_own");
			break;
		}
		m_myRankSprite.gameObject.SetActive (true);
		PlayNormalBgm ();
	}

	private void HideMyRank() {
		m_myRankSprite.gameObject.SetActive (false);
	}

	/// <summary>
	/// Moves each selected card back to the raised selected row and resets its scale. It is used
	/// after a drag that failed and after a rejected play. Indexes beyond the hand size are
	/// skipped.
	/// </summary>
	private void BackSelectedMyTrumps() {
		foreach (int index in m_selectedMyTrumpIndexes) {
			if (index >= m_myTrumpViews.Count) {
				continue;
			}
			m_myTrumpViews [index].iTweenMoveTo (GetSelectedMyTrumpPos (index, 0), 0.1f, 0f);
			m_myTrumpViews [index].transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// The effect is placed at an offset inside the seat's transform and then reparented to the
	/// middle effect panel. Setting transform.parent keeps the world position, so the effect stays
	/// beside the seat but is drawn in the panel. For an unknown seat, the parent is null and the
	/// offset is zero.
	/// </summary>
	private GameObject InstantiatePalyerEffect(int number, DaifugoEffect effect) {
		Transform parent = null;
		Vector3 localPos = Vector3.zero;
		if (number == myNumber) {
			parent = m_myPlayer.transform;
			localPos = new Vector3 (40, 60, -50);
		} else if (m_playerViewMap.ContainsKey (number)) {
			parent = m_playerViewMap [number].transform;
			localPos = new Vector3 (0, 80, -50);
		}
		GameObject obj = m_effectMapping.Instantiate (effect, parent);
		obj.transform.localPosition = localPos;
		obj.transform.parent = m_panelEffectMiddle.transform;
		return obj;
	}

	/// <summary>
	/// Each seat has at most one pass marker; a second call for the same seat does nothing and
	/// plays no sound.
	/// </summary>
	private void ShowPlayerPass(int number) {
		GameObject effect = null;
		if (m_playerShowPassEffectMap.TryGetValue (number, out effect)) {
			return;
		}
		m_playerShowPassEffectMap [number] = InstantiatePalyerEffect (number, DaifugoEffect.ShowPass);
		SoundManager.I.PlaySound (SoundId.SoundPopup, false, false, 1f);
	}

	/// <summary>
	/// Does nothing when the seat shows no pass marker. Otherwise it swaps the marker for a hide
	/// effect, destroying any earlier hide effect for that seat first, so at most one hide effect
	/// per seat remains.
	/// </summary>
	private void HidePlayerPass(int number) {
		GameObject effect = null;
		if (!m_playerShowPassEffectMap.TryGetValue (number, out effect)) {
			return;
		}
		GameObject.Destroy (effect);
		m_playerShowPassEffectMap.Remove (number);
		if (m_playerHidePassEffectMap.TryGetValue (number, out effect)) {
			GameObject.Destroy (effect);
		}
		m_playerHidePassEffectMap [number] = InstantiatePalyerEffect (number, DaifugoEffect.HidePass);
	}

	/// <summary>
	/// One thinking effect is shared by the whole table. Asking again for the same seat keeps the
	/// current effect, and asking for a different seat destroys it and creates a new one.
	/// </summary>
	private void ShowPlayerThinkingEffect(int number) {
		if (m_playerThinkingEffectPlayerNumber == number) {
			return;
		}
		m_playerThinkingEffectPlayerNumber = number;
		if (m_playerThinkingEffect != null) {
			GameObject.Destroy (m_playerThinkingEffect);
		}
		m_playerThinkingEffect = InstantiatePalyerEffect (number, DaifugoEffect.Thinking);
		SoundManager.I.PlaySound (SoundId.SoundPopup, false, false, 1f);
	}

	private void HidePlayerThinkingEffect() {
		m_playerThinkingEffectPlayerNumber = 0;
		if (m_playerThinkingEffect != null) {
			GameObject.Destroy (m_playerThinkingEffect);
			m_playerThinkingEffect = null;
		}
	}

	/// <summary>
	/// Card views in hand order. Each view's button name is "MyTrump_&lt;index&gt;", and
	/// m_selectedMyTrumpIndexes stores these indexes, so any reordering has to rename the buttons
	/// as well.
	/// </summary>
	private List<NGUITrumpView> m_myTrumpViews = new List<NGUITrumpView>();
	private List<NGUITrumpView> m_fieldTrumpViews = new List<NGUITrumpView>();
	private List<NGUITrumpView> m_watchingTrumpViews = new List<NGUITrumpView>();
	[SerializeField]
	private List<int> m_selectedMyTrumpIndexes = new List<int>();
	/// <summary>
	/// Cards and views of the last commit, filled in parallel. ScenePlay reuses these views when
	/// the server's played cards match this list.
	/// </summary>
	private List<Trump> m_commitTrumps = new List<Trump>();
	private List<NGUITrumpView> m_commitTrumpViews = new List<NGUITrumpView>();
	/// <summary>
	/// Known hands of other seats, keyed by seat number and kept sorted. Plays, exchanges and watch
	/// messages change these lists.
	/// </summary>
	private Dictionary<int, List<Trump>> m_watchingTrumpsMap = new Dictionary<int, List<Trump>>();
	[SerializeField]
	private State m_state;
	[SerializeField]
	private bool m_isMyPlaying;
	[SerializeField]
	private int m_activeNum;
	[SerializeField]
	private float m_remainingEndTime;
	[SerializeField]
	private bool m_isStrongReverse;
	[SerializeField]
	private int m_changeTrumpCount;
	private DaifugoRank m_myRank;
	[SerializeField]
	private Camera m_cam2dNGUI;
	[SerializeField]
	private UIPanel m_panelEffectLow;
	[SerializeField]
	private UIPanel m_panelEffectMiddle;
	[SerializeField]
	private UIPanel m_panelEffectHigh;
	[SerializeField]
	private Transform m_transOverlay;
	/// <summary>
	/// True from sending a play or exchange until the server answers or the UI redraws. While it is
	/// set, CommitTrumps, Pass and Back do nothing.
	/// </summary>
	private bool m_isCommitingTrumps;

	[Serializable]
	protected class DaifugoEffectPrefab : GameObjectPrefab<DaifugoEffect>{}
	[SerializeField]
	private List<DaifugoEffectPrefab> m_effectPrefabs;
	private GameObjectMapping<DaifugoEffect, DaifugoEffectPrefab> m_effectMapping;

	protected interface Scene {
		void Play(OnlineDaifugoController ctrl);
	}
	private Queue<Scene> m_sceneQueue = new Queue<Scene>();
	protected bool m_isPlayingScene;
	/// <summary>
	/// Queues the scene, if one is given, then starts the head of the queue when nothing is
	/// playing. It returns true only when a scene was started. EndScene calls it with no scene just
	/// to pull the next one.
	/// </summary>
	protected bool PlayScene(Scene scene = null) {
		if (scene != null) {
			m_sceneQueue.Enqueue (scene);
		}
		if (m_isPlayingScene) {
			return false;
		}
		if (m_sceneQueue.Count <= 0) {
			return false;
		}
		// The flag is set before Play runs because some scenes call EndScene inside Play. That
		// call starts the next scene at once instead of overlapping two scenes.
		m_isPlayingScene = true;
		Scene s = m_sceneQueue.Dequeue ();
		s.Play (this);
		return true;
	}
	/// <summary>
	/// Clears the playing flag and starts the next scene. Only when the queue is empty does it fall
	/// through to ShowUI, so the turn UI is drawn after the whole burst of animations.
	/// </summary>
	public void EndScene() {
		this.m_isPlayingScene = false;
		if (PlayScene ()) {
			return;
		}
		ShowUI ();
	}
	/// <summary>
	/// Draws nothing while a scene is playing. The waiting banner in Entry is refreshed on every
	/// call, but the rest runs only once after each state or turn change, because m_updateUI is
	/// cleared here.
	/// </summary>
	private void ShowUI() {
		if (m_isPlayingScene) {
			return;
		}
		if (this.m_state == State.Entry) {
			// With at least two players seated, the banner announces the next game; otherwise it
			// says the table is waiting for players.
			if (players.Count >= 2) {
				ShowWaiting ("POKER_WAITING_NEXT_GAME"); 
			} else {
				ShowWaiting ("POKER_WAITING_PLAYER"); 
			}
		}
		if (!m_updateUI) {
			return;
		}
		m_updateUI = false;
		// Redrawing also clears any commit still pending, so the new turn accepts input again.
		m_isCommitingTrumps = false;
		switch (m_state) {
		case State.Entry:
			DrawStateView (State.Entry);
			HideMessage ();
			// The short-chip popup appears at most once until DrawUserChips resets the flag after
			// a chip update.
			if (!m_showedShortChipErrorPopup) {
				if (m_entryBet > myChip) {
					CommonUIManager.I.ShowPopup (Util.GetString ("SHORT_CHIP"), null);
					m_showedShortChipErrorPopup = true;
				}
			}
			break;
		case State.ChangeTrumps:
			DrawStateView (State.ChangeTrumps);
			break;
		case State.Playing:
			DrawStateView (State.Playing);
			HideMessage ();
			HidePlayerPass (m_activeNum);
			// The board reversal effect and the music follow whether Kakumei is among the active
			// rules.
			if (m_activeRules.Contains (DaifugoRule.Kakumei)) {
				m_objEffectMap [DaifugoEffect.BoradReverse].gameObject.SetActive (true);
				PlayKakumeiBgm ();
			} else {
				m_objEffectMap [DaifugoEffect.BoradReverse].gameObject.SetActive (false);
				PlayNormalBgm ();
			}
			// On the player's own turn, all other gauges are hidden, the player's gauge starts
			// (with the Youban effect, since the argument is false), hand masks are computed and
			// the play buttons appear.
			if (m_activeNum == myNumber) {
				foreach (DaifugoPlayerView view in m_playerViews) {
					view.HideTimeGauge ();
				}
				ShowMyTimerGauge (false);
				UpdateMyTrumpMask ();
				ShowPlayUI ();
				ShowMessage (Util.GetString ("DAIFUGO_MESSAGE_SELECT_TRUMP"));
			} else if (m_playerViewMap.ContainsKey (m_activeNum)) {
				ClearMyTimerGauge ();
				foreach (var pair in m_playerViewMap) {
					if (pair.Key == m_activeNum) {
						ShowPlayerThinkingEffect (m_activeNum);
						pair.Value.ShowTimeGauge (this.remainingTime);
					} else {
						pair.Value.HideTimeGauge ();
					}
				}
				HidePlayUI ();
			}
			break;
		}
	}

	private void ClearMyTrumpMask() {
		foreach (NGUITrumpView view in m_myTrumpViews) {
			view.SetMask (false);
		}
	}

	/// <summary>
	/// During ChangeTrumps the count must match m_changeTrumpCount exactly. During Playing against
	/// a field, the count must equal the field's card count. On an empty field, each selected card
	/// must be selectable alongside the others, and at least one card must be selected. Other
	/// states accept any selection.
	/// </summary>
	private bool IsValidSelectedMyTrumpCount() {
		switch (m_state) {
		case State.ChangeTrumps:
			return m_selectedMyTrumpIndexes.Count == m_changeTrumpCount;
		case State.Playing:
			if (this.m_lastFieldTrumps == null) {
				// Builds a list of only the selected cards. The indexes passed on are positions
				// within this list, so the map that comes back covers the selection rather than
				// the whole hand.
				List<Trump> selectedTrumps = new List<Trump> ();
				List<int> selectedMyTrumpIndexes = new List<int> ();
				for (int i = 0; i < this.m_selectedMyTrumpIndexes.Count; i++) {
					if (m_selectedMyTrumpIndexes [i] >= m_myTrumpViews.Count) {
						continue;
					}
					selectedTrumps.Add (m_myTrumpViews[m_selectedMyTrumpIndexes[i]].Trump);
					selectedMyTrumpIndexes.Add (i);
				}
				// m_lastFieldTrumps is null in this branch. GetSelectableMyTrumpMap turns null
				// into an empty list, which takes its lead-play path.
				bool[] selectableMap = OnlineDaifugoController.GetSelectableMyTrumpMap (
					selectedTrumps,
					selectedMyTrumpIndexes, 
					OnlineDaifugoController.TrumpSet.Invalid,
					m_lastFieldTrumps, 
					m_isStrongReverse, 
					m_lockSuits,
					m_lockNumber,
					this.m_rules.Contains(DaifugoRule.SpadeThree)
				);
				for (int i = 0; i < selectableMap.Length; i++) {
					if (!selectableMap [i]) {
						return false;
					}
				}
				return m_selectedMyTrumpIndexes.Count > 0;
			}
			return m_selectedMyTrumpIndexes.Count == this.m_lastFieldTrumps.Count;
		default:
			return true;
		}
	}

	/// <summary>
	/// The play button is masked, and its collider disabled, whenever the selection size is not
	/// valid. Pass appears only when there is a field to beat and nothing is selected; Back appears
	/// only when something is selected.
	/// </summary>
	private void UpdatePlayUI() {
		m_transBtnPlayMask.gameObject.SetActive (!IsValidSelectedMyTrumpCount ());
		m_btnPlayCollider.enabled = !m_transBtnPlayMask.gameObject.activeSelf;
		switch (m_state) {
		case State.ChangeTrumps:
			m_transBtnBack.gameObject.SetActive (false);
			m_transBtnPass.gameObject.SetActive (false);
			break;
		case State.Playing:
			m_transBtnPass.gameObject.SetActive (this.m_lastFieldTrumps != null && this.m_selectedMyTrumpIndexes.Count <= 0);
			m_transBtnBack.gameObject.SetActive (this.m_selectedMyTrumpIndexes.Count > 0);
			break;
		}
	}
	/// <summary>
	/// Returns the hand cards that can join a same-number set with the selection. If the
	/// selection's representative card is a joker, the result is every number group stronger than
	/// the field that has enough cards plus jokers to match the field size. Jokers are added when
	/// any group qualifies or when the jokers alone are enough. Otherwise, the result is all cards
	/// of the selected number plus all jokers. Number groups exclude jokers and cards outside the
	/// locked suits.
	/// </summary>
	private static List<Trump> GetSameNumberTrumps(List<Trump> selectedTrumps, List<Trump> myTrumps, List<Trump> lastFieldTrumps, bool isStrongReverse, List<Trump.Suit> lockSuits) {
		if (selectedTrumps == null || selectedTrumps.Count == 0 || myTrumps == null) {
			return new List<Trump>();
		}
		var selectableTrumps = new List<Trump>();
		Trump selectedTrump = PickOutTrump(selectedTrumps);
		Dictionary<int, List<Trump>> dicNumberTrumps = ConvertNumberMyTrumpsMap (myTrumps, lockSuits);
		List<Trump> jokers = myTrumps.Where (x => x.suit == Trump.Suit.Joker).ToList ();

		// Example: field 5,5, hand 7♠ 7♥ and one joker, joker selected. The 7 group beats 5, and 2
		// cards plus 1 joker is at least 2, so both 7s and the joker are returned. On an empty
		// field, PickOutTrump returns null, which every card beats, so every unlocked card
		// qualifies.
		if (selectedTrump.suit == Trump.Suit.Joker) {
			Trump weakest = PickOutTrump (lastFieldTrumps);
			foreach (List<Trump> eachList in dicNumberTrumps.Values) {
				if (CompareTrump (eachList [0], weakest, isStrongReverse, true) <= 0) {
					continue;
				}
				if (eachList.Count + jokers.Count < lastFieldTrumps.Count) {
					continue;
				}
				for (int i = 0; i < eachList.Count; i++) {
					selectableTrumps.Add (eachList [i]);
				}
			}
			if (selectableTrumps.Count > 0 || jokers.Count >= lastFieldTrumps.Count) {
				for (int i = 0; i < jokers.Count; i++) {
					selectableTrumps.Add (jokers [i]);
				}
			}
			return selectableTrumps;
		}

		foreach (List<Trump> eachList in dicNumberTrumps.Values) {
			if (eachList [0].number != selectedTrump.number) {
				continue;
			}

			for (int i = 0; i < eachList.Count; i++) {
				selectableTrumps.Add (eachList [i]);
			}
		}
		for (int i = 0; i < jokers.Count; i++) {
			selectableTrumps.Add (jokers [i]);
		}
		return selectableTrumps;
	}

	/// <summary>
	/// Returns the cards that can extend the selection into a run. A run is tried from each hand
	/// card of the selected suit, or from every card when the representative is a joker. Each try
	/// goes through GetStairs with a minimum of 3 cards and the hand size as the search limit. Runs
	/// that contain every non-joker selected card are merged without duplicates, and then all
	/// jokers are added.
	/// </summary>
	private static List<Trump> GetContinuousNumberTrumps(List<Trump> selectedTrumps, List<Trump> myTrumps, bool isStrongReverse) {
		if (selectedTrumps == null || selectedTrumps.Count == 0 || myTrumps == null) {
			return new List<Trump>();
		}
		Trump selectedTrump = PickOutTrump (selectedTrumps);
		var jokers = myTrumps.Where (x => x.suit == Trump.Suit.Joker).ToList ();
		var trumpList = new List<Trump> ();
		for (int i = 0; i < myTrumps.Count; i++) {
			if (selectedTrump.suit != Trump.Suit.Joker && myTrumps [i].suit != selectedTrump.suit) {
				continue;
			}
			// Example: 5♥ selected with 4♥ 5♥ 6♥ in hand and no joker. Starting at 4♥ gives 4, 5,
			// 6, which has three cards and contains 5♥, so it is kept. Starting at 5♥ stops at the
			// missing 7 with two cards, so GetStairs returns null.
			var eachList = GetStairs (myTrumps [i], myTrumps, isStrongReverse, jokers.Count, true, myTrumps.Count);
			if (eachList == null || !IsAllSelectedTrumpContained(selectedTrumps, eachList)) {
				continue;
			}
			for (int j = 0; j < eachList.Count; j++) {
				if (trumpList.Contains (eachList [j])) {
					continue;
				}
				trumpList.Add (eachList [j]);
			}
		}
		for (int i = 0; i < jokers.Count; i++) {
			if (trumpList.Contains (jokers [i])) {
				continue;
			}
			trumpList.Add (jokers [i]);
		}
		return trumpList;
	}

	/// <summary>
	/// Jokers in the selection are ignored, and other cards match by suit and number. A null or
	/// empty candidate list fails, while a null selection passes.
	/// </summary>
	private static bool IsAllSelectedTrumpContained(List<Trump> selected, List<Trump> trumpList) {
		if (trumpList == null || trumpList.Count == 0) {
			return false;
		}
		if (selected == null) {
			selected = new List<Trump> ();
		}
		Trump found = null;
		for (int i = 0; i < selected.Count; i++) {
			if (selected[i].suit == Trump.Suit.Joker) {
				continue;
			}
			found = trumpList.Find ((Trump x) => {
				return x.suit == selected[i].suit && x.number  == selected[i].number;
			});
			if (found == null) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the last non-joker card in the list. When the list holds only jokers it returns the
	/// last one, and for an empty list it returns null. For example, 5♠ 5♥ Joker gives 5♥. In lists
	/// sorted by SortTrumps this is the highest non-joker in normal order.
	/// </summary>
	private static Trump PickOutTrump(List<Trump> trumpList) {
		Trump result = null;
		for (int i = 0; i < trumpList.Count; i++) {
			if (trumpList [i].suit == Trump.Suit.Joker && i < trumpList.Count - 1) {
				continue;
			} else if (trumpList [i].suit != Trump.Suit.Joker || result == null) {
				result = trumpList [i];
			}
		}
		return result;
	}

	/// <summary>
	/// An empty list counts as same-numbered. Jokers act as wildcards, and any other card must
	/// share the number of the representative from PickOutTrump.
	/// </summary>
	private static bool IsSameNumbers(List<Trump> myTrumps) {
		if (myTrumps == null || myTrumps.Count == 0) {
			return true;
		}
		Trump first = PickOutTrump (myTrumps);
		var others = myTrumps.Where (x => x.suit != first.suit || x.number != first.number).ToList ();
		for (int i = 0; i < others.Count; i++) {
			if (others [i].suit == Trump.Suit.Joker) {
				continue;
			}
			if (others [i].number != first.number) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Walks a same-suit run up from first, or down when reversed. Each missing number uses up one
	/// joker, and the walk stops at the first gap with no joker left or past the end of the number
	/// order. The returned list holds only real cards. The run counts its joker-filled gaps toward
	/// the minimum length: 3 on an empty field, otherwise searchMax. Example: 5♦ and 7♦ with one
	/// joker and searchMax 3: the missing 6 uses the joker, 7♦ is found, and 2 + 1 = 3 returns [5♦,
	/// 7♦].
	/// </summary>
	private static List<Trump> GetStairs(Trump first, List<Trump> myTrumps, bool isStrongReverse, int jokerNum, bool isFieldEmply, int searchMax) {
		int useJoker = 0;
		List<Trump> result = new List<Trump> ();
		result.Add (first);
		for (int i = 1; i < searchMax; i++) {
			var nextNumber = OnlineDaifugoController.GetNextTrumpNumber (first.number, isStrongReverse ? -i : i);
			Trump next = (nextNumber > 0) ? myTrumps.Find (x => x.suit == first.suit && x.number == nextNumber) : null;
			if (next != null) {
				result.Add (next);
			} else if (useJoker < jokerNum) {
				useJoker++;
			} else {
				break;
			}
		}
		var min = (isFieldEmply) ? 3 : (searchMax);
		if (result.Count + useJoker < min) {
			return null;
		}
		return result;
	}

	/// <summary>
	/// Card numbers run 3 to 13 and then 1 and 2, which rank highest. They are lifted to 14 and 15
	/// so the order is continuous, stepped, and mapped back to 1 to 13. The result is 0 when a step
	/// goes past 15 upward or below 3 downward. Examples: 13+1 gives 14, which maps to 1; 2+1 gives
	/// 16, which returns 0; 3-1 gives 2, which returns 0.
	/// </summary>
	private static int GetNextTrumpNumber(int baseNumber, int addNumber) {
		if (baseNumber < 3) {
			baseNumber += 13;
		}

		int nextNumber = baseNumber + addNumber;
		if (addNumber > 0) {
			if (nextNumber >= 16) {
				return 0;
			}
		} else {
			if (nextNumber < 3) {
				return 0;
			}
		}
		if (nextNumber < 1) {
			nextNumber += 13;
		} else if (nextNumber > 13) {
			nextNumber -= 13;
		}
		return nextNumber;
	}

	/// <summary>
	/// Maps selected indexes to cards, skipping indexes beyond the hand and null entries.
	/// </summary>
	private static List<Trump> GetSelectedTrumps(List<Trump> myTrumps, List<int> selectedMyTrumpIndexes) {
		var selectedTrumps = new List<Trump> ();
		for (int i = 0; i < selectedMyTrumpIndexes.Count; i++) {
			var idx = selectedMyTrumpIndexes [i];
			if (idx >= myTrumps.Count || myTrumps [idx] == null) {
				continue;
			}
			selectedTrumps.Add (myTrumps [idx]);
		}
		return selectedTrumps;
	}

	/// <summary>
	/// Groups cards by number, leaving out jokers and cards whose suit is not in a non-empty lock
	/// list. GetSameNumberTrumps and the SameNumber path read group sizes from this map.
	/// </summary>
	private static Dictionary<int, List<Trump>> ConvertNumberMyTrumpsMap(List<Trump> myTrumps, List<Trump.Suit> lockSuits) {
		Dictionary<int, List<Trump>> dicNumberTrumps = new Dictionary<int, List<Trump>> ();
		for (int i = 0; i < myTrumps.Count; i++) {
			var trump = myTrumps [i];
			if (!IsSelectableSuit(trump, lockSuits)) {
				continue;
			}
			if (trump.suit == Trump.Suit.Joker) {
				continue;
			}
			List<Trump> trumpList = null;
			if (!dicNumberTrumps.TryGetValue (trump.number, out trumpList)) {
				trumpList = new List<Trump> ();
				dicNumberTrumps [trump.number] = trumpList;
			}
			trumpList.Add (trump);
		}
		return dicNumberTrumps;
	}

	/// <summary>
	/// Returns one flag per hand card that says whether the card may be selected now. Three cases
	/// exist: an empty field, where the lead may be a set or a run; a field of the same number; and
	/// a field that is a run. A non-empty field with any other set type falls through with every
	/// flag false.
	/// </summary>
	public static bool[] GetSelectableMyTrumpMap(
		List<Trump> myTrumps, 
		List<int> selectedMyTrumpIndexes,
		TrumpSet lastFieldTrumpSet,
		List<Trump> lastFieldTrumps,
		bool isStrongReverse,
		List<Trump.Suit> lockSuits,
		int lockNumber,
		bool isValidSpade3
	) {
		if (lastFieldTrumps == null) {
			lastFieldTrumps = new List<Trump> ();
		}
		bool[] selectableMap = new bool[myTrumps.Count];
		Dictionary<Trump, int> trumpAndIndexMap = new Dictionary<Trump, int> ();
		// On an empty field with nothing selected, every card can start a lead.
		if (lastFieldTrumps != null && lastFieldTrumps.Count == 0) {
			if (selectedMyTrumpIndexes == null || selectedMyTrumpIndexes.Count == 0) {
				for (int i = 0; i < selectableMap.Length; i++) {
					selectableMap [i] = true;
				}
				return selectableMap;
			}
			for (int i = 0; i < myTrumps.Count; i++) {
				var trump = myTrumps [i];
				trumpAndIndexMap [trump] = i;
			}
			var selectedTrumps = OnlineDaifugoController.GetSelectedTrumps (myTrumps, selectedMyTrumpIndexes);
			var sameTrumps = new List<Trump> ();
			var contiTrumps = new List<Trump> ();
			// With two or more real cards selected, their shape decides: 5♠ 5♥ can only grow as a
			// same-number set, and 5♠ 6♠ only as a run. A single card, or only jokers, may grow
			// either way, so both lists are merged.
			if (selectedTrumps.Count(x => x.suit != Trump.Suit.Joker) > 1) {
				if (IsSameNumbers (selectedTrumps)) {
					sameTrumps = OnlineDaifugoController.GetSameNumberTrumps (selectedTrumps, myTrumps, lastFieldTrumps, isStrongReverse, lockSuits);
				} else {
					contiTrumps = OnlineDaifugoController.GetContinuousNumberTrumps (selectedTrumps, myTrumps, isStrongReverse);
				}
			} else {
				sameTrumps = OnlineDaifugoController.GetSameNumberTrumps (selectedTrumps, myTrumps, lastFieldTrumps, isStrongReverse, lockSuits);
				contiTrumps = OnlineDaifugoController.GetContinuousNumberTrumps (selectedTrumps, myTrumps, isStrongReverse);
			}
			for (int j = 0; j < sameTrumps.Count; j++) {
				// trumpAndIndexMap uses Trump equality as the key, so if two hand entries compare
				// equal, the later index wins.
				selectableMap [trumpAndIndexMap [sameTrumps [j]]] = true;
			}
			for (int j = 0; j < contiTrumps.Count; j++) {
				selectableMap [trumpAndIndexMap [contiTrumps [j]]] = true;
			}
			return selectableMap;
		}
		switch (lastFieldTrumpSet) {
		case TrumpSet.SameNumber:
			// When the selection is smaller than the field, it may still grow with same-number
			// cards. Once it is as large as the field, only the cards already selected stay
			// unmasked.
			if (selectedMyTrumpIndexes != null && selectedMyTrumpIndexes.Count > 0) {
				for (int i = 0; i < myTrumps.Count; i++) {
					var trump = myTrumps [i];
					trumpAndIndexMap [trump] = i;
				}
				var selectedTrumps = OnlineDaifugoController.GetSelectedTrumps (myTrumps, selectedMyTrumpIndexes);
				if (selectedTrumps.Count < lastFieldTrumps.Count) {
					var sameTrumps = OnlineDaifugoController.GetSameNumberTrumps (selectedTrumps, myTrumps, lastFieldTrumps, isStrongReverse, lockSuits);
					for (int j = 0; j < sameTrumps.Count; j++) {
						selectableMap [trumpAndIndexMap [sameTrumps [j]]] = true;
					}
				} else {
					// When the selection is full, every other card is masked.
					for (int i = 0; i < selectedMyTrumpIndexes.Count; i++) {
						selectableMap [selectedMyTrumpIndexes [i]] = true;
					}
				}
			} else {
				// With nothing selected, this branch marks every card that could begin a play
				// against the field.
				Dictionary<int, List<Trump>> dicNumberTrumps = ConvertNumberMyTrumpsMap (myTrumps, lockSuits);
				var jokers = myTrumps.Where (x => x.suit == Trump.Suit.Joker).ToList ();
				Trump weakest = PickOutTrump (lastFieldTrumps);

				for (int i = 0; i < myTrumps.Count; i++) {
					var trump = myTrumps [i];
					trumpAndIndexMap [trump] = i;
				}
				if (lockNumber > 0) {
					// Against a single joker, the spade 3 is made selectable first when the
					// SpadeThree rule is on, before the lock handling below.
					if (weakest.suit == Trump.Suit.Joker && lastFieldTrumps.Count == 1) {
						var spade3 = myTrumps.Find (x => x.suit == Trump.Suit.Spade && x.number == 3);
						if (spade3 != null) {
							if (isValidSpade3) {
								if (lastFieldTrumps.Count == 1) {
									selectableMap [trumpAndIndexMap [spade3]] = true;
								}
							}
						}
					}
					switch (lockNumber) {
					// Only jokers may be played; return early so nothing else is marked.
					case LOCK_JOKER_ONLY:
						for (int i = 0; i < jokers.Count; i++) {
							selectableMap [trumpAndIndexMap [jokers [i]]] = true;
						}
						return selectableMap;
					// Only the spade 3 may be played, and only against a single card with the rule
					// enabled.
					case LOCK_SPADE_3_ONLY:
						var spade3 = myTrumps.Find (x => x.suit == Trump.Suit.Spade && x.number == 3);
						if (spade3 != null) {
							if (isValidSpade3) {
								if (lastFieldTrumps.Count == 1) {
									selectableMap [trumpAndIndexMap [spade3]] = true;
								}
							}
						}
						return selectableMap;
					// A normal locked number. Cards of that number, limited to the locked suits
					// when any exist, are marked together with all jokers, but only when they can
					// fill the field's size. For example, lock 9, field of two cards, one 9 and
					// one joker gives 1 + 1 = 2, so both are marked.
					default:
						List<Trump> lockNumberTrumps;
						if (lockSuits != null && lockSuits.Count > 0) {
							lockNumberTrumps = myTrumps.Where (x => x.number == lockNumber && lockSuits.Contains (x.suit)).ToList ();
						} else {
							lockNumberTrumps = myTrumps.Where (x => x.number == lockNumber).ToList ();
						}
						if (lockNumberTrumps.Count + jokers.Count >= lastFieldTrumps.Count) {
							for (int i = 0; i < lockNumberTrumps.Count; i++) {
								selectableMap [trumpAndIndexMap [lockNumberTrumps[i]]] = true;
							}
							for (int i = 0; i < jokers.Count; i++) {
								selectableMap [trumpAndIndexMap [jokers[i]]] = true;
							}
						}
						return selectableMap;
					}
				} else {
					// No number lock: each number group stronger than the field's representative,
					// with enough cards plus jokers to match the field size, is marked.
					bool isSelectableNumber = false;
					foreach (List<Trump> eachList in dicNumberTrumps.Values) {
						if (CompareTrump (eachList [0], weakest, isStrongReverse, true) <= 0) {
							continue;
						}
						if (eachList.Count + jokers.Count < lastFieldTrumps.Count) {
							continue;
						}
						if (lockNumber > 0) {
							if (eachList [0].number != lockNumber) {
								continue;
							}
						}
						foreach (var card in eachList) {
							selectableMap [trumpAndIndexMap [card]] = true;
						}
						isSelectableNumber = true;
					}
					// A lone joker on the field can be beaten only by the spade 3 under the
					// SpadeThree rule, so jokers are not marked here. Otherwise, jokers are marked
					// when any group qualified or when the jokers alone can match the field.
					// Example: field 9♣ 9♦, hand 10♠ and one joker: 1 + 1 = 2, so both are marked.
					if (lastFieldTrumps.Count == 1 && lastFieldTrumps[0].suit == Trump.Suit.Joker) {
						if (isValidSpade3) {
							for (int i = 0; i < myTrumps.Count; i++) {
								if (myTrumps [i].suit == Trump.Suit.Spade && myTrumps [i].number == 3) {
									selectableMap [i] = true;
								}
							}
						}
					} else {
						if (isSelectableNumber || jokers.Count >= lastFieldTrumps.Count) {
							foreach (var card in jokers) {
								selectableMap [trumpAndIndexMap [card]] = true;
							}
						}
					}
				}
			}
			break;
		case TrumpSet.ContinuousNumber:
			// When the selection already matches the run's length, only the selected cards stay
			// unmasked.
			if (selectedMyTrumpIndexes.Count >= lastFieldTrumps.Count) {
				for (int i = 0; i < selectedMyTrumpIndexes.Count; i++) {
					selectableMap [selectedMyTrumpIndexes [i]] = true;
				}
			} else {
				var jokers = myTrumps.Where (x => x.suit == Trump.Suit.Joker).ToList ();
				for (int i = 0; i < myTrumps.Count; i++) {
					var trump = myTrumps [i];
					trumpAndIndexMap [trump] = i;
				}
				var selectedTrumps = OnlineDaifugoController.GetSelectedTrumps (myTrumps, selectedMyTrumpIndexes);
				// Each run must start above the field's weakest card in the current order.
				// GetWeakestCard takes the reversal into account.
				Trump selectedWeakest = OnlineDaifugoController.GetWeakestCard (lastFieldTrumps, isStrongReverse);
				bool isAnySelectable = false;
				for (int i = 0; i < myTrumps.Count; i++) {
					int useJoker = 0;

					if (CompareTrump (myTrumps [i], selectedWeakest, isStrongReverse, true) <= 0) {
						continue;
					}
					if (!IsSelectableSuit(myTrumps[i], lockSuits)) {
						continue;
					}
					if (myTrumps [i].suit == Trump.Suit.Joker) {
						continue;
					}
					// Each candidate builds a run of exactly the field's length (searchMax and
					// minimum are both the field size), and the run must contain every selected
					// real card. Example: field 4♥ 5♥ 6♥, hand 5♠ 6♠ 7♠ 8♠. The runs from 5♠ and
					// 6♠ succeed, but 7♠ stops at the missing 9, so 5♠ to 8♠ are marked through
					// the first two runs.
					var stairs = OnlineDaifugoController.GetStairs (myTrumps [i], myTrumps, isStrongReverse, jokers.Count, false, lastFieldTrumps.Count);
					if (stairs != null && stairs.Count > 0) {
						if (!IsAllSelectedTrumpContained(selectedTrumps, stairs)) {
							continue;
						}
						isAnySelectable = true;
						for (int j = 0; j < stairs.Count; j++) {
							selectableMap [trumpAndIndexMap [stairs [j]]] = true;
						}
					}
				}
				// Jokers follow the same rule as in same-number plays: they are marked when some
				// run qualified or when jokers alone can cover the field.
				if (isAnySelectable || jokers.Count >= lastFieldTrumps.Count) {
					foreach (var card in jokers) {
						selectableMap [trumpAndIndexMap [card]] = true;
					}
				}
			}
			break;
		}
		return selectableMap;
	}

	/// <summary>
	/// Returns the lowest card of the field in the current order. Jokers before the last position
	/// are skipped; a final joker is used only when nothing else was found, and it never replaces a
	/// real card. Example: 7, 8, 9 gives 7 normally and 9 when reversed, since the comparison is
	/// flipped.
	/// </summary>
	private static Trump GetWeakestCard(List<Trump> lastFieldTrumps, bool isStrongReverse) {
		Trump weakest = null;
		for (int i = 0; i < lastFieldTrumps.Count; i++) {
			if (lastFieldTrumps [i].suit == Trump.Suit.Joker && i < lastFieldTrumps.Count - 1) {
				continue;
			}
			if (null == weakest) {
				weakest = lastFieldTrumps [i];
			}

			if (lastFieldTrumps [i].suit != Trump.Suit.Joker &&
			    CompareTrump (lastFieldTrumps [i], weakest, isStrongReverse, true) < 0) {
				weakest = lastFieldTrumps [i];
			}
		}
		return weakest;
	}

	/// <summary>
	/// A null card is never selectable. Jokers, and every card when no suits are locked, always
	/// pass.
	/// </summary>
	private static bool IsSelectableSuit(Trump trump, List<Trump.Suit> lockSuits) {
		if (trump == null) {
			return false;
		}
		if (trump.suit == Trump.Suit.Joker || lockSuits == null || lockSuits.Count == 0) {
			return true;
		}
		return lockSuits.Contains (trump.suit);
	}


	/// <summary>
	/// Runs only while Playing. The first pass uses an empty selection to find cards that cannot be
	/// played at all this turn, and drops them from the selection. The second pass masks cards
	/// against the remaining selection. When the selection is partial but the selectable cards
	/// number exactly the field size, the rest are selected automatically with staggered delays.
	/// m_trumpAssist is set so a tap cancel clears the whole group.
	/// </summary>
	private void UpdateMyTrumpMask() {
		if (this.m_state != State.Playing) {
			return;
		}
		var myTrumps = new List<Trump> ();
		foreach (var trumpView in this.m_myTrumpViews) {
			myTrumps.Add (trumpView.Trump);
		}
		bool[] tempSelectableMap = GetSelectableMyTrumpMap (
			myTrumps,
			new List<int> (), 
			m_lastFieldTrumpSet,
			m_lastFieldTrumps, 
			m_isStrongReverse,
			m_lockSuits, 
			m_lockNumber,
			this.m_rules.Contains(DaifugoRule.SpadeThree)
		);
		for (int i = 0; i < m_myTrumpViews.Count; i++) {
			if (!tempSelectableMap [i] && m_selectedMyTrumpIndexes.Contains(i)) {
				UnSelectTrump (i, 0f);
			}
		}
		List<int> selectableList = new List<int> ();
		bool[] selectableMap = GetSelectableMyTrumpMap (
			myTrumps,
			m_selectedMyTrumpIndexes, 
			m_lastFieldTrumpSet,
			m_lastFieldTrumps, 
			m_isStrongReverse,
			m_lockSuits,
			m_lockNumber,
			this.m_rules.Contains(DaifugoRule.SpadeThree)
		);
		for (int i = 0; i < m_myTrumpViews.Count; i++) {
			m_myTrumpViews [i].SetMask (!selectableMap [i]);
			if (selectableMap [i]) {
				selectableList.Add (i);
			}
		}
		if (this.m_lastFieldTrumps != null && 0 < m_selectedMyTrumpIndexes.Count && selectableList.Count == this.m_lastFieldTrumps.Count) {
			int w = 0;
			m_trumpAssist = true;
			foreach (var i in selectableList) {
				if (!m_selectedMyTrumpIndexes.Contains (i)) {
					// Auto-selected cards rise 0.05 s apart: the first extra card after 0.05 s,
					// the second after 0.1 s.
					SelectTrump (i, 0.05f * ++w);
				}
			}
		}
	}

	/// <summary>
	/// Queues one seat-update scene per player, so the seats are filled in order after any scene
	/// already playing.
	/// </summary>
	public override void OnPlayers() {
		foreach(var player in players){
			PlayScene (new SceneInPlayer (player));
		}
	}

	/// <summary>
	/// Clears all state tied to the departing seat: the active turn, its known hand and, if it was
	/// being watched, the watched card views and icon. The visual cleanup of the seat is left to
	/// SceneOutPlayer so it runs in queue order.
	/// </summary>
	public override void OnOutPlayer (OnlinePlayer player) {
		base.OnOutPlayer (player);
		if (player.number == m_activeNum) {
			m_activeNum = 0;
		}
		if (m_watchingTrumpsMap.ContainsKey (player.number)) {
			m_watchingTrumpsMap.Remove (player.number);
		}
		if (player.number == m_watchingPlayerNum) {
			m_transWatchingIcon.gameObject.SetActive (false);
			foreach (NGUITrumpView view in m_watchingTrumpViews) {
				GameObject.Destroy (view.gameObject);
			}
			m_watchingTrumpViews.Clear ();
			m_watchingPlayerNum = 0;
		}
		PlayScene (new SceneOutPlayer (player.number));
	}

	public override void OnInPlayer (OnlinePlayer player) {
		PlayScene (new SceneInPlayer(player));
	}

	/// <summary>
	/// Orders cards for play strength. A null card is weaker than a real one, a joker beats any
	/// non-joker, and numbers 1 and 2 are raised by 13 so they rank above 13. The reverse flag
	/// flips the number order, and ties on number are broken by suit unless ignoreSuit is set.
	/// Example: 2 against 13 gives 15 - 13 = 2, or -2 when reversed.
	/// </summary>
	private static int CompareTrump(
		Trump a, 
		Trump b, 
		bool isStrongReverse = false, 
		bool ignoreSuit = false
	){
		if (a != null && b == null) {
			return 1;
		} else if (b != null && a == null) {
			return -1;
		}

		if (a.suit == Trump.Suit.Joker && b.suit != Trump.Suit.Joker) {
			return 1;
		} else if (b.suit == Trump.Suit.Joker && a.suit != Trump.Suit.Joker) {
			return -1;
		}
		if (a.number != b.number) {
			int aNum = a.number;
			int bNum = b.number;
			if (aNum <= 2) {
				aNum += 13;
			}
			if (bNum <= 2) {
				bNum += 13;
			}
			if (isStrongReverse) {
				return bNum - aNum;
			}
			return aNum - bNum;
		}
		if (ignoreSuit) {
			return 0;
		}
		return (int)a.suit - (int)b.suit;
	}

	/// <summary>
	/// Sorts in the normal, unreversed order with suit as the tiebreaker, so jokers end up last.
	/// </summary>
	private static void SortTrumps(List<Trump> trumps) {
		trumps.Sort (
			(a, b) => {
				return CompareTrump(a, b);
			}
		);
	}

	private static void SortTrumpViews(List<NGUITrumpView> trumpViews) {
		trumpViews.Sort (
			(a, b) => {
				return CompareTrump(a.Trump, b.Trump);
			}
		);
	}

	/// <summary>
	/// Sorts both lists in place before comparing, so callers' lists, including m_commitTrumps,
	/// come back re-sorted.
	/// </summary>
	private static bool EqualsTrumps(List<Trump> aTrumps, List<Trump> bTrumps) {
		if (aTrumps.Count != bTrumps.Count) {
			return false;
		}
		SortTrumps (aTrumps);
		SortTrumps (bTrumps);
		for (int i = 0; i < aTrumps.Count; i++) {
			if (!aTrumps [i].Equals (bTrumps [i])) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Only players present in the server's chip map are updated; the player's own seat goes
	/// through m_myPlayer. Clearing the popup flag lets ShowUI warn about short chips again after
	/// the update.
	/// </summary>
	private void DrawUserChips (Dictionary<string, System.Object> json) {
		Dictionary<int, long> userChips = OnlineGameControllerAbstruct.ParseUserChips (json);
		foreach (var player in players) {
			if (!userChips.ContainsKey (player.UserId)) {
				continue;
			}
			player.Chip = userChips [player.UserId];
			if (player.number == myNumber) {
				m_myPlayer.SetChip (player.Chip);
			} else {
				DaifugoPlayerView playerView = GetPlayerView (player.number);
				playerView.otherPlayer.SetChip (player.Chip);
			}
		}
		m_showedShortChipErrorPopup = false;
	}

	/// <summary>
	/// Replaces every known hand with the server's snapshot. Keys are seat numbers as strings, and
	/// each hand is sorted into hand order.
	/// </summary>
	private void ParseWatchingTrumps(Dictionary<string, object> dic) {
		this.m_watchingTrumpsMap.Clear ();
		Dictionary<string, object> trumpsDic = Util.ParseDictionary (dic, "trumps");
		foreach (var pair in trumpsDic) {
			var number = int.Parse (pair.Key);
			var trumps = Trump.ParseTrumps (pair.Value as string);
			OnlineDaifugoController.SortTrumps (trumps);
			this.m_watchingTrumpsMap.Add (number, trumps);
		}
	}
	private IEnumerator m_watchOtherTrumpsroCoutine;
	/// <summary>
	/// Skips the call when the seat is already shown, unless force is set. A running display
	/// coroutine is stopped, and its tweened scales are reset to one, so the new display starts
	/// from a clean layout. The flag is cleared when the coroutine finishes.
	/// </summary>
	private void ShowWatchOtherTrumps(int number, bool force = false) {
		if (number == m_watchingPlayerNum && !force) {
			return;
		}
		this.m_watchingPlayerNum = number;
		if (this.m_playingSceneWatchOtherTrumps) {
			this.StopCoroutine (this.m_watchOtherTrumpsroCoutine);
			this.m_watchOtherTrumpsroCoutine = null;
			iTween.Stop (this.m_transWatchingIcon.gameObject);
			this.m_transWatchingIcon.transform.localScale = Vector3.one;
			iTween.Stop (this.m_transWatchingTrumps.gameObject);
			this.m_transWatchingTrumps.transform.localScale = Vector3.one;
		}
		this.m_watchOtherTrumpsroCoutine = ShowWatchOtherTrumpsCoroutine (number);
		StartCoroutine (this.m_watchOtherTrumpsroCoutine);
		this.m_playingSceneWatchOtherTrumps = true;
	}

	/// <summary>
	/// Destroys the previous views and waits one frame before building the new ones; Unity's
	/// Destroy takes effect at the end of the frame. When the seat has no known hand, nothing else
	/// is shown. Otherwise the cards are built face down, flown from the seat to (0,-170) while
	/// growing over 0.5 s, restacked, and flipped face up one by one over another 0.5 s.
	/// </summary>
	IEnumerator ShowWatchOtherTrumpsCoroutine(int number) {
		foreach (NGUITrumpView trumpView in this.m_watchingTrumpViews) {
			GameObject.Destroy (trumpView.gameObject);
		}
		m_watchingTrumpViews.Clear ();
		yield return null;

		// Every seat's remaining-card image is shown again; only the watched seat's image is
		// hidden below.
		foreach (DaifugoPlayerView playerView in this.m_playerViews) {
			playerView.ShowRemainingTrumpImage ();
		}
		List<Trump> trumps = null;
		if (this.m_watchingTrumpsMap.TryGetValue (number, out trumps)) {
			for (int i = 0; i < trumps.Count; i++) {
				// Depth starts at 200 and decreases during the fly-in, then is rewritten to rise
				// from 100 before the cards flip.
				NGUITrumpView view = NGUITrumpView.InstantiateTrumpView (NGUITrumpView.Design.Slash, m_panelEffectLow.gameObject.layer, 200 - i, null);
				view.SetTrump(trumps[i]);
				view.transform.parent = this.m_transWatchingTrumps;
				view.transform.localPosition = this.GetMyTrumpPos (i, trumps.Count, 0);
				view.SetSide (NGUITrumpView.Side.Back);
				this.m_watchingTrumpViews.Add (view);
			}
			DaifugoPlayerView playerView = null;
			if (this.m_playerViewMap.TryGetValue (number, out playerView)) {
				m_transWatchingTrumps.position = playerView.transform.position;
				playerView.HideRemainingTrumpImage ();
				m_transWatchingIcon.position = playerView.transform.position;
				this.m_transWatchingIcon.gameObject.SetActive (true);
				iTween.PunchScale (m_transWatchingIcon.gameObject, Vector3.one, 1.0f);
				SoundManager.I.PlaySound (SoundId.SoundButton2, false, false, 1f);
			}
			this.m_transWatchingTrumps.localScale = Vector3.zero;
			var pos = new Vector3 (0, -170, 0);
			const float time = 0.5f;
			iTween.MoveTo (m_transWatchingTrumps.gameObject, iTween.Hash (
				"position", pos,
				"time", time,
				"islocal", true,
				"easetype", iTween.EaseType.easeInOutQuart
			));
			iTween.ScaleTo (m_transWatchingTrumps.gameObject, iTween.Hash (
				"scale", Vector3.one,
				"time", time,
				"islocal", true,
				"easetype", iTween.EaseType.easeInOutQuart
			));

			yield return new WaitForSeconds (time);

			m_transWatchingTrumps.transform.localPosition = pos;
			m_transWatchingTrumps.transform.localScale = Vector3.one;

			for (int i = 0; i < m_watchingTrumpViews.Count; i++) {
				var view = m_watchingTrumpViews[i];
				view.SetDepth(LOCK_JOKER_ONLY + i);
			}

			for (int i = 0; i < m_watchingTrumpViews.Count; i++) {
				var view = m_watchingTrumpViews[i];
				view.Turn(NGUITrumpView.Side.Front, 0f);

				yield return new WaitForSeconds (time / m_watchingTrumpViews.Count);
			}
			yield return new WaitForSeconds (time);
		}

		this.m_playingSceneWatchOtherTrumps = false;
	}

	/// <summary>
	/// Clears and refills the shared active-rule set and returns that same set, not a copy.
	/// </summary>
	private HashSet<DaifugoRule> ParseActiveRules(Dictionary<string, object> dic) {
		m_activeRules.Clear ();
		object obj = null;
		if (dic.TryGetValue ("actRules", out obj)) {
			var listRuleInt = Util.ConvertListInt (obj);
			foreach (int iRule in listRuleInt) {
				m_activeRules.Add ((DaifugoRule)iRule);
			}
		}
		return m_activeRules;
	}

	/// <summary>
	/// Shows exactly the rule markers in the set. The sound plays only when at least one marker
	/// goes from hidden to shown, so a redraw of rules already shown stays silent.
	/// </summary>
	private void DrawActiveRule(HashSet<DaifugoRule> intActiveRules, bool withSound = false) {
		bool isActivated = false;
		foreach (var ruleAndTrans in m_ruleTransformMap) {
			if (!ruleAndTrans.Value.gameObject.activeSelf &&
			    intActiveRules.Contains (ruleAndTrans.Key)) {
				isActivated = true;
			}
			ruleAndTrans.Value.gameObject.SetActive (intActiveRules.Contains (ruleAndTrans.Key));
		}
		if (withSound && isActivated) {
			SoundManager.I.PlaySound (SoundId.DaifugoSound5, false, false, 1f);
		}
	}

	/// <summary>
	/// Sorts the given views in place, then spreads them around a randomly shifted field center.
	/// </summary>
	private void MoveTrumpsToField(List<NGUITrumpView> trumpViews) {
		SortTrumpViews (trumpViews);
		var center = GetFieldTrumpCenter (trumpViews.Count, true);
		for (int i = 0; i < trumpViews.Count; i++) {
			var offset = GetFieldTrumpOffset (i, trumpViews.Count);
			trumpViews [i].iTweenValueTo (center + offset, FieldTrumpRot, 0.5f);
		}
	}

	/// <summary>
	/// A count of 0 or less hides the label instead of showing "0".
	/// </summary>
	public void SetRemainingTrumpCount(int count) {
		if (count > 0) {
			m_remainingTrumpCardCountText.text = count + Util.GetString ("UNIT_TRUMP");
			m_remainingTrumpCardCountText.gameObject.SetActive (true);
		} else {
			m_remainingTrumpCardCountText.gameObject.SetActive (false);
		}

	}

	/// <summary>
	/// The base center is (0,80). With isRandom, x is jittered within a range that shrinks as the
	/// set widens: 176 - (129 + 60(n-1)) / 2, clamped to 0 and capped at 100. For n = 1 that gives
	/// 111.5, capped to 100; n = 3 gives 51.5; n = 5 gives 0. y is always jittered by up to 40
	/// either way.
	/// </summary>
	public Vector3 GetFieldTrumpCenter(int trumpCount = 1, bool isRandom = false) {
		var center = Vector3.up * 80;
		if (isRandom) {
			const float FORCE = 0.0f;
			float maxRange = (176 - (129 + (60 * (trumpCount - 1))) *0.5f) + FORCE;
			if (maxRange < 0.0f) {
				maxRange = 0.0f;
			}
			float range = Mathf.Min (maxRange, 100) + FORCE;
			center.x += UnityEngine.Random.Range (-range, range);
			center.y += UnityEngine.Random.Range (-40.0f, 40.0f);
		}
		return center;
	}

	private static readonly Quaternion FieldTrumpRot = Quaternion.Euler(new Vector3(0, 0, 0));
	/// <summary>
	/// Centers the cards on the index: with 3 cards, index 0 sits at (-60,5), index 1 at the center
	/// and index 2 at (60,-5).
	/// </summary>
	public Vector3 GetFieldTrumpOffset(int index, int count) {
		var baseOffset = (index - (count - 1) * 0.5f);
		var offset = new Vector3 (baseOffset * 60, baseOffset * -5, 0);
		return offset;
	}

	private Dictionary<int, Transform> m_orderTransformMap = new Dictionary<int, Transform>();
	private Dictionary<int, int> m_numberToActiveOrder = new Dictionary<int, int>();
	/// <summary>
	/// Order markers come from the inspector, keyed by finishing order, and unknown orders are
	/// ignored. For the player's own seat, the rank badge and card count are hidden and the marker
	/// goes to a fixed spot. For other seats, the seat info is hidden and the marker goes to the
	/// view's order position. The seat is remembered so HideOrder can clear it.
	/// </summary>
	private void DrawOrder(int number, int order) {
		Transform orderTrans = null;
		if (!m_orderTransformMap.TryGetValue (order, out orderTrans)) {
			return;
		}

		if (number == myNumber) {
			HideMyRank ();
			SetRemainingTrumpCount (0);
			orderTrans.localPosition = new Vector3(-115, -260, 0);
		} else {
			DaifugoPlayerView playerView = GetPlayerView (number);
			playerView.HideInfo ();
			orderTrans.position = playerView.GetOrderPos ();
		}
		orderTrans.gameObject.SetActive (true);
		m_numberToActiveOrder [number] = order;
	}

	private void HideOrder(int number) {
		if (!m_numberToActiveOrder.ContainsKey (number)) {
			return;
		}
		m_orderTransformMap[m_numberToActiveOrder[number]].gameObject.SetActive (false);
		m_numberToActiveOrder.Remove (number);
	}

	private int GetMyTrumpCount() {
		return m_myTrumpViews.Count;
	}

	/// <summary>
	/// x is (index - count/2) × 50 with integer division, and z is -index, so later cards sit in
	/// front. Five cards land at -100 to 100, while four land at -100 to 50. A count of 0 or less
	/// means the current hand size.
	/// </summary>
	private Vector3 GetMyTrumpPos(int index, int count = 0, float y = -160) {
		if (count <= 0) {
			count = m_myTrumpViews.Count;
		}
		return new Vector3 ((index - (count / 2)) * 50, y, -index);
	}

	private Quaternion GetMyTrumpRot(int index) {
		return Quaternion.identity;
	}

	/// <summary>
	/// Same layout as GetMyTrumpPos but at y -120, 40 units above the resting row at -160.
	/// </summary>
	private Vector3 GetSelectedMyTrumpPos(int index, int count = 0) {
		if (count <= 0) {
			count = m_myTrumpViews.Count;
		}
		return new Vector3 ((index - (count / 2)) * 50, -120, -index);
	}

	/// <summary>
	/// Does nothing while the gauge is already running, so repeated redraws do not restart the
	/// timer. The gauge runs for remainingTime and clears itself when it runs out.
	/// </summary>
	private void ShowMyTimerGauge(bool noYouban = false) {
		if (m_myTimeGauge.enabled) {
			return;
		}
		m_tranJunbanMe.gameObject.SetActive (true);
		var time = remainingTime;
		m_myTimeGauge.gameObject.SetActive (true);
		m_myTimeGauge.StartTimer (time, () => {
			ClearMyTimerGauge ();
		});
		if (!noYouban) {
			ShowEffect (DaifugoEffect.Youban);
		}
		Vibrate.Play ();
	}

	private void ClearMyTimerGauge() {
		m_myTimeGauge.Reset ();
		m_tranJunbanMe.gameObject.SetActive (false);
	}

	private void ShowPlayUI() {
		m_transPlayUI.gameObject.SetActive (true);
		UpdatePlayUI ();
	}

	private void HidePlayUI() {
		m_transPlayUI.gameObject.SetActive (false);
	}

	/// <summary>
	/// The chip tooltip is placed at the seat's screen position and destroyed after 2 s. For
	/// unknown seats it stays at the screen origin.
	/// </summary>
	private NGUIToolTip ShowChips(int number, long winChip) {
		var objChip = m_effectMapping.Instantiate (DaifugoEffect.Collect, null);
		var chip = objChip.GetComponent<NGUIToolTip> ();
		chip.transform.parent = m_panelEffectMiddle.transform;
		Vector3 point = Vector3.zero;
		if (number == myNumber) {
			point = m_cam2dNGUI.WorldToScreenPoint (m_myPlayer.transform.position);
		} else if ( m_playerViewMap.ContainsKey(number)) {
			point = m_cam2dNGUI.WorldToScreenPoint (m_playerViewMap[number].transform.position);
		}
		SoundManager.I.PlaySound (SoundId.SoundChip2, false, false, 1f);
		chip.ShowChips (m_cam2dNGUI, point, winChip);
		GameObject.Destroy (chip.gameObject, 2f);
		return chip;
	}

	protected override void OnExchangeChip (long exchangeChip) {
		GetPlayer (myNumber).Chip += exchangeChip;
		m_myPlayer.AddChip (exchangeChip, 0.7f);
	}

	/// <summary>
	/// Leaving during ChangeTrumps or Playing while seated in the round shows either the penalty
	/// message, when a penalty is set, or a lose confirmation. Otherwise the caller's arguments
	/// pass through unchanged.
	/// </summary>
	protected override void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null) {
		if ((State.ChangeTrumps == this.m_state || State.Playing == this.m_state) && this.m_isMyPlaying){
			if (0 < m_penalty) {
				CommonUIManager.I.SetMessageColor (Color.white);
				var m = Util.GetStringFormat ("DAIFUGO_ROOMOUT_MESSAGE", m_penalty);
				base.BackToCasino (isShowResult, RoomOutType.CUSTOM, m);
			} else {
				base.BackToCasino (isShowResult, RoomOutType.CONFIRM_LOSE);
			}
		} else {
			base.BackToCasino (isShowResult, roomOutType, customMessage);
		}
	}

	/// <summary>
	/// Cycles the watching label through texts 0 to 3. Text 3 stays 1 s and the others 0.5 s,
	/// giving the sequence 1, 2, 3, 0 and so on, starting from 0.
	/// </summary>
	protected override void OnUpdate() {
		base.OnUpdate ();
		if (m_transWatchingState.gameObject.activeSelf && Time.time > m_watchingStateTextNextTime) {
			if (m_watchingStateTextIndex >= 3) {
				m_watchingStateTextIndex = 0;
			} else {
				m_watchingStateTextIndex++;
			}
			if (m_watchingStateTextIndex == 3) {
				m_watchingStateTextNextTime = Time.time + 1f;
			} else {
				m_watchingStateTextNextTime = Time.time + 0.5f;
			}
			m_watchingStateText.text = Util.GetString ("DAIFUGO_WACHING_TEXT_" + m_watchingStateTextIndex);
		}
	}

	private int m_cancelTargetIndex = -1;
	private Vector3 m_mouseTapPoint = Vector3.one;
	private Vector3 m_beginDragPoint = Vector3.one;

	/// <summary>
	/// The raycast on press sets ButtonManager's hitButton before the per-state handlers read it.
	/// In states other than ChangeTrumps, Playing and Result, the hand is reset to its resting
	/// layout on every call. Button actions are handled once, on release.
	/// </summary>
	public override void HandleTouchEvent() {
		if (!CommonHandleTouchEvent ()) {
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			ButtonManager.I.Raycast (Input.mousePosition, m_cam2dNGUI);
		}
		switch (m_state) {
		case State.ChangeTrumps:
			ChangeTrumpsHandleTouchEvent ();
			break;
		case State.Playing:
			PlayingHandleTouchEvent ();
			break;
		case State.Result:
			m_selectedMyTrumpIndexes.Clear ();
			UpdateMyTrumpMask ();
			break;
		default:
			m_selectedMyTrumpIndexes = new List<int> ();
			for (int i = 0; i < m_myTrumpViews.Count; i++) {
				m_myTrumpViews [i].iTweenMoveTo (GetMyTrumpPos (i, 0, -160), 0.1f);
				m_myTrumpViews [i].SetMask (false);
			}
			UpdateMyTrumpMask ();
			UpdatePlayUI ();
			break;
		}
		if (Input.GetMouseButtonUp (0)) {
			bool onMenuClose = true;
			Button button = ButtonManager.I.hitButton;
			if (button != null) {
				// Button names follow "<Kind>_<arg>", and only the first part chooses the action.
				string[] array = button.btnName.Split (new char[]{ '_' });
				switch (array [0]) {
				case "Home":
				case "EntryNo":
					// Calls the base implementation directly, so the penalty message in this
					// class's BackToCasino override is not used here; the menu is left open.
					base.BackToCasino();
					onMenuClose = false;
					break;
				case "GoToExchange":
					simpleExchangePopup.Open (GetPlayer(myNumber).Chip, true);
					break;
				case "Help":
					ShowHelpView();
					break;
				case "Shout":
					OnlineChatListView.OpenOrClose (this.m_onlineGameType);
					break;
				case "Event":
					if (!IsOpenEventScheduleListView()) {
						eventScheduleListView.Show();
					}
					break;
				case "BtnPlayer":
					if (IsActiveWaiting()) {
						break;
					}
					// The seat number comes from the "BtnPlayer_<seat>" name set in GetPlayerView.
					int num = int.Parse (array [1]);
					DaifugoPlayerView otherPlayerView;
					if (!m_playerViewMap.TryGetValue (num, out otherPlayerView)) {
						break;
					}
					OnlinePlayer otherPlayer = GetPlayer (num);
					if (null == otherPlayer) {
						break;
					}
					if (m_isMyPlaying) {
						ShowOnlineCommuView(num, otherPlayer.UserId, otherPlayerView.Avatar);
						SoundManager.I.PlaySound (SoundId.SoundButton2, false, false, 1f);
					}
					// センキ表示中に別プレイヤータップ時は、そのプレイヤーのセンキ表示に戻る
					if (m_watchingTrumpsMap.ContainsKey (num) && m_watchingTrumpsMap [num].Count > 0) {
						ShowWatchOtherTrumps (num, false);
					}
					break;
				case "Play":
					if (this.CommitTrumps ()) {
						// The cards move to the field only when the commit was actually sent.
						PlayScene (new SceneCommitTrump ());
					}
					break;
				case "Pass":
					// Returning here also skips the menu close below.
					if (this.m_isCommitingTrumps) {
						return;
					}
					ClearMyTimerGauge ();
					HidePlayUI ();
					HideMessage ();
					ClearMyTrumpMask ();
					HidePlayerThinkingEffect ();
					ShowPlayerPass (myNumber);
					SendPass ();
					break;
				case "Back":
					if (this.m_isCommitingTrumps) {
						return;
					}
					foreach (int i in m_selectedMyTrumpIndexes) {
						var pos = GetMyTrumpPos (i, 0, -160);
						m_myTrumpViews [i].iTweenMoveTo (pos, 0.1f);
					}
					m_selectedMyTrumpIndexes.Clear ();
					UpdateMyTrumpMask ();
					UpdatePlayUI ();
					break;
				case "Rule":
					if (!IsListViewOpen ()) {
						ShowListView ();
						gameRankingView.HideButton ();
					} else {
						HideListView ();
						gameRankingView.ShowButton ();
					}
					break;
				}
			}
			if (onMenuClose) {
				m_onlineCasinoMenu.MenuClose();
			}
		}
	}

	/// <summary>
	/// Touches are handled on release and follow the player's rank. Fugo and Daifugo pick freely up
	/// to m_changeTrumpCount, and tapping a masked card clears the pick. Heimin cannot pick. Hinmin
	/// and Daihinmin have cards in m_giveTrumps preselected, may choose among m_selectTrumps, and a
	/// masked tap restores that forced selection.
	/// </summary>
	private void ChangeTrumpsHandleTouchEvent() {
		Button button = ButtonManager.I.hitButton;
		if (button == null) {
			return;
		}
		if (Input.GetMouseButtonUp (0)) {
			string[] array = button.btnName.Split (new char[]{ '_' });
			switch (array [0]) {
			case "MyTrump":
				switch (this.m_myRank) {
				case DaifugoRank.Fugo:
				case DaifugoRank.Daifugo:
					int num = int.Parse (array [1]);
					if (m_myTrumpViews [num].IsMask()) {
						m_selectedMyTrumpIndexes.Clear ();
						for (int i = 0; i < m_myTrumpViews.Count; i++) {
							m_myTrumpViews [i].iTweenMoveTo (GetMyTrumpPos (i, 0, -160), 0.1f);
							m_myTrumpViews [i].SetMask (false);
						}
					} else {
						Vector3 pos;
						if (this.m_selectedMyTrumpIndexes.Contains (num)) {
							pos = GetMyTrumpPos (num, 0, -160);
							this.m_selectedMyTrumpIndexes.Remove (num);
						} else {
							pos = GetSelectedMyTrumpPos (num);
							this.m_selectedMyTrumpIndexes.Add (num);
						}
						m_myTrumpViews [num].iTweenMoveTo (pos, 0.1f);
						// Once enough cards are picked, all others are masked so no further card
						// can be added.
						if (m_selectedMyTrumpIndexes.Count >= m_changeTrumpCount) {
							for (int i = 0; i < m_myTrumpViews.Count; i++) {
								m_myTrumpViews [i].SetMask (!m_selectedMyTrumpIndexes.Contains (i));
							}
						} else {
							ClearMyTrumpMask ();
						}
					}
					break;
				case DaifugoRank.Heimin:
					m_selectedMyTrumpIndexes.Clear ();
					for (int i = 0; i < m_myTrumpViews.Count; i++) {
						m_myTrumpViews [i].iTweenMoveTo (GetMyTrumpPos (i, 0, -160), 0.1f);
						m_myTrumpViews [i].SetMask (false);
					}
					break;
				case DaifugoRank.Daihinmin:
				case DaifugoRank.Hinmin:
					int index = int.Parse (array [1]);
					if (m_myTrumpViews [index].IsMask()) {
						m_selectedMyTrumpIndexes.Clear ();
						for (int i = 0; i < m_myTrumpViews.Count; i++) {
							var isGive = IsContainTrumps (m_myTrumpViews[i].Trump, m_giveTrumps);
							var isSelec = IsContainTrumps (m_myTrumpViews[i].Trump, m_selectTrumps);
							var isMask = (!isGive && !isSelec);
							m_myTrumpViews [i].SetMask (isMask);
							if (isGive) {
								m_selectedMyTrumpIndexes.Add (i);
								m_myTrumpViews [i].iTweenMoveTo (GetSelectedMyTrumpPos (i, 0), 0.1f);
							} else {
								m_myTrumpViews [i].iTweenMoveTo (GetMyTrumpPos (i, 0, -160), 0.1f);
							}
						}
					} else {
						var isGive = IsContainTrumps (m_myTrumpViews[index].Trump, m_giveTrumps);
						var isSelec = IsContainTrumps (m_myTrumpViews[index].Trump, m_selectTrumps);
						if (isSelec) {
							Vector3 pos;
							if (m_selectedMyTrumpIndexes.Contains (index)) {
								m_selectedMyTrumpIndexes.Remove (index);
								pos = GetMyTrumpPos (index, 0, -160);
							} else {
								m_selectedMyTrumpIndexes.Add (index);
								pos = GetSelectedMyTrumpPos (index, 0);
							}
							m_myTrumpViews [index].iTweenMoveTo (pos, 0.1f);
						} else {
							// A tap on a card in neither list re-adds every give card that is
							// missing from the selection, without moving it.
							for (int i = 0; i < m_myTrumpViews.Count; i++) {
								if (!IsContainTrumps (m_myTrumpViews [i].Trump, m_giveTrumps)) {
									continue;
								}
								if (m_selectedMyTrumpIndexes.Contains (i)) {
									continue;
								}
								m_selectedMyTrumpIndexes.Add (i);
							}
						}
						for (int i = 0; i < m_myTrumpViews.Count; i++) {
							var tempIsGive = IsContainTrumps (m_myTrumpViews [i].Trump, m_giveTrumps);
							var tempIsSelect = IsContainTrumps (m_myTrumpViews [i].Trump, m_selectTrumps);
							if (m_selectedMyTrumpIndexes.Count >= m_changeTrumpCount) {
								m_myTrumpViews [i].SetMask (!m_selectedMyTrumpIndexes.Contains (i));
							} else {
								var isMask = (!tempIsGive && !tempIsSelect);
								m_myTrumpViews [i].SetMask (isMask);
							}
						}
					}
					break;
				}
				break;
			}
		}
		// UpdateMyTrumpMask returns immediately outside Playing, so in this state only the button
		// refresh has an effect.
		this.UpdateMyTrumpMask ();
		this.UpdatePlayUI ();
	}
	/// <summary>
	/// Raises the card to the selected row after the delay and records its index.
	/// </summary>
	private void SelectTrump(int index, float delay = 0.0f) {
		var tempPos = GetSelectedMyTrumpPos (index);
		m_myTrumpViews [index].iTweenMoveTo (tempPos, 0.1f, delay);
		m_selectedMyTrumpIndexes.Add (index);
	}
	/// <summary>
	/// Returns the card to the resting row; List&lt;int&gt;.Remove removes the index value, not the
	/// position.
	/// </summary>
	private void UnSelectTrump(int index, float delay = 0.0f) {
		var tempPos = GetMyTrumpPos (index, 0, -160);
		m_myTrumpViews [index].iTweenMoveTo (tempPos, 0.1f, delay);
		m_selectedMyTrumpIndexes.Remove (index);
	}
	/// <summary>
	/// Returns -1 when nothing was hit or the button is not a hand card.
	/// </summary>
	private int GetTrumpIndex(Button button) {
		int index = -1;
		if (button != null) {
			string[] array = button.btnName.Split (new char[]{ '_' });
			switch (array [0]) {
			case "MyTrump":
				index = int.Parse (array [1]);
				break;
			}
		}
		return index;
	}
	bool m_dragging;
	bool m_moveTrump;
	bool m_trumpAssist;
	/// <summary>
	/// On press, tapping a masked card clears the selection, tapping an unselected card selects it,
	/// and tapping a selected card marks it for cancellation on release. Dragging beyond 10 pixels
	/// either moves the whole selection, once a drag starts near the field center, or selects
	/// unmasked cards the pointer slides over. Releasing near the field commits the selection;
	/// otherwise the cards return.
	/// </summary>
	private void PlayingHandleTouchEvent() {
		int index = GetTrumpIndex(ButtonManager.I.hitButton);
		if (Input.GetMouseButtonDown (0)) {
			m_mouseTapPoint = Input.mousePosition;
			if (0 <= index && index < m_myTrumpViews.Count) {
				if (m_myTrumpViews [index].IsMask()) {
					// 有効なセンキ選択がある状態で
					// 連番のボタンが1枚でも指定外のボタンであれば一枚ずつ選択モードに切り替える
					if (0 < m_selectedMyTrumpIndexes.Count) {
						m_trumpAssist = false;
						m_selectedMyTrumpIndexes.Clear();
						for (int i = 0; i < m_myTrumpViews.Count; i++) {
							m_myTrumpViews [i].iTweenMoveTo (GetMyTrumpPos (i, 0, -160), 0.1f);
						}
					}
				} else if (!m_selectedMyTrumpIndexes.Contains(index)) {
					this.SelectTrump (index);
					m_beginDragPoint = Input.mousePosition;
				} else {
					m_cancelTargetIndex = index;
					m_beginDragPoint = Input.mousePosition;
				}
				this.UpdateMyTrumpMask ();
				this.UpdatePlayUI ();
			}
		}
		// The field center without jitter, (0,80) from the low panel, is turned into screen space
		// as the drop target.
		Vector3 playerTrumpPoint = m_cam2dNGUI.WorldToScreenPoint (m_panelEffectLow.transform.position + this.GetFieldTrumpCenter (1));
		playerTrumpPoint.z = 0;
		if (Input.GetMouseButton (0)) {
			if (!m_dragging) {
				// Squared distance, so the drag starts after the pointer moves 10 pixels.
				float damp = 10 * 10;
				if (damp <= (Input.mousePosition - m_mouseTapPoint).sqrMagnitude) {
					m_dragging = true;
				}
			}
			if (m_dragging) {
				Button templHitButton = ButtonManager.I.Raycast (Input.mousePosition, m_cam2dNGUI);
				index = GetTrumpIndex (ButtonManager.I.hitButton);
				// After the selection starts moving it keeps following the pointer, even if the
				// pointer leaves the 100-pixel drop radius.
				if (m_moveTrump || (0 < m_selectedMyTrumpIndexes.Count && (Input.mousePosition - playerTrumpPoint).sqrMagnitude < 100 * 100)) {
					Vector3 m = m_cam2dNGUI.ScreenToWorldPoint (m_beginDragPoint);
					Vector3 m2 = m_cam2dNGUI.ScreenToWorldPoint (Input.mousePosition);
					Vector3 diff = m2 - m;
					foreach (var index2 in m_selectedMyTrumpIndexes) {
						if (index2 >= m_myTrumpViews.Count) {
							continue;
						}
						m_myTrumpViews [index2].transform.localPosition = GetSelectedMyTrumpPos (index2) + diff;
					}
					m_moveTrump = true;
				} else
				if (0 <= index && index < m_myTrumpViews.Count) {
					if (!m_myTrumpViews [index].IsMask() && !m_selectedMyTrumpIndexes.Contains (index)) {
						this.SelectTrump (index);
						m_beginDragPoint = Input.mousePosition;
						this.UpdateMyTrumpMask ();
						this.UpdatePlayUI ();
					}
				}
			}
		}
		if (Input.GetMouseButtonUp (0)) {
			if (m_dragging) {
				bool useTrump = false;
				if ((Input.mousePosition - playerTrumpPoint).sqrMagnitude < 100 * 100) {
					useTrump = CommitTrumps ();
					if (useTrump) {
						foreach (int i in m_selectedMyTrumpIndexes) {
							if (i >= m_myTrumpViews.Count) {
								continue;
							}
							m_myTrumpViews [i].transform.localScale = Vector3.one;
						}
					}
				}
				if (!useTrump) {
					BackSelectedMyTrumps ();
				}
			} else if (m_cancelTargetIndex == index && m_beginDragPoint != Vector3.zero && m_selectedMyTrumpIndexes.Contains(index)) {
				if (m_trumpAssist) {
					// Walks backwards because UnSelectTrump removes entries from the list, and
					// staggers the cards by 0.03 s.
					for (int i = m_selectedMyTrumpIndexes.Count - 1; 0 <= i; i--) {
						UnSelectTrump (m_selectedMyTrumpIndexes [i], 0.03f * i);
					}
				} else {
					UnSelectTrump (index);
				}
			}
			// The drag state is reset on every release, so the next press starts clean.
			m_dragging = false;
			m_moveTrump = false;
			m_cancelTargetIndex = -1;
			m_mouseTapPoint = Vector3.zero;
			m_beginDragPoint = Vector3.zero;
			this.UpdateMyTrumpMask ();
			this.UpdatePlayUI ();
		}
	}

	/// <summary>
	/// Matches by suit and number rather than by reference.
	/// </summary>
	private bool IsContainTrumps(Trump trump, List<Trump> trumpList) {
		if (trump == null || trumpList == null) {
			return false;
		}
		for (int i = 0; i < trumpList.Count; i++) {
			if (trumpList [i].suit == trump.suit && trumpList [i].number == trump.number) {
				return true;
			}
		}
		return false;
	}

	public bool IsListViewOpen() {
		return ((m_ruleListView != null) && m_ruleListView.isOpen);
	}

	public void ShowListView() {
		if (IsListViewOpen()) {
			return;
		}
		if (m_ruleListView != null) {
			m_ruleListView.Show();
		}
	}

	public void HideListView() {
		if (!IsListViewOpen()) {
			return;
		}
		if (m_ruleListView != null) {
			m_ruleListView.Hide();
		}
	}

	protected override void Awake() {
		base.Awake ();
		this.m_alterBundleBgmIds = new List<BgmId> {
			BgmId.M23,
			BgmId.M24,
			BgmId.M25,
			BgmId.M26,
		};
	}

	/// <summary>
	/// Creates the effect mapping with three depth panels and four seat views. The creation order
	/// fixes the m_playerViews indexes that GetPlayerIndex returns: index 0 is (-380,30), and
	/// indexes 2 and 3 are the seats at positive x. Rule and order markers start hidden, and the
	/// time gauge is created and reset.
	/// </summary>
	public override void OnInit(object param) {
		base.OnInit (param);
		m_effectMapping = new GameObjectMapping<DaifugoEffect, DaifugoEffectPrefab> (m_effectPrefabs);
		m_effectMapping.AddDepthPriority (DepthPriority.Low, m_panelEffectLow);
		m_effectMapping.AddDepthPriority (DepthPriority.Normal, m_panelEffectMiddle);
		m_effectMapping.AddDepthPriority (DepthPriority.High, m_panelEffectHigh);

		Vector3[] posArray = new Vector3[] {
			new Vector3 (-380, 30, 0),
			new Vector3 (-320, 210, 0),
			new Vector3 (320, 210, 0),
			new Vector3 (380, 30, 0),
		};

		Util.GetResourceObject<NGUIGamePlayerBase>(ref m_myPlayer, "prefabs/casino/GamePlayer", m_transMyPlayerParent, Vector3.zero);
		// The extra UIPanel component is removed, so the player prefab is drawn by the enclosing
		// NGUI panel.
		UIPanel panel = m_myPlayer.GetComponent<UIPanel> ();
		if (null != panel) {
			GameObject.Destroy (panel);
		}
		m_myPlayer.transform.Initialize ();
		this.m_myPlayer.SetUiCamera (m_cam2dNGUI);

		foreach (Vector3 pos in posArray) {
			DaifugoPlayerView playerView = Util.InstantiateResource<DaifugoPlayerView> ("Prefabs/Casino/DaifugoPlayer");
			playerView.transform.parent = m_panelEffectLow.transform;
			playerView.transform.localScale = Vector3.one;
			playerView.transform.localPosition = pos;
			// The last argument tells the view whether it sits on the right side, where x is
			// positive.
			playerView.Init (m_cam2dNGUI, m_effectMapping.Instantiate (DaifugoEffect.Junban, null), pos.x > 0);
			m_playerViews.Add (playerView);
		}

		// 状態表示初期化
		foreach (StateSpriteInfo stateSpriteInfo in m_stateSpriteInfos) {
			m_stateSrptieMap [stateSpriteInfo.state] = stateSpriteInfo.sprite;
		}

		// ルール表示初期化
		foreach (RuleTransformInfo ruleTransInfo in m_ruleTransformInfos) {
			m_ruleTransformMap [ruleTransInfo.rule] = ruleTransInfo.trans;
			ruleTransInfo.trans.gameObject.SetActive (false);
		}

		foreach (OrderTransformInfo orderTransInfo in m_orderTransformInfos) {
			m_orderTransformMap [orderTransInfo.order] = orderTransInfo.trans;
			orderTransInfo.trans.gameObject.SetActive (false);
		}
		m_numberToActiveOrder.Clear ();

		m_winChipText.text = "0";
		HideMessage ();

		m_transPlayUI.gameObject.SetActive (false);

		GameObject obj = m_effectMapping.Instantiate (DaifugoEffect.JunbanMe, m_tranJunbanMe);
		obj.transform.localPosition = Vector3.zero;
		m_tranJunbanMe.gameObject.SetActive (false);

		InitEffect (new DaifugoEffect[]{
			DaifugoEffect.Youban,
			DaifugoEffect.WholeKakumei,
			DaifugoEffect.WholeHachigiri,
			DaifugoEffect.WholeElevenBack,
			DaifugoEffect.WholeLockSuit,
			DaifugoEffect.BoradReverse,
			DaifugoEffect.WholeDaifugo,
			DaifugoEffect.WholeFugo,
			DaifugoEffect.WholeHeimin,
			DaifugoEffect.WholeHinmin,
			DaifugoEffect.WholeDaihinmin,
			DaifugoEffect.WholeGameStart,
			DaifugoEffect.WholeChangeTrump,
			DaifugoEffect.WholeKinshiAgari,
			DaifugoEffect.WholeKakumeiGaeshi,
			DaifugoEffect.WholeSpaceThree,
			DaifugoEffect.WholeMiyakoOchi,
			DaifugoEffect.WholeLockNumber,
			DaifugoEffect.WholeMiyakoOchiSmall,
		});
		this.AddLoadingAssetBundleLabels (new List<AssetBundleLabel> {
			AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
			AssetBundleLabel.Sprites__OnlineGame__Trumps,
			AssetBundleLabel.Sprites__OnlineGame__TrumpSlash,
			AssetBundleLabel.Sprites__OnlineDaifugo__Bg,
			AssetBundleLabel.Sprites__OnlineDaifugo__UI,
			AssetBundleLabel.Sprites__OnlineCasino__DaifugoRuleSelect,
			AssetBundleLabel.Effects__Casino__OnlineDaifugo
		});
		this.AddLoadingSeAndJingleAssetBundleLabels (new List<AssetBundleLabel>{
			AssetBundleLabel.Sounds__Jingle__OnlineDaifugo
		});

		Util.GetResourceObject<NGUITimeGauge>(ref m_myTimeGauge, "prefabs/casino/TimeGauge", m_myTimeGaugeParent, Vector3.zero);
		m_myTimeGauge.Init (this.m_uiType);
		panel = m_myTimeGauge.GetComponent<UIPanel> ();
		if (null != panel) {
			GameObject.Destroy (panel);
		}
		m_myTimeGauge.transform.Initialize ();
		m_myTimeGauge.Reset ();

		this.m_transMyEntryInfo.gameObject.SetActive (false);
		this.m_transWatchingState.gameObject.SetActive (false);
		this.m_transWatchingIcon.gameObject.SetActive (false);
	}

	/// <summary>
	/// Runs after the asset bundles have loaded, so the sprites and the rank effects can be bound
	/// here. Setting the Heimin rank and then hiding its badge sets the default tablecloth and
	/// music without showing a rank.
	/// </summary>
	protected override void OnLoaded (object param) {
		base.OnLoaded (param);

		this.m_objEffectMap[DaifugoEffect.WholeDaifugo].gameObject.GetComponent<GameObjectBundleHelper> ().SetBundle ();
		this.m_objEffectMap[DaifugoEffect.WholeFugo].gameObject.GetComponent<GameObjectBundleHelper> ().SetBundle ();
		this.m_objEffectMap[DaifugoEffect.WholeHeimin].gameObject.GetComponent<GameObjectBundleHelper> ().SetBundle ();
		this.m_objEffectMap[DaifugoEffect.WholeHinmin].gameObject.GetComponent<GameObjectBundleHelper> ().SetBundle ();
		this.m_objEffectMap[DaifugoEffect.WholeDaihinmin].gameObject.GetComponent<GameObjectBundleHelper> ().SetBundle ();
		this.m_objEffectMap[DaifugoEffect.WholeDaifugo].gameObject.AddComponent<ParticleScaleHelper> ();
		this.m_objEffectMap[DaifugoEffect.WholeFugo].gameObject.AddComponent<ParticleScaleHelper> ();
		this.m_objEffectMap[DaifugoEffect.WholeHeimin].gameObject.AddComponent<ParticleScaleHelper> ();
		this.m_objEffectMap[DaifugoEffect.WholeHinmin].gameObject.AddComponent<ParticleScaleHelper> ();
		this.m_objEffectMap[DaifugoEffect.WholeDaihinmin].gameObject.AddComponent<ParticleScaleHelper> ();
		m_ruleListView.Init ();
		m_ruleListView.ActivateRules (m_rules);
		LocalDataManager.I.InsertCasinoPlayHistory (OnlineGame.Type.Daifugo);
		m_bgSpriteRenderer.sprite = AssetBundleManager.I.Get <UnityEngine.Sprite>(AssetBundleLabel.Sprites__OnlineDaifugo__Bg, "daifugo_BG");

		SetMyRank (DaifugoRank.Heimin);
		HideMyRank ();
	}

	/// <summary>
	/// Each listed effect is created once, hidden and stored by type, so ShowEffect reuses it
	/// instead of creating a new object. The board reversal effect sits under the background, and
	/// the others sit on the high panel.
	/// </summary>
	private void InitEffect(DaifugoEffect[] effectTypes) {
		foreach (DaifugoEffect effectType in effectTypes) {
			Transform tranParent = m_panelEffectHigh.transform;
			switch (effectType) {
			case DaifugoEffect.BoradReverse:
				tranParent = m_transBackground;
				break;
			}
			GameObject obj = m_effectMapping.Instantiate (effectType, tranParent);
			obj.transform.localPosition = Vector3.back * 200f;
			obj.transform.gameObject.SetActive (false);
			m_objEffectMap [effectType] = obj.transform;
		}
	}
	private Dictionary<DaifugoEffect, Transform> m_objEffectMap = new Dictionary<DaifugoEffect, Transform> ();
	const int BgmTypeMain = 0;
	const int BgmTypeFugo = 1;
	const int BgmTypeHinmin = 2;
	const int BgmTypeKakumei = 3;
	protected override BgmId GetMainBgmId() {
		return this.GetBgmId (BgmTypeMain);
	}

	protected bool CanThrowChipFunc(int chip) {
		return false;
	}

	/// <summary>
	/// Fugo and Daifugo play music type 1, Hinmin and Daihinmin type 2, and any other rank the main
	/// music.
	/// </summary>
	private void PlayNormalBgm() {
		var bgmType = BgmTypeMain;
		switch(this.m_myRank) {
		case DaifugoRank.Fugo:
		case DaifugoRank.Daifugo:
			bgmType = BgmTypeFugo;
			break;
		case DaifugoRank.Daihinmin:
		case DaifugoRank.Hinmin:
			bgmType = BgmTypeHinmin;
			break;
		}
		SoundManager.I.PlayBgm (this.GetBgmId (bgmType), false, 1.8f);
	}

	private void PlayKakumeiBgm() {
		SoundManager.I.PlayBgm (this.GetBgmId (BgmTypeKakumei), false, 1.8f);
	}


	private Dictionary<State, Sprite> m_stateSrptieMap = new Dictionary<State, Sprite>(); 

	private Dictionary<DaifugoRule, Transform> m_ruleTransformMap = new Dictionary<DaifugoRule, Transform>();

	[SerializeField]
	UI2DSprite m_stateView;
	[Serializable]
	public class StateSpriteInfo {
		public State state;
		public Sprite sprite;
	}
	[SerializeField]
	private StateSpriteInfo[] m_stateSpriteInfos;

	[Serializable]
	public class RuleTransformInfo {
		public DaifugoRule rule;
		public Transform trans;

	}
	[SerializeField]
	private RuleTransformInfo[] m_ruleTransformInfos;

	[Serializable]
	public class OrderTransformInfo {
		public int order;
		public Transform trans;
	}
	[SerializeField]
	private OrderTransformInfo[] m_orderTransformInfos;

	[SerializeField]
	private Transform m_tranJunbanMe;

	[SerializeField]
	private Transform m_transBackground;

	private NGUIGamePlayerBase m_myPlayer; // meView

	[SerializeField]
	private SpriteRenderer m_bgSpriteRenderer;

	[SerializeField]
	private SpriteRenderer m_bgPartSpriteRenderer;

	[SerializeField]
	private Transform m_transMyPlayerParent;

	private NGUITimeGauge m_myTimeGauge;

	[SerializeField]
	private Transform m_myTimeGaugeParent;

	private Dictionary<int,DaifugoPlayerView> m_playerViewMap; // playerViews

	private List<DaifugoPlayerView> m_playerViews = new List<DaifugoPlayerView>();

	[SerializeField]
	private UILabel m_winChipText;

	[SerializeField]
	private GameObject m_winChipIcon;

	[SerializeField]
	private UILabel m_messageText;

	[SerializeField]
	private Transform m_transMyEntryInfo; // meStay

	[SerializeField]
	private UILabel m_myEntryRankText; // meStay

	private long m_entryBet;
	private bool m_showedShortChipErrorPopup;
	[SerializeField]
	private UILabel m_myEntryBetText; // meStay

	[SerializeField]
	private UI2DSprite m_myRankSprite;

	[SerializeField]
	private Transform m_transPlayUI; // buttons

	[SerializeField]
	private Transform m_transBtnPlayMask; // buttons.play.mask

	[SerializeField]
	private Collider m_btnPlayCollider; // buttons.play.box

	[SerializeField]
	private Transform m_transBtnPass; // buttons.pass

	[SerializeField]
	private Transform m_transBtnBack; // buttons.back

	/// <summary>
	/// Starts true so the first ShowUI draws the UI.
	/// </summary>
	private bool m_updateUI = true;

	[SerializeField]
	private UILabel m_remainingTrumpCardCountText; // heapInfo

	[SerializeField]
	private DaifugoRuleListView m_ruleListView; // rule

	[SerializeField]
	private List<Trump.Suit> m_lockSuits = new List<Trump.Suit>();

	[SerializeField]
	private List<DaifugoRule> m_rules = new List<DaifugoRule>();

	[SerializeField]
	private HashSet<DaifugoRule> m_activeRules = new HashSet<DaifugoRule> ();

	/// <summary>
	/// Null means the field is empty: at game start or after a reset. Otherwise it holds the last
	/// played set, sorted.
	/// </summary>
	private List<Trump> m_lastFieldTrumps;

	[SerializeField]
	private TrumpSet m_lastFieldTrumpSet;

	public enum State {
		Idle,
		Entry,
		ChangeTrumps,
		Playing,
		Result,
	}

	public enum TrumpSet {
		Invalid,
		SameNumber,
		ContinuousNumber,
	}

	/// <summary>
	/// 0 means no lock. 100 and 101 are the sentinel constants above, and any other positive value
	/// is the locked card number.
	/// </summary>
	[SerializeField]
	private int m_lockNumber;

	private Dictionary<int, DaifugoRank> m_numberAndRankMap = new Dictionary<int, DaifugoRank>();

	private int m_playerThinkingEffectPlayerNumber;
	private GameObject m_playerThinkingEffect;

	private Dictionary<int, GameObject> m_playerShowPassEffectMap = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> m_playerHidePassEffectMap = new Dictionary<int, GameObject>();

	private List<Trump> m_giveTrumps = new List<Trump>();
	private List<Trump> m_selectTrumps = new List<Trump>();

	private GameWaiting m_gameWaiting;
	[SerializeField]
	private Transform m_parentWaiting;
	protected bool IsActiveWaiting() {
		return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
	}
	/// <summary>
	/// Updates the message when the banner is already up. Otherwise it creates the banner and
	/// disables the shout button while it shows.
	/// </summary>
	private void ShowWaiting(string messageKey) {
		if (IsActiveWaiting()) {
			m_gameWaiting.SetMessageKey(messageKey);
		} else {
			Util.GetResourceObject<GameWaiting> (ref m_gameWaiting, "Prefabs/Casino/Waiting");
			m_gameWaiting.transform.Initialize (m_parentWaiting);
			m_gameWaiting.SetMessageKey (messageKey);
			m_gameWaiting.Show();
			DeactivateShoutButton (true);
		}
	}
	private void HideWaiting() {
		if (m_gameWaiting != null) {
			Destroy (m_gameWaiting.gameObject);
		}
		ActivateShoutButton ();
	}

	protected override OnlineChatView.Param GetOnlineChatViewParam() {
		return new OnlineChatView.Param (
			m_cam2dNGUI,
			this.GetDepthPriorityPanel (DepthPriority.High),
			this.m_effectButtonParent,
			this.m_effectChatParent,
			this.m_effectCrapParent,
			this.m_effectPresentParent,
			this.m_effectHappyParent
		);
	}

	private long m_penalty;
	private int m_watchingPlayerNum;
	private bool m_playingSceneWatchOtherTrumps;
	private int m_watchingStateTextIndex;
	private float m_watchingStateTextNextTime;

	[SerializeField]
	private Transform m_transWatchingTrumps;

	[SerializeField]
	private Transform m_transWatchingState;

	[SerializeField]
	private UILabel m_watchingStateText;

	[SerializeField]
	private Transform m_transWatchingIcon;

	[SerializeField]
	private Transform m_effectButtonParent;
	[SerializeField]
	private Transform m_effectChatParent;
	[SerializeField]
	private Transform m_effectCrapParent;
	[SerializeField]
	private Transform m_effectPresentParent;
	[SerializeField]
	private Transform m_effectHappyParent;

	protected override OnlineChatPosition GetOnlineChatPosition(int number) {
		if (number == myNumber) {
			// The point is pushed forward by 50 along z before projection, and the chat bubble
			// grows from its bottom-left corner.
			var point = m_cam2dNGUI.WorldToScreenPoint (m_myPlayer.avatar.transform.position + Vector3.forward * 50);
			return new OnlineChatPosition (point, OnlineChatView.Pivot.BottomLeft);
		} else {
			DaifugoPlayerView playerView = m_playerViewMap [number];
			var p = playerView.transform.position + Vector3.up * 80;
			var point = m_cam2dNGUI.WorldToScreenPoint(p);
			return new OnlineChatPosition (point, OnlineChatView.Pivot.Center);
		}
	}
	protected override OnlineChatPosition GetOnlineCommuPosition(int number) {
		if (number == myNumber) {
			var p = m_myPlayer.avatar.transform.position;
			var point = m_cam2dNGUI.WorldToScreenPoint (p);
			return new OnlineChatPosition (point, OnlineChatView.Pivot.Center);
		} else {
			var playerView = m_playerViewMap [number];
			// Returns null for an empty seat, so no popup is placed there.
			if(playerView.IsEmpty()) {
				return null;
			}
			var p = playerView.Avatar.transform.position;
			var point = m_cam2dNGUI.WorldToScreenPoint(p);
			return new OnlineChatPosition (point, OnlineChatView.Pivot.Center);
		}
	}

	public override Vector3 GetOnlineCommuChipOffset() {
		return new Vector3 (-45, -70, 0);
	}
	protected override ModelThumbnailView GetModelThumbnailView(int number) {
		if (number == myNumber) {
			return m_myPlayer.avatar.GetComponent<ModelThumbnailView>();
		}
		foreach (var pair in m_playerViewMap) {
			if (pair.Key == number) {
				return pair.Value.Avatar;
			}
		}
		return null;
	}

	protected override NGUIGameResultPopup GetGameResultPopup() {
		if (m_gameResultPopup == null) {
			m_gameResultPopup = NGUIGameResultPopup.CreateNGUIGameResultPopup (m_transOverlay, false);
			m_gameResultPopup.HandleTouchCamera = m_cam2dNGUI;
		}
		return m_gameResultPopup;
	}

	protected override string GetCasinoHelpUrl () {
		return "/help/daifugo";
	}

	private void ShowEffect(DaifugoEffect effectType) {
		StartCoroutine (ShowEffectCoroutine (effectType, Vector3.zero, Vector3.one));
	}

	private void ShowEffect(DaifugoEffect effectType, Vector3 pos) {
		StartCoroutine (ShowEffectCoroutine (effectType, pos, Vector3.one));
	}

	private void ShowEffect(DaifugoEffect effectType, Vector3 pos, Vector3 scale) {
		StartCoroutine (ShowEffectCoroutine (effectType, pos, scale));
	}

	/// <summary>
	/// Deactivating and waiting one frame before reactivating restarts the effect even if it was
	/// already showing. The four rule effects then fly toward their rule marker through
	/// DaifugoEffectHelper.
	/// </summary>
	IEnumerator ShowEffectCoroutine(DaifugoEffect effectType, Vector3 pos, Vector3 scale) {
		Transform effect = m_objEffectMap [effectType];
		effect.localPosition = pos;
		effect.localScale = scale;
		effect.gameObject.SetActive (false);
		yield return 0;
		effect.gameObject.SetActive (true);
		var helper = effect.GetComponent<DaifugoEffectHelper> ();
		if (helper != null) {
			Vector3 targetPos;
			switch (effectType) {
			case DaifugoEffect.WholeKakumei:
				targetPos = m_ruleTransformMap[DaifugoRule.Kakumei].position;
				helper.PlayEffect (targetPos, 1.33f, 0.33f);
				break;
			case DaifugoEffect.WholeElevenBack:
				targetPos = m_ruleTransformMap[DaifugoRule.ElevenBack].position;
				helper.PlayEffect (targetPos, 1.33f, 0.33f);
				break;
			case DaifugoEffect.WholeLockSuit:
				targetPos = m_ruleTransformMap[DaifugoRule.LockSuit].position;
				helper.PlayEffect (targetPos, 1.33f, 0.33f);
				break;
			case DaifugoEffect.WholeLockNumber:
				targetPos = m_ruleTransformMap[DaifugoRule.LockNumber].position;
				helper.PlayEffect (targetPos, 1.33f, 0.33f);
				break;
			}
		}
	}

	private void ShowMessage(string text) {
		m_messageText.text = text;
		m_messageText.gameObject.SetActive (true);
	}	

	private void HideMessage() {
		m_messageText.gameObject.SetActive (false);
	}

	protected override IEnumerator ShowGameStartEffect() {
		yield return StartCoroutine (PlayGameStartEffect (m_gameStartEffect, m_panelEffectHigh.transform, GetDepthPriorityPanel (DepthPriority.Higher)));
	}

	protected override void OnStartLiveRanking() {
		base.OnStartLiveRanking ();
		ShowLiveRankingEffect (m_panelEffectHigh.transform, GetDepthPriorityPanel (DepthPriority.Higher));
	}

	/// <summary>
	/// Converts a seat number to a view index counted from the seat after the player's own. For
	/// example, with myNumber 4: seat 5 gives 0, seat 1 gives 1 - 4 - 1 = -4, plus 5 = 1, and seat
	/// 3 gives 3.
	/// </summary>
	protected int GetPlayerIndex(int number) {
		int idx = number - myNumber - 1;
		if (idx < 0) {
			idx += 5;
		}
		return idx;
	}

	public class SceneInPlayer : Scene {
		private OnlinePlayer m_player;
		public SceneInPlayer(OnlinePlayer player) {
			m_player = player;
		}
		/// <summary>
		/// Updates the seat right away and ends, so the queue moves on in the same frame.
		/// </summary>
		public void Play(OnlineDaifugoController ctrl) {
			if (m_player.number == ctrl.myNumber) {
				ctrl.m_myPlayer.SetPlayer(m_player, false);
			} else {
				DaifugoPlayerView playerView = ctrl.GetPlayerView (m_player.number);
				playerView.SetPlayer (m_player);
				playerView.SetWait ();
			}
			ctrl.EndScene ();
		}
	}

	public class SceneOutPlayer : Scene {
		private int m_number;
		public SceneOutPlayer(int number) {
			m_number = number;
		}
		/// <summary>
		/// Clears every marker tied to the seat: its view, thinking effect, pass marker and order
		/// marker.
		/// </summary>
		public void Play(OnlineDaifugoController ctrl) {
			if (ctrl.m_playerViewMap.ContainsKey (m_number)) {
				DaifugoPlayerView playerView = ctrl.m_playerViewMap [m_number];
				playerView.SetEmpty ();
			}
			if (m_number == ctrl.m_playerThinkingEffectPlayerNumber) {
				ctrl.HidePlayerThinkingEffect ();
			}
			if (ctrl.m_playerShowPassEffectMap.ContainsKey(m_number)) {
				ctrl.HidePlayerPass (m_number);
			}
			ctrl.HideOrder (m_number);
			ctrl.EndScene ();
		}
	}

	public class SceneIn : Scene {
		private Dictionary<string, object> m_dic;
		public SceneIn(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		/// <summary>
		/// Rebuilds the table for a player joining mid-round: ranks, active rules, field piles,
		/// card counts, the pot, finishing orders and known hands.
		/// </summary>
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.ParseRanks (m_dic);
			ctrl.DrawActiveRule (ctrl.ParseActiveRules (m_dic), false);
			object obj = null;
			if (m_dic.TryGetValue ("fieldTrumps", out obj)) {
				List<string> stringTrumps = Util.ConvertListString (obj);
				for (int i = 0; i < stringTrumps.Count; i++) {
					List<Trump> trumps = Trump.ParseTrumps (stringTrumps [i]);
					var centerPos = ctrl.GetFieldTrumpCenter (trumps.Count, true);
					for (int j = 0; j < trumps.Count; j++) {
						var offset = ctrl.GetFieldTrumpOffset (j, trumps.Count);
						NGUITrumpView view = NGUITrumpView.InstantiateTrumpView (NGUITrumpView.Design.Slash, ctrl.m_panelEffectLow.gameObject.layer, j + 100);
						view.SetTrump (trumps [j]);
						view.transform.parent = ctrl.m_panelEffectLow.transform;
						view.transform.localPosition = centerPos + offset;
						// Every pile except the last is masked, so only the most recent play looks
						// active.
						if (i < stringTrumps.Count - 1) {
							view.SetMask (true);
						}
						ctrl.m_fieldTrumpViews.Add (view);
					}
				}
			}

			//枚数表示
			Dictionary<string, object> trumpCounts = Util.ParseDictionary(m_dic, "trumpCounts");
			if (null != trumpCounts) {
				foreach (var trumpCount in trumpCounts) {
					int number = int.Parse (trumpCount.Key);

					if (number == ctrl.myNumber) {
						continue;
					}
					DaifugoPlayerView view = null;
					if (ctrl.m_playerViewMap.TryGetValue (number, out view)) {
						view.SetRemainingTrumpCount (Util.ConvertInt (trumpCount.Value));
					}
				}
			}
			// The player's own count label is hidden, since a player who joins here has no hand.
			ctrl.SetRemainingTrumpCount (0);
			long winChip = Util.ParseLong (m_dic, "winChip");
			ctrl.m_winChipText.text = winChip.ToString();
			//順番表示
			Dictionary<string, object> dicOrder = Util.ParseDictionary(m_dic, "orders");
			foreach (var order in dicOrder) {
				int number = int.Parse (order.Key);
				int iOrder = Util.ConvertInt (order.Value);
				ctrl.DrawOrder (number, iOrder);
			}

			ctrl.ParseWatchingTrumps (m_dic);
			ctrl.EndScene();
		}
	}

	public class SceneEntry : Scene {
		private Dictionary<string, object> m_dic;
		public SceneEntry(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneEntryCoroutine (ctrl));
		}
		/// <summary>
		/// Reveals next-round bets from highest to lowest. Seats with the same bet appear together,
		/// with a 0.4 s pause whenever the amount changes.
		/// </summary>
		IEnumerator SceneEntryCoroutine(OnlineDaifugoController ctrl) {
			ctrl.ParseRanks (m_dic, "nextRanks");
			ctrl.m_penalty = Util.ParseLong (m_dic, "penalty");
			object obj = null;
			if (m_dic.TryGetValue("nextBets", out obj)) {
				var nextBets = new List<NextBet>();
				Dictionary<string, object> dic = obj as Dictionary<string, object>;

				foreach (var numAndBet in dic) {
					int number = int.Parse (numAndBet.Key);
					long bet = Util.ConvertLong (numAndBet.Value);
					nextBets.Add(new NextBet(number, bet));
				}
				nextBets.Sort();
				long beforeBet = 0;
				foreach (var nextBet in nextBets) {
					if (beforeBet != 0 && beforeBet != nextBet.bet) {
						yield return new WaitForSeconds (0.4f);
					}
					// Long integer division sets the punch size: bet 300 with penalty 100 gives
					// 3/2 = 1, plus 1, so 2; bet 100 gives 1/2 = 0, plus 1, so 1. With no penalty
					// the scale is 1.
					float scale = (ctrl.m_penalty > 0) ? (nextBet.bet / ctrl.m_penalty) / 2 + 1 : 1;
					if (nextBet.number == ctrl.myNumber) {
						if (ctrl.m_entryBet != nextBet.bet || !ctrl.m_transMyEntryInfo.gameObject.activeSelf) {
							ctrl.m_entryBet = nextBet.bet;
							ctrl.m_myEntryBetText.text = nextBet.bet.ToString ();
							ctrl.m_transMyEntryInfo.gameObject.SetActive (true);
							iTween.PunchScale (ctrl.m_transMyEntryInfo.gameObject, Vector3.one * scale, 1f);
						}
					} else if (ctrl.m_playerViewMap.ContainsKey (nextBet.number)) {
						DaifugoPlayerView playerView = ctrl.m_playerViewMap [nextBet.number];
						playerView.ShowEntryInfo (nextBet.bet, scale);
					}
					beforeBet = nextBet.bet;
				}
			}
			ctrl.EndScene ();
		}
		private class NextBet : System.IComparable {
			public int number;
			public long bet;
			public NextBet(int number, long bet) {
				this.number = number;
				this.bet = bet;
			}
			/// <summary>
			/// Sorts by bet in descending order.
			/// </summary>
			public int CompareTo(object obj) {
				var dist = ((NextBet)obj).bet - this.bet;
				if (dist > 0) {
					return 1;
				} else if (dist < 0) {
					return -1;
				}
				return 0;
			}
		}
	}

	public class SceneStart : Scene {
		private Dictionary<string, object> m_dic;
		public SceneStart(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneStartCoroutine (ctrl));
		}
		private class StartBet : System.IComparable {
			public int number;
			public long bet;
			public Vector3 pos;
			public StartBet(int number, long bet, Vector3 pos) {
				this.number = number;
				this.bet = bet;
				this.pos = pos;
			}
			/// <summary>
			/// Descending by bet, then ascending by seat number.
			/// </summary>
			public int CompareTo(object obj) {
				var that = (StartBet)obj;
				if (this.bet != that.bet) {
					var dist = (that.bet - this.bet);
					if (dist > 0) {
						return 1;
					} else {
						return -1;
					}
				}
				return this.number - that.number;
			}
		}
		/// <summary>
		/// Collects the bets, marks whether the player takes part, flies chips to the pot in groups
		/// by bet amount and hides the entry info. It then deals the sorted hand one card every 0.1
		/// s and, during ChangeTrumps, prepares the exchange selection.
		/// </summary>
		IEnumerator SceneStartCoroutine(OnlineDaifugoController ctrl) {
			ctrl.ParseRanks (m_dic);
			var dicBet = Util.ParseDictionary (m_dic, "bets");
			ctrl.m_isMyPlaying = false;
			List<StartBet> startBets = new List<StartBet>();
			Dictionary<int, Vector3> numberAndPosMap = new Dictionary<int, Vector3>();
			foreach (var numBet in dicBet) {
				int number = int.Parse (numBet.Key);
				long bet = Util.ConvertLong (numBet.Value);
				if (number == ctrl.myNumber) {
					numberAndPosMap.Add (number, ctrl.m_myPlayer.transform.position);
					ctrl.m_TotalBetChip += bet;
					ctrl.m_isMyPlaying = true;
					startBets.Add(new StartBet(number, bet, ctrl.m_myPlayer.transform.position));
				} else if (ctrl.m_playerViewMap.ContainsKey (number)) {
					DaifugoPlayerView playerView = ctrl.m_playerViewMap [number];
					numberAndPosMap.Add (number, playerView.transform.position);
					startBets.Add(new StartBet(number, bet, playerView.transChipIconPos.position));
				}
			}
			// A player who is in the round cannot exchange chips, and the waiting banner closes.
			if (ctrl.m_isMyPlaying) {
				ctrl.DisableExchange ();
				ctrl.HideWaiting ();
			}

			startBets.Sort ();
			var endPos = ctrl.m_winChipIcon.transform.position;
			const float time = 0.5f;
			long beforeBet = 0;
			foreach (var startBet in startBets) {
				if (beforeBet != 0 && beforeBet != startBet.bet) {
					SoundManager.I.PlaySound (SoundId.SoundDajyare, false, false, 1f);
					yield return new WaitForSeconds (0.5f);
				}
				var chipObj = ctrl.m_effectMapping.Instantiate (DaifugoEffect.Chip, ctrl.m_panelEffectMiddle.transform);
				chipObj.transform.localScale = Vector3.one;
				chipObj.transform.position = startBet.pos;
				iTween.MoveTo (chipObj, iTween.Hash (
						"position", endPos,
						"time", time,
						"easeType", iTween.EaseType.easeInOutSine
				));
				GameObject.Destroy (chipObj, time);
				beforeBet = startBet.bet;
			}
			SoundManager.I.PlaySound (SoundId.SoundDajyare, false, false, 1f);
			yield return new WaitForSeconds (0.5f);
			ctrl.m_transMyEntryInfo.gameObject.SetActive (false);
			foreach (var numPlayerView in ctrl.m_playerViewMap) {
				numPlayerView.Value.HideEntryInfo ();
				// Seats that placed no bet are set back to waiting.
				if (!dicBet.ContainsKey (numPlayerView.Key.ToString ())) {
					numPlayerView.Value.SetWait ();
				}
			}
			long winChip = Util.ParseLong (m_dic, "winChip");
			ctrl.m_winChipText.text = winChip.ToString ();
			ctrl.DrawUserChips (m_dic);

			SoundManager.I.PlaySound (SoundId.SoundChip2, false, false, 1f);
			ctrl.m_lastFieldTrumps = null;

			yield return new WaitForSeconds (1f);
			object obj = null;
			if (m_dic.TryGetValue ("myTrumps", out obj)) {
				List<Trump> myTrumps = Trump.ParseTrumps (obj as string);
				OnlineDaifugoController.SortTrumps (myTrumps);
				for (int i = 0; i < myTrumps.Count; i++) {
					string btnName = "MyTrump_" + i;
					NGUITrumpView view = NGUITrumpView.InstantiateTrumpView (NGUITrumpView.Design.Slash, ctrl.m_panelEffectLow.gameObject.layer, i + 100, btnName);
					view.SetTrump(myTrumps[i]);
					view.transform.parent = ctrl.m_panelEffectLow.transform;
					// Cards start far off to the right and tween into the resting row.
					view.transform.localPosition = Vector3.right * 10000;
					view.iTweenValueTo(ctrl.GetMyTrumpPos (i, myTrumps.Count, -160), ctrl.GetMyTrumpRot(i), 0.5f);
					ctrl.m_myTrumpViews.Add (view);
					yield return new WaitForSeconds (0.1f);
				}
				yield return new WaitForSeconds (0.5f);
			}

			Dictionary<string, object> trumpCounts = Util.ParseDictionary(m_dic, "trumpCounts");
			foreach (var numAndTrumpCount in trumpCounts) {
				int number = int.Parse (numAndTrumpCount.Key);

				if (number == ctrl.myNumber) {
					continue;
				}
				DaifugoPlayerView playerView = null;
				if (!ctrl.m_playerViewMap.TryGetValue (number, out playerView)) {
					continue;
				}
				playerView.SetRemainingTrumpCount (Util.ConvertInt (numAndTrumpCount.Value));
				playerView.ShowRemainingTrumpImage ();
			}
			ctrl.SetRemainingTrumpCount (ctrl.m_myTrumpViews.Count);
			ctrl.DrawStateView (ctrl.m_state);
			switch (ctrl.m_state) {
			case State.ChangeTrumps:
				bool isChange = false;
				string messageKey = "DAIFUGO_MESSAGE_CHANGE_WAITING"; 
				if (m_dic.TryGetValue ("giveTrumpCount", out obj)) {
					int giveTrumpCount = Util.ConvertInt (obj);
					object giveObj = null;
					object selectObj = null;
					m_dic.TryGetValue ("giveTrumps", out giveObj);
					m_dic.TryGetValue ("selectTrumps", out selectObj);
					if (giveTrumpCount > 0) {
						if (giveObj != null || selectObj != null) {
							ctrl.m_giveTrumps = new List<Trump> ();
							ctrl.m_selectTrumps = new List<Trump> ();
							if (giveObj != null) {
								ctrl.m_giveTrumps = Trump.ParseTrumps(giveObj as string);
							}

							if (selectObj != null) {
								ctrl.m_selectTrumps = Trump.ParseTrumps(selectObj as string);
							}
							// The player has a choice only when the give and select cards together
							// outnumber the required count. For example, 2 required with give [K]
							// and select [Q, J] gives 3 > 2. The K is preselected, and the Q and J
							// stay unmasked for the player to pick.
							isChange = (ctrl.m_giveTrumps.Count + ctrl.m_selectTrumps.Count) > giveTrumpCount;
							for (int i = 0; i < ctrl.m_myTrumpViews.Count; i++) {
								NGUITrumpView view = ctrl.m_myTrumpViews [i];
								bool matched = false;
								foreach (Trump giveTrump in ctrl.m_giveTrumps) {
									if (view.Trump.Equals(giveTrump)) {
										matched = true;
										break;
									}
								}
								foreach (Trump selectTrump in ctrl.m_selectTrumps) {
									if (view.Trump.Equals(selectTrump)) {
										matched = true;
										break;
									}
								}
								if (matched) {
									view.SetMask (false);
									if (ctrl.IsContainTrumps (view.Trump, ctrl.m_giveTrumps)) {
										ctrl.m_selectedMyTrumpIndexes.Add (i);
										view.iTweenMoveTo (ctrl.GetSelectedMyTrumpPos (i), 0.1f);
									} else if (!isChange) {
										// With no choice, the select cards are preselected as
										// well, so the selection is already complete.
										ctrl.m_selectedMyTrumpIndexes.Add (i);
										view.iTweenMoveTo (ctrl.GetSelectedMyTrumpPos (i), 0.1f);
									}
								} else {
									view.SetMask (true);
								}
							}
							if (isChange) {
								isChange = true;
								ctrl.m_changeTrumpCount = giveTrumpCount;
								if (giveTrumpCount == 2) {
									messageKey = "DAIFUGO_MESSAGE_CHANGE_TRUMP2";
								} else {
									messageKey = "DAIFUGO_MESSAGE_CHANGE_TRUMP";
								}
							} else {
								messageKey = "DAIFUGO_MESSAGE_CHANGE_GIVE_TRUMP";
							}
						}
					}
				}
				// A take count, when present, overrides the message and count set by the give
				// branch and makes the player choose.
				if (m_dic.TryGetValue ("takeTrumpCount", out obj)) {
					int takeTrumpCount = Util.ConvertInt (obj);
					if (takeTrumpCount > 0) {
						isChange = true;
						ctrl.m_changeTrumpCount = takeTrumpCount;
						if (takeTrumpCount == 2) {
							messageKey = "DAIFUGO_MESSAGE_CHANGE_TRUMP2";
						} else {
							messageKey = "DAIFUGO_MESSAGE_CHANGE_TRUMP";
						}

					}
				}
				ctrl.ShowMessage (Util.GetString(messageKey));
				if (isChange) {
					ctrl.ShowMyTimerGauge (true);
					ctrl.ShowPlayUI ();
				}
				break;
			}
			ctrl.EndScene ();
		}
	}

	public class SceneNextState : Scene {
		private State m_state;
		public SceneNextState(State state) {
			m_state = state;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneNextStateCoroutine (ctrl));
		}

		/// <summary>
		/// Only the ChangeTrumps and Playing transitions have an effect and a 2 s pause; other
		/// states end at once. Starting play also unmasks the whole hand.
		/// </summary>
		IEnumerator SceneNextStateCoroutine(OnlineDaifugoController ctrl) {
			switch (m_state) {
			case State.ChangeTrumps:
				ctrl.ShowEffect (DaifugoEffect.WholeChangeTrump);
				SoundManager.I.PlaySound (SoundId.SoundCharge, false, false, 1f);
				yield return new WaitForSeconds (2f);
				break;
			case State.Playing:
				foreach (NGUITrumpView trumpView in ctrl.m_myTrumpViews) {
					trumpView.SetMask (false);
				}
				ctrl.ShowEffect (DaifugoEffect.WholeGameStart);
				SoundManager.I.PlaySound (SoundId.SoundDaifugoKOGA, false, false, 1f);
				yield return new WaitForSeconds (2f);
				break;
			}
			ctrl.EndScene ();
		}
	}

	public class SceneChangeTrump : Scene {
		private Dictionary<string, object> m_dic;
		public SceneChangeTrump(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneChangeTrumpCoroutine (ctrl));
		}

		/// <summary>
		/// Each removed card flies to the receiver and is destroyed after 1 s. The received cards
		/// fly in from the receiver, and the hand is then re-sorted with button names and depths
		/// rewritten, so the indexes match the new order.
		/// </summary>
		IEnumerator SceneChangeTrumpCoroutine(OnlineDaifugoController ctrl) {
			int toNumber = Util.ParseInt (m_dic, "toNum", 0);
			DaifugoPlayerView toPlayerView = ctrl.GetPlayerView (toNumber);
			List<Trump> rmTrumps = Trump.ParseTrumps(m_dic["rmTrumps"] as string);
			foreach (Trump rmTrump in rmTrumps) {
				foreach (NGUITrumpView trumpView in ctrl.m_myTrumpViews) {
					if (!trumpView.Trump.Equals(rmTrump)) {
						continue;
					}
					// Removing inside the foreach is followed straight away by break, so the
					// enumerator is not advanced after the change.
					ctrl.m_myTrumpViews.Remove (trumpView);

					trumpView.iTweenMoveTo (toPlayerView.transform.localPosition, 1f);
					GameObject.Destroy (trumpView.gameObject, 1f);
					break;
				}
				yield return new WaitForSeconds (0.2f);
			}
			yield return new WaitForSeconds (1f);

			List<Trump> addTrumps = Trump.ParseTrumps(m_dic["addTrumps"] as string);
			foreach (Trump addTrump in addTrumps) {
				NGUITrumpView view = NGUITrumpView.InstantiateTrumpView (NGUITrumpView.Design.Slash, ctrl.m_panelEffectLow.gameObject.layer, 100);
				view.SetTrump(addTrump);
				view.transform.parent = ctrl.m_panelEffectLow.transform;
				view.transform.localPosition = toPlayerView.transform.localPosition;
				view.iTweenValueTo(ctrl.GetMyTrumpPos (0, 0, -160), ctrl.GetMyTrumpRot(0), 0.5f);
				ctrl.m_myTrumpViews.Add (view);
				yield return new WaitForSeconds (0.2f);
			}
			yield return new WaitForSeconds (1f);
			OnlineDaifugoController.SortTrumpViews (ctrl.m_myTrumpViews);
			for (int i = 0; i < ctrl.m_myTrumpViews.Count; i++) {
				ctrl.m_myTrumpViews [i].iTweenValueTo (ctrl.GetMyTrumpPos (i, 0, -160), ctrl.GetMyTrumpRot (i), 0.5f);
				ctrl.m_myTrumpViews [i].SetBtnName ("MyTrump_" + i);
				ctrl.m_myTrumpViews[i].SetDepth(100 + i);
			}
			ctrl.m_selectedMyTrumpIndexes.Clear ();
			yield return new WaitForSeconds (1f);
			ctrl.EndScene ();
		}
	}

	public class SceneChangeTrumpOther : Scene {
		private Dictionary<string, object> m_dic;
		public SceneChangeTrumpOther(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneChangeTrumpOtherCoroutine (ctrl));
		}
		/// <summary>
		/// Swaps face-down cards between two other seats: the receiver's backs fly to the giver
		/// first, then the giver's backs fly to the receiver, and both piles are redrawn.
		/// </summary>
		IEnumerator SceneChangeTrumpOtherCoroutine(OnlineDaifugoController ctrl) {
			int fromNumber = Util.ParseInt (m_dic, "fromNum", 0);
			int toNumber = Util.ParseInt (m_dic, "toNum", 0);
			int trumpCount = Util.ParseInt (m_dic, "trumpCount", 0);
			DaifugoPlayerView fromPlayerView = ctrl.GetPlayerView (fromNumber);
			DaifugoPlayerView toPlayerView = ctrl.GetPlayerView (toNumber);

			List<UI2DSprite> toFromTrumps = toPlayerView.ShiftRemainingTrumpCards (trumpCount);
			foreach (var trump in toFromTrumps) {
				iTween.MoveTo (trump.gameObject, iTween.Hash (
						"position", fromPlayerView.GetRemainingTrumpCardPos(),
						"time", 0.5f,
						"easeType", iTween.EaseType.easeInOutSine
				));
				yield return new WaitForSeconds (0.1f);
			}
			fromPlayerView.PushRemainingTrumpCards (toFromTrumps);
			yield return new WaitForSeconds (0.5f);

			List<UI2DSprite> fromToTrumps = fromPlayerView.ShiftRemainingTrumpCards (trumpCount);
			foreach (var trump in fromToTrumps) {
				iTween.MoveTo (trump.gameObject, iTween.Hash (
						"position", toPlayerView.GetRemainingTrumpCardPos(),
						"time", 0.5f,
						"easeType", iTween.EaseType.easeInOutSine
				));
				yield return new WaitForSeconds (0.1f);
			}
			toPlayerView.PushRemainingTrumpCards (fromToTrumps);
			yield return new WaitForSeconds (0.5f);
			fromPlayerView.RedrawRemainingTrump ();
			toPlayerView.RedrawRemainingTrump ();
			yield return new WaitForSeconds (0.5f);
			ctrl.EndScene ();
		}
	}

	public class SceneCommitTrump : Scene {
		public SceneCommitTrump() {
		}

		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneCommitTrumpCoroutine (ctrl));
		}

		/// <summary>
		/// Moves the selected cards to the field before the server confirms. ScenePlay later keeps
		/// these views in place when the confirmed cards match m_commitTrumps.
		/// </summary>
		IEnumerator SceneCommitTrumpCoroutine(OnlineDaifugoController ctrl) {
			List<NGUITrumpView> trumpViews = new List<NGUITrumpView> ();
			for (int i = 0; i < ctrl.m_selectedMyTrumpIndexes.Count; i++) {
				int index = ctrl.m_selectedMyTrumpIndexes [i];
				trumpViews.Add (ctrl.m_myTrumpViews [index]);
			}
			ctrl.MoveTrumpsToField (trumpViews);
			yield return new WaitForSeconds (0.5f);
			ctrl.EndScene ();
		}
	}

	public class ScenePlay : Scene {
		private Dictionary<string, object> m_dic;
		public ScenePlay(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (ScenePlayCoroutine (ctrl));
		}

		/// <summary>
		/// Handles a played set: older field cards are masked, the field state is updated, the
		/// cards are removed from the known hand, and the set is moved in from its source. That
		/// source is the player's hand, the watched hand, or new views at the seat. Then the rule
		/// effects triggered by the play run.
		/// </summary>
		IEnumerator ScenePlayCoroutine(OnlineDaifugoController ctrl) {
			int number = Util.ParseInt(m_dic, "num", 0);
			DaifugoPlayerView playerView = null;
			if (ctrl.m_playerViewMap.TryGetValue(number, out playerView)) {
				playerView.HideTimeGauge ();
			}
			ctrl.HidePlayerThinkingEffect ();
			foreach (NGUITrumpView trumpView in ctrl.m_fieldTrumpViews) {
				trumpView.SetMask (true);
			}
			List<Trump> trumps = Trump.ParseTrumps(m_dic["trumps"] as string);
			OnlineDaifugoController.SortTrumps (trumps);
			ctrl.m_lastFieldTrumps = trumps;
			ctrl.m_lastFieldTrumpSet = (OnlineDaifugoController.TrumpSet)Util.ParseInt (m_dic, "trumpSet", 0);

			//捨てるトランプ
			List<Trump> watchingTrumps = null;
			ctrl.m_watchingTrumpsMap.TryGetValue (number, out watchingTrumps);
			if (watchingTrumps != null) {
				foreach (Trump trump in trumps) {
					foreach (Trump watchingTrump in watchingTrumps) {
						if (!watchingTrump.Equals (trump)) {
							continue;
						}
						watchingTrumps.Remove (watchingTrump);
						break;
					}
				}
			}
			if (number == ctrl.myNumber) {
				List<NGUITrumpView> trumpViews = new List<NGUITrumpView> ();
				// When the server's cards match the commit, the views already moved to the field
				// are reused. Otherwise the selection goes back and the matching hand cards are
				// found and moved instead.
				if (OnlineDaifugoController.EqualsTrumps (trumps, ctrl.m_commitTrumps)) {
					trumpViews = ctrl.m_commitTrumpViews;
				} else {
					ctrl.BackSelectedMyTrumps ();
					foreach (Trump trump in trumps) {
						foreach (NGUITrumpView trumpView in ctrl.m_myTrumpViews) {
							if (!trumpView.Trump.Equals (trump)) {
								continue;
							}
							trumpViews.Add (trumpView);
							break;
						}
					}
					ctrl.MoveTrumpsToField (trumpViews);
				}
				foreach (NGUITrumpView trumpView in trumpViews) {
					ctrl.m_fieldTrumpViews.Add (trumpView);
					// Clearing the button name stops field cards from being hit as hand cards.
					trumpView.SetBtnName (null);
					ctrl.m_myTrumpViews.Remove (trumpView);
				}

				ctrl.SetRemainingTrumpCount (ctrl.m_myTrumpViews.Count);
				// The hand is laid out again and renamed so "MyTrump_<index>" matches the new
				// positions.
				for (int i = 0; i < ctrl.m_myTrumpViews.Count; i++) {
					ctrl.m_myTrumpViews [i].iTweenValueTo (ctrl.GetMyTrumpPos (i, 0, -160), ctrl.GetMyTrumpRot (i), 0.2f);
					ctrl.m_myTrumpViews [i].SetBtnName ("MyTrump_" + i);
				}
				ctrl.m_selectedMyTrumpIndexes.Clear(); 
				ctrl.UpdateMyTrumpMask ();
				ctrl.ClearMyTimerGauge ();
				ctrl.HideMessage ();
				ctrl.HidePlayUI ();
			} else if (number == ctrl.m_watchingPlayerNum) {
				List<NGUITrumpView> trumpViews = new List<NGUITrumpView> ();
				foreach (Trump trump in trumps) {
					foreach (NGUITrumpView trumpView in ctrl.m_watchingTrumpViews) {
						if (!trumpView.Trump.Equals (trump)) {
							continue;
						}
						trumpViews.Add (trumpView);
						break;
					}
				}
				ctrl.MoveTrumpsToField (trumpViews);
				foreach (NGUITrumpView trumpView in trumpViews) {
					ctrl.m_fieldTrumpViews.Add (trumpView);
					ctrl.m_watchingTrumpViews.Remove (trumpView);
					// Reparenting to the low panel takes the cards out of the watched-hand group,
					// whose scale and position would otherwise apply.
					trumpView.transform.parent = ctrl.m_panelEffectLow.transform;
					trumpView.transform.localScale = Vector3.one;
				}

				for (int i = 0; i < ctrl.m_watchingTrumpViews.Count; i++) {
					ctrl.m_watchingTrumpViews [i].iTweenValueTo (ctrl.GetMyTrumpPos (i, ctrl.m_watchingTrumpViews.Count, 0), ctrl.GetMyTrumpRot (i), 0.2f);
				}
				yield return new WaitForSeconds (0.5f);

				int count = Util.ParseInt (m_dic, "remainingCnt", 0);
				if (playerView != null) {
					playerView.SetRemainingTrumpCount (count);
				}

			} else {
				var centerPos = ctrl.GetFieldTrumpCenter (trumps.Count, true);
				for (int i = 0; i < trumps.Count; i++) {
					var offset = ctrl.GetFieldTrumpOffset (i, trumps.Count);
					NGUITrumpView view = NGUITrumpView.InstantiateTrumpView (NGUITrumpView.Design.Slash, ctrl.m_panelEffectLow.gameObject.layer, i + 100);
					view.SetTrump (trumps [i]);
					view.transform.parent = ctrl.m_panelEffectLow.transform;
					view.transform.localPosition = ctrl.GetPlayerView (number).transform.localPosition + offset;
					ctrl.m_fieldTrumpViews.Add (view);
					view.iTweenValueTo (centerPos + offset, OnlineDaifugoController.FieldTrumpRot, 0.5f);
				}
				yield return new WaitForSeconds (0.5f);

				int count = Util.ParseInt (m_dic, "remainingCnt", 0);
				if (playerView != null) {
					playerView.SetRemainingTrumpCount (count);
				}
				ctrl.UpdateMyTrumpMask ();
			}
			// Depths are rewritten in the order the cards were added, so the newest play is drawn
			// on top.
			int depth = 1;
			foreach (NGUITrumpView trumpView in ctrl.m_fieldTrumpViews) {
				trumpView.SetDepth (depth++);
			}
			HashSet<DaifugoRule> activeRules = ctrl.ParseActiveRules (m_dic);
			List<int> iRules = Util.ParseListInt(m_dic, "rules");
			foreach (int iRule in iRules) {
				DaifugoRule rule = (DaifugoRule)iRule;
				switch (rule) {
				case DaifugoRule.Kakumei:
					// A Kakumei play shows the revolution effect when the rule is now active, and
					// the reversal effect when it has just been cancelled.
					if (activeRules.Contains(DaifugoRule.Kakumei)) {
						ctrl.ShowEffect(DaifugoEffect.WholeKakumei);
						SoundManager.I.PlaySound(SoundId.SoundkiriKakumei, false, false, 1f);
					} else {
						ctrl.ShowEffect(DaifugoEffect.WholeKakumeiGaeshi);
						SoundManager.I.PlaySound (SoundId.SoundDaifugoGB, false, false, 1f);
					}
					yield return new WaitForSeconds(2f);
					break;
				case DaifugoRule.HachiGiri:
					ctrl.ShowEffect(DaifugoEffect.WholeHachigiri);
					yield return new WaitForSeconds(0.5f);
					SoundManager.I.PlaySound (SoundId.SoundDaifugoStamp, false, false, 1f);
					yield return new WaitForSeconds(1.5f);
					break;
				case DaifugoRule.ElevenBack:
					ctrl.ShowEffect(DaifugoEffect.WholeElevenBack);
					yield return new WaitForSeconds(0.5f);
					SoundManager.I.PlaySound (SoundId.SoundDaifugoMIG, false, false, 1f);
					yield return new WaitForSeconds(1.5f);
					break;
				case DaifugoRule.LockSuit:
					ctrl.ShowEffect(DaifugoEffect.WholeLockSuit);
					yield return new WaitForSeconds(0.5f);
					SoundManager.I.PlaySound (SoundId.SoundDaifugoStamp2, false, false, 1f);
					yield return new WaitForSeconds(1.5f);
					break;
				case DaifugoRule.LockNumber:
					ctrl.ShowEffect(DaifugoEffect.WholeLockNumber);
					yield return new WaitForSeconds(0.5f);
					SoundManager.I.PlaySound (SoundId.SoundDaifugoStamp2, false, false, 1f);
					yield return new WaitForSeconds(1.5f);
					break;
				case DaifugoRule.SpadeThree:
					ctrl.ShowEffect(DaifugoEffect.WholeSpaceThree);
					yield return new WaitForSeconds(0.5f);
					SoundManager.I.PlaySound (SoundId.SoundDaifugoHatu, false, false, 1f);
					yield return new WaitForSeconds(1.5f);
					break;
				}
			}
			ctrl.DrawActiveRule (activeRules, true);
			object obj = null;
			// Locked suits are appended, not replaced; SceneResetField and SceneResult clear them.
			if (m_dic.TryGetValue("lockSuits", out obj)) {
				var lockSuits = Util.ConvertListString (obj);
				foreach (string lockSuit in lockSuits) {
					ctrl.m_lockSuits.Add (Trump.StringToSuit (lockSuit));
				}
			}

			// Only the presence of the "foul" key matters, not its value.
			if (m_dic.TryGetValue("foul", out obj)) {
				yield return new WaitForSeconds (0.5f);
				ctrl.ShowEffect (DaifugoEffect.WholeKinshiAgari);
				SoundManager.I.PlaySound (SoundId.SoundDaifugoTIRIN2, false, false, 1f);
				yield return new WaitForSeconds(1.5f);
			}
			ctrl.EndScene ();
		}
	}

	public class SceneMiyakoOchi : Scene {
		private int m_number;
		public SceneMiyakoOchi(int number) {
			m_number = number;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneMiyakoOchiCoroutine (ctrl));
		}
		IEnumerator SceneMiyakoOchiCoroutine(OnlineDaifugoController ctrl) {
			if (m_number == ctrl.myNumber) {
				ctrl.ShowEffect(DaifugoEffect.WholeMiyakoOchi);
			} else if (ctrl.m_playerViewMap.ContainsKey(m_number)) {
				var playerView = ctrl.GetPlayerView (m_number);
				ctrl.ShowEffect(DaifugoEffect.WholeMiyakoOchiSmall, playerView.transform.localPosition);
			}
			yield return new WaitForSeconds (0.5f);
			SoundManager.I.PlaySound (SoundId.SoundTekan, false, false, 1f);
			yield return new WaitForSeconds (1.5f);
			ctrl.EndScene ();
		}
	}

	public class SceneResetMyTrumps : Scene {
		public SceneResetMyTrumps() {
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneResetMyTrumpsCoroutine (ctrl));
		}
		/// <summary>
		/// The hand views fly off screen but stay in m_myTrumpViews until SceneResult destroys
		/// them.
		/// </summary>
		IEnumerator SceneResetMyTrumpsCoroutine(OnlineDaifugoController ctrl) {
			foreach (NGUITrumpView trumpView in ctrl.m_myTrumpViews) {
				trumpView.iTweenMoveTo (Vector3.up * 500, 0.4f, UnityEngine.Random.Range(0,0.1f));
			}
			yield return new WaitForSeconds (0.6f);
			ctrl.EndScene ();
		}
	}

	public class SceneShowRank : Scene {
		private int m_number;
		private DaifugoRank m_rank;
		private int m_order;
		private int m_streakCount;
		public SceneShowRank(int number, DaifugoRank rank, int order, int streakCount = 0) {
			m_number = number;
			m_rank = rank;
			m_order = order;
			m_streakCount = streakCount;
		}

		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneSceneShowRanknePlayCoroutine (ctrl));
		}

		/// <summary>
		/// Seats other than the player's own get the effect at 0.4 scale, placed at the seat. Ranks
		/// not listed default to the Heimin effect and sound. The order marker appears after 2.5 s.
		/// </summary>
		IEnumerator SceneSceneShowRanknePlayCoroutine(OnlineDaifugoController ctrl) {
			Vector3 effectScale = Vector3.one;
			Transform transParent;
			if (m_number == ctrl.myNumber) {
				transParent = ctrl.m_panelEffectLow.transform;
			} else {
				DaifugoPlayerView playerView = ctrl.GetPlayerView (m_number);
				transParent = playerView.transform;
				effectScale = Vector3.one * 0.4f;
			}
			var effect = DaifugoEffect.WholeHeimin;
			var soundId = SoundId.SoundAuthority5_4;
			switch(m_rank) {
			case DaifugoRank.Daifugo:
				effect = DaifugoEffect.WholeDaifugo;
				soundId = SoundId.SoundAuthority5_2;
				break;
			case DaifugoRank.Fugo:
				effect = DaifugoEffect.WholeFugo;
				soundId = SoundId.SoundAuthority5_3;
				break;
			case DaifugoRank.Hinmin:
				effect = DaifugoEffect.WholeHinmin;
				soundId = SoundId.SoundAuthority5_5;
				break;
			case DaifugoRank.Daihinmin:
				effect = DaifugoEffect.WholeDaihinmin;
				soundId = SoundId.SoundAuthority5_6;
				break;
			}
			ctrl.ShowEffect (effect, transParent.localPosition + new Vector3(0, 50, -100), effectScale);
			SoundManager.I.PlaySound (soundId, false, false, 1f);
			yield return new WaitForSeconds (2.5f);
			ctrl.DrawOrder (m_number, m_order);
			ctrl.EndScene ();
		}
	}

	public class SceneShowWatchOtherTrumps : Scene {
		public SceneShowWatchOtherTrumps() {
		}
		/// <summary>
		/// Ends right away so the queue continues, then after 0.5 s starts watching the active
		/// seat, but only if no seat is being watched yet.
		/// </summary>
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.EndScene ();
			ctrl.StartCoroutine (SceneShowWatchOtherTrumpsCoroutine (ctrl));
		}

		IEnumerator SceneShowWatchOtherTrumpsCoroutine(OnlineDaifugoController ctrl) {
			yield return new WaitForSeconds (0.5f);
			if (ctrl.m_watchingPlayerNum <= 0) {
				ctrl.ShowWatchOtherTrumps (ctrl.m_activeNum, false);
			}
		}
	}

	public class ScenePlayErr : Scene {
		private Dictionary<string, object> m_dic;
		public ScenePlayErr(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		/// <summary>
		/// Returns the selected cards to the raised row after a rejected play.
		/// </summary>
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.BackSelectedMyTrumps ();
			ctrl.EndScene ();
		}
	}

	public class ScenePass : Scene {
		private Dictionary<string, object> m_dic;
		public ScenePass(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (ScenePassCoroutine (ctrl));
		}

		IEnumerator ScenePassCoroutine(OnlineDaifugoController ctrl) {
			int number = Util.ParseInt(m_dic, "num", 0);
			DaifugoPlayerView playerView = null;
			if (ctrl.m_playerViewMap.TryGetValue(number, out playerView)) {
				playerView.HideTimeGauge ();
			}
			ctrl.HidePlayerThinkingEffect ();
			ctrl.ShowPlayerPass (number);
			yield return new WaitForSeconds (1);
			ctrl.EndScene ();
		}
	}

	public class SceneResetField : Scene {
		private Dictionary<string, object> m_dic;
		public SceneResetField(Dictionary<string, object> dic) {
			m_dic = dic;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneResetFieldCoroutine (ctrl));
		}

		/// <summary>
		/// After 1 s the field cards fly off screen. The field becomes empty, so the next play is a
		/// lead, pass markers are cleared, and the ElevenBack, LockSuit and LockNumber markers and
		/// lock values are reset.
		/// </summary>
		IEnumerator SceneResetFieldCoroutine(OnlineDaifugoController ctrl) {
			yield return new WaitForSeconds (1f);
			foreach (NGUITrumpView trumpView in ctrl.m_fieldTrumpViews) {
				trumpView.iTweenMoveTo (Vector3.up * 500, 0.4f, UnityEngine.Random.Range(0,0.1f));
			}
			ctrl.m_lastFieldTrumps = null;
			ctrl.m_lastFieldTrumpSet = OnlineDaifugoController.TrumpSet.Invalid;
			yield return new WaitForSeconds (0.6f);
			foreach (var player in ctrl.players) {
				ctrl.HidePlayerPass (player.number);
			}

			foreach (var ruleAndTrans in ctrl.m_ruleTransformMap) {
				switch (ruleAndTrans.Key) {
				case DaifugoRule.ElevenBack:
				case DaifugoRule.LockSuit:
				case DaifugoRule.LockNumber:
					ruleAndTrans.Value.gameObject.SetActive (false);
					break;
				}
			}
			ctrl.m_lockSuits.Clear ();
			ctrl.m_lockNumber = 0;
			yield return new WaitForSeconds (0.5f);
			ctrl.EndScene ();
		}
	}

	public class SceneHideUIAll : Scene {
		public SceneHideUIAll() {
		}

		public void Play(OnlineDaifugoController ctrl) {
			ctrl.m_selectedMyTrumpIndexes.Clear ();
			ctrl.ClearMyTimerGauge ();
			ctrl.HideMessage ();
			ctrl.HidePlayUI ();
			ctrl.EndScene ();
		}
	}

	public class SceneResult : Scene {
		private Dictionary<string, object> m_dic;
		private int m_skipId;
		public SceneResult(Dictionary<string, object> dic, int skipId) {
			m_dic = dic;
			m_skipId = skipId;
		}
		public void Play(OnlineDaifugoController ctrl) {
			ctrl.StartCoroutine (SceneResultCoroutine (ctrl));
		}

		/// <summary>
		/// Clears the watching state, flies every card view off screen, and sends a chip from the
		/// pot to the winner with an optional win-streak effect. It then updates chips, destroys
		/// all card views, and resets rule, order and lock state before ending the game.
		/// </summary>
		IEnumerator SceneResultCoroutine(OnlineDaifugoController ctrl) {
			ctrl.m_watchingTrumpsMap.Clear ();
			ctrl.m_watchingPlayerNum = 0;
			ctrl.m_transWatchingState.gameObject.SetActive (false);
			ctrl.m_transWatchingIcon.gameObject.SetActive (false);
			yield return new WaitForSeconds (2f);
			foreach (var playerView in ctrl.m_playerViews) {
				playerView.HideTimeGauge ();
			}
			ctrl.HidePlayerThinkingEffect ();
			foreach (var player in ctrl.players) {
				ctrl.HidePlayerPass (player.number);
			}
			Dictionary<string, object> result = Util.ParseDictionary(m_dic, "results");
			foreach (NGUITrumpView trumpView in ctrl.m_myTrumpViews) {
				trumpView.iTweenMoveTo (Vector3.up * 500, 0.4f, UnityEngine.Random.Range(0,0.1f));
			}
			foreach (NGUITrumpView trumpView in ctrl.m_fieldTrumpViews) {
				trumpView.iTweenMoveTo (Vector3.up * 500, 0.4f, UnityEngine.Random.Range(0,0.1f));
			}
			foreach (NGUITrumpView trumpView in ctrl.m_watchingTrumpViews) {
				trumpView.iTweenMoveTo (Vector3.up * 500, 0.4f, UnityEngine.Random.Range(0,0.1f));
			}
			yield return new WaitForSeconds (0.6f);

			int winNumber = Util.ParseInt (result, "winNumber", 0);
			long winChip = Util.ParseLong (result, "winChip");
			var startPos = (ctrl.m_winChipText.transform.position + Vector3.left * 105);
			var endPos = Vector3.zero;
			if (winNumber == ctrl.myNumber) {
				endPos = ctrl.m_myPlayer.transform.position;
			} else if (ctrl.m_playerViewMap.ContainsKey (winNumber)) {
				var playerView = ctrl.m_playerViewMap [winNumber];
				endPos = playerView.transChipIconPos.position;
			}
			const float time = 1;
			var chipObj = ctrl.m_effectMapping.Instantiate (DaifugoEffect.Chip, ctrl.m_panelEffectMiddle.transform);
			chipObj.transform.localScale = Vector3.one;
			chipObj.transform.position = startPos;
			iTween.MoveTo (chipObj, iTween.Hash (
					"position", endPos,
					"time", time,
					"easeType", iTween.EaseType.easeInOutSine
			));
			GameObject.Destroy (chipObj, time);

			SoundManager.I.PlaySound (SoundId.SoundDajyare, false, false, 1f);

			Dictionary<string, object> dicWinStreak = Util.ParseDictionary (result, "winStreak");
			var streakCount = 0;
			if (dicWinStreak != null) {
				object objWinStreak = null;
				if (dicWinStreak.TryGetValue (winNumber.ToString (), out objWinStreak)) {
					streakCount = Util.ConvertInt (objWinStreak);
				}
			}
			// A streak effect appears only from two wins in a row.
			if (streakCount >= 2) {
				WinStreakEffect winStreakEffect;
				if (winNumber == ctrl.myNumber) {
					winStreakEffect =
						ctrl.m_effectMapping.Instantiate (DaifugoEffect.WinStreak, null).GetComponent<WinStreakEffect> ();
				} else {
					winStreakEffect =
						ctrl.m_effectMapping.Instantiate (DaifugoEffect.WinStreak, null).GetComponent<WinStreakEffect> ();
					winStreakEffect.TweenHitStar (new Vector2 (-160, -20), new Vector2 (160, -430), 1000);
				}
				int winIndex = ctrl.GetPlayerIndex(winNumber);
				// The last argument marks seat indexes 2 and 3, the seats at positive x.
				winStreakEffect.Show (streakCount, winNumber == ctrl.myNumber, true, winIndex == 2 || winIndex == 3);
				var transWinStreakEffect = winStreakEffect.transform;
				transWinStreakEffect.parent = ctrl.m_panelEffectMiddle.transform;
				if (winNumber == ctrl.myNumber) {
					transWinStreakEffect.localPosition = new Vector3 (0, -100, -300); 
					transWinStreakEffect.localScale = Vector3.one * 0.8f;
					SoundManager.I.PlaySound (SoundId.SoundMove, false, false, 1f);
				} else {
					DaifugoPlayerView playerView = ctrl.m_playerViewMap [winNumber];
					transWinStreakEffect.position = playerView.transform.position;
					var pos = transWinStreakEffect.localPosition;
					// Indexes 1 and 2 are the upper seats, so the effect goes below them; the
					// other seats get it above.
					if (winIndex == 1 || winIndex == 2) {
						pos += new Vector3 (0, -150, -200);
					} else {
						pos += new Vector3 (0, 50, -200);
					}
					transWinStreakEffect.localPosition = pos;
					transWinStreakEffect.localScale = Vector3.one * 0.4f;
				}
				transWinStreakEffect.gameObject.SetActive (true);
				GameObject.Destroy (transWinStreakEffect.gameObject, 2f);
			}

			yield return new WaitForSeconds (time);

			// The tooltip shows the winnings at the winner's seat once the flying chip has
			// arrived.
			ctrl.ShowChips (winNumber, winChip);
			ctrl.m_winChipText.text = "0";
			ctrl.DrawUserChips (m_dic);
			yield return new WaitForSeconds (1f);
			foreach (NGUITrumpView trumpView in ctrl.m_fieldTrumpViews) {
				GameObject.Destroy (trumpView.gameObject);
			}
			ctrl.m_fieldTrumpViews.Clear ();
			foreach (NGUITrumpView trumpView in ctrl.m_myTrumpViews) {
				GameObject.Destroy (trumpView.gameObject);
			}
			ctrl.m_myTrumpViews.Clear ();
			foreach (NGUITrumpView trumpView in ctrl.m_watchingTrumpViews) {
				GameObject.Destroy (trumpView.gameObject);
			}
			ctrl.m_watchingTrumpViews.Clear ();
			foreach (var playerView in ctrl.m_playerViews) {
				playerView.SetRemainingTrumpCount (0);
			}
			ctrl.SetRemainingTrumpCount (0);
			foreach (var rankTrans in ctrl.m_ruleTransformMap.Values) {
				rankTrans.gameObject.SetActive (false);
			}
			ctrl.m_objEffectMap [DaifugoEffect.BoradReverse].gameObject.SetActive (false);
			foreach (var orderTrans in ctrl.m_orderTransformMap.Values) {
				orderTrans.gameObject.SetActive (false);
			}
			ctrl.m_activeRules.Clear ();
			ctrl.m_activeNum = 0;
			ctrl.m_lockSuits.Clear ();
			ctrl.OneGameEnd(true, m_dic);
			ctrl.EnableExchange ();
			ctrl.EndScene ();
			ctrl.gameRankingView.RefleshPanelRanking ();
			ctrl.gameRankingView.RefleshListViewRankingAfterGame ();

			// The skip id is sent only after EndScene, so the next queued scene has already
			// started.
			ctrl.SendSkip (m_skipId);
		}
	}
}
