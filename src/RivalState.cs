/// <summary>
/// Rival states; BEFORE, valued -1, is the only state listed.
/// </summary>
public enum RivalState
{
	BEFORE = -1,
}
