/*
 * Shows a countdown with sprite digits: Show fixes an end time on the real-time clock, and
 * UpdateTime puts the current whole-second count into both digit images whenever it changes.
 */
using UnityEngine;

public class GameWaitingCountDown : MonoBehaviour
{
    [SerializeField]
    private float m_endTime;
    [SerializeField]
    private int m_showTime;

    [SerializeField]
    private UILabel m_messageLabel;

    [SerializeField]
    private UI2DSprite m_uiTimeLeft;
    [SerializeField]
    private UI2DSprite m_uiTimeRight;
    [SerializeField]
    private Sprite[] m_spriteNumbers;

    public void Show(float waitTime)
    {
        m_endTime = Time.realtimeSinceStartup + waitTime;
        m_showTime = 0;
        UpdateTime();
        this.gameObject.SetActive(true);
    }

    private void UpdateTime()
    {
        // Rounds up, so 4.2 s left shows 5; counts outside 0 to 5 are recorded but not drawn, so
        // m_spriteNumbers needs at least six sprites.
        int time = Mathf.CeilToInt(m_endTime - Time.realtimeSinceStartup);

        if (m_showTime == time)
        {
            return;
        }
        m_showTime = time;

        if (m_showTime < 0 || 5 < m_showTime)
        {
            return;
        }
        m_uiTimeLeft.sprite2D = m_spriteNumbers[m_showTime];
        m_uiTimeRight.sprite2D = m_spriteNumbers[m_showTime];
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetMessageKey(string key)
    {
        m_messageLabel.text = Util.GetString(key);
    }

    public void SetMessage(string message)
    {
        m_messageLabel.text = message;
    }

    private void Update()
    {
        // Updating stops once the shown count is 0 or below.
        if (m_showTime <= 0)
        {
            return;
        }
        UpdateTime();
    }
}
