/*
 * Tells a tap apart from a slide on a list item. During a touch it accumulates absolute move
 * velocity. At touch end it calls OnSelect only if both the accumulated movement and the final
 * vector stay under their limits and the cooldown has elapsed. Subclasses act on the selection by
 * overriding OnSelect.
 */
using UnityEngine;

namespace Casino.Common
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class SlideListEventListener : EventListener
	{
		private float m_Timer;
		private const float m_Interval = 0.3f;
		
		private const float MOVE_LIMIT = 50f;
		private const float VECTOR_LIMIT = 25f;
		//移動レート
		private Vector2 m_TouchMove = Vector2.zero;

		/******************************************************************************************/
		// コールバック
		/******************************************************************************************/

		/// <summary>
		/// 更新処理
		/// </summary>
		private void Update()
		{
			if (m_Timer > 0)
			{
				m_Timer -= Time.deltaTime;
			}
			
		}

		
	
	    public override void OnTouchStart(EventDispatcher.MousePosition mPos)
		{
			m_TouchMove = Vector2.zero;
		}

		public override void OnTouchMove(EventDispatcher.MousePosition mPos)
		{
			// Absolute values are used, so back-and-forth motion still counts; for example, +20
			// then -20 in x adds 40.
			m_TouchMove += new Vector2(Mathf.Abs(mPos.velocity.x), Mathf.Abs(mPos.velocity.y));
		}

		public override void OnTouchEnd(EventDispatcher.MousePosition mPos)
		{
			// Totals such as 30 + 25 = 55 exceed 50 and are treated as a slide, not a selection.
			if (m_TouchMove.x + m_TouchMove.y > MOVE_LIMIT)
			{
				return;
			}

			// The two vector components are summed as signed values and compared with 25.
			if (mPos.vector.x + mPos.vector.y > VECTOR_LIMIT)
			{

				return;
			}

			if (m_Timer > 0)
			{
				return;
			}
			
			// The cooldown is armed before OnSelect, so touch ends within the next 0.3 seconds are
			// ignored.
			m_Timer = m_Interval;
			this.OnSelect();
		}

		public override void OnTouch(EventDispatcher.MousePosition mPos)
		{
		}

		/// <summary>
		/// 選択時の処理
		/// </summary>
		protected virtual void OnSelect()
		{
			
		}
	}

}
