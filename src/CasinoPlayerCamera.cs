using UnityEngine;

/// <summary>
/// カジノ内のプレイヤーカメラ管理コンポーネント.
/// </summary>
public class CasinoPlayerCamera : MonoBehaviour
{
    /// <summary>
    /// mainカメラ.
    /// </summary>
    [SerializeField] private Camera m_camera;
    /// <summary>
    /// RayCast用カメラ.
    /// </summary>
    [SerializeField] private Camera m_rayCamera;

    /// <summary>
    /// カメラターゲット.
    /// </summary>
    [SerializeField]
    private GameObject m_target;
    /// <summary>
    /// カメラ.
    /// </summary>
    [SerializeField]
    private float m_distanceX = 5.0f;
    [SerializeField]
    private float m_distanceY = 3.0f;
    [SerializeField]
    private float m_distanceZ = -5.0f;
    /// <summary>
    /// ターゲット.
    /// </summary>
    [SerializeField]
    private float m_targetY = 1.0f;
    /// <summary>
    /// mainカメラ.
    /// </summary>
    public Camera mainCamera { get { return m_camera; } }

    /// <summary>
    /// rayカメラ.
    /// </summary>
    public Camera rayCamera { get { return m_rayCamera; } }

    /// <summary>
    /// ターゲットセット.
    /// </summary>
    public void SetTarget(GameObject target)
    {
        m_target = target;
    }
    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {

    }

    /// <summary>
    /// ターゲットに合わせて位置を更新する
    /// </summary>
    private void UpdatePlayerPosition()
    {
        // The offset is on world axes and does not turn with the target. A target at the origin
        // puts this object at (5, 3, -5).
        transform.position = new Vector3(m_target.transform.position.x + m_distanceX,
            m_target.transform.position.y + m_distanceY,
            m_target.transform.position.z + m_distanceZ);
    }

    private void UpdateCameraPosition()
    {
        // Only the position is copied; the main camera keeps its own rotation.
        m_camera.transform.position = transform.position;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        // Without a target nothing moves.
        if (m_target != null)
        {
            // Moved before LookAt, so the view direction is computed from this frame's position.
            UpdatePlayerPosition();
            Vector3 pos = m_target.transform.position;
            // Aims above the target's pivot, e.g. at (0, 1, 0) for a target at the origin.
            pos.y += m_targetY;
            transform.LookAt(pos);
            UpdateCameraPosition();
        }
    }
}
