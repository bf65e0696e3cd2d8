/*
 * Runs the standard token exchange screen. Before the base Open runs, it adds three asset bundles
 * to the load list. When no required item is given, it fetches a token event's talk lines in the
 * background and plays them through the controller's talk player. It also sets both curtain
 * sprites, hides VIP rewards, and clears the curtain references on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// TokenExchangeView.
/// </summary>
public class TokenExchangeView : TokenExchangeViewAbstract
{
	[SerializeField]
	private SpriteRenderer m_curtainLeft;

	[SerializeField]
	private SpriteRenderer m_curtainRight;

	/// <summary>
	/// Talk lines from the token event, given to the talk player as one list.
	/// </summary>
	private List<WinRankingState.Skit> m_skitList;
	/// <summary>初期化.</summary>
	public TokenExchangeView()
	{
		this.m_skitList = new List<WinRankingState.Skit>();
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public override void Open(OnlineCasinoControllerAbstract ctrl, TokenExchangeViewAbstract.SearchType searchType = TokenExchangeViewAbstract.SearchType.NONE, string requiredItem = "")
	{
		// These labels are added before base.Open, so they are in m_loadAssetBundle when the base
		// class handles the opening.
		this.m_loadAssetBundle.Add(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange.ToString());
		this.m_loadAssetBundle.Add(AssetBundleLabel.Effects__LimitedCasinoSkill__OutGame.ToString());
		this.m_loadAssetBundle.Add(AssetBundleLabel.Sprites__CasinoSkill__Common.ToString());
		base.Open(ctrl, searchType, requiredItem);
		// The talk is fetched only when no required item was requested. The request runs in the
		// background and shows no error popup.
		if (string.IsNullOrEmpty(requiredItem))
		{
			Singleton<NetworkManager>.I.Get("/ajax/casinobg/token", null, null, delegate(Dictionary<string, object> res)
			{
				if (res.ContainsKey("event"))
				{
					Dictionary<string, object> dictionary = res["event"] as Dictionary<string, object>;
					int id = Util.ConvertInt(dictionary["id"]);
					List<object> list = dictionary["talks"] as List<object>;
					// Each talk entry is parsed into a skit. The list is played only when the
					// controller has a talk player.
					foreach (Dictionary<string, object> param in list)
					{
						this.m_skitList.Add(WinRankingState.Skit.ParseSkit(param));
					}
					if (ctrl.talkPlayer != null)
					{
						ctrl.talkPlayer.Play(this.m_skitList, base.transform, ctrl.userStatus, 0.5f);
					}
				}
			}, null, NetworkManager.RequestOptions.BACKGROUND | NetworkManager.RequestOptions.NO_ERROR_POPUP, 1f);
		}
	}

	/// <summary>
	/// スプライトの切り替え.
	/// </summary>
	protected override void setSprite()
	{
		// Both curtains use the same gift_curtain sprite.
		this.m_curtainLeft.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "gift_curtain");
		this.m_curtainRight.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "gift_curtain");
	}

	protected override bool isVisible(CasinoReward casinoReward)
	{
		// VIP rewards are left out of this view.
		return !casinoReward.isVip;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.m_curtainLeft != null)
		{
			this.m_curtainLeft.sprite = null;
		}
		this.m_curtainLeft = null;
		if (this.m_curtainRight != null)
		{
			this.m_curtainRight.sprite = null;
		}
		this.m_curtainRight = null;
	}
}
