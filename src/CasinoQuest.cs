/*
 * Holds a casino quest that Parse fills from a dictionary: the quest id, online game type,
 * condition type and the condition's string parameters. limitTime keeps its 1800 initializer,
 * because neither Parse nor Copy assigns it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#pragma warning disable 1591
/// <summary>
/// カジノクエスト情報
/// </summary>
[Serializable]
public class CasinoQuest : ModelInterface<CasinoQuest>
{

	/// <summary>
	/// 条件種類
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// WinCount is 1 and WinChip 2; a missing type key parses as 0, which matches neither.
		/// </summary>
		WinCount = 1,		// 勝利回数
		WinChip,			// チップ獲得数
	};

	[SerializeField]
	private int m_id;

	[SerializeField]
	private OnlineGame.Type m_onlineGameType;

	[SerializeField]
	private Type m_type;

	[SerializeField]
	private List<string> m_parameters;

	[SerializeField]
	private int m_limitTime = 1800;

	public int primaryKey { get { return m_id; } }

	public int id { get { return m_id;} }
	public OnlineGame.Type onlineGameType { get { return m_onlineGameType;} }
	public Type type { get { return m_type;} }
	public int limitTime { get { return m_limitTime;} }
	public List<string> parameters { get { return m_parameters;} }

	public void Copy(CasinoQuest org)
	{
		m_id = org.id;
		m_onlineGameType = org.onlineGameType;
		m_type = org.type;
		// The parameter list is assigned by reference, so this quest and org share one list
		// object.
		m_parameters = org.parameters;
	}

	public int ParsePrimaryKey(Dictionary<string,object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string,object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_onlineGameType = (OnlineGame.Type)Util.ParseInt(dic, "game", 0);
		m_type = (Type)Util.ParseInt(dic, "type", 0);
		m_parameters = Util.ParseListString(dic, "params");
	}

};
