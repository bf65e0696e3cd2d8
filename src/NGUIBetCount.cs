/*
 * Shows an integer bet amount as text on a serialized label.
 */
using UnityEngine;

public class NGUIBetCount : MonoBehaviour
{
    [SerializeField]
    private UILabel m_text;

    private UISprite m_bg;

    public void SetBet(int bet)
    {
        m_text.text = bet.ToString();
    }
}
