/*
 * Shows one user item: an icon loaded from Resources by item id, its count, and a button named
 * after the item id.
 */
using UnityEngine;

public class UserStatusPopupItemListView : MonoBehaviour {
	[SerializeField]
	UI2DSprite m_itemImage;
	[SerializeField]
	UILabel m_itemCount;
	[SerializeField]
	Button m_button;

	void Awake() {
		m_itemImage.sprite2D = null;
		m_itemCount.text = string.Empty;
	}

	public void SetItemData(UserItem userItem) {
		m_itemImage.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + userItem.itemId);
		m_itemCount.text = userItem.count.ToString();
		m_button.SetBtnName("UserItem_" + userItem.itemId);
	}
}
