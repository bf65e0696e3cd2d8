/// <summary>
/// Reaction kinds, as keys of the reaction counts the server sends.
/// </summary>
public class ReactionMaster
{
	public enum id
	{
		FISHING = 1,
		BO_KEIHOU,
		BO_GENBA,
		BO_SYOUGAI,
	}
}
