/*
 * A tappable treasure box. Init places it, names its button with the id, and sets the idle
 * animation with all effects off. The first TapAction plays the open sound and animation, removes
 * the pre-open effect, turns on the open effects and destroys the box after the animation ends.
 */
using System.Collections;
using UnityEngine;

public class TakarabakoView : MonoBehaviour
{
    private bool m_open = false;
    [SerializeField] private Button m_button;
    [SerializeField] private Animator m_animator;
    [SerializeField] private GameObject[] m_effect;
    [SerializeField] private GameObject m_objEffectBefore;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int id, Vector3 localPosition)
    {
        transform.localPosition = localPosition;
        m_button.SetBtnName("Takarabako_" + id);
        m_animator.SetBool("Idle", true);
        m_animator.SetBool("Open", false);
        for (int i = 0; i < m_effect.Length; i++)
        {
            m_effect[i].SetActive(false);
        }
    }
    /// <summary>
    /// タップされたら
    /// </summary>
    public void TapAction()
    {
        // m_open makes later taps do nothing, so the sound, the effects and the destroy coroutine
        // each run once.
        if (!m_open)
        {
            Singleton<SoundManager>.I.PlaySound(SoundId.SFX_IDX_073);
            m_open = true;
            m_animator.SetBool("Idle", false);
            m_animator.SetBool("Open", true);
            if (m_objEffectBefore != null)
            {
                Destroy(m_objEffectBefore);
                m_objEffectBefore = null;
            }
            for (int i = 0; i < m_effect.Length; i++)
            {
                m_effect[i].SetActive(true);
            }
            // The object is destroyed once the open animation has finished playing.
            StartCoroutine(DestroyAfterOpen());
        }
    }
    /// <summary>
    /// 宝箱自身を消す
    /// </summary>
    private void DestroyTakarabako()
    {
        Destroy(gameObject);
    }

    private IEnumerator DestroyAfterOpen()
    {
        // Waits one frame so the animator has applied the Open parameter before its state is read;
        // otherwise the idle state could be read as already finished.
        yield return null;
        // Loops until layer 0 is out of any transition and its current state has played through
        // once, reaching a normalized time of 1.
        while (m_animator.IsInTransition(0) || m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }
        DestroyTakarabako();
    }
}
