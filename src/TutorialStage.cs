/// <summary>
/// Tutorial stages that the table screens check; the league stage is the league tutorial.
/// </summary>
public enum TutorialStage
{
	LEAGUE = (int)TutorialId.VipRoom08,
}
