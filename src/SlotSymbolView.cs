using System.Collections;
using UnityEngine;

/// <summary>
/// One symbol shown on a stopped reel.
/// </summary>
public class SlotSymbolView : MonoBehaviour
{
	private const float BLINK_SPAN = 0.2f;

	[SerializeField]
	private UI2DSprite m_Image;

	[SerializeField]
	private Animator m_reachAnimator;

	public UI2DSprite Image
	{
		get { return m_Image; }
	}

	public Transform CachedTrans { get; private set; }

	void Awake()
	{
		CachedTrans = transform;
	}

	/// <summary>Marks the symbol as part of a reach, a line one symbol short of a win.</summary>
	public void EffectReach()
	{
		if (m_reachAnimator != null)
		{
			m_reachAnimator.SetTrigger("Reach");
		}
	}

	/// <summary>
	/// The sprite comes from Resources under imagePath; with no base path it is the symbol id in
	/// the sprites asset bundle.
	/// </summary>
	public void Init(string imagePath, Vector3 position, string spritesAssetBundleLabel, int symbolId)
	{
		if (imagePath.StartsWith("/"))
		{
			m_Image.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(spritesAssetBundleLabel, symbolId.ToString());
		}
		else
		{
			m_Image.sprite2D = Resources.Load<Sprite>(imagePath);
		}
		transform.localPosition = position;
		transform.localScale = Vector3.one;
	}

	public void PlayBlink()
	{
		StopBlink();
		StartCoroutine(Blink());
	}

	public void StopBlink()
	{
		StopAllCoroutines();
		m_Image.alpha = 1f;
	}

	private IEnumerator Blink()
	{
		while (true)
		{
			m_Image.alpha = m_Image.alpha < 1f ? 1f : 0.3f;
			yield return new WaitForSeconds(BLINK_SPAN);
		}
	}
}
