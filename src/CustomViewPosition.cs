using UnityEngine;

/// <summary>
/// World positions of the views that have their own camera, far enough apart that no camera sees another view.
/// </summary>
public static class CustomViewPosition
{
    public static readonly Vector3 GameInformationViewPosition = new Vector3(0f, -10000f, 0f);
    public static readonly Vector3 OnlineChatViewPosition = new Vector3(0f, -20000f, 0f);
    public static readonly Vector3 SlotRouletteViewPosition = new Vector3(0f, -30000f, 0f);
    public static readonly Vector3 OnlineGameRankingViewPosition = new Vector3(0f, -40000f, 0f);
    public static readonly Vector3 OnlineGameRankingResultViewPosition = new Vector3(0f, -50000f, 0f);
    public static readonly Vector3 EventScheduleListViewPosition = new Vector3(0f, -60000f, 0f);
    public static readonly Vector3 UserStatusPopupViewPosition = new Vector3(0f, -70000f, 0f);
    public static readonly Vector3 SettingViewPosition = new Vector3(0f, -80000f, 0f);
}
