using System.Collections.Generic;

/// <summary>
/// The phrases players can send in the online chat (OnlineChatParamList.tsv: id, categories,
/// balloon type, text).
/// </summary>
public class OnlineChatParamList : DataClassBase
{
	public class OnlineChatParam
	{
		public int id;
		/// <summary>
		/// The OnlineChat.Category names the phrase belongs to.
		/// </summary>
		public string category;
		public string fukidashiType;
		public string text;
	}

	private Dictionary<int, OnlineChatParam> m_map = new Dictionary<int, OnlineChatParam>();

	public OnlineChatParamList(string fileName)
	{
		foreach (var row in ReadRows(fileName))
		{
			var param = new OnlineChatParam();
			param.id = int.Parse(row[0]);
			param.category = row[1];
			param.fukidashiType = row[2];
			param.text = row[3];
			m_map[param.id] = param;
		}
	}

	public Dictionary<int, OnlineChatParam> map { get { return m_map; } }
}
