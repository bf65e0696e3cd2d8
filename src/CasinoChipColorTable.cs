/// <summary>
/// Chip colours of the casino; ResortController names ChipColor in a using alias only.
/// </summary>
public class CasinoChipColorTable
{
	public enum ChipColor
	{
	}
}
