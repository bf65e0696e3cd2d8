/*
 * Plays a talk with no characters made of callbacks, a 0.3 s wait and a hide. It checks that the
 * actions run in order, that the wait holds back later ones, and that the close callback fires
 * when the talk ends.
 */
using System.Collections.Generic;
using Xunit;

[Collection("TableScene")]
public class TalkPlayerTests
{
	[Fact]
	public void TalkRunsItsActionsInOrderThenCloses()
	{
		var player = TableScene.Create<TalkPlayer>();
		player.Init();
		var steps = new List<string>();
		bool closed = false;

		Assert.True(player.Play(new TalkChara[0], new TalkAction[]
		{
			new TalkActionCallback(() => steps.Add("first")),
			new TalkActionWait(0.3f),
			new TalkActionCallback(() => steps.Add("second")),
			new TalkActionHide(),
			new TalkActionCallback(() => steps.Add("third")),
		}, false, false, () => closed = true));
		TableScene.Run(0.1f);
		// After 0.1 s the 0.3 s wait has not passed, so only the first callback has run.
		Assert.Equal(new[] { "first" }, steps);
		Assert.True(player.isPlaying);

		TableScene.Run(1.5f);
		Assert.Equal(new[] { "first", "second", "third" }, steps);
		Assert.True(closed);
		Assert.False(player.isPlaying);
	}
}
