// Stand-in for the scene data of the casino floor's prefabs: what a saved prefab holds beyond its component type.
using System.Reflection;
using UnityEngine;

public static partial class Player
{
	private static void RegisterCasinoScenes()
	{
		// A new user's avatar choice: its decide and close buttons
		Resources.SetUpPrefab("prefabs/View/Casino/AvatarSelectView", prefab =>
		{
			AvatarSelectView select = prefab.GetComponent<AvatarSelectView>();
			GameObject decide = SceneField<Button>(select, "m_decideButton").gameObject;
			decide.name = "BtnEnter";
			decide.layer = GameObjectLayer.Collider;
			decide.AddComponent<BoxCollider>();
			SceneButton(SceneField<GameObject>(select, "m_closeButton"), "PopupClose");
		});

		// The casino halls' camera, which follows the player; it shows the hall, not the UI layer
		Resources.RegisterPrefab("Prefabs/Casino/CasinoCamera", typeof(CasinoCamera), prefab =>
		{
			CasinoCamera camera = prefab.GetComponent<CasinoCamera>();
			camera.mainCamera.cullingMask = camera.rayCamera.cullingMask = ~(1 << LayerMask.NameToLayer("UI"));
			CasinoPlayerCamera follower = prefab.AddComponent<CasinoPlayerCamera>();
			SetSceneField(follower, "m_camera", camera.mainCamera);
			SetSceneField(follower, "m_rayCamera", camera.rayCamera);
		});

		// The game list and rate wheels' items, copied into the casino's wheels: each a button
		// (a rate's event and room level marks each in a frame of its own, which the item shows or hides)
		Resources.RegisterPrefab("CasinoScenes/GameListItemView", typeof(OnlineGameListItemViewV2), prefab =>
			SceneField<Button>(prefab.GetComponent<OnlineGameListItemViewV2>(), "m_button").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider);
		Resources.RegisterPrefab("CasinoScenes/RateListItemView", typeof(OnlineGameRateListItemView), prefab =>
		{
			OnlineGameRateListItemView rate = prefab.GetComponent<OnlineGameRateListItemView>();
			SceneField<Button>(rate, "m_button").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			foreach (string mark in new[] { "m_eventImage", "m_roomLevelImage" })
			{
				SceneField<Component>(rate, mark).transform.SetParent(SceneChild(rate.gameObject, mark + "Frame"), false);
			}
		});

		// The league ranking button's tap area
		Resources.RegisterPrefab("prefabs/Controllers/OnlineCasino", typeof(OnlineCasinoController), SetUpCasino);
		// (the VIP room's bottom menu has the casino's button too, BtnMenuLeft4, which goes back to the casino)
		Resources.RegisterPrefab("prefabs/Controllers/OnlineVipRoom", typeof(OnlineVipRoomController), prefab =>
		{
			SetUpCasino(prefab);
			SceneButton(SceneField<GameObject>(prefab.GetComponent<OnlineVipRoomController>(), "m_bottomMenuNormal"), "BtnMenuLeft4");
		});

		// The way in from the resort: the head office's model of each level band (HeadOffice01 to 20), tapped as BtnHeadOffice, and the
		// coin button's sprite and the casino button among the head office's buttons, at the places of one to five buttons
		for (int band = 1; band <= 20; band++)
		{
			// (its Root is where the view puts the casino's item, once the user has a casino status)
			Resources.RegisterPrefab("HeadOffice" + band.ToString("D2"), typeof(BoxCollider), prefab => { prefab.layer = GameObjectLayer.Collider; SceneChild(prefab, "Root"); });
		}
		Resources.SetUpPrefab("prefabs/View/Resort/HeadOfficeButtons", prefab =>
		{
			HeadOfficeButtonsView buttons = prefab.GetComponent<HeadOfficeButtonsView>();
			SceneField<Transform>(buttons, "m_objBtnCoin").gameObject.AddComponent<SpriteRenderer>();
			SceneButton(SceneField<Transform>(buttons, "m_objBtnCasino").gameObject, "BtnHeadOfficeCasino");
			// the user's status and the builders' shop, on the free builders' count
			SceneButton(SceneField<Transform>(buttons, "m_objBtnInfo").gameObject, "BtnHeadOfficeInfo");
			SceneButton(SceneField<Transform>(buttons, "m_objBtnBuilderExtension").gameObject, "BuilderExtensionShop");
			for (int count = 1; count <= 5; count++)
			{
				ScenePoints(buttons, "m_btn" + count + "Roots", count);
			}
		});

		// The reward unlock popup: its button, the animation it opens and closes with (on the whole popup, so
		// that closed it shows nothing), and the blank category and plate sprites it picks from, one a category
		Resources.RegisterPrefab("Prefabs/View/Casino/RewardUnlockPopup", typeof(RewardUnlockPopup), prefab =>
		{
			RewardUnlockPopup popup = prefab.GetComponent<RewardUnlockPopup>();
			Button button = SceneField<Button>(popup, "m_button");
			button.SetBtnName("RewardUnlock");
			button.gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SetSceneField(popup, "m_child", prefab);
			prefab.AddComponent<Animation>();
			foreach (string table in new[] { "m_categorySpriteTable", "m_plateTable" })
			{
				SetSceneField(popup, table, new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() });
			}
		});

		// The gold shop: its packs' purchase buttons and the sparkle each pack's icon shows, as the chip-extension shop's; each shop's close
		Resources.SetUpPrefab("prefabs/View/Common/DiaShop", prefab =>
		{
			SceneField<Button>(SceneField<DiaPriceList>(prefab.GetComponent<DiaShopView>(), "m_prefabDiaPrice"), "m_BtnPurchase").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SceneButton(prefab, "BtnClose");
		});
		Resources.SetUpPrefab("prefabs/View/Common/ChipExtensionShop", prefab =>
		{
			SceneField<Button>(SceneField<ChipExtensionCostList>(prefab.GetComponent<ChipExtensionShopView>(), "m_prefabChipExtensionCost"), "m_BtnPurchase").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SceneButton(prefab, "BtnClose");
		});
		for (int pack = 1; pack <= 6; pack++)
		{
			Resources.RegisterPrefab("Sprites/Shop/eff/dia" + pack, typeof(UI2DSprite));
			Resources.RegisterPrefab("Sprites/Shop/eff/yellowbox_chip" + pack, typeof(UI2DSprite));
		}

		// The cashier's exchange popup: the animation it opens with, its breakthrough and submit buttons' tap areas, its close button, and the plus button's
		// blinking light and text
		// (the VIP room's cashier the same)
		foreach (string exchangePath in new[] { "prefabs/View/Casino/ExchangePopupView", "prefabs/View/Casino/VipExchangePopupView" })
		Resources.SetUpPrefab(exchangePath, prefab =>
		{
			ExchangePopupViewAbstract exchange = prefab.GetComponent<ExchangePopupViewAbstract>();
			prefab.AddComponent<Animation>();
			// The floor it opens on is handed to it (Init); the saved popup holds none
			Object.DestroyImmediate(exchange.m_ctrl.gameObject);
			((GameObject)typeof(ExchangePopupViewAbstract).GetField("m_breakThroughButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(exchange)).AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SceneField<Button>(exchange, "m_btnExchangeSubmit").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SceneButton(prefab, "CloseExchangePopup");
			GameObject plus = (GameObject)typeof(ExchangePopupViewAbstract).GetField("m_btnPlus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(exchange);
			Transform blink = SceneChild(plus, "Blink");
			blink.gameObject.AddComponent<Animation>();
			blink.gameObject.AddComponent<SpriteRenderer>();
			SceneChild(plus, "BtnText").gameObject.AddComponent<SpriteRenderer>();
			// The slider: its thumb, and the minus and plus buttons at the ends of its track (the thumb at 0 moves 10 below to 392 above),
			// seen flat, as through the floor's 2D camera, which Init hands it for the finger's place
			foreach (Camera own in prefab.GetComponentsInChildren<Camera>(true))
			{
				own.orthographic = true;
				own.orthographicSize = Aspect.contentHeight / 2f;
			}
			GameObject thumb = SceneField<GameObject>(exchange, "m_objTsumami");
			SceneButton(thumb, "BtnExchangeTsumami");
			SceneButton(prefab, "BtnExchangeMinus").transform.localPosition = thumb.transform.localPosition + new Vector3(-20f, 0f, 0f);
			SceneButton(prefab, "BtnExchangePlus").transform.localPosition = thumb.transform.localPosition + new Vector3(400f, 0f, 0f);
		});

		// The token exchange: each board's reward (a TokenExchangeItem whose button takes taps) and
		// the view's close button; its popup's animation, the reward type icons it picks from (blank,
		// one a type), and its buttons
		// (and its info button, the details of what it gives)
		Resources.RegisterPrefab("CasinoScenes/TokenExchangeItem", typeof(TokenExchangeItem), prefab =>
		{
			foreach (string button in new[] { "m_button", "m_btnRewardInfo" })
			{
				SceneField<Button>(prefab.GetComponent<TokenExchangeItem>(), button).gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			}
		});
		Resources.SetUpPrefab("prefabs/View/Casino/TokenExchangeView", prefab =>
		{
			TokenExchangeView view = prefab.GetComponent<TokenExchangeView>();
			SetSceneField(SceneField<TokenExchangeBg>(view, "m_prefabTokenExchangeBg"), "m_prefabTokenExchangeItem", Resources.Load("CasinoScenes/TokenExchangeItem", typeof(GameObject)));
			SceneButton(prefab, "BtnClose");
		});
		Resources.SetUpPrefab("prefabs/View/Casino/TokenExchangePopup", prefab =>
		{
			TokenExchangePopup popup = prefab.GetComponent<TokenExchangePopup>();
			prefab.AddComponent<Animation>();
			SetSceneField(popup, "m_RewardIcon", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() });
			foreach (string name in new[] { "BtnOK", "BtnClose", "BtnPlus", "BtnMinus" })
			{
				SceneButton(SceneField<GameObject>(popup, "m_PopupObject"), name);
			}
		});

		// The gift got by an exchange: the root it opens with an animation, and its OK button
		Resources.SetUpPrefab("Prefabs/View/Casino/GiftGetPopup", prefab =>
		{
			GiftGetPopup gift = prefab.GetComponent<GiftGetPopup>();
			SceneField<GameObject>(gift, "m_uiRoot").AddComponent<Animation>();
			GameObject ok = SceneField<Collider>(gift, "m_button").gameObject;
			ok.name = "BtnOK";
			ok.AddComponent<Button>();
		});

		// The grand prix: each game's row with its join button (the frame of its image), and the
		// top screen's ranking and close buttons
		Resources.SetUpPrefab("Prefabs/View/Casino/CasinoGrandPrixView", prefab =>
		{
			CasinoGrandPrixView grandPrix = prefab.GetComponent<CasinoGrandPrixView>();
			CasinoGrandPrixTopGameListItem item = SceneField<CasinoGrandPrixTopGameListItem>(grandPrix, "m_gameStatePrefab");
			SceneField<Component>(item, "m_joinButtonImage").transform.SetParent(SceneButton(item.gameObject, "Game").transform, false);
			SceneButton(SceneField<GameObject>(grandPrix, "m_topViewRoot"), "Ranking");
			SceneButton(SceneField<GameObject>(grandPrix, "m_topViewRoot"), "TopClose");
			// Its ranking view: the game list's items, each a button itself (a tap centres the item it hits, and the list
			// shows the ranking of the item centred), and its close button
			CasinoGrandPrixRankingView ranking = SceneField<CasinoGrandPrixRankingView>(grandPrix, "m_rankingView");
			WinRankingSelectGameItem game = SceneField<WinRankingSelectGameItem>(ranking, "m_gameListPrefab");
			SetSceneField(game, "m_button", game.gameObject.AddComponent<Button>());
			game.gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SceneButton(ranking.gameObject, "RankingClose");
		});

		// The friend room's code: the view a code is typed into (its field, close and enter buttons), and the panel a room shows its code on
		Resources.RegisterPrefab("Prefabs/View/Casino/FriendRoomView", typeof(FriendRoomView), prefab =>
		{
			SceneButton(prefab, "BtnClose");
			SceneButton(prefab, "BtnEnter");
		});
		Resources.RegisterPrefab("Prefabs/View/Casino/FriendRoomCode", typeof(FriendRoomCode));

		// The league ranking's and the event schedule's close buttons
		Resources.SetUpPrefab("Prefabs/View/Casino/LeagueRankingView", prefab => SceneButton(prefab, "OK"));
		Resources.SetUpPrefab("Prefabs/View/Casino/EventScheduleListView", prefab =>
		{
			SceneButton(prefab, "OK");
			// each event's right button: to its game while it is on, else to book a notice of the next
			EventScheduleListViewItem item = SceneField<EventScheduleListViewItem>(prefab.GetComponent<EventScheduleListView>(), "m_itemPrefab");
			SceneField<Button>(item, "m_scheduleRightButton").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
		});

		// A guest on the floor, a button that names the player it shows
		Resources.SetUpPrefab("Prefabs/View/Character/CasinoCharaView", prefab =>
		{
			prefab.AddComponent<BoxCollider>();
			prefab.AddComponent<Button>();
		});

		// A quest character's bubble, one for each state of its quest: a button, which the character names CharaQuest_<its id>
		foreach (string bubble in new[] { "CasinoQuest_Challenge", "CasinoQuest_Playing", "CasinoQuest_Finish" })
		{
			Resources.RegisterPrefab("Prefabs/Effect/Fukidashi/" + bubble, typeof(Button), prefab =>
			{
				prefab.layer = GameObjectLayer.Collider;
				prefab.AddComponent<BoxCollider>();
			});
		}

		// The quest character's popup in the talk: its start button (hidden once the quest runs) and its close button
		Resources.SetUpPrefab("prefabs/View/Common/TalkPLayer", prefab =>
		{
			CasinoQuestCharaPopup popup = SceneField<CasinoQuestCharaPopup>(prefab.GetComponent<TalkPlayer>(), "m_casinoQuestCharaPopup");
			GameObject yes = SceneField<Transform>(popup, "m_btnYes").gameObject;
			yes.name = "BtnYes";
			yes.layer = GameObjectLayer.Collider;
			yes.AddComponent<BoxCollider>();
			yes.AddComponent<Button>();
			SceneButton(popup.gameObject, "BtnClose");
		});
		// The reward a quest gives, shown in the talk with the animation it opens with (the next tap closes it)
		Resources.RegisterPrefab("Prefabs/View/Common/RewardPopup", typeof(RewardPopup), prefab => prefab.AddComponent<Animation>());

		// The casino hall's model: the floor whose reflections it sets up, the baccarat and daifugo
		// tables, the machines it makes buttons of (baccarat, roulette, a slot), the guests' seats
		// and walking nodes, the dealers' places and where the player starts
		Resources.RegisterPrefab("CasinoBgPrefab", typeof(Transform), prefab =>
		{
			GameObject bg = SceneChild(prefab, "BG_v00").gameObject;
			foreach (string name in new[] { "hansha", "ba_GP2", "fugo_GP01" })
			{
				SceneChild(bg, name);
			}
			// (and poker, reversi, golf, blackjack, hold'em and sic bo)
			foreach (string name in new[] { "bakara_01", "ru_01", "surotto_03_surotto_kobetu1_lambert47", "po_01", "lambert53", "golf_BG_v001_lambert71", "bk_01", "texas_01", "daisyo_dragon_mat" })
			{
				SceneChild(prefab, name).localPosition = new Vector3(-10f * prefab.transform.childCount, 0f, 10f);
			}
			GameObject seats = SceneChild(prefab, "SittingPos").gameObject;
			foreach (string name in new[] { "ru1", "ru2", "ba1" })
			{
				SceneChild(seats, name);
			}
			GameObject walking = SceneChild(prefab, "WalkingNode").gameObject;
			SceneChild(walking, "node1");
			SceneChild(walking, "node2");
			SceneChild(SceneChild(prefab, "DealerPos").gameObject, "ru1");
			SceneChild(prefab, "PlayerStartPos").localPosition = new Vector3(3f, 0f, -2f);
		});
		// The VIP room's model: its machines (roulette, poker, baccarat, blackjack, the slots, five reels and sic bo)
		Resources.RegisterPrefab("VipRoomBgPrefab", typeof(Transform), prefab =>
		{
			foreach (string name in new[] { "ru_01", "po_01", "bakara_01", "bk_01", "slot_01", "five_01", "daisyo_dragon_mat" })
			{
				SceneChild(prefab, name).localPosition = new Vector3(-10f * prefab.transform.childCount, 0f, 10f);
			}
		});
	}

	private static void SetUpCasino(GameObject prefab)
	{
		// The title it plays on coming in, and the NGUI root the virtual stick is sized by
		OnlineCasinoControllerAbstract casino = prefab.GetComponent<OnlineCasinoControllerAbstract>();
		SceneField<Transform>(casino, "m_objTitle").gameObject.AddComponent<Animation>();
		SceneField<Transform>(casino, "m_trans2dNGUI").gameObject.AddComponent<UIRoot>();
		// The reward unlock popup is loaded when a reward shows; the saved controller holds none
		Object.DestroyImmediate(casino.m_rewardUnlockPopup.gameObject);
		// The 2D camera draws flat and is the one the screen's size is fitted to (the cashier's slider reads the finger's place through it)
		SceneField<Camera>(casino, "m_camera2d").orthographic = true;
		SceneField<FlexibleScreen>(casino, "m_flexibleScreen").SetCamera(SceneField<Camera>(casino, "m_camera2d"));
		// The bottom menu's buttons: the game list, the gold shop, the chip-extension shop, the token exchange, the grand prix and the event schedule,
		// each with its press animation (which the casino stops on a press while its reward popup is up)
		foreach (string name in new[] { "BtnMenuLeft1", "DiaShop", "ChipExtensionShop", "TokenExchange", "WinRanking", "Schedule" })
		{
			SceneButton(SceneField<GameObject>(casino, "m_bottomMenuNormal"), name).AddComponent<Animation>();
		}
		// and its event block's game list, of the event rooms (shown while the menu has one)
		SceneButton(SceneField<GameObject>(casino, "m_bottomMenuEvent"), "BtnMenuLeft1Event").AddComponent<Animation>();
		// The game list and rate wheels: their items, copies of a row prefab of their own (so the rows in the casino's scene are
		// the copies alone), and their close buttons
		Object.DestroyImmediate(SceneField<OnlineGameListItemViewV2>(casino, "m_prefabGameListItemView").gameObject);
		SetSceneField(casino, "m_prefabGameListItemView", Resources.Load<OnlineGameListItemViewV2>("CasinoScenes/GameListItemView"));
		Object.DestroyImmediate(SceneField<OnlineGameRateListItemView>(casino, "m_prefabRateListItemView").gameObject);
		SetSceneField(casino, "m_prefabRateListItemView", Resources.Load<OnlineGameRateListItemView>("CasinoScenes/RateListItemView"));
		SceneButton(SceneField<Transform>(casino, "m_transGameList").gameObject, "BtnCloseGameList");
		SceneButton(SceneField<Transform>(casino, "m_transRateList").gameObject, "BtnCloseRateList");
		// (each wheel's items inside the list they close with)
		ScenePlace(casino, SceneField<Transform>(casino, "m_transGameList").gameObject, "m_transGameListItems");
		ScenePlace(casino, SceneField<Transform>(casino, "m_transRateList").gameObject, "m_transRateListItems");
		foreach (UserDivisionStatusView status in prefab.GetComponentsInChildren<UserDivisionStatusView>(true))
		{
			SceneField<Button>(status, "m_buttonRanking").gameObject.AddComponent<BoxCollider>().gameObject.AddComponent<Animation>().gameObject.layer = GameObjectLayer.Collider;
		}
	}
}
