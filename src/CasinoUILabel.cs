/// <summary>
/// The game's NGUI label.
/// </summary>
public class CasinoUILabel : UILabel
{
}
