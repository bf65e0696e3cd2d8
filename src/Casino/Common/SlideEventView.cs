/*
 * Turns a mouse drag into per-frame slide deltas and forwards them to the registered slide
 * receivers. Init must run first: it finds the child dispatcher camera and derives a
 * pixel-to-world factor from it. Each Update dispatches input events while any receiver is
 * registered. Once OnTouchStart marks a touch, Update sends the scaled mouse movement since the
 * previous frame. The touch ends on left-button release or OnTouchEnd.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Casino.Common
{
	public class SlideEventView : EventListener
	{
	    private Collider m_Collider = null;
	    // 前回のマウス位置
	    private  Vector3 m_OldStartPos = Vector3.zero;
	    private List<ISlideEventReceiver> m_ReceiverList = new List<ISlideEventReceiver>(); 
        private bool m_IsTouched = false;
        private EventDispatcher m_EventDispatcher = null;
	    private float m_ConvertValue = 0;

        public void Init()
	    {
            m_EventDispatcher = transform.FindChild("SlideEventCamera").GetComponent<EventDispatcher>();
            Camera tmCam = m_EventDispatcher.GetComponent<Camera>();
            // Orthographic size is half the view height in world units, so this factor converts
            // pixels to world units; for example, size 5 on an 800-pixel-high screen gives 10 /
            // 800 = 0.0125.
            m_ConvertValue = (tmCam.orthographicSize * 2) / Screen.height;
	    }


		public void AddReceiver(ISlideEventReceiver receiver)
		{
			// Duplicates are ignored so a receiver gets at most one OnMove per frame.
			if (m_ReceiverList.Contains(receiver))
			{
				return;
			}
			
			m_ReceiverList.Add(receiver);
		}
		
		public void RemoveReceiver(ISlideEventReceiver receiver)
		{
			if (!m_ReceiverList.Contains(receiver))
			{
				return;
			}
			
			m_ReceiverList.Remove(receiver);
		}
		
		void Update()
		{
            // With no receivers the dispatcher is not run either, so no new touch can start.
            if (m_ReceiverList.Count == 0)
            {
                return;
            }
		    m_EventDispatcher.DispatchEvent();
            if (m_IsTouched)
            {
                OnTouchMoveLocal(Input.mousePosition);

                if (Input.GetMouseButtonUp(0))
                {
                    OnTouchEndAction();
                }
            }
		}

	    public override void OnTouchStart(EventDispatcher.MousePosition mPos)
	    {
	        m_IsTouched = true;
	        m_OldStartPos = Input.mousePosition;
	    }

	    public override void OnTouchMove(EventDispatcher.MousePosition mPos)
	    {
	    }

	    public override void OnTouch(EventDispatcher.MousePosition mPos)
	    {
	    }

        public void OnTouchMoveLocal(Vector3 pos)
        {
            // Old minus new, so the delta is opposite to the drag; dragging up 10 pixels yields y
            // = -10 before scaling.
            Vector3 tmMove = m_OldStartPos - pos;
            
            // Receivers whose GetObject returns null are pruned before the loop, so the list is
            // not modified while it is being enumerated.
            m_ReceiverList.RemoveAll((item) => item.GetObject() == null);

            foreach (ISlideEventReceiver receiver in m_ReceiverList)
            {
                receiver.OnMove(new Vector2(tmMove.x, tmMove.y) * m_ConvertValue);
            }

            // The current mouse position becomes the baseline for the next frame's delta.
            m_OldStartPos = Input.mousePosition;
        }

        public override void OnTouchEnd(EventDispatcher.MousePosition mPos)
        {
            OnTouchEndAction();
        }

        private void OnTouchEndAction()
        {
            m_IsTouched = false;
            m_OldStartPos = Vector3.zero;
        }
	}
}
