/// <summary>
/// Priorities run from Low 0 to Higher 3, and None jumps to 999.
/// </summary>
public enum DepthPriority
{
  Low = 0,
  Normal = 1,
  High = 2,
  Higher = 3,
  None = 999,
}
