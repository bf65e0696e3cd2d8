/*
 * Shows the gold packs on sale in a popup. Show opens it, clears old entries, loads the shop
 * sprite bundle, then asks the server for the price list and lays out one DiaPriceList per price.
 * HandleTouchEvent handles close, purchase and the two legal help pages, which open in
 * WebViewPopup and take every touch while open. OnCompleted has the listener refresh the user's
 * status, and closing destroys the whole popup object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gold (diamond) shop: the packs on sale, by price. Buying is the app store's; the store tells
/// NativeReceiver when a purchase completes, which hands it on here.
/// </summary>
public class DiaShopView : PopupAbstract
{
	[Serializable]
	public class Price
	{
		/// <summary>
		/// Matched against the id passed to OnCompleted.
		/// </summary>
		public string productId;
		public int yenWithTax;
		public int qty;

		public static Price ParsePrice(Dictionary<string, object> dic)
		{
			var price = new Price();
			price.productId = Util.ParseString(dic, "productId");
			price.yenWithTax = Util.ParseInt(dic, "yenWithTax");
			price.qty = Util.ParseInt(dic, "qty");
			return price;
		}
	}

	/// <summary>
	/// The sprite bundle that must be loaded before price entries are built.
	/// </summary>
	private readonly List<string> m_loadAssetBundle = new List<string> { AssetBundleLabel.Sprites__Shop.ToString() };

	[SerializeField] private DiaPriceList m_prefabDiaPrice;
	[SerializeField] private GameObject m_diaPricePos;

	private Camera m_cam;
	private MenuViewListener m_listener;
	private List<Price> m_prices = new List<Price>();
	private List<DiaPriceList> m_priceLists = new List<DiaPriceList>();
	private bool m_isBuying = false;

	public void Init(Camera cam, MenuViewListener listener)
	{
		m_cam = cam;
		m_listener = listener;
	}

	public void Show()
	{
		// A second call while open does nothing, so the entries are not built twice.
		if (isOpen) return;
		Open();
		ClearObjects();
		Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle, () =>
		{
			Singleton<NetworkManager>.I.Post("/ajax/gold/list", null, null, delegate (Dictionary<string, object> dic)
			{
				m_prices.Clear();
				// Prices are kept in server order, which is also the layout order.
				foreach (object price in (dic["prices"] as List<object>))
				{
					m_prices.Add(Price.ParsePrice(price as Dictionary<string, object>));
				}
				OnShow();
			});
		}, false);
	}

	/// <summary>
	/// Packs go three to a row, 240 units apart.
	/// </summary>
	private void OnShow()
	{
		for (int i = 0; i < m_prices.Count; i++)
		{
			DiaPriceList priceList = (DiaPriceList)Instantiate(m_prefabDiaPrice);
			priceList.transform.parent = m_diaPricePos.transform;
			// The column is i % 3 and the row i / 3, e.g. the fifth pack (i = 4) lands at (240,
			// -204, -1).
			priceList.transform.localPosition = new Vector3((i % 3) * 240, (i / 3) * -204, -1);
			priceList.transform.localScale = Vector3.one;
			priceList.Init(m_prices[i], i);
			m_priceLists.Add(priceList);
		}
	}

	private void ClearObjects()
	{
		// Resets the buying flag along with the entries.
		m_isBuying = false;
		foreach (DiaPriceList priceList in m_priceLists)
		{
			Destroy(priceList.gameObject);
		}
		m_priceLists.Clear();
	}

	public void OnCompleted(string productId)
	{
		m_isBuying = false;
		// Only a product id from the current price list leads to a status refresh, and others are
		// ignored.
		Price price = m_prices.Find(x => x.productId == productId);
		if (price == null) return;
		if (m_listener != null)
		{
			m_listener.UpdateUserStatus();
		}
	}

	public void TouchHandleEvent()
	{
		HandleTouchEvent();
	}

	protected override void _FinishClose()
	{
		base._FinishClose();
		// The object is destroyed after closing, so showing the shop again needs a new instance.
		Destroy(gameObject);
	}

	public override bool HandleTouchEvent()
	{
		// The base popup gets the touch first, and if it handles it nothing else runs.
		if (base.HandleTouchEvent()) return true;

		if (Input.GetMouseButtonDown(0))
		{
			// The press is hit-tested here so that hitButton is set when the release is read
			// below.
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
		}

		if (WebViewPopup.isOpen)
		{
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return true;
		}

		if (!Input.GetMouseButtonUp(0)) return false;

		Button button = Singleton<ButtonManager>.I.hitButton;
		if (button == null) return false;

		// Only the part before the first underscore picks the action, e.g. "BtnPurchase_3" acts as
		// BtnPurchase.
		string[] values = button.btnName.Split('_');
		switch (values[0])
		{
			case "BtnClose":
				Close();
				break;
			case "BtnPurchase":
				// The purchase itself runs in the store; OnCompleted follows when it is paid.
				m_isBuying = true;
				break;
			case "paymentlaw":
				Singleton<WebViewPopup>.I.Open("/help/paymentlaw", Util.GetString("PAYMENTLAW_POPUP_TITLE"));
				break;
			case "goldtos":
				Singleton<WebViewPopup>.I.Open("/help/goldtos", Util.GetString("GOLDTOS_POPUP_TITLE"));
				break;
		}
		// Any release on a button counts as handled, even one that matches no case.
		return true;
	}
}
