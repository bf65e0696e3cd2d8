/// <summary>
/// An enum whose only member is None, equal to 0.
/// </summary>
public enum BuildingEventFlag
{
	None = 0,
}
