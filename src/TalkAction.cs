/// <summary>
/// Talk step contract: Start, End, an IsNext check, and touch handling.
/// </summary>
public interface TalkAction
{
  void Start(TalkPlayer talkPlayer);
  void End(TalkPlayer talkPlayer);
  bool IsNext();
  void HandleTouchEvent();
}
