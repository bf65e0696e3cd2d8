/*
 * Init places the bird at the start point with a pause pending. Once the pause runs out, Update
 * walks it toward the other point at one unit per second, pauses three seconds at each end and
 * turns back. Action restarts the pause and fires the Animator's Action trigger. SetLevel shows
 * the bird only above level 0.
 */
using UnityEngine;

/// <summary>
/// ウミネコ. 卵から生まれたら2点の間を歩き、タップで鳴く
/// </summary>
public class UminekoView : MonoBehaviour
{
	const float WALK_SPEED = 1f;
	const float STAY_TIME = 3f;

	Vector3 m_walkStart;
	Vector3 m_walkEnd;
	Vector3 m_target;
	float m_stayTimer;
	int m_level;
	Animator m_animator;

	public void Init(Vector3 walkStart, Vector3 walkEnd)
	{
		m_walkStart = walkStart;
		m_walkEnd = walkEnd;
		m_target = walkEnd;
		transform.position = walkStart;
		m_stayTimer = STAY_TIME;
		m_animator = GetComponentInChildren<Animator>();
	}

	public void SetLevel(int level, bool init)
	{
		m_level = level;
		gameObject.SetActive(m_level > 0);
	}

	/// <summary>
	/// 卵から生まれる
	/// </summary>
	public void Born(int level)
	{
		SetLevel(level, false);
		transform.position = m_walkStart;
		m_stayTimer = STAY_TIME;
	}

	public bool IsStay()
	{
		return m_stayTimer > 0f;
	}

	/// <summary>
	/// タップされた時のアクション
	/// </summary>
	public void Action()
	{
		if (m_animator != null)
		{
			m_animator.SetTrigger("Action");
		}
		m_stayTimer = STAY_TIME;
	}

	void Update()
	{
		if (m_stayTimer > 0f)
		{
			m_stayTimer -= Time.deltaTime;
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, m_target, WALK_SPEED * Time.deltaTime);
		// Exact equality is reached because MoveTowards returns the target itself once it is
		// within one step.
		if (transform.position == m_target)
		{
			// 端に着いたら一休みして折り返す
			m_target = m_target == m_walkEnd ? m_walkStart : m_walkEnd;
			m_stayTimer = STAY_TIME;
		}
	}
}
