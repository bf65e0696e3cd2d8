/// <summary>
/// Kinds of reaction count; Medal, valued 1, is the only kind listed.
/// </summary>
public enum ReactionCountKindType
{
	Medal = 1,
}
