/*
 * Checks for every speed kind that the move and wait scales multiply to the normal move scale and
 * that timeScale undoes moveTimeScale, then restores the shared static speed kind.
 */
using System;
using Xunit;

public class GameTimeTests
{
	[Fact]
	public void EverySpeedKindMovesAndWaitsToTheNormalTotal()
	{
		GameTime.SpeedKind before = GameTime.speedKind;
		try
		{
			foreach (GameTime.SpeedKind kind in Enum.GetValues(typeof(GameTime.SpeedKind)))
			{
				GameTime.speedKind = kind;
				Assert.Equal(GameTime.MOVE_TIME_SCALE_NORMAL, GameTime.moveTimeScale * GameTime.waitTimeScale, 4);
				Assert.Equal(1f, GameTime.timeScale * GameTime.moveTimeScale, 4);
			}
			GameTime.speedKind = GameTime.SpeedKind.High;
			Assert.Equal(0.1f, GameTime.timeScale, 4);
		}
		finally
		{
			GameTime.speedKind = before;
		}
	}
}
