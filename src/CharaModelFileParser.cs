using UnityEngine;

public class CharaModelFileParser
{
	/// <summary>
	/// PrefabID
	/// </summary>
	private int m_prefabId;

	/// <summary>
	/// ResourceID
	/// </summary>
	private int m_resourceId;

	/// <summary>
	/// TextureID
	/// </summary>
	private int m_textureId;

	/// <summary>
	/// キャラカテゴリー
	/// </summary>
	private int m_charaCaterory;

	/// <summary>
	/// PrefabID
	/// </summary>
	public string prefabName { get { return m_prefabId.ToString() + "Prefab"; } }

	/// <summary>
	/// PrefabID
	/// </summary>
	public int prefabId { get { return m_prefabId; } }

	/// <summary>
	/// ResourceID
	/// </summary>
	public int resourceId { get { return m_resourceId; } }

	/// <summary>
	/// TextureID
	/// </summary>
	public int textureId { get { return m_textureId; } }

	/// <summary>
	/// BaseIDからPrefabNameとTextureIDを解析する
	/// </summary>
	public CharaModelFileParser(int fbxId) {
		Parse(fbxId);
	}

	private void Parse(int fbxId) {
		m_resourceId = fbxId;
		// The prefab id drops the last two digits, for example 1100123 gives 1100100.
		m_prefabId = (int)((float)m_resourceId * 0.01f) * 100;

		var resourceIdStr = fbxId.ToString();
		// The last two decimal digits are the colour number; the id needs at least two digits or
		// Substring fails.
		var colorNumber = int.Parse(resourceIdStr.Substring(resourceIdStr.Length-2));
		// The texture id keeps everything above the last four digits and appends the colour, for
		// example 1102345 gives 1100045.
		m_textureId = (int)((float)m_resourceId * 0.0001f) * 10000 + colorNumber;
		// The category is the value above the last six digits, so 1100123 gives 1.
		m_charaCaterory = (int)((float)m_resourceId * 0.000001f);

		// Prefab 1100100 is forced into category 4 regardless of its digits.
		if(m_prefabId == 1100100) {
			m_charaCaterory = 4;
		}
	}

	/// <summary>
	/// Face numbers are padded to two digits, for example textureId 1100045 and face 3 give
	/// "1100045_03".
	/// </summary>
	public string GetFaceResourceId(int faceNo) {
		return m_textureId.ToString() + string.Format("_{0:D2}", faceNo);
	}

	/// <summary>
	/// キャラカテゴリー
	/// </summary>
	public int charaCategory { get { return m_charaCaterory; } }   
}
