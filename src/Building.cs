/*
 * Describes a building master record parsed from a dictionary, covering category, placement types,
 * size, required level, cost, build time, per-level parameter strings, rarity, restore amount and
 * gold rate. Parse sets every field, and the sprite loaders turn the id, placement types and
 * category into resource paths. The nested HotelInfo and CollectParams classes read typed values
 * out of a level parameter string list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#pragma warning disable 1591

/**
 * 建物
 */
[Serializable]
public class Building : ModelInterface<Building>
{
	public static int CATEGORY_NUM = 6;
	public static int GOLD_RATE_DEFAULT = 240;

	/**
	 * カテゴリー
	 */
	public enum Category
	{
		Hotel = 1,
		Casino,
		Shop,
		Food,
		Leisure,
		Skill,
		None,
		BEACH,
		/// <summary>
		/// FAIRY_WHEEN has the same value as Leisure (5), so the two names compare equal. None is 7
		/// and BEACH is 8.
		/// </summary>
		FAIRY_WHEEN = Leisure,
	};

	/**
	 * 設置場所
	 */
	public enum PosType
	{
		Ground = 1, // 陸
		Beach,      // 砂浜
		Sea,        // 海
		Boatslip,   // ボートスリップ陸地
		/// <summary>
		/// SeaMove is pinned to 6, so 5 is unused and InSea and Air follow as 7 and 8.
		/// </summary>
		SeaMove = 6,    // 海移動
		InSea,      // 海の台紙同等の移動適用
		Air         // 飛行
	};

	/**
	 * 建物サイズ
	 */
	public enum WidthKind
	{
		Middle = 1,
		Large
	};

	[SerializeField]
	private int m_id;

	[SerializeField]
	private string m_name;

	[SerializeField]
	private int m_eventFlag;  // 0なら通常建物、0以外ならイベント建物(関門 / 臨時) -> 復元可能建物

	[SerializeField]
	protected Category m_category;

	[SerializeField]
	private List<PosType> m_posTypes;

	[SerializeField]
	private WidthKind m_widthKind = WidthKind.Middle;

	[SerializeField]
	private int m_requiredUserLevel;

	[SerializeField]
	private int m_buildCost;

	[SerializeField]
	private int m_buildTime;

	[SerializeField]
	private List<string> m_levelParameters;

	[SerializeField]
	private int m_rarity;

	[SerializeField]
	private List<string> m_maxLevelParameters;

	[SerializeField]
	private int m_maxLevelAvatarId;

	[SerializeField]
	private int m_count;

	[SerializeField]
	private CasinoReward.CasinoRewardType m_casinoRewardType;

	[SerializeField]
	private int m_goldRate;

	/// <summary>
	/// 復元における必要量.
	/// </summary>
	[SerializeField]
	private int m_amount;

	#region プロパティ
	public int primaryKey { get { return m_id; } }

	public int id { get { return m_id; } }

	public string name { get { return m_name; } }

	public int eventFlag { get { return m_eventFlag; } }

	public Category category { get { return m_category; } }

	public List<PosType> posTypes { get { return m_posTypes; } }
	/// <summary>
	/// Parse sets posTypes to null when the key is missing or is not a list, and in that case this
	/// call throws NullReferenceException.
	/// </summary>
	public bool ContainsPosType(PosType posType) { return posTypes.Contains(posType); }

	public WidthKind widthKind { get { return m_widthKind; } }

	public int requiredUserLevel { get { return m_requiredUserLevel; } }

	public int buildCost { get { return m_buildCost; } }

	public int buildTime { get { return m_buildTime; } }

	public List<string> levelParameters { get { return m_levelParameters; } }

	public int rarity { get { return m_rarity; } }

	public List<string> maxLevelParameters { get { return m_maxLevelParameters; } }

	public int maxLevelAvatarId { get { return m_maxLevelAvatarId; } }

	public int count { get { return m_count; } }

	public CasinoReward.CasinoRewardType casinoRewardType { get { return m_casinoRewardType; } }

	/**
	 * ホテルの最大接客人数
	 */
	public int attractGuest { get { return int.Parse(m_levelParameters[6]); } }

	/**
	 * ゴールドレート(金カジノ用)
	 */
	public int goldRate { get { return m_goldRate; } }
	#endregion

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
		m_id = Util.ParseInt(dic, "id", 0);
		m_name = dic["nm"] as string;
		m_eventFlag = Util.ParseInt(dic, "event", 0);

		// Resetting to null first means a repeated Parse without posTypes does not keep the
		// previous list.
		m_posTypes = null;
		if (dic.ContainsKey("posTypes"))
		{
			List<object> posTypes = dic["posTypes"] as List<object>;
			if (posTypes != null)
			{
				m_posTypes = new List<PosType>(posTypes.Count);
				for (int i=0; i<posTypes.Count; i++)
				{
					// Each element is converted with Convert.ToInt32 and cast without a range
					// check, so unknown numbers are stored as undefined PosType values.
					m_posTypes.Add((PosType)Convert.ToInt32(posTypes[i]));
				}
			}
		}

		// A missing width yields 0, which is not a defined WidthKind, and this replaces the Middle
		// default from the field initializer.
		m_widthKind = (WidthKind)Util.ParseInt(dic, "width", 0);

		m_category = (Category)Util.ParseInt(dic, "cat", 0);
		m_requiredUserLevel = Util.ParseInt(dic, "reqULv", 0);
		m_buildCost = Util.ParseInt(dic, "cost", 0);
		m_buildTime = Util.ParseInt(dic, "time", 0);
		m_levelParameters = Util.ParseListString(dic, "lvParams");
		m_rarity = Util.ParseInt(dic, "rare", 0);
		m_maxLevelParameters = Util.ParseListString(dic, "maxLvParams");
		m_maxLevelAvatarId = Util.ParseInt(dic, "maxLvAvatar", 0);

		// 区画サイズ算出のための建物格納数.
		m_count = 0;
		if (dic.ContainsKey("cnt"))
		{
			m_count = Util.ParseInt(dic, "cnt", 0);
		}

		m_amount = Util.ParseInt(dic, "am", 0);
		m_casinoRewardType = (CasinoReward.CasinoRewardType)Util.ParseInt(dic, "lmt", 0);

		// goldRate falls back to GOLD_RATE_DEFAULT (240) when the key is missing or its value is
		// zero or negative. For example, 0 becomes 240, while 300 stays 300.
		if (dic.ContainsKey("goldRate"))
		{
			m_goldRate = Util.ParseInt(dic, "goldRate", 0);
			if (m_goldRate <= 0)
			{
				m_goldRate = GOLD_RATE_DEFAULT;
			}
		}
		else
		{
			m_goldRate = GOLD_RATE_DEFAULT;
		}
	}

	/**
		画像を非同期で取得
	*/
	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		// The large-image sprite name is the id followed by "01"; for example, id 123 gives
		// "12301".
		string fileName = string.Format("{0}01", id);

		ResourceImage.LoadAsyncImage(
			PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(),
			fileName,
			
			delegate(Sprite sprite)
			{
				callback(sprite);
			}
		);
	}

	/// <summary>
	/// 復元量.
	/// </summary>
	/// <value>The amount.</value>
	public int amount { get { return m_amount; } }

	// 復元可能アイテムか.
	public bool isRestorable { get { return (eventFlag != 0 && 0 < amount); } }


	/// <summary>
	/// 位置タイプアイコンスプライトロード実施.
	/// </summary>
	/// <returns>The position sprite.</returns>
	public Sprite LoadPositionSprite()
	{
		// The icon name is built by adding one digit per placement type in list order: Ground 1,
		// Beach 2, Sea 3, with other types adding nothing. For example, [Ground, Sea] gives
		// "Sprites/Resort/PosTypeIcon/13". If no type matches, the name stays empty.
		string spritePath = string.Empty;
		foreach (PosType type in posTypes)
		{
			// The first matching type assigns the string and later types append to it, which gives
			// the same result as appending everything to an empty string.
			if (spritePath != string.Empty)
			{
				switch (type)
				{
				// [Fmt] 地上.
				case PosType.Ground: spritePath += "1";  break;
				// [Fmt] ビーチ.
				case PosType.Beach: spritePath += "2"; break;
				// [Fmt] 海.船遊.
				case PosType.Sea:    spritePath += "3"; break;
				}
			}
			else
			{
				switch (type)
				{
				// [Fmt] 地上.
				case PosType.Ground: spritePath = "1";  break;
				// [Fmt] ビーチ.
				case PosType.Beach:  spritePath = "2";  break;
				// [Fmt] 海.船遊.
				case PosType.Sea:    spritePath = "3";  break;
				}
			}
		}

		return Singleton<ResourceManager>.I.Load<Sprite>(string.Format("Sprites/Resort/PosTypeIcon/{0}", spritePath));
	}

	/// <summary>
	/// カテゴリーアイコンスプライトロード実施.
	/// </summary>
	/// <returns>The category sprite.</returns>
	public Sprite LoadCategorySprite()
	{
		// The category icon path uses the enum's numeric value; for example, Shop gives s_icon_3.
		return Singleton<ResourceManager>.I.Load<Sprite>(string.Format("Sprites/Common/s_icon_{0}", (int)category));
	}

	/// <summary>
	/// Wraps the maximum guest count read from the first level parameter.
	/// </summary>
	public class HotelInfo
	{
		private int m_maxGuestCount;

		public HotelInfo(int maxGuestCount)
		{
			m_maxGuestCount = maxGuestCount;
		}

		/**
		 * 最大接客人数
		 */
		public int maxGuestCount { get { return m_maxGuestCount; } }

		/**
		 * 最大接客人数
		 */
		public static HotelInfo Parse(List<string> levelParameters)
		{
			// An empty list returns null. A null list throws, and a non-numeric first entry makes
			// int.Parse throw FormatException.
			if (levelParameters.Count < 1)
			{
				return null;
			}
			int maxGuestCount = int.Parse(levelParameters[0]);

			return new HotelInfo(maxGuestCount);
		}
	}

	/// <summary>
	/// Reads hourly rate, max guests, max seconds and experience scale from the first four level
	/// parameters. max multiplies seconds × hourly × guests in int arithmetic and then divides by
	/// 3600. For example, 7200 s × 100 per hour × 3 guests = 2,160,000, and 2,160,000 / 3600 = 600.
	/// </summary>
	public class CollectParams
	{
		private int m_hourly;
		private int m_maxGuest;
		private int m_maxSeconds;
		private float m_expScale;

		public CollectParams(int hourly, int maxGuest, int maxSeconds, float expScale)
		{
			m_hourly = hourly;
			m_maxGuest = maxGuest;
			m_maxSeconds = maxSeconds;
			m_expScale = expScale;
		}

		public int hourly { get { return m_hourly; } }

		public int maxGuest { get { return m_maxGuest; } }

		public int maxSeconds { get { return m_maxSeconds; } }

		/**
		 * 最大金額
		 */
		public int max { get { return Mathf.FloorToInt(m_maxSeconds * hourly * m_maxGuest / 60 / 60 ); } }

		/**
		 * 獲得経験値スケール
		 */
		public float expScale { get { return m_expScale; } }

		/**
		 * 最大接客人数
		 */
		public static CollectParams Parse(List<string> levelParameters)
		{
			// A null list or one with fewer than four entries returns null; entries beyond the
			// fourth are ignored.
			if(levelParameters==null || levelParameters.Count<4){
				return null;
			}
			int hourly = int.Parse(levelParameters[0]);
			int maxGuest = int.Parse(levelParameters[1]);
			int maxSeconds = int.Parse(levelParameters[2]);
			// float.Parse uses the current culture's number format, and a non-numeric entry throws
			// FormatException.
			float expScale = float.Parse(levelParameters[3]);

			return new CollectParams(hourly,maxGuest,maxSeconds,expScale);
		}
	}
};
