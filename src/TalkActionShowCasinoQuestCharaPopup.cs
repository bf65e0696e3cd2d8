/// <summary>
/// Shows the casino quest character's popup and waits until it is closed.
/// </summary>
public class TalkActionShowCasinoQuestCharaPopup : TalkAction
{
    private UserCasinoQuestChara m_userCasinoQuestChara;
    private TalkPlayer m_talkPlayer;

    public TalkActionShowCasinoQuestCharaPopup(UserCasinoQuestChara userCasinoQuestChara)
    {
        m_userCasinoQuestChara = userCasinoQuestChara;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        // Kept because IsNext takes no argument and must reach the player's popup to see whether
        // it is still shown, so IsNext is only valid after Start.
        m_talkPlayer = talkPlayer;
        talkPlayer.ShowCasinoQuestCharaPopup(m_userCasinoQuestChara);
    }

    public void End(TalkPlayer talkPlayer)
    {
        // End hides the popup in every case, not only when the player closed it.
        talkPlayer.HideCasinoQuestCharaPopup();
    }

    public bool IsNext()
    {
        return !m_talkPlayer.casinoQuestCharaPopup.isShow;
    }

    public void HandleTouchEvent()
    {
    }
}
