/// <summary>
/// Model ids of planes and ferries that the code names.
/// </summary>
public class PlaneFerryModel
{
	public enum Model
	{
		ACCESSP1 = 1,
	}
}
