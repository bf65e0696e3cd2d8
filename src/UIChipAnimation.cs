/*
 * Runs a chip effect. Start enables the Animator and picks one of three animations and a facing at
 * random. After AnimationEndEvent records the current position, Update moves the chip toward a
 * goal at a random x between -0.8 and 0, speeding up as it goes. It hides the sprite once progress
 * passes 1 and destroys the object after 2.
 */
using UnityEngine;

public class UIChipAnimation : MonoBehaviour 
{
	[SerializeField]
	Animator m_animator;
	[SerializeField]
	exSprite m_chipTexture;

	float m_deltaTime;
	float m_addTime = 0.001f;
	float m_addTimeLimit;

	Vector3 m_uiChipFirstPos;
	Vector3 m_uiChipGoalPos;
	bool m_disableFlag;
	float m_randomX;

	bool m_animationEndFlag;

	void Start()
	{
			m_randomX = UnityEngine.Random.Range(-0.8f,0f);
			m_uiChipGoalPos = new Vector3(m_randomX,-2,-5);
			m_addTimeLimit = 0.02f;
			m_animator.transform.gameObject.SetActive(false);
			SetRandomAnimation();
			SetRandomRotation();
	}	

	void SetRandomAnimation() 
	{
			// Integer Range excludes the maximum, so this gives 1, 2 or 3; 1 sets no flag.
			int n_animation = UnityEngine.Random.Range(1,4);
			m_animator.transform.gameObject.SetActive(true);

			if(n_animation != 1) {
				m_animator.SetBool("ShowChipAnimation"+n_animation,true);
			}
	}

	void SetRandomRotation() 
	{
			// Gives -1 or 0: the chip is turned 180 degrees about Y, or left unchanged.
			int n_direction = UnityEngine.Random.Range(-1,1);
			transform.Rotate(0,180*n_direction,0);
			m_chipTexture.transform.parent = m_animator.transform;
	}

	void StarAnimation() 
	{
			if(m_deltaTime > 0.1f) {
					// Starting at 0.001 and growing 30% per frame, the step reaches the 0.02 cap
					// after 12 frames.
					m_addTime *= 1.3f;
			}

			if(m_addTime > m_addTimeLimit) {
				m_addTime = m_addTimeLimit;
			}
			m_deltaTime += Time.deltaTime*0.8f + m_addTime;
			// Vector3.Slerp clamps its factor to 1, so the chip stays at the goal after progress
			// passes 1.
			this.transform.localPosition  = Vector3.Slerp(m_uiChipFirstPos,m_uiChipGoalPos,m_deltaTime);
			if(m_deltaTime > 1 && !m_disableFlag) {
					m_disableFlag = true;
					m_chipTexture.color = Color.clear;
			}else if(m_deltaTime > 2 ) {
					m_deltaTime = 0;
					DestroyThis();
			}
	}

	public void AnimationEndEvent() 
	{
		m_uiChipFirstPos = transform.localPosition;
		m_animationEndFlag = true;
	}

	private void DestroyThis() 
	{
			Destroy(this.gameObject);
	}

	void Update()
	{
			if(m_animationEndFlag) {
					StarAnimation();
			}
	}
}
