/*
 * Represents an avatar record that Parse fills from a dictionary of short keys. It exposes
 * visitor-type flags, age, bus wait time, restore amount and casino reward data, and loads the
 * avatar's thumbnail or snapshot sprite using the model id. Copy overwrites every field from
 * another instance, and both instances then hold the same skill id list object.
 */
#pragma warning disable 1591

using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Avatar : ModelInterface<Avatar>
{
	[SerializeField]
	private int m_id;

	[SerializeField]
	private int m_modelId;

	[SerializeField]
	private bool m_resort;

	[SerializeField]
	private bool m_beach;

	[SerializeField]
	private bool m_casino;

	[SerializeField]
	private bool m_dealer;

	[SerializeField]
	private bool m_diver;

	[SerializeField]
	private bool m_zawa;

	[SerializeField]
	private int m_age;

	[SerializeField]
	private float m_busWaitTime;

	[SerializeField]
	private int m_amount;

	[SerializeField]
	private CasinoReward.CasinoRewardType m_casinoRewardType;

	[SerializeField]
	private List<int> m_casinoSkillIds = new List<int>();

	#region プロパティ
	public int primaryKey { get { return m_id; } }

	public int id { get { return m_id; } }
	public int modelId { get { return m_modelId; } }
	public bool resort { get { return m_resort; } }
	public bool beach { get { return m_beach; } }
	public bool casino { get { return m_casino; } }
	public bool dealer { get { return m_dealer; } }
	public bool diver { get { return m_diver; } }
	public bool zawa { get { return m_zawa; } }
	public int age { get { return m_age; } }
	public float busWaitTime { get { return m_busWaitTime; } }
	/// <summary>
	/// Only the first entry of the skill list is exposed; a null or empty list yields 0.
	/// </summary>
	public int casinoSkillId { get { return hasCasinoSkill ? m_casinoSkillIds[0] : 0; } }
	public bool hasCasinoSkill { get { return m_casinoSkillIds != null && m_casinoSkillIds.Count > 0; } }
	#endregion

	#region 関数
	public void Copy(Avatar avatar)
	{
		m_id = avatar.id;
		m_modelId = avatar.modelId;
		m_resort = avatar.resort;
		m_beach = avatar.beach;
		m_casino = avatar.casino;
		m_dealer = avatar.dealer;
		m_diver = avatar.m_diver;
		m_zawa = avatar.m_zawa;
		m_age = avatar.age;
		m_busWaitTime = avatar.busWaitTime;
		m_amount = avatar.amount;
		m_casinoRewardType = avatar.casinoRewardType;
		m_casinoSkillIds = avatar.m_casinoSkillIds;
	}

	/**
	 * ディクショナリをパースしてプライマリーキーを取得
	 */
	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	/**
	 * ディクショナリをパースして情報を更新
	 */
	public void Parse(Dictionary<string, object> dic)
	{
		// id, mId, types, age and wait are read through the indexer, so a missing key throws
		// KeyNotFoundException, unlike the ParseInt reads with defaults below.
		m_id = Util.ConvertInt(dic["id"]);
		m_modelId = Util.ConvertInt(dic["mId"]);
		// types is a list indexed by VisitorType values; each flag is true only when its entry
		// converts to exactly 1, so a value such as 2 reads as false.
		List<object> typeList = dic["types"] as List<object>;
		m_resort = (Util.ConvertInt(typeList[(int)VisitorType.RESORT]) == 1);
		m_beach = (Util.ConvertInt(typeList[(int)VisitorType.BEACH]) == 1);
		m_casino = (Util.ConvertInt(typeList[(int)VisitorType.CASINO]) == 1);
		m_dealer = (Util.ConvertInt(typeList[(int)VisitorType.DEALER]) == 1);
		m_diver = (Util.ConvertInt(typeList[(int)VisitorType.DIVER]) == 1);
		// The ZAWA entry is optional, and a shorter list leaves m_zawa at whatever value it
		// already had instead of resetting it.
		if (typeList.Count > (int)VisitorType.ZAWA)
		{
			m_zawa = (Util.ConvertInt(typeList[(int)VisitorType.ZAWA]) == 1);
		}
		m_age = Util.ConvertInt(dic["age"]);
		// wait is converted to an int before being stored in the float field, so fractional
		// seconds are not kept.
		m_busWaitTime = Util.ConvertInt(dic["wait"]);
		m_amount = Util.ParseInt(dic, "am", 0);
		m_casinoRewardType = (CasinoReward.CasinoRewardType)Util.ParseInt(dic, "lmt", 0);
		object resultVal=null;
		// Without csIds the current skill list is left unchanged.
		if (dic.TryGetValue("csIds", out resultVal))
		{
			m_casinoSkillIds = Util.ConvertListInt(resultVal);
		}
	}

	/**
		画像を非同期で取得
	*/
	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		// The thumbnail sprite name is the model id as text, and the loaded sprite is passed
		// straight to callback.
		ResourceImage.LoadAsyncImage(
			PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(),
			modelId.ToString(),
			
			delegate(Sprite sprite)
			{
				callback(sprite);
			}
		);
	}

	public void LoadAsyncSnapShotImage(System.Action<Sprite> callback)
	{
		ResourceImage.LoadAsyncImage(
			PartialAssetBundleLabel.Sprites__AvatarSnapshot__.ToString(),
			modelId.ToString(),
			
			delegate(Sprite sprite)
			{
				callback(sprite);
			}
		);
	}
	#endregion

	/// <summary>
	/// 復元量.
	/// </summary>
	/// <value>The amount.</value>
	public int amount { get { return m_amount; } }


	public CasinoReward.CasinoRewardType casinoRewardType { get { return m_casinoRewardType; } }

	// 復元可能アイテムか.
	public bool isRestorable { get { return 0 < amount; } }

	public string name
	{
		// The display name comes from formatting the AVATAR_NO string with the id.
		get { return Util.GetStringFormat("AVATAR_NO", id); }
	}
}
