/*
 * Swaps a two-phrase table built here into Util's private static phrase field, shows two phrases
 * from seat 2 through OnlineChatView, and checks the text meshes in the scene. The game's own
 * table is saved first and restored in finally, so other tests in the collection keep it.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A player's chat phrase shows as a bubble over their seat in OnlineChatView; the next phrase
/// from the same seat takes the old bubble's place.
/// </summary>
[Collection("TableScene")]
public class OnlineChatTests
{
	[Fact]
	public void ChatPhraseIsShownAndReplacedByTheSeatsNextOne()
	{
		var phrases = new OnlineChatParamList("none");
		phrases.map[1] = new OnlineChatParamList.OnlineChatParam { id = 1, category = "GREETING", fukidashiType = "NORMAL", text = "Hello!" };
		phrases.map[3] = new OnlineChatParamList.OnlineChatParam { id = 3, category = "HAPPY", fukidashiType = "HAPPY", text = "I won!" };
		// Reflection is needed because the field is non-public; if it is renamed or stops being
		// static, GetField returns null and the test throws.
		FieldInfo loaded = typeof(Util).GetField("m_staticOnlineChatParamList", BindingFlags.NonPublic | BindingFlags.Static);
		object gamePhrases = loaded.GetValue(null);
		loaded.SetValue(null, phrases);
		try
		{
			OnlineChatView chatView = TableScene.Create<OnlineChatView>("prefabs/View/Casino/OnlineChatView");

			var replaced = new List<bool>();
			// Only this first call gets the callback; it should record true once, when the second
			// phrase takes this bubble's place.
			chatView.ShowOnlineChat(2, 1, new Vector3(100f, 200f, 0f), OnlineChatView.Pivot.Center, replaced.Add);
			// A tenth of a second of frames lets the bubble build before the scene's text meshes
			// are searched.
			TableScene.Run(0.1f);
			Assert.Contains(Object.FindObjectsOfType<TextMesh>(), x => x.text == "Hello!");

			chatView.ShowOnlineChat(2, 3, new Vector3(100f, 200f, 0f));
			TableScene.Run(0.1f);
			Assert.Equal(new List<bool> { true }, replaced);
			Assert.Contains(Object.FindObjectsOfType<TextMesh>(), x => x.text == "I won!");
			Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), x => x.text == "Hello!");
		}
		finally
		{
			loaded.SetValue(null, gamePhrases);
		}
	}
}
