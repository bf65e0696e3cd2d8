/*
 * Pulses the alpha of a set of sprites, sprite fonts and sprite renderers back and forth every
 * frame while leaving their RGB unchanged. Update moves alpha toward the current end, turns around
 * at that end, and then ChangeColor writes the value to every listed element.
 */
using UnityEngine;

public class SwitchColorView : MonoBehaviour
{
    [SerializeField]
    private exSprite[] m_exSprites;
    [SerializeField]
    private exSpriteFont[] m_exSpriteFonts;
    [SerializeField]
    private SpriteRenderer[] m_sprites;

    [SerializeField]
    private float m_switchSpeed;
    [SerializeField]   
    private float m_alpha = 0f;
    /// <summary>
    /// True while fading out and false while fading in; it starts false, so the first frames fade
    /// in.
    /// </summary>
    private bool m_switchFlag;
    
    [SerializeField]
    private float m_minAlpha = 0f;
    [SerializeField]
    private float m_maxAlpha = 1.0f;

    void Update()
    {
        // Skips work while this object or its parent has zero x scale, or while it is inactive, so
        // the alpha holds its value until the object is shown again.
        if (transform.localScale.x == 0 || transform.parent.localScale.x == 0 || !this.gameObject.activeInHierarchy)
        {
            return;
        }
        
        if (m_switchFlag)
        {
            // Speed is in alpha units per second: at 2 with limits 0 and 1, each fade takes half a
            // second.
            m_alpha -= m_switchSpeed * Time.deltaTime;
            
            if (m_alpha <= m_minAlpha)
            {
                m_alpha = m_minAlpha;
                m_switchFlag = false;
            }
            
            // Also clamps to 0 and 1, so a limit set outside that range still turns around at the
            // valid bound.
            if (m_alpha <= 0)
            {
                m_alpha = 0f;
                m_switchFlag = false;
            }
        }
        else
        {
            m_alpha += m_switchSpeed * Time.deltaTime;
            
            if (m_alpha >= m_maxAlpha)
            {
                m_alpha = m_maxAlpha;
                m_switchFlag = true;
            }
            
            if (m_alpha >= 1.0f)
            {
                m_alpha = 1.0f;
                m_switchFlag = true;
            }
        }
        
        ChangeColor(m_alpha);
    }

    private void ChangeColor(float alpha)
    {
        foreach (exSprite exSprite in m_exSprites)
        {
            exSprite.color = new Color(exSprite.color.r, exSprite.color.g, exSprite.color.b, alpha);
        }
        foreach (exSpriteFont exSpriteFont in m_exSpriteFonts)
        {
            // Both gradient ends of the font get the same alpha.
            exSpriteFont.topColor = new Color(exSpriteFont.topColor.r, exSpriteFont.topColor.g, exSpriteFont.topColor.b, alpha);
            exSpriteFont.botColor = new Color(exSpriteFont.botColor.r, exSpriteFont.botColor.g, exSpriteFont.botColor.b, alpha);
        }
        foreach (SpriteRenderer sprite in m_sprites)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }
    }
}
