using UnityEngine;

/// <summary>
/// The panel that shows the code of a friend room, opened and hidden from its button.
/// </summary>
public class FriendRoomCode : MonoBehaviour
{
	[SerializeField]
	private UILabel m_roomCodeLabel;

	private string m_roomCode;

	public string roomCode { get { return m_roomCode; } }

	public bool isOpen { get { return gameObject.activeSelf; } }

	public static FriendRoomCode CreateFriendRoomCode(Transform parent)
	{
		FriendRoomCode result = null;
		Util.GetResourceObject<FriendRoomCode>(ref result, "Prefabs/View/Casino/FriendRoomCode", parent);
		result.Hide();
		return result;
	}

	public void SetRoomCode(string roomCode)
	{
		m_roomCode = roomCode;
		if (m_roomCodeLabel != null)
		{
			m_roomCodeLabel.text = roomCode;
		}
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
