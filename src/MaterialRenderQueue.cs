/*
 * Sets the render queue of every material on this object and its descendants, once on the first
 * LateUpdate and again whenever SetRenderQueue(int) is called.
 */
using UnityEngine;

// RenderQueueを指定する
public class MaterialRenderQueue : MonoBehaviour
{
	// レンダーキューの数値
	[SerializeField]
	private int m_RenderQueue;

	// マテリアルを配列に入れてるみたいなので
	// バグで動き続けたから
	private bool m_LateUpdated = false;

	// レンダーキューを設定する
	void LateUpdate()
	{
		if (! m_LateUpdated &&
			0 < m_RenderQueue)
		{
			SetRenderQueue(this.transform);
		}
		// The flag is set even when m_RenderQueue is 0 or below, so a value given later only takes
		// effect through SetRenderQueue(int).
		m_LateUpdated = true;
	}

	// ランタイムでマテリアルキューを変えるときに使う
	public void SetRenderQueue(int renderQueue)
	{
		m_RenderQueue = renderQueue;
		SetRenderQueue(this.transform);
	}

	// 指定Typeの子供があったら、MaterialでRenderQueueを変更する
	private void SetRenderQueue(Transform trans)
	{
		// Rendererを持っているクラスだったら
		Renderer renderer = trans.renderer;
		if (renderer != null)
		{
			// マテリアルを取得してRenderQueueを書き換える
			Material material = renderer.material;
			if (material != null)
			{
				material.renderQueue = m_RenderQueue;
			}
		}

		// 再帰的に探す
		foreach (Transform child in trans.GetChildren(true))
		{
			SetRenderQueue(child);
		}
	}
}
