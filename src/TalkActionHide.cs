/// <summary>
/// Hides the speech bubble and the character.
/// </summary>
public class TalkActionHide : TalkAction
{
    public void Start(TalkPlayer talkPlayer)
    {
        talkPlayer.HideFukidashi();
        talkPlayer.HideCharacter();
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return true;
    }

    public void HandleTouchEvent()
    {
    }
}
