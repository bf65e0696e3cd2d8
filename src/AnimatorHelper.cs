/*
 * Wraps the Animator on the same object and switches it off once the layer 0 state named "Idle" is
 * past half its normalized time with no play request since the last non-Idle frame. Play and
 * SetTrigger raise a flag and re-enable the Animator, and Update clears the flag whenever the
 * state is not Idle or is still early in Idle.
 */
using UnityEngine;

public class AnimatorHelper : MonoBehaviour
{
    // 対象のアニメーター
	private Animator m_targetAnimator = null;

	void Awake()
    {
		// Stays null if the object has no Animator, and the null checks then make the play calls
		// and the property do nothing.
		m_targetAnimator = this.gameObject.GetComponent<Animator>();
    }

	public RuntimeAnimatorController runtimeAnimatorController
    {
        get
        {
			if(m_targetAnimator == null)
                return null;

			return m_targetAnimator.runtimeAnimatorController;
        }
        set
        {
			if(m_targetAnimator == null)
                return;

			m_targetAnimator.runtimeAnimatorController = value;
        }
    }

	public void Play(string stateName, int layer = -1, float normalizedTime = Mathf.NegativeInfinity)
    {
		if (m_targetAnimator != null)
        {
			// Marks a fresh request so that Update will not switch the Animator off during an Idle
			// that is already past half.
			m_playTrigger = true;
			m_targetAnimator.enabled = true;
			m_targetAnimator.Play (stateName, layer, normalizedTime);
        }        
    }

	public void Play(int stateNameHash, int layer = -1, float normalizedTime = Mathf.NegativeInfinity)
    {
		if (m_targetAnimator != null)
        {
			m_playTrigger = true;
			m_targetAnimator.enabled = true;
			m_targetAnimator.Play (stateNameHash, layer, normalizedTime);
        }
    }

	public void SetTrigger(string name)
    {
		if (m_targetAnimator != null)
        {
			m_playTrigger = true;
			m_targetAnimator.enabled = true;
			m_targetAnimator.SetTrigger (name);
        }
    }

	public void SetTrigger(int id)
    {
		if (m_targetAnimator != null)
        {
			m_playTrigger = true;
			m_targetAnimator.enabled = true;
			m_targetAnimator.SetTrigger (id);
        }
    }

	public void SetSpeed(float speed)
    {
		if (m_targetAnimator != null)
        {
			m_targetAnimator.speed = speed;
        }
    }

    // アイドル終了時に自動でアニメーションを止める処理を入れます
    private bool m_playTrigger = false;

	void Update()
    {
        // Anyステート(0)を止めたい時はIdleステートでアニメーターを止めて下さい。
		if (m_targetAnimator != null && m_targetAnimator.enabled)
        {
            AnimatorStateInfo currentStateInfo = m_targetAnimator.GetCurrentAnimatorStateInfo(0);

            // For example, after SetTrigger("Attack") the Attack state clears the flag, and on
            // returning to Idle the Animator is switched off once normalizedTime exceeds 0.5.
            if (currentStateInfo.IsName("Idle") &&
				currentStateInfo.normalizedTime > 0.5f)
            {
				// A request made while already past half of Idle keeps the flag raised, so the
				// Animator keeps running until the state leaves Idle.
				if (!m_playTrigger)
                {
					m_targetAnimator.enabled = false;
                }
            }
            else
            {
				// Only frames outside Idle, or in its first half, clear the flag.
				m_playTrigger = false;
            }
        }
    }

    /// <summary>
    /// 手動で停止を防ぐ場合に使用(予期せぬ動作する可能性大のため、必ずtrueに。)
    /// </summary>
    public void SetAnimatorActive(bool active)
    {
        m_targetAnimator.enabled = active;
    }

    /// <summary>
    /// アニメーターアクティブ状態取得
    /// </summary>
    public bool IsAnimatorActive()
    {
        return m_targetAnimator.enabled;
    }
}
