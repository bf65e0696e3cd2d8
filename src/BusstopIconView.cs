/*
 * Holds a bus stop's id and world position, both set by Init, a flag for a stop fixed at the route
 * start, and its 2D and 3D roots. CreateBusstop3DModel instantiates a prefab under the given
 * parent, with zero local position and rotation and unit scale, so the model sits exactly on the
 * parent.
 */
using UnityEngine;

/// <summary>
/// ルートマップ上のバス停アイコン. 2Dの札と3Dの模型を持つ
/// </summary>
public class BusstopIconView : MonoBehaviour
{
	[SerializeField] GameObject m_root2d = null;
	[SerializeField] GameObject m_root3d = null;

	int m_busstopId;
	Vector3 m_worldPos;
	bool m_fixedBusstop = false;
	GameObject m_model3d = null;

	public GameObject root2d { get { return m_root2d; } }
	public GameObject root3d { get { return m_root3d; } }
	public int busstopId { get { return m_busstopId; } }
	public Vector3 worldPos { get { return m_worldPos; } }
	/// <summary>
	/// ルートの始点に固定されたバス停か
	/// </summary>
	public bool fixedBusstop { get { return m_fixedBusstop; } set { m_fixedBusstop = value; } }

	public void Init(int busstopId, Vector3 worldPos)
	{
		m_busstopId = busstopId;
		m_worldPos = worldPos;
	}

	public void CreateBusstop3DModel(GameObject prefab, Transform parent)
	{
		m_model3d = Instantiate(prefab) as GameObject;
		m_model3d.transform.parent = parent;
		m_model3d.transform.localPosition = Vector3.zero;
		m_model3d.transform.localEulerAngles = Vector3.zero;
		m_model3d.transform.localScale = Vector3.one;
	}
}
