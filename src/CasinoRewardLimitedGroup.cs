using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A group of limited casino rewards and the colours its exchange screen uses.
/// </summary>
public class CasinoRewardLimitedGroup : ModelInterface<CasinoRewardLimitedGroup>
{
	public enum eColorType
	{
		Main,
		Outline,
	}

	int m_id;
	string m_popupStr;
	string[] m_labelColors = new string[2];
	string[] m_termColors = new string[2];

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	public string popupStr { get { return m_popupStr; } }

	public bool TryGetLabelColor(ref Color color, eColorType type)
	{
		return TryGetColor(m_labelColors[(int)type], ref color);
	}

	public bool TryGetTermColor(ref Color color, eColorType type)
	{
		return TryGetColor(m_termColors[(int)type], ref color);
	}

	/// <summary>
	/// An unset colour leaves color as it is.
	/// </summary>
	static bool TryGetColor(string str, ref Color color)
	{
		if (string.IsNullOrEmpty(str)) { return false; }
		color = Util.ConvertToColor(str);
		return true;
	}

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	/// <summary>
	/// Colours are written as Util.ConvertToColor reads them.
	/// </summary>
	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_popupStr = Util.ParseString(dic, "popupStr");
		m_labelColors[(int)eColorType.Main] = Util.ParseString(dic, "labelColor");
		m_labelColors[(int)eColorType.Outline] = Util.ParseString(dic, "labelOutlineColor");
		m_termColors[(int)eColorType.Main] = Util.ParseString(dic, "termColor");
		m_termColors[(int)eColorType.Outline] = Util.ParseString(dic, "termOutlineColor");
	}
}
