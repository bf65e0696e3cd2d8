using UnityEngine;

/// <summary>
/// The title screen's background animation.
/// </summary>
public class TitleBG : MonoBehaviour
{
	public void Play()
	{
		foreach (var animator in GetComponentsInChildren<Animator>(true))
		{
			animator.enabled = true;
		}
		var animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play();
		}
	}
}
