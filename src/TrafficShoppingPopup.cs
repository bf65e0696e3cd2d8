using UnityEngine;

/// <summary>
/// 乗り物のショッピングポップアップ
/// </summary>
public class TrafficShoppingPopup : PopupAbstract
{
}
