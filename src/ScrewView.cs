/*
 * Sets a screw sprite to the icon of a building category.
 */
using UnityEngine;

/// <summary>
/// カテゴリー事務所のコインエフェクトのネジ. カテゴリーの色になる
/// </summary>
public class ScrewView : MonoBehaviour
{
	[SerializeField] SpriteRenderer m_spriteRenderer = null;

	public void SetBuildingCategory(Building.Category category)
	{
		// The category's integer value picks the sprite: value 3 loads Sprites/Common/s_icon_3.
		m_spriteRenderer.sprite = Singleton<ResourceManager>.I.Load<Sprite>(string.Format("Sprites/Common/s_icon_{0}", (int)category));
	}
}
