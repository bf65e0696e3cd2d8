/*
 * Calls OnVisible once, in the first LateUpdate where the item is active in the hierarchy; after
 * ResetmAppeared, the next such frame calls it again.
 */
using UnityEngine;

/// <summary>
/// 建物リストの項目のベース. 初めて見えた時にOnVisibleが呼ばれる
/// </summary>
public class BuildingListItemAbstract : MonoBehaviour
{
	protected Camera m_cam = null;
	bool m_appeared = false;

	public virtual void SetCamera(Camera camera)
	{
		m_cam = camera;
	}

	/// <summary>
	/// 次に見えた時に、もう一度OnVisibleを呼ぶ
	/// </summary>
	public void ResetmAppeared()
	{
		m_appeared = false;
	}

	protected virtual void OnVisible()
	{
	}

	protected virtual void LateUpdate()
	{
		if (!m_appeared && gameObject.activeInHierarchy)
		{
			m_appeared = true;
			OnVisible();
		}
	}
}
