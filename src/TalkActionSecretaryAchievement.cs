/// <summary>
/// The secretary stands in a pose beside the achievement list until the talk is closed.
/// </summary>
public class TalkActionSecretaryAchievement : TalkAction
{
    private int m_charaId;
    private SecretaryCharaView.AnimationKind m_animationKind;

    public TalkActionSecretaryAchievement(int charaId, SecretaryCharaView.AnimationKind animationKind)
    {
        m_charaId = charaId;
        m_animationKind = animationKind;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        talkPlayer.ShowCharacter(m_charaId, m_animationKind);
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return false;
    }

    public void HandleTouchEvent()
    {
    }
}
