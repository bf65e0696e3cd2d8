/*
 * Shows a league rank icon in one of two forms: a plain sprite on m_sprite, or, for ranks listed
 * in a per-size special table, an instantiated prefab placed under this object.
 * SetSmallLeagueRankIcon fetches its asset synchronously from an asset bundle, while
 * SetLargeLeagueRankIcon loads asynchronously and sizes the result in a callback. Each setter
 * remembers its last rank to skip repeated calls, and each discards any existing special instance
 * first, so the small and large paths share one m_specialIcon slot. spriteSize reports the size of
 * whichever form is currently set.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// LiveRanking用 リーグランク画像表示クラス.
/// </summary>
public class LeagueRankIconView : MonoBehaviour {

    /// <summary>
    /// Maps a rank string to the prefab shown instead of the plain sprite; ranks are matched by
    /// exact string equality.
    /// </summary>
    [Serializable]
    public class SpecialLeagueRankPrefab {
        public string leagueRank;
        public string prefabName;
    }

    [SerializeField]
    private CasinoUI2DSprite m_sprite = null;

    // スモール用.
    [SerializeField]
    private List<SpecialLeagueRankPrefab> m_specialSmallIconPrefabs;

    // ラージ用.
    [SerializeField]
    private List<SpecialLeagueRankPrefab> m_specialLargeIconPrefabs;

    /// <summary>
    /// At most one special instance exists at a time; m_specialSprite is the first SpriteRenderer
    /// found under it and is null whenever no instance exists.
    /// </summary>
    private GameObject m_specialIcon = null;
    private SpriteRenderer m_specialSprite = null;

    [SerializeField]
    private UIPanel m_panel = null;

    /// <summary>
    /// Last rank requested for each size, set before loading starts, so a failed or still-pending
    /// load is not retried for the same rank.
    /// </summary>
    private string m_DispRankSmall = string.Empty;
    private string m_DispRankLarge = string.Empty;

    /// <summary>
    /// スプライトの大きさ.
    /// </summary>
    public Vector2 spriteSize {
        get {
            // While a special prefab is shown, the size comes from its sprite's bounds rather than
            // the NGUI widget's local size.
            if ( m_specialSprite != null ) {
                return m_specialSprite.sprite.bounds.size;
            }
            return m_sprite.localSize;
        }
    }

    /// <summary>
    /// 小リーグアイコン設定.
    /// </summary>
    public void SetSmallLeagueRankIcon( string rank ) {
        // rank must not be null, since Equals is called on it.
        if ( rank.Equals( m_DispRankSmall ) ) {
            return;
        }
        m_DispRankSmall = rank;
        // ランクが変わったので、スペシャル用ランクアイコンは作り直すのでここで削除
        DestroyPrefab();

        // Find returns null when no entry matches, which selects the plain-sprite branch.
        var prefab = m_specialSmallIconPrefabs.Find( ( s ) => { return s.leagueRank == rank; } );
        if ( prefab != null ) {
            // The plain sprite is hidden even if the prefab asset is missing, in which case
            // nothing is shown.
            m_sprite.gameObject.SetActive( false );
            var asset = AssetBundleManager.I.Get<GameObject>( AssetBundleLabel.Sprites__OnlineCasino__LeagueIconSmall, prefab.prefabName );
            if ( asset != null ) {
                LoadPrefab( asset );
            }
        } else {
            m_sprite.gameObject.SetActive( true );

            var sprite = AssetBundleManager.I.Get<Sprite>( AssetBundleLabel.Sprites__OnlineCasino__LeagueIconSmall, rank);
            m_sprite.sprite2D = sprite;
            // The small icon keeps the sprite's native pixel size, unlike the large path, which
            // uses the caller's size.
            m_sprite.MakePixelPerfect();
        }
    }

    /// <summary>
    /// 大リーグアイコン設定.
    /// </summary>
    public void SetLargeLeagueRankIcon( string rank, Vector2 size ) {
        if ( rank.Equals( m_DispRankLarge ) ) {
            return;
        }
        m_DispRankLarge = rank;
        // ランクが変わったので、スペシャル用ランクアイコンは作り直すのでここで削除
        DestroyPrefab();

        var prefab = m_specialLargeIconPrefabs.Find( ( s ) => { return s.leagueRank == rank; } );
        if ( prefab != null ) {
            // The bundle label is the fixed prefix plus the rank, so each large rank loads from
            // its own bundle.
            ResourceManager.I.LoadAsync<GameObject>(
                PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString()+rank, prefab.prefabName,
                new AssetBundleLoadedSuccessCallback<GameObject>((assetObject) => {
                    LoadPrefab( assetObject );
                    if ( m_specialSprite != null ) {
                        var def = m_specialSprite.sprite.bounds.size;
                        // A uniform scale makes the sprite's width equal size.x; for example,
                        // bounds 2 wide and size.x 200 give a scale of 100. Height follows the
                        // sprite's aspect ratio, and size.y is unused here.
                        m_specialSprite.transform.localScale = Vector3.one*( size.x / def.x );

                        // The depth helper is added once per instance so the SpriteRenderer's draw
                        // order follows m_panel.
                        if ( m_specialIcon != null && m_specialIcon.gameObject.GetComponent<SyncNGUIDepthHelper>() == null ) {
                            m_specialIcon.gameObject.AddComponent<SyncNGUIDepthHelper>().SetTarget( m_panel );
                        }
                    }
                }),
                new AssetBundleFailedCallback((errorCode) => {
                }));
            // Runs as soon as the load starts, so the plain sprite is hidden before the callback
            // arrives.
            m_sprite.gameObject.SetActive( false );
        } else {
            ResourceManager.I.LoadAsync<Sprite>(
                PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString()+rank, rank,
                new AssetBundleLoadedSuccessCallback<Sprite>((assetObject) => {
                    m_sprite.sprite2D = assetObject;
                    m_sprite.SetDimensions( (int)size.x, (int)size.y );
                }),
                new AssetBundleFailedCallback((errorCode) => {
                }));
            // The plain sprite becomes visible right away and may still show the previous rank's
            // sprite until the callback replaces it.
            m_sprite.gameObject.SetActive( true );
        }
    }

    private void LoadPrefab( GameObject prefab ) {
        // Clearing first means every caller replaces the current instance instead of stacking a
        // second one.
        DestroyPrefab();

        m_specialIcon = Util.GetInstantiateGameObject( prefab, null );
        // スペシャルアイコン初期化
        m_specialIcon.transform.Initialize( transform );
        m_specialSprite = m_specialIcon.GetComponentInChildren<SpriteRenderer>();
    }

    private void DestroyPrefab() {
        if ( m_specialIcon != null ) {
            m_specialSprite = null;
            // References are cleared at once, so spriteSize falls back to m_sprite immediately.
            Destroy( m_specialIcon );
            m_specialIcon = null;
        }
    }

    private void OnDestroy() {
        // Empties the serialized tables and resets the cached ranks along with the sprite
        // references.
        m_specialSmallIconPrefabs.Clear();
        m_specialLargeIconPrefabs.Clear();
        m_sprite.sprite2D = null;
        m_specialIcon = null;
        m_specialSprite = null;
        m_DispRankSmall = string.Empty;
        m_DispRankLarge = string.Empty;
    }
}
