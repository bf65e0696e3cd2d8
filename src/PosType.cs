/// <summary>
/// Positions 0 to 2, then MAX = 3; DEFAULT is an alias for TAIL = 1.
/// </summary>
public enum PosType {
  HEAD,
  TAIL,
  BACKGROUND,
  MAX,

  DEFAULT = TAIL,
}
