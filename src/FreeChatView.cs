using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Free board of the casino floor: the posts the lobby hands over, oldest first, an input line to
/// post, and an alert on the open button while new posts are unread.
/// </summary>
public class FreeChatView : MonoBehaviour
{
	[SerializeField] private GameObject m_window;
	[SerializeField] private GameObject m_chatAlert;
	[SerializeField] private UIInput m_input;
	[SerializeField] private UILabel m_chatLabel;

	private Camera m_camera;
	private bool m_isOpen = false;
	private List<FreeChat> m_freeChats = new List<FreeChat>();

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public void Init(Camera camera)
	{
		m_camera = camera;
		m_window.SetActive(m_isOpen);
	}

	public void Open()
	{
		m_isOpen = true;
		m_window.SetActive(true);
		EnabledChatAlert(false);
		Refresh();
	}

	public void Close()
	{
		m_isOpen = false;
		m_window.SetActive(false);
	}

	public void EnabledChatAlert(bool enabled)
	{
		m_chatAlert.SetActive(enabled);
	}

	/// <summary>
	/// Posts are kept sorted by time; a post already held is replaced.
	/// </summary>
	public void SetFreeChat(FreeChat freeChat)
	{
		m_freeChats.RemoveAll(x => x.id == freeChat.id);
		m_freeChats.Add(freeChat);
		m_freeChats.Sort((a, b) => a.dateTime.CompareTo(b.dateTime));
		Refresh();
	}

	public void RemoveFreeChat(int id)
	{
		m_freeChats.RemoveAll(x => x.id == id);
		Refresh();
	}

	public int GetFreeChatCount()
	{
		return m_freeChats.Count;
	}

	public FreeChat GetFreeChat(int index)
	{
		return m_freeChats[index];
	}

	public void HandleTouchEvent()
	{
		Button button = Singleton<ButtonManager>.I.GetReleasedButton(m_camera);
		if (button == null)
		{
			return;
		}
		switch (button.btnName)
		{
		case "BtnClose":
			Close();
			break;
		case "BtnSend":
			if (!string.IsNullOrEmpty(m_input.value))
			{
				Singleton<WebSocketManager>.I.Send("send", "chatFree", "text", m_input.value);
				m_input.value = string.Empty;
			}
			break;
		}
	}

	private void Refresh()
	{
		var lines = new List<string>();
		foreach (FreeChat freeChat in m_freeChats)
		{
			lines.Add(freeChat.person + " : " + freeChat.text);
		}
		m_chatLabel.text = string.Join("\n", lines.ToArray());
	}
}
