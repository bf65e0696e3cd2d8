/*
 * Controls a peelable card whose orientations each have their own animator from m_TrumpSettings.
 * Instead of playing freely, the single "Play" state is set to an explicit normalized time.
 * ShowTrump activates only the animators for one direction.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// トランプめくり.
/// </summary>
public class BaccaratTrumpMekuri : RealTrump
{
    /// <summary>
    /// Fixed card size that OnSwipe uses to turn swipe distance into animation progress.
    /// </summary>
    private readonly Vector3 m_BoundsSize = new Vector3(394.6f, 553.1f, 0);

    public Vector3 BoundsSize
    {
        get
        {
            return m_BoundsSize;
        }
    }

    private void Start()
    {
        SetAnimatorSpeed(0);
    }

    /// <summary>
    /// 与えられた方向のトランプを表示する
    /// </summary>
    public void ShowTrump(RealTrump.Direction direction)
    {
        foreach (var t in m_TrumpSettings.Where(x => x.direction == direction))
        {
            t.animator.gameObject.SetActive(true);
        }
        foreach (var t in m_TrumpSettings.Where(x => x.direction != direction))
        {
            t.animator.gameObject.SetActive(false);
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the first setting matching the direction, or null, in which case PlayAnimation does
    /// nothing.
    /// </summary>
    public Animator GetAnimator(RealTrump.Direction direction)
    {
        var trumpSetting = m_TrumpSettings.Find(x => x.direction == direction);
        return trumpSetting != null ? trumpSetting.animator : null;
    }

    public void PlayAnimation(RealTrump.Direction direction, float frame)
    {
        PlayAnimation(GetAnimator(direction), frame);
    }

    private void PlayAnimation(Animator animator, float frame)
    {
        if (animator != null)
        {
            // Jumps layer 0 to a normalized time, 0 being unpeeled and 1 fully peeled.
            animator.Play("Play", 0, frame);
        }
    }

    public void ResetAnimation()
    {
        foreach (var trumpSetting in m_TrumpSettings)
        {
            PlayAnimation(trumpSetting.animator, 0);
        }
    }
}
