/*
 * Each frame, copies the position, rotation and field of view of the camera set in m_targetCamera
 * onto this object and its own Camera.
 */
using UnityEngine;

public class SyncCamera : MonoBehaviour
{
    [SerializeField] private Camera m_targetCamera;
    private Camera m_camera;
    void Awake()
    {
        // Cached once, so Update relies on this object carrying a Camera component.
        m_camera = GetComponent<Camera>();
    }
    void Update()
    {
        transform.position = m_targetCamera.transform.position;
        transform.rotation = m_targetCamera.transform.rotation;
        m_camera.fieldOfView = m_targetCamera.fieldOfView;
    }
}
