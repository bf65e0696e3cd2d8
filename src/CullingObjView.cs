/*
 * Hides or shows an object when it is culled, either by switching all its renderers or by handing
 * the change to a delegate that replaces that behaviour.
 */
using UnityEngine;

/// <summary>
/// カメラから遠いと隠れるオブジェクト
/// </summary>
public class CullingObjView : MonoBehaviour
{
	public delegate void CullingDelegate(bool culling);

	bool m_cullingEnabled = true;
	bool m_culling = false;
	CullingDelegate m_cullingDelegate = null;

	/// <summary>
	/// Only stored here; Culling does not check it.
	/// </summary>
	public bool cullingEnabled { get { return m_cullingEnabled; } set { m_cullingEnabled = value; } }
	public bool culling { get { return m_culling; } }

	/// <summary>
	/// カリングの処理を差し替える. なければ描画を切り替える
	/// </summary>
	public void SetCullingDelegate(CullingDelegate cullingDelegate)
	{
		m_cullingDelegate = cullingDelegate;
	}

	public void Culling(bool culling)
	{
		// Repeated calls with the same value do nothing, so the delegate and renderers change only
		// on a real switch.
		if (m_culling == culling)
		{
			return;
		}
		m_culling = culling;
		if (m_cullingDelegate != null)
		{
			m_cullingDelegate(culling);
			return;
		}
		// Passing true also reaches renderers on inactive children.
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = !culling;
		}
	}
}
