/// <summary>
/// Grand prix ranking panel: the live ranking panel fed from the grand prix panel state.
/// </summary>
public class CasinoGrandPrixPanelView : RankingPanelViewBase
{
}
