using System.Collections.Generic;

/// <summary>
/// The level of the player's office of one building category.
/// </summary>
public class UserCategoryOffice : ModelInterface<UserCategoryOffice, Building.Category>
{
	Building.Category m_category;
	int m_level;

	public UserCategoryOffice()
	{
	}

	public UserCategoryOffice(Building.Category category)
	{
		m_category = category;
	}

	public Building.Category primaryKey { get { return m_category; } }
	public Building.Category category { get { return m_category; } }
	/// <summary>
	/// 0 while the office is not built.
	/// </summary>
	public int level { get { return m_level; } }

	public static UserCategoryOffice Create(Dictionary<string, object> dic)
	{
		var office = new UserCategoryOffice();
		office.Parse(dic);
		return office;
	}

	public Building.Category ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return (Building.Category)Util.ParseInt(dic, "cat", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_category = ParsePrimaryKey(dic);
		m_level = Util.ParseInt(dic, "lv", 0);
	}
}
