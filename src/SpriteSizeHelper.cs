/*
 * Resizes the UI2DSprite on this object once its sprite has been assigned, so that it fits inside
 * m_fillSize with its proportions kept; after one adjustment it does nothing more.
 */
using UnityEngine;

/// <summary>
/// UI2DSpriteのサイズ調整ヘルパー.
/// </summary>
public class SpriteSizeHelper : MonoBehaviour {

    //サイズ調整済みかどうか
    private bool m_updated;

    //自身の UI2DSprite
    private UI2DSprite m_ui2DSprite;

    //調整したいサイズ
    [SerializeField]
    private Vector2 m_fillSize = Vector2.zero;

    /// <summary>
    /// 初期化処理.
    /// </summary>
    void Start() {
        m_updated = false;
        m_ui2DSprite = GetComponent<UI2DSprite>();
    }


    /// <summary>
    /// 更新処理.
    /// 画像が読み込まれたタイミングで、画像サイズに適応するように調整する
    /// </summary>
    void Update() {

        if ( m_updated || m_ui2DSprite == null || m_ui2DSprite.sprite2D == null ) {
            return;
        }

        // MakePixelPerfect first sets the sprite to its native size, which the scale then applies
        // to.
        m_ui2DSprite.MakePixelPerfect();

        // The smaller ratio wins: a 200×100 native image with a fill size of 100×100 gives
        // min(0.5, 1) = 0.5 and ends at 100×50; the int casts drop any fractions.
        float scale = Mathf.Min( m_fillSize.x / m_ui2DSprite.width , m_fillSize.y / m_ui2DSprite.height );

        m_ui2DSprite.width = (int)( m_ui2DSprite.width * scale );
        m_ui2DSprite.height = (int)( m_ui2DSprite.height * scale );

        m_updated = true;
    }
}
