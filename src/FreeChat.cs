/// <summary>
/// A message typed in the room chat.
/// </summary>
public class FreeChat
{
	int m_id;
	string m_person;
	string m_text;
	long m_dateTime;

	public int id { get { return m_id; } }
	public string person { get { return m_person; } }
	public string text { get { return m_text; } }
	/// <summary>
	/// Unix time the message was sent.
	/// </summary>
	public long dateTime { get { return m_dateTime; } }

	public static FreeChat ParseFreeChat(int id, string person, string text, long dateTime)
	{
		var freeChat = new FreeChat();
		freeChat.m_id = id;
		freeChat.m_person = person;
		freeChat.m_text = text;
		freeChat.m_dateTime = dateTime;
		return freeChat;
	}
}
