/*
 * Draws a line through a list of local points, pulses its alpha, and can move an effect transform
 * along it segment by segment in a loop. CreateLineRendererExt loads the prefab and parents it.
 * ShowWinLine sets the vertices, keeps the list, resets the effect to the first segment and
 * activates the object. Update then pulses the colour and steps the effect each frame, and Hide
 * deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 当選番号を線で結ぶ
/// </summary>
public class LineRendererExt : MonoBehaviour
{
    /// <summary>
    /// When this is null or its object is inactive, Update only pulses the colour.
    /// </summary>
    [SerializeField] Transform m_effectTrans = null; //NULLならなにもなし
    [SerializeField] Color m_color = Color.white;

    LineRenderer m_lineRenderer = null;
    /// <summary>
    /// Holds the list instance passed to ShowWinLine, so later changes the caller makes to that
    /// list change the effect's path.
    /// </summary>
    List<Vector3> m_localPositions = new List<Vector3>();

    /// <summary>
    /// Index of the point where the effect's current segment starts.
    /// </summary>
    int m_fromPosIndex = 0;

    public static LineRendererExt CreateLineRendererExt(Transform parent)
    {
        LineRendererExt component = null;
        Util.GetResourceObject<LineRendererExt>(ref component, "Prefabs/View/Casino/LineRendererExt");
        component.transform.Initialize(parent);
        return component;
    }

    void Awake()
    {
        m_lineRenderer = GetComponent<LineRenderer>();
    }

    public void SetColor(Color color)
    {
        m_color = color;
        // Update overwrites the alpha every frame, so only the RGB part of this colour lasts.
        m_lineRenderer.SetColors(m_color, m_color);
    }

    void Update()
    {
        // (cos + 1) / 2 keeps alpha between 0 and 1; at 10 radians per second one pulse takes
        // about 0.63 s.
        m_color.a = (Mathf.Cos(Time.time * 10f) + 1) / 2;
        m_lineRenderer.SetColors(m_color, m_color);

        if ((m_effectTrans == null) ||
            (m_effectTrans.gameObject.GetActive() == false))
        {
            return;
        }
        Vector3 localPos = m_effectTrans.localPosition;
        int nextIndex = m_fromPosIndex + 1;
        if (nextIndex < m_localPositions.Count)
        {
            Vector3 offset = m_localPositions[nextIndex] - m_localPositions[m_fromPosIndex];
            // Each frame moves 1/5 of the segment vector in x and y, so one segment takes about
            // five frames; z is left as it is.
            localPos = new Vector3(localPos.x + offset.x / 5f, localPos.y + offset.y / 5f, localPos.z);
            // If the step is still closer to the segment start than the segment's length, it is
            // applied. Otherwise the effect snaps to the next point and the segment index moves
            // on.
            if ((m_localPositions[m_fromPosIndex] - localPos).sqrMagnitude < offset.sqrMagnitude)
            {
                m_effectTrans.localPosition = localPos;
            }
            else
            {
                m_effectTrans.localPosition = m_localPositions[nextIndex];
                m_fromPosIndex++;
            }
        }
        else
        {
            // Past the last point the effect jumps back to the first point and starts the path
            // again.
            m_effectTrans.localPosition = m_localPositions[0];
            m_fromPosIndex = 0;
        }
    }

    public void ShowWinLine(List<Vector3> localPositions, bool useEffect = true)
    {
        m_lineRenderer.SetVertexCount(localPositions.Count);
        for (int i = 0; i < localPositions.Count; i++)
        {
            m_lineRenderer.SetPosition(i, localPositions[i]);
        }
        m_localPositions = localPositions;
        if (m_effectTrans != null)
        {
            m_effectTrans.gameObject.SetActive(useEffect);
            // The effect restarts at the first segment for every new line.
            m_fromPosIndex = 0;
        }
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

}
