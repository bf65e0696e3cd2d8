/*
 * A building list entry. It is filled either from a Building, with its cost and count, or from a
 * stored building, with cost 0 and no count. The button names carry the building id or the stored
 * building's id. The image loads only when the item first becomes visible, and Open and Close
 * shrink and restore the entry.
 */
using UnityEngine;

/// <summary>
/// 建物リストの建物の項目
/// </summary>
public class BuildingListItemView : BuildingListItemAbstract
{
	[SerializeField] CasinoUILabel m_textName = null;
	[SerializeField] CasinoUILabel m_textCost = null;
	[SerializeField] CasinoUILabel m_textCount = null;
	[SerializeField] Button m_button = null;
	[SerializeField] Button m_infoButton = null;
	[SerializeField] UI2DSprite m_image = null;

	Building m_building = null;

	public void Init(Building building, int count, Camera camera)
	{
		SetCamera(camera);
		m_building = building;
		m_textName.text = building.name;
		m_textCost.text = building.buildCost.ToString();
		m_textCount.text = count.ToString();
		m_button.SetBtnName("Building_" + building.id);
		m_infoButton.SetBtnName("BuildingInfo_" + building.id);
	}

	/// <summary>
	/// 倉庫にしまった建物
	/// </summary>
	public void Init(UserBuildingStorage userBuildingStorage, Camera camera)
	{
		SetCamera(camera);
		// The stored id must resolve to a building, because its name is read without a null check.
		m_building = Singleton<ServerDataManager>.I.GetBuilding(userBuildingStorage.buildingId);
		m_textName.text = m_building.name;
		m_textCost.text = "0";
		m_textCount.text = string.Empty;
		m_button.SetBtnName("UserBuildingStorage_" + userBuildingStorage.userBuildingId);
		m_infoButton.SetBtnName("BuildingStorageInfo_" + userBuildingStorage.userBuildingId);
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		// m_building must be set by one of the Init methods before the item first becomes visible.
		m_building.LoadAsyncImage((Sprite sprite) => { m_image.sprite2D = sprite; });
	}

	/// <summary>
	/// 押されている間は少し小さくする
	/// </summary>
	public void Open()
	{
		transform.localScale = Vector3.one * 0.95f;
	}

	public void Close()
	{
		transform.localScale = Vector3.one;
	}
}
