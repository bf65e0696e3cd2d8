using System.Collections.Generic;

/// <summary>
/// Effect played when a game starts during a campaign: the effect's asset name, how long it
/// shows, its sound, and the period in which it is on.
/// </summary>
public class GameStartEffect
{
	private string m_name;
	private float m_second;
	private int m_soundId;
	private bool m_isUseIcon;
	private long m_termStart;
	private long m_termEnd;

	/// <summary>
	/// End of the period, in server time (Unix seconds).
	/// </summary>
	public long termEnd
	{
		get { return m_termEnd; }
	}

	public string name
	{
		get { return m_name; }
	}

	public float second
	{
		get { return m_second; }
	}

	/// <summary>
	/// The game's list tile shows the effect's emblem while it is on.
	/// </summary>
	public bool isUseIcon
	{
		get { return m_isUseIcon; }
	}

	public GameStartEffect(object effect)
	{
		var dic = effect as Dictionary<string, object>;
		if (dic == null)
		{
			return;
		}
		m_name = Util.ParseString(dic, "name");
		m_second = Util.ParseFloat(dic, "second");
		m_soundId = Util.ParseInt(dic, "soundId");
		m_isUseIcon = Util.ParseBoolean(dic, "useIcon");
		m_termStart = Util.ParseLong(dic, "termStart");
		m_termEnd = Util.ParseLong(dic, "termEnd");
	}

	/// <summary>
	/// On while the server time is inside the period; an effect without a name is never on.
	/// </summary>
	public bool IsOpen()
	{
		long now = Singleton<ServerDataManager>.I.serverNow;
		return !string.IsNullOrEmpty(m_name) && m_termStart <= now && now < m_termEnd;
	}

	public void PlaySound()
	{
		if (m_soundId != 0)
		{
			Singleton<SoundManager>.I.PlaySound(m_soundId);
		}
	}
}
