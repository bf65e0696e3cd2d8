/*
 * Fits a pulsing highlight sprite over one bet point and keeps fading its alpha up and down. Show
 * records the point and resets the alpha; the next Update that finds a SpriteRenderer moves and
 * scales the object to the cell once and then drops the point, so later frames only animate the
 * alpha.
 */
using UnityEngine;

public class SicBoHighlight : MonoBehaviour
{
    [SerializeField]
    float m_lightingAlpha = 0f;

    [SerializeField]
    float m_lightingAlphaMin = 0.35f;

    [SerializeField]
    float m_lightingAlphaMax = 0.8f;

    [SerializeField]
    float m_lightingAlphaSpeed = 0.12f;

    SpriteRenderer m_spriteRenderer;

    SicBoBetTableController.SicBoBetPoint m_sicBetPoint;

    void Update()
    {
        if (m_spriteRenderer == null)
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (m_spriteRenderer != null)
        {
            if (m_sicBetPoint != null)
            {
                Transform trans = transform;

                Bounds bounds = m_spriteRenderer.sprite.bounds;

                Vector3 local = m_sicBetPoint.WorldToLocal(trans);

                trans.position = m_sicBetPoint.GetPosition();
                // Sprite bounds are scaled to the cell size from WorldToLocal, and local z is
                // zeroed so the sprite sits in its parent's plane.
                trans.localScale = new Vector3(local.x / bounds.size.x, local.y / bounds.size.y, 1f);
                trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0f);

                m_sicBetPoint = null;
            }

            // Alpha moves at the speed per second and bounces between min and max by flipping the
            // speed's sign; starting from 0, the first frame clamps it straight up to the minimum.
            m_lightingAlpha += Time.deltaTime * m_lightingAlphaSpeed;
            
            if (m_lightingAlpha < m_lightingAlphaMin)
            {
                m_lightingAlphaSpeed = Mathf.Abs(m_lightingAlphaSpeed);
                m_lightingAlpha = m_lightingAlphaMin;
            }
            else if (m_lightingAlpha > m_lightingAlphaMax)
            {
                m_lightingAlphaSpeed = -Mathf.Abs(m_lightingAlphaSpeed);
                m_lightingAlpha = m_lightingAlphaMax;
            }

            var colorTemp = m_spriteRenderer.color;
            colorTemp.a = m_lightingAlpha;
            m_spriteRenderer.color = colorTemp;
        }
    }

    public void Show(SicBoBetTableController.SicBoBetPoint sicBetPoint)
    {
        m_lightingAlpha = 0f;
        m_sicBetPoint = sicBetPoint;
    }
}
