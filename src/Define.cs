/// <summary>
/// Model ids of the story characters.
/// </summary>
public class Define
{
	public enum Charact
	{
		LEADER_BBOTTI_N = 3020101,
		UNCLE_HAG_N = 3030101,
	}
}
