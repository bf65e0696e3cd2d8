/// <summary>
/// More achievement conditions; the building level ones are those of AchievementInfo.ID.
/// </summary>
public static class AchievementType
{
	/// <summary>
	/// The five building-level values are cast from AchievementInfo.ID, so they always equal that
	/// enum's numbers; the other seven are fixed at 20 to 26 in listed order.
	/// </summary>
	public const int HOTEL_LEVEL = (int)AchievementInfo.ID.HOTEL_LEVEL;
	public const int CASINO_LEVEL = (int)AchievementInfo.ID.CASINO_LEVEL;
	public const int SHOP_LEVEL = (int)AchievementInfo.ID.SHOP_LEVEL;
	public const int FOOD_LEVEL = (int)AchievementInfo.ID.FOOD_LEVEL;
	public const int LEISURE_LEVEL = (int)AchievementInfo.ID.LEISURE_LEVEL;
	public const int AVATAR_NUMBER = 20;
	public const int BUILDING_COUNT = 21;
	public const int BUILDING_THREE_STAR = 22;
	public const int BUILDING_LEVEL_MAX = 23;
	public const int HOLLOW_FRUIT_COUNT = 24;
	public const int INVESTOR_COUNT = 25;
	public const int TAKARABAKO_OPEN_COUNT = 26;
}
