/*
 * Shows a prefab icon for a casino map object, picked by its kind, and keeps that icon placed over
 * a 3D target on the 2D UI camera. Trigger enter and exit from colliders whose name starts with
 * "CasinoPlayerView" ask for the icon to be shown or hidden. That request is only stored, and
 * Update applies it when it differs from the last applied state. Init must run first to supply the
 * cameras, parent and target; if any is missing, the icon is not repositioned.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class Casino3DObjectView : MonoBehaviour
{
    public enum Kind
    {
        None = 0,
        Cash,
        Machine,
        Resort,
        Token,
        CasinoGp,
        Casino
    }

    private enum IconActiveKind
    {
        None = 0,
        Deactive,
        Active
    }

    protected Camera m_camera2d;

    protected Camera m_camera3dRay;

    private Kind m_kind;

    public Kind kind
    {
        get
        {
            return m_kind;
        }
    }

    private Transform m_parent;

    private GameObject m_iconObj;

    private Transform m_target;

    /// <summary>
    /// Starts as Deactive while the cached value defaults to None, so the first Update hides a
    /// freshly loaded icon.
    /// </summary>
    private IconActiveKind m_iconActiveKind = IconActiveKind.Deactive;

    private IconActiveKind m_cachedIconActiveKind;

    public void Init(Camera camera2d, Camera camera3dRay, Kind kind, Transform parent = null, Transform target = null)
    {
        m_camera2d = camera2d;
        m_camera3dRay = camera3dRay;
        m_parent = parent;
        m_target = target;

        SetKind(kind);
    }

    public void SetKind(Kind kind)
    {
        // m_kind defaults to None, so Init with Kind.None loads nothing.
        if (kind == m_kind)
        {
            return;
        }

        m_kind = kind;

        // None and Machine update m_kind but leave any existing icon in place.
        if (kind == Kind.None || kind == Kind.Machine)
        {
            return;
        }

        if (m_iconObj != null)
        {
            GameObject.Destroy(m_iconObj);
            m_iconObj = null;
        }

        // Clearing the cache makes the next Update re-apply the current show or hide request to
        // the new icon.
        m_cachedIconActiveKind = IconActiveKind.None;

        switch (m_kind)
        {
            case Kind.Cash:
                Util.GetResourceGameObject(ref m_iconObj, "Prefabs/Casino/ExchangeChipIcon", m_parent, Vector3.zero);
                break;
            case Kind.Resort:
                Util.GetResourceGameObject(ref m_iconObj, "Prefabs/Casino/ResortIcon", m_parent, Vector3.zero);
                break;
            case Kind.Token:
                Util.GetResourceGameObject(ref m_iconObj, "Prefabs/Casino/TokenExchangeIcon", m_parent, Vector3.zero);
                break;
            case Kind.CasinoGp:
                Util.GetResourceGameObject(ref m_iconObj, "Prefabs/Casino/CasinoGpIcon", m_parent, Vector3.zero);
                break;
            case Kind.Casino:
                Util.GetResourceGameObject(ref m_iconObj, "Prefabs/Casino/CasinoIcon", m_parent, Vector3.zero);
                break;
            default:
                break;
        }
    }

    public virtual string GetBtnName()
    {
        if (m_iconObj == null)
        {
            return string.Empty;
        }
        // Returns the btnName of the first Button found, including inactive children, or empty if
        // there is none.
        foreach (var item in m_iconObj.GetComponentsInChildren<Button>(true))
        {
            return item.btnName;
        }
        return string.Empty;
    }

    protected virtual void Update()
    {
        if (m_iconActiveKind != m_cachedIconActiveKind)
        {
            m_cachedIconActiveKind = m_iconActiveKind;
            switch (m_iconActiveKind)
            {
                case IconActiveKind.Active:
                    OnIconActive();
                    break;
                case IconActiveKind.Deactive:
                    OnIconDeactive();
                    break;
                default:
                    break;
            }
        }

        //UIの座標設定
        if (m_camera2d != null && m_camera3dRay != null && m_target != null && m_iconObj != null)
        {
            // The target is projected to screen space and moved up 10 pixels. The 2D camera then
            // turns it back into world space, using the 3D depth as its distance, and z is fixed
            // at -10.
            Vector3 screenPos = m_camera3dRay.WorldToScreenPoint(m_target.position);
            screenPos.y += 10;
            Vector3 pos = m_camera2d.ScreenToWorldPoint(screenPos);
            pos.z = -10;
            m_iconObj.transform.position = pos;
        }
    }

    protected virtual void OnIconActive()
    {
        if (m_iconObj != null)
        {
            // The cached state is already updated, so a Cash icon skipped here stays hidden until
            // the request changes again.
            if (m_kind == Kind.Cash && !TutorialManager.I.IsEndTutorial())
            {
                return;
            }
            m_iconObj.gameObject.SetActive(true);
        }
    }

    protected virtual void OnIconDeactive()
    {
        if (m_iconObj != null)
        {
            m_iconObj.gameObject.SetActive(false);
        }
    }

    public virtual void SetIconActive(bool active)
    {
        m_iconActiveKind = active ? IconActiveKind.Active : IconActiveKind.Deactive;
    }

    public virtual bool IsIconActive()
    {
        if (m_iconObj == null)
        {
            return false;
        }
        // Reports the icon's own active flag, not a request still waiting for Update.
        return m_iconObj.gameObject.activeSelf;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // The ^ anchor makes this a prefix match on the collider's name.
        if (Regex.IsMatch(collider.name, "^CasinoPlayerView"))
        {
            this.SetIconActive(true);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (Regex.IsMatch(collider.name, "^CasinoPlayerView"))
        {
            this.SetIconActive(false);
        }
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void Refresh()
    { }
}
