/*
 * Fills one row of the diamond shop list from a price entry. count is the zero-based row position,
 * and count + 1 picks the effect prefab, its sprite and the frame sprite, so row 0 uses "dia1" and
 * "bluebox1".
 */
using UnityEngine;

public class DiaPriceList : MonoBehaviour {

	[SerializeField]
	private UILabel m_diaPiceText;
	
	[SerializeField]
	private Transform m_diaIcon;
	
	[SerializeField]
	private UI2DSprite m_diaWaku;
	
	[SerializeField]
	private UILabel m_diaTitleText;
	
	[SerializeField]
	private Button m_BtnPurchase;
	
	[SerializeField]
	private System.Collections.Generic.List<Sprite>m_iconSpirteList;
	
	private DiaShopView.Price m_price;
	
	public void Init(DiaShopView.Price price, int count)
	{
		m_price = price;
		
		m_diaPiceText.text = m_price.yenWithTax.ToString();
		m_diaTitleText.text = m_price.qty.ToString();
		
		//アニメーションのエフェクトをロード
		GameObject effObj = Resources.Load<GameObject>("Sprites/Shop/eff/dia" + (count + 1));
		

		// The effect goes under the icon at unit scale and zero offset so it sits on the icon.
		GameObject newEffObj = Instantiate(effObj) as GameObject;
		
		//親を設定
		newEffObj.transform.parent = m_diaIcon.transform;
		newEffObj.transform.localScale = Vector3.one;
		newEffObj.transform.localPosition = Vector3.zero;
		
		//プレハブからアニメーションのエフェクトをゲットして、↑のgameobjに画像を入る
		UI2DSprite sp = newEffObj.GetComponent<UI2DSprite>();
		if(sp != null)
		{
			sp.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Shop, "dia" + (count + 1));
		}
		
		Sprite sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Shop, "bluebox" + (count + 1 )); 
		m_diaWaku.sprite2D = sprite;
		
		// Touch handlers split button names at '_', so the part after BtnPurchase carries the
		// product id.
		m_BtnPurchase.SetBtnName( "BtnPurchase_" + m_price.productId );
	}
	
	void OnDestroy()
	{
		m_iconSpirteList.Clear();
	}
}
