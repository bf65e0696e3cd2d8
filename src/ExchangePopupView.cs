/*
 * Assigns the token exchange table sprites for this popup: setSprite pulls sprites from the asset
 * bundle manager into two left/right pairs of renderers, of which only m_dairisekiL is declared
 * here and the rest are inherited. OnDestroy runs the base cleanup first, then clears that
 * renderer's sprite and reference.
 */
using UnityEngine;

public class ExchangePopupView : ExchangePopupViewAbstract
{
    [SerializeField] private SpriteRenderer m_dairisekiL;

    protected override void setSprite()
    {
        AssetBundleManager assetBundleManager = Singleton<AssetBundleManager>.I;

        m_sakuL.sprite = assetBundleManager.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "casher_saku");
        m_sakuR.sprite = assetBundleManager.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "casher_saku");
        m_dairisekiL.sprite = assetBundleManager.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "table_dairiseki");
        m_dairisekiR.sprite = assetBundleManager.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "table_dairiseki");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_dairisekiL != null)
        {
            m_dairisekiL.sprite = null;
        }
        m_dairisekiL = null;
    }
}
