using System.Collections.Generic;

/// <summary>
/// An online game event running in the room, and the casino skills it brings into play.
/// </summary>
public class OnlineGameEvent
{
	List<int> m_targetSkillIds = new List<int>();

	public void Parse(Dictionary<string, object> dic)
	{
		if (dic == null) { return; }
		m_targetSkillIds = Util.ParseListInt(dic, "skillIds") ?? new List<int>();
	}

	public bool CheckEventTargetSkill(CasinoSkill skill)
	{
		return skill != null && m_targetSkillIds.Contains(skill.id);
	}
}
