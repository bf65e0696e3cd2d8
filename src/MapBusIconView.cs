/*
 * Swaps the bus sprite by model id; for example, id "12" loads Sprites/Resort/Bus/bus_12.
 */
using UnityEngine;

/// <summary>
/// バス選択のバスアイコン
/// </summary>
public class MapBusIconView : MonoBehaviour
{
	[SerializeField] SpriteRenderer m_spriteRenderer = null;

	public void SetSprite(string modelId)
	{
		m_spriteRenderer.sprite = Singleton<ResourceManager>.I.Load<Sprite>("Sprites/Resort/Bus/bus_" + modelId);
	}
}
