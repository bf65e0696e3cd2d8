// Stand-in for the scene data of the table screens' prefabs: what a saved prefab holds beyond its component type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Player
{
	private static void RegisterTableScenes()
	{
		// A seat's player view and the time gauge are drawn on panels of their own
		// A seat's chips on the table (a blank chip that falls, its face a child) and their effects,
		// one for each seat and each level
		foreach (string path in new[] { "prefabs/casino/BetGamePlayer", "prefabs/casino/GamePlayer" })
		{
			Resources.RegisterPrefab(path, typeof(NGUIBetGamePlayer), prefab =>
			{
				prefab.AddComponent<UIPanel>();
				GameObject[] chips = new GameObject[6];
				GameObject[] effects = new GameObject[6];
				for (int i = 0; i < chips.Length; i++)
				{
					chips[i] = new GameObject("Chip" + i);
					chips[i].AddComponent<Rigidbody>();
					GameObject face = new GameObject("Face");
					face.AddComponent<MeshRenderer>();
					face.AddComponent<BoxCollider>().enabled = false;
					face.transform.SetParent(chips[i].transform, false);
					effects[i] = new GameObject("ChipEffect" + i);
				}
				SetField(prefab.GetComponent<NGUIBetGamePlayer>(), "m_chipPrefabs", chips);
				SetField(prefab.GetComponent<NGUIBetGamePlayer>(), "m_chipEffectPrefabs", effects);
				// The seat's tap area: the user's own opens the skill menu, another's the commu
				SceneButton(prefab, "Player");
			});
		}
		// Another player's seat beside the table (blackjack's, poker's, daifugo's): its button, tapped on its collider, opens
		// that player's commu (daifugo and poker name it after the seat)
		Resources.SetUpPrefab("prefabs/casino/OtherPlayer", prefab =>
		{
			GameObject button = SceneField<Button>(prefab.GetComponent<NGUIOtherPlayer>(), "m_button").gameObject;
			button.name = "BtnOtherPlayer";
			button.layer = GameObjectLayer.Collider;
			button.AddComponent<BoxCollider>();
		});
		Resources.RegisterPrefab("prefabs/casino/TimeGauge", typeof(NGUITimeGauge), prefab => prefab.AddComponent<UIPanel>());
		// The tables' chip exchange pop-up: the caution shown on its slider on a plate of its own, and
		// its exchange and close buttons on their colliders
		Resources.SetUpPrefab("Prefabs/Casino/SimpleExchangePopup", prefab =>
		{
			SimpleExchangePoupView popup = prefab.GetComponent<SimpleExchangePoupView>();
			SceneField<UILabel>(popup, "m_maskLabel").transform.SetParent(SceneChild(prefab, "MaskPlate"), false);
			// its slider's thumb, dragged along its bar (500 wide) as its camera sees it flat, and the steps down and up at the bar's ends
			SceneButton(SceneField<Transform>(popup, "m_transExchangeSlider").gameObject, "BtnExchangeSlider");
			SceneField<Camera>(popup, "m_cam").orthographic = true;
			SceneField<Camera>(popup, "m_cam").orthographicSize = Aspect.contentHeight / 2f;
			SceneField<UISprite>(popup, "m_barBg").width = 500;
			SceneButton(prefab, "ExchangeDown").transform.localPosition = new Vector3(-250, 0, 0);
			SceneButton(prefab, "ExchangeUp").transform.localPosition = new Vector3(250, 0, 0);
			foreach (string button in new[] { "ExchangeOK", "GoToExchangeClose" })
			{
				GameObject collider = SceneField<BoxCollider>(popup, "m_colliderGoTo" + button.Replace("GoTo", "")).gameObject;
				collider.name = button;
				collider.layer = GameObjectLayer.Collider;
				collider.AddComponent<Button>();
			}
		});

		// The common pop-up's buttons (a table's "See how to play" first of all)
		Resources.SetUpPrefab("BootScene/CommonUIManager", manager =>
		{
			CommonUIManager popup = manager.GetComponent<CommonUIManager>();
			foreach (string button in new[] { "OK", "Cancel", "Gold", "Close" })
			{
				GameObject parent = SceneField<GameObject>(popup, "m_Btn" + (button == "OK" ? "Ok" : button));
				parent.transform.SetParent(SceneField<GameObject>(popup, "m_popupRoot").transform, false);
				SceneButton(parent, button);
			}
		});

		// The roulette wheel's model (a bundle asset, found by name): its animator and the groups of
		// pockets 0-36 that are numbered, selected and lit, each drawn
		Resources.RegisterPrefab("RoulettePrefab", typeof(Animator), model =>
		{
			foreach (string group in new[] { "p_num_", "p_sel_", "p_light_sel_" })
			{
				Transform pockets = new GameObject(group + "GP").transform;
				pockets.SetParent(model.transform, false);
				for (int number = 0; number <= 36; number++)
				{
					GameObject pocket = new GameObject(group + number);
					pocket.transform.SetParent(pockets, false);
					pocket.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
				}
			}
		});
		// Sic bo's dice and total, shown over the table (a bundle asset), and in its history on pieces of
		// their own kind (SetSicBoHistory sets no other)
		Resources.RegisterPrefab("SicBoNumberResult", typeof(SicBoNumberResult));
		Resources.RegisterPrefab("TableScenes/GameHistoryPieceSicBo", typeof(NGUIGameHistoryPieceSicBo));
		Resources.SetUpPrefab("Prefabs/Casino/GameHistorySicBo", prefab => SetField(prefab.GetComponent<NGUIGameHistorySicBo>(), "m_piecePrefab", Resources.Load<NGUIGameHistoryPieceSicBo>("TableScenes/GameHistoryPieceSicBo")));
		Resources.RegisterPrefab("RouletteBallPrefab", typeof(Animator), ball => new GameObject("RouletteBall").transform.SetParent(ball.transform, false));

		// The player's casino skill, shown from the table
		Resources.RegisterPrefab("Prefabs/View/Casino/OnlineMyCasinoSkillView", typeof(OnlineMyCasinoSkillView));
		// The tables' chat: each phrase a button (Message_<id>), the tabs of the first five categories (CategoryChat_1-5)
		// and the game's own (its name the game sets)
		// (made from a phrase prefab of its own: the view holds no phrase it does not show)
		Resources.RegisterPrefab("TableScenes/OnlineChatListViewItem", typeof(OnlineChatListViewItem), phrase =>
		{
			phrase.layer = GameObjectLayer.Collider;
			phrase.AddComponent<BoxCollider>();
			phrase.AddComponent<Button>();
		});
		Resources.SetUpPrefab("prefabs/View/Casino/OnlineChatView", prefab =>
		{
			OnlineChatView chat = prefab.GetComponent<OnlineChatView>();
			UnityEngine.Object.DestroyImmediate(SceneField<OnlineChatListViewItem>(chat, "m_onlineChatListViewItemPrefab").gameObject);
			SetSceneField(chat, "m_onlineChatListViewItemPrefab", Resources.Load<OnlineChatListViewItem>("TableScenes/OnlineChatListViewItem"));
			// (the phrase said shows in a bubble that fades by its animation)
			SceneField<OnlineChat>(chat, "m_onlineChatPrefab").gameObject.AddComponent<Animation>();
			for (int category = 1; category <= 5; category++)
			{
				SceneField<List<CasinoUI2DSprite>>(chat, "m_tabButtons").Add(SceneButton(prefab, "CategoryChat_" + category).AddComponent<CasinoUI2DSprite>());
			}
			GameObject own = SceneField<Button>(chat, "m_bttonSonota").gameObject;
			own.layer = GameObjectLayer.Collider;
			own.AddComponent<BoxCollider>();
			SceneField<List<CasinoUI2DSprite>>(chat, "m_tabButtons").Add(own.AddComponent<CasinoUI2DSprite>());
		});

		// The tables' menu: its button, and the how-to-play and event schedule buttons it grows on opening (the bar's Home
		// is the table's own)
		Resources.SetUpPrefab("Prefabs/Casino/OnlineCasinoMenu", prefab =>
		{
			OnlineCasinoMenu menu = prefab.GetComponent<OnlineCasinoMenu>();
			SceneButton(prefab, "Menu");
			IList buttons = SceneField<IList>(menu, "m_gameMenuButtons");
			foreach (OnlineCasinoMenu.GameMenuButtonType type in new[] { OnlineCasinoMenu.GameMenuButtonType.Help, OnlineCasinoMenu.GameMenuButtonType.Event })
			{
				GameObject button = SceneButton(SceneField<Transform>(menu, "m_transBackGround").gameObject, type.ToString());
				object entry = Activator.CreateInstance(buttons.GetType().GetGenericArguments()[0]);
				SetSceneField(entry, "type", type);
				SetSceneField(entry, "trans", button.transform);
				SetSceneField(entry, "buttonImage", button.AddComponent<UI2DSprite>());
				buttons.Add(entry);
			}
		});
		// and its active skill's menu: the buttons Info, Run and Cancel, each named as its handler's case, and their places
		// for one to four buttons
		Resources.RegisterPrefab("Prefabs/View/Casino/OnlineCasinoSkillButtons", typeof(OnlineCasinoSkillButtons), prefab =>
		{
			OnlineCasinoSkillButtons menu = prefab.GetComponent<OnlineCasinoSkillButtons>();
			for (int count = 1; count <= 4; count++)
			{
				ScenePoints(menu, "m_btn" + count + "Roots", count);
			}
			foreach (OnlineCasinoSkillButtons.Button type in Enum.GetValues(typeof(OnlineCasinoSkillButtons.Button)))
			{
				GameObject button = SceneButton(prefab, "BtnSkill" + type);
				OnlineCasinoSkillButtons.ButtonObject entry = new OnlineCasinoSkillButtons.ButtonObject();
				SetSceneField(entry, "m_btn", type);
				SetSceneField(entry, "m_obj", button);
				SetSceneField(entry, "m_sprite", button.AddComponent<SpriteRenderer>());
				SceneField<List<OnlineCasinoSkillButtons.ButtonObject>>(menu, "m_btnObjects").Add(entry);
			}
		});

		// The ranking panels' buttons take taps (layer 10, which the view's camera shows): the panel's own, its top-30
		// button, and the list's close button
		Resources.RegisterPrefab("Prefabs/View/Casino/GameRankingView", typeof(GameRankingView), prefab =>
		{
			foreach (string panel in new[] { "m_liveRankingPanelView", "m_casinoGpPanelView" })
			{
				SceneButton(SceneField<GameObject>(SceneField<Component>(prefab.GetComponent<GameRankingView>(), panel), "m_button"), "Ranking");
				GameObject top30 = SceneField<GameObject>(SceneField<Component>(prefab.GetComponent<GameRankingView>(), panel), "m_top30Button");
				top30.layer = GameObjectLayer.Collider;
				top30.AddComponent<BoxCollider>();
				top30.AddComponent<Button>().SetBtnName("Top30");
			}
			SceneButton(SceneField<Component>(prefab.GetComponent<GameRankingView>(), "m_liveRankingListView").gameObject, "Close");
			SceneButton(SceneField<Component>(prefab.GetComponent<GameRankingView>(), "m_casinoGpRankingListView").gameObject, "Close");
			// The lists' rows are the game's list row, which hides a reward the ranking has not
			// (each row, the list's and the panel's, a button over it: the ranked player's status)
			Resources.RegisterPrefab("TableScenes/RankingListViewPlayer", typeof(RankingListViewPlayer), row => SceneButton(row, "ListViewPlayer"));
			Resources.RegisterPrefab("TableScenes/RankingPanelPlayer", typeof(RankingPanelPlayer), row => SceneButton(row, "PanelPlayer"));
			foreach (string panel in new[] { "m_liveRankingPanelView", "m_casinoGpPanelView" })
			{
				Component view = SceneField<Component>(prefab.GetComponent<GameRankingView>(), panel);
				UnityEngine.Object.DestroyImmediate(SceneField<RankingPanelPlayer>(view, "m_rankingPlayerPrefab").gameObject);
				SetSceneField(view, "m_rankingPlayerPrefab", Resources.Load<RankingPanelPlayer>("TableScenes/RankingPanelPlayer"));
			}
			foreach (GameRankingListViewBase list in prefab.GetComponentsInChildren<GameRankingListViewBase>(true))
			{
				SetSceneField(list, "m_topPlayerPrefab", Resources.Load<RankingListViewPlayer>("TableScenes/RankingListViewPlayer"));
				SetSceneField(list, "m_otherPlayerPrefab", Resources.Load<RankingListViewPlayer>("TableScenes/RankingListViewPlayer"));
			}
		});

		// Each chip of the bet picker is a button with a collider, in the grid its scroll view's
		// panel clips, made from a chip prefab of its own (the picker holds no chip it does not show); its
		// arrows, Reset and Rebet are the buttons the tables switch on, "left", "right", "Reset" and "Rebet"
		Resources.RegisterPrefab("TableScenes/SelectBet", typeof(NGUIBetUISelectBet), chip =>
		{
			chip.AddComponent<Button>();
			chip.AddComponent<BoxCollider>();
		});
		Resources.RegisterPrefab("prefabs/casino/BetUI", typeof(NGUIBetUI), prefab =>
		{
			foreach (string button in new[] { "left", "right", "Reset", "Rebet" })
			{
				GameObject collider = SceneField<Collider>(prefab.GetComponent<NGUIBetUI>(), "m_" + char.ToLower(button[0]) + button.Substring(1) + "BtnCollider").gameObject;
				collider.layer = GameObjectLayer.Collider;
				collider.AddComponent<Button>().SetBtnName(button);
			}
			UIScrollView scrollView = SceneField<UIScrollView>(prefab.GetComponent<NGUIBetUI>(), "m_selectBetsScrollView");
			scrollView.gameObject.AddComponent<UIPanel>();
			SceneField<UIGrid>(prefab.GetComponent<NGUIBetUI>(), "m_selectBetsGrid").transform.SetParent(scrollView.transform, false);
			UnityEngine.Object.DestroyImmediate(SceneField<NGUIBetUISelectBet>(prefab.GetComponent<NGUIBetUI>(), "m_prefabSelectBet").gameObject);
			SetField(prefab.GetComponent<NGUIBetUI>(), "m_prefabSelectBet", Resources.Load<NGUIBetUISelectBet>("TableScenes/SelectBet"));
		});
		// The shout button beside the picker, which the tables switch on as "Shout" and turn on and off by its collider
		Resources.SetUpPrefab("prefabs/casino/BetLeftUI", prefab =>
		{
			GameObject shout = SceneField<GameObject>(prefab.GetComponent<NGUIBetLeftUI>(), "m_shoutRootObj");
			shout.layer = GameObjectLayer.Collider;
			shout.AddComponent<BoxCollider>();
			shout.AddComponent<Button>().SetBtnName("Shout");
		});

		// Five seats, the player's first; the bet button, the deal's Hit, Stand, Double and
		// Surrender, a blank chip on the table (a stack of chips, one at first), the count of wins in a row on a win, and the
		// amount won
		Resources.RegisterPrefab("TableScenes/WinStreakEffect", typeof(WinStreakEffect));
		Resources.RegisterPrefab("TableScenes/WinChip", typeof(NGUIWinChip));
		Table<OnlineBlackjackController>(table =>
		{
			SceneChildren(table, "m_transPlayer2ds", 5);
			SceneChildren(table, "m_transPlayer3ds", 5);
			SceneButton(SceneField<Transform>(table, "m_betCollider").gameObject, "Bet");
			object dealUi = Field(table, "m_dealUi").GetValue(table);
			IList buttons = (IList)Field(dealUi, "actionButtons").GetValue(dealUi);
			foreach (OnlineBlackjackController.ActionType action in Enum.GetValues(typeof(OnlineBlackjackController.ActionType)))
			{
				object button = Activator.CreateInstance(buttons.GetType().GetGenericArguments()[0], true);
				SetField(button, "type", action);
				SetField(button, "collider", SceneButton(((UIGrid)Field(dealUi, "grid").GetValue(dealUi)).gameObject, "Btn" + action).GetComponent<Collider>());
				buttons.Add(button);
			}
			Transform chipView = new GameObject("ChipView").transform;
			GameObject chip = new GameObject("Chip");
			chip.transform.SetParent(chipView, false);
			chip.AddComponent<BoxCollider>().enabled = false;
			chip.AddComponent<MeshRenderer>();
			SetField(table, "m_prefabChipViews", new[] { chipView });
			foreach (object effect in (IList)Field(table, "m_effectPrefabs").GetValue(table))
			{
				if (Field(effect, "m_type").GetValue(effect).ToString() == "WinMy" || Field(effect, "m_type").GetValue(effect).ToString() == "WinOther")
				{
					SetField(effect, "m_prefab", Resources.Load("TableScenes/WinStreakEffect", typeof(GameObject)));
				}
				if (Field(effect, "m_type").GetValue(effect).ToString() == "WinChip")
				{
					SetField(effect, "m_prefab", Resources.Load("TableScenes/WinChip", typeof(GameObject)));
				}
			}
		});

		// The player's seat and the four others; the bet UI's fold, raise up and down and bet (a
		// call or the raise); the hands' names shown at the showdown (by OnlinePokerController.Hand)
		Action<OnlinePokerControllerAbstruct> pokerSeats = table =>
		{
			SceneChildren(table, "m_transTrumps", 5);
			SceneChildren(table, "m_transEffects", 5);
			SetField(table, "m_betButtonColliders", new[] { "Fold", "RaiseUp", "RaiseDown", "RaiseOk" }.Select(button => SceneButton(SceneField<GameObject>(table, "m_betUI"), button).GetComponent<BoxCollider>()).ToList());
			List<OnlinePokerControllerAbstruct.HandInfo> hands = SceneField<List<OnlinePokerControllerAbstruct.HandInfo>>(table, "m_handInfos");
			hands.AddRange(Enumerable.Range(0, 11).Select(hand => new OnlinePokerControllerAbstruct.HandInfo { handId = hand, effectType = hand == 0 ? OnlinePokerEffectType.NoPairs : (OnlinePokerEffectType)(99 + hand) }));
		};
		// The draw's button
		Table<OnlineDrawPokerController>(table =>
		{
			pokerSeats(table);
			SceneButton(SceneField<GameObject>(table, "m_btnChange"), "Change");
		});
		Table<OnlineTexasHoldEmController>(pokerSeats);

		// Five cards with a hold button under each (both taken by taps), the bet, deal and change
		// buttons, the stakes the bet button cycles through, and the cards' blank suits and ranks
		foreach (string image in new[] { "suit_s", "suit_h", "suit_d", "suit_c" }.Concat(Enumerable.Range(1, 13).Select(rank => string.Format("number_{0:D2}", rank))))
		{
			Resources.RegisterPrefab("Prefabs/CardImage/" + image, typeof(SpriteRenderer));
		}
		Table<OnlinePokerController>(table =>
		{
			SceneChildren(table, "m_cardParent", 5);
			SceneChildren(table, "m_buttonParent", 5);
			// (the cards and hold buttons are copies of a prefab of their own each, a button, so the table holds no template to be tapped)
			foreach (KeyValuePair<string, Type> card in new Dictionary<string, Type> { { "m_prefabCard", typeof(OnlinePokerCardView) }, { "m_prefabButton", typeof(OnlinePokerButtonView) } })
			{
				Resources.RegisterPrefab("TableScenes/" + card.Value.Name, card.Value, prefab =>
				{
					prefab.layer = GameObjectLayer.Collider;
					prefab.AddComponent<BoxCollider>();
					prefab.AddComponent<Button>();
				});
				UnityEngine.Object.DestroyImmediate(SceneField<Component>(table, card.Key).gameObject);
				SetField(table, card.Key, Resources.Load("TableScenes/" + card.Value.Name, card.Value));
			}
			SceneButton(SceneField<GameObject>(table, "m_btnBet"), "Bet");
			SceneButton(SceneField<GameObject>(table, "m_btnDeal"), "Deal");
			SceneButton(SceneField<GameObject>(table, "m_btnChangeEnter"), "ChangeEnter");
			// The pay table's button, and its view (a prefab of its own): two blank pages, with the buttons that turn them
			SceneButton(table.gameObject, "PayTable");
			Resources.RegisterPrefab("TableScenes/PokerInfoView", typeof(OnlinePokerInfoView), view =>
			{
				SetField(view.GetComponent<OnlinePokerInfoView>(), "m_sprites", new List<Sprite> { new Sprite(), new Sprite() });
				SceneButton(SceneField<GameObject>(view.GetComponent<OnlinePokerInfoView>(), "m_nextButton"), "InfoNext");
				SceneButton(SceneField<GameObject>(view.GetComponent<OnlinePokerInfoView>(), "m_prevButton"), "InfoPrev");
			});
			UnityEngine.Object.DestroyImmediate(SceneField<OnlinePokerInfoView>(table, "m_prefabPokerInfoView").gameObject);
			SetField(table, "m_prefabPokerInfoView", Resources.Load<OnlinePokerInfoView>("TableScenes/PokerInfoView"));
			SetField(table, "m_betTable", new List<int> { 1, 2, 3, 4, 5 });
			SetField(table, "m_ConnectWebSocket", false);
		});

		// The win label sits in a table on the lamp that shows it, the buttons take taps; the reels
		// (the five-reel slot's reel class is not among the game's files)
		Action<OnlineSlotControllerAbstruct> slot = table =>
		{
			Transform lamp = new GameObject("WinLamp").transform;
			lamp.SetParent(table.transform, false);
			Transform labels = new GameObject("WinTable").transform;
			labels.SetParent(lamp, false);
			labels.gameObject.AddComponent<UITable>();
			SceneField<UILabel>(table, "m_WinChipsLabel").transform.SetParent(labels, false);
			foreach (string button in new[] { "m_AutoButton", "m_BetButton", "m_LineButton", "m_SpinButton", "m_StopButton" })
			{
				((GameObject)Field(table, button).GetValue(table)).AddComponent<BoxCollider>();
			}
		};
		Action<OnlineSlotControllerAbstruct> threeReels = table =>
		{
			slot(table);
			SceneChildren(table, "m_SlotReels", 3, typeof(ThirdSlotReel));
		};
		Table<OnlineSlotController>(table =>
		{
			slot(table);
			SetField(table, "m_ConnectWebSocket", false);
			SetField(table, "m_betChipList", new List<long> { 10, 50, 100 });
		});
		Table<OnlineSlot2Controller>(threeReels);
		// Slot 302's rush (a view of its own): the figure the taps break ("Rush", a button under the view's camera), its
		// five stages of cracks, the four prizes a tap shows, and the result's plate, which animates
		Resources.RegisterPrefab("TableScenes/SlotRushView", typeof(SlotRushView), prefab =>
		{
			SlotRushView rush = prefab.GetComponent<SlotRushView>();
			GameObject figure = SceneField<Button>(rush, "m_RushBtn").gameObject;
			figure.name = "Rush";
			figure.layer = GameObjectLayer.Collider;
			figure.AddComponent<BoxCollider>();
			SetField(rush, "m_HibiSprs", Enumerable.Range(0, 5).Select(_ => new Sprite()).ToArray());
			object total = Field(rush, "m_TotalChipResult").GetValue(rush);
			((GameObject)Field(total, "Root").GetValue(total)).AddComponent<Animation>();
			Type tapEffect = Field(rush, "m_TapEffect").FieldType.GetElementType();
			Array tapEffects = Array.CreateInstance(tapEffect, 4);
			for (int i = 0; i < tapEffects.Length; i++)
			{
				object effect = Activator.CreateInstance(tapEffect);
				GameObject root = SceneChild(prefab, "TapEffect" + i).gameObject;
				SetField(effect, "Root", root);
				SetField(effect, "Label", SceneChild(root, "Label").gameObject.AddComponent<UILabel>());
				tapEffects.SetValue(effect, i);
			}
			SetField(rush, "m_TapEffect", tapEffects);
		});
		Table<OnlineSlot302Controller>(table =>
		{
			threeReels(table);
			SetField(table, "m_SlotRegularViewPrefab", Resources.Load<SlotRushView>("TableScenes/SlotRushView"));
		});
		Table<OnlineFiveReelsController>(slot);

		// The grid of 1 to 36 (cells a unit wide) under the table's camera, looking down on it,
		// and a place to tap on each spot
		Table<OnlineRouletteController>(table =>
		{
			BetTableController betTable = SceneField<BetTableController>(table, "m_BetTableController");
			Camera camera = SceneField<Camera>(betTable, "m_3dCamera");
			SetField(table, "m_camera3d", camera);
			camera.transform.localPosition = new Vector3(0f, 10f, -1f);
			camera.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			SceneField<Transform>(betTable, "m_topLeft").localPosition = new Vector3(-6f, 0f, 1.5f);
			SceneField<Transform>(betTable, "m_bottomRight").localPosition = new Vector3(6f, 0f, -1.5f);
			betTable.CreateBetPointMap();
			SceneSpots(betTable, SceneField<Dictionary<string, BetTableController.RouletteBetPoint>>(betTable, "m_BetPointMap").Values);
		});
		// The player's, draw and banker's areas (a collider each) under the table's camera, looking
		// down on them; three card places on each side, each with its score
		Table<OnlineBaccaratController>(table =>
		{
			BaccaratBetTableController betTable = SceneField<BaccaratBetTableController>(table, "m_BetTableController");
			LookDown(SceneField<Camera>(betTable, "m_3dCamera"), 10f);
			string[] areas = { OnlineBaccaratController.POINT_NAME_PLAYER, OnlineBaccaratController.POINT_NAME_DRAW, OnlineBaccaratController.POINT_NAME_BANKER };
			for (int i = 0; i < areas.Length; i++)
			{
				Transform area = SceneField<Transform>(betTable, "m_" + areas[i] + "Area");
				area.name = areas[i];
				area.localPosition = new Vector3(i * 3f - 3f, 0f, 0f);
				area.gameObject.AddComponent<BoxCollider>();
			}
			foreach (string side in new[] { "m_playerObjects", "m_bankerObjects" })
			{
				object objects = Field(table, side).GetValue(table);
				Transform root = (Transform)Field(objects, "root").GetValue(objects);
				for (int i = 0; i < 3; i++)
				{
					Transform place = new GameObject("Trump" + i).transform;
					place.SetParent(root, false);
					((List<Transform>)Field(objects, "trumpParents").GetValue(objects)).Add(place);
					// The score on its plate, which the table shows once the card is turned
					GameObject score = new GameObject("Score");
					score.transform.SetParent(new GameObject("ScorePlate").transform, false);
					score.transform.parent.SetParent(place, false);
					((List<TextMesh>)Field(objects, "trumpScores").GetValue(objects)).Add(score.AddComponent<TextMesh>());
				}
			}
		});

		// The areas of the sic bo layout (anchors at their corners, cells a unit wide) under the
		// table's camera, and a place to tap on each spot
		Table<OnlineSicBoController>(table =>
		{
			SicBoBetTableController betTable = SceneField<SicBoBetTableController>(table, "m_BetTableController");
			SetField(table, "m_camera3d", SceneField<Camera>(betTable, "m_3dCamera"));
			LookDown(SceneField<Camera>(betTable, "m_3dCamera"), 14f);
			Dictionary<string, Vector2> anchors = new Dictionary<string, Vector2>
			{
				{ "m_smallTopLeft", new Vector2(-7f, 4f) }, { "m_smallBottomRight", new Vector2(-5f, 3f) },
				{ "m_smallDoubleTopLeft", new Vector2(-5f, 4f) }, { "m_smallDoubleBottomRight", new Vector2(-2f, 3f) },
				{ "m_tripleTopLeft", new Vector2(-2f, 4f) }, { "m_tripleBottomRight", new Vector2(1f, 2f) },
				{ "m_anyTripleTopLeft", new Vector2(1f, 4f) }, { "m_anyTripleBottomRight", new Vector2(2f, 2f) },
				{ "m_bigDoubleTopLeft", new Vector2(2f, 4f) }, { "m_bigDoubleBottomRight", new Vector2(5f, 3f) },
				{ "m_bigTopLeft", new Vector2(6f, 4f) }, { "m_bigBottomLeft", new Vector2(6f, 3f) },
				{ "m_totalTopLeft", new Vector2(-7f, 2f) }, { "m_totalBottomRight", new Vector2(0f, 0f) },
				{ "m_pairTopLeft", new Vector2(-7f, 0f) }, { "m_pairBottomRight", new Vector2(8f, -1f) },
				{ "m_singleTopLeft", new Vector2(-7f, -1f) }, { "m_singleBottomRight", new Vector2(8f, -2f) },
			};
			foreach (KeyValuePair<string, Vector2> anchor in anchors)
			{
				SceneField<Transform>(betTable, anchor.Key).localPosition = new Vector3(anchor.Value.x, 0f, anchor.Value.y);
			}
			// Its marks over a spot, each a sprite sized to it
			foreach (object type in Enum.GetValues(typeof(SicBoBetTableController.EffectType)))
			{
				SceneEffect(betTable, "m_EffectPrefabs", type);
			}
			foreach (object effect in (IList)Field(betTable, "m_EffectPrefabs").GetValue(betTable))
			{
				((GameObject)Field(effect, "m_prefab").GetValue(effect)).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("SicBoMark");
			}
			betTable.CreateBetPointMap();
			SceneSpots(betTable, SceneField<Dictionary<string, SicBoBetTableController.SicBoBetPoint>>(betTable, "m_BetPointMap").Values);
			// Its rules, beside its Home
			SceneButton(HomeOf(table).parent.gameObject, "Rule");
		});
		Table<OnlineReversiController>();
		// The effects shown over the whole table take their art (none here) from a bundle
		Table<OnlineDaifugoController>(table =>
		{
			foreach (object effect in (IList)Field(table, "m_effectPrefabs").GetValue(table))
			{
				if (Field(effect, "m_type").GetValue(effect).ToString().StartsWith("Whole"))
				{
					SetField(((GameObject)Field(effect, "m_prefab").GetValue(effect)).AddComponent<GameObjectBundleHelper>(), "m_names", new string[0]);
				}
			}
			// Its rules, beside its Home
			SceneButton(HomeOf(table).parent.gameObject, "Rule");
		});
		// The switch of the chips shown on a table: everyone's and the user's own
		Resources.SetUpPrefab("Prefabs/Casino/ChipViewSwitch", prefab =>
		{
			SceneButton(prefab, "AllChipView");
			SceneButton(prefab, "MyChipView");
		});

		// The timer's animator, the power gauge's texture, and the sprites of the first to third game
		Table<OnlinePutterGolfController>(table =>
		{
			SceneField<PutterGolfTimer>(table, "m_timer").gameObject.AddComponent<Animator>();
			SceneField<SpriteRenderer>(SceneField<PutterGolfMeter>(table, "m_PutterGolfMeter"), "m_PowerGauge").material = new Material(Shader.Find("Sprites/Default")) { mainTexture = new Texture2D(1024, 32) };
			SetField(table, "m_GameCountSprites", new List<Sprite> { Resources.Load<Sprite>("game_count1"), Resources.Load<Sprite>("game_count2"), Resources.Load<Sprite>("game_count3") });
		});
	}

	private static readonly Dictionary<Type, OnlineGame.Type> TableGameTypes = new Dictionary<Type, OnlineGame.Type>
	{
		{ typeof(OnlineRouletteController), OnlineGame.Type.Roulette }, { typeof(OnlineDrawPokerController), OnlineGame.Type.DrawPoker },
		{ typeof(OnlineSlotController), OnlineGame.Type.Slot }, { typeof(OnlineSlot2Controller), OnlineGame.Type.Slot },
		{ typeof(OnlineSlot302Controller), OnlineGame.Type.Slot }, { typeof(OnlineBaccaratController), OnlineGame.Type.Baccarat },
		{ typeof(OnlineReversiController), OnlineGame.Type.Reversi }, { typeof(OnlinePutterGolfController), OnlineGame.Type.PutterGolf },
		{ typeof(OnlineBlackjackController), OnlineGame.Type.Blackjack }, { typeof(OnlineTexasHoldEmController), OnlineGame.Type.TexasHoldEm },
		{ typeof(OnlineFiveReelsController), OnlineGame.Type.FiveReels }, { typeof(OnlineDaifugoController), OnlineGame.Type.Daifugo },
		{ typeof(OnlineSicBoController), OnlineGame.Type.SicBo },
	};

	// A table's prefab, prefabs/Controllers/<ControllerName>, with a panel for each depth
	// priority its effects and pop-ups are shown at, and a blank effect of each type its lists of
	// effects name
	private static void Table<T>(Action<T> setUp = null) where T : ControllerAbstruct
	{
		string name = typeof(T).Name;
		Resources.RegisterPrefab("prefabs/Controllers/" + name.Substring(0, name.Length - "Controller".Length), typeof(T), prefab =>
		{
			// The table's game type (m_onlineGameType), which it sends and matches quests, rewards and its history by;
			// video poker, a resort's game, is none of the menu's
			OnlineGame.Type gameType;
			if (TableGameTypes.TryGetValue(typeof(T), out gameType))
			{
				SetField(prefab.GetComponent<T>(), "m_onlineGameType", gameType);
			}
			List<DepthPriorityPanel> panels = new List<DepthPriorityPanel>();
			foreach (DepthPriority priority in new[] { DepthPriority.Low, DepthPriority.Normal, DepthPriority.High, DepthPriority.Higher })
			{
				GameObject panel = new GameObject("Panel" + priority);
				panel.transform.SetParent(prefab.transform, false);
				panels.Add(new DepthPriorityPanel(priority, panel.AddComponent<UIPanel>()));
			}
			SetField(prefab.GetComponent<T>(), "m_depthPriorityPanels", panels);
			// The casino skills of the players, taking taps through the table's skill camera
			OnlineCasinoSkillController skill = prefab.AddComponent<OnlineCasinoSkillController>();
			FieldInfo skillCamera = typeof(T).GetField("m_skillCamera", BindingFlags.Instance | BindingFlags.NonPublic);
			Camera camera = skillCamera != null ? (Camera)skillCamera.GetValue(prefab.GetComponent<T>()) : new GameObject("SkillCamera").AddComponent<Camera>();
			camera.transform.SetParent(camera.transform.parent ?? prefab.transform, false);
			SetField(skill, "m_camera2d", camera);
			// its menu and info view made under places the skill camera shows
			SetField(skill, "m_skillMenuParent", SceneChild(camera.transform.parent.gameObject, "SkillMenu"));
			SetField(skill, "m_skillInfoParent", SceneChild(camera.transform.parent.gameObject, "SkillInfo"));
			SetField(skill, "m_EffectPrefabs", Activator.CreateInstance(Field(skill, "m_EffectPrefabs").FieldType));
			for (Type type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type effect = field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0].BaseType : null;
					if (effect != null && effect.IsGenericType && effect.GetGenericTypeDefinition() == typeof(GameObjectPrefab<>))
					{
						foreach (object value in Enum.GetValues(effect.GetGenericArguments()[0]))
						{
							SceneEffect(prefab.GetComponent<T>(), field.Name, value);
						}
					}
				}
			}
			// The table's Home button, which leaves it for the casino (OnlineGameControllerAbstruct.CommonHandleTouchEvent,
			// video poker's own handler), under the 2D camera its taps are cast through
			FieldInfo camera2d = new[] { "m_cam2dNGUI", "m_camera2dNGUI", "m_camera2d" }.Select(camera => SceneFieldInfo(prefab.GetComponent<T>(), camera)).First(field => field != null);
			SceneButton(((Camera)camera2d.GetValue(prefab.GetComponent<T>())).transform.parent.gameObject, "Home");
			// A table with the bet picker's shout button (BetLeftUI, whose collider it takes at Init) has no shout collider of its own
			if (typeof(T).GetField("m_betLeftUi", BindingFlags.Instance | BindingFlags.NonPublic) != null)
			{
				UnityEngine.Object.DestroyImmediate(SceneField<BoxCollider>(prefab.GetComponent<T>(), "m_shoutCollider").gameObject);
				SetSceneField(prefab.GetComponent<T>(), "m_shoutCollider", null);
			}
			if (setUp != null)
			{
				setUp(prefab.GetComponent<T>());
			}
		});
	}

	// A table's Home button, which the table's prefab holds under its 2D camera's root
	private static Transform HomeOf(Component table)
	{
		return table.GetComponentsInChildren<Transform>(true).First(child => child.name == "Home");
	}

	// A place to tap on each of the table's spots, named as the spot, where its code maps a touch
	private static void SceneSpots(Component betTable, IEnumerable<BetPoint> points)
	{
		foreach (BetPoint point in points)
		{
			GameObject spot = new GameObject(point.Name);
			spot.transform.SetParent(betTable.transform, false);
			spot.transform.position = point.GetPosition();
			spot.AddComponent<BoxCollider>();
		}
	}

	// A table's camera, high above its layout and looking down on it
	private static void LookDown(Camera camera, float height)
	{
		camera.transform.localPosition = new Vector3(0.5f, height, 1f);
		camera.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
	}

	// A field of the owner's class or of a base class
	private static FieldInfo Field(object owner, string name)
	{
		FieldInfo field = null;
		for (Type type = owner.GetType(); field == null; type = type.BaseType)
		{
			field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
		}
		return field;
	}

	private static void SetField(object owner, string name, object value)
	{
		Field(owner, name).SetValue(owner, value);
	}

	// Adds the effect of the given type to a list of GameObjectPrefab entries: a blank prefab
	private static void SceneEffect(Component owner, string name, object type)
	{
		IList effects = (IList)Field(owner, name).GetValue(owner);
		object effect = Activator.CreateInstance(effects.GetType().GetGenericArguments()[0], true);
		SetField(effect, "m_type", type);
		SetField(effect, "m_prefab", new GameObject(type.ToString()));
		effects.Add(effect);
	}

	// Fills an array or list field with count child objects carrying its element type (or the
	// given one)
	private static void SceneChildren(Component owner, string name, int count, Type type = null)
	{
		FieldInfo field = Field(owner, name);
		Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
		IList list = field.FieldType.IsArray ? (IList)Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(field.FieldType);
		for (int i = 0; i < count; i++)
		{
			// A part built from its type as a prefab is, then placed in this one
			string path = "TableScenes/" + owner.GetType().Name + "/" + name + i;
			Resources.RegisterPrefab(path, type ?? element);
			GameObject child = (GameObject)Resources.Load(path, typeof(GameObject));
			child.transform.SetParent(owner.transform, false);
			Component component = child.GetComponent(element);
			if (field.FieldType.IsArray)
			{
				list[i] = component;
			}
			else
			{
				list.Add(component);
			}
		}
		field.SetValue(owner, list);
	}
}
