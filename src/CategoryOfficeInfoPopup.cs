/*
 * Shows a category office's category and level as text and closes itself when its close button is
 * released.
 */
using UnityEngine;

/// <summary>
/// カテゴリー事務所の情報ポップアップ
/// </summary>
public class CategoryOfficeInfoPopup : PopupAbstract
{
	[SerializeField] UILabel m_categoryLabel = null;
	[SerializeField] UILabel m_levelLabel = null;
	[SerializeField] Camera m_camera = null;

	public void SetCategoryOffice(UserCategoryOffice categoryOffice)
	{
		m_categoryLabel.text = categoryOffice.category.ToString();
		m_levelLabel.text = categoryOffice.level.ToString();
	}

	/// <summary>
	/// 閉じるボタンが押されたら閉じてtrue
	/// </summary>
	public bool HandleTouchEvent()
	{
		// Only a release of the primary button counts, and everything else returns false so the
		// caller can handle it.
		if (!Input.GetMouseButtonUp(0))
		{
			return false;
		}
		// The hit test uses this popup's own camera, so only buttons it renders are found.
		Button btn = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
		if (btn == null || btn.btnName != "BtnClose")
		{
			return false;
		}
		Close();
		return true;
	}
}
