/*
 * Popup that shows a visitor's last recorded result by passing it to its single item view, and
 * exposes its camera.
 */
using UnityEngine;

/// <summary>
/// 来場者のステータス表示
/// </summary>
public class ResortCharaStatusView : PopupAbstract
{
	[SerializeField] Camera m_camera = null;
	[SerializeField] ResortCharaStatusItemView m_itemView = null;

	public Camera cam { get { return m_camera; } }

	public void SetLcd(ResortCharaLifeCycleData lcd)
	{
		// Shows only the state stored by the latest SetStatus call on the visitor.
		m_itemView.SetState(lcd.GetLastCharaState());
	}
}
