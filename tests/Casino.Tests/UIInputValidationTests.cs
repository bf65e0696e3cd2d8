/*
 * Checks that Validation keeps plain names, turns an emoji or a square bracket into a star, and
 * leaves empty input empty.
 */
using UnityEngine;
using Xunit;

public class UIInputValidationTests
{
	[Fact]
	public void PlainNameStaysAndEmojiAndBracketsBecomeStars()
	{
		var validation = new GameObject("NameInput").AddComponent<UIInputValidation>();

		Assert.Equal("Casino Taro", validation.Validation("Casino Taro"));
		Assert.Equal("Taro*", validation.Validation("Taro\U0001F600"));
		Assert.Equal("*Taro*", validation.Validation("[Taro]"));
		Assert.Equal("", validation.Validation(""));
		Object.Destroy(validation.gameObject);
	}

	[Fact]
	public void EmojiCutInHalfByTheLengthLimitBecomesAStar()
	{
		var validation = new GameObject("NameInput").AddComponent<UIInputValidation>();

		Assert.Equal("Taro*", validation.Validation("Taro\uD83D"));
		Object.Destroy(validation.gameObject);
	}
}
