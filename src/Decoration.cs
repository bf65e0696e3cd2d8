/*
 * Holds one decoration's master data and the player's holding count, built by ParseDictionary from
 * a server dictionary with short keys. Its position types choose the icon LoadPositionSprite
 * loads, and its id names its image in the Deco sprite bundle.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Decoration master data, with how many of it the player holds.
/// </summary>
public class Decoration
{
	public enum PosType
	{
		/// <summary>
		/// Numbering starts at 1 and the rest follow on, so Sea is 3 and Sky is 8, and server
		/// values are cast straight to these.
		/// </summary>
		Ground = 1,
		Beach,
		Sea,
		Light,
		Road,
		SeaMove,
		SeaDeep,
		Sky,
	}

	int m_id;
	string m_name;
	int m_count;
	float m_attract;
	List<PosType> m_posTypes = new List<PosType>();
	bool m_move;
	int m_amount;
	CasinoReward.CasinoRewardType m_casinoRewardType;

	public int id { get { return m_id; } }
	public string name { get { return m_name; } }
	/// <summary>
	/// How many the player holds; -1 means no limit.
	/// </summary>
	public int count { get { return m_count; } }
	public float attract { get { return m_attract; } }
	public List<PosType> posTypes { get { return m_posTypes; } }
	public bool move { get { return m_move; } }
	public int amount { get { return m_amount; } }
	public CasinoReward.CasinoRewardType casinoRewardType { get { return m_casinoRewardType; } }

	public void Copy(Decoration decoration)
	{
		m_id = decoration.m_id;
		m_name = decoration.m_name;
		m_count = decoration.m_count;
		m_attract = decoration.m_attract;
		// The list is shared by reference, so a change to either decoration's posTypes shows in
		// both.
		m_posTypes = decoration.m_posTypes;
		m_move = decoration.m_move;
		m_amount = decoration.m_amount;
		m_casinoRewardType = decoration.m_casinoRewardType;
	}

	public static Decoration ParseDictionary(Dictionary<string, object> dic)
	{
		var decoration = new Decoration();
		decoration.m_id = Util.ParseInt(dic, "id", 0);
		decoration.m_name = Util.ParseString(dic, "nm");
		decoration.m_count = Util.ParseInt(dic, "cnt", 0);
		decoration.m_attract = Util.ParseFloat(dic, "attract");
		var posTypes = Util.ParseListInt(dic, "posTypes");
		// When the entry gives no list, posTypes stays empty rather than null.
		if (posTypes != null)
		{
			foreach (int posType in posTypes) { decoration.m_posTypes.Add((PosType)posType); }
		}
		decoration.m_move = Util.ParseBoolean(dic, "move");
		decoration.m_amount = Util.ParseInt(dic, "am", 0);
		// The "lmt" key gives the casino reward type, e.g. 1 is Limited.
		decoration.m_casinoRewardType = (CasinoReward.CasinoRewardType)Util.ParseInt(dic, "lmt", 0);
		return decoration;
	}

	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		// The image is looked up by the decoration's id in the Deco sprite bundle and handed to
		// the callback once loaded.
		ResourceImage.LoadAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), id.ToString(), delegate(Sprite sprite) { callback(sprite); });
	}

	/// <summary>
	/// Loads the position icon named by the codes of the ground, beach and sea positions, in list
	/// order; e.g. [Ground, Sea] loads icon "13".
	/// </summary>
	public Sprite LoadPositionSprite()
	{
		string spritePath = string.Empty;
		// Only ground, beach and sea add a digit, and order counts: [Sea, Beach] gives "32", while
		// Light, Road, Sky and the other sea types add nothing.
		foreach (PosType type in posTypes)
		{
			switch (type)
			{
			case PosType.Ground: spritePath += "1"; break;
			case PosType.Beach: spritePath += "2"; break;
			case PosType.Sea: spritePath += "3"; break;
			}
		}
		// The sprite is loaded and returned directly, not through a callback.
		return Singleton<ResourceManager>.I.Load<Sprite>(string.Format("Sprites/Resort/PosTypeIcon/{0}", spritePath));
	}
}
