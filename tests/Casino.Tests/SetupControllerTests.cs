using Xunit;

[Collection("TableScene")]
public class SetupControllerTests
{
	class HalfDonePhase : SetupController.PhaseStateAbstract
	{
		protected override float GetProgress()
		{
			return 0.5f;
		}

		public override float GetProgressMax()
		{
			return 0.2f;
		}
	}

	[Fact]
	public void PhaseShowsItsProgressWithinItsShareOfTheBar()
	{
		var util = Util.Instance;
		if (!Singleton<PostUIView>.HasInstance())
		{
			TableScene.Create<PostUIView>();
		}
		var phase = new HalfDonePhase();
		phase.Init(null, 0.15f);

		Assert.Null(phase.Update(null));
		Assert.Equal(0.175f, Singleton<PostUIView>.I.nowloadingView.GetNowloadingRate(), 4);
	}
}
