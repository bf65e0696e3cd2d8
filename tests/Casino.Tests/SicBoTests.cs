using System.Collections.Generic;
using Xunit;

/// <summary>
/// The sic bo screen shows the dice a result message names, and their total, big or small.
/// </summary>
[Collection("TableScene")]
public class SicBoTests
{
	[Fact]
	public void DiceAndTotalAreShown()
	{
		var result = TableScene.Create<SicBoNumberResult>();
		result.Show(new List<int> { 1, 3, 5 });

		Assert.Equal("135", TableScene.Field<UILabel>(result, "m_NumberText").text);
		Assert.Equal("9", TableScene.Field<UILabel>(result, "m_sumText").text);
		Assert.False(TableScene.Field<UnityEngine.GameObject>(result, "m_effectRoot").activeSelf);

		// A triple plays its own effect whatever its total.
		result.Show(new List<int> { 4, 4, 4 });
		Assert.Equal("12", TableScene.Field<UILabel>(result, "m_sumText").text);
		Assert.True(TableScene.Field<UnityEngine.GameObject>(result, "m_effectRoot").activeSelf);
	}

	[Fact]
	public void HistoryShowsTheDiceAndTheirTotal()
	{
		var history = TableScene.Create<NGUIGameHistorySicBo>("Prefabs/Casino/GameHistorySicBo");
		TableScene.SetField(history, "m_piecePrefab", TableScene.Create<NGUIGameHistoryPieceSicBo>());
		history.Init(OnlineGameControllerAbstruct.UiType.Vip);
		history.SetSicBoHistory(new List<int> { 6, 5, 1 });

		var piece = TableScene.Field<List<NGUIGameHistoryPiece>>(history, "m_pieces")[0];
		Assert.Equal("651", TableScene.Field<UILabel>(piece, "m_textLabel").text);
		Assert.Equal("12", TableScene.Field<UILabel>(piece, "m_totalTextLabel").text);
		Assert.True(TableScene.Field<UILabel>(piece, "m_textLabel").gameObject.activeSelf);
	}
}
