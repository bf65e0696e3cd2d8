/// <summary>
/// Room levels of the rankings: a ranking over all rooms has no room level.
/// </summary>
public static class RoomLevel
{
	public const OnlineGame.RoomLevel ALLLEVEL = OnlineGame.RoomLevel.None;
}
