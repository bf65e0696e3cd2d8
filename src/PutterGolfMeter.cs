/*
 * Drives a power gauge by sliding the "_MaskTex" texture offset of the gauge material from
 * m_minOffset up toward zero over time. FixedUpdate first waits for the online putter golf sprite
 * bundle to load. Then it applies the meter background sprite and material, derives m_minOffset
 * from the gauge texture width, and resets the gauge. PlayStart arms the Power state, and
 * StopPower or StopImpact freeze the gauge so PowerRate can be read. If the gauge fills before a
 * stop, the meter resets and invokes OnCanceled.
 */
using System;
using UnityEngine;

public class PutterGolfMeter : MonoBehaviour {
    [SerializeField]
    private SpriteRenderer m_PowerGauge;
    [SerializeField]
    private float m_PowerSpeed = 0.5f;
    private float m_defaultPowerSpeed = 0.5f;
    [SerializeField]
    private float m_meterSize = 700f;
    private float m_elapsedTime;
    private float m_minOffset = -0.774f;
    private PutterGolfMeter.State m_State;
    [SerializeField]
    private SpriteRenderer m_meterRenderer;
    private bool m_isSetted;


    public Action OnCanceled;

    public float PowerRate
    {
        // Maps the current offset back to a 0..1 fill; for example, with m_minOffset -0.5 and an
        // offset of -0.125, (-0.5 + 0.125) / -0.5 gives 0.75.
        get { return Mathf.Abs((m_minOffset - m_PowerGauge.material.GetTextureOffset("_MaskTex").x) / m_minOffset); }
    }

    private void FixedUpdate()
    {
        if (!m_isSetted && Singleton<AssetBundleManager>.I.IsLoaded(AssetBundleLabel.Sprites__OnlinePutterGolf))  {
            m_meterRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlinePutterGolf, "meter_BG");
            m_meterRenderer.material = Singleton<AssetBundleManager>.I.Get<Material>(AssetBundleLabel.Sprites__OnlinePutterGolf, "GolfMeter");

            Util.RefreshShader(m_meterRenderer.gameObject);
            // The start offset is the negative share of the texture width the meter covers; for
            // example, 700 over a 1024-wide texture gives about -0.684.
            m_minOffset = -(m_meterSize / m_PowerGauge.material.mainTexture.width);
            // Keeps the configured speed as the base that SetPowerSpeedRate scales, so repeated
            // rate changes do not compound.
            m_defaultPowerSpeed = m_PowerSpeed;

            Reset();
            m_isSetted = true;
        }

        // Time accumulates in every state, but PlayStart zeroes it through InitParameter, so the
        // fill is measured from the start of play.
        m_elapsedTime += Time.deltaTime;

        switch (this.m_State)
        {
            case PutterGolfMeter.State.Power:
                // Fill fraction of the gauge; at speed 0.5 it reaches 1 after 2 seconds of Power.
                float num = this.m_PowerSpeed * this.m_elapsedTime;
                if ((double)num <= 1.0)
                {
                    this.m_PowerGauge.material.SetTextureOffset("_MaskTex", new Vector2(num * Mathf.Abs(this.m_minOffset) + this.m_minOffset, 0.0f));
                    break;
                }
                else
                {
                    // The gauge filled with no stop, so it returns to empty and Stop before the
                    // cancel callback runs.
                    Reset();

                    if (OnCanceled != null) {
                        OnCanceled();
                    }
                    
                    break;
                }
        }
    }

  public void Reset()
  {
    this.InitPosition();
    this.InitParameter();
  }

  private void InitPosition()
  {
    this.m_PowerGauge.material.SetTextureOffset("_MaskTex", new Vector2(this.m_minOffset, 0.0f));
  }

  private void InitParameter()
  {
    this.m_State = PutterGolfMeter.State.Stop;
    this.m_elapsedTime = 0.0f;
  }

    private float GetImpactLeftPointX() {
        return 0f;
    }

    public void PlayStart(Action onCanceled) {
        InitPosition();
        InitParameter();
        OnCanceled = onCanceled;
        m_State = PutterGolfMeter.State.Power;
    }

    public void StopPower() {
        m_State = PutterGolfMeter.State.Stop;
    }

    public void StopImpact() {
        m_State = PutterGolfMeter.State.Stop;
    }

    public void SetPowerSpeedRate(float rate) {
      // For example, rate 2 on a base of 0.5 gives speed 1, filling the gauge in 1 second.
      m_PowerSpeed = m_defaultPowerSpeed * rate;
      }

  private enum State
  {
    Stop,
    Power,
  }
}
