using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The token exchange screen lists the casino rewards the player can trade chips for, narrowed by
/// how it was opened (its SearchType).
/// </summary>
[Collection("TableScene")]
public class TokenExchangeTests
{
	static Dictionary<string, object> CasinoReward(long id, Reward.Type type, long itemId, bool vip = false, string limitedAssetId = null)
	{
		var reward = new Dictionary<string, object> { { "id", id }, { "type", (long)type }, { "itemId", itemId }, { "vip", vip } };
		if (limitedAssetId != null)
		{
			reward.Add("limited", true);
			reward.Add("assetId", limitedAssetId);
		}
		return reward;
	}

	[Fact]
	public void ListingFollowsTheSearchTypeAndLeavesOutVipRewards()
	{
		// The game's own manager when a scene holds one, else one made for the test and dropped after.
		bool made = Singleton<ServerDataManager>.I == null;
		ServerDataManager data = made ? new GameObject("ServerDataManager").AddComponent<ServerDataManager>() : Singleton<ServerDataManager>.I;
		try
		{
			data.ParseCasinoReward(new Dictionary<string, object> { { "casinoRewards", new List<object> {
				CasinoReward(90001, Reward.Type.Item, 5),
				CasinoReward(90002, Reward.Type.Item, 7, vip: true),
				CasinoReward(90003, Reward.Type.Building, 5),
				CasinoReward(90004, Reward.Type.Item, 8, limitedAssetId: "2"),
				CasinoReward(90005, Reward.Type.Item, 9),
			} } });
			TokenExchangeView view = new GameObject("TokenExchangeView").AddComponent<TokenExchangeView>();

			List<int> Listed(TokenExchangeViewAbstract.SearchType searchType, string requiredItem)
			{
				return view.GetListedRewards(searchType, requiredItem).FindAll(x => x.id > 90000).ConvertAll(x => x.id);
			}

			// The casino floor's exchange never shows VIP rewards; the limited ones come first.
			Assert.Equal(new List<int> { 90004, 90001, 90003, 90005 }, Listed(TokenExchangeViewAbstract.SearchType.All, string.Empty));
			// Opened for required items, only those items are listed: not a building with the same id.
			Assert.Equal(new List<int> { 90001 }, Listed(TokenExchangeViewAbstract.SearchType.Item, "5,7"));
			Assert.Equal(new List<int> { 90004, 90005 }, Listed(TokenExchangeViewAbstract.SearchType.Item, "9,8"));
			Assert.Empty(Listed(TokenExchangeViewAbstract.SearchType.Item, string.Empty));
		}
		finally
		{
			if (made) { Singleton<ServerDataManager>.Destroy(); }
		}
	}
}

/// <summary>
/// On the floor, the token exchange trades chips for a reward: the reward's popup, its OK taking
/// the chips and showing the gift; a reward of more chips than held is refused.
/// </summary>
[Collection("GameStart")]
public class TokenExchangeFloorTests
{
	private readonly GameStartFixture m_game;

	public TokenExchangeFloorTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void RewardTakesItsChipsAndMoreThanHeldIsRefused()
	{
		CasinoEntryTests.IntoCasino(m_game);
		// A press on the token exchange while the reward shown on coming in is up stops its animation (no exception the game would log)
		int logged = m_game.server.requests.FindAll(request => request == "POST /ajax/applicationlog/log").Count;
		Player.Do("tap TokenExchange");
		Assert.Equal(logged, m_game.server.requests.FindAll(request => request == "POST /ajax/applicationlog/log").Count);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		// The new user's avatar reward costs 300 chips, the roulette's quest wants its ten plays (none played yet; beside the limited reward's board; the token exchange's first
		// opening brings its talk first)
		Player.Do("tap TokenExchange");
		Player.Do("wait 1");
		Player.TalkThrough();
		Assert.Matches("\\(TokenExchangeView\\): .*\"\\?\\?\\?\" \"\\?\\?\\?\" \"\\?\\?\\?\" \"Online game type 1\" \"10\" \"Avatar no 2\" \"300\"", Player.Do("look"));
		// A reward's details first: the seaplane's, closed by their close
		Player.Do("tap BtnRewardInfo_403");
		Assert.Contains("PlaneFerryInfoPopup(Clone) (PlaneFerryInfoPopup): \"Seaplane\"", Player.Do("look"));
		Player.Do("tap m_popupObject/BtnClose");
		Assert.DoesNotContain("(PlaneFerryInfoPopup)", Player.Do("look"));
		long chip = ServerDataManager.I.user.chip;
		Player.Do("tap CasinoReward_401");
		Player.Do("wait 1");
		Player.Do("tap BtnOK");
		Player.Do("wait 3");
		Assert.Contains("GiftGetPopup(Clone) (GiftGetPopup): \"Avatar no 2\"", Player.Do("look"));
		Assert.Equal(chip - 300, ServerDataManager.I.user.chip);
		Player.Do("tap GiftGetPopup(Clone)/BtnOK");
		Player.Do("wait 1");

		// A reward of 100,000 chips, more than held: OK asks for chips and sends nothing.
		Player.Do("tap CasinoReward_402");
		Player.Do("wait 1");
		int sent = m_game.server.requests.Count;
		Player.Do("tap BtnOK");
		Assert.Contains("(CommonUIManager): \"Short chip\"", Player.Do("look"));
		Assert.DoesNotContain("POST /ajax/casinoreward/create", m_game.server.requests.Skip(sent));
	}
}
