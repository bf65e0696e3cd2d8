/// <summary>
/// The rival says a line, from the other side.
/// </summary>
public class TalkActionRival : TalkActionFukidashi
{
    public TalkActionRival(int charaId, string text)
        : base(charaId, text, true)
    {
    }
}
