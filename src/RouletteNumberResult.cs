/*
 * Shows a single roulette result. Both backgrounds get the sprite for the number's color from the
 * roulette sprite bundle, a parity badge appears only for positive numbers, the label shows the
 * number, and a sound plays before the object is activated.
 */
using UnityEngine;

public class RouletteNumberResult : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite m_Background = null;
	[SerializeField]
	private UI2DSprite m_Background2 = null;
	[SerializeField]
	private UI2DSprite m_NumberType = null;
	[SerializeField]
	private UILabel m_NumberText = null;

	public void Show(int number)
	{
		// 背景
		switch (CasinoRouletteView.GetNumberColor(number)) {
		case "red":
			// 赤
			m_Background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), "number_base_red");
			m_Background2.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), "number_base_red");
			break;
		case "black":
			// 黒
			m_Background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), "number_base_brack");
			m_Background2.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), "number_base_brack");
			break;
		case "green":
			// 緑
			m_Background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), "number_base_green");
			m_Background2.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), "number_base_green");
			break;
		// Colors other than red, black and green keep the previous background sprites.
		default:
			break;
		}

		// Only positive numbers get a badge: 17 uses "odd" and 20 uses "even", while 0 and -1 hide
		// it.
		if (0 < number)
		{
			// 偶数奇数
			string numberType = number % 2 == 0 ? "even" : "odd";
			m_NumberType.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineRouletteV41.ToString(), numberType);
		}

		m_NumberType.gameObject.SetActive(0 < number);
		// The number is always shown, with -1 as "00".
		m_NumberText.gameObject.SetActive(true);
		m_NumberText.text = number != -1 ? number.ToString() : "00";

		Singleton<SoundManager>.I.PlaySound(AssetName.se_06);

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
