/// <summary>
/// Indexes of the visitor kind flags in an avatar's "types" list.
/// </summary>
public enum VisitorType
{
	RESORT,
	BEACH,
	CASINO,
	DEALER,
	DIVER,
	ZAWA,
}
