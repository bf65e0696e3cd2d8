/*
 * Shows a popup describing one of the user's items. Show stores the item id and opens the popup.
 * Open fills in the name, the sprite and the detail text from the CasinoApp user item, then plays
 * the open animation. Close plays the same animation backward, then deactivates the object and
 * destroys it shortly after.
 */
using System.Linq;
using System;
using UnityEngine;

public class ItemInfoPopup : MonoBehaviour 
{
	// data
	[SerializeField] private UILabel m_itemName;
	[SerializeField] private UILabel m_infoText;
	[SerializeField] private UI2DSprite m_itemImg;
	bool m_isOpen;
    int m_itemId;
	Camera m_cam;

	public bool isOpen { get { return m_isOpen; } }

	public void Init (Camera cam) {
		m_cam = cam;
	}

	public void Show (int itemId) {
	    this.m_itemId = itemId;
		this.Open();
	}

	public void Open() {
		if (m_isOpen) { return; }
		m_isOpen = true;
		this.SetItemData ();

		Util.PlayAnimation(this.animation, null);
	}

	public void Close () {
		if (!m_isOpen) { return; }
		m_isOpen = false;

		Util.PlayBackAnimation (this.animation,  _FinishClose);
	}

	void _FinishClose() {
		gameObject.SetActive (false);
		UnityEngine.GameObject.Destroy (gameObject,0.04f);
	}

	public void SetItemData() {
        UserItem userItem = Singleton<CasinoApp>.I.GetUserItem(m_itemId);

		this.m_itemName.text = userItem.name;

		m_itemImg.sprite2D = Resources.Load<Sprite>("Sprites/Items/"+m_itemId);

	    string str = userItem.detail;
		
	       // Detail text stores line breaks as a literal backslash followed by n, and these are
	       // turned into real newlines before display.
	       if (str.Contains("\\n")) {
	           str = str.Replace("\\n", System.Environment.NewLine);
	       }

	    m_infoText.text = str;
	}
}
