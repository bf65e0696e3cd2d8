// Stand-in for the scene data of the casino user's screens (skills, VIP, status, presents, friends and chat, level-up, login bonus, achievements): what a saved prefab holds beyond its component type.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static partial class Player
{
	private static void RegisterCasinoUserScenes()
	{
		// The casino's own buttons for the user, the VIP room's too: the present box's (shown while presents wait) and the avatar list's,
		// each with its press animation (which the casino stops on a press while its reward popup is up)
		foreach (string path in new[] { "prefabs/Controllers/OnlineCasino", "prefabs/Controllers/OnlineVipRoom" })
		{
			Resources.SetUpPrefab(path, prefab =>
			{
				OnlineCasinoControllerAbstract casino = prefab.GetComponent<OnlineCasinoControllerAbstract>();
				SceneButton(SceneField<GameObject>(casino, "m_PresentButton"), "BtnNoticePresent").AddComponent<Animation>();
				SceneButton(SceneField<GameObject>(casino, "m_bottomMenuNormal"), "OpenAvatarList").AddComponent<Animation>();
				SceneButton(SceneField<GameObject>(casino, "m_bottomMenuNormal"), "OpenFreeChat").AddComponent<Animation>();
				SceneButton(SceneField<GameObject>(casino, "m_bottomMenuNormal"), "BtnSecretary").AddComponent<Animation>();
			});
		}

		// The bet picker's chips, on the layer the tables' taps are cast to (a chip is picked to lose all in a few rounds)
		Resources.SetUpPrefab("prefabs/casino/BetUI", prefab =>
		{
			SceneField<NGUIBetUISelectBet>(prefab.GetComponent<NGUIBetUI>(), "m_prefabSelectBet").gameObject.layer = GameObjectLayer.Collider;
		});
		// A guest's name on the floor, whose collider is sized to it and whose button names the player (the dealers' are
		// named as the hall is loaded again, from a table or the chip recovery)
		Resources.SetUpPrefab("Prefabs/View/Character/CasinoCharaView", prefab =>
		{
			GameObject name = SceneField<GameObject>(prefab.GetComponent<CasinoCharaView>(), "m_nameButton");
			name.AddComponent<BoxCollider>();
			name.AddComponent<Button>();
		});
		// The result shown on leaving a table: its background's collider, which it turns on or off
		Resources.SetUpPrefab("Prefabs/View/Casino/GameResultPopup", prefab =>
		{
			SceneField<GameObject>(prefab.GetComponent<NGUIGameResultPopup>(), "m_Background").AddComponent<BoxCollider>();
		});

		// A live ranking's result: its close button, its rows made from a row prefab of their own
		Resources.RegisterPrefab("CasinoUserScenes/RankingResultListViewItem", typeof(RankingResultListViewItem));
		Resources.SetUpPrefab("Prefabs/View/Casino/LiveRankingResultView", prefab =>
		{
			SceneButton(prefab, "BtnClose");
			Object.DestroyImmediate(SceneField<RankingResultListViewItem>(prefab.GetComponent<LiveRankingResultView>(), "m_itemPrefab").gameObject);
			SetSceneField(prefab.GetComponent<LiveRankingResultView>(), "m_itemPrefab", Resources.Load<RankingResultListViewItem>("CasinoUserScenes/RankingResultListViewItem"));
		});

		// The free chat's window: its close and send buttons, beside the input and the chat's lines
		Resources.SetUpPrefab("Prefabs/View/Casino/FreeChat/FreeChat", prefab =>
		{
			GameObject window = SceneField<GameObject>(prefab.GetComponent<FreeChatView>(), "m_window");
			SceneButton(window, "BtnClose");
			SceneButton(window, "BtnSend");
			SceneField<UIInput>(prefab.GetComponent<FreeChatView>(), "m_input").transform.SetParent(window.transform, false);
			SceneField<UILabel>(prefab.GetComponent<FreeChatView>(), "m_chatLabel").transform.SetParent(window.transform, false);
		});

		// The VIP room's door in the casino hall, and the daifugo table's machine, each a button the hall makes of it; the daifugo
		// table, a season's, stands hidden until the server's check opens it
		Resources.SetUpPrefab("CasinoBgPrefab", prefab =>
		{
			SceneChild(prefab, "door").localPosition = new Vector3(10f, 0f, 20f);
			GameObject daifugo = prefab.transform.Find("BG_v00").Find("fugo_GP01").gameObject;
			SceneChild(daifugo, "daifugo_01").localPosition = new Vector3(-10f, 0f, 20f);
			daifugo.SetActive(false);
		});

		// The present box: the animation it opens and closes with, its close and accept-all buttons, and each present's accept button
		Resources.SetUpPrefab("prefabs/View/Resort/UserPresentList", prefab =>
		{
			UserPresentListView presents = prefab.GetComponent<UserPresentListView>();
			prefab.AddComponent<Animation>();
			SceneButton(prefab, "BtnClose");
			SceneButton(SceneField<GameObject>(presents, "m_btnPageAccept"), "BtnPageAccept");
			SceneButton(SceneField<GameObject>(presents, "m_btnLeft"), "BtnLeft");
			SceneButton(SceneField<GameObject>(presents, "m_btnRight"), "BtnRight");
			SceneField<Button>(SceneField<UserPresentTmpView>(presents, "m_prefabUserPresentTmpView"), "m_BtnUserPresent").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
		});

		// The menu's buttons: the user's own status and the friend list, with their press animations
		Resources.SetUpPrefab("prefabs/View/Common/Menu", prefab =>
		{
			foreach (string name in new[] { "BtnMyStatus", "BtnFriendList" })
			{
				SceneButton(prefab, name).AddComponent<Animation>();
			}
		});

		// The status popup: the animation it opens and closes with, its close button, the resort and follow buttons' tap areas, and
		// its three tabs, each a button, an image, a label and the detail it loads
		Resources.SetUpPrefab("Prefabs/View/Common/UserStatusPopupView", prefab =>
		{
			prefab.AddComponent<Animation>();
			SceneButton(prefab, "BtnClose");
			UserStatusPopup popup = SceneField<UserStatusPopup>(prefab.GetComponent<UserStatusPopupView>(), "m_UserStatusPopup");
			SceneField<GameObject>(popup, "m_resortButton").AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			SceneField<GameObject>(popup, "m_resortButton").AddComponent<Button>().SetBtnName("BtnResort");
			SceneButton(SceneField<GameObject>(popup, "m_objChangeNameButton"), "BtnChangeName");
			SceneField<GameObject>(popup, "m_followButton").AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			IList tabs = SceneField<IList>(popup, "m_tabDataList");
			foreach (UserStatusPopup.Tab type in new[] { UserStatusPopup.Tab.Resort, UserStatusPopup.Tab.Status, UserStatusPopup.Tab.Income })
			{
				GameObject button = SceneButton(popup.gameObject, "BtnTab" + (int)type);
				object tab = System.Activator.CreateInstance(tabs.GetType().GetGenericArguments()[0]);
				SetSceneField(tab, "type", type);
				SetSceneField(tab, "tabImage", button.AddComponent<UISprite>());
				SetSceneField(tab, "tabLabel", SceneChild(button, "Label").gameObject.AddComponent<UILabel>());
				SetSceneField(tab, "tabCollider", button.GetComponent<BoxCollider>());
				SetSceneField(tab, "tabDetailResourcesPath", "Prefabs/View/Common/UserStatusTab" + type);
				tabs.Add(tab);
			}
		});
		Resources.RegisterPrefab("Prefabs/View/Common/UserStatusTabResort", typeof(UserStatusTabResort));
		// The name change popup: the animation it opens and closes with, its input (the name shown in its label) and its two buttons
		Resources.SetUpPrefab("Prefabs/View/Common/ChangeNamePopup", prefab =>
		{
			ChangeNamePopupView popup = prefab.GetComponent<ChangeNamePopupView>();
			prefab.AddComponent<Animation>();
			SceneField<UIInput>(popup, "m_uiInput").label = SceneField<UILabel>(popup, "m_uiTextName");
			foreach (string name in new[] { "BtnChangeNameOK", "BtnChangeNameCancel" })
			{
				SceneField<List<BoxCollider>>(popup, "m_buttonColliders").Add(SceneButton(prefab, name).GetComponent<BoxCollider>());
			}
		});
		// (the income tab's and the casino tab's today and total buttons)
		Resources.RegisterPrefab("Prefabs/View/Common/UserStatusTabIncome", typeof(UserStatusTabIncome), prefab =>
		{
			SceneButton(prefab, "BtnIncomeToday");
			SceneButton(prefab, "BtnIncomeTotal");
		});
		// (the casino tab's rows, one a game, each shown or hidden with its figures)
		Resources.RegisterPrefab("Prefabs/View/Common/UserStatusTabStatus", typeof(UserStatusTabCasino), prefab =>
		{
			UserStatusTabCasino casino = prefab.GetComponent<UserStatusTabCasino>();
			System.Type rowType = SceneFieldInfo(casino, "m_paramList").FieldType.GetElementType();
			System.Array rows = System.Array.CreateInstance(rowType, 11);
			int index = 0;
			foreach (OnlineGame.Type game in new[] { OnlineGame.Type.Roulette, OnlineGame.Type.Baccarat, OnlineGame.Type.Slot, OnlineGame.Type.Blackjack, OnlineGame.Type.DrawPoker, OnlineGame.Type.Reversi, OnlineGame.Type.PutterGolf, OnlineGame.Type.TexasHoldEm, OnlineGame.Type.Daifugo, OnlineGame.Type.FiveReels, OnlineGame.Type.SicBo })
			{
				GameObject row = SceneChild(prefab, game.ToString()).gameObject;
				object list = System.Activator.CreateInstance(rowType);
				SetSceneField(list, "type", game);
				UILabel[] labels = new UILabel[8];
				for (int i = 0; i < labels.Length; i++)
				{
					labels[i] = SceneChild(row, "Param" + i).gameObject.AddComponent<UILabel>();
				}
				SetSceneField(list, "m_param", labels);
				SetSceneField(list, "m_onlineGame", row);
				SetSceneField(list, "m_todayButton", row.AddComponent<UI2DSprite>());
				SetSceneField(list, "m_totalButton", SceneChild(row, "Total").gameObject.AddComponent<UI2DSprite>());
				rows.SetValue(list, index++);
			}
			SetSceneField(casino, "m_paramList", rows);
			SceneButton(prefab, "BtnCasinoToday");
			SceneButton(prefab, "BtnCasinoTotal");
		});

		// The friend list: its close button, its four tabs (follow, followers, search, messages), each a button over its panel of
		// rows (the follow and follower tabs' with their counts), the search buttons on the search tab's panel, the name search popup's input (its text shown in the popup's label)
		// and buttons, and each row's buttons
		Resources.SetUpPrefab("prefabs/View/Resort/FriendList2", prefab =>
		{
			FriendListView friends = prefab.GetComponent<FriendListView>();
			GameObject wrapper = SceneField<GameObject>(friends, "m_objWrapper");
			SceneButton(wrapper, "BtnClose");
			string[] lists = { "m_uiScrollViewFollowList", "m_uiScrollViewFollowerList", "m_uiScrollViewSearchUserList", "m_uiScrollViewMutualList" };
			string[] counts = { "m_uiTextFollowCount", "m_uiTextFollowerCount" };
			for (int tab = 0; tab < lists.Length; tab++)
			{
				GameObject panel = SceneChild(wrapper, "Panel" + tab).gameObject;
				SceneField<UIScrollView>(friends, lists[tab]).transform.SetParent(panel.transform, false);
				if (tab < counts.Length)
				{
					SceneField<UILabel>(friends, counts[tab]).transform.SetParent(panel.transform, false);
				}
				SceneField<List<GameObject>>(friends, "m_listObjPanel").Add(panel);
				GameObject button = SceneButton(wrapper, "Tab_" + tab);
				SceneField<List<UISprite>>(friends, "m_listTabSprite").Add(button.AddComponent<UISprite>());
				SceneField<List<UILabel>>(friends, "m_listTabLabel").Add(SceneChild(button, "Label").gameObject.AddComponent<UILabel>());
			}
			GameObject searchPanel = SceneField<List<GameObject>>(friends, "m_listObjPanel")[FriendListView.TAB_SEARCH_FRIEND];
			SceneButton(searchPanel, "BtnRandomSearch");
			SceneButton(searchPanel, "BtnNameSearch");
			UIInput input = SceneField<UIInput>(friends, "m_uiInputSearchPopup");
			input.gameObject.AddComponent<BoxCollider>();
			input.label = SceneField<UILabel>(friends, "m_uiTextNameSearchPopup");
			GameObject search = SceneField<GameObject>(friends, "m_objSearchPopup");
			input.transform.SetParent(search.transform, false);
			SceneButton(search, "BtnSearchOK");
			SceneButton(search, "BtnSearchCancel");
			FriendTmpView row = SceneField<FriendTmpView>(friends, "m_prefabFriendView");
			foreach (string button in new[] { "m_btnUserStatus", "m_btnResort", "m_btnFollow", "m_btnUnfollow", "m_btnMessage" })
			{
				SceneField<Button>(row, button).gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider;
			}
		});

		// The achievements: its close button, its three tabs (resort, casino, achieved), each a button with its sprites and label
		// over its panel of rows, and the count of those newly achieved in a badge of its own
		Resources.SetUpPrefab("prefabs/View/Common/NativeAchievement", prefab =>
		{
			NativeAchievementView achievements = prefab.GetComponent<NativeAchievementView>();
			SceneButton(prefab, "BtnClose");
			string[] tabs = { "Resort", "Casino", "Achievement" };
			string[] lists = { "m_nativeAchievementListResortPos", "m_nativeAchievementListCasinoPos", "m_nativeAchievementListPos" };
			for (int tab = 0; tab < tabs.Length; tab++)
			{
				GameObject button = SceneButton(prefab, "BtnTab" + tab);
				object sprites = SceneFieldInfo(achievements, "m_tab" + tabs[tab]).GetValue(achievements);
				SetSceneField(sprites, "Icon", button.AddComponent<UI2DSprite>());
				SetSceneField(sprites, "Bg", SceneChild(button, "Bg").gameObject.AddComponent<UISprite>());
				SetSceneField(sprites, "Label", SceneChild(button, "Label").gameObject.AddComponent<UILabel>());
				SetSceneField(achievements, "m_tab" + tabs[tab], sprites);
				SceneField<UIPanel>(achievements, lists[tab]).transform.SetParent(SceneField<GameObject>(achievements, "m_panel" + tabs[tab]).transform, false);
			}
			SceneField<UILabel>(achievements, "m_clearAchievementText").transform.SetParent(SceneChild(prefab, "Badge"), false);
		});

		// The login bonus popup: the camera it takes taps through and its OK button
		Resources.SetUpPrefab("prefabs/View/Resort/LoginBonusGetPopup", prefab =>
		{
			prefab.AddComponent<Camera>();
			SceneButton(prefab, "BtnOK");
		});

		// The avatar list's rows, each a button the list centres on, copies of a row prefab of their own (so the list holds no template to be tapped)
		Resources.RegisterPrefab("CasinoUserScenes/AvatarSelectItemView", typeof(AvatarSelectItemView), row =>
		{
			row.layer = GameObjectLayer.Collider;
			row.AddComponent<BoxCollider>();
			row.AddComponent<Button>().SetBtnName("ObjectAvatarList");
		});
		Resources.SetUpPrefab("prefabs/View/Casino/AvatarSelectView", prefab =>
		{
			Object.DestroyImmediate(SceneField<AvatarSelectItemView>(prefab.GetComponent<AvatarSelectView>(), "m_prefabAvatarSelectItemView").gameObject);
			SetSceneField(prefab.GetComponent<AvatarSelectView>(), "m_prefabAvatarSelectItemView", Resources.Load<AvatarSelectItemView>("CasinoUserScenes/AvatarSelectItemView"));
		});
	}
}
