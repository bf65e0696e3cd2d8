/*
 * Runs a rotating tab dial that the user turns by dragging around its pivot or by flicking, and
 * that settles on a tab with decaying inertia. HandleTouchEvent reads mouse input each frame and
 * starts, moves or ends a drag. SelectTab sets a new resting tab. While no drag is active, Update
 * turns the dial, tracks the current index from the Z angle, and snaps or clamps it at the ends.
 * The Z rotation of m_transTabListItems is the state that all methods read.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabSlider : MonoBehaviour {

    /// <summary>
    /// Degrees of Z rotation per tab, so tab i rests at i·2.8°, and with 12 tabs the last rests at
    /// 30.8°.
    /// </summary>
    [SerializeField] float m_rotOffset = 2.8f;
    [SerializeField] int m_tabCount = 12;
    /// <summary>
    /// Minimum horizontal pixel movement between the last held frame and release that counts as a
    /// flick.
    /// </summary>
    float m_flickOffset = 10;
    [SerializeField] Transform m_transTabListItems = null;

    [SerializeField] bool m_isSlidingTabList = false;
    bool m_isStop = true;
    public bool isStop
    {
        get
        {
            return m_isStop;
        }
    }
    Vector3 m_startScreenPoint;
    Vector3 m_beforeScreenPoint;

    float m_diffRotateZ = 0;

    [SerializeField] int m_currentTabListIndex = 0;
    public int currentGameListIndex
    {
        get
        {
            return m_currentTabListIndex;
        }
    }

    /// <summary>
    /// -1 means no target tab.
    /// </summary>
    [SerializeField] int m_targetTabListIndex = -1;

    /// <summary>
    /// Clamps index to 0..m_tabCount-1, ignores a repeat of the pending target, and sets both
    /// current and target at once. It zeroes speed so the next Update plans a fresh glide.
    /// </summary>
    public void SelectTab(int index)
    {
        if (index < 0)
        {
            index = 0;
        }

        if (m_tabCount - 1 <= index)
        {
            index = m_tabCount - 1;
        }

        if (index == m_targetTabListIndex)
        {
            return;
        }

        m_targetTabListIndex = index;
        m_currentTabListIndex = index;
        m_isStop = false;
        m_slideSpeed = 0;
        // Ending any drag lets Update run its motion again.
        EndSlideTabList();
    }

    [SerializeField] float m_slideSpeed = 0;
    [SerializeField] List<Collider> m_listCollider = null;
    bool m_touch = false;
    public bool isTouch
    {
        get { return m_touch; }
    }

    void StartSlideTabList(Vector3 screenPoint, Camera camera)
    {
        // Syncs the index to the present angle before the drag takes over.
        UpdateCurrentTabListIndex();

        m_isSlidingTabList = true;
        m_isStop = false;
        m_slideSpeed = 0;
        m_touch = true;

        float r = m_transTabListItems.localEulerAngles.z;
        Vector3 v = camera.ScreenToWorldPoint(screenPoint) - m_transTabListItems.position;
        // Subtracting 90 makes a pointer straight above the pivot read as 0°.
        float d = (Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg) - 90;

        // Keeps the angle between pointer and dial. If the dial is at 5° when pressed straight
        // above, the diff is 5, so the dial follows the pointer without jumping.
        m_diffRotateZ = r - d;
    }

    void MoveSlideTabList(Vector3 screenPoint, Camera camera)
    {
        if (m_isSlidingTabList == false)
        {
            return;
        }

        Vector3 v = camera.ScreenToWorldPoint(screenPoint) - m_transTabListItems.position;
        float d = (Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg) - 90;
        m_transTabListItems.localEulerAngles = Vector3.forward * (d + m_diffRotateZ);

        UpdateCurrentTabListIndex();
    }

    void EndSlideTabList()
    {
        m_isSlidingTabList = false;
    }

    void UpdateCurrentTabListIndex()
    {
        float currentRotation = m_transTabListItems.localEulerAngles.z;
        // Maps Unity's 0..360 Euler angle to -180..180, so a slight turn below zero reads as
        // negative and not as 359°.
        if (180 < currentRotation)
        {
            currentRotation = currentRotation - 360;
        }
        // Rounds to the nearest tab: 6.0° / 2.8 = 2.14, plus 0.5 floors to 2. Results are then
        // clamped to the tab range.
        int tabIndex = Mathf.FloorToInt((currentRotation / m_rotOffset) + 0.5f);
        if (tabIndex < 0)
        {
            tabIndex = 0;
        }
        if (m_tabCount - 1 <= tabIndex)
        {
            tabIndex = m_tabCount - 1;
        }

        if (tabIndex == m_currentTabListIndex)
        {
            return;
        }

        m_currentTabListIndex = tabIndex;
        // Reaching the target clears it.
        if (tabIndex == m_targetTabListIndex)
        {
            m_targetTabListIndex = -1;
        }
    }

    public int HandleTouchEvent(Camera camera)
    {
        if (Input.GetMouseButtonDown(0) == true)
        {
            m_startScreenPoint = m_beforeScreenPoint = Input.mousePosition;

            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Only colliders on layer 21 are tested. A press starts a slide only on one of
            // m_listCollider, and a press that hits nothing clears m_touch.
            if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << 21))
            {

                if (m_listCollider.Contains(hit.collider) == true)
                {
                    StartSlideTabList(m_startScreenPoint, camera);
                    return m_currentTabListIndex;
                }
                return m_currentTabListIndex;

            }
            else
            {
                m_touch = false;
            }
        }

        if (Input.GetMouseButton(0) == true)
        {
            Vector3 v = Input.mousePosition;
            m_beforeScreenPoint = v;

            Vector3 a = camera.ScreenToViewportPoint(m_startScreenPoint);
            a.z = 0;
            Vector3 b = camera.ScreenToViewportPoint(v);
            b.z = 0;
            Vector3 d = b - a;
            // A squared viewport distance of 0.0012 (about 3.5% of the screen) from the press
            // point makes the gesture a drag, so the pending button hit is cleared and the release
            // is not a tap.
            if (0.0012f < d.sqrMagnitude)
            {
                Singleton<ButtonManager>.I.ClearHitButton();
            }

            // The dial moves only while the pointer is still over a list collider.
            if (m_isSlidingTabList == true)
            {

                Ray ray = camera.ScreenPointToRay(v);
                RaycastHit hit;
                if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << 21))
                {

                    if (m_listCollider.Contains(hit.collider) == true)
                    {
                        MoveSlideTabList(Input.mousePosition, camera);
                    }
                    return m_currentTabListIndex;
                }
            }
        }

        if (Input.GetMouseButtonUp(0) == true)
        {
            if (m_isSlidingTabList == true)
            {
                EndSlideTabList();

                // This compares the previous held frame with the release point. A positive d.x
                // means the pointer moved left, which advances to the next tab.
                Vector3 d = m_beforeScreenPoint - Input.mousePosition;
                if (m_flickOffset <= Mathf.Abs(d.x))
                {
                    if (0 < d.x)
                    {
                        SelectTab(m_currentTabListIndex + 1);
                    }
                    else if (d.x < 0)
                    {
                        SelectTab(m_currentTabListIndex - 1);
                    }
                }
            }
        }

        return m_currentTabListIndex;
    }

    void Update()
    {
        // While dragging, the pointer alone sets the angle, so inertia and snapping wait.
        if (m_isSlidingTabList == true)
        {
            return;
        }

        float currentRotation = m_transTabListItems.localEulerAngles.z;
        if (180f < currentRotation)
        {
            currentRotation = currentRotation - 360f;
        }

        float highSpeed = 10f;
        // A new glide is planned only when speed is exactly 0, as SelectTab and StartSlideTabList
        // set it.
        if (m_slideSpeed == 0)
        {
            if (0 <= m_targetTabListIndex && m_currentTabListIndex != m_targetTabListIndex)
            {
                m_slideSpeed = (m_targetTabListIndex - m_currentTabListIndex) * highSpeed;
            }
            else
            {
                // Snap toward the current tab's resting angle. After SelectTab(3) at 0°, r = -8.4
                // and speed becomes 84.
                float r = currentRotation - (m_currentTabListIndex * m_rotOffset);
                if (0.1f < Mathf.Abs(r))
                {
                    m_slideSpeed = (-r) * highSpeed;
                }
            }
        }
        // The stop sound plays once per motion, when speed first drops below 5.
        if (m_isStop == false && Mathf.Abs(m_slideSpeed) < 5)
        {
            m_isStop = true;
            Singleton<SoundManager>.I.PlaySound(18);
        }

        // Near rest, the target is dropped and any angle past either end is set to that end.
        if (Mathf.Abs(m_slideSpeed) < 1)
        {
            m_targetTabListIndex = -1;
            if (currentRotation < 0)
            {
                m_transTabListItems.localEulerAngles = Vector3.zero;
                return;
            }
            else if (m_rotOffset * (m_tabCount - 1) < currentRotation)
            {
                m_transTabListItems.localEulerAngles = new Vector3(0, 0, m_rotOffset * (m_tabCount - 1));
                return;
            }
        }

        m_transTabListItems.localEulerAngles = Vector3.forward * (currentRotation + (m_slideSpeed * Time.deltaTime));
        UpdateCurrentTabListIndex();

        // Each frame speed shrinks by the factor (1 - 10·dt), so the steps add up to speed/10 when
        // 10·dt < 1. An initial speed of 10× a distance glides that distance, so 84 travels 8.4°.
        float f = Mathf.Abs(m_slideSpeed) * 10 * Time.deltaTime;
        if (0 < m_slideSpeed)
        {
            m_slideSpeed -= f;
        }
        else
        {
            m_slideSpeed += f;
        }
    }
}
