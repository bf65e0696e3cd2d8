/// <summary>
/// Converts money or remaining seconds into gold, rounding any partial unit up to a whole gold.
/// </summary>
public class GoldUtil
{
    public static int ExchangeFromMoneyToGold(int money)
    {
        // For example, 501 money gives 1.002, which rounds up to 2 gold.
        return UnityEngine.Mathf.CeilToInt(money / 500f);
    }

    public static int ExchangeFromSecondToGold(int sec)
    {
        return UnityEngine.Mathf.CeilToInt((float)sec / (float)Building.GOLD_RATE_DEFAULT);
    }

    public static int ExchangeFromSecondToGoldForBuilding(UserBuilding userBuilding)
    {
        int remainingTime = userBuilding.remainingTime;
        int goldRate = userBuilding.building.goldRate;
        // The float casts keep the fraction, because integer division would truncate before
        // CeilToInt could round up.
        return UnityEngine.Mathf.CeilToInt((float)remainingTime / (float)goldRate);
    }
}
