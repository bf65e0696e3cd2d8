/*
 * Checks that when the fake server answers a post with an error code, only the failure callback
 * runs, and it gets that code as its message.
 */
using System.Collections.Generic;
using Xunit;

[Collection("GameStart")]
public class NetworkManagerTests
{
	private readonly GameStartFixture m_game;

	public NetworkManagerTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ErrorInTheAnswerGoesToTheFailedCallbackOnly()
	{
		m_game.server.AnswerError("/ajax/user/updatename", "NAME_NOT_ALLOWED");
		bool succeeded = false;
		string error = null;

		Singleton<NetworkManager>.I.Post("/ajax/user/updatename", new[] { "name", "Taro" }, null,
			(Dictionary<string, object> res) => succeeded = true,
			(message, res) => error = message,
			NetworkManager.RequestOptions.NO_ERROR_POPUP);

		// RunUntil returns false if the failure callback never runs within the bound of 300, which
		// fails the test.
		Assert.True(m_game.RunUntil(() => error != null, 300));
		Assert.Equal("NAME_NOT_ALLOWED", error);
		Assert.False(succeeded);
	}
}
