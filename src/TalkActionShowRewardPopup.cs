/// <summary>
/// Shows a reward in the reward popup and waits until a tap closes it.
/// </summary>
public class TalkActionShowRewardPopup : TalkAction
{
    private Reward m_reward;
    private RewardPopup m_popup;

    public TalkActionShowRewardPopup(Reward reward)
    {
        m_reward = reward;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        Util.GetResourceObject<RewardPopup>(ref m_popup, "Prefabs/View/Common/RewardPopup", talkPlayer.transform.parent);
        m_popup.SetReward(m_reward);
        m_popup.Open();
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return m_popup == null || !m_popup.isOpen;
    }

    public void HandleTouchEvent()
    {
        if (m_popup != null && UnityEngine.Input.GetMouseButtonUp(0))
        {
            m_popup.Close();
        }
    }
}
