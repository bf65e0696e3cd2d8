/// <summary>
/// Tabs of the game screen, valued 0 for Ranking up to 5 for Bingo.
/// </summary>
public enum GameTabType
{
	Ranking,
	Slot,
	BlackJack,
	Baccarat,
	Poker,
	Bingo,
}
