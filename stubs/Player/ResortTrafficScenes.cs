// Stand-in for the scene data of the resort's traffic, offices and a friend's resort: what a saved prefab holds beyond its component type.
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
				Resources.RegisterPrefab("CategoryOffice" + category + level.ToString("D3"), typeof(BoxCollider), prefab => prefab.layer = 10);
			}
		}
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
			Resources.RegisterPrefab(model, typeof(BoxCollider), prefab => prefab.layer = 10);
		}
		// The building list's close button
		Resources.SetUpPrefab("Prefabs/BuildingList/BuildingList", prefab =>
			SceneButton(SceneField<Component>(prefab.GetComponent<BuildingListView>(), "m_closeBtn").gameObject, "BtnClose"));
		// The building list's popup for a bought bus (the path as the list loads it)
		Resources.RegisterPrefab("Prefabs/BuildingList/TrafficShopppingPopup", typeof(TrafficShoppingPopup));
		// The route editor's 2D camera shows its panels, not the map's layer (10) that the relay points' taps hit;
		// its map's route line (a material, blank)
		Resources.SetUpPrefab("Prefabs/View/Resort/ResortEditMapView", prefab =>
		{
			SceneField<Camera>(prefab.GetComponent<ResortEditMapView>(), "m_camera2d").cullingMask = ~(1 << 10);
			SetSceneField(SceneField<ResortMap3DView>(prefab.GetComponent<ResortEditMapView>(), "m_mapView"), "m_routeLineMaterial", new Material(Shader.Find("Standard")));
		});
		// The bus's small model running on the route editor's map (the bus's mini model id)
		Resources.RegisterPrefab("Prefabs/Resort/MiniBus/MiniBus101", typeof(Transform));
		// A category office's popup: its close button in the popup
		Resources.SetUpPrefab("prefabs/View/Resort/CategoryOfficeInfoPopup", prefab =>
			SceneButton(SceneField<GameObject>(prefab.GetComponent<CategoryOfficeInfoPopup>(), "m_popupObject"), "BtnClose"));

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
				// The route editor's root slides in by its animation
				if (prefab.GetComponent<ResortController>() != null)
				{
					SceneField<GameObject>(prefab.GetComponent<ResortController>(), "m_editMapViewRoot").AddComponent<Animation>();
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
