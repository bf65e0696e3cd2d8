/*
 * Fills one chat-list row with its text and names its Button after the id, so id 7 gives
 * "Message_7".
 */
using UnityEngine;

public class OnlineChatListViewItem : MonoBehaviour
{
	[SerializeField]
	private CasinoUILabel m_textLabel;

	public void Init(int id, string text)
	{
		m_textLabel.text = text;

		var button = GetComponent<Button>();
		if (button != null)
		{
			button.SetBtnName(string.Format("Message_{0}", id));
		}
	}
}
