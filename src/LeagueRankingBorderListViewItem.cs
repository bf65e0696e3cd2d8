/*
 * Displays one border line between ranking rows, with Init choosing the sprite from a BorderType
 * and resizing the widget to that sprite's pixel size.
 */
using UnityEngine;

public class LeagueRankingBorderListViewItem : MonoBehaviour {
	/// <summary>
	/// 境界線タイプ.
	/// </summary>
	public enum BorderType{
		/// <summary>
		/// Each member's name becomes the resource file name in LoadBorderSprite, so renaming a
		/// member requires renaming its asset.
		/// </summary>
		None,
		promotion,				// 昇格
		demotion,				// 降格
		point,					// ポイント
		promotion_top10_top,	// 14件表示 上に昇格帯の線が出る
		promotion_top10_bottom,	// 14件表示　下に昇格帯の線が出る
	}
	
	/// <summary>
	/// 境界線スプライトNGUI.
	/// </summary>
	[SerializeField]
	private UI2DSprite	m_imageSprite;
	
	BorderType m_borderType = BorderType.demotion;		// スプライトの形状が切り替わる

	/// <summary>
    /// 初期化
	/// </summary>
	public void Init (BorderType type) {
		m_borderType = type;
		Sprite spriteValue = LoadBorderSprite (m_borderType);
		// If the load returns null, the previous sprite and dimensions stay in place.
		if (spriteValue != null) {
			m_imageSprite.sprite2D = spriteValue;
			m_imageSprite.SetDimensions ((int)spriteValue.textureRect.width, (int)spriteValue.textureRect.height);
		}
	}
	
    /// <summary>
    /// スプライトロード.
    /// </summary>
	private Sprite LoadBorderSprite(BorderType type){
		// For example, promotion loads Sprites/OnlineCasino/LiveRanking/Border/promotion.
		return Singleton<ResourceManager>.I.Load<Sprite> ( string.Format ("Sprites/OnlineCasino/LiveRanking/Border/{0}", type) );
	}

	protected virtual void OnDestroy () {
	}
}
