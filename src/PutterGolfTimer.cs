/*
 * Extends Timer to show the remaining time, rounded up, on every update. It raises a limit image
 * once per run, when the shown value first drops to 3 or below. Stop also plays the Close trigger
 * and clears the limit state for the next run.
 */
using UnityEngine;

public class PutterGolfTimer : Timer
{
  [SerializeField]
  private UI2DSprite m_limitImage;
  [SerializeField]
  private UILabel m_timeLabel;
  private bool m_isStartLimit;

  protected override void OnUpdate()
  {
    base.OnUpdate();
    int num = Mathf.CeilToInt(m_currentTime);
    this.m_timeLabel.text = num.ToString();
    // For example, 3.2 seconds shows 4 and is skipped; 2.9 shows 3 and triggers the limit, which
    // the flag keeps from retriggering.
    if (this.m_isStartLimit || num > 3)
      return;
    this.TriggerLimit();
    this.m_isStartLimit = true;
  }

  public override void Stop()
  {
    base.Stop();
    this.ResetTrigger();
  }

  public void TriggerOpen()
  {
    Animator component = this.GetComponent<Animator>();
    // Clearing the opposite trigger keeps a pending Close from firing after this Open.
    component.ResetTrigger("Close");
    component.SetTrigger("Open");
  }

  public void TriggerClose()
  {
    Animator component = this.GetComponent<Animator>();
    component.ResetTrigger("Open");
    component.SetTrigger("Close");
  }

  public void TriggerLimit()
  {
    this.m_limitImage.gameObject.SetActive(true);
  }

  public void ResetTriggerLimit()
  {
    this.m_limitImage.gameObject.SetActive(false);
  }

  private void ResetTrigger()
  {
    this.TriggerClose();
    this.ResetTriggerLimit();
    // Clearing the flag lets the next run raise the limit image again.
    this.m_isStartLimit = false;
  }
}
