// Stand-in for the scene data of the casino floor's league statues and result, dropped chips, chip-limit breakthrough, restore, avatar list order and limited token rewards: what a saved prefab holds beyond its component type.
using System.Reflection;
using UnityEngine;

public static partial class Player
{
	private static void RegisterFloorScenes()
	{
		// The hall: the league's top three as statues (each model's place under its numbered pedestal, beside the machines),
		// and the points chips are dropped on, the first a step from where the player starts
		Resources.SetUpPrefab("CasinoBgPrefab", prefab =>
		{
			GameObject statues = SceneChild(prefab, "TopRankCharaRoot").gameObject;
			for (int rank = 1; rank <= 3; rank++)
			{
				SceneChild(SceneChild(statues, rank.ToString()).gameObject, "Chara").parent.localPosition = new Vector3(4f * rank, 0f, 10f);
			}
			SceneChild(SceneChild(prefab, "DropChips").gameObject, "DropPoint1").localPosition = new Vector3(1f, 0f, 1f);
		});
		// The player's walk moves the player (its character controller is on it), and a dropped chip is a trigger the player walks into
		Resources.SetUpPrefab("Prefabs/View/Character/CasinoPlayerView", prefab =>
		{
			CasinoPlayerView player = prefab.GetComponent<CasinoPlayerView>();
			Object.DestroyImmediate(SceneField<CharacterController>(player, "m_characterController").gameObject);
			SetSceneField(player, "m_characterController", prefab.AddComponent<CharacterController>());
		});
		Resources.SetUpPrefab("Prefabs/View/Casino/DropChipView", prefab => prefab.AddComponent<BoxCollider>().isTrigger = true);

		// The league's term result: its OK and Skip buttons, and the chips', the result line's and the place's frames (each
		// slid in or shown as a whole)
		Resources.SetUpPrefab("Prefabs/View/Casino/LeagueRankingResultPopup", prefab =>
		{
			LeagueRankingResultPopup result = prefab.GetComponent<LeagueRankingResultPopup>();
			foreach (string framed in new[] { "m_rewardChipLabel", "m_resultBgSprite", "m_rankingLabel" })
			{
				SceneField<Component>(result, framed).transform.SetParent(SceneChild(prefab, framed + "Frame"), false);
			}
			foreach (string name in new[] { "m_okButton", "m_skipButton" })
			{
				GameObject button = SceneField<GameObject>(result, name);
				button.name = name == "m_okButton" ? "OK" : "Skip";
				button.layer = GameObjectLayer.Collider;
				button.AddComponent<BoxCollider>();
				button.AddComponent<Button>();
			}
		});

		// The cashier's breakthrough button, and the breakthrough popup's buttons
		foreach (string exchangePath in new[] { "prefabs/View/Casino/ExchangePopupView", "prefabs/View/Casino/VipExchangePopupView" })
		{
			Resources.SetUpPrefab(exchangePath, prefab =>
			{
				GameObject breakThrough = (GameObject)typeof(ExchangePopupViewAbstract).GetField("m_breakThroughButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(prefab.GetComponent<ExchangePopupViewAbstract>());
				breakThrough.name = "ChipExtensionBreakThroughShop";
				breakThrough.AddComponent<Button>();
			});
		}
		Resources.SetUpPrefab("prefabs/View/Common/ChipExtensionBreakThroughPopup", prefab =>
		{
			SceneButton(prefab, "BtnChipExtensionBreakthrough");
			SceneButton(prefab, "BtnClose");
		});

		// The count of new token rewards on the token exchange's button, in its badge (which the token exchange hides with it where there is none)
		foreach (string controllerPath in new[] { "prefabs/Controllers/OnlineCasino", "prefabs/Controllers/OnlineVipRoom" })
		{
			Resources.SetUpPrefab(controllerPath, prefab =>
			{
				OnlineCasinoControllerAbstract casino = prefab.GetComponent<OnlineCasinoControllerAbstract>();
				SceneField<UILabel>(casino, "m_NewTokenExchangeCountText").transform.SetParent(SceneField<GameObject>(casino, "m_ObjNewTokenExchangeCountText").transform, false);
			});
		}

		// The token exchange's restore: the floor's button to it, the view's restore and close buttons, and each entry's button
		Resources.SetUpPrefab("prefabs/Controllers/OnlineCasino", prefab =>
		{
			OnlineCasinoControllerAbstract casino = prefab.GetComponent<OnlineCasinoControllerAbstract>();
			GameObject restore = SceneField<GameObject>(casino, "m_objRestoreButton");
			restore.transform.SetParent(SceneField<Transform>(casino, "m_trans2dNGUI"), false);
			restore.name = "Restore";
			restore.layer = GameObjectLayer.Collider;
			restore.AddComponent<BoxCollider>();
			restore.AddComponent<Button>();
		});
		Resources.RegisterPrefab("Prefabs/View/Casino/Restore/RestoreView", typeof(RestoreView), prefab =>
		{
			GameObject restore = SceneField<GameObject>(prefab.GetComponent<RestoreView>(), "m_restoreButton");
			restore.name = "BtnRestore";
			restore.layer = GameObjectLayer.Collider;
			restore.AddComponent<BoxCollider>();
			restore.AddComponent<Button>();
			SceneButton(prefab, "BtnClose");
		});
		Resources.SetUpPrefab("Prefabs/View/Casino/Restore/RestoreViewListItem", prefab => SceneButton(prefab, "RestoreItem"));

		// The avatar list's sort controls, hidden until it shows them after the first choice: the sort and order buttons, each with its label
		Resources.SetUpPrefab("prefabs/View/Casino/AvatarSelectView", prefab =>
		{
			AvatarSelectView select = prefab.GetComponent<AvatarSelectView>();
			GameObject sort = SceneField<GameObject>(select, "m_SortParent");
			sort.SetActive(false);
			SceneField<CasinoUILabel>(select, "m_SortLabel").transform.SetParent(SceneButton(sort, "AvatarListSort").transform, false);
			SceneField<CasinoUILabel>(select, "m_OrderLabel").transform.SetParent(SceneButton(sort, "AvatarListOrder").transform, false);
		});

		// The token exchange's board of limited rewards, with its own reward (a TokenExchangeItemLimited whose button takes taps)
		Resources.RegisterPrefab("CasinoScenes/TokenExchangeItemLimited", typeof(TokenExchangeItemLimited), prefab =>
			SceneField<Button>(prefab.GetComponent<TokenExchangeItem>(), "m_button").gameObject.AddComponent<BoxCollider>().gameObject.layer = GameObjectLayer.Collider);
		Resources.SetUpPrefab("prefabs/View/Casino/TokenExchangeView", prefab =>
			SetSceneField(SceneField<TokenExchangeBgLimited>(prefab.GetComponent<TokenExchangeView>(), "m_prefabTokenExchangeBgLimited"), "m_prefabTokenExchangeItem", Resources.Load("CasinoScenes/TokenExchangeItemLimited", typeof(GameObject))));
	}
}
