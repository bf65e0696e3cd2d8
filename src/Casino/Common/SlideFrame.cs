/*
 * Scrolls the child "SlideOrigin" transform vertically between a lower and an upper Y limit, with
 * elastic overscroll, inertia and up/down arrow indicators. Init must be called before the other
 * members: it finds the child objects, sets the lower limit and resets the origin to it. Move
 * applies drag deltas, damping them beyond the limits, and arms a short timer. When the timer runs
 * out, Update eases an overscrolled origin back to its limit, or else decays the last move as
 * inertia. Every position change goes through SetPosition, which clamps to the limits widened by a
 * margin and refreshes the arrows.
 */
using System;
using UnityEngine;

namespace Casino.Common
{
	/// <summary>
	/// スライド表示を制御するクラス
	/// </summary>
	public class SlideFrame : MonoBehaviour
	{
		/// <summary>
		/// Gates both Move and Update; while it is false the origin does not move by itself.
		/// </summary>
		private bool m_Enable;
		private Transform m_OriginTrans = null;
		private GameObject m_ArrowUp = null;
		private GameObject m_ArrowDown = null;
		/// <summary>
		/// Re-armed by every Move; Update waits for it to run out, so bounce-back and inertia start
		/// only after drag input pauses for SWIPE_CHECK_INTERVAL.
		/// </summary>
		private float m_Timer;
		private float m_MinY = -300f;	//下限
		private float m_MaxY =  300f;	//上限
		/// <summary>
		/// Last applied move, reused by Update as inertia; zeroed while overscrolled or when
		/// disabled.
		/// </summary>
		private float m_MoveY;
		private bool m_arrowEnable = true;
		
		//減速率
		private readonly float MOVE_DELTA = 0.9f;
		//座標誤差範囲
		private readonly float MOVE_MIN = 1f;
		//座標誤差範囲
		private readonly float MOVE_END_MIN = 0.1f;
		private readonly float SWIPE_CHECK_INTERVAL = 0.05f;
		private readonly float SLIDE_MARGIN = 100f;

		/// <summary>
		/// Invoked from Move on each further upward pull while the origin sits more than 80 units
		/// above the upper limit.
		/// </summary>
		public Action updatingCallback = null;


		public Transform OriginTrans { get { return this.m_OriginTrans; }}


		public void Init(float origin) {
			// Init replaces the lower limit, so SetSlideRange and SetLimit should be called after
			// it.
			this.m_MinY = origin;

			this.m_OriginTrans = this.transform.FindChild("SlideOrigin");
			this.m_ArrowUp = this.transform.FindChild("ArrowUp").gameObject;
			this.m_ArrowDown = this.transform.FindChild("ArrowDown").gameObject;

			this.ResetPosition();
		}

		/// <summary>
		/// 矢印のポジションを設定
		/// </summary>
		/// <param name="posZ"></param>
		public void SetArrowPosZ(float posZ) {
			// Only Z changes; X and Y of both arrows are kept.
			m_ArrowUp.transform.localPosition = new Vector3(m_ArrowUp.transform.localPosition.x, m_ArrowUp.transform.localPosition.y, posZ);
			m_ArrowDown.transform.localPosition = new Vector3(m_ArrowDown.transform.localPosition.x, m_ArrowDown.transform.localPosition.y, posZ);
		}

		/// <summary>
		/// スライド範囲の設定
		/// </summary>
		/// <param name="range">Range.</param>
		public void SetSlideRange(float range)
		{
			// The range is measured from the current lower limit; for example, a minimum of -300
			// and a range of 500 give a maximum of 200.
			this.m_MaxY = m_MinY + range;
		}

		/// <summary>
		/// 待受範囲を設定
		/// </summary>
		public void SetLimit(float minY, float maxY)
		{
			this.m_MinY = minY;
			this.m_MaxY = maxY;
		}

		/// <summary>
		/// 待受有効無効設定
		/// </summary>
		/// <param name="enable">有効無効</param>
		public void SetEnable(bool enable)
		{
			this.m_Enable = enable;

			if (this.m_Enable)
			{	//表示の場合は矢印を表示
				this.ShowArrow();
			}
			else
			{	//表示を隠す場合は矢印も
				// Drops any remaining inertia so the frame does not drift when re-enabled.
				this.m_MoveY = 0;
				this.HideArrow();
			}
		}

		private void ShowArrow()
		{
            if (!m_arrowEnable)
            {
                return;
            }
            if (m_ArrowUp == null || m_ArrowDown == null)
            {
                return;
            }
			// Equal limits leave no room to scroll, so neither arrow is shown; this check comes
			// first and therefore wins over the limit checks below.
			if (m_MinY == m_MaxY)
			{	//リミットの値が変わらない場合は矢印を表示しない
				this.m_ArrowUp.SetActive(false);
				this.m_ArrowDown.SetActive(false);
			}
			else if (this.m_OriginTrans.localPosition.y <= this.m_MinY)
			{	//下限の場合は下矢印のみ
				this.m_ArrowUp.SetActive(false);
				this.m_ArrowDown.SetActive(true);
			}
			else if (this.m_OriginTrans.localPosition.y >= this.m_MaxY)
			{	//上限の場合は上矢印のみ
				this.m_ArrowUp.SetActive(true);
				this.m_ArrowDown.SetActive(false);
			}
			else
			{
				this.m_ArrowUp.SetActive(true);
				this.m_ArrowDown.SetActive(true);
			}
		}
		
		private void HideArrow()
		{
			this.m_ArrowUp.SetActive(false);
			this.m_ArrowDown.SetActive(false);
		}

		/// <summary>
		/// 矢印の有効無効設定
		/// </summary>
		/// <param name="enable">有効無効</param>
		public void SetArrowEnable(bool enable)
		{
			this.m_arrowEnable = enable;
			if (enable)
			{
				this.ShowArrow();
			}
			else
			{
				this.HideArrow();
			}
		}


		/// <summary>
		/// 座標の設定
		/// </summary>
		/// <param name="y">Y座標</param>
		public void SetPosition(float y) {
			// Clamps to the limits widened by SLIDE_MARGIN; for example, with a minimum of 0, y =
			// -150 becomes -100.
			if (y <= m_MinY - SLIDE_MARGIN) {
				this.m_OriginTrans.localPosition = new Vector3(
					this.m_OriginTrans.localPosition.x,
					m_MinY - SLIDE_MARGIN,
					this.m_OriginTrans.localPosition.z);
			}
			else if (y >= m_MaxY + SLIDE_MARGIN) {
				this.m_OriginTrans.localPosition = new Vector3(
					this.m_OriginTrans.localPosition.x,
					m_MaxY + SLIDE_MARGIN,
					this.m_OriginTrans.localPosition.z);
			}
			else
            {
                this.m_OriginTrans.localPosition = new Vector3(
                    this.m_OriginTrans.localPosition.x,
                    y,
                    this.m_OriginTrans.localPosition.z);
            }

			ShowArrow();
		}

		/// <summary>
		/// 座標の取得
		/// </summary>
		/// <returns>Y座標</returns>
		public float GetPosition()
		{
			return this.m_OriginTrans.localPosition.y;
		}

		/// <summary>
		/// 座標のリセット
		/// </summary>
		public void ResetPosition()
		{
			// Places the origin exactly at the lower limit without clamping, and leaves m_MoveY
			// unchanged.
			this.m_OriginTrans.localPosition = new Vector3(
				this.m_OriginTrans.localPosition.x,
				m_MinY,
				this.m_OriginTrans.localPosition.z);

			ShowArrow();
		}
		
		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="moveY">移動方向</param>
		public void Move(float moveY)
		{
			if (!this.m_Enable)
			{
				return;
			}
			
			if (m_OriginTrans == null)
			{
				return;
			}

			// Beyond a limit, a move that pushes further out is scaled by rate squared. For
			// example, 50 units past the maximum gives rate (100 - 50) / 100 = 0.5, so the move
			// shrinks to a quarter. At 100 units past, the move becomes 0.
			if (m_OriginTrans.localPosition.y > this.m_MaxY && moveY < 0)
			{
				if (m_OriginTrans.localPosition.y > this.m_MaxY + 80 && this.updatingCallback != null)
				{
					updatingCallback();
				}

				float rate = (SLIDE_MARGIN - (m_OriginTrans.localPosition.y - m_MaxY)) / SLIDE_MARGIN;
				moveY *= rate * rate;
			}
			else if (m_OriginTrans.localPosition.y < this.m_MinY && moveY > 0)
			{
				float rate = (SLIDE_MARGIN - (m_MinY - m_OriginTrans.localPosition.y)) / SLIDE_MARGIN;
				moveY *= rate * rate;
			}

			// Y decreases by moveY, so positive moves scroll the origin down.
			SetPosition(m_OriginTrans.localPosition.y - moveY);
			this.m_MoveY = moveY;
			
			//時間をリセットする
			this.m_Timer = SWIPE_CHECK_INTERVAL;
		}
		
		/// <summary>
		/// 更新処理
		/// </summary>
		private void Update()
		{
			//フリック操作を受け付けない状態なら無処理
			if (!m_Enable)
			{
				return;
			}
			
			// Update does nothing else until the timer set by Move has run out.
			if (m_Timer > 0)
			{	//タイマーが有効なら加算される時間をマイナス
				this.m_Timer -= Time.deltaTime;
				return;
			}
			
			if (this.m_OriginTrans.localPosition.y > this.m_MaxY)
			{	//上限の場合
				//移動量を停止
				this.m_MoveY = 0;
				
				// Each frame moves back 20% of the overshoot; 50 units above becomes 40, then 32.
				// The origin snaps onto the limit once the step drops below 0.1, that is, once the
				// overshoot is under 0.5.
				float delta = this.m_OriginTrans.localPosition.y - this.m_MaxY;
				delta *= 0.2f;
				
				//判定はデルタ
				if (Mathf.Abs(delta) < this.MOVE_END_MIN)
				{
					this.SetPosition(m_MaxY);
				}
				else
				{
					this.SetPosition(this.m_OriginTrans.localPosition.y - delta);
				}
			}
			else if (this.m_OriginTrans.localPosition.y < this.m_MinY)
			{	//下限の場合
				//移動量を停止
				this.m_MoveY = 0;
				
				// Here delta is negative, so subtracting it moves the origin up toward the lower
				// limit.
				float delta = this.m_OriginTrans.localPosition.y - this.m_MinY;
				delta *= 0.2f;
				
				//判定はデルタ
				if (Mathf.Abs(delta) < this.MOVE_END_MIN)
				{
					this.SetPosition(m_MinY);
				}
				else
				{
					this.SetPosition(this.m_OriginTrans.localPosition.y - delta);
				}
			}
			else
			{
				//移動量を減衰させる
				this.m_MoveY *= this.MOVE_DELTA;
				// Inertia is multiplied by 0.9 each frame; a move of 10 falls below 1 and stops
				// after 22 frames.
				if (Mathf.Abs(this.m_MoveY) < this.MOVE_MIN)
				{
					this.m_MoveY = 0;
					return;
				}

				this.SetPosition(m_OriginTrans.localPosition.y - m_MoveY);
			}
		}
		
		/******************************************************************************************/
		// アレンジ
		/******************************************************************************************/
		public void setArrowUpPosition(float Y)
		{
            m_ArrowUp.transform.localPosition = new Vector3(m_ArrowUp.transform.localPosition.x,
                            Y,
                            m_ArrowUp.transform.localPosition.z);
		}
        public void setArrowDownPosition(float Y)
        {
            m_ArrowDown.transform.localPosition = new Vector3(m_ArrowDown.transform.localPosition.x,
                            Y,
                            m_ArrowDown.transform.localPosition.z);
        }
        /// <summary>
        /// Only the "Icon" children of the two arrows change layer; the arrows themselves keep
        /// theirs.
        /// </summary>
        public void setLayer(string layerName)
        {
            m_ArrowUp.transform.FindChild("Icon").gameObject.layer = LayerMask.NameToLayer(layerName);
            m_ArrowDown.transform.FindChild("Icon").gameObject.layer = LayerMask.NameToLayer(layerName);
        }
    }
}
