/*
 * Sets a pulldown entry's label and names its Button "UIPulldown_" plus the id, for example
 * UIPulldown_3.
 */
using UnityEngine;

public class PulldownListItem : MonoBehaviour
{
	[SerializeField] UILabel m_textLabel;

	public void Init (int id, string text)
	{
		m_textLabel.text = text;
		
		Button button = this.GetComponent(typeof(Button)) as Button;
		if(button != null)
		{
			button.SetBtnName(string.Format("UIPulldown_{0}", id));
		}
	}
}
