/*
 * Forwards a tap selection to a configured controller object via SendMessage. The method name
 * comes from fn, and the handler passes itself, so the receiver can read fn, param and target.
 */
using UnityEngine;

namespace Casino.Common
{
	public class SlideListEventHandler : SlideListEventListener
	{
		[SerializeField]protected GameObject	m_controller = null;
		[SerializeField]protected string		m_fn = null;
		[SerializeField]protected string		m_param = null;
		protected GameObject					m_target = null;

		/******************************************************************************************/
		// SetAccessor
		/******************************************************************************************/
		public GameObject	controller	{ set { this.m_controller = value; } }
		public string		fn		{ get { return this.m_fn; } set { this.m_fn = value; } }
		public string		param	{ get { return this.m_param; } set { this.m_param = value; } }

		/******************************************************************************************/
		// GetAccessor
		/******************************************************************************************/
		public GameObject	target	{ get { return this.m_target; } }

		/******************************************************************************************/
		// 更新
		/******************************************************************************************/
		private void Start()
		{
			// target is assigned only in Start, so it is null until Start has run.
			this.m_target = this.gameObject;
		}

		protected override void OnSelect()
		{
			// controller and fn must both be set; the named method receives this handler as its
			// argument.
			this.m_controller.SendMessage(this.m_fn, this);
		}
	}

}
