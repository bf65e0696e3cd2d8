// Stand-in for the scene data of the resort screens' prefabs: what a saved prefab holds beyond its component type.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortScenes()
	{
		Resources.RegisterPrefab("prefabs/Controllers/Resort", typeof(ResortController), SetUpResort);
		Resources.RegisterPrefab("prefabs/Controllers/Home", typeof(ResortController), SetUpResort);
		Resources.RegisterPrefab("prefabs/Controllers/Other", typeof(OtherResortController), SetUpResort);
		Resources.RegisterPrefab("prefabs/Controllers/OtherResort", typeof(OtherResortController), SetUpResort);

		// The fish the resort's sea is stocked with, one prefab a FishView.FISH_TYPE
		foreach (FishView.FISH_TYPE fish in System.Enum.GetValues(typeof(FishView.FISH_TYPE)))
		{
			Resources.RegisterPrefab("Prefabs/View/Resort/Fish/Fish_" + (int)fish + "Prefab", typeof(Transform));
		}

		// A building's picture, a sprite tapped as a button
		Resources.RegisterPrefab("Prefabs/BuildingImages/BuildingImageCommon", typeof(BuildingImageView), prefab =>
		{
			prefab.AddComponent<SpriteRenderer>();
			prefab.AddComponent<BoxCollider>();
			prefab.AddComponent<Button>();
		});

		// The places of a building's bubble buttons, for one to four buttons
		Resources.SetUpPrefab("prefabs/View/Resort/UserBuildingButtons", prefab =>
		{
			UserBuildingButtonsView buttons = prefab.GetComponent<UserBuildingButtonsView>();
			for (int count = 1; count <= 4; count++)
			{
				ScenePoints(buttons, "m_btn" + count + "Roots", count);
			}
		});

		// The map's planes whose render queues the edit map sets, and its list of the partitions'
		// routes (no data file ships with it: an empty list)
		Resources.RegisterPrefab("Prefabs/View/Resort/ResortEditMapView", typeof(ResortEditMapView), prefab =>
		{
			ResortMap3DView map = SceneField<ResortMap3DView>(prefab.GetComponent<ResortEditMapView>(), "m_mapView");
			SceneRenderers(map, "m_floor", "m_bgWhite", "m_bg", "m_beachObject", "m_seaObject");
			SetSceneField(map, "m_partitionList", new PartitionList("PartitionList.tsv"));
		});

		// (Boot scene objects: the Player registers them again by type when it loads the scene,
		// which keeps the setUp given here.)
		// The road map's relay points the scene holds, under parents named "Row" and the row's number,
		// each named by its id: intersections (1, row, column) on rows 1, 2, 3 and 5, which the map
		// lines up its rows by, and the bus stops (2, row, column) of the tutorial's route
		Resources.RegisterPrefab("BootScene/ResortRelayPointManager", typeof(ResortRelayPointManager), prefab =>
		{
			foreach (int id in new[] { 1105, 1205, 1305, 1505, 1506, 2305, 2505, 2506 })
			{
				int row = id / 100 % 10;
				Transform rowRoot = prefab.transform.Find("Row" + row) ?? SceneChild(prefab, "Row" + row);
				RelayPointNode node = SceneChild(rowRoot.gameObject, id.ToString()).gameObject.AddComponent<RelayPointNode>();
				node.category = id < 2000 ? RelayPointNode.Category.Intersection : RelayPointNode.Category.Busstop;
				node.transform.localPosition = new Vector3(10f * (id % 100), 0f, -10f * row);
			}
		});

		// The web view's frame and the fade behind it, sprites that slide in (the maintenance notice)
		Resources.RegisterPrefab("BootScene/WebViewManager", typeof(WebViewManager), prefab =>
		{
			foreach (GameObject sprite in new[] { SceneField<GameObject>(prefab.GetComponent<WebViewManager>(), "webViewFrame"), SceneChild(prefab, "Fade").gameObject })
			{
				sprite.AddComponent<exSpriteBorder>();
				sprite.AddComponent<Casino.Common.SlideListItemBaseNonCollider>();
			}
		});

		// The resort's model: the airport's open and closed halves, and the building places of the
		// server stand-in's two partitions
		Resources.RegisterPrefab("ResortBgV2Prefab", typeof(Transform), prefab =>
		{
			GameObject open = SceneChild(SceneChild(prefab, "part_1").gameObject, "open").gameObject;
			for (int pos = 1; pos <= 3; pos++)
			{
				SceneChild(open, "building_pos_" + pos);
			}
			open = SceneChild(SceneChild(prefab, "part_2").gameObject, "open").gameObject;
			for (int pos = 4; pos <= 5; pos++)
			{
				SceneChild(open, "building_pos_" + pos);
			}
			Transform airport = SceneChild(prefab, "airport");
			SceneChild(airport.gameObject, "closed");
			SceneChild(airport.gameObject, "open");
		});
	}

	/// <summary>
	/// The resort manager a resort screen's prefab holds.
	/// </summary>
	private static void SetUpResort(GameObject prefab)
	{
		ResortManager manager = prefab.GetComponentInChildren<ResortManager>(true);

		// The animators the animator helpers (the field camera's start animation) drive
		foreach (AnimatorHelper helper in prefab.GetComponentsInChildren<AnimatorHelper>(true))
		{
			helper.gameObject.AddComponent<Animator>();
		}

		// The building and decoration prefabs the manager copies
		SetSceneField(manager, "m_prefabUserBuilding", Resources.Load("prefabs/View/Resort/UserBuilding"));
		SetSceneField(manager, "m_prefabUserDecoration", Resources.Load("prefabs/View/Resort/UserDecoration"));

		// The cloud plane the sky sets its texture on
		SceneField<GameObject>(manager.skyView, "m_cloudObj").AddComponent<MeshRenderer>();

		// The car the car manager copies: its sound and its shadow's mesh
		CarView car = SceneField<CarView>(manager.carManager, "m_prefabCarView");
		SetSceneField(car.gameObject.AddComponent<SoundHelper>(), "m_soundAudioSource", car.gameObject.AddComponent<AudioSource>());
		SceneField<GameObject>(car, "m_shadow").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));

		// The ferry port's two places
		GameObject ferryPortRoot = SceneField<GameObject>(manager.resortBgView, "m_ferryPortRoot");
		SceneChild(ferryPortRoot, "ferryport_pos_A");
		SceneChild(ferryPortRoot, "ferryport_pos_B");

		// No divers: CreateDivers hands each diver's index as its chara id, which CharaModelFileParser
		// can't read below 10, so the game runs only with a diver range that makes none
		SetSceneField(manager, "m_occurDiverPosMin", new Vector3(60f, 0f, 0f));

		// The two ends of the seagull's walk and of the beach the trash is cast on
		ScenePoints(manager.resortBgView, "m_uminekoWalkRoot", 2);
		ScenePoints(manager.resortBgView, "m_trashAppearancePoints", 2);

		// Where the ferry comes in, shown while the map is touched
		ScenePoints(manager.resortBgView, "m_ferryPoints", 1);
	}

	/// <summary>
	/// Fills a Transform array or list field with that many points, children of the owner.
	/// </summary>
	private static void ScenePoints(Component owner, string name, int count)
	{
		Transform[] points = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			points[i] = SceneChild(owner.gameObject, name + i);
		}
		System.Type type = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FieldType;
		SetSceneField(owner, name, type.IsArray ? (object)points : new List<Transform>(points));
	}

	/// <summary>
	/// Gives the owner's GameObject fields of those names the mesh renderer a saved model has.
	/// </summary>
	private static void SceneRenderers(Component owner, params string[] names)
	{
		foreach (string name in names)
		{
			SceneField<GameObject>(owner, name).AddComponent<MeshRenderer>();
		}
	}

	private static Transform SceneChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.transform;
	}
}
