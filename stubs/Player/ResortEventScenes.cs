// Stand-in for the scene data of the resort's speed-ups, volcano and rewards: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortEventScenes()
	{
		// The resort's collect speed-up button, on its discount's control
		foreach (string resort in new[] { "prefabs/Controllers/Resort", "prefabs/Controllers/Home" })
		{
			Resources.SetUpPrefab(resort, prefab => SceneButton(SceneField<CollectSpeedupBtnCtrl>(prefab.GetComponent<ResortController>(), "m_collectSpeedup").gameObject, "CollectSpeedup"));
		}

		// The collect speed-up by the time picked: its steps, OK and close on its popup, with its labels
		Resources.SetUpPrefab("prefabs/View/Resort/CollectSpeedupCustomPopup", prefab =>
		{
			CollectSpeedupCustomPopup popup = prefab.GetComponent<CollectSpeedupCustomPopup>();
			GameObject window = SceneField<GameObject>(popup, "m_popup");
			foreach (string name in new[] { "BtnMinus", "BtnPlus", "BtnOK", "BtnClose" })
			{
				SceneButton(window, name);
			}
			foreach (string label in new[] { "m_textTime", "m_textMoney", "m_textDia" })
			{
				SceneField<UILabel>(popup, label).transform.SetParent(window.transform, false);
			}
		});

		// The volcano's model, tapped on the map's layer, and the coin effect its eruption shows, with its icons
		Resources.SetUpPrefab("ResortVolcanoPrefab", prefab =>
		{
			prefab.layer = GameObjectLayer.Collider3D;
			prefab.AddComponent<BoxCollider>();
		});
		// The coin effect the eruption and a visitor's coin show: a font and an icon for each kind
		Resources.SetUpPrefab("Prefabs/View/Resort/UserBuildingCollectEffect", prefab => SceneCollectEffect(prefab.GetComponent<UserBuildingCollectEffect>()));

		// The total-guest reward's popup, whose opening scales the whole of it (the resort makes it at a zero scale): its
		// OK on its frame, and its reward's accept
		Resources.SetUpPrefab("prefabs/View/Resort/PersonAchievementPopup", prefab =>
		{
			PersonAchievementPopup popup = prefab.GetComponent<PersonAchievementPopup>();
			Object.DestroyImmediate(SceneField<GameObject>(popup, "m_popupObject"));
			SetSceneField(popup, "m_popupObject", prefab);
			SceneButton(SceneField<GameObject>(popup, "m_frame"), "BtnOK");
			SceneButton(SceneField<GameObject>(popup, "m_rewardPopup"), "BtnAccept");
		});

		// The casino floor's jump flags: their manager on the floor's NGUI root (the floor's, as the boot scene holds none:
		// Prefabs.cs names it a prefab's), and the flag's model with its collider (the button the manager names) and its
		// cloth's mesh
		Resources.SetUpPrefab("prefabs/Controllers/OnlineCasino", prefab =>
		{
			Transform root = SceneChild(SceneField<Transform>(prefab.GetComponent<OnlineCasinoControllerAbstract>(), "m_trans2dNGUI").gameObject, "JumpFlagManager");
			JumpFlagManager flags = root.gameObject.AddComponent<JumpFlagManager>();
			SetSceneField(flags, "m_SceneType", JumpFlagManager.eSceneType.Casino);
			SetSceneField(flags, "m_ButtonAnimClip", new AnimationClip[0]);
		});
		Resources.RegisterPrefab("FlagUICommon", typeof(Transform), prefab =>
		{
			GameObject flag = SceneChild(prefab, "Flag").gameObject;
			flag.layer = GameObjectLayer.Collider;
			flag.AddComponent<BoxCollider>();
			SceneChild(flag, "Cloth").gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		});

		// The collect speed-up by hours: its three hours' buttons (the colliders it turns on and off) and its close
		Resources.SetUpPrefab("prefabs/View/Resort/CollectSpeedupPopup", prefab =>
		{
			CollectSpeedupPopup popup = prefab.GetComponent<CollectSpeedupPopup>();
			System.Collections.Generic.List<BoxCollider> colliders = new System.Collections.Generic.List<BoxCollider>();
			foreach (int hour in new[] { 1, 3, 6 })
			{
				GameObject button = SceneField<GameObject>(popup, "m_hour" + hour);
				button.name = "BtnHour_" + hour;
				button.layer = GameObjectLayer.Collider;
				button.AddComponent<Button>();
				colliders.Add(button.AddComponent<BoxCollider>());
				button.transform.SetParent(popup.m_selectPopup.transform, false);
			}
			SetSceneField(popup, "m_colliderButtons", colliders);
			GameObject close = SceneField<GameObject>(popup, "m_close");
			close.name = "BtnClose";
			close.layer = GameObjectLayer.Collider;
			close.AddComponent<Button>();
			colliders.Add(close.AddComponent<BoxCollider>());
			close.transform.SetParent(popup.m_selectPopup.transform, false);
		});
	}
}
