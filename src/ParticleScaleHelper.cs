using UnityEngine;

/// <summary>
/// パーティクルは大きさのパラメータを持っているが、
/// ScaleをTransform上で弄っても大きさが変わらないので、
/// ヒエラルキーの中でパーティクルの大きさパラメータを拾って
/// Scaleの変化に合わせて大きさパラメータを弄るスクリプト。
/// </summary>
[ExecuteInEditMode]
public class ParticleScaleHelper : MonoBehaviour
{
    // 親のtransform
	private Transform m_cachedTrans;

    // 複数の小さなエフェクトが組み合わさって
    //１つのエフェクトができている。
    // その１つ１つのエフェクトのパラメータを
    // リスト化したもの。
    private ParticleSystem[] m_particleSystems;

    // 現在のスケール値
	private float m_currentScaleRate = 1f;

    // Reflesh時点のパーティクルの値と、その時のスケール値
    private float[] m_baseSizes;
    private float[] m_baseSpeeds;
    private float m_baseScaleRate = 1f;

	void Start()
	{
        Reflesh();
	}

    /// <summary>
    /// skilleffectsの大きさが後々変わることも想定して
    /// 大きさのパラメータを負う起動オブジェクトをキャッシュする関数。
    /// ゲーム起動時に呼ぶ。
    /// </summary>
    public void Reflesh()
    {
        m_cachedTrans = this.transform;
        // Inactive children are included. Systems added later are scaled only after Reflesh is
        // called again.
        m_particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        m_baseScaleRate = m_currentScaleRate;
        m_baseSizes = new float[m_particleSystems.Length];
        m_baseSpeeds = new float[m_particleSystems.Length];
        for (int i = 0; i < m_particleSystems.Length; i++)
        {
            m_baseSizes[i] = m_particleSystems[i].startSize;
            m_baseSpeeds[i] = m_particleSystems[i].startSpeed;
        }
		// Authored particle sizes are taken to be at scale 1. A lossy scale of 2 at start doubles
		// them.
		SetScale(m_cachedTrans.lossyScale);
    }
	
    // 親オブジェクトのスケールを管理してパーティクルの大きさのパラメータをいじる。
	void Update () 
	{
		if( m_cachedTrans != null ){
            // With ExecuteInEditMode this also runs in the editor, so changing scale there
            // rewrites the particle values.
            float scale = CalcScaleRate(m_cachedTrans.lossyScale);
			if( m_currentScaleRate != scale ){
				SetScale( scale );
			}
		}
	}
	
    /// <summary>
    /// スケールの大きさから、X、Y、Zのスケールで最大のものを返す。
    /// </summary>
    /// <param name="scale"></param>
    /// <returns></returns>
	float CalcScaleRate(Vector3 scale)
	{
		// Non-uniform scale uses the largest axis. (1,3,1) gives 3.
		return Mathf.Max( new float[]{ scale.x, scale.y, scale.z } );
	}
	   
    /// <summary>
    /// パーティクルの大きさ
    /// </summary>
    void SetScale(Vector3 newScale)
    {
        float newScaleRate = CalcScaleRate(newScale);
        SetScale(newScaleRate);
    }

    /// <summary>
    /// 大きさパラメータをいじる関数
    /// </summary>
    void SetScale( float newScaleRate )
    {
        if (m_particleSystems == null) return;
        if (newScaleRate != m_currentScaleRate)
        {
            // The change is applied as a ratio to the values stored at Reflesh. Going from 1 to 2
            // turns startSize 0.5 into 1.0, and going back to 1 restores 0.5.
            float sizeDelta = Mathf.Clamp(newScaleRate / m_baseScaleRate, 0f, float.MaxValue);
            for (int i = 0; i < m_particleSystems.Length; i++)
            {
                var part = m_particleSystems[i];
                part.startSize = Mathf.Clamp(m_baseSizes[i] * sizeDelta, 0f, float.MaxValue);
                part.startSpeed = Mathf.Clamp(m_baseSpeeds[i] * sizeDelta, 0f, float.MaxValue);
            }
            m_currentScaleRate = newScaleRate;
        }
    }

}
