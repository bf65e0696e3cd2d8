/// <summary>
/// Talk character ids for the left and right speaker, as TalkChara and the talk actions take them.
/// </summary>
public static class TalkSide
{
	public const int L = 1;
	public const int R = 2;
}
