/// <summary> infoボタントグル表示のUtilクラス </summary>
public class InfoButtonUtil
{
    /// <summary>
    /// A missing decoration falls through to true, while a missing avatar returns false; avatars
    /// need a casino skill, and other reward types return true.
    /// </summary>
    public static bool IsCasinoRewardInfoButtonActive(CasinoReward casinoReward)
    {
        if (casinoReward.type == Reward.Type.Decoration)
        {
            Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(casinoReward.itemId);
            if (decoration != null)
            {
                return IsDecorationInfoButtonActive(decoration);
            }
        }
        else if (casinoReward.type == Reward.Type.Avatar)
        {
            Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(casinoReward.itemId);
            if (avatar == null)
            {
                return false;
            }
            return avatar.hasCasinoSkill;
        }
        return true;
    }

    public static bool IsDecorationInfoButtonActive(Decoration decoration)
    {
        if (decoration != null)
        {
            // Only decorations with a positive attract value show the button.
            return decoration.attract > 0;
        }
        else
        {
            return false;
        }
    }
}
