/*
 * Adds a bus stop marker that can be shown or hidden, and a width setting that sets the icon's x
 * scale to 2 for Learge and 1 otherwise.
 */
using UnityEngine;

/// <summary>
/// マップ上のユーザー建物アイコン
/// </summary>
public class BuildingIcon3DView : BuildingIconView
{
	[SerializeField] GameObject m_busstopIcon = null;

	/// <summary>
	/// 大きい建物は横に2倍
	/// </summary>
	public void SetBuildingSize(BuildingImageView.BuildingWidthKind widthKind)
	{
		Vector3 scale = Vector3.one;
		if (widthKind == BuildingImageView.BuildingWidthKind.Learge)
		{
			scale.x = 2f;
		}
		if (m_iconObject != null)
		{
			m_iconObject.transform.localScale = scale;
		}
	}

	public void SetBusstopIconActive(bool active)
	{
		if (m_busstopIcon != null)
		{
			m_busstopIcon.SetActive(active);
		}
	}
}
