/*
 * Parses a friend's user id and follow status from "uid" and "status", with 0 for either when
 * absent. Copy and SetStatus overwrite an existing instance.
 */
using System.Collections.Generic;

/// <summary>
/// Another player in the friend lists, and who follows whom.
/// </summary>
public class UserFriend
{
	public enum Status
	{
		FOLLOW_STATUS_NONE = 0,
		/// <summary>
		/// An alias: NO and NONE share the value 0, so a switch cannot list both as cases.
		/// </summary>
		FOLLOW_STATUS_NO = FOLLOW_STATUS_NONE,
		FOLLOW_STATUS_MY_ONEWAY = 1,
		FOLLOW_STATUS_PARTNER_ONEWAY = 2,
		FOLLOW_STATUS_MUTUAL = 3,
	}

	int m_uid;
	Status m_status;

	public int uid { get { return m_uid; } }
	public Status status { get { return m_status; } }

	public void SetStatus(Status status)
	{
		m_status = status;
	}

	public void Copy(UserFriend friend)
	{
		m_uid = friend.m_uid;
		m_status = friend.m_status;
	}

	public static UserFriend ParseDictionary(Dictionary<string, object> dic)
	{
		var friend = new UserFriend();
		friend.m_uid = Util.ParseInt(dic, "uid", 0);
		// An int outside 0 to 3 still casts, giving a Status with no name.
		friend.m_status = (Status)Util.ParseInt(dic, "status", 0);
		return friend;
	}
}
