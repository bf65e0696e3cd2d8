using Xunit;

/// <summary>
/// The floor's shops list what the server sells: the gold shop its packs, the chip-extension shop
/// its extensions, one of which costs more gold than held and is refused with the gold shortage;
/// the cashier opens the exchange of the resort's money for chips.
/// </summary>
[Collection("GameStart")]
public class ShopTests
{
	private readonly GameStartFixture m_game;

	public ShopTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ShopsListThePacksAndRefuseWhatTheGoldDoesNotCover()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		Player.Do("tap ChipExtensionShop");
		Assert.Contains("(ChipExtensionShopView): \"10\" \"+5,000\" \"50\" \"+30,000\"", Player.Do("look"));
		Player.Do("tap BtnChipExtension_2");
		Assert.Contains("\"Gold shortage move shop\"", Player.Do("look"));

		// Its OK goes to the gold shop.
		Player.Do("tap OK");
		Player.Do("wait 1");
		Assert.Contains("(DiaShopView): \"120\" \"10\" \"600\" \"60\"", Player.Do("look"));
	}

	[Fact]
	public void CashierOpensTheExchange()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		Player.Do("tap m_cashierCollider");
		Player.Do("wait 1");
		Assert.Contains("ExchangePopupView(Clone) (ExchangePopupView): \"/3,000\"", Player.Do("look"));
		Assert.False(CommonUIManager.I.IsActive());
	}
}
