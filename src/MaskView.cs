/*
 * Fades a dimming sprite between alpha 0 and 0.5 over 0.3 s with iTween, which calls FadeUpdate by
 * name on each step. FadeIn activates the object before tweening. FadeOut tweens back down and,
 * when done, sets the object's active state from m_active. A FadeIn issued during a fade-out
 * therefore keeps the mask shown.
 */
using System.Linq;
using UnityEngine;

public class MaskView : MonoBehaviour
{
	private const float FadeTime = 0.3f;
    private const float AlphaOn  = 0.5f;
    private const float AlphaOff = 0.0f;

    [SerializeField] private UISprite m_sprite;
	
	private bool m_active;

    /// <summary>
    /// Starts transparent and inactive, so the mask stays hidden until FadeIn.
    /// </summary>
    private void Awake()
    {
        m_sprite.alpha = AlphaOff; 
        gameObject.SetActive(false);
    }

    public void FadeIn()
    {
        m_active = true;
        gameObject.SetActive(true);
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
                "from",         AlphaOff,
                "to",           AlphaOn,
                "time",         FadeTime,
                "easetype",     iTween.EaseType.easeOutQuad,
                "onupdate",     "FadeUpdate"
            )
        );
    }

    public void FadeOut()
    {
        m_active = false;
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
                "from",         AlphaOn,
                "to",           AlphaOff,
                "time",         FadeTime,
                "easetype",     iTween.EaseType.easeOutQuad,
                "onupdate",     "FadeUpdate",
                "oncomplete",   "FadeOutComplete"
            )
        );
    }

    private void FadeUpdate(float alpha)
    {
        m_sprite.alpha = alpha;
    }

    private void FadeOutComplete()
    {
        // When animating ended, deactive to lock when not active.
        gameObject.SetActive(m_active);
    }
}
