/// <summary>
/// リゾートのリアクションの実績の条件
/// </summary>
public static class SendAchievement
{
	/// <summary>
	/// The shark and garbage reactions each have their own condition number.
	/// </summary>
	public const int SHARKREACTION = 18;
	public const int GARBAGEREACTION = 19;
}
