/*
 * Drag scrolling along one axis, with inertia and elastic bounds. HandleTouchEvent, called with a
 * camera, starts a drag when a press ray hits this scroller's collider on the Scroller layer.
 * While the button is held it moves by the pointer's world-space change, and on release it takes a
 * fling speed from the motion over about the last 0.05 s. Update, once the button is up, applies
 * that speed with damping. Whenever the position is past the min or max, Update replaces the speed
 * with a pull back in proportion to the overshoot. AddPos applies each drag and fling step, clamps
 * it and copies it to localPosition; Init sets the range.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scroller : MonoBehaviour
{
    public enum Direction
    {
        X,
        Y,
    }

    [System.Serializable]
    class PosInfo
    {
        public Vector3 pos;
        public float time;

        public PosInfo(Vector3 pos, float time)
        {
            this.pos = pos;
            this.time = time;
        }
    }

    [SerializeField]
    Direction m_direction = Direction.Y;
    #region PROPERTY

    /// <summary>
    /// Returns the component for the chosen axis; the 0 fallback covers values outside the enum.
    /// </summary>
    private float GetPosValue(Vector3 vec)
    {
        switch (m_direction)
        {
            case Direction.X:           return vec.x;
            case Direction.Y:           return vec.y;
        }
        return 0f;
    }

    [SerializeField]
    Vector3 m_pos;
    public float posValue { get { return GetPosValue(m_pos); } }

    /// <summary>
    /// round clamps hard to min..max. Otherwise a positive limitRange widens the bounds, so with
    /// min 0, max 100 and limit 20, 130 becomes 120. With limit 0 there is no clamp, and Update
    /// pulls the position back.
    /// </summary>
    public void AddPos(float posValue, bool round = false)
    {
        switch (m_direction)
        {
            case Direction.X:
                m_pos.x += posValue;
                if (round)
                {
                    m_pos.x = Mathf.Min(Mathf.Max(m_minPosValue, m_pos.x), m_maxPosValue);
                }
                else if (m_limitRange > 0.0f)
                {
                    m_pos.x = Mathf.Min(Mathf.Max(m_minPosValue - m_limitRange, m_pos.x), m_maxPosValue + m_limitRange);
                }
                break;
            case Direction.Y:
                m_pos.y += posValue;
                if (round)
                {
                    m_pos.y = Mathf.Min(Mathf.Max(m_minPosValue, m_pos.y), m_maxPosValue);
                }
                else if (m_limitRange > 0.0f)
                {
                    m_pos.y = Mathf.Min(Mathf.Max(m_minPosValue - m_limitRange, m_pos.y), m_maxPosValue + m_limitRange);
                }
                break;
        }
        // Snaps the whole vector to zero when it is within 0.1 units of the origin.
        if (m_pos.sqrMagnitude < 0.01f)
        {
            m_pos = Vector3.zero;
        }
        this.transform.localPosition = m_pos;
    }

    [SerializeField]
    float m_minPosValue;
    [SerializeField]
    float m_maxPosValue;
    /// <summary>
    /// Set only by Init; the default 0 turns off the soft clamp.
    /// </summary>
    float m_limitRange;
    public Collider scrollCollider { set { m_collinder = value; } }

    #endregion

    //更新時のポジション
    Vector3 m_startPoint, m_beforePoint;

    [SerializeField]
    float m_speed;
    [SerializeField]
    Collider m_collinder;

    /// <summary>
    /// True only while a drag that started on this collider is going on.
    /// </summary>
    [SerializeField]
    bool m_moving;
    public bool isTouch { get { return m_touch; } }

    /// <summary>
    /// When set, a drag ends as soon as the pointer leaves the collider.
    /// </summary>
    [SerializeField]
    bool m_MoveContains;
    bool m_touch;
    /// <summary>
    /// Pointer samples, newest first, capped at 20 for the release-speed lookup.
    /// </summary>
    [SerializeField]
    LinkedList<PosInfo> m_posInfoList = new LinkedList<PosInfo>();

    [SerializeField]
    float coefficientStart = 1.0f;  // 加速度

    float coefficientDown = 2.5f;   // 減速

    [SerializeField]
    float coefficientOver = 5.0f;   // 上限まで行く速度

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="minPosValue"></param>
    /// <param name="maxPosValue"></param>
    /// <param name="limitRange"></param>
    /// <param name="bResetPos"></param>
    public void Init(Vector3 startPos, float minPosValue, float maxPosValue, float limitRange = 0.0f, bool bResetPos = true)
    {
        // With bResetPos false, the position stays but the range is updated and the speed is
        // stopped.
        if (bResetPos)
        {
            m_pos = startPos;
            this.transform.localPosition = m_pos;
        }
        m_minPosValue = minPosValue;
        m_maxPosValue = maxPosValue;
        m_speed = 0.0f;
        m_limitRange = limitRange;
    }

    //スクロールをスタート
    public void StartScroll(Camera cam)
    {
        m_beforePoint = m_startPoint = cam.ScreenToWorldPoint(Input.mousePosition);
        m_posInfoList.Clear();
        // Seeds one sample so a release right after the press still has one to measure from.
        m_posInfoList.AddFirst(new PosInfo(m_beforePoint, Time.time));
        m_speed = 0.0f;
        m_moving = true;
        m_touch = true;
    }

    //スクロールを強制
    public void ForceScroll(Camera cam, Vector3 screenMoveAmount)
    {
        var befoScrollScreenPos = cam.WorldToScreenPoint(m_beforePoint);
        var afterScrollScreenPos = befoScrollScreenPos + screenMoveAmount;
        var moveWorldPos = cam.ScreenToWorldPoint(afterScrollScreenPos);

        // Turns the last pointer point into screen space, offsets it and turns it back, then adds
        // the axis part of the world difference; m_beforePoint is left unchanged.
        this.AddPos(GetPosValue(moveWorldPos - m_beforePoint));
    }

    public bool HandleTouchEvent(Camera cam)
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Needs both the Scroller layer and this exact collider.
            if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("Scroller"))) && hit.collider == m_collinder)
            {
                StartScroll(cam);
                return true;
            }
            // A press anywhere else clears isTouch.
            m_touch = false;
            return false;
        }
        else if (Input.GetMouseButton(0))
        {
            if (!m_moving)
            {
                return false;
            }

            if (m_MoveContains)
            {
                RaycastHit hit;
                bool closeOut = false;
                var ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("Scroller"))))
                {
                    closeOut = hit.collider == m_collinder;
                }
                if (!closeOut)
                {
                    // Ends the drag without setting a fling speed.
                    m_moving = false;
                    return true;
                }
            }

            Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
            // Change since the previous frame, not since the drag began.
            Vector3 v = pos - m_beforePoint;
            this.AddPos(GetPosValue(v));
            m_beforePoint = pos;

            // 速度計算用に直近の位置情報を保持する
            if (m_posInfoList.Count >= 20)
            {
                m_posInfoList.RemoveLast();
            }
            m_posInfoList.AddFirst(new PosInfo(pos, Time.time));

        }

        if (Input.GetMouseButtonUp(0))
        {
            if (!m_moving)
            {
                return false;
            }

            m_moving = false;
            Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
            // The list is newest first, so the first sample at least 0.05 s old is the one used.
            float t = Time.time - 0.05f;
            PosInfo info = null;
            foreach (PosInfo i in m_posInfoList)
            {
                if (t < i.time)
                {
                    continue;   // もうちょい前
                }
                info = i;
                break;
            }

            if (info == null)
            {
                // If every sample is newer than 0.05 s, there is no fling.
                return false;
            }
            Vector3 v = pos - info.pos;

            // Moving 2 units since a sample 0.08 s old gives 25 units per second, times
            // coefficientStart.
            m_speed = GetPosValue(v) / (Time.time - info.time) * coefficientStart;    // さらに加速
            return true;
        }

        return true;
    }

    void Update()
    {
        // No inertia or bound pull while the button is held.
        if (Input.GetMouseButton(0))
        {
            return;
        }

        if (m_speed != 0.0f)
        {
            AddPos(m_speed * Time.deltaTime);
            // Speeds under 1 unit per second stop at once.
            if (Mathf.Abs(m_speed) < 1.0f)
            {
                m_speed = 0.0f;
            }
            else
            {
                // Each frame takes away speed × deltaTime × 2.5, which is about 4% per frame at 60
                // fps; the sign checks stop it from overshooting past zero.
                float abs = Mathf.Abs(m_speed) * Time.deltaTime * coefficientDown;  // 引くぶん
                if (m_speed > 0.0f)
                {
                    m_speed -= abs;      // 減速
                    if (m_speed < 0.0f)
                    {
                        m_speed = 0.0f;
                    }
                }
                else
                {
                    m_speed += abs;      // 減速
                    if (m_speed > 0.0f)
                    {
                        m_speed = 0.0f;
                    }
                }
            }
        }

        float value = GetPosValue(m_pos);
        if (value > m_maxPosValue)
        {
            // Value 110 with max 100 gives speed -50; the pull gets weaker as the gap closes.
            m_speed = (m_maxPosValue - value) * coefficientOver;
        }
        if (value < m_minPosValue)
        {
            m_speed = (m_minPosValue - value) * coefficientOver;
        }
    }
}
