/*
 * Flies the object from the start position to the goal along the same accelerating curve as the
 * chip animation, starting on the first Update, and destroys it once progress passes 2. Both
 * positions stay at the origin until SetStartPos and SetGoalPos are called.
 */
using UnityEngine;

public class UICollectAnimation : MonoBehaviour 
{
	float m_deltaTime;
	float m_addTime = 0.001f;
	float m_addTimeLimit;
	Vector3 m_collectStartPos;
	Vector3 m_collectGoalPos;
	bool m_disableFlag;
	float m_randomX;
	
	void Start()
	{
		m_addTimeLimit = 0.02f;
	}	
	
	public void SetStartPos(Vector3 startPos) 
	{
		m_collectStartPos = startPos;
	}

	public void SetGoalPos(Vector3 goalPos) 
	{
		m_collectGoalPos = goalPos;
	}

	void StarAnimation() 
	{
			if(m_deltaTime > 0.1f) {
				m_addTime *= 1.3f;
			}
			
			if(m_addTime > m_addTimeLimit) {
				m_addTime = m_addTimeLimit;
			}
			m_deltaTime += Time.deltaTime*0.8f + m_addTime;
			this.transform.localPosition  = Vector3.Slerp(m_collectStartPos,m_collectGoalPos,m_deltaTime);
			if(m_deltaTime > 1 && !m_disableFlag) {
				m_disableFlag = true;
			}else if(m_deltaTime > 2 ) {
				m_deltaTime = 0;
				DestroyThis();
			}
	}
	
	private void DestroyThis() 
	{
			Destroy(this.gameObject);
	}
	
	void Update()
	{
			StarAnimation();
	}
}
