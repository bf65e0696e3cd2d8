/*
 * Checks that LocalDataManager keeps its play history in PlayerPrefs as comma-separated game type
 * numbers, newest first, reads it back and clears it.
 */
using UnityEngine;
using Xunit;

[Collection("TableScene")]
public class LocalDataManagerTests
{
	[Fact]
	public void PlayHistoryIsKeptInPlayerPrefsNewestFirstAndClearedWithThem()
	{
		// Starts with no history, so earlier runs cannot leave entries behind.
		PlayerPrefs.DeleteKey("casinoPlayHistory");
		var manager = new GameObject("LocalDataManager").AddComponent<LocalDataManager>();
		manager.InsertCasinoPlayHistory(OnlineGame.Type.Roulette);
		manager.InsertCasinoPlayHistory(OnlineGame.Type.Blackjack);
		PlayerPrefs.Save();

		manager.Load();

		// Roulette was inserted first, so Blackjack's number leads the list.
		Assert.Equal("" + (int)OnlineGame.Type.Blackjack + "," + (int)OnlineGame.Type.Roulette, PlayerPrefs.GetString("casinoPlayHistory"));
		Assert.Equal(OnlineGame.Type.Blackjack, manager.latestOnlineGameType);
		Assert.Equal(2, manager.casinoPlayHistories.Count);

		manager.Clear();
		Assert.False(PlayerPrefs.HasKey("casinoPlayHistory"));
		Assert.Equal(OnlineGame.Type.None, manager.latestOnlineGameType);
		Object.Destroy(manager.gameObject);
	}
}
