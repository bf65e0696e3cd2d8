public class SlotDefine
{
	/// <summary>
	/// Slot machines by their online game id.
	/// </summary>
	public enum GameType
	{
		S21 = 21,
	}
}
