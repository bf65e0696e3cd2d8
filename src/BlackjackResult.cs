/// <summary>
/// Blackjack hand outcomes; None has the implicit value 0, so it is the default.
/// </summary>
public enum BlackjackResult
{
  None,
  Lose,
  Bust,
  Win,
  Draw,
  Blackjack,
  Surrender,
}
