/// <summary>
/// Hides the casino quest character's popup once the quest is cleared.
/// </summary>
public class TalkActionShowCasinoQuestCharaClear : TalkAction
{
    public void Start(TalkPlayer talkPlayer)
    {
        talkPlayer.HideCasinoQuestCharaPopup();
        talkPlayer.HideFukidashi();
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
