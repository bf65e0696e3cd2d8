/// <summary>
/// The secretary says a line in a pose.
/// </summary>
public class TalkActionSecretaryFukidashi : TalkActionFukidashi
{
    private SecretaryCharaView.AnimationKind m_animationKind;

    public TalkActionSecretaryFukidashi(int charaId, SecretaryCharaView.AnimationKind animationKind, string text, bool flip = false)
        : base(charaId, text, flip)
    {
        m_animationKind = animationKind;
    }

    /// <summary>
    /// Starts the base line first, then gives the same character, through the base's m_charaId, the
    /// pose passed at construction.
    /// </summary>
    public override void Start(TalkPlayer talkPlayer)
    {
        base.Start(talkPlayer);
        talkPlayer.SetSecretaryAnimationKind(m_charaId, m_animationKind);
    }
}
