/// <summary>
/// 固定の配置位置
/// </summary>
public class PosMap
{
	/// <summary>
	/// 街灯と道路のデコレーションは、それぞれ決まった1か所に置く
	/// </summary>
	public enum POSMAPID
	{
		DECO_LIGHT01 = 90001,
		DECO_ROAD01 = 90002,
	}
}
