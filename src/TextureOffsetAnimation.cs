/*
 * Scrolls the material's main texture offset by a fixed step every frame, keeping each axis within
 * 0 to 1.
 */
using UnityEngine;

public class TextureOffsetAnimation : MonoBehaviour {
  [SerializeField] float m_moveSpeedU = -0.003f;//横方向移動速度
  [SerializeField] float m_moveSpeedV =  0.003f;//縦方向移動速度
  float m_offsetU0;
  float m_offsetV0;

  void Update () {
    m_offsetU0 += m_moveSpeedU;
    m_offsetV0 += m_moveSpeedV;
    // The offset wraps once per frame. For example, U at 0.001 plus -0.003 gives -0.002, which
    // wraps to 0.998.
    if(m_offsetU0 >= 1.0f) {
      m_offsetU0 -= 1;
    } else if (m_offsetU0 < 0.0f) {
      m_offsetU0 += 1;
    }

    if(m_offsetV0 >= 1.0f) {
      m_offsetV0 -= 1;
    } else if (m_offsetV0 < 0.0f) {
      m_offsetV0 += 1;
    }

    renderer.material.SetTextureOffset ("_MainTex", new Vector2(m_offsetU0, m_offsetV0));
  }
}
