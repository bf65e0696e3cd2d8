/// <summary>
/// An enum whose only member is TEST, equal to 0.
/// </summary>
public enum BusModelID
{
	TEST = 0,
}
