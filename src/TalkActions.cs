/*
 * Holds the talk character record and small TalkAction steps that TalkPlayer runs in order.
 * TalkPlayer calls Start when a step begins, polls IsNext each frame and calls End before moving
 * to the next step. The wait step finishes once its time has passed, and the other steps here
 * finish on the first check.
 */
using System;
using UnityEngine;

/// <summary>
/// シナリオのキャラクター設定
/// </summary>
public class TalkChara
{
    /// <summary>
    /// The talk id of the character portrayed on the right; the secretary on the left is 1.
    /// </summary>
    public const int PROTRAIT_RIGHT = 2;

    /// <summary>
    /// Key of the character in TalkPlayer's view map and the id passed to ShowCharacter.
    /// </summary>
    public int id;
    /// <summary>
    /// Model loaded for the character when TalkPlayer.Play builds its view.
    /// </summary>
    public int modelId;

    public TalkChara(int id, int modelId)
    {
        this.id = id;
        this.modelId = modelId;
    }
}

/// <summary>
/// シナリオの待機処理
/// </summary>
public class TalkActionWait : TalkAction
{
    private float m_time;
    /// <summary>
    /// Set in Start, so the wait is measured from when the step begins rather than from
    /// construction.
    /// </summary>
    private float m_endTime;

    public TalkActionWait(float time)
    {
        m_time = time;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        m_endTime = Time.time + m_time;
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        // Uses a strict comparison, so a zero wait ends on a later frame once Time.time has
        // advanced.
        return Time.time > m_endTime;
    }

    public void HandleTouchEvent()
    {
    }
}

/// <summary>
/// シナリオのコールバック処理
/// </summary>
public class TalkActionCallback : TalkAction
{
    System.Action m_callback;

    public TalkActionCallback(System.Action callback)
    {
        m_callback = callback;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        // Invoked directly when the step starts, so the callback must not be null.
        m_callback();
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return true;
    }

    public void HandleTouchEvent()
    {
    }
}

/// <summary>
/// シナリオのキャラクター表示処理
/// </summary>
public class TalkActionShowCharacter : TalkAction
{
    private int m_charaId;

    public TalkActionShowCharacter(int charaId)
    {
        m_charaId = charaId;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        // Shows the character without an animation and without flipping.
        talkPlayer.ShowCharacter(m_charaId, SecretaryCharaView.AnimationKind.None);
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return true;
    }

    public void HandleTouchEvent()
    {
    }
}

/// <summary>
/// シナリオのキャラクター非表示処理
/// </summary>
public class TalkActionHideCharacter : TalkAction
{
    private int m_charaId;

    public TalkActionHideCharacter(int charaId)
    {
        m_charaId = charaId;
    }

    public void Start(TalkPlayer talkPlayer)
    {
        // Hides whichever character is showing, regardless of m_charaId.
        talkPlayer.HideCharacter();
    }

    public void End(TalkPlayer talkPlayer)
    {
    }

    public bool IsNext()
    {
        return true;
    }

    public void HandleTouchEvent()
    {
    }
}
