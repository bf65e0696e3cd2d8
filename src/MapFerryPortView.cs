/*
 * Keeps a 2D passenger label over a port in the 3D scene. Init must supply both cameras and the
 * target before the label moves.
 */
using UnityEngine;

/// <summary>
/// ルートマップ上のフェリー乗り場. 乗客数を表示する
/// </summary>
public class MapFerryPortView : MonoBehaviour
{
	[SerializeField] UILabel m_passengersLabel = null;

	Camera m_camera2d = null;
	Camera m_camera3d = null;
	GameObject m_target = null;

	public void Init(Camera camera2d, Camera camera3d, GameObject target)
	{
		m_camera2d = camera2d;
		m_camera3d = camera3d;
		m_target = target;
	}

	public void SetPassengers(int passengers)
	{
		m_passengersLabel.text = passengers.ToString();
	}

	void LateUpdate()
	{
		if (m_camera2d == null || m_camera3d == null || m_target == null)
		{
			return;
		}
		// 3Dの乗り場の上にラベルを置く
		Vector3 screenPos = m_camera3d.WorldToScreenPoint(m_target.transform.position);
		Vector3 pos = m_camera2d.ScreenToWorldPoint(screenPos);
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
