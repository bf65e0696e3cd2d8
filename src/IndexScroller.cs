/*
 * Drags content along one axis with the mouse or a touch, then lets it glide to a registered index
 * position. HandleTouchEvent must be called each frame with the camera. A press on m_collinder in
 * the Scroller layer starts a drag, and moves add the pointer delta to m_pos. A fast release steps
 * one index. While the button is up, Update pulls m_pos toward the target index, or back into the
 * min and max range when no indices exist. Init clears the indices, and AddIndexPos then registers
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndexScroller : MonoBehaviour {
	
	[System.Serializable]
	public enum Direction
	{
		X,
		Y
	}
	
	[System.Serializable]
	private class PosInfo
	{
		public Vector3 pos;
		public float time;
		
		public PosInfo(Vector3 pos, float time)
		{
			this.pos = pos;
			this.time = time;
		}
	}	
	

	[SerializeField]
	private Direction  m_direction = Direction.Y;
	[SerializeField]
	private Vector3 m_pos;
	[SerializeField]
	private bool m_ngui;
	[SerializeField]
	private float m_minPosValue;
	[SerializeField]
	private float m_maxPosValue;
	private Vector3 m_startPoint;
	private Vector3 m_beforePoint;
	
	[SerializeField]
	private float m_speed;

	[SerializeField]
	private Collider m_collinder;
	
	[SerializeField]
	LinkedList<PosInfo> m_posInfoList = new LinkedList<PosInfo>();
	[SerializeField]
	List<Vector3> m_indexPosList = new List<Vector3>();
	
	/// <summary>
	/// Multiplies the measured release speed.
	/// </summary>
	[SerializeField]
	private float coefficientStart = 1f;
	/// <summary>
	/// Deceleration per second, relative to the current speed.
	/// </summary>
	[SerializeField]
	private float coefficientDown = 10f;
	/// <summary>
	/// Spring strength toward the target: speed equals distance times this value.
	/// </summary>
	[SerializeField]
	private float coefficientOver = 5f;
	
	float GetPosValue(Vector3 vec)
	{
		switch(m_direction)
		{
		case Direction.X:
			return vec.x;
		case Direction.Y:
			return vec.y;
		default:
			return 0;
		}
	}
	
	public float posValue
	{
		get{ return GetPosValue(m_pos); }
	}
	
	void AddPos(float posValue)
	{
		// A zero step leaves the transform untouched.
		if(posValue == 0){ return; }
		switch(m_direction)
		{
		case Direction.X:
			m_pos.x += posValue;
			break;
		case Direction.Y:
			m_pos.y += posValue;
			break;
		}
		// A squared length below 0.01 means the position is within 0.1 of the origin, and the
		// whole vector snaps to zero.
		if(m_pos.sqrMagnitude < 0.01f)
		{
			m_pos = Vector3.zero;
		}		
		
		transform.localPosition = m_pos;
	}
	
	public Collider scrollCollider
	{
		set{ m_collinder = value; }
	}
	
	public bool moving
	{
		get{ return m_moving; }
	}
	
	public int contentCount
	{
		get{ return m_indexPosList.Count; }
	}
	
	public int activeIndex
	{
		get{ return m_activeIndex; }
	}
	
	public int nearIndex
	{
		// Whichever of active and next is closer to m_pos; a tie, or no indices, gives next.
		get{ return IsNearActiveIndex() ? m_activeIndex : m_nextIndex; }
	}
	
	[SerializeField]
	private bool m_moving;
	[SerializeField]
	private int m_activeIndex;
	    /// <summary>
	    /// The index nearest during a drag, or the target chosen by a flick or SetNextIndex.
	    /// </summary>
	    private int m_nextIndex;
    	private bool m_flickFlag;

	public bool isTouch
	{
		get{ return m_touch; }
	}
	
	private bool m_touch;
	
	public void Init(Vector3 startPos, float minPosValue, float maxPosValue)
	{
		m_pos = startPos;
		m_minPosValue = minPosValue;
		m_maxPosValue = maxPosValue;
		transform.localPosition = m_pos;
		m_activeIndex = 0;
		m_nextIndex = 0;
		m_indexPosList.Clear();
	}
	
	public void AddIndexPos(Vector3 indexPos)
	{
		m_indexPosList.Add(indexPos);
	}
	
	Vector3 CameraScreenToWorldPoint(Camera cam)
	{
		Vector3 worldPos = cam.ScreenToWorldPoint(Input.mousePosition);
		if(m_ngui)
		{
			worldPos *= 160;
		}

		return worldPos;
	}
	
	void StartScroll(Camera cam)
	{
		m_beforePoint = m_startPoint = CameraScreenToWorldPoint(cam);
		m_posInfoList.Clear();
		m_posInfoList.AddFirst(new PosInfo(m_beforePoint, Time.time));
		m_speed = 0;
		m_moving = true;		
		m_touch = true;
		m_flickFlag = false;
		// A choice left pending by the previous drag is settled to whichever index is nearer
		// before the new drag.
		if(m_activeIndex != m_nextIndex)
		{
			if(IsNearActiveIndex())
			{
				m_activeIndex = m_nextIndex;
			}else{
				m_nextIndex = m_activeIndex;
			}
		}
    }
    
    bool IsNearActiveIndex()
    {
    	if(m_indexPosList.Count == 0){ return false; }
    	float activeDist = Vector3.SqrMagnitude(m_pos - m_indexPosList[m_activeIndex]);
		float nextDist = Vector3.SqrMagnitude(m_pos - m_indexPosList[m_nextIndex]);
		return activeDist < nextDist;
    }
    
	void CheckNextIndex()
	{
			
		// A tie keeps the earlier index; an empty list gives 0.
		int i=0;
		int nextIndex = 0;
		float dist = float.MaxValue;
		foreach(Vector3 pos in m_indexPosList)
		{
			float w = (pos - m_pos).sqrMagnitude;
			if(w < dist)
			{
				dist = w;
				nextIndex = i;
			}
			i++;
		}
		m_nextIndex = nextIndex;
	}
	
	public int HandleTouchEvent(Camera cam)
	{
    	int nextIndex = -1;	
		if(Input.GetMouseButtonDown(0))
		{
			// Every press clears m_touch; it is set again only when the press hits this collider.
			m_touch = false;
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray.origin,ray.direction, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Scroller")))
			{
				if(hit.collider == m_collinder)
				{
					StartScroll(cam);
					nextIndex = m_nextIndex;
				}
			}
		}
		if(Input.GetMouseButton(0) && m_moving)
		{
			Vector3 nowPoint = CameraScreenToWorldPoint(cam);	
			Vector3 pos = nowPoint - m_beforePoint;
			AddPos(GetPosValue(pos));
			CheckNextIndex();
			m_beforePoint = nowPoint;
			
			// Drops the oldest sample to keep at most 20.
			if(m_posInfoList.Count >= 20)
			{
				m_posInfoList.RemoveLast();
			}
			m_posInfoList.AddFirst(new PosInfo(nowPoint, Time.time));
			nextIndex = m_nextIndex;
		}
		if(Input.GetMouseButtonUp(0) && m_moving)
		{
			m_moving = false;
			Vector3 mousePoint = CameraScreenToWorldPoint(cam);	
			// Speed is taken against the newest sample at least 0.05 s old. If no sample is that
			// old, nothing is measured and -1 is returned.
			float previewTime = Time.time-0.05f;
			
			foreach(PosInfo param in m_posInfoList)
			{
				if(previewTime < param.time){ continue; }
				PosInfo slowParam = param;
				
				// For example, 60 units in 0.1 s gives 600 per second, which with coefficientStart
				// 1 exceeds 500 and counts as a flick. A positive speed steps to the previous
				// index.
				m_speed = GetPosValue(mousePoint - slowParam.pos) / (Time.time-slowParam.time) * coefficientStart;
				if(Mathf.Abs(m_speed) > 500 && m_speed != 0)
				{
					m_flickFlag = true;
					if(m_speed > 0)
					{
						SetNextIndex(m_activeIndex-1);
					}else{
						SetNextIndex(m_activeIndex+1);
					}
				}
				nextIndex = m_nextIndex;
				break;
			}
		}
		return nextIndex;
	}
	
	public void SetNextIndex(int nextIndex)
	{
		// Clamps to the range 0 to Count-1; an empty list yields -1.
		if(nextIndex <= -1)
		{
			nextIndex = 0;
		}
		if(nextIndex >= m_indexPosList.Count)
		{
			nextIndex = m_indexPosList.Count-1;
		}
		m_nextIndex = nextIndex;
		m_activeIndex = nextIndex;
	}
	
	/// <summary>
	/// Jumps immediately. nextIndex must be a valid list index, because it is read unclamped for
	/// the position.
	/// </summary>
	public void SetIndex(int nextIndex)
	{
		SetNextIndex(nextIndex);
		AddPos(GetPosValue(m_indexPosList[nextIndex]) - GetPosValue(m_pos));
	}
	
	public void ForceActiveIndex()
	{
		m_activeIndex = m_nextIndex;
	}
	
	public void NextIndex()
	{
		SetNextIndex(m_activeIndex+1);
	}
	
	public void PrevIndex()
	{
		SetNextIndex(m_activeIndex-1);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While the button is held, HandleTouchEvent moves the content instead.
		if(Input.GetMouseButton(0)){ return; }
		
		float posValue = GetPosValue(m_pos);
		if(m_indexPosList.Count != 0)
		{
			// Replaces any release speed, so a flick acts only through the index it chose. For
			// example, 20 units from the target with coefficientOver 5 gives 100 per second.
			var sumSpeed = ((GetPosValue(m_indexPosList[m_nextIndex]) - posValue)) * coefficientOver;
			m_speed = sumSpeed;			
		}else if(posValue > m_maxPosValue)
		{
			m_speed = (m_maxPosValue - posValue) * coefficientOver;
		}else if(posValue < m_minPosValue)
		{
			m_speed = (m_minPosValue - posValue) * coefficientOver;
		}
		// Below 1 unit per second, motion stops and the target becomes the active index.
		if(Mathf.Abs(m_speed) < 1f)
		{
			m_speed = 0f;
			m_activeIndex = m_nextIndex;
			m_flickFlag = false;
		}
		if(m_speed != 0)
		{
			AddPos(m_speed * Time.deltaTime);
			// At 60 fps with coefficientDown 10, the speed loses about a sixth per frame and is
			// never allowed to cross zero.
			float add = Mathf.Abs(m_speed) * Time.deltaTime * coefficientDown;
			if(m_speed > 0)
			{
				m_speed -= add;
				if(m_speed < 0)
				{
					m_speed = 0;
				}
			}else{
				m_speed += add;
				if(m_speed > 0)
				{
					m_speed = 0;
				}
			}
		}
	}
}
