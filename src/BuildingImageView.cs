/*
 * Builds the ishidatami prefab name from a stored kind, and classifies a building id as Middle or
 * Learge width from server data; an unknown id counts as Middle.
 */
using UnityEngine;

/// <summary>
/// 建物の画像
/// </summary>
public class BuildingImageView : MonoBehaviour
{
	public enum BuildingWidthKind
	{
		Middle,
		Learge,
	}

	int m_ishidatamiKind;

	/// <summary>
	/// 石畳のプレハブ名. 種類0は石畳なし
	/// </summary>
	public string ishidatamiName
	{
		// Kind 3 gives "Ishidatami03" and kind 12 gives "Ishidatami12"; 0 or a negative kind gives
		// null.
		get { return m_ishidatamiKind > 0 ? "Ishidatami" + m_ishidatamiKind.ToString("00") : null; }
	}

	public void SetIshidatamiKind(int kind)
	{
		m_ishidatamiKind = kind;
	}

	public static BuildingWidthKind GetBuildingWidthKind(int buildingId)
	{
		Building building = Singleton<ServerDataManager>.I.GetBuilding(buildingId);
		if (building != null && building.widthKind == Building.WidthKind.Large)
		{
			return BuildingWidthKind.Learge;
		}
		return BuildingWidthKind.Middle;
	}
}
