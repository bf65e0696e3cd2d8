/// <summary>
/// Tutorial ids as the server records them.
/// </summary>
public class TutorialServerDataWrapper
{
	public enum TutorialType
	{
		inaugural_league = (int)TutorialId.VipRoom08,
	}
}
