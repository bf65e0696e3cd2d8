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

		// A building's picture, a sprite tapped as a button on the map's layer, with the animator its touch plays
		Resources.RegisterPrefab("Prefabs/BuildingImages/BuildingImageCommon", typeof(BuildingImageView), prefab =>
		{
			prefab.layer = GameObjectLayer.Collider3D;
			prefab.AddComponent<SpriteRenderer>();
			prefab.AddComponent<Animator>();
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
			// Its buttons, named as the touch states' case labels (the upgrade's, which bounces, on
			// its collider)
			SceneField<Transform>(buttons, "m_objBtnUpgrade").gameObject.AddComponent<Animation>();
			foreach (string name in new[] { "OK:Ok", "Cancel", "Info", "Speedup", "Upgrade", "Coin", "Wide", "Change", "Sell", "Put", "Rotate", "Busstop", "Build:Building", "Airplane",
				"CommuCrap", "CommuChip", "CommuPresent", "Noisy", "/BtnCaneUp:CaneUp", "/BtnMove:Move" })
			{
				Transform button = SceneField<Transform>(buttons, "m_objBtn" + name.Substring(name.IndexOf(':') + 1));
				GameObject hit = name == "Upgrade" ? SceneField<BoxCollider>(buttons, "m_objBtnUpgradeCollider").gameObject : button.gameObject;
				hit.transform.SetParent(button, false);
				hit.name = name.StartsWith("/") ? name.Substring(1, name.IndexOf(':') - 1) : "BtnUserBuilding" + name.Split(':')[0];
				hit.layer = GameObjectLayer.Collider;
				hit.AddComponent<Button>();
				if (hit.GetComponent<BoxCollider>() == null)
				{
					hit.AddComponent<BoxCollider>();
				}
				button.gameObject.AddComponent<SpriteRenderer>();
			}
		});

		// The other models of the resort's bundle: the signboards tapped to open a partition, and
		// the volcano with its effect's place
		foreach (string kanban in new[] { "KanbanLockPrefab", "KanbanUnlockedPrefab", "KanbanLock2Prefab", "KanbanUnlocked2Prefab", "KanbanLock3Prefab", "KanbanUnlocked3Prefab", "KanbanUpgradePrefab" })
		{
			Resources.RegisterPrefab(kanban, typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider3D);
		}
		Resources.RegisterPrefab("ResortVolcanoPrefab", typeof(Transform), prefab => SceneChild(prefab, "Effect"));
		// the airport's and the ferry port's models of level 1 (each "01" in its own bundle), tapped on their colliders,
		Resources.RegisterPrefab("01", typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider3D);
		// and the seagull and its egg on the beach, tapped on their colliders
		foreach (string umineko in new[] { "UminekoView", "UminekoEggView" })
		{
			Resources.RegisterPrefab(umineko, typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider3D);
		}

		// A building's pictures, by image id (UserBuildingView.SetImageId): under construction and
		// its kinds (00001, 00004-00006), a category's place holder (000<category><4|6>) and each
		// building of the server stand-in's master at level 1 (<id>01); the collider its taps hit
		foreach (string imageId in new[] { "00001", "00004", "00005", "00006", "00014", "00016", "00024", "00026", "00034", "00036", "00044", "00046", "00054", "00056", "10101", "20101", "30101", "40101" })
		{
			Resources.RegisterPrefab(imageId + "Prefab", typeof(BoxCollider));
		}

		// The coin over a building with income to collect: a button on the map's layer, on the collider it resizes
		Resources.SetUpPrefab("Prefabs/Resort/ResortCoinView", prefab =>
		{
			prefab.layer = GameObjectLayer.Collider;
			prefab.AddComponent<BoxCollider>();
			SetSceneField(prefab.GetComponent<CoinView>(), "m_buttonCoinView", prefab.AddComponent<Button>());
		});

		// The decorations' models (the server stand-in's 1011 and 1021 use the models 1010 and 1020), the
		// collider their taps hit
		foreach (string model in new[] { "1010Prefab", "1020Prefab" })
		{
			Resources.RegisterPrefab(model, typeof(BoxCollider), prefab => prefab.layer = GameObjectLayer.Collider3D);
		}

		// A guest of the resort: its sound and the collider a tap on it hits
		Resources.SetUpPrefab("Prefabs/View/Character/ResortCharaView", prefab =>
		{
			SetSceneField(prefab.AddComponent<SoundHelper>(), "m_soundAudioSource", prefab.AddComponent<AudioSource>());
			prefab.AddComponent<BoxCollider>();
		});

		// The views the resort copies with their own classes; a partition's clock, tapped on the map while it opens
		Resources.RegisterPrefab("Prefabs/View/Resort/UserPartitionView", typeof(UserPartitionView), prefab =>
		{
			GameObject clock = SceneField<Button>(prefab.GetComponent<UserPartitionView>(), "m_clockButton").gameObject;
			clock.layer = GameObjectLayer.Collider3D;
			clock.AddComponent<BoxCollider>();
			clock.SetActive(false);
		});
		Resources.RegisterPrefab("Prefabs/View/Resort/Map/IntersectionIcon", typeof(IntersectionIconView));
		Resources.SetUpPrefab("Prefabs/Resort/ResortStarView", prefab => prefab.AddComponent<Button>());

		// A building view holds its building, and its collect effect a font and an icon for each kind
		Resources.SetUpPrefab("prefabs/View/Resort/UserBuilding", prefab =>
		{
			UserBuildingView building = prefab.GetComponent<UserBuildingView>();
			SetSceneField(building, "m_userBuilding", new UserBuilding());
			SceneCollectEffect(SceneField<UserBuildingCollectEffect>(building, "m_prefabUserBuildingCollectEffect"));
			SceneCursor(building);
		});
		// A decoration moves by the same arrows
		Resources.SetUpPrefab("prefabs/View/Resort/UserDecoration", prefab => SceneCursor(prefab.GetComponent<UserDecorationView>()));
		// The arrow over each free place while a building moves (ResortBgView names its button by the place): the collider its tap hits
		Resources.SetUpPrefab("Prefabs/Resort/BuildingArrow/BuildingArrowPrefab", prefab => prefab.AddComponent<BoxCollider>());

		// The building list's items, one view class a kind
		// (the tiles that only lead on: their base class); the buttons they name, tapped
		foreach (string item in new[] { "BuildingListItemView:BuildingListItem", "ShoppingListItemBus", "ShoppingListItemPlaneFerry", "ShoppingListItemDecoration",
			"BuildingListItemAbstract:MoveToTokenExchange", "BuildingListItemAbstract:StorageListItemEmpty" })
		{
			Resources.RegisterPrefab("Prefabs/BuildingList/" + item.Substring(item.IndexOf(':') + 1), System.Type.GetType(item.Split(':')[0] + ", Casino"), prefab =>
			{
				// (the token exchange's tile is a button of itself)
				if (item.EndsWith("MoveToTokenExchange"))
				{
					SceneButton(prefab, "MoveToTokenExchange");
				}
				foreach (Button button in prefab.GetComponentsInChildren<Button>(true))
				{
					button.gameObject.layer = GameObjectLayer.Collider;
					button.gameObject.AddComponent<BoxCollider>();
				}
			});
		}
		// A building's info popup from the list (a skill building's too): its close and OK in the popup
		foreach (string popup in new[] { "BuildingInfoPopup", "SkillBuildingInfoPopup" })
		{
			Resources.SetUpPrefab("prefabs/View/Common/" + popup, prefab =>
			{
				GameObject window = SceneField<GameObject>(prefab.GetComponent<BuildingInfoPopup>(), "m_popupObject");
				SceneButton(window, "BtnClose");
				SceneButton(window, "BtnOK");
			});
		}

		// The building list slides in by its animation; its tab slider holds the tabs' new-item labels
		Resources.SetUpPrefab("Prefabs/BuildingList/BuildingList", prefab =>
		{
			BuildingListView list = prefab.GetComponent<BuildingListView>();
			prefab.AddComponent<Animation>();
			// Its gold, a way to the gold shop
			SceneButton(prefab, "DiaShop");
			// Its close button shows once it opens
			SceneField<Component>(list, "m_closeBtn").gameObject.SetActive(false);
			BuildingListTabInfo tabInfo = SceneField<TabSlider>(list, "m_objTabSlider").gameObject.AddComponent<BuildingListTabInfo>();
			// and its tabs on its wheel, one a TabInfo (BuildingCategory_7: the hotels), each with the count of its new items
			// on a badge, hidden until the list counts them
			for (int tab = 0; tab <= (int)BuildingListView.TabInfo.Leisure; tab++)
			{
				GameObject button = SceneButton(SceneField<Transform>(SceneField<TabSlider>(list, "m_objTabSlider"), "m_transTabListItems").gameObject, "BuildingCategory_" + tab);
				Transform badge = SceneChild(button, "New");
				tabInfo.newBuildingCountText.Add(SceneChild(badge.gameObject, "Count").gameObject.AddComponent<CasinoUILabel>());
				badge.gameObject.SetActive(false);
			}
			// The filter, sort and order labels sit on their buttons
			foreach (string name in new[] { "Filter", "Sort", "Order" })
			{
				SceneField<CasinoUILabel>(list, "m_" + name + "Label").transform.SetParent(SceneButton(prefab, "Btn" + name).transform, false);
			}
		});

		// The popup of an avatar a building gives: its OK
		Resources.SetUpPrefab("prefabs/View/Resort/AvatarGetPopup", prefab => SceneButton(SceneField<Transform>(prefab.GetComponent<AvatarGetPopup>(), "m_btnOK").gameObject, "BtnYes"));

		// The builder-extension shop's buy and close buttons
		Resources.SetUpPrefab("prefabs/View/Common/BuilderExtensionShop", prefab =>
		{
			SceneButton(prefab, "BtnOK");
			SceneButton(prefab, "BtnClose");
		});

		// The move popup's yes, named by what it confirms (BtnHouseYes: store the building)
		Resources.SetUpPrefab("prefabs/View/Resort/UserBuildingMovePopup", prefab =>
		{
			GameObject yes = SceneField<Button>(prefab.GetComponent<UserBuildingMovePopup>(), "m_button").gameObject;
			yes.layer = GameObjectLayer.Collider;
			yes.AddComponent<BoxCollider>();
		});

		// The level-up popup's OK, on the layer its camera's ray asks, and its blue star's glossy mesh
		Resources.SetUpPrefab("prefabs/View/Resort/LevelupPopup", prefab =>
		{
			LevelupPopup popup = prefab.GetComponent<LevelupPopup>();
			SceneButton(SceneField<GameObject>(popup, "m_popup"), "BtnOK", GameObjectLayer.Levelup);
			SceneField<Transform>(SceneField<BlueStarSpecular>(popup, "m_buleStarSpecular"), "m_objIcon").gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		});

		// The crane over an upgrading building, its mesh given the upgrade's texture
		Resources.RegisterPrefab("Prefabs/Resort/Crane/CranePrefab", typeof(Transform), prefab =>
			SceneChild(SceneChild(SceneChild(prefab, "GameObject").gameObject, "crane").gameObject, "m_crane").gameObject.AddComponent<SkinnedMeshRenderer>());

		// The upgrade popup's rows' places for one to three rows, and its two buttons
		Resources.SetUpPrefab("prefabs/View/Resort/UpgradePopup", prefab =>
		{
			for (int count = 1; count <= 3; count++)
			{
				ScenePoints(prefab.GetComponent<UpgradePopup>(), "m_paramsPos" + count, count);
			}
			// The submit's text on its button, a sprite the tutorial's arrow points at
			GameObject submit = SceneButton(prefab, "BtnSubmit");
			submit.AddComponent<UISprite>();
			SceneField<UILabel>(prefab.GetComponent<UpgradePopup>(), "m_btnSubmitText").transform.SetParent(submit.transform, false);
			SceneButton(prefab, "BtnClose");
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

		// The resort's model: the airport's open and closed halves, and the building places (planes
		// lit while a building is placed) of the server stand-in's two partitions, the second closed
		Resources.RegisterPrefab("ResortBgV2Prefab", typeof(Transform), prefab =>
		{
			GameObject open = SceneChild(SceneChild(prefab, "part_1").gameObject, "open").gameObject;
			for (int pos = 1; pos <= 3; pos++)
			{
				SceneBuildingPlace(open, pos);
			}
			// and the decorations' places (40000 and up: on land)
			SceneBuildingPlace(open, 40001, "deco");
			SceneBuildingPlace(open, 40002, "deco");
			Transform beach = SceneChild(prefab, "part_2");
			SceneChild(SceneChild(beach.gameObject, "closed").gameObject, "rough");
			open = SceneChild(beach.gameObject, "open").gameObject;
			// (10000-19999: the beach's)
			for (int pos = 10001; pos <= 10002; pos++)
			{
				SceneBuildingPlace(open, pos);
			}
			SceneBuildingPlace(open, 40003, "deco");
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

		// The screen's cameras each stand under a root of their own, apart from the map that the manager's 3D
		// camera sees: the NGUI camera with the NGUI views (the resort's children but the manager), the 2D
		// cameras with the views made under them
		Transform nguiRoot = SceneChild(prefab, "UIRoot");
		for (int i = prefab.transform.childCount - 1; i >= 0; i--)
		{
			Transform child = prefab.transform.GetChild(i);
			if (child != nguiRoot && child != manager.transform)
			{
				child.SetParent(nguiRoot, false);
			}
		}
		manager.cam2dUI.transform.SetParent(SceneChild(manager.gameObject, "UI2D"), false);
		Transform root2d = SceneChild(manager.gameObject, "2D");
		manager.cam2d.transform.SetParent(root2d, false);
		manager.trans2d.SetParent(root2d, false);
		// and the level-up popup's camera with the popup made under it
		if (prefab.GetComponent<ResortController>() != null)
		{
			Transform rootLevelup = SceneChild(nguiRoot.gameObject, "2DLevelup");
			SceneField<Camera>(prefab.GetComponent<ResortController>(), "m_cameraLevelup").transform.SetParent(rootLevelup, false);
			SceneField<Transform>(prefab.GetComponent<ResortController>(), "m_trans2dLevelup").SetParent(rootLevelup, false);
		}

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

		// The two ends of the beach where its guests appear
		ScenePoints(manager.resortBgView, "m_bikiniCharaAppearancePoints", 2);

		// Where the ferry comes in, shown while the map is touched: its pier at the ferry port, and the
		// point out at sea it sails in from and back out to, straight in front as the camera looks, so the
		// ferry is on the sea a while (a tap reaches it) and stays mid-screen as a tap's camera follows it
		ScenePoints(manager.resortBgView, "m_ferryPoints", 1);
		SceneField<Transform>(manager.resortBgView, "m_ferryInPoint").localPosition = new Vector3(0f, 0f, -60f);
		SceneField<Transform>(manager.resortBgView, "m_ferryOutsidePoint").localPosition = new Vector3(0f, 0f, -60f);
		// The places a bus stops at (named by their ids, as the road map's stops hold them) where the guests
		// who come out of a building walk to
		foreach (int stop in new[] { 2305, 2505, 2506 })
		{
			SceneChild(SceneField<GameObject>(manager.resortBgView, "m_busstopPosesRoot"), (stop * 10 + 1).ToString()).localPosition = new Vector3(stop % 100 * 10f, 0f, stop / 100 % 10 * -10f);
		}
		// and the ports' bus stops (the ferry port's and the airport's), where the guests a ferry or a plane brings
		// step ashore
		foreach (int port in new[] { ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID, ResortBgView.AIR_PORT_BUSSTOP_MODEL_POS_ID })
		{
			SceneChild(SceneField<GameObject>(manager.resortBgView, "m_busstopPosesRoot"), port.ToString());
		}

		// The bottom menu's buttons, each opening the building list on its tab
		ResortControllerAbstruct resort = prefab.GetComponent<ResortControllerAbstruct>();
		// The collect effect the screen shows over a partition or a plane (the experience an opened area gives)
		SceneCollectEffect(SceneField<UserBuildingCollectEffect>(resort, "m_prefabUserBuildingCollectEffect"));
		// The moved building's shadow is made while it is dragged: the saved prefab holds none
		if (resort is ResortController)
		{
			SetSceneField(resort, "m_buildingShadow", null);
			// A building being moved stands in the map, which the map's camera sees
			SceneField<Transform>(resort, "m_buildingParent").SetParent(manager.transform, false);
			// The route editor stands in its root, shown only while it is open
			GameObject editMapViewRoot = SceneField<GameObject>(resort, "m_editMapViewRoot");
			SceneField<GameObject>(resort, "m_editMapViewWrapper").transform.SetParent(editMapViewRoot.transform, false);
			editMapViewRoot.SetActive(false);
			// The present box's button (shown while presents wait) and the secretary, who opens the achievements
			SceneButton(SceneField<GameObject>(resort, "m_objNoticePresentBtn"), "BtnNoticePresent");
			SceneButton(((ResortController)resort).m_secretary, "BtnSecretary");
			// The buttons the first run's last tutorial takes while the bottom menu is hidden: the build button, which opens
			// the whole building list, and the casino's, the way into the casino
			SceneButton(nguiRoot.gameObject, "BtnBuilding");
			SceneButton(((ResortController)resort).m_casinoButton, "BtnCasino");
		}
		// (the user's own resort's: a friend's has no build menu)
		foreach (string name in resort is ResortController ? new[] { "BtnUserBuildingBuild", "BtnUserBuildingStorage", "BtnUserBuildingAirplane", "BtnUserBuildingBusstop", "BtnUserBuildingFerry", "BtnUserBuildingDeco" } : new string[0])
		{
			SceneButton(SceneField<GameObject>(resort, "m_bottomMenu"), name);
		}
		// A friend's resort's left menu: the old slot and video poker; its talk player is made
		// when the rival's talk plays, the saved prefab holds none
		if (resort is OtherResortController)
		{
			Object.DestroyImmediate(((OtherResortController)resort).m_talkPlayer.gameObject);
			((OtherResortController)resort).m_talkPlayer = null;
			SceneButton(SceneField<Animator>(resort, "m_animatorLeftMenu").gameObject, "BtnMenuLeft1");
			SceneButton(SceneField<Animator>(resort, "m_animatorLeftMenu").gameObject, "BtnMenuLeft2");
			// and its back button, to the user's resort or to the casino, shown by where the visit came from
			SceneButton(SceneField<GameObject>(resort, "m_backResort"), "BtnBackResort");
			SceneButton(SceneField<GameObject>(resort, "m_backCasino"), "BtnBackCasino");
			// Its bar of the friend: follow, stop following, and the friend's status on the bar's own tap area
			GameObject bar = SceneField<FriendStatus>(resort, "m_friendStatus").gameObject;
			SceneButton(bar, "BtnFollow");
			SceneButton(bar, "BtnRemove");
			GameObject status = SceneField<GameObject>(bar.GetComponent<FriendStatus>(), "m_collider");
			status.AddComponent<BoxCollider>();
			status.AddComponent<Button>().SetBtnName("BtnFriendStatus");
		}
	}

	/// <summary>
	/// A collect effect's font, and an icon for each kind.
	/// </summary>
	private static void SceneCollectEffect(UserBuildingCollectEffect collectEffect)
	{
		collectEffect.gameObject.AddComponent<exSpriteFont>();
		List<Transform> icons = new List<Transform>();
		foreach (UserBuildingCollectEffect.EffectType type in System.Enum.GetValues(typeof(UserBuildingCollectEffect.EffectType)))
		{
			icons.Add(SceneChild(collectEffect.gameObject, type.ToString()));
			icons[icons.Count - 1].gameObject.AddComponent<SpriteRenderer>();
		}
		SetSceneField(collectEffect, "m_effectIcons", icons.ToArray());
	}

	/// <summary>
	/// The arrows around a building or decoration being moved, tapped to move it a place on (layer 28).
	/// </summary>
	private static void SceneCursor(BuildingViewAbstract view)
	{
		UserBuildingCursorView cursor = SceneField<UserBuildingCursorView>(view, "m_userBuildingCursorView");
		cursor.gameObject.SetActive(false);
		foreach (string side in new[] { "Left", "Right", "Top", "Bottom" })
		{
			GameObject arrow = SceneField<Transform>(cursor, "m_obj" + side).gameObject;
			arrow.name = "BtnBuildingCursor" + side;
			arrow.layer = GameObjectLayer.ColliderBuilding3D;
			arrow.AddComponent<BoxCollider>();
			arrow.AddComponent<Button>();
		}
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

	/// <summary>
	/// A building place of the resort's model, ten apart along the ground: a plane lit while a
	/// building is placed (a decoration's place a row behind).
	/// </summary>
	private static void SceneBuildingPlace(GameObject partition, int pos, string kind = "building")
	{
		Transform place = SceneChild(partition, kind + "_pos_" + pos);
		place.localPosition = new Vector3(10f * (pos % 100), 0f, kind == "deco" ? 10f : 0f);
		place.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
	}

	private static Transform SceneChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.transform;
	}
}
