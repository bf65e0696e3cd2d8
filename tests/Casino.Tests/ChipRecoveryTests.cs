using System.Collections.Generic;
using Xunit;

/// <summary>
/// A game that leaves the player without chips asks the server for a recovery; its answer becomes
/// the RecoveryResult the chip recovery screen spins and pays out.
/// </summary>
public class ChipRecoveryTests
{
	[Fact]
	public void AddChipAnswerGivesTheWinTheBoardAndTheGame()
	{
		var result = new RecoveryResult(12, new Dictionary<string, object> {
			{ "recoveried", 0L },
			{ "result", 3000L },
			{ "totalCount", 4L },
			{ "roulette", new List<object> { 500L, 1000L, 3000L, 0L } },
		});

		Assert.Equal(3000, result.winChip);
		Assert.Equal(4, result.totalCount);
		Assert.Equal(12, result.fromGameId);
		// One round: the board the wheel is built from, and where it stops.
		Assert.Equal(new List<int> { 500, 1000, 3000, 0 }, result.RouletteBoards[0]);
		Assert.Equal(new List<int> { 3000 }, result.RouletteResults);

		// No answer: nothing won, nothing to spin.
		var none = new RecoveryResult(12, null);
		Assert.Equal(0, none.winChip);
		Assert.Empty(none.RouletteBoards);
	}
}
