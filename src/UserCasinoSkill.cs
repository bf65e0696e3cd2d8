/*
 * A user's casino skill and the moment it can be used again. The primary key is the user id rather
 * than the skill id. recoveryAt is converted to a timestamp and compared with
 * ServerDataManager.serverNow, which gives isRecovered, the remaining seconds and the formatted
 * text.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ユーザーのカジノスキルマスタクラス.
/// </summary>
[System.Serializable]
public class UserCasinoSkill : ModelInterface<UserCasinoSkill>, ModelInterface<UserCasinoSkill, int>
{
	// ユーザーID
	[SerializeField]
	int m_userId;
	
	// カジノスキルID
	[SerializeField]
	int m_casinoSkillId;

	/// <summary>
	/// Stays at DateTime.MinValue until Parse or Copy sets it.
	/// </summary>
	[SerializeField]
	DateTime m_recoveryAt = DateTime.MinValue;


	public int primaryKey { get { return m_userId; } }


	public int userId { get { return m_userId; } }

	public int casinoSkillId { get { return m_casinoSkillId; } }

	public DateTime recoveryAt { get { return m_recoveryAt; } }



	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "uId", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_userId		= Util.ParseInt(dic, "uId", 0);		
		m_casinoSkillId	= Util.ParseInt(dic, "csId", 0);
		m_recoveryAt	= Util.ParseDateTime(dic, "rAt");
		
	}

	/// <summary>
	/// Every field is a value type, so the copy does not share state with model.
	/// </summary>
	public void Copy(UserCasinoSkill model)
	{
		m_userId		= model.userId;		
		m_casinoSkillId	= model.casinoSkillId;
		m_recoveryAt	= model.recoveryAt;		
	}

	public UserCasinoSkill Clone()
	{
		UserCasinoSkill model = new UserCasinoSkill();
		model.Copy(this);
		return model;
	}

	/// <summary>
	/// 回復しているか.
	/// </summary>
	/// <value><c>true</c> if this instance is recovered; otherwise, <c>false</c>.</value>
	public bool isRecovered
	{
		get
		{
			// Uses >=, so the skill counts as recovered at the exact recovery instant.
			return Singleton<ServerDataManager>.I.serverNow >= Util.ConvertDateTimeToTimeStamp(m_recoveryAt);
		}
	}

	/// <summary>
	/// カジノスキルの残り回復時間.
	/// </summary>
	/// <value>The recover time.</value>
	public int recoverTime
	{
		get 
		{
			// For example, 90 seconds before recovery this gives 90; after recovery it turns
			// negative.
			return (int)(Util.ConvertDateTimeToTimeStamp(m_recoveryAt) - Singleton<ServerDataManager>.I.serverNow);
		}
	}

	/// <summary>
	/// 表示用テキスト.
	/// </summary>
	/// <value>The recover time text.</value>
	public string recoverTimeText
	{
		get
		{
			// Passes recoverTime unchanged, including negative values after recovery.
			return Util.FormatTime(recoverTime);
		}
	}
}
