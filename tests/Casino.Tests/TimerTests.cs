/*
 * Runs a one-second Timer over frames, then checks that it stops at zero, disables itself and
 * calls its finish callback exactly once.
 */
using UnityEngine;
using Xunit;

[Collection("TableScene")]
public class TimerTests
{
	[Fact]
	public void TimerCountsDownOverFramesThenStopsAndFinishesOnce()
	{
		var timer = new GameObject("Timer").AddComponent<Timer>();
		int finished = 0;

		timer.StartTimer(1f, () => finished++);
		TableScene.Run(0.5f);
		// Half a second into one second leaves about 0.5; the range allows for the frame step
		// size.
		Assert.InRange(timer.CurrentTime, 0.4f, 0.6f);
		Assert.Equal(0, finished);

		TableScene.Run(1f);
		Assert.Equal(0f, timer.CurrentTime);
		Assert.Equal(1, finished);
		Assert.False(timer.enabled);
		Object.Destroy(timer.gameObject);
	}
}
