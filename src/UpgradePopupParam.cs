/*
 * One before/after row of the upgrade popup, with a name, an icon and two values set by the popup.
 */
using UnityEngine;

public class UpgradePopupParam : MonoBehaviour {
	[SerializeField]
	private UILabel m_name;
	[SerializeField]
	private UI2DSprite m_icon;
	[SerializeField]
	private UILabel m_before;
	[SerializeField]
	private UILabel m_after;

	public void SetName(string name) {
		// A null name hides the label instead of showing empty text.
		if (name == null) {
			m_name.gameObject.SetActive(false);
		} else {
			m_name.text = name;
			m_name.gameObject.SetActive(true);
		}
	}
	public void SetIcon(Sprite sprite) {
		m_icon.sprite2D = sprite;
	}
	public void SetBefore(string before) {
		m_before.text = before;
	}
	public void SetAfter(string after) {
		m_after.text = after;
	}
}
