/// <summary>
/// A character shows and says a line in the speech bubble; a touch finishes the typing, the next touch goes on.
/// </summary>
public class TalkActionFukidashi : TalkAction
{
    protected int m_charaId;
    protected string m_text;
    protected bool m_flip;
    protected bool m_next;
    protected TalkPlayer m_talkPlayer;

    public TalkActionFukidashi(int charaId, string text, bool flip = false)
    {
        m_charaId = charaId;
        m_text = text;
        m_flip = flip;
    }

    public virtual void Start(TalkPlayer talkPlayer)
    {
        m_next = false;
        m_talkPlayer = talkPlayer;
        talkPlayer.ShowCharacterAndText(m_charaId, m_text, m_flip);
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return m_next;
    }

    public void HandleTouchEvent()
    {
        // A touch before the line is shown (its character still loading) goes to nothing; the screens hand the
        // talk on each frame, the touch is the finger's release
        if (m_talkPlayer == null || !UnityEngine.Input.GetMouseButtonUp(0))
        {
            return;
        }
        if (!m_talkPlayer.IsFinishTyping())
        {
            m_talkPlayer.SkipText();
            return;
        }
        m_next = true;
    }
}
