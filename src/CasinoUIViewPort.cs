/*
 * Fits the attached camera's viewport rect to a region given by two world points, as seen through
 * another camera. The points are read from transforms at Start or passed to SetViewPortPosition.
 * LateUpdate projects them with m_DestCamera and writes the normalized rect once. Each setter
 * except SetOrthographicSize clears m_Updated, so the rect is recomputed on the next LateUpdate.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CasinoUIViewPort : MonoBehaviour
{
    [SerializeField]
	private Camera		m_DestCamera;
    [SerializeField]
	private Transform	m_TopLeft;
	/// <summary>
	/// World positions are read only at Start or in SetViewPortPosition, so later moves of the
	/// marker transforms are not followed.
	/// </summary>
	private Vector3?	m_WorldTopLeft;
    [SerializeField]
	private Transform	m_BottomRight;
	private Vector3?	m_WorldBottomRight;
    [SerializeField]
	private bool		m_Updated;
	
	//=====================================
	// 公開メソッド
	//=====================================
	void Start()
    {
        if (m_TopLeft != null)
        {
			m_WorldTopLeft = m_TopLeft.position;
        }
        if (m_BottomRight != null)
        {
			m_WorldBottomRight = m_BottomRight.position;
		}
	}

	void LateUpdate()
    {
        if (m_Updated!=true &&
            m_DestCamera!=null &&
			m_WorldTopLeft!=null &&
			m_WorldBottomRight!=null)
        {
			Vector3 topLeft		= m_DestCamera.WorldToScreenPoint(m_WorldTopLeft.Value);
			Vector3 bottomRight	= m_DestCamera.WorldToScreenPoint(m_WorldBottomRight.Value);

			// Screen y grows upward, so the bottom-right point supplies the rect's y. Example on a
			// 1136x640 screen: top-left at (100,500) and bottom-right at (600,100) give (0.088,
			// 0.156, 0.440, 0.625).
			Rect rect = new Rect( topLeft.x / (float)Screen.width,
								  bottomRight.y / (float)Screen.height,
			                     (bottomRight.x - topLeft.x) / (float)Screen.width,
			                     (topLeft.y - bottomRight.y) / (float)Screen.height );
            
			if( camera.rect != rect ){	camera.rect = rect;	}
			
            m_Updated = true;
        }
	}
	
    public void SetDestCamera(Camera destCamera)
    {
        m_DestCamera	= destCamera;
        m_Updated		= false;
	}
	
    public void SetDepth(float depth)
    {
        base.camera.depth = depth;
        m_Updated = false;
	}
	
	public void SetViewPortPosition(Transform topLeft, Transform bottomRight)
    {
        m_TopLeft			= topLeft;
		m_WorldTopLeft		= topLeft.position;
        m_BottomRight		= bottomRight;
		m_WorldBottomRight	= bottomRight.position;
        m_Updated			= false;
    }
	
    public void SetViewPortPosition(Vector3 worldTopLeft, Vector3 worldBottomRight)
    {
		m_WorldTopLeft		= worldTopLeft;
		m_WorldBottomRight	= worldBottomRight;
        m_Updated			= false;
    }
	
	public void SetOrthographicSize(float size)
	{
		// This setter leaves m_Updated unchanged, so the rect is not recomputed.
		base.camera.orthographicSize = size;
	}
}
