/*
 * Shows or hides a waiting panel and sets its label either to given text or to the string
 * Util.GetString returns for a key.
 */
using UnityEngine;

public class GameWaiting : MonoBehaviour
{
    [SerializeField]
    private UILabel m_messageLabel;

    public void Show()
    {
        this.gameObject.SetActive(true);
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
}
