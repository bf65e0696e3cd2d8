/*
 * Copies m_color to this renderer's material every frame. In play mode, renderer.material gives
 * the object its own copy; in edit mode, the shared asset is changed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialColorAnimationHelper : MonoBehaviour
{
    [SerializeField]
    private Color m_color = Color.white;

    void Update()
    {
        if (Application.isPlaying)
        {
            this.renderer.material.color = m_color;
        }
        else
        {
            this.renderer.sharedMaterial.color = m_color;
        }
    }
}
