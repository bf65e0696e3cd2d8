/*
 * Passes the renderer's visibility changes on to a target object as SendMessage calls, using
 * configurable method names.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class OnVisibleReceiver : MonoBehaviour {

    [SerializeField]
	private GameObject			m_target = null;
    [SerializeField]
	private string				m_onVisibleFunction = "OnVisible";
    [SerializeField]
	private string				m_onInvisibleFunction = "OnInvisible";
    [SerializeField]
    private bool                m_onceVisible = true;

    // レンダリング可能になったときに呼び出される
	protected virtual void OnBecameVisible()
	{
        if ( (m_target != null) && ( ! string.IsNullOrEmpty(m_onVisibleFunction)) ) {
            m_target.SendMessage(m_onVisibleFunction);
            // Clearing the target makes the visible message fire once. It also stops every later
            // invisible message, because both handlers need a non-null target.
            if (m_onceVisible) {
                m_target = null;
            }
        }
	}

    // レンダリング出来なくなった時に呼び出される
    protected virtual void OnBecameInvisible()
    {
        if ((m_target != null) && (!string.IsNullOrEmpty(m_onInvisibleFunction)))
        {
            m_target.SendMessage(m_onInvisibleFunction);
        }
    }
}
