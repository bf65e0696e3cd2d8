/*
 * Two methods for animation events and other callers: one restarts a named clip from time 0 at
 * normal speed, the other forwards a method name to a target object by SendMessage. Empty strings
 * are ignored.
 */
using UnityEngine;

/// <summary>
/// アニメーションの再生
/// </summary>
public class PlayAnimation : MonoBehaviour
{
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_targetObject;

    /// <summary>
    /// 指定のアニメーションを再生
    /// </summary>
    /// <param name="animation">アニメーションの名前</param>
    public void NextPlayAnimation(string animation)
    {
        if (animation.Length == 0)
        {
            return;
        }

        //次のアニメーションを再生
        m_animation[animation].time = 0;
        // Resetting time and speed makes the clip play forward from its start, even if it was
        // partway through.
        m_animation[animation].speed = 1;
        m_animation.Play(animation);
    }

    /// <summary>
    /// アニメーションイベント
    /// 指定のメッセージをコールする
    /// </summary>
    /// <param name="message">呼び出すメソッド名</param>
    public void CallSendMessage(string message)
    {
        if (message.Length == 0)
        {
            return;
        }

        // With no target set, messages are dropped.
        if (m_targetObject == null)
        {
            return;
        }

        //メッセージ送信
        m_targetObject.SendMessage(message);
    }
}
