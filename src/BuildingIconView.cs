/*
 * Base for map icons: it holds optional sprite and object references, and each is toggled only
 * when it is assigned. Init stores the material cluster; the two-argument form first records the
 * building position. The icon sprite is taken from the building's category.
 */
using UnityEngine;

/// <summary>
/// マップ上の建物アイコン
/// </summary>
public class BuildingIconView : MonoBehaviour
{
	[SerializeField] protected SpriteRenderer m_bgSpriteRenderer = null;
	[SerializeField] protected GameObject m_iconObject = null;
	[SerializeField] protected GameObject m_intersectionObject = null;
	[SerializeField] protected SpriteRenderer m_iconSpriteRenderer = null;

	protected int m_buildingPos;
	protected ResortMapMaterialCluster m_materialCluster = null;

	public int buildingPos { get { return m_buildingPos; } }

	protected virtual void Awake()
	{
	}

	public void Init(ResortMapMaterialCluster materialCluster)
	{
		m_materialCluster = materialCluster;
	}

	public void Init(int buildingPos, ResortMapMaterialCluster materialCluster)
	{
		m_buildingPos = buildingPos;
		Init(materialCluster);
	}

	public virtual void ActiveIconObject(bool active)
	{
		if (m_iconObject != null)
		{
			m_iconObject.SetActive(active);
		}
	}

	public virtual void ActiveBgObject(bool active)
	{
		if (m_bgSpriteRenderer != null)
		{
			m_bgSpriteRenderer.gameObject.SetActive(active);
		}
	}

	public void SetIntersectionActive(bool active)
	{
		if (m_intersectionObject != null)
		{
			m_intersectionObject.SetActive(active);
		}
	}

	/// <summary>
	/// 建物のカテゴリーの色にする
	/// </summary>
	public void SetBuildingIconColor(UserBuildingView buildingView)
	{
		// Returns unchanged when the renderer or the view's building is null; buildingView itself
		// is dereferenced, so it must not be null.
		if (m_iconSpriteRenderer == null || buildingView.building == null)
		{
			return;
		}
		m_iconSpriteRenderer.sprite = buildingView.building.LoadCategorySprite();
	}
}
