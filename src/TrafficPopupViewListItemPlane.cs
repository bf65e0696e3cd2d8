using UnityEngine;

/// <summary>
/// 乗り物一覧の飛行機の行
/// </summary>
public class TrafficPopupViewListItemPlane : TrafficPopupViewListItemFerry
{
}
