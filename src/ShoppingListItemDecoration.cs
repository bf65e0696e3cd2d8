/*
 * Fills one decoration row in a shopping list: name, owned count against the limit, new badge,
 * position icon and an action button. The button's name and label depend on the limit, on shop
 * data and on tutorial progress. Init stores the decoration id, and OnVisible uses that id to load
 * the picture asynchronously, only once per row.
 */
using UnityEngine;

public class ShoppingListItemDecoration : BuildingListItemAbstract {

    private int m_decorationId;

    [SerializeField]
    private CasinoUILabel m_textName;

    [SerializeField]
    private CasinoUILabel m_objCount;

    [SerializeField]
    private Transform m_newSprite;

    [SerializeField]
    private Button m_objButton;

    [SerializeField]
    private Button m_objInfoButton;

    [SerializeField]
    private UI2DSprite m_image;

    [SerializeField]
    private UI2DSprite m_posIcon;

    [SerializeField]
    private CasinoUILabel m_settingBtn;

    [SerializeField]
    private UI2DSprite m_iconPriceType;

    [SerializeField]
    private Sprite m_imageMoney;

    [SerializeField]
    private Sprite m_imageGold;

    [SerializeField]
    private Transform m_tansMask;

    bool m_bLoadImage = false;


    private void showArrow( Decoration decoration, Camera cam )
    {
        if ( Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) ) { return; }
    }

	public void Init(Decoration decoration, int count, Camera cam)
	{
        m_cam = cam;

		m_textName.text = decoration.name;
		m_objInfoButton.SetBtnName("DecorationInfo_" + decoration.id);
		m_objInfoButton.gameObject.SetActive(InfoButtonUtil.IsDecorationInfoButtonActive(decoration) && Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()));
		m_newSprite.gameObject.SetActive(Singleton<LocalDataManager>.I.IsNewDecoration(decoration.id));
		// A limit of -1 hides the count label.
		if (decoration.count == -1)
		{
			m_objCount.gameObject.SetActive(false);
		}
		else
		{
			// For example, 2 owned against a limit of 5 reads 2/5.
			m_objCount.text = count + "/" + decoration.count;
		}
		// At the limit and sold in the shop, the row offers a purchase, or for light and road
		// kinds the text set below. With a limit of -1, any non-negative count passes this test.
		if (count >= decoration.count && Singleton<ServerDataManager>.I.ExistShopDecoration(decoration.id))
        {
            bool lightroad = false;
            foreach (Decoration.PosType item in decoration.posTypes)
            {
                if (item == Decoration.PosType.Light || item == Decoration.PosType.Road)
                {
                    lightroad = true;
                    break;
                }
            }

            // The positive-limit test means unlimited light and road items fall through to the
            // purchase branch.
            if (lightroad && decoration.count > 0 )//ライト・ロード
            {
                m_settingBtn.text = Util.GetString("BUILDING_DECO_LIGHT_ROAD_BTN");
                m_settingBtn.pivot = UIWidget.Pivot.Center;
                m_settingBtn.spacingX = 5;
                m_iconPriceType.gameObject.SetActive(false);
                m_tansMask.gameObject.SetActive(false);
            }
            else
            {
                ShopDecoration shopDecoration = Singleton<ServerDataManager>.I.GetShopDecoration(decoration.id);
                m_settingBtn.text = Util.FormatNumber(shopDecoration.price);
                m_settingBtn.pivot = UIWidget.Pivot.Right;
                m_settingBtn.spacingX = 0;
                string btnName = null;
                // Gold prices get a confirm-then-buy button name and money prices a direct buy
                // name; any other price type leaves the name null.
                switch (shopDecoration.priceType)
                {
                    case ShopDecoration.PriceType.Gold:
                        btnName = "DecorationConfirmdAndBuy_" + decoration.id;
                        m_iconPriceType.sprite2D = m_imageGold;
                        break;
                    case ShopDecoration.PriceType.Money:
                        btnName = "DecorationBuy_" + decoration.id;
                        m_iconPriceType.sprite2D = m_imageMoney;
                        break;
                }
                // Before the last tutorial is recorded, the button is not renamed and the mask is
                // shown over it.
                if ( Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) )
                {
                    m_objButton.SetBtnName(btnName);
                    m_tansMask.gameObject.SetActive(false);
                }
                else
                {
                    m_tansMask.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // Below the limit, or not sold in the shop: a plain centered label, a Decoration_
            // button name and no price icon.
            m_settingBtn.text = Util.GetString("BUILDING_DECO_BTN");
            m_settingBtn.pivot = UIWidget.Pivot.Center;
            m_settingBtn.spacingX = 5;
            m_objButton.SetBtnName("Decoration_" + decoration.id);
            m_iconPriceType.gameObject.SetActive(false);
            m_tansMask.gameObject.SetActive(false);
        }

		m_posIcon.sprite2D = decoration.LoadPositionSprite();
        m_decorationId = decoration.id;

        showArrow( decoration, cam );
	}

	protected override void OnVisible()
    {
		base.OnVisible();


		if (m_bLoadImage) {
			return;
		}

		m_bLoadImage = true;

		// An id of 0, the value left when Init has not run, skips the load.
		if (m_decorationId != 0)
        {
			ResourceImage.SetAsyncImage (
				PartialAssetBundleLabel.Sprites__Deco__.ToString(),
				m_decorationId.ToString(),
				m_image,
				() => {
					// The image's scale is reset to one once it arrives.
					m_image.transform.localScale = Vector3.one;
					}
			);
		}
	}

}
