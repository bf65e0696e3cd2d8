// Stand-in for the scene data of the resort's traffic, offices and a friend's resort: what a saved prefab holds beyond its component type.
using System;
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortTrafficScenes()
	{
		// The category offices' models, by category and level (CategoryOfficeView.loadCategoryOffice),
		// on the map's layer that their taps hit
		for (int category = 1; category < Building.CATEGORY_NUM; category++)
		{
			for (int level = 0; level <= 10; level++)
			{
				Resources.RegisterPrefab("CategoryOffice" + category + level.ToString("D3"), typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider);
			}
		}
		// The screw an opened building's office effect throws, its sprite coloured by the category
		Resources.SetUpPrefab("Prefabs/View/Resort/CategoryOfficeView", prefab =>
		{
			GameObject screw = SceneField<DropItemEffect>(prefab.GetComponent<CategoryOfficeView>(), "m_dropScrewEffect").gameObject;
			SetSceneField(screw.AddComponent<ScrewView>(), "m_spriteRenderer", screw.AddComponent<SpriteRenderer>());
		});
		// The resort's model: the category offices' places, one a category, apart along the ground
		Resources.SetUpPrefab("ResortBgV2Prefab", prefab =>
		{
			GameObject offices = SceneChild(prefab, "f_building_pos_group").gameObject;
			for (int category = 1; category < Building.CATEGORY_NUM; category++)
			{
				SceneChild(offices, "f_building_pos_" + category).localPosition = new Vector3(10f * category, 0f, 20f);
			}
		});
		// A plane's, ferry's or bus's item in the building list: the required level's label in the
		// block the tutorial's lock hides
		foreach (string item in new[] { "ShoppingListItemPlaneFerry", "ShoppingListItemBus" })
		{
			Resources.SetUpPrefab("Prefabs/BuildingList/" + item, prefab =>
				SceneField<CasinoUILabel>(prefab.GetComponent<BuildingListItemAbstract>(), "m_textRequiredUserLevel").transform.SetParent(SceneChild(prefab, "Required"), false));
		}
		// A plane and a ferry: their engine's sound; their models (by model id, TrafficModels__),
		// tapped on the map
		foreach (string traffic in new[] { "Prefabs/Resort/AirPlane", "Prefabs/Resort/Ferry" })
		{
			Resources.SetUpPrefab(traffic, prefab => SetSceneField(prefab.AddComponent<SoundHelper>(), "m_soundAudioSource", prefab.AddComponent<AudioSource>()));
		}
		foreach (string model in new[] { "10Prefab", "20Prefab" })
		{
			Resources.RegisterPrefab(model, typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider);
		}
		// The ports' models of the levels a plane or ferry raises them to (its id: "02" the ferry's, "03" the seaplane's, each in
		// its port's bundle), tapped on their colliders
		foreach (string level in new[] { "02", "03" })
		{
			Resources.RegisterPrefab(level, typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider3D);
		}
		// The building list's close button
		Resources.SetUpPrefab("Prefabs/BuildingList/BuildingList", prefab =>
			SceneButton(SceneField<Component>(prefab.GetComponent<BuildingListView>(), "m_closeBtn").gameObject, "BtnClose"));
		// The building list's popup for a bought bus (the path as the list loads it)
		Resources.RegisterPrefab("Prefabs/BuildingList/TrafficShopppingPopup", typeof(TrafficShoppingPopup));
		// The route editor's 2D camera in its UI root with its close, decide and reset buttons (the route states' "BtnEditMapNext"
		// and "BtnEditMapBack"), and its strip of the buses with routes, the bus before and the next (the strip's icons the grid
		// lays out are the children it centres on), apart from the map whose relay points' taps the 3D camera takes; its map's
		// route line (a material, blank)
		Resources.SetUpPrefab("Prefabs/View/Resort/ResortEditMapView", prefab =>
		{
			Transform ui = SceneChild(prefab, "UI");
			SceneField<Camera>(prefab.GetComponent<ResortEditMapView>(), "m_camera2d").transform.SetParent(ui, false);
			Transform strip = SceneField<GameObject>(prefab.GetComponent<ResortEditMapView>(), "m_selectBusContent").transform;
			strip.SetParent(ui, false);
			UICenterOnChild buses = SceneField<UICenterOnChild>(prefab.GetComponent<ResortEditMapView>(), "m_selectBusCenterOnChild");
			buses.transform.SetParent(strip, false);
			SetSceneField(prefab.GetComponent<ResortEditMapView>(), "m_selectBusGrid", buses.gameObject.AddComponent<UIGrid>());
			foreach (string[] button in new[] { new[] { "m_closedButton", "BtnClose" }, new[] { "m_decideButton", "BtnEditMapNext" }, new[] { "m_resetButton", "BtnEditMapBack" },
				new[] { "m_nextBusButton", "BtnSelectBusNext" }, new[] { "m_beforeBusButton", "BtnSelectBusBack" } })
			{
				Button uiButton = SceneField<Button>(prefab.GetComponent<ResortEditMapView>(), button[0]);
				uiButton.transform.SetParent(button[1].StartsWith("BtnSelectBus") ? strip : ui, false);
				uiButton.gameObject.layer = GameObjectLayer.Collider;
				uiButton.gameObject.AddComponent<BoxCollider>();
				uiButton.SetBtnName(button[1]);
			}
			SetSceneField(SceneField<ResortMap3DView>(prefab.GetComponent<ResortEditMapView>(), "m_mapView"), "m_routeLineMaterial", new Material(Shader.Find("Standard")));
		});
		// The road map's links as the game's tutorial route runs them (ResortController.MovingStates.cs: 1506, 2506, 1505,
		// 2505, 2305, 1305; the map's arrow 1506, 2506, 1505): column 5 down from 1105 through 1205, 1305 and
		// its stops 2305 and 2505 to 1505, then right through 2506 to 1506; each stop beside its intersection
		Resources.SetUpPrefab("BootScene/ResortRelayPointManager", prefab =>
		{
			var nodes = new System.Collections.Generic.Dictionary<int, RelayPointNode>();
			foreach (RelayPointNode node in prefab.GetComponentsInChildren<RelayPointNode>(true))
			{
				nodes[node.nodeId] = node;
			}
			nodes[2305].transform.localPosition = new Vector3(50f, 0f, -34f);
			nodes[2505].transform.localPosition = new Vector3(50f, 0f, -46f);
			nodes[2506].transform.localPosition = new Vector3(56f, 0f, -50f);
			// each stop the bus stop of its own id, with one place a bus stops at (a child named by the place's id)
			foreach (int stop in new[] { 2305, 2505, 2506 })
			{
				nodes[stop].busstopIds.Add(stop);
				SceneChild(nodes[stop].gameObject, (stop * 10 + 1).ToString());
			}
			int[] column = { 1105, 1205, 1305, 2305, 2505, 1505 };
			for (int i = 1; i < column.Length; i++)
			{
				nodes[column[i - 1]].bottom = nodes[column[i]];
				nodes[column[i]].top = nodes[column[i - 1]];
			}
			int[] row = { 1505, 2506, 1506 };
			for (int i = 1; i < row.Length; i++)
			{
				nodes[row[i - 1]].right = nodes[row[i]];
				nodes[row[i]].left = nodes[row[i - 1]];
			}
		});
		// The bus's model (model id 1011, TrafficModels__1010) running the resort's roads: its animator and the collider its taps hit
		Resources.RegisterPrefab("1010Prefab", typeof(Animator), prefab =>
		{
			prefab.AddComponent<BoxCollider>();
			prefab.layer = GameObjectLayer.Collider;
		});
		// The marker a relay point added to the route plays (blank art)
		Resources.RegisterPrefab("Prefabs/Effect/Marker2", typeof(Animation));
		// The bus's small model running on the route editor's map (the bus's mini model id)
		Resources.RegisterPrefab("Prefabs/Resort/MiniBus/MiniBus101", typeof(Transform));
		// The port's view: the list buttons of the airport's and the ferry port's traffic (each port's touch state takes its own),
		// and the traffic list's close, the animation it opens and closes with (over the whole list) and its rows' upgrade
		// button, which a held plane's or ferry's row shows
		Resources.SetUpPrefab("prefabs/View/Resort/PlaneFerryPortView", prefab =>
		{
			SceneButton(prefab, "BtnTrafficListPlane");
			SceneButton(prefab, "BtnTrafficListFerry");
		});
		Resources.SetUpPrefab("prefabs/View/Resort/TrafficPopupView", prefab =>
		{
			SceneButton(prefab, "BtnTrafficPopupClose");
			SetSceneField(prefab.GetComponent<TrafficPopupView>(), "m_popupAnimation", prefab.AddComponent<Animation>());
			foreach (string row in new[] { "m_prefabTrafficPopupViewListItemFerry", "m_prefabTrafficPopupViewListItemPlane" })
			{
				GameObject upgrade = SceneField<Button>(SceneField<TrafficPopupViewListItemFerry>(prefab.GetComponent<TrafficPopupView>(), row), "m_upgradeButton").gameObject;
				upgrade.layer = GameObjectLayer.Collider;
				upgrade.AddComponent<BoxCollider>();
				upgrade.SetActive(false);
			}
		});
		// A category office's popup, a plane's or ferry's and a bus's: their close button in the popup
		foreach (Type popup in new[] { typeof(CategoryOfficeInfoPopup), typeof(PlaneFerryInfoPopup), typeof(BusInfoPopup) })
		{
			Resources.SetUpPrefab("prefabs/View/Resort/" + popup.Name, prefab =>
				SceneButton(SceneField<GameObject>(prefab.GetComponent(popup), "m_popupObject"), "BtnClose"));
		}

		// The field camera looks down on the map, between its two tilts, within the limits of its
		// moves, so its focus on a place meets the ground; a friend's resort holds the two places its owner stands between
		foreach (string resort in new[] { "prefabs/Controllers/Resort", "prefabs/Controllers/Home", "prefabs/Controllers/Other", "prefabs/Controllers/OtherResort" })
		{
			Resources.SetUpPrefab(resort, prefab =>
			{
				ResortFieldCamera fieldCamera = prefab.GetComponentInChildren<ResortFieldCamera>(true);
				SetSceneField(fieldCamera, "m_moveRotateMinX", 30f);
				SetSceneField(fieldCamera, "m_moveRotateMaxX", 60f);
				SetSceneField(fieldCamera, "m_moveLimitMinX", -100f);
				SetSceneField(fieldCamera, "m_moveLimitMaxX", 100f);
				SetSceneField(fieldCamera, "m_moveLimitMinZ", -100f);
				SetSceneField(fieldCamera, "m_moveLimitMaxZ", 0f);
				fieldCamera.camera3d.transform.localEulerAngles = new Vector3(45f, 0f, 0f);
				// The airport's places the planes park and take off at
				ScenePoints(prefab.GetComponentInChildren<ResortAirplaneCtrl>(true), "m_AirportLocator", 5);
				// The route editor's root slides in by its animation; the bottom menu's route button opens it on the buses with
				// routes, its badge the count of areas no route passes
				if (prefab.GetComponent<ResortController>() != null)
				{
					SceneField<GameObject>(prefab.GetComponent<ResortController>(), "m_editMapViewRoot").AddComponent<Animation>();
					GameObject route = SceneButton(SceneField<GameObject>(prefab.GetComponent<ResortController>(), "m_bottomMenu"), "BtnBusRoute");
					SceneField<GameObject>(prefab.GetComponent<ResortController>(), "m_objNewBusRouteCount").transform.SetParent(route.transform, false);
				}
				if (resort.Contains("Other"))
				{
					ScenePoints(prefab.GetComponentInChildren<ResortManager>(true).resortBgView, "m_otherCharaAppearancePoints", 2);
				}
			});
		}
		// A guest (and the friend standing in the resort): its sound and the collider its taps hit
		Resources.SetUpPrefab("Prefabs/View/Character/ResortCharaView", prefab =>
		{
			SetSceneField(prefab.AddComponent<SoundHelper>(), "m_soundAudioSource", prefab.AddComponent<AudioSource>());
			prefab.AddComponent<BoxCollider>();
		});
	}
}
