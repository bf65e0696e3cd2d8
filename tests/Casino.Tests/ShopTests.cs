using System.Linq;
using Xunit;

/// <summary>
/// The floor's shops list what the server sells: the gold shop its packs, the chip-extension shop
/// its extensions, one of which costs more gold than held and is refused with the gold shortage,
/// another bought; the cashier exchanges the resort's money for chips, as much as its slider is set to.
/// </summary>
[Collection("GameStart")]
public class ShopTests
{
	private readonly GameStartFixture m_game;

	public ShopTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// A new user onto the floor, the reward shown on coming in closed; the cashier's exchange opened where asked.
	/// </summary>
	private void OntoTheFloor(bool cashier = false)
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");
		if (cashier)
		{
			Player.Do("tap m_cashierCollider");
			Player.Do("wait 1");
		}
	}

	[Fact]
	public void ShopsListThePacksAndRefuseWhatTheGoldDoesNotCover()
	{
		OntoTheFloor();

		Player.Do("tap ChipExtensionShop");
		Assert.Contains("(ChipExtensionShopView): \"10\" \"+5,000\" \"50\" \"+30,000\"", Player.Do("look"));
		Player.Do("tap BtnChipExtension_2");
		Assert.Contains("\"Gold shortage move shop\"", Player.Do("look"));

		// Its OK goes to the gold shop.
		Player.Do("tap OK");
		Player.Do("wait 1");
		Assert.Contains("(DiaShopView): \"120\" \"10\" \"600\" \"60\"", Player.Do("look"));

		// Its close closes it; the extension the gold covers is bought: the gold taken, the exchange limit raised by its 5,000
		Player.Do("tap BtnClose");
		Player.Do("wait 1");
		Assert.DoesNotContain("DiaShopView", Player.Do("look"));
		Player.Do("tap ChipExtensionShop");
		Player.Do("tap BtnChipExtension_1");
		Player.Do("tap OK");
		Assert.Contains("\"Chip extension complete 5,000\"", Player.Do("look"));
		Assert.Equal(0, CasinoApp.I.gold);
		Assert.Equal(10000, ServerDataManager.I.user.exchangeChip);
	}

	[Fact]
	public void CashierExchangesMoneyForChipsAndSendsNothingForNone()
	{
		// The slider starts at half the money held (the 2,900 the first run's palm leaves), floored: 1,400 for 14 chips at 100 each.
		OntoTheFloor(true);
		Assert.Contains("ExchangePopupView(Clone) (ExchangePopupView): \"/2,900\" \"1,400\" \"14\"", Player.Do("look"));
		Assert.False(CommonUIManager.I.IsActive());
		long chip = ServerDataManager.I.user.chip;
		Player.Do("tap m_btnExchangeSubmit");
		Player.Do("wait 2");
		Assert.Contains("UserStatus(Clone) (UserStatusView): \"1,500\"", Player.Do("look"));
		Assert.Equal(chip + 14, ServerDataManager.I.user.chip);

		// The slider is back at none: the submit sends nothing.
		int sent = m_game.server.requests.Count;
		Player.Do("tap m_btnExchangeSubmit");
		Assert.DoesNotContain("POST /ajax/user/addchip", m_game.server.requests.Skip(sent));

		// The breakthrough, for the gold held (10): the exchange limit rises by 5,000 for an hour, its countdown shown
		Player.Do("tap ChipExtensionBreakThroughShop");
		Assert.Contains("(ChipExtensionBreakThroughShopPopup): \"Exchange chip popup title text +5,000\" \"10\" \"+5,000\" \"5000\" \"10000\"", Player.Do("look"));
		Player.Do("tap BtnChipExtensionBreakthrough");
		Player.Do("tap OK");
		Assert.Contains("\"Chip extension breakthrough complete +5,000\"", Player.Do("look"));
		Player.Do("tap OK");
		Assert.Equal(0, CasinoApp.I.gold);
		Assert.Equal(10000, ServerDataManager.I.user.exchangeChip);
		Assert.Matches("\\(ExchangePopupView\\): .*\"10,000\" \"(1Unit hour 0Unit second|59Unit minute 5[0-9]Unit second)\"", Player.Do("look"));
	}

	[Fact]
	public void CashierSliderExchangesTheAmountTheUserSets()
	{
		OntoTheFloor(true);
		long chip = ServerDataManager.I.user.chip;

		// Two steps of the plus button over half: 1,500 for 15 chips
		Player.Do("tap BtnExchangePlus");
		Player.Do("tap BtnExchangePlus");
		Assert.Contains("(ExchangePopupView): \"/2,900\" \"1,500\" \"15\"", Player.Do("look"));
		Player.Do("tap m_btnExchangeSubmit");
		Player.Do("wait 2");
		Assert.Equal(chip + 15, ServerDataManager.I.user.chip);

		// The thumb drawn to the track's end takes all the money held, a step of the minus button one chip less
		Player.Do("drag BtnExchangeTsumami BtnExchangePlus");
		Assert.Contains("(ExchangePopupView): \"/1,400\" \"1,400\" \"14\"", Player.Do("look"));
		Player.Do("tap BtnExchangeMinus");
		Assert.Contains("(ExchangePopupView): \"/1,400\" \"1,300\" \"13\"", Player.Do("look"));
		Player.Do("tap m_btnExchangeSubmit");
		Player.Do("wait 2");
		Assert.Equal(chip + 28, ServerDataManager.I.user.chip);
		Assert.Contains("UserStatus(Clone) (UserStatusView): \"100\"", Player.Do("look"));
	}

	[Fact]
	public void CashierKeepsTheSliderLockedWhenTheMoneyLeftBuysNoChip()
	{
		// All the money held exchanged: what is left buys no chip, so the slider stays locked under the short-of-money notice
		OntoTheFloor(true);
		Player.Do("drag BtnExchangeTsumami BtnExchangePlus");
		Player.Do("tap m_btnExchangeSubmit");
		Player.Do("wait 2");
		ExchangePopupView view = UnityEngine.Object.FindObjectOfType<ExchangePopupView>();
		Assert.False(view.m_canMoveTsumamiFlag);
		Assert.True(TableScene.Field<UnityEngine.GameObject>(view, "m_ObjMaxExchangeChipInfo").activeSelf);
		Assert.StartsWith("Short chip caution", TableScene.Field<exSpriteFont>(view, "m_MaxExchangeChipInfoText").text);
	}
}
