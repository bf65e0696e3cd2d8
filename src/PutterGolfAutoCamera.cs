/*
 * Places this transform on an orbit around a target point, defined by a distance, a pitch (m_rotX)
 * and a yaw (m_rotY) in degrees, and animates that orbit once StartAutoCamera is called. Start
 * sets the camera to the inspector pose. LateUpdate then sweeps the angles and the target linearly
 * with elapsed time, holds the pose, and sets the end flag that IsEnd reports.
 */
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class PutterGolfAutoCamera : MonoBehaviour {
	/// <summary>
	/// カメラ制御対象、時間表記.
	/// </summary>
	[SerializeField]
	private float m_time = 0f;
	[SerializeField]
	private float m_distance = 8f;
	[SerializeField]
	private Vector3 m_targetPosFirst = new Vector3(-13f, 1f, -2f);
	[SerializeField]
	private float m_rotXDefaultFirst = 10f;
	[SerializeField]
	private float m_rotYDefaultFirst = 130f;
	[SerializeField]
	private float m_firstCameraTime = 5f;
	[SerializeField]
	private Vector3 m_firstCameraMoveTargetPos = new Vector3(3.6f, 0f, 0);
	[SerializeField]
	private float m_firstCameraMoveRotX = -1.4f;
	[SerializeField]
	private float m_firstCameraMoveRotY = 18f;
	[SerializeField]
	private Vector3 m_targetPosSecond = new Vector3(-16f, 1f, 0f);
	[SerializeField]
	private float m_rotXDefaultSecond = 20f;
	[SerializeField]
	private float m_rotYDefaultSecond = 140f;
	[SerializeField]
	private float m_secondCameraTime = 5f;
	[SerializeField]
	private Vector3 m_secondCameraMoveTargetPos = new Vector3(3.6f, 0f, 0);
	[SerializeField]
	private float m_secondCameraMoveRotX = -2f;
	[SerializeField]
	private float m_secondCameraMoveRotY = 18f;
	[SerializeField]
	private Vector3 m_targetPos = new Vector3 (-16f, 1f, 0f);
	[SerializeField]
	private float m_rotX = 20f;
	[SerializeField]
	private float m_rotY = 140f;
	[SerializeField]
	private float m_endWait = 0.5f;

	private bool m_bEnd = false;
	private bool m_IsStart = false;

	void Start ()
	{
		// With the defaults (distance 8, pitch 20, yaw 140, target (-16, 1, 0)), the camera lands
		// near (-20.84, 3.74, 5.76), facing back at the target.
		float rotRadX = m_rotX * Mathf.Deg2Rad;
		float rotRadY = m_rotY * Mathf.Deg2Rad;
		float nx = m_targetPos.x + m_distance * -Mathf.Sin(rotRadY) * Mathf.Cos(rotRadX);
		float ny = m_targetPos.y + m_distance *  Mathf.Sin(rotRadX);
		float nz = m_targetPos.z + m_distance * -Mathf.Cos(rotRadY) * Mathf.Cos(rotRadX);
		transform.localPosition = new Vector3 (nx, ny, nz);
		transform.localEulerAngles = new Vector3 (m_rotX, m_rotY, 0f);
	}

	public void StartAutoCamera()
	{
		m_IsStart = true;
	}
	
	//--------------------------------------------------------------.
	/// <summary>
	/// 後更新.
	/// </summary>
	void LateUpdate ()
	{
		if(m_IsStart == false)	return;
		if(m_bEnd == true)		return;
		m_time += Time.deltaTime;
		// With the defaults, the sweep approaches pitch 3, yaw 220 and target (5, 1, -2) as time
		// nears 5 seconds.
		if (m_time < m_firstCameraTime)
		{
			float linear = m_time;
			m_rotX = m_rotXDefaultFirst + m_firstCameraMoveRotX * linear;
			m_rotY = m_rotYDefaultFirst + m_firstCameraMoveRotY * linear;
			m_targetPos = m_targetPosFirst + m_firstCameraMoveTargetPos * linear;
		} else if(m_time >= m_firstCameraTime + m_endWait)
		{
			// For m_endWait seconds after the sweep, the last swept values are held. Ending still
			// lets this frame reposition once.
			m_bEnd = true;
		}

		float rotRadX = m_rotX * Mathf.Deg2Rad;
		float rotRadY = m_rotY * Mathf.Deg2Rad;
		float nx = m_targetPos.x + m_distance * -Mathf.Sin (rotRadY) * Mathf.Cos (rotRadX);
		float ny = m_targetPos.y + m_distance * Mathf.Sin (rotRadX);
		float nz = m_targetPos.z + m_distance * -Mathf.Cos (rotRadY) * Mathf.Cos (rotRadX);
		transform.localPosition = new Vector3(nx, ny, nz);
		transform.localEulerAngles = new Vector3(m_rotX, m_rotY, 0f);
	}

	public bool IsEnd()
	{
		// This stays false until StartAutoCamera has been called and the hold after the sweep has
		// passed.
		return m_IsStart && m_bEnd;
	}
}
