/*
 * Base types for scroll list entries: an empty model class, and a component that stores its model
 * through Set and exposes overridable Clear and OnDestroy hooks.
 */
using UnityEngine;

public class CasinoScrollViewItemModelBase
{

}

public class CasinoScrollViewItemBase<T> : MonoBehaviour where T : CasinoScrollViewItemModelBase
{
    [SerializeField]
    protected T m_model;

    public T model { get { return m_model; } }

    public virtual void Set(T model)
    {
        m_model = model;
    }

    public virtual void Clear()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
