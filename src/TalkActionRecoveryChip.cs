/*
 * A talk step that waits on an effect supplied by the caller. Start runs the effect coroutine on
 * the talk player, handing it the parent transform and a callback. IsNext stays false until the
 * effect invokes that callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the effect before the chip recovery, then goes on.
/// </summary>
public class TalkActionRecoveryChip : TalkAction
{
    private Transform m_parent;
    private RecoveryResult m_recoveryResult;
    private Func<Transform, Action, IEnumerator> m_preEffect;
    private bool m_next;

    public TalkActionRecoveryChip(Transform parent, RecoveryResult recoveryResult, Func<Transform, Action, IEnumerator> preEffect)
    {
        m_parent = parent;
        m_recoveryResult = recoveryResult;
        m_preEffect = preEffect;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        // Reset on each Start, so a reused action waits for the new run's callback rather than one
        // from an earlier run.
        m_next = false;
        talkPlayer.StartCoroutine(m_preEffect(m_parent, () => { m_next = true; }));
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
    }
}
