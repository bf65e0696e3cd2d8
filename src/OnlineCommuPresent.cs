using System;
using UnityEngine;

/// <summary>
/// Present sent to another seat: the item's picture flies to the target's thumbnail, which then
/// eats it happily, and the present is handed back.
/// </summary>
public class OnlineCommuPresent : MonoBehaviour
{
	private const float MOVE_TIME = 0.6f;

	[SerializeField] private UI2DSprite m_itemImage;

	public void Init(string itemSpriteName, Vector3 toPos, ModelThumbnailView modelThumbnailView, Transform happyParent, UIPanel effectTargetPanel, Action<OnlineCommuPresent> onFinished)
	{
		m_itemImage.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + itemSpriteName);
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", toPos,
			"time", MOVE_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", (Action)(() =>
			{
				if (modelThumbnailView != null)
				{
					modelThumbnailView.SetEatAnim(Singleton<CharaItemManager>.I.GetResortCharaItemData(itemSpriteName), toPos, effectTargetPanel, happyParent);
				}
				onFinished(this);
			})));
	}
}
