/*
 * Positions this transform on an orbit around a target point, using a distance, a pitch and a yaw
 * in the same way as the auto camera. SetTargetPos snaps to the default orbit and records that
 * position in m_cameraPos. SetTargetAndCamera then moves the target, recovers distance and angles
 * from the recorded position, tilts higher near the hole, and pulls closer for weaker shots.
 * SetTargetPos should run first, since only it writes m_cameraPos.
 */
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class PutterGolfPlayCamera : MonoBehaviour {
	/// <summary>
	/// Holds the camera position from the last SetTargetPos call. SetTargetAndCamera reads it but
	/// does not update it.
	/// </summary>
	[SerializeField]
	private Vector3 m_cameraPos;
	[SerializeField]
	private Vector3 m_targetPos;
	[SerializeField]
	private float m_defaultDistance;
	[SerializeField]
	private float m_defaultRotX;
	[SerializeField]
	private float m_defaultRotY;
	[SerializeField]
	private float m_distance;
	[SerializeField]
	private float m_rotX;
	[SerializeField]
	private float m_rotY;
	// カップとの距離の閾値
	[SerializeField]
	private float m_hollDistance;
	// パターの威力
	[SerializeField]
	private float m_magnitude;
	// カメラの距離追加最大値
	[SerializeField]
	private float m_addDistanceMax;
	// カメラの角度の最大値
	[SerializeField]
	private float m_addXMax;
	/// <summary>
	/// Targetをセット.
	/// </summary>
	/// <param name="target">Target.</param>
	public void SetTargetPos(Vector3 target)
	{
		m_targetPos = target;
		// プレイカメラを初期位置に
		float rotRadX = m_defaultRotX * Mathf.Deg2Rad;
		float rotRadY = m_defaultRotY * Mathf.Deg2Rad;
		float nx = m_targetPos.x + m_defaultDistance * -Mathf.Sin (rotRadY) * Mathf.Cos (rotRadX);
		float ny = m_targetPos.y + m_defaultDistance * Mathf.Sin (rotRadX);
		float nz = m_targetPos.z + m_defaultDistance * -Mathf.Cos (rotRadY) * Mathf.Cos (rotRadX);
		m_cameraPos = new Vector3(nx, ny, nz);
		transform.localPosition = m_cameraPos;
		transform.localEulerAngles = new Vector3 (m_defaultRotX, m_defaultRotY, 0f);
	}
	/// <summary>
	/// TargetとCameraをセット.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="hollPos">Holl position.</param>
	public void SetTargetAndCamera(Vector3 target, Vector3 hollPos , float magnitude)
	{
		m_targetPos = target;
		float hollDis = Vector2.Distance (new Vector2 (target.x, target.z), new Vector2 (hollPos.x, hollPos.z));
		// カメラとターゲットの距離を計算
		float dist = Vector3.Distance (m_cameraPos, m_targetPos);
		// If m_cameraPos equals the target, this distance is zero and the divisions below give
		// non-finite angles.
		m_distance = dist;
		// カメラからターゲットへの距離X,Z
		float distX = m_cameraPos.x - m_targetPos.x;
		float distY = m_cameraPos.y - m_targetPos.y;
		float distZ = m_cameraPos.z - m_targetPos.z;
		// 傾き（コサイン）
		float cosX = distY / m_distance;
		// 水平アングル：x 
		m_rotX = Mathf.Asin (cosX) * Mathf.Rad2Deg;
		// サイン逆算して角度を求める
		float rotRadX = m_rotX * Mathf.Deg2Rad;
		// This inverts the orbit formula: with the camera at target + (0, 3, 4), distance 5 gives
		// a pitch of about 36.87 and a yaw of -180. Asin keeps the resulting yaw between -270 and
		// -90.
		float sinY = -(distX / (m_distance * Mathf.Cos (rotRadX)));
		// 回転角算出：y360
		m_rotY = -Mathf.Asin (sinY) * Mathf.Rad2Deg - 180f;
		// カメラ位置算出
		transform.localEulerAngles = new Vector3 (m_rotX, m_rotY, 0f);

		// Only the ground-plane (x, z) distance to the hole counts. With m_hollDistance 2 and the
		// ball 0.5 away, pitch rises by 0.75 of m_addXMax.
		if(hollDis < m_hollDistance)
		{
			// 角度調整.
			m_rotX = m_rotX + (m_hollDistance - hollDis) / m_hollDistance * m_addXMax;
		}
		// アドバイス追加：
		if(magnitude > 0.0f && magnitude < this.m_magnitude)
		{
			// Zero or full-strength shots leave the distance unchanged. With m_magnitude 10, a
			// shot of 4 and m_addDistanceMax 3, the camera moves 1.8 closer.
			m_distance = m_distance - (this.m_magnitude - magnitude) / this.m_magnitude * this.m_addDistanceMax;
		}
		rotRadX = m_rotX * Mathf.Deg2Rad;
		float rotRadY = m_rotY * Mathf.Deg2Rad;
		float nx = m_targetPos.x + m_distance * -Mathf.Sin (rotRadY) * Mathf.Cos (rotRadX);
		float ny = m_targetPos.y + m_distance * Mathf.Sin (rotRadX);
		float nz = m_targetPos.z + m_distance * -Mathf.Cos (rotRadY) * Mathf.Cos (rotRadX);
		// カメラアングル調整
		transform.localEulerAngles = new Vector3 (m_rotX, m_rotY, 0f);
		transform.localPosition = new Vector3(nx, ny, nz);
	}
	//--------------------------------------------------------------.
	/// <summary>
	/// 起動処理.
	/// </summary>
	void Start ()
	{
	}
	//--------------------------------------------------------------.
	/// <summary>
	/// フレーム更新.
	/// </summary>
	void Update ()
	{
	}
}
