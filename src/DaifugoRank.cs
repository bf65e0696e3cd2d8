public enum DaifugoRank
{
  /// <summary>
  /// Values are signed around Heimin = 0, so a positive value is above commoner and a negative one
  /// below.
  /// </summary>
  Daifugo = 2,  // 大富豪
  Fugo = 1,     // 富豪
  Heimin = 0,   // 平民
  Hinmin = -1,  // 貧民
  Daihinmin = -2, // 大貧民
}
