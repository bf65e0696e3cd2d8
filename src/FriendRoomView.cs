using UnityEngine;

/// <summary>
/// Entry to a friend's room: the player types the room code the friend was given, and the lobby
/// moves to that room when the server answers.
/// </summary>
public class FriendRoomView : MonoBehaviour
{
	[SerializeField] private UIInput m_codeInput;

	private Camera m_camera;
	private bool m_isOpen = false;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public static FriendRoomView CreateFriendRoomView(Transform parent, Camera camera)
	{
		FriendRoomView view = null;
		Util.GetResourceObject(ref view, "Prefabs/View/Casino/FriendRoomView", parent, Vector3.zero);
		view.transform.localScale = Vector3.one;
		view.m_camera = camera;
		return view;
	}

	public void Show()
	{
		m_isOpen = true;
		m_codeInput.value = string.Empty;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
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
			Hide();
			break;
		case "BtnEnter":
			if (!string.IsNullOrEmpty(m_codeInput.value))
			{
				Singleton<WebSocketManager>.I.Send("send", "join", "code", m_codeInput.value);
				Hide();
			}
			break;
		}
	}
}
