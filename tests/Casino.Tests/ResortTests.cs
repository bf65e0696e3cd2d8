using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The resort of a new user, as the title leads into it: the game started, a user created on the
/// server stand-in as Register creates one, then ControllerName.Home. Afterwards the user is
/// logged out and the screen before is back.
/// </summary>
public class ResortFixture : IDisposable
{
	public readonly GameStartFixture game = new GameStartFixture();
	public readonly ResortController resort;
	private readonly ControllerName m_before;

	public ResortFixture()
	{
		m_before = CasinoApp.I.currentControllerName;
		Dictionary<string, object> created = null;
		Singleton<NetworkManager>.I.Post("/ajax/user/create", new[] { "name", "Tester" }, null, res => created = res);
		game.RunUntil(() => created != null, 300);
		Singleton<CasinoApp>.I.ParseAllInfo(created);
		Singleton<ServerDataManager>.I.ParseAll(created);

		DressResortScene();
		CasinoApp.I.SwitchController(ControllerName.Home);
		game.RunUntil(() => CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready, 1800);
		resort = CasinoApp.I.currentController as ResortController;
	}

	/// <summary>
	/// What the art and the saved prefabs would bring beyond the prefabs' classes: the map's
	/// model, the pictures and icons the views load, and the fields the prefabs fill in.
	/// </summary>
	static void DressResortScene()
	{
		GameObject volcano = new GameObject("ResortVolcanoPrefab");
		Node("Effect", volcano.transform);
		var models = new List<Object> { MapModel(), volcano };
		foreach (string name in new[] { "ResortInTheSeaV2Prefab", "ResortSeaPrefab", "ResortBusstopPrefab", "ResortFerryPortBPrefab", "ResortFerryBusstopPrefab",
			"KanbanLockPrefab", "KanbanUnlockedPrefab", "KanbanLock2Prefab", "KanbanUnlocked2Prefab", "KanbanLock3Prefab", "KanbanUnlocked3Prefab", "KanbanUpgradePrefab" })
		{
			GameObject model = new GameObject(name);
			if (name.StartsWith("Kanban"))
			{
				model.AddComponent<BoxCollider>();
			}
			models.Add(model);
		}
		TableScene.LoadBundle(AssetBundleLabel.ResortModels__BgV2.ToString(), models.ToArray());

		foreach (FishView.FISH_TYPE fish in Enum.GetValues(typeof(FishView.FISH_TYPE)))
		{
			Resources.RegisterPrefab("Prefabs/View/Resort/Fish/Fish_" + (int)fish + "Prefab", typeof(Transform));
		}
		Resources.RegisterPrefab("Prefabs/Resort/Crane/CranePrefab", typeof(Transform));
		Resources.RegisterPrefab("Prefabs/View/Character/DiverCharaView", typeof(DiverCharaView));
		Resources.RegisterPrefab("Prefabs/CharaModels/DiverCharaModel", typeof(CharaModelView));
		Resources.RegisterPrefab("Prefabs/View/Resort/UserPartitionView", typeof(UserPartitionView));
		Resources.RegisterPrefab("Prefabs/View/Resort/Map/BusstopIcon", typeof(BusstopIconView));
		Resources.RegisterPrefab("Prefabs/View/Resort/Map/BuildingIcon3D", typeof(BuildingIcon3DView));
		Resources.RegisterPrefab("Prefabs/View/Resort/Map/BuildingBgIcon3D", typeof(BuildingBgIcon3DView));
		Resources.RegisterPrefab("Prefabs/View/Resort/Map/RoutePartitionView", typeof(RoutePartitionView));
		Resources.RegisterPrefab("Prefabs/View/Resort/Map/IntersectionIcon", typeof(IntersectionIconView));
		// The pictures of a building under construction, completed, and of the cafe, with the
		// collider their taps hit
		foreach (string picture in new[] { "00001Prefab", "00014Prefab", "40101Prefab" })
		{
			Resources.RegisterPrefab(picture, typeof(BoxCollider));
		}
		Resources.RegisterPrefab("Prefabs/BuildingImages/BuildingImageCommon", typeof(BuildingImageView));
		GameObject image = Resources.Load<GameObject>("Prefabs/BuildingImages/BuildingImageCommon");
		image.AddComponent<SpriteRenderer>();
		image.AddComponent<BoxCollider>();
		image.AddComponent<Button>();
		Resources.Load<GameObject>("Prefabs/Resort/ResortStarView").AddComponent<Button>();

		// The manager loads the building view from its path; the ferry port's places, the gulls'
		// walk and a map without divers
		ResortManager manager = Resources.Load<ResortController>("prefabs/Controllers/Home").resortManager;
		TableScene.SetField(manager, "m_prefabUserBuilding", null);
		TableScene.SetField(manager, "m_occurDiverPosMin", new Vector3(60f, 0f, 0f));
		Transform ferryPort = TableScene.Field<GameObject>(manager.resortBgView, "m_ferryPortRoot").transform;
		foreach (string place in new[] { "ferryport_pos_A", "ferryport_pos_B" })
		{
			if (ferryPort.Find(place) == null)
			{
				Node(place, ferryPort);
			}
		}
		TableScene.SetField(manager.resortBgView, "m_uminekoWalkRoot", new[] { Node("walk_1", ferryPort), Node("walk_2", ferryPort) });

		// A serialized field of a serializable class holds an instance; the collect effect's
		// font and one icon for each kind
		UserBuildingView buildingView = Resources.Load<UserBuildingView>("prefabs/View/Resort/UserBuilding");
		TableScene.SetField(buildingView, "m_userBuilding", new UserBuilding());
		UserBuildingCollectEffect collectEffect = TableScene.Field<UserBuildingCollectEffect>(buildingView, "m_prefabUserBuildingCollectEffect");
		collectEffect.gameObject.AddComponent<exSpriteFont>();
		var icons = new List<Transform>();
		foreach (UserBuildingCollectEffect.EffectType type in Enum.GetValues(typeof(UserBuildingCollectEffect.EffectType)))
		{
			Transform icon = Node(type.ToString(), collectEffect.transform);
			icon.gameObject.AddComponent<SpriteRenderer>();
			icons.Add(icon);
		}
		TableScene.SetField(collectEffect, "m_effectIcons", icons.ToArray());

		// The route map's ground is drawn
		ResortMap3DView map = TableScene.Field<ResortMap3DView>(Resources.Load<ResortEditMapView>("Prefabs/View/Resort/ResortEditMapView"), "m_mapView");
		foreach (string ground in new[] { "m_floor", "m_bgWhite", "m_bg", "m_beachObject", "m_seaObject" })
		{
			TableScene.Field<GameObject>(map, ground).AddComponent<MeshRenderer>();
		}
	}

	static Transform Node(string name, Transform parent)
	{
		var node = new GameObject(name).transform;
		node.parent = parent;
		return node;
	}

	/// <summary>
	/// The open ground with three building places, the closed beach with two, and the airport.
	/// </summary>
	static GameObject MapModel()
	{
		Transform bg = new GameObject("ResortBgV2Prefab").transform;
		Transform ground = Node("open", Node("part_1", bg));
		Transform beach = Node("part_2", bg);
		Node("rough", Node("closed", beach));
		Transform beachGround = Node("open", beach);
		for (int pos = 1; pos <= 5; pos++)
		{
			Node("building_pos_" + pos, pos <= 3 ? ground : beachGround);
		}
		Transform airport = Node("airport", bg);
		Node("open", airport);
		Node("closed", airport);
		return bg.gameObject;
	}

	/// <summary>
	/// The user's data as the server sends it on the next refresh.
	/// </summary>
	public Dictionary<string, object> ServerUser()
	{
		Dictionary<string, object> user = null;
		Singleton<NetworkManager>.I.Get("/ajax/user/refresh", null, null, res => user = res);
		game.RunUntil(() => user != null, 300);
		return user;
	}

	/// <summary>
	/// The server's entry of the list with the id, or null.
	/// </summary>
	public Dictionary<string, object> ServerItem(string list, int id)
	{
		foreach (Dictionary<string, object> item in Util.ParseListDictionary(ServerUser(), list) ?? new List<Dictionary<string, object>>())
		{
			if (Util.ParseInt(item, "id") == id)
			{
				return item;
			}
		}
		return null;
	}

	public void Dispose()
	{
		Singleton<HttpAuth>.I.ClearPt();
		Singleton<HttpAuth>.I.CheckUserHash();
		CasinoApp.I.SwitchController(m_before);
		game.RunUntil(() => CasinoApp.I.currentControllerName == m_before, 300);
		game.Dispose();
	}
}

public class ResortTests : IClassFixture<ResortFixture>
{
	// A building of the stand-in's master data that takes no time to build
	private const int CAFE = 401;

	private readonly ResortFixture m_resort;

	public ResortTests(ResortFixture resort)
	{
		m_resort = resort;
	}

	private bool RunUntil(Func<bool> condition)
	{
		return m_resort.game.RunUntil(condition, 300);
	}

	/// <summary>
	/// The first free place of the open ground (the tests may run in any order).
	/// </summary>
	private static int FreePos()
	{
		return CasinoApp.I.GetPartition(1).poses.Find(pos => !Singleton<ServerDataManager>.I.ExistsUserBuildingPos(pos));
	}

	private UserBuilding Create()
	{
		int pos = FreePos();
		m_resort.resort.SendCreateUserBuilding(CAFE, pos);
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos) != null));
		return Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
	}

	[Fact]
	public void BuildingIsCreatedMovedAndSold()
	{
		ResortController resort = m_resort.resort;
		UserBuilding cafe = Create();
		UserBuilding other = Create();
		int from = cafe.pos;
		int to = other.pos;

		resort.SendSellUserBuilding(other.id);
		Assert.True(RunUntil(() => !Singleton<ServerDataManager>.I.ExistsUserBuildingPos(to)));
		Assert.Null(m_resort.ServerItem("userBuildings", other.id));

		// As the move mode hands it over: from where the building stood to where it is put
		resort.beforePos = from;
		resort.afterPos = to;
		resort.SendMoveUserBuilding(cafe.id, to);
		Assert.True(RunUntil(() => cafe.pos == to));
		Assert.Equal(cafe, Singleton<ServerDataManager>.I.GetUserBuildingByPos(to));
		Assert.Equal(to, Util.ParseInt(m_resort.ServerItem("userBuildings", cafe.id), "pos"));
	}

	[Fact]
	public void IncomeOfAnOpenBuildingIsCollected()
	{
		ResortController resort = m_resort.resort;
		UserBuilding cafe = Create();
		resort.SendOpenUserBuilding(cafe.id);
		Assert.True(RunUntil(() => cafe.state == UserBuilding.State.Open));
		long money = Util.ParseLong(Util.ParseDictionary(m_resort.ServerUser(), "my"), "money");

		// An hour later: 120 an hour for each of its 2 guests
		int hourLater = cafe.collectedAt + 3600;
		resort.SendCollectUserBuilding(cafe, hourLater);
		Assert.Equal(money + 240, Singleton<ServerDataManager>.I.user.money);

		// The next sync (at most 20 seconds on) hands it to the server
		int syncs = m_resort.game.server.requests.FindAll(request => request == "POST /ajax/building/sync").Count;
		Assert.True(m_resort.game.RunUntil(() => m_resort.game.server.requests.FindAll(request => request == "POST /ajax/building/sync").Count > syncs, 900));
		Assert.Equal(hourLater, Util.ParseInt(m_resort.ServerItem("userBuildings", cafe.id), "colAt"));
		Assert.Equal(money + 240, Util.ParseLong(Util.ParseDictionary(m_resort.ServerUser(), "my"), "money"));
	}

	[Fact]
	public void PartitionIsOpened()
	{
		ResortController resort = m_resort.resort;
		Partition partition = CasinoApp.I.GetPartition(2);
		Assert.Equal(Partition.State.Openable, partition.state);

		resort.SendCreatePartition(2);
		Assert.True(RunUntil(() => partition.state == Partition.State.Upgrading));
		resort.SendOpenPartition(2);
		Assert.True(RunUntil(() => partition.state == Partition.State.Open));
		Assert.Equal((int)Partition.State.Open, Util.ParseInt(m_resort.ServerItem("partitions", 2), "state"));
	}

	[Fact]
	public void PlaneIsPutAwayAndSetUpAgain()
	{
		ResortController resort = m_resort.resort;
		resort.buildingListView.SendCreatePlaneFerry(1);
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1) != null));
		int id = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1).id;

		bool putAway = false;
		resort.SendPutPlaneFerry(id, () => putAway = true);
		Assert.True(RunUntil(() => putAway));
		Assert.False(Singleton<ServerDataManager>.I.ExistUserPlaneFerry(id));
		Assert.True(Singleton<ServerDataManager>.I.ExistUserPlaneFerryStorage(id));

		resort.buildingListView.SendSetupPlaneFerry(id);
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.ExistUserPlaneFerry(id)));
		Assert.False(Singleton<ServerDataManager>.I.ExistUserPlaneFerryStorage(id));
		Assert.NotNull(m_resort.ServerItem("userPlaneFerries", id));
	}
}
