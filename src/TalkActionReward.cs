/*
 * A talk step that holds for a fixed half second. For chip or money rewards it also redraws the
 * status view from the server's current user data when it starts.
 */
using UnityEngine;

/// <summary>
/// Shows a reward of the talk going to the user's status.
/// </summary>
public class TalkActionReward : TalkAction
{
    private const float ShowTime = 0.5f;

    private Reward.Type m_type;
    private long m_amount;
    private int m_itemId;
    private Transform m_parent;
    private UserStatusView m_userStatusView;
    private float m_endTime;

    public TalkActionReward(Reward.Type type, long amount, int itemId, Transform parent, UserStatusView userStatusView)
    {
        m_type = type;
        m_amount = amount;
        m_itemId = itemId;
        m_parent = parent;
        m_userStatusView = userStatusView;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        // IsNext turns true once Time.time passes this value; for example, a start at 10.0 ends
        // the step after 10.5.
        m_endTime = Time.time + ShowTime;
        // Other reward types, or a missing view, skip the refresh, but the half-second wait still
        // applies.
        if (m_userStatusView != null && (m_type == Reward.Type.Chip || m_type == Reward.Type.Money))
        {
            m_userStatusView.SetUser(Singleton<ServerDataManager>.I.user);
        }
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return Time.time > m_endTime;
    }

    public void HandleTouchEvent()
    {
    }
}
