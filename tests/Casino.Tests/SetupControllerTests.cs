/*
 * Drives a stub setup phase that reports half its work done within a share of 0.2. It checks where
 * that puts the loading bar, and that a download-timeout popup, once dismissed, restarts setup at
 * Phase1State and brings the player back up.
 */
using UnityEngine;
using Xunit;

[Collection("GameStart")]
public class SetupControllerTests
{
	private readonly GameStartFixture m_game;

	public SetupControllerTests(GameStartFixture game)
	{
		m_game = game;
	}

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

		public void FailDownload()
		{
			ShowAssetBundleErrorPopup(NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT);
		}
	}

	[Fact]
	public void PhaseShowsItsProgressWithinItsShareOfTheBar()
	{
		var phase = new HalfDonePhase();
		phase.Init(null, 0.15f);

		Assert.Null(phase.Update(null));
		// Init started the phase at 0.15, and half of its 0.2 share is filled, so 0.15 + 0.5 × 0.2
		// = 0.175.
		Assert.Equal(0.175f, Singleton<PostUIView>.I.nowloadingView.GetNowloadingRate(), 4);
	}

	[Fact]
	public void RetriedDownloadTimeoutStartsTheChainOverFromTheFirstPhase()
	{
		var phase = new HalfDonePhase();
		phase.Init(null, 0.15f);
		phase.FailDownload();
		SetupController.PhaseState next = null;

		// The retry popup acknowledged with the back key
		Assert.True(m_game.RunUntil(() =>
		{
			// Escape is held only while a popup is active and released on the following step, so
			// each dismissal is a fresh key press.
			Input.SetKey(KeyCode.Escape, CommonUIManager.I.IsActive() && !Input.GetKey(KeyCode.Escape));
			next = phase.Update(null);
			return next != null;
		}, 600));
		Assert.Equal("Phase1State", next.GetType().Name);
		Assert.True(m_game.RunUntil(Player.IsUp, 1800));
	}
}
