/*
 * Turns m_meterRate into a horizontal "_MaskTex" offset on every Update, also while editing. In
 * play mode it writes to the renderer's own material, and in the editor to the shared material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PutterGolfMeterView : MonoBehaviour
{
    [SerializeField] float m_meterRate;
  [SerializeField]
  private Renderer m_meterRenderer;
  [SerializeField]
  private float m_meterMinU = 0.18f;
  [SerializeField]
  private float m_meterMaxU = 0.941f;

  public float meterRate
  {
    get
    {
      return this.m_meterRate;
    }
  }

  public void SetMeterRate(float rate)
  {
    this.m_meterRate = rate;
  }

  private void Update()
  {
    float num = (this.m_meterMaxU - this.m_meterMinU) * this.m_meterRate + this.m_meterMinU;
    // Clamps the mapped U to [min, max] and shifts it so a full rate gives offset 0; rate 0 gives
    // 0.18 - 0.941 = -0.761.
    float x = Mathf.Max(Mathf.Min(num, this.m_meterMaxU), this.m_meterMinU) - this.m_meterMaxU;

        if (Application.isPlaying)
        {
            this.m_meterRenderer.material.SetTextureOffset("_MaskTex", new Vector2(x, 0.0f));
        }
        else
    {
      this.m_meterRenderer.sharedMaterial.SetTextureOffset("_MaskTex", new Vector2(x, 0.0f));
    }
  }
}
