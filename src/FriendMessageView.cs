/*
 * Shows the message thread with one friend and sends new messages. GetFriendMessageList stores the
 * friend's id, clears the label and requests the list. Both that reply and the reply to a sent
 * message are parsed into lines and redrawn, so the label shows the server's latest copy. Button
 * input is ignored while a message is being sent, and Close hides the object and runs the caller's
 * callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messages with one mutual friend, oldest first, and the line to write a new one when the
/// player may write.
/// </summary>
public class FriendMessageView : MonoBehaviour
{
	[SerializeField] private UILabel m_messageLabel;
	[SerializeField] private UIInput m_input;
	[SerializeField] private GameObject m_inputButton;

	private int m_toUserId;
	private bool m_isOpen = false;
	private bool m_isSending = false;
	private Action m_onClose;
	private List<string> m_messages = new List<string>();

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public void Open(Action onClose)
	{
		m_onClose = onClose;
		m_isOpen = true;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
		if (m_onClose != null)
		{
			m_onClose();
			// Cleared so that a second Close does not call it again.
			m_onClose = null;
		}
	}

	public void ShowInputButton()
	{
		m_inputButton.SetActive(true);
	}

	public void HiddenInputButton()
	{
		m_inputButton.SetActive(false);
	}

	public void GetFriendMessageList(int toUserId)
	{
		m_toUserId = toUserId;
		// Clearing and drawing first keeps the previous friend's messages from showing while the
		// request is out.
		m_messages.Clear();
		Draw();
		Singleton<NetworkManager>.I.Post("/ajax/friend/messagelist", new string[] { "id", toUserId.ToString() }, null, (res) =>
		{
			ParseMessages(res);
		});
	}

	private void ParseMessages(Dictionary<string, object> res)
	{
		m_messages.Clear();
		// A reply without a messages list leaves the view empty.
		var messages = res.ContainsKey("messages") ? res["messages"] as List<object> : null;
		if (messages != null)
		{
			foreach (object message in messages)
			{
				var dic = message as Dictionary<string, object>;
				// Each message becomes one line: the user name, a spaced colon, then the text.
				m_messages.Add(Util.ParseString(dic, "userName") + " : " + Util.ParseString(dic, "text"));
			}
		}
		Draw();
	}

	private void Draw()
	{
		m_messageLabel.text = string.Join("\n", m_messages.ToArray());
	}

	public void HandleTouchEvent(Camera camera)
	{
		Button button = Singleton<ButtonManager>.I.GetReleasedButton(camera);
		// While a send is pending, every button is ignored, close included.
		if (button == null || m_isSending)
		{
			return;
		}
		switch (button.btnName)
		{
		case "BtnClose":
			Close();
			break;
		case "BtnSendMessage":
			// Empty input sends nothing.
			if (string.IsNullOrEmpty(m_input.value))
			{
				break;
			}
			m_isSending = true;
			Singleton<NetworkManager>.I.Post("/ajax/friend/message", new string[] { "id", m_toUserId.ToString(), "text", m_input.value }, null, (res) =>
			{
				m_isSending = false;
				// The input is cleared only on success, so on error the text stays for another
				// try.
				m_input.value = string.Empty;
				ParseMessages(res);
			}, (error, code) =>
			{
				m_isSending = false;
			});
			break;
		}
	}
}
