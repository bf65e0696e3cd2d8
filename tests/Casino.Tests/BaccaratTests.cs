using Xunit;

/// <summary>
/// The baccarat screen deals the cards a result message names face down, then turns them.
/// </summary>
[Collection("TableScene")]
public class BaccaratTests
{
	[Fact]
	public void DealtCardIsTurnedToItsFace()
	{
		TableScene.Create<BaccaratTrump>("Prefabs/Casino/BaccaratTrump");
		var trump = Trump.ParseTrumps("hD")[0];

		var trumpView = BaccaratTrump.CreateTrump(trump, AssetBundleLabel.Textures__BakaraTrump__Other.ToString());
		trumpView.SetSide(TrumpViewBase.Side.Back);
		Assert.Same(trump, trumpView.Trump);
		Assert.Equal(TrumpViewBase.Side.Back, trumpView.CurrentSide);

		trumpView.TurnTrump(TrumpViewBase.Side.Front, true);
		Assert.Equal(TrumpViewBase.Side.Front, trumpView.CurrentSide);
		Assert.Equal(0, trumpView.Trump.BaccaratNumber);
	}
}
