/*
 * Holds a world position and an OnlineChatView pivot as a read-only pair, both fixed when the
 * constructor runs.
 */
using UnityEngine;

public class OnlineChatPosition
{
    private Vector3 m_pos;

    private OnlineChatView.Pivot m_pivot;

    public Vector3 pos
    {
        get
        {
            return m_pos;
        }
    }

    public OnlineChatView.Pivot pivot
    {
        get
        {
            return m_pivot;
        }
    }

    public OnlineChatPosition(Vector3 pos, OnlineChatView.Pivot pivot)
    {
        m_pos = pos;
        m_pivot = pivot;
    }
}
