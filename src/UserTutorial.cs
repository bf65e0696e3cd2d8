using System.Collections.Generic;

/// <summary>
/// A tutorial the player has cleared.
/// </summary>
public class UserTutorial
{
	int m_tutorialId;

	public int tutorialId { get { return m_tutorialId; } }

	public static UserTutorial ParseDictionary(Dictionary<string, object> dic)
	{
		var userTutorial = new UserTutorial();
		userTutorial.m_tutorialId = Util.ParseInt(dic, "tId", 0);
		return userTutorial;
	}
}
