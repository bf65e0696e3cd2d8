/*
 * Sets one alpha on the material colour of every renderer below this object, inactive ones
 * included.
 */
using UnityEngine;

/// <summary>
/// 透明度を変えられるリゾートの置物
/// </summary>
public class ResortObjectView : MonoBehaviour
{
	public void SetAlpha(float alpha)
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			// In Unity, renderer.material gives this renderer its own material instance, so shared
			// materials are not changed.
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
	}
}
