/*
 * Tints every Renderer under a target, including inactive ones, bright or grey by an interactable
 * flag. SetInteractable only records the flag; Update recolours when it differs from the last
 * applied value, so repeated calls cost nothing until it changes.
 */
using UnityEngine;

public class InteractableView : MonoBehaviour
{
    public enum InterractableKind
    {
        None = 0
        , Enable
        , Disable
    }

    Color m_interactableOnColor = new Color(1f, 1f, 1f, 1f);

    Color m_interactableOffColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    GameObject m_target;

    InteractableView.InterractableKind m_interactable;

    /// <summary>
    /// None means nothing applied yet, forcing the next Update to recolour; it is reset when the
    /// target is cleared.
    /// </summary>
    InteractableView.InterractableKind m_cachedInteractable;

    public void SetInteractableTarget(GameObject target)
    {
        m_target = target;
        if (target == null)
        {
            ClearCachedInteractable();
        }
    }

    protected virtual void Update()
    {
        if (m_target != null && m_interactable != m_cachedInteractable)
        {
            bool bright = (m_interactable == InteractableView.InterractableKind.Enable);
            foreach (var renderer in m_target.transform.GetComponentsInChildren<Renderer>(true))
            {
                renderer.material.color = bright
                    ? m_interactableOnColor
                    : m_interactableOffColor;
            }
            m_cachedInteractable = m_interactable;
        }
    }

    public virtual void SetInteractable(bool interactable)
    {
        m_interactable = (interactable)
            ? InteractableView.InterractableKind.Enable
            : InteractableView.InterractableKind.Disable;
    }

    private void ClearCachedInteractable()
    {
        m_cachedInteractable = InteractableView.InterractableKind.None;
    }

    public InteractableView.InterractableKind GetInteractableKind()
    {
        return m_interactable;
    }
}
