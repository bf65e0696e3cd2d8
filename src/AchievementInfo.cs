/// <summary>
/// Achievement conditions of the resort, as the server numbers them.
/// </summary>
public class AchievementInfo
{
	public enum ID
	{
		LEVELUP = 1,
		CHIP_STOCK = 2,
		HOTEL_LEVEL = 3,
		CASINO_LEVEL = 4,
		SHOP_LEVEL = 5,
		FOOD_LEVEL = 6,
		LEISURE_LEVEL = 7,
		UPGRADE_PLANE_FERRY_PLANE = 8,
		UPGRADE_PLANE_FERRY_HELI = 9,
		UPGRADE_PLANE_FERRY_JET = 10,
		UPGRADE_PLANE_FERRY_SHIP = 11,
		UPGRADE_PLANE_FERRY_YACHT = 12,
		UPGRADE_PLANE_FERRY_LUXSHIP = 13,
		REACTION_FISHING = 14,
		REACTION_BO_KEIHOU = 15,
		REACTION_BO_GENBA = 16,
		REACTION_BO_SYOUGAI = 17,
	}
}
