/*
 * Top screen of the grand prix: loads its sprite bundles, builds one tile per game state, picks
 * title and information art by whether the term has ended, and routes taps. HandleTouchEvent gives
 * input first to an open web view popup, then to an open ranking view, and only otherwise raycasts
 * its own buttons. isOpen gates Show and Close so each acts once per opening, and OnDestroy
 * releases the bundles loaded here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CasinoGrandPrixView : MonoBehaviour
{
	[SerializeField]
	private Camera m_camera;

	[SerializeField]
	private GameObject m_topViewRoot;

	[SerializeField]
	private CasinoUI2DSprite m_titleImage;

	[SerializeField]
	private CasinoUI2DSprite m_informationImage;

	[SerializeField]
	private UITable m_itemsParent;

	[SerializeField]
	private CasinoGrandPrixTopGameListItem m_gameStatePrefab;

	[SerializeField]
	private CasinoGrandPrixRankingView m_rankingView;

	private bool m_isOpen;

	/// <summary>
	/// The same list serves the load, the loaded check and the release.
	/// </summary>
	private readonly List<string> m_loadAssetBundle;

	public bool isOpen
	{
		get
		{
			return this.m_isOpen;
		}
	}

	public CasinoGrandPrixView()
	{
		List<string> list = new List<string>();
		list.Add(AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix.ToString());
		list.Add(AssetBundleLabel.Sprites__Common.ToString());
		this.m_loadAssetBundle = list;
	}

	public static CasinoGrandPrixView CreateCasinoGrandPrixView(Transform parent)
	{
		CasinoGrandPrixView casinoGrandPrixView = null;
		Util.GetResourceObject<CasinoGrandPrixView>(ref casinoGrandPrixView, "Prefabs/View/Casino/CasinoGrandPrixView", null, null);
		casinoGrandPrixView.transform.Initialize(parent);
		casinoGrandPrixView.Init();
		return casinoGrandPrixView;
	}

	private void Init()
	{
		// Closed right after creation so the top screen starts with the ranking hidden.
		if (this.m_rankingView != null)
		{
			this.m_rankingView.Close();
		}
	}

	public void Show()
	{
		if (this.isOpen)
		{
			return;
		}
		// Without server state there is nothing to list, so the view stays closed.
		if (Singleton<ServerDataManager>.I.winRankingState == null)
		{
			return;
		}
		base.StartCoroutine(this._Show());
		// Set right after starting the coroutine, so isOpen is already true while bundles load.
		this.m_isOpen = true;
	}

	private IEnumerator _Show()
	{
		Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(this.m_loadAssetBundle, null, false);
		// Polled once per frame; tiles need the bundle for their backgrounds.
		while (!Singleton<AssetBundleManager>.I.IsLoaded(this.m_loadAssetBundle))
		{
			yield return null;
		}
		foreach (WinRankingState.GameState gameState in Singleton<ServerDataManager>.I.winRankingState.gameStateList)
		{
			CasinoGrandPrixTopGameListItem item = Util.GetInstantiateObject<CasinoGrandPrixTopGameListItem>(this.m_gameStatePrefab, this.m_itemsParent.transform, null);
			item.transform.Initialize(null);
			item.Set(gameState);
		}
		this.m_itemsParent.Reposition();
		Sprite titleSprite = null;
		// The termed flag picks result art over live art; a missing sprite leaves the current
		// image.
		if (!Singleton<ServerDataManager>.I.winRankingTermed)
		{
			titleSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix, "gp_maintitle");
		}
		else
		{
			titleSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix, "gp_maintitle_result");
		}
		if (titleSprite != null)
		{
			this.m_titleImage.sprite2D = titleSprite;
			this.m_titleImage.SetDimensions((int)titleSprite.bounds.size.x, (int)titleSprite.bounds.size.y);
		}
		Sprite informationSprite = null;
		if (!Singleton<ServerDataManager>.I.winRankingTermed)
		{
			informationSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix, "gp_information");
		}
		else
		{
			informationSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix, "gp_information_result");
		}
		if (informationSprite != null)
		{
			this.m_informationImage.sprite2D = informationSprite;
			this.m_informationImage.SetDimensions((int)informationSprite.bounds.size.x, (int)informationSprite.bounds.size.y);
		}
		yield return null;
	}

	public void Close()
	{
		if (!this.m_isOpen)
		{
			return;
		}
		// Also halts a bundle load or tile build still in progress.
		base.StopAllCoroutines();
		this.m_isOpen = false;
	}

	public void HandleTouchEvent()
	{
		if (WebViewPopup.isOpen)
		{
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return;
		}
		if (this.m_rankingView != null && this.m_rankingView.isOpen)
		{
			this.m_rankingView.HandleTouchEvent();
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_camera);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				switch (hitButton.btnName)
				{
				case "Game":
				{
					// The button sits inside the tile, so the tile is searched upward from it.
					CasinoGrandPrixTopGameListItem componentInParents = NGUITools.FindInParents<CasinoGrandPrixTopGameListItem>(hitButton.transform);
					if (componentInParents != null)
					{
						OnlineCasinoControllerAbstract.SwitchOnlineGameController(componentInParents.onlineGame, 0, null);
					}
					break;
				}
				case "Ranking":
					// After the term ends the ranking opens as a web page; before that the in-app
					// view opens and the top root hides until its onClosed shows it again.
					if (Singleton<ServerDataManager>.I.winRankingTermed)
					{
						Singleton<WebViewPopup>.I.Open("/winranking/ranking", Util.GetString("CASINO_GP_RESULT_TITLE"), null, null);
					}
					else if (this.m_rankingView != null)
					{
						this.m_rankingView.Show();
						this.m_rankingView.onClosed = delegate()
						{
							this.m_topViewRoot.SetActive(true);
						};
						this.m_topViewRoot.SetActive(false);
					}
					break;
				case "Detail":
					Singleton<WebViewPopup>.I.Open("/winranking/detail", Util.GetString("CASINO_GP_DETAIL_TITLE"), null, null);
					break;
				case "Reward":
					Singleton<WebViewPopup>.I.Open("/winranking/reward", Util.GetString("CASINO_GP_REWARD_TITLE"), null, null);
					break;
				case "TopClose":
					this.Close();
					break;
				}
			}
		}
	}

	private void OnDestroy()
	{
		this.m_gameStatePrefab = null;
		// Stops pending loads, then releases the bundles listed in m_loadAssetBundle.
		Singleton<ResourceManager>.I.StopLoadingAssetBundles();
		Singleton<AssetBundleManager>.I.Release(this.m_loadAssetBundle, false, true);
	}
}
