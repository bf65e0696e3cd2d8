using UnityEngine;

/// <summary>
/// One player in the friend lists: their buttons carry the player's id, and follow or unfollow
/// shows as their follow status allows; mutual friends can be messaged.
/// </summary>
public class FriendTmpView : MonoBehaviour
{
	[SerializeField] private UILabel m_userIdLabel;
	[SerializeField] private Button m_btnUserStatus;
	[SerializeField] private Button m_btnResort;
	[SerializeField] private Button m_btnFollow;
	[SerializeField] private Button m_btnUnfollow;
	[SerializeField] private Button m_btnMessage;
	[SerializeField] private GameObject m_alertObject;

	private UserFriend m_friend;

	public UserFriend friend
	{
		get { return m_friend; }
	}

	public void SetUserData(UserFriend friend, bool isMutual)
	{
		m_friend = friend;
		m_userIdLabel.text = friend.uid.ToString();
		m_btnUserStatus.SetBtnName("BtnUserStatus_" + friend.uid);
		m_btnResort.SetBtnName("BtnFriendResort_" + friend.uid);
		m_btnFollow.SetBtnName("BtnFollowUser_" + friend.uid);
		m_btnUnfollow.SetBtnName("BtnUnfollowUser_" + friend.uid);
		// Only a mutual friend can be written to; anyone else's button says so instead.
		m_btnMessage.SetBtnName(isMutual ? "BtnMessageUser_" + friend.uid : "BtnMessageNo");

		bool following = friend.status == UserFriend.Status.FOLLOW_STATUS_MY_ONEWAY || friend.status == UserFriend.Status.FOLLOW_STATUS_MUTUAL;
		m_btnFollow.gameObject.SetActive(!following);
		m_btnUnfollow.gameObject.SetActive(following);
		m_alertObject.SetActive(isMutual && Singleton<LocalDataManager>.I.IsUnreadMessageUser(friend.uid));
	}

	public void HideAlertObject()
	{
		m_alertObject.SetActive(false);
	}
}
