/*
 * Moves an object back and forth along local x between two bounds. Init picks a random start
 * inside the range, and each SetPath picks an end on the opposite side. Update lerps toward that
 * end over the total time, then starts a new leg from where it stopped.
 */
using System;
using UnityEngine;

public class UserDecorationMove : MonoBehaviour {

	[SerializeField] float m_startX;
	[SerializeField] float m_endX;
	[SerializeField] float m_endRatio;
	[SerializeField] float m_minX;
	[SerializeField] float m_maxX;
	
	[SerializeField] float m_totalTime;
	[SerializeField] float m_time;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		m_time += Time.deltaTime;

		if(m_time >= m_totalTime){
			// The end just reached becomes the next start, so the next leg heads back the other
			// way.
			SetPath(m_endX, m_endRatio);
			return;
		}

		// m_time / m_totalTime runs from 0 to 1 across one leg.
		float x = Mathf.Lerp(m_startX, m_endX, m_time/m_totalTime);

		transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
		// Yaw is 180 when heading toward larger x and 0 otherwise.
		transform.localEulerAngles = new Vector3(0f, m_startX<m_endX?180f:0f, 0f);
	}

	public void Init(float minX, float maxX, float totalTime){
		m_minX = minX;
		m_maxX = maxX;
		m_totalTime = totalTime;

		float startRatio = UnityEngine.Random.Range(0f, 1f);
		float startX = startRatio * (m_maxX-m_minX) + m_minX;
		
		SetPath(startX, startRatio);
	}

	public void SetPath(float startX, float startRatio){
		
		float end = 0f;
		// A start past the midpoint heads to the low 0–0.3 band, otherwise to the high 0.7–1 band.
		// With bounds 0..10 and start ratio 0.8 (x = 8), an end ratio of 0.2 gives end x = 2.
		if(startRatio > 0.5f){
			m_endRatio = UnityEngine.Random.Range(0f, 0.3f);
			end = m_endRatio * (m_maxX-m_minX) + m_minX;
		}else{
			m_endRatio = UnityEngine.Random.Range(0.7f, 1f);
			end = m_endRatio * (m_maxX-m_minX) + m_minX;
		}

		m_startX = startX;
		m_endX = end;
		m_time = 0f;
		
		transform.localPosition = new Vector3(startX, transform.localPosition.y, transform.localPosition.z);
		transform.localEulerAngles = new Vector3(0f, m_startX<m_endX?180f:0f, 0f);
	}
}
