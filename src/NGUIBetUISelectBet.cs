/*
 * A single bet chip that stores its amount, shows it with a G, M or K suffix, names its Button
 * after the amount, and switches between selected and unselected looks by moving its widgets above
 * or below a depth given by the caller. Tapping is turned on and off separately through the
 * collider.
 */
using System;
using UnityEngine;

public class NGUIBetUISelectBet : MonoBehaviour
{
    public const string BUTTON_NAME = "SelectBet";
    /// <summary>
    /// Set only through Init; bet exposes it read-only.
    /// </summary>
    [SerializeField]
    private long m_bet;
    [SerializeField]
    private UILabel m_text;
    [SerializeField]
    private UI2DSprite m_background;
    [SerializeField]
    private UI2DSprite m_selectBackground;

    public long bet
    {
        get
        {
            return this.m_bet;
        }
    }

    public void Init(long bet, UIScrollView scrollView)
    {
        this.m_bet = bet;
        Vector3 localPosition = this.m_text.transform.localPosition;
        // Shifts the label's x for the listed amounts; any other amount keeps the prefab's x
        // position.
        switch (bet)
        {
            case 1L:
                localPosition.x = -1f;
                break;
            case 5L:
                localPosition.x = 1.5f;
                break;
            case 10L:
                localPosition.x = 0.3f;
                break;
            case 50L:
                localPosition.x = 1f;
                break;
            case 100L:
            case 500L:
                localPosition.x = 0.5f;
                break;
            case 1000L:
            case 5000L:
                localPosition.x = 1.9f;
                break;
            case 10000L:
            case 50000L:
                localPosition.x = 0.9f;
                break;
            case 100000L:
            case 500000L:
                localPosition.x = 1.9f;
                break;
        }
        this.m_text.transform.localPosition = localPosition;
        // Integer division truncates, so 2500 shows "2K" and 1500000 shows "1M"; amounts below
        // 1000 are shown in full.
        if (1000000000L <= bet)
        {
            this.m_text.text = bet / 1000000000L + "G";
        }
        else if (1000000L <= bet)
        {
            this.m_text.text = bet / 1000000L + "M";
        }
        else if (1000L <= bet)
        {
            this.m_text.text = bet / 1000L + "K";
        }
        else
        {
            this.m_text.text = bet.ToString();
        }
        var button = base.GetComponent<Button>();
        // Gives the button a name such as "SelectBet_100", one per amount.
        button.SetBtnName(System.String.Format("{0}_{1}", BUTTON_NAME, bet));
    }

    public void SetSelectSprite(Sprite selectBackgroundSprite)
    {
        this.m_selectBackground.sprite2D = selectBackgroundSprite;
    }

    /// <summary>
    /// With caller depth d, both backgrounds go to d+1 and the text to d+2, so the text draws on
    /// top and the chip sits above the mask.
    /// </summary>
    public void Select(int depth)
    {
        this.m_background.depth = depth + 1;
        this.m_selectBackground.depth = this.m_background.depth;
        this.m_text.depth = this.m_background.depth + 1;
        this.m_selectBackground.gameObject.SetActive(true);
    }

    /// <summary>
    /// With caller depth d, the text goes to d-1 and the background to d-2, keeping the chip under
    /// the mask; the highlight is hidden.
    /// </summary>
    public void UnSelect(int depth)
    {
        this.m_text.depth = depth - 1;
        this.m_background.depth = this.m_text.depth - 1;
        this.m_selectBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the collider changes; the chip's look stays the same.
    /// </summary>
    public void Active()
    {
        base.collider.enabled = true;
    }

    public void Deactive()
    {
        base.collider.enabled = false;
    }
}
