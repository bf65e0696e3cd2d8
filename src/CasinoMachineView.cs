/*
 * Places a machine's reward badge over its 3D model. Init creates the badge under a given UI
 * parent and keeps it hidden. The icon hooks either show it with a fresh Refresh or hide it. Each
 * Update projects the model's position into the 2D camera's space, so the badge follows the model.
 */
using UnityEngine;

public class CasinoMachineView : Casino3DObjectView
{
    [SerializeField]
    private CasinoMachineIconView m_iconView;

    [SerializeField]
    private Vector3 m_offset = Vector3.zero;

    public void Init(Camera camera2d, Camera camera3dRay, OnlineGame.Type type, string btnName, Transform iconParent, bool isVip, Vector3? offset = null)
    {
        base.Init(camera2d, camera3dRay, Kind.Machine);

        // Without an offset argument, the serialized offset is kept.
        if(offset != null)
        {
            m_offset = offset.Value;
        }

        Util.GetResourceObject(ref m_iconView, "Prefabs/View/Casino/CasinoMachineIconView", iconParent.transform, Vector3.zero);
        m_iconView.Init(camera2d, camera3dRay, type, btnName, isVip);

        m_iconView.gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        if(m_camera2d != null && m_camera3dRay != null)
        {
            Vector3 wPos = base.transform.parent.transform.position;
            wPos += m_offset;
            // The parent's position plus the offset is projected to screen space and raised 10
            // pixels, then mapped back through the 2D camera and placed at z -10.
            Vector3 s = m_camera3dRay.WorldToScreenPoint(wPos);
            s.y += 10.0f;

            Vector3 pos = m_camera2d.ScreenToWorldPoint(s);
            pos.z = -10.0f;

            m_iconView.transform.position = pos;
        }
    }

    public override string GetBtnName()
    {
        return m_iconView.GetBtnName();
    }

    protected override void OnIconActive()
    {
        m_iconView.gameObject.SetActive(true);

        m_iconView.Refresh();
    }

    protected override void OnIconDeactive()
    {
        m_iconView.gameObject.SetActive(false);
    }

    public override void SetIconActive(bool active)
    {
        base.SetIconActive(active);
    }

    public override bool IsIconActive()
    {
        return m_iconView.gameObject.activeSelf;
    }

    public override void Refresh()
    {
        if(m_iconView != null)
        {
            m_iconView.Refresh();
        }
    }
}
