/*
 * A character offering a casino quest, with its texts, reward and expiry, parsed from a server
 * dictionary. It links to a started quest through userCasinoQuestId. isOverLimitTime follows that
 * link, takes the user quest's startedAt and the master quest's limitTime from ServerDataManager,
 * and compares their sum with the current time.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ユーザーのカジノ依頼（キュラクター）マスタクラス.
/// </summary>
[System.Serializable]
public class UserCasinoQuestChara : ModelInterface<UserCasinoQuestChara>, ModelInterface<UserCasinoQuestChara, int>
{

	//ユーザーカジノ依頼キャラクターID
	[SerializeField]
	int m_id;

	//依頼キャラクターID
	[SerializeField]
	int m_casinoQuestId;

	//モデルAssetBundle検索用ID
	[SerializeField]
	int m_modelId;

	//パラメータ
	[SerializeField]
	List<string> m_parameters;

	//期限
	[SerializeField]
	int m_expiringAt;

	//開始時テキスト
	[SerializeField]
	string m_startText;

	//成功時テキスト
	[SerializeField]
	string m_successText;

	//失敗時テキスト
	[SerializeField]
	string m_failText;

	//報酬
	[SerializeField]
	Reward m_reward;

	/// <summary>
	/// A value of zero or below means no quest is linked, and isOverLimitTime then returns false.
	/// </summary>
	[SerializeField]
	int m_userCasinoQuestId;

	public int primaryKey { get { return m_id; } }

	public int id { get { return m_id; } }
	public int casinoQuestId { get { return m_casinoQuestId; } }
	public int modelId { get { return m_modelId; } }
	public List<string> parameters { get { return m_parameters; } }
	public int expiringAt { get { return m_expiringAt; } }
	public string startText { get { return m_startText; } }
	public string successText { get { return m_successText; } }
	public string failText { get { return m_failText; } }
	public Reward reward { get { return m_reward; } }
	public int userCasinoQuestId { get { return m_userCasinoQuestId; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id				= Util.ParseInt(dic, "id", 0);
		m_casinoQuestId		= Util.ParseInt(dic, "cqId", 0);
		m_modelId			= Util.ParseInt(dic, "model", 0);
		m_parameters		= Util.ParseListString(dic, "params");
		m_expiringAt		= Util.ParseInt(dic, "eAt", 0);
		// The three texts and the reward are indexed directly, so any missing key throws.
		m_startText			= dic["stTxt"] as string;
		m_successText		= dic["suTxt"] as string;
		m_failText			= dic["fTxt"] as string;
		// The reward arrives as a string and Reward.ParseReward converts it.
		m_reward			= Reward.ParseReward(dic["reward"]	as string);
		m_userCasinoQuestId = Util.ParseInt(dic, "ucqId", 0);		
	}

	/// <summary>
	/// 限界時間決め.
	/// </summary>
	/// <value><c>true</c> if this instance is over limit time; otherwise, <c>false</c>.</value>
	public bool isOverLimitTime
	{
		get
		{
			// Without a linked quest there is nothing to time, so the character never counts as
			// over the limit.
			if (m_userCasinoQuestId <= 0) 
			{ 
				return false;
			}
			var userCasinoQuest = Singleton<ServerDataManager>.I.GetUserCasinoQuest (m_userCasinoQuestId);
			var casinoQuest = Singleton<ServerDataManager>.I.GetCasinoQuest (casinoQuestId);
			
			// Over the limit once now exceeds start plus limitTime. For example, a start of 1000
			// with a limitTime of 600 is over from 1601 onward.
			return (int)Util.UnixTimestamp > userCasinoQuest.startedAt + (casinoQuest.limitTime);
		}
			
	}
}
