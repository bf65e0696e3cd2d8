/*
 * One casino quest the user has taken on, parsed in full from a server dictionary on each call.
 * state is cast straight from the integer, so a missing key yields 0, which matches no named State
 * value because they start at 1. startedAt is read by UserCasinoQuestChara.isOverLimitTime to
 * decide whether the time limit has passed.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ユーザーのカジノ依頼（対象）クラス.
/// </summary>
[System.Serializable]
public class UserCasinoQuest : ModelInterface<UserCasinoQuest>, ModelInterface<UserCasinoQuest, int>
{
	public enum State
	{
		None = 1,
		Playing = 2,
		Completed = 3,
		Accepted = 4,
	}

	//ユーザーカジノ依頼ID
	[SerializeField]
	int m_id;

	// カジノ依頼ID
	[SerializeField]
	int m_casinoQuestId;

	[SerializeField]
	State m_state;

	//依頼開始時依頼の対象だったユーザーのパラメータ
	[SerializeField]
	List<string> m_parameters;

	//提示されたゲーム
	[SerializeField]
	string m_progress;

	/// <summary>
	/// Unix seconds at which the quest started.
	/// </summary>
	[SerializeField]
	int m_startedAt;

	public int primaryKey { get { return m_id; } }

	public int id { get { return m_id; } }
	public int casinoQuestId { get { return m_casinoQuestId; } }
	public State state { get { return m_state; } }
	public List<string> parameters { get { return m_parameters; } }
	public string progress { get { return m_progress; } }
	public int startedAt { get { return m_startedAt; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id				= Util.ParseInt(dic, "id", 0);
		m_casinoQuestId		= Util.ParseInt(dic, "cqId", 0);
		m_state				= (State)Util.ParseInt(dic, "state", 0);
		m_parameters		= Util.ParseListString(dic, "params");
		// Direct indexing: a missing "progress" key throws, and a value that is not a string
		// becomes null.
		m_progress			= dic["progress"] as string;
		m_startedAt			= Util.ParseInt(dic, "startTs", 0);
	}
}
