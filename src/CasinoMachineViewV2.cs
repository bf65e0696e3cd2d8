/*
 * Places up to three reward badges over a machine's 3D model: the main game badge, a friend-room
 * badge and an event badge. Init only records settings and makes an empty iconParent. The badges
 * are built on the first OnIconActive, and later activations just show and refresh them. Update
 * moves iconParent, so every badge follows the model's projected screen position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CasinoMachineViewV2 : Casino3DObjectView
{
    [SerializeField]
    private CasinoMachineIconViewV2 m_iconView;

    [SerializeField]
    private CasinoMachineIconViewV2 m_friendIconView;

    [SerializeField]
    private CasinoMachineIconViewV2 m_eventIconView;

    private string m_btnName = string.Empty;
    private OnlineGame.Type m_type;
    private Transform m_iconParent;
    private bool m_isVip;

    [SerializeField]
    private Vector3 m_offset = Vector3.zero;

    public void Init(Camera camera2d, Camera camera3dRay, OnlineGame.Type type, string btnName, Transform iconParent, bool isVip, Vector3? offset = null)
    {
        base.Init(camera2d, camera3dRay, Kind.Machine);

        if(offset != null)
        {
            m_offset = offset.Value;
        }

        m_type = type;
        m_btnName = btnName;

        // A single parent holds all the badges, so Update positions them together.
        m_iconParent = new GameObject("iconParent").transform;
        m_iconParent.Initialize(iconParent);

        m_isVip = isVip;
    }

    protected override void Update()
    {
        base.Update();

        if (m_camera2d != null && m_camera3dRay != null)
        {
            Vector3 wPos = base.transform.parent.transform.position;
            wPos += m_offset;
            Vector3 s = m_camera3dRay.WorldToScreenPoint(wPos);
            s.y += 10.0f;

            Vector3 pos = m_camera2d.ScreenToWorldPoint(s);
            pos.z = -10.0f;

            // The position is the parent plus the offset, projected to screen, raised 10 pixels,
            // mapped back through the 2D camera and set to z -10.
            m_iconParent.transform.position = pos;
        }
    }

    public override string GetBtnName()
    {
        return m_iconView.GetBtnName();
    }

    protected override void OnIconActive()
    {
        // Once the main badge exists, activation only re-shows and refreshes whichever badges were
        // built.
        if(m_iconView != null)
        {
            m_iconView.gameObject.SetActive(true);
            if(m_friendIconView != null)
            {
                m_friendIconView.gameObject.SetActive(true);
                m_friendIconView.Refresh();
            }
            if(m_eventIconView != null)
            {
                m_eventIconView.gameObject.SetActive(true);
                m_eventIconView.Refresh();
            }
            m_iconView.Refresh();
            return;
        }

        // Tutorial types, from Tutorial up to but not including TutorialBakara, get a main badge
        // even when no matching online game exists.
        bool isTutorial = (OnlineGame.Type.Tutorial <= m_type && m_type < OnlineGame.Type.TutorialBakara);
        IEnumerable<OnlineGame> enumerableOnlineGame = Singleton<ServerDataManager>.I.onlineGameList.Where(x => x.type == m_type);
        if ((enumerableOnlineGame != null && 0 < enumerableOnlineGame.Count()) || isTutorial)
        {
            // Friend and event badges both need the tutorial finished and at least one game of
            // this type with such a room; friend badges also need CanEnterFriendRoom.
            bool haveFriendRoom = Singleton<TutorialManager>.I.IsEndTutorial() && Singleton<ServerDataManager>.I.CanEnterFriendRoom() && enumerableOnlineGame.Any(x => x.HasFriendRoom());
            bool haveEventRoom = Singleton<TutorialManager>.I.IsEndTutorial() && enumerableOnlineGame.Any(x => x.HasEventRoom());
            int segmentCount = (haveFriendRoom && haveEventRoom) ? 3 : (haveFriendRoom || haveEventRoom) ? 2 : 1;
            // Badges are 106 units apart. With one or three badges the main one is centered. With
            // two, it sits at -106 beside a friend badge or at +106 beside an event badge. With
            // three, the friend badge goes to +212 and the event badge to -212.
            Util.GetResourceObject(ref m_iconView, "Prefabs/View/Casino/CasinoMachineIconView", m_iconParent, (segmentCount % 2 == 1) ? Vector3.zero : (haveFriendRoom) ? Vector3.left * 106.0f : Vector3.right * 106.0f);
            m_iconView.Init(m_camera2d, m_camera3dRay, m_type, m_btnName, m_isVip, false);
            m_iconView.Refresh();
            if (haveFriendRoom)
            {
                Util.GetResourceObject(ref m_friendIconView, "Prefabs/View/Casino/CasinoMachineIconView", m_iconParent, (segmentCount == 2) ? Vector3.right * 106.0f : Vector3.right * 106.0f * 2);
                // The friend badge uses the FriendRoom type and a fixed button name, and it is not
                // refreshed here, only on later activations.
                m_friendIconView.Init(m_camera2d, m_camera3dRay, OnlineGame.Type.FriendRoom, "BtnMachineFriendRoom", m_isVip, false);
            }
            if (haveEventRoom)
            {
                Util.GetResourceObject(ref m_eventIconView, "Prefabs/View/Casino/CasinoMachineIconView", m_iconParent, (segmentCount == 2) ? Vector3.left * 106.0f : Vector3.left * 106.0f * 2);
                // The event badge shares the game type but shows limited rewards and adds a suffix
                // to the button name.
                m_eventIconView.Init(m_camera2d, m_camera3dRay, m_type, m_btnName + "_1_0_1", m_isVip, true);
                m_eventIconView.Refresh();
            }
        }
    }

    protected override void OnIconDeactive()
    {
        if (m_iconView != null)
        {
            m_iconView.gameObject.SetActive(false);

            if (m_friendIconView != null)
            {
                m_friendIconView.gameObject.SetActive(false);
            }

            if(m_eventIconView != null)
            {
                m_eventIconView.gameObject.SetActive(false);
            }
        }
    }

    public override void SetIconActive(bool active)
    {
        base.SetIconActive(active);
    }

    public override bool IsIconActive()
    {
        // Before the first activation no badges exist, so this reports inactive.
        return (m_iconView != null ? m_iconView.gameObject.activeSelf : false);
    }

    public override void Refresh()
    {
        // Only the main and event badges are refreshed here; the friend badge is left as it is.
        if(m_iconView != null)
        {
            m_iconView.Refresh();
        }

        if(m_eventIconView != null)
        {
            m_eventIconView.Refresh();
        }
    }
}
