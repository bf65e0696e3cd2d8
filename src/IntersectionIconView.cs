/*
 * Building icon that never toggles its icon object and, when it wakes, puts its background sprite
 * material on render queue 1005.
 */
using UnityEngine;

public class IntersectionIconView : BuildingIconView {

	protected override void Awake ()
	{
		base.Awake ();

        RefreshRenderQueue();
    }

    public void RefreshRenderQueue()
    {
        if (m_bgSpriteRenderer.material)
        {
            m_bgSpriteRenderer.material.renderQueue = 1005;
        }
    }

    public override void ActiveIconObject (bool active)
	{
	}

	public override void ActiveBgObject (bool active)
	{
		base.ActiveBgObject (active);
	}
}
