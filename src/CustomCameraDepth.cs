/// <summary>
/// Depths of the cameras of the views drawn over the scene; a higher depth draws later.
/// </summary>
public static class CustomCameraDepth
{
    public const float ResortGameInformationViewDepth = 10f;
    public const float CasinoGameInformationViewDepth = 10f;
    public const float CasinoInformationViewDepth = 11f;
    public const float OnlineChatViewDepth = 12f;
    public const float OnlineChatViewEffectDepth = 13f;
    public const float SlotRouletteViewDepth = 14f;
    public const float OnlineGameRankingViewDepth = 20f;
    public const float OnlineGameRankingResultViewDepth = 21f;
    public const float DivisionResultPopupDepth = 22f;
    public const float EventScheduleListViewDepth = 23f;
    public const float UserStatusPopupViewDepth = 24f;
    public const float SimpleExchangePopupDepth = 25f;
    public const float CommonUiDepth = 30f;
    public const float PostUiDepth = 40f;
}
