/*
 * One purchase tile in the chip-extension shop grid. Init keeps a copy of the offer and shows
 * either its price or a sold-out text. It names the purchase button with a prefix chosen by
 * merchandise type plus the offer id, which the shop's touch handler splits back apart. It also
 * attaches a background effect and a frame sprite chosen by the tile's position. Refresh can only
 * switch the price to sold-out, never back.
 */
using UnityEngine;

public class ChipExtensionCostList : MonoBehaviour
{
    /// <summary>ダイア価格テキスト</summary>
    [SerializeField]
    private UILabel m_diaPiceText;
    /// <summary>ダイアのIcon</summary>
    [SerializeField]
    private Transform m_diaIcon;
    /// <summary>Sprite</summary>
    [SerializeField]
    private UI2DSprite m_diaWaku;
    /// <summary>Sprite</summary>
    [SerializeField]
    private UI2DSprite m_diaTitle;
    /// <summary>ダイアアイテム</summary>
    [SerializeField]
    private UILabel m_diaTitleText;
    /// <summary>購入ボタン</summary>
    [SerializeField]
    Button m_BtnPurchase;

    /// <summary>
    /// A copy of the offer struct; later changes in the shop's list do not reach it, so Refresh
    /// receives the updated value as an argument.
    /// </summary>
    ChipExtensionShopView.CasinoChipExtension m_casinoChipExtension;
    public void Init(ChipExtensionShopView.CasinoChipExtension casinoChipExtension, int count)
    {
        m_casinoChipExtension = casinoChipExtension;

        // 売り切れ判定
        if (casinoChipExtension.purchaseCount >= casinoChipExtension.limit)
        {
            m_diaPiceText.text = Util.GetString("MERCHANDISE_SOLD_OUT");
        }
        else
        {
            // 金額
            m_diaPiceText.text = casinoChipExtension.cost.ToString();
        }

        //ボタン情報
        m_diaTitleText.text = m_casinoChipExtension.text;

        if(m_casinoChipExtension.merchandiseType == ChipExtensionShopView.MerchandiseType.EXTEND_LIMIT)
        {
            // Produces names such as "BtnChipExtension_5"; the shop splits on '_' to read the
            // prefix and the id.
            m_BtnPurchase.SetBtnName("BtnChipExtension_" + m_casinoChipExtension.casinoChipExtensionId);
        }
        else
        {
            m_BtnPurchase.SetBtnName("BtnChipExtensionBreakthrough_" + m_casinoChipExtension.casinoChipExtensionId);
        }

        //背景
        GameObject chipExtensionEffectObj = Resources.Load<GameObject>("Sprites/Shop/eff/yellowbox_chip" + ( count + 1 ));
        GameObject spritChip = Instantiate(chipExtensionEffectObj) as GameObject;
        spritChip.transform.parent = m_diaIcon.transform;
        spritChip.transform.localScale = new Vector3(1, 1, 1);
        // Parenting happens before scale and position are set, so the effect sits at the icon's
        // origin at unit scale.
        spritChip.transform.localPosition = new Vector3(0, 0, 0);

        //アセットバンドリングの画像差し替え
        UI2DSprite ui2dSpritChip = spritChip.GetComponent<UI2DSprite>();
        if (ui2dSpritChip != null)
        {
            // Replaces the sprite of the resource-loaded prefab with the asset-bundle sprite of
            // the same name.
            ui2dSpritChip.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Shop, "yellowbox_chip" + (count + 1));
        }

        //読み込んだテクスチャをフレームにはめる
        Sprite sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Shop, "yellowbox" + (count + 1));
        // The frame uses "yellowbox" plus the same 1-based position, e.g. "yellowbox2" for the
        // second tile.
        m_diaWaku.sprite2D = sprite;
    }

    /// <summary>
    /// ボタンの場合は状態変築
    /// </summary>
    /// <param name="casinoChipExtension"></param>
    public void Refresh(ChipExtensionShopView.CasinoChipExtension casinoChipExtension)
    {
        // 売り切れ判定
        if (casinoChipExtension.purchaseCount >= casinoChipExtension.limit)
        {
            m_diaPiceText.text = Util.GetString("MERCHANDISE_SOLD_OUT");
        }
    }
}
