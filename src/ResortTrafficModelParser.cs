/*
 * Breaks a vehicle resource id into a prefab id, by dropping the last digit, and a vehicle
 * category read from the thousands digit.
 */
using UnityEngine;

/// <summary>
/// 乗り物のリソースIDからプレハブとカテゴリーを解析する
/// </summary>
public class ResortTrafficModelParser
{
	/// <summary>
	/// 乗り物の種類. リソースIDの千の位
	/// </summary>
	public enum Category
	{
		Other,
		Bus,
		Taxi,
		Limousine,
	}

	private int m_prefabId;
	private int m_resourceId;
	private Category m_category;

	public ResortTrafficModelParser(int resourceId)
	{
		Parse(resourceId);
	}

	private void Parse(int resourceId)
	{
		m_resourceId = resourceId;
		// The last digit is the colour: 1234 gives prefab 1230.
		m_prefabId = resourceId / 10 * 10;
		// Thousands digit: 2345 gives 2, which is Taxi.
		int kind = resourceId / 1000 % 10;
		// Only digits 1 to 3 map to a category; 0 and 4 to 9 become Other.
		m_category = (kind >= (int)Category.Bus && kind <= (int)Category.Limousine) ? (Category)kind : Category.Other;
	}

	/// <summary>
	/// Prefab 1230 gives the name "1230Prefab".
	/// </summary>
	public string prefabName { get { return m_prefabId.ToString() + "Prefab"; } }
	public int prefabId { get { return m_prefabId; } }
	public int resourceId { get { return m_resourceId; } }
	public Category category { get { return m_category; } }
}
