/*
 * Sends HttpAuth posts to the started game's server and to a local HttpListener that packs a body
 * as the server does but signs it with a blank signature. The first answer must be read and the
 * second refused with its message. Both tests wait by pumping the game through the shared fixture
 * until one of the callbacks has fired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using CasinoServer;
using Xunit;

/// <summary>
/// The tests that need the started game share one start.
/// </summary>
[CollectionDefinition("GameStart")]
public class GameStartCollection : ICollectionFixture<GameStartFixture>
{
}

[Collection("GameStart")]
public class HttpAuthTests
{
	private readonly GameStartFixture m_game;

	public HttpAuthTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so these start null and each callback fills one
	/// of them.
	/// </summary>
	private Dictionary<string, object> m_answer;
	private string m_failure;

	private void Post(string path)
	{
		Singleton<HttpAuth>.I.Post(path, new[] { "name", "Taro" }, null, res => m_answer = res, (type, message) => m_failure = message, true);
	}

	[Fact]
	public void RequestGoesOutEncryptedAndTheSignedAnswerIsRead()
	{
		Post("/ajax/user/metadata");

		Assert.True(m_game.RunUntil(() => m_answer != null || m_failure != null, 300));
		Assert.Null(m_failure);
		Assert.True(m_answer.ContainsKey("ver"));
	}

	[Fact]
	public void AnswerWithABadSignatureIsRefused()
	{
		int port = GameServer.FreePort();
		using (var listener = new HttpListener())
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			listener.BeginGetContext(result => AnswerUnsigned(listener.EndGetContext(result)), null);
			string server = Environment.GetEnvironmentVariable("CASINO_SERVER");
			// WWW rewrites a request's scheme, host and port from this variable when it is
			// constructed, so it is set only around Post and restored at once.
			Environment.SetEnvironmentVariable("CASINO_SERVER", "http://127.0.0.1:" + port);
			try
			{
				Post("/ajax/user/metadata");
			}
			finally
			{
				Environment.SetEnvironmentVariable("CASINO_SERVER", server);
			}

			Assert.True(m_game.RunUntil(() => m_answer != null || m_failure != null, 300));
		}
		Assert.Null(m_answer);
		Assert.Equal("Signature is invalid.", m_failure);
	}

	/// <summary>
	/// The answer as the server packs it (gzip, then AES with the user's key), signed with a signature of other data.
	/// </summary>
	private static void AnswerUnsigned(HttpListenerContext context)
	{
		var zipped = new MemoryStream();
		using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
		{
			byte[] body = Encoding.UTF8.GetBytes("{\"ver\":1}");
			gzip.Write(body, 0, body.Length);
		}
		byte[] plain = zipped.ToArray();
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encoding.UTF8.GetBytes(Singleton<HttpAuth>.I.encryptionKey());
			aes.IV = Encoding.UTF8.GetBytes((string)typeof(HttpAuth).Assembly.GetType("Cipher").GetField("DEFAULT_IV_128").GetValue(null));
			// The ciphertext goes out as Base64 text, not raw bytes.
			byte[] encrypted = Encoding.UTF8.GetBytes(Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)));
			// A signature of 64 zero bytes, which the client must refuse.
			context.Response.Headers["X-Signature"] = Convert.ToBase64String(new byte[64]);
			context.Response.OutputStream.Write(encrypted, 0, encrypted.Length);
		}
		context.Response.Close();
	}
}
