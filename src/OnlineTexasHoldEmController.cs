/// <summary>
/// オンラインテキサスホールデムのコントローラ
/// </summary>
public class OnlineTexasHoldEmController : OnlinePokerControllerAbstruct
{
	private const int BgmTypeMain = 0;
	private const int BgmTypeAllIn = 1;

	private OnlineTexasHoldEmController() : base()
	{
		// The base class defaults to the draw poker backgrounds.
		m_bgAssetBundleLabelDefault = AssetBundleLabel.Sprites__OnlineTexasHoldEmV41__Bg;
		m_bgAssetBundleNameDefault = "BG_texasholdem";
		m_bgAssetBundleLabelFriend = AssetBundleLabel.Sprites__OnlineTexasHoldEmV41__Friend;
		m_bgAssetBundleNameFriend = "BG_texasholdem_friend";
	}

	protected override string GetCasinoHelpUrl()
	{
		return "/help/texasholdem";
	}

	protected override BgmId GetMainBgmId()
	{
		return GetBgmId(BgmTypeMain);
	}

	protected override BgmId GetAllInBgmId()
	{
		return GetBgmId(BgmTypeAllIn);
	}
}
