/*
 * Serializable settings for opening the route edit map: the kind of edit, the bus id and the start
 * building for a chara event. Both factories set only the kind and bus id, leaving the chara-event
 * building at -1.
 */
using System;

/// <summary>
/// ルート編集マップを開く時の設定
/// </summary>
[Serializable]
public class ResortEditMapConfig
{
	/// <summary>
	/// バス選択で今選ばれているバスを使う
	/// </summary>
	public const int USE_BUS_ID_CACHE = -2;

	public enum Kind
	{
		NewBusRoute,
		EditBusRoute,
		CharaEvent,
	}

	public Kind kind;
	/// <summary>
	/// Holds ResortEditMapView.INVALID_USER_BUS_ID until a factory or caller sets a real bus id.
	/// </summary>
	public int userBusId = ResortEditMapView.INVALID_USER_BUS_ID;
	/// <summary>
	/// -1 until a caller sets it; neither factory here touches it.
	/// </summary>
	public int charaEventStartUserBuildingId = -1;

	/// <summary>
	/// 買ったばかりのバスのルートを作る
	/// </summary>
	public static ResortEditMapConfig CreateBusRouteConfig(int userBusId)
	{
		ResortEditMapConfig config = new ResortEditMapConfig();
		config.kind = Kind.NewBusRoute;
		config.userBusId = userBusId;
		return config;
	}

	/// <summary>
	/// バスのルートを編集する
	/// </summary>
	public static ResortEditMapConfig CreateBusEditRouteConfig(int userBusId)
	{
		ResortEditMapConfig config = new ResortEditMapConfig();
		config.kind = Kind.EditBusRoute;
		config.userBusId = userBusId;
		return config;
	}
}
