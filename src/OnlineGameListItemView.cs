using UnityEngine;

/// <summary>
/// Game list tile of the first machine icons, which know no event rooms.
/// </summary>
public class OnlineGameListItemView : OnlineGameListItemViewV2
{
	public void Init(int index, OnlineGame.Type type, Camera cam, bool isVip)
	{
		Init(index, type, cam, isVip, false);
	}
}
