/*
 * Fills the attached SpriteRenderer with a sprite looked up in AssetBundleManager by label and
 * asset name. Update retries each frame until the lookup succeeds, then stops. SetAssetBundle
 * points it at a new sprite and restarts the polling, while SetSprite assigns a sprite directly
 * and ends it. On destroy, the renderer's sprite reference is dropped without destroying the
 * sprite.
 */
using UnityEngine;

#region //***************************************************
[RequireComponent( typeof( SpriteRenderer ) )]
/// <summary>
/// AssetBundleにあるものを取ってくるヘルパ
/// </summary>
public class SpriteRendererHelper : MonoBehaviour {

    #region //***************************************************
    private SpriteRenderer m_spriteRenderer;
    private bool m_SetAssetBundleSprite = false;
    /// <summary>
    /// The label is stored as the enum name string; it is None until SetAssetBundle or serialized
    /// data sets it.
    /// </summary>
    [SerializeField]
    private string m_AssetBundleLabel = AssetBundleLabel.None.ToString();
    [SerializeField]
    private string m_AssetName = string.Empty;
    #endregion

    #region //***************************************************
    /// <summary>
    /// １フレーム目の更新前の処理(初期化処理)
    /// </summary>
    void Start() {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// まだAssetBundle化したSpriteが反映されていない場合AssetBundleにあるSpriteを取得して反映するようにする
    /// </summary>
    void Update () {
        Sprite sp;
        // An empty asset name turns loading off, and the flag keeps a loaded or directly set
        // sprite from being replaced every frame.
        if ( !m_SetAssetBundleSprite && !string.IsNullOrEmpty( m_AssetName ) &&
            Singleton<AssetBundleManager>.I.TryGetValue<Sprite>( m_AssetBundleLabel, m_AssetName, out sp ) ) {
            m_spriteRenderer.sprite  = sp;
            m_SetAssetBundleSprite = true;
        }
	}
    #endregion

    #region //***************************************************
    /// <summary>
    /// スプライトを変更
    /// </summary>
    /// <param name="sprite">表示するスプライト</param>
    public void SetSprite( Sprite sprite )
    {
        // This may run before Start, so the renderer is fetched on demand.
        if ( m_spriteRenderer == null ) m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_spriteRenderer.sprite = sprite;
        m_SetAssetBundleSprite = true;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// AssetBundleにあるスプライトを使用するように
    /// </summary>
    /// <param name="label"></param>
    /// <param name="asset"></param>
    public void SetAssetBundle( AssetBundleLabel label , string asset )
    {
        m_AssetBundleLabel = label.ToString();
        m_AssetName = asset;
        m_SetAssetBundleSprite = false;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// GameObject破棄時にAssetBundle化したスプライトの参照を外す。
    /// スプライトをDestroyしない
    /// </summary>
    void OnDestroy() {
        if ( m_spriteRenderer != null ) {
            m_spriteRenderer.sprite = null;
        }
    }
    #endregion
}
#endregion
