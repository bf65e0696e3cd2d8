/// <summary>
/// Japanese is 0 and therefore the default; English is 1.
/// </summary>
public enum Language
{
  Japanese,
  English,
}
