using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The login data as the game reads it: ServerDataManager.ParseAll and CasinoApp.ParseAllInfo on
/// a server response, then the look-ups the resort and casino screens make. Ids from 9000 keep
/// clear of whatever data a running game holds.
/// </summary>
public class ServerDataTests
{
	static Dictionary<string, object> Dic(params object[] pairs)
	{
		var dic = new Dictionary<string, object>();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			dic[(string)pairs[i]] = pairs[i + 1];
		}
		return dic;
	}

	static List<object> List(params object[] items)
	{
		return new List<object>(items);
	}

	[Fact]
	public void ParseAllGivesTheModelTheScreensRead()
	{
		// The game's own manager when a scene holds one, else one made for the test and dropped after.
		bool made = ServerDataManager.I == null;
		ServerDataManager data = made ? new GameObject("ServerDataManager").AddComponent<ServerDataManager>() : ServerDataManager.I;
		try
		{
			ParseAllAndLookUp(data);
		}
		finally
		{
			if (made) { ServerDataManager.Destroy(); }
		}
	}

	static void ParseAllAndLookUp(ServerDataManager data)
	{
		data.ParseAll(Dic(
			"my", Dic("id", 9001L, "name", "Tester", "level", 12L, "money", 5000L, "chip", 300L, "exChip", 1000L, "rank1", "F3"),
			"planeFerries", List(
				Dic("id", 9101L, "nm", "Jet", "cat", 1L, "sT", 1L, "mId", 11L),
				Dic("id", 9102L, "nm", "Yacht", "cat", 2L, "sT", 2L, "lmt", 1L, "mId", 12L)),
			"userPlaneFerries", List(
				Dic("id", 9201L, "pfId", 9101L, "lv", 2L, "passengers", 30L, "nextMId", 13L),
				Dic("id", 9202L, "pfId", 9102L, "lv", 0L)),
			"buildingPoses", List(Dic("p", 9700L, "op", List(9701L, 9702L))),
			"userBuildings", List(Dic("id", 9801L, "bId", 1L, "pos", 9701L)),
			"casinoRewards", List(Dic("id", 9301L, "game", 21L, "type", 2L, "itemId", 9401L, "reqPlayCount", 10L, "playCount", 4L, "nextOpen", 1L)),
			"presents", List(Dic("id", 9601L, "type", 7L, "amount", 100L), Dic("id", 9602L, "type", 6L, "amount", 50L)),
			"tutorials", List(Dic("id", 9501L))));

		Assert.Equal(12, data.user.level);
		Assert.Equal(300L, data.user.chip);
		Assert.True(data.CanEnterFriendRoom());

		Assert.Equal("Jet", data.GetUserPlaneFerry(9201).planeFerry.name);
		Assert.True(data.GetUserPlaneFerry(9201).isUpgradable);
		// A ferry not yet set up that is a casino reward waits in the reward list.
		Assert.False(data.ExistUserPlaneFerry(9202));
		Assert.True(data.ExistUserPlaneFerryRewardById(9102));

		// The site 9700 occupies 9701 and 9702, so the building at 9701 is found from the site.
		Assert.Equal(9801, data.GetUserBuildingByPos(9700).id);
		Assert.False(data.ExistsUserBuildingPos(9703));

		CasinoReward reward = data.GetNextOpenCasinoReward((OnlineGame.Type)21);
		Assert.Equal(9301, reward.id);
		Assert.Equal(6, reward.remainingPlayCount);

		Assert.Equal(50, data.GetUserPresent(9602).amount);
		Assert.True(data.ExistTutorial(9501));

		data.ParseAll(Dic("delPresentIds", List(9602L), "delUserPlaneFerryIds", List(9202L)));
		Assert.Null(data.GetUserPresent(9602));
		Assert.False(data.ExistUserPlaneFerryRewardById(9102));
	}

	[Fact]
	public void PartitionDecorationAndItemLookUps()
	{
		var scene = new GameObject("Scene");
		scene.SetActive(false);
		CasinoApp app = scene.AddComponent<CasinoApp>();
		app.ParseAllInfo(Dic(
			"partitions", List(
				Dic("id", 2L, "state", (long)Partition.State.Open, "posType", (long)Building.PosType.Beach, "poses", List(201L, 202L), "decoPoses", List(251L, 252L), "busStopIds", List(21L)),
				Dic("id", 3L, "state", (long)Partition.State.Close, "posType", (long)Building.PosType.Sea, "poses", List(301L), "decoPoses", List(351L))),
			"userItems", List(Dic("itemId", 11L, "cnt", 4L)),
			"decorations", List(Dic("id", 31L, "attract", 1.5), Dic("id", 32L, "attract", 2.0)),
			"userDecorations", List(
				Dic("id", 41L, "dId", 31L, "pos", 251L),
				Dic("id", 42L, "dId", 32L, "pos", 252L),
				Dic("id", 43L, "dId", 32L, "pos", 253L))));

		Assert.Equal(Building.PosType.Beach, app.GetPartitionPosType(202));
		Assert.Equal(Building.PosType.Ground, app.GetPartitionPosType(999));
		Assert.True(app.IsClosedBuildingPos(301));
		Assert.False(app.IsClosedBuildingPos(201));
		Assert.True(app.ExistsUserDecorationPosInPartition(351));
		Assert.Contains(201, app.GetBusStop(21).poses);

		Assert.Equal(5.5f, app.totalDecorationAttract);
		app.RemoveUserDecoration(43);
		Assert.Equal(3.5f, app.totalDecorationAttract);

		// A moved decoration is found at its new position only.
		app.ParseUserDecoration(Dic("userDecoration", Dic("id", 42L, "pos", 260L)));
		Assert.Null(app.GetUserDecorationByPos(252));
		Assert.Equal(32, app.GetUserDecorationByPos(260).decorationId);

		Assert.Equal(4, app.GetUserItem(11).count);
		Assert.Throws<KeyNotFoundException>(() => app.GetUserItem(12));
	}
}
