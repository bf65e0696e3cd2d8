/*
 * Base for user status tabs: subclasses fill themselves from a response through UpdateParams, and
 * Show activates the tab, clears the panel clip offset and moves the panel to m_panelOffset.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UserStatusTabBase : MonoBehaviour
{
    [SerializeField] private UIPanel m_panel;

    public abstract void UpdateParams(Dictionary<string, object> response, int userId);

    [SerializeField] private Vector2 m_panelOffset = new Vector2(0f, 152f);

    protected virtual void Update ()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        m_panel.clipOffset = Vector2.zero;
        m_panel.transform.localPosition = new Vector3(m_panelOffset.x, m_panelOffset.y, 0f);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    protected virtual void OnDestroy()
    {
    }
}
