/// <summary>
/// 販売タイプ
/// </summary>
public enum SaleType
{
  /// <summary>
  /// No member is 0, so a default SaleType value matches neither type.
  /// </summary>
  Shop = 1,
  CasinoReward = 2,
}
