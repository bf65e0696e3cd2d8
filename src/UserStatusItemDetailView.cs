/*
 * Shows an item's name and description in a panel, which Hide deactivates again.
 */
using UnityEngine;

public class UserStatusItemDetailView : MonoBehaviour {
	
	[SerializeField] private UILabel m_itemName;			//アイテム名を取得
	[SerializeField] private UILabel m_itemText;			//アイテムの説明を取得
	/// <summary>
	/// アイテムの説明を表示する
	/// </summary>
	/// <param name="userItem">アイテムを持ってくる</param>
	public void ShowItemDetail (UserItem userItem) {
		m_itemName.text = userItem.name;
		m_itemText.text = Util.ReplaceNewLine(userItem.detail);			//ゲーム内改行
		this.gameObject.SetActive (true);
	}
	public void Hide () {
		this.gameObject.SetActive (false);
	}
}
