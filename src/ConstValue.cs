/// <summary>
/// Values of the chip extension shop.
/// </summary>
public class ConstValue
{
	public enum BreakThroughType
	{
		EXCHANGE_CHIP_RATE = 1,
		EXCHANGE_CHIP_COUNT,
	}

	public static class SEType
	{
		public const int SE_T_04 = 4;
	}
}
