// Stand-in for the scene data of the casino user's screens (skills, VIP, status, presents, friends and chat, level-up, login bonus, achievements): what a saved prefab holds beyond its component type.
using System.Collections;
using UnityEngine;

public static partial class Player
{
	private static void RegisterCasinoUserScenes()
	{
		// The casino's own buttons for the user: the present box's (shown while presents wait) and the avatar list's
		Resources.SetUpPrefab("prefabs/Controllers/OnlineCasino", prefab =>
		{
			OnlineCasinoControllerAbstract casino = prefab.GetComponent<OnlineCasinoControllerAbstract>();
			SceneButton(SceneField<GameObject>(casino, "m_PresentButton"), "BtnNoticePresent");
			SceneButton(SceneField<GameObject>(casino, "m_bottomMenuNormal"), "OpenAvatarList");
			SceneButton(SceneField<GameObject>(casino, "m_bottomMenuNormal"), "OpenFreeChat");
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

		// The VIP room's door in the casino hall, a button the hall makes of it
		Resources.SetUpPrefab("CasinoBgPrefab", prefab => SceneChild(prefab, "door").localPosition = new Vector3(10f, 0f, 20f));

		// The present box: the animation it opens and closes with, its close and accept-all buttons, and each present's accept button
		Resources.SetUpPrefab("prefabs/View/Resort/UserPresentList", prefab =>
		{
			UserPresentListView presents = prefab.GetComponent<UserPresentListView>();
			prefab.AddComponent<Animation>();
			SceneButton(prefab, "BtnClose");
			SceneButton(SceneField<GameObject>(presents, "m_btnPageAccept"), "BtnPageAccept");
			SceneField<Button>(SceneField<UserPresentTmpView>(presents, "m_prefabUserPresentTmpView"), "m_BtnUserPresent").gameObject.AddComponent<BoxCollider>().gameObject.layer = 10;
		});

		// The menu's buttons: the user's own status and the friend list
		Resources.SetUpPrefab("prefabs/View/Common/Menu", prefab =>
		{
			foreach (string name in new[] { "BtnMyStatus", "BtnFriendList" })
			{
				SceneButton(prefab, name);
			}
		});

		// The status popup: the animation it opens and closes with, its close button, the resort and follow buttons' tap areas, and
		// its three tabs, each a button, an image, a label and the detail it loads
		Resources.SetUpPrefab("Prefabs/View/Common/UserStatusPopupView", prefab =>
		{
			prefab.AddComponent<Animation>();
			SceneButton(prefab, "BtnClose");
			UserStatusPopup popup = SceneField<UserStatusPopup>(prefab.GetComponent<UserStatusPopupView>(), "m_UserStatusPopup");
			SceneField<GameObject>(popup, "m_resortButton").AddComponent<BoxCollider>().gameObject.layer = 10;
			SceneField<GameObject>(popup, "m_followButton").AddComponent<BoxCollider>().gameObject.layer = 10;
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
		Resources.RegisterPrefab("Prefabs/View/Common/UserStatusTabIncome", typeof(UserStatusTabIncome));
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
		});

		// The avatar list's rows, each a button the list centres on
		Resources.SetUpPrefab("prefabs/View/Casino/AvatarSelectView", prefab =>
		{
			AvatarSelectItemView row = SceneField<AvatarSelectItemView>(prefab.GetComponent<AvatarSelectView>(), "m_prefabAvatarSelectItemView");
			row.gameObject.layer = 10;
			row.gameObject.AddComponent<BoxCollider>();
			row.gameObject.AddComponent<Button>().SetBtnName("ObjectAvatarList");
		});
	}
}
