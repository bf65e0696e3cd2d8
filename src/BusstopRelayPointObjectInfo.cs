/*
 * Refreshes a bus stop relay point's icon: it copies the fixed-start attribute onto the icon view,
 * then tints every renderer, inactive ones included. Invalid or inactive stops turn gray, which
 * takes precedence over the ghost state; a ghost stays white at half alpha.
 */
using UnityEngine;

/// <summary>
/// バス停の中継点
/// </summary>
public class BusstopRelayPointObjectInfo : RelayPointObjectInfo
{
	public BusstopRelayPointObjectInfo(RelayPointNode node, int id, int row) : base(node, id, row)
	{
	}

	/// <summary>
	/// 使えないバス停は灰色、ルートの候補は半透明
	/// </summary>
	public override void Refresh()
	{
		if (iconObject == null)
		{
			return;
		}
		BusstopIconView view = iconObject.GetComponent<BusstopIconView>();
		if (view != null)
		{
			view.fixedBusstop = CheckAttribute(Attribute.FixedStartingPoint);
		}
		Color color = Color.white;
		if (CheckAttribute(Attribute.Invalid) || state == State.Inactive)
		{
			color = Color.gray;
		}
		else if (state == State.RelayPointGhost)
		{
			color.a = 0.5f;
		}
		foreach (Renderer renderer in iconObject.GetComponentsInChildren<Renderer>(true))
		{
			renderer.material.color = color;
		}
	}
}
