using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The roulette screen shows the number a result message names and keeps it in the history.
/// </summary>
[Collection("TableScene")]
public class RouletteTests
{
	[Fact]
	public void WinningNumberIsShownWithItsParity()
	{
		var result = TableScene.Create<RouletteNumberResult>();
		var numberText = TableScene.Field<UILabel>(result, "m_NumberText");
		var numberType = TableScene.Field<UI2DSprite>(result, "m_NumberType");

		result.Show(17);
		Assert.Equal("17", numberText.text);
		Assert.True(numberText.gameObject.activeSelf);
		Assert.True(numberType.gameObject.activeSelf);

		// The zeros have no parity: their even/odd mark is hidden, their number shown.
		result.Show(CasinoRouletteView.ZERO_ZERO);
		Assert.Equal("00", numberText.text);
		Assert.True(numberText.gameObject.activeSelf);
		Assert.False(numberType.gameObject.activeSelf);
	}

	[Fact]
	public void HistoryKeepsTheLastResultsNewestFirst()
	{
		var history = TableScene.Create<NGUIGameHistory>("prefabs/casino/GameHistory");
		history.Init(OnlineGameControllerAbstruct.UiType.Normal);
		for (int number = 1; number <= 12; number++)
		{
			history.SetRouletteHistory(number);
		}
		history.SetRouletteHistory(CasinoRouletteView.ZERO_ZERO);

		var pieces = TableScene.Field<List<NGUIGameHistoryPiece>>(history, "m_pieces");
		var texts = pieces.Select(x => TableScene.Field<UILabel>(x, "m_textLabel").text);
		Assert.Equal(new[] { "00", "12", "11", "10", "9", "8", "7", "6", "5", "4" }, texts);
		Assert.Equal("Result_01", pieces[0].name);
	}
}
