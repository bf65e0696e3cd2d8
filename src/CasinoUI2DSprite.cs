using UnityEngine;

/// <summary>
/// An NGUI 2D sprite that loads its sprite by asset name from its asset bundle, or from Resources when it has none.
/// </summary>
public class CasinoUI2DSprite : UI2DSprite
{
	[SerializeField]
	private string m_assetBundleLabel;

	[SerializeField]
	private string m_assetName;

	/// <summary>
	/// Shows the asset of that name from that bundle.
	/// </summary>
	public void SetAssetBundle(AssetBundleLabel label, string assetName, bool makePixelPerfect = true)
	{
		m_assetBundleLabel = label.ToString();
		SetAssetName(assetName, makePixelPerfect);
	}

	public void SetAssetName(string assetName, bool makePixelPerfect = true)
	{
		m_assetName = assetName;
		if (string.IsNullOrEmpty(m_assetBundleLabel))
		{
			SetSprite(Singleton<ResourceManager>.I.Load<Sprite>(assetName), makePixelPerfect);
			return;
		}
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(m_assetBundleLabel, assetName, sprite =>
		{
			// A later SetAssetName wins over a load still running.
			if (this != null && m_assetName == assetName)
			{
				SetSprite(sprite, makePixelPerfect);
			}
		}, null);
	}

	private void SetSprite(Sprite sprite, bool makePixelPerfect)
	{
		sprite2D = sprite;
		if (makePixelPerfect)
		{
			MakePixelPerfect();
		}
	}
}
