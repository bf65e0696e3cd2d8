/// <summary>
/// Rule ids start at 1; later members count up implicitly, ending at LockNumber = 10.
/// </summary>
public enum DaifugoRule
{
  Kakumei = 1,
  HachiGiri,
  ElevenBack,
  SpadeThree,
  LockSuit,
  MiyakoOchi,
  KinshiAgari,
  JyuSute,
  NanaWatashi,
  LockNumber,
}
