/// <summary>
/// Grand prix top-30 list, laid out like the live ranking list.
/// </summary>
public class CasinoGrandPrixRankingListView : GameRankingListViewBase
{
}
