/*
 * Drives an Animator by remembering the last requested trigger or bool state and pushing it into
 * the Animator whenever that is possible. Init finds or adds the Animator and asks a subclass for
 * the controller. SetTrigger and SetBool record a request and call the refresh methods, which do
 * nothing while this component is disabled, the controller is missing or ExtensionMethod.GetActive
 * rejects the object. OnEnable replays whatever is still recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation再生用
/// </summary>
public abstract class AnimatorAbstract : MonoBehaviour
{
    /// <summary>
    /// Animatorの登録取得
    /// </summary>
	public Animator motionAnimator
    {
        get
        {
            return m_motionAnimator;
        }
    }

    /// <summary>
    /// 速度
    /// </summary>
	public float speed
    {
        get
        {
			return m_motionAnimator.speed;
        }
        set
        {
			m_motionAnimator.speed = value;
        }
    }

    /// <summary>
    /// Animatorの登録
    /// </summary>
    protected Animator m_motionAnimator = null;
    /// <summary>
    /// Set by OnEnable and OnDisable; while false both refresh methods return early, so requests
    /// made meanwhile wait for OnEnable.
    /// </summary>
    private bool m_activeAnimator = true;

    /// <summary>
    /// アニメ名リスト
    /// </summary>
    protected List<string> m_animNameList = new List<string>();

    /// <summary>
    /// animatorを取得と初期化
    /// </summary>
    public virtual void Init(int id, int charaId)
    {
		// An Animator given earlier through AttachAnimator is kept; otherwise one on this object
		// is reused, or added if there is none.
		if (m_motionAnimator == null)
        {
			m_motionAnimator = this.gameObject.GetComponent<Animator>();
			if (m_motionAnimator == null)
            {
				m_motionAnimator = this.gameObject.AddComponent<Animator>();
            }
        }
        
        m_motionAnimator.cullingMode = AnimatorCullingMode.BasedOnRenderers;

        // Stays null if the subclass finds no controller, so the Animator is then left without one
        // and both refresh methods return early.
        RuntimeAnimatorController animationController = null;
        GetRuntimeAnimatorController(ref animationController, id, charaId);
        m_motionAnimator.runtimeAnimatorController = animationController;

        // Zero-delta updates evaluate the new controller without advancing time.
        m_motionAnimator.Update(0.0f);
        m_motionAnimator.Update(0.0f);
    }

    public virtual void AttachAnimator(Animator animator)
    {
        m_motionAnimator = animator;
    }

    public abstract void GetRuntimeAnimatorController(ref RuntimeAnimatorController animationController, int id, int charaId);

    private string m_currentTriggerName = null;
    /// <summary>
    /// 現在のトリガー名
    /// </summary>
    public string currentTriggerName { get { return m_currentTriggerName; } }
    /// <summary>
    /// Animatorの状態を指定して遷移 持ちまわしのためにトリガーを使用
    /// </summary>
    public void SetTrigger(string name)
    {
        // Only a still pending name is ignored: once RefreshTrigger fires a trigger it clears the
        // name, so asking for the same trigger again fires it again.
        if (name == m_currentTriggerName)
        {
            return;
        }

        m_currentTriggerName = name;
        // Clearing the state also makes the following RefreshAnimatorBool return early.
        m_currentState = null; // 前回の指定を解除.
        m_changeStateAction = null;

        RefreshAnimatorBool();
        RefreshTrigger();
    }

    private string m_currentState;
    /// <summary>
    /// 現在のステート名
    /// </summary>
    public string currentState { get { return m_currentState; } }
    /// <summary>
    /// Animatorの状態を指定して遷移 持ちまわしのためにboolを使用
    /// </summary>
    public void SetBool(string setState, Action changeStateAction = null)
    {
        m_currentTriggerName = null;
        m_currentState = setState;

        // Every state ever passed here stays in the list, so later calls can reset it to false.
        if (m_animNameList.Find(x => x == setState) == null)
        {
            m_animNameList.Add(setState);
        }

        m_changeStateAction = changeStateAction;

        RefreshAnimatorBool();
    }

    /// <summary>
    /// トリガーの再取得
    /// </summary>
    protected void RefreshTrigger()
    {
        // When skipped, the trigger name is kept and fired later by OnEnable.
        if (!m_activeAnimator || m_motionAnimator == null || string.IsNullOrEmpty(m_currentTriggerName) || m_motionAnimator.runtimeAnimatorController == null || 
			!ExtensionMethod.GetActive(m_motionAnimator.gameObject))
        {
            return;
        }

        m_motionAnimator.SetTrigger(m_currentTriggerName);
        // 再設定を防止するためクリア.
        m_currentTriggerName = null;
    }

    Action m_changeStateAction = null;
    /// <summary>
    /// Boolのリフレッシュ
    /// </summary>
    protected void RefreshAnimatorBool()
    {
        if (!m_activeAnimator || m_motionAnimator == null || string.IsNullOrEmpty(m_currentState) || m_motionAnimator.runtimeAnimatorController == null || 
			!ExtensionMethod.GetActive(m_motionAnimator.gameObject))
        {
            return;
        }

        // Exactly one listed bool ends true; with the list ["Idle", "Run"], SetBool("Run") sets
        // Idle false and Run true.
        for (int i = 0; i < m_animNameList.Count; ++i)
        {
            if (m_currentState == m_animNameList[i])
            {
                m_motionAnimator.SetBool(m_animNameList[i], true);
            }
            else
            {
                m_motionAnimator.SetBool(m_animNameList[i], false);
            }
        }

        // The callback is not cleared here, so it runs again on every successful refresh,
        // including each OnEnable.
        if (m_changeStateAction != null)
        {
            m_changeStateAction();
        }
    }

    /// <summary>
    /// Bools are reapplied on every enable, while a trigger is fired only if it is still pending.
    /// </summary>
    void OnEnable()
    {
        m_activeAnimator = true;
        RefreshAnimatorBool();
        RefreshTrigger();
    }

    void OnDisable()
    {
        m_activeAnimator = false;
    }
}
