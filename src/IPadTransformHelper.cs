/*
 * On Awake, replaces the local position, rotation and scale with the serialized values, only on
 * the iPad aspect; other screens keep the transform as placed.
 */
using UnityEngine;

public class IPadTransformHelper : MonoBehaviour {
    [SerializeField]
    private Vector3 m_position;
	[SerializeField]
    private Vector3 m_rotation;
	[SerializeField]
    private Vector3 m_scale;

    void Awake() {
        RefreshTransform();
    }

    void RefreshTransform() {
        if (Aspect.screenAspect != Aspect.Kind.IPAD) { return; }

        transform.localPosition = m_position;
        transform.localEulerAngles = m_rotation;
        transform.localScale = m_scale;
    }
}
