/*
 * Parses one of the player's avatar entries: the avatar id from "aId", which also serves as the
 * primary key, the acquired flag and the creation time. The avatar property looks up the master
 * avatar in the server data on every read.
 */
using System.Collections.Generic;

/// <summary>
/// An avatar the player has met, keyed by avatar id.
/// </summary>
public class UserAvatar : ModelInterface<UserAvatar>
{
	int m_avatarId;
	bool m_isAcquired;
	int m_createdAt;

	public int primaryKey { get { return m_avatarId; } }
	public int avatarId { get { return m_avatarId; } }
	public Avatar avatar { get { return Singleton<ServerDataManager>.I.GetAvatar(m_avatarId); } }
	public bool isAcquired { get { return m_isAcquired; } }
	public int createdAt { get { return m_createdAt; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "aId", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_avatarId = Util.ParseInt(dic, "aId", 0);
		m_isAcquired = Util.ParseBoolean(dic, "acquired");
		m_createdAt = Util.ParseInt(dic, "cAt", 0);
	}
}
