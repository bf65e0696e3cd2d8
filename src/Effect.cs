/// <summary>
/// Effect identifiers; ThrowUpChip is the only member, with value 0.
/// </summary>
public enum Effect
{
  ThrowUpChip
}
