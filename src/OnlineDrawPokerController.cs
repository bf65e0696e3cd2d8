/// <summary>
/// オンラインドローポーカーのコントローラ
/// </summary>
public class OnlineDrawPokerController : OnlinePokerControllerAbstruct
{
	private const int BgmTypeMain = 0;
	private const int BgmTypeAllIn = 1;

	protected override string GetCasinoHelpUrl()
	{
		return "/help/drawpoker";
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
