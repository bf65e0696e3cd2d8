/*
 * Switches between the objects m_objLearge and m_objSmall and gives both the same texture from the
 * ResortV2 texture bundle.
 */
using UnityEngine;

public class IshidatamiView : MonoBehaviour {

	[SerializeField]
	private GameObject m_objLearge;

	public GameObject objLearge {
		get {
			return m_objLearge;
		}
	}

	[SerializeField]
	private GameObject m_objSmall;

	public GameObject objSmall {
		get {
			return m_objSmall;
		}
	}

	[SerializeField]
	private Size m_size = Size.Small;

	void Awake ()
	{
		// Starts as Small on wake, whatever size was serialized.
		SetSize (Size.Small);
	}

	public void SetSize (Size size)
	{
		m_size = size;

		if (m_size == Size.Learge) {
			m_objLearge.SetActive (true);
			m_objSmall.SetActive (false);
		} else {
			m_objLearge.SetActive (false);
			m_objSmall.SetActive (true);
		}
	}

	public void SetMaterial (string materialName)
	{
		// Reading renderer.material gives each object its own material copy, so only these two
		// objects change.
		m_objLearge.renderer.material.mainTexture =
			Singleton<AssetBundleManager> .I.Get<Texture> (AssetBundleLabel.Textures__ResortV2, materialName);
		m_objSmall.renderer.material.mainTexture =
			Singleton<AssetBundleManager> .I.Get<Texture> (AssetBundleLabel.Textures__ResortV2, materialName);
	}

	public enum Size
	{
		Small,
		Learge
	}
}
