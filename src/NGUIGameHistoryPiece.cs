using UnityEngine;

/// <summary>
/// One past result in a table's history: a coloured mark, and a number where the game has one.
/// </summary>
public class NGUIGameHistoryPiece : MonoBehaviour
{
	public enum SpriteType
	{
		Red,
		Black,
		Green,
		Player,
		Banker,
		Draw,
		Blackjack,
		Bust,
		Score,
		Big,
		Small,
		Same,
	}

	[SerializeField]
	protected UI2DSprite m_sprite;

	[SerializeField]
	protected UILabel m_textLabel;

	public string spriteAssetBundleLabel { get; set; }

	/// <summary>Sets the mark; the number stays hidden until the caller gives one.</summary>
	public void Set(SpriteType spriteType)
	{
		m_sprite.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(spriteAssetBundleLabel, "history_" + spriteType.ToString().ToLower());
		m_textLabel.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	public void SetText(string text)
	{
		m_textLabel.text = text;
		m_textLabel.gameObject.SetActive(true);
	}
}
