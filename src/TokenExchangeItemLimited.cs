/*
 * Shows one limited-reward entry in the token exchange stall and is not rebuilt. When it becomes
 * visible it loads pedestal and label sprites for the reward's limited asset and recolors its
 * texts from the limited group's label colors. SetToken stores the reward and group, which those
 * later loads and colors read, and puts the item into one of three states: locked until a later
 * opening, locked behind a tutorial, or exchangeable.
 */
using System;
using UnityEngine;

/// <summary>
/// 交換屋台アイテム単体を管理する
/// 再生成しない
/// </summary>
public class TokenExchangeItemLimited : TokenExchangeItem
{
	/// <summary>
	/// Outline width given to each of the three texts when the group supplies an outline color.
	/// </summary>
	private float m_outlineWidth;
	/// <summary>初期化.</summary>
	public TokenExchangeItemLimited()
	{
		this.m_outlineWidth = 0.1f;
	}

	protected override void OnVisible()
	{
		// The base class runs first, and the limited sprites and colors are then applied over what
		// it set.
		base.OnVisible();
		this.SetLimitedSprite();
	}

	private void SetLimitedSprite()
	{
		// The bundle name is the limited-reward sprite label followed by the reward's
		// limitedAssetId, so m_casinoReward must already be set by SetToken. The sprite arrives in
		// a callback, and the failure callback is empty, so a failed load leaves the pedestal
		// sprite unchanged.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(PartialAssetBundleLabel.Sprites__OnlineCasino__TokenExchange__LimitedReward__.ToString() + this.m_casinoReward.limitedAssetId, "gift_pedestal", delegate(Sprite assetObject)
		{
			this.m_plateSpritePedestal.sprite = assetObject;
		}, delegate
		{
		}, null, true, PosType.TAIL, true);
		// Same bundle as the pedestal, but for the label plate sprite.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(PartialAssetBundleLabel.Sprites__OnlineCasino__TokenExchange__LimitedReward__.ToString() + this.m_casinoReward.limitedAssetId, "gift_label", delegate(Sprite assetObject)
		{
			this.m_plateSpriteLabel.sprite = assetObject;
		}, delegate
		{
		}, null, true, PosType.TAIL, true);
		// Without a limited group, the texts keep the colors the base class gave them.
		if (this.m_casinoRewardLimitedGroup != null)
		{
			Color white = Color.white;
			// The Main color sets both gradient ends of the three texts, which gives each text one
			// flat color.
			if (this.m_casinoRewardLimitedGroup.TryGetLabelColor(ref white, CasinoRewardLimitedGroup.eColorType.Main))
			{
				this.m_textTokenName.topColor = white;
				this.m_textTokenName.botColor = white;
				this.m_textNextTokenRequiredChip.topColor = white;
				this.m_textNextTokenRequiredChip.botColor = white;
				this.m_textNextText.topColor = white;
				this.m_textNextText.botColor = white;
			}
			// The same variable is passed again for the outline color. Outline is switched on only
			// when this lookup succeeds.
			if (this.m_casinoRewardLimitedGroup.TryGetLabelColor(ref white, CasinoRewardLimitedGroup.eColorType.Outline))
			{
				this.m_textTokenName.outlineColor = white;
				this.m_textTokenName.outlineWidth = this.m_outlineWidth;
				this.m_textTokenName.useOutline = true;
				this.m_textNextTokenRequiredChip.outlineColor = white;
				this.m_textNextTokenRequiredChip.outlineWidth = this.m_outlineWidth;
				this.m_textNextTokenRequiredChip.useOutline = true;
				this.m_textNextText.outlineColor = white;
				this.m_textNextText.outlineWidth = this.m_outlineWidth;
				this.m_textNextText.useOutline = true;
			}
		}
	}

	/// <summary>トークンを設定.</summary>
	public override void SetToken(CasinoReward casinoReward, CasinoRewardLimitedGroup casinoRewardLimitedGroup)
	{
		// Both values are kept in fields because SetLimitedSprite reads them later, when the item
		// becomes visible.
		this.m_casinoReward = casinoReward;
		this.m_casinoRewardLimitedGroup = casinoRewardLimitedGroup;
		this._createRewardImage(casinoReward);
		this.m_objNewIcon.SetActive(false);
		// First state: the reward opens later. The lock is shown, and the remaining play count and
		// game-type text say how to open it.
		if (casinoReward.isNextOpen)
		{
			this.m_objNextLock.gameObject.SetActive(true);
			// Collaboration rewards keep their normal colors and costs. Other rewards are dimmed
			// to RGB 70 on the sprite and on every child SpriteRenderer, inactive ones included,
			// and their name and costs are hidden behind "???".
			if (!casinoReward.isCollabo)
			{
				this.m_imageSprite.color = new Color32(70, 70, 70, byte.MaxValue);
				SpriteRenderer[] componentsInChildren = this.m_imageSprite.GetComponentsInChildren<SpriteRenderer>(true);
				foreach (SpriteRenderer spriteRenderer in componentsInChildren)
				{
					spriteRenderer.color = new Color32(70, 70, 70, byte.MaxValue);
				}
			}
			this.m_textNextOpenRewardInfo.text = string.Empty;
			if (this.m_casinoRewardLimitedGroup != null)
			{
				this.m_textNextOpenRewardInfo.text = this.m_casinoRewardLimitedGroup.popupStr;
			}
			string key = string.Format("ONLINE_GAME_TYPE_{0}", casinoReward.game);
			this.m_textNextOpenRewardInfo.text = Util.GetString(key);
			this.m_textNextOpenRewardNumber.text = casinoReward.remainingPlayCount.ToString();
			this.m_textNextOpenRewardTutorial.gameObject.SetActive(false);
			if (casinoReward.isCollabo)
			{
				this.m_textTokenRequiredChip.text = Util.FormatNumber(casinoReward.requiredChip);
				this.m_textNextTokenRequiredChip.text = Util.FormatNumber(casinoReward.nextRequiredChip);
			}
			else
			{
				this.m_textTokenName.text = "???";
				this.m_textTokenRequiredChip.text = "???";
				this.m_textNextTokenRequiredChip.text = "???";
			}
			this.m_btnRewardInfo.gameObject.SetActive(false);
			this.m_objNewIcon.SetActive(false);
		}
		else if (!Singleton<ServerDataManager>.I.ExistUserTutorial(32) && casinoReward.type == Reward.Type.Item && casinoReward.itemId >= 1 && casinoReward.itemId <= 3)
		{
			this.m_objNextLock.gameObject.SetActive(true);
			this.m_imageSprite.color = new Color32(70, 70, 70, byte.MaxValue);
			SpriteRenderer[] componentsInChildren2 = this.m_imageSprite.GetComponentsInChildren<SpriteRenderer>(true);
			foreach (SpriteRenderer spriteRenderer2 in componentsInChildren2)
			{
				spriteRenderer2.color = new Color32(70, 70, 70, byte.MaxValue);
			}
			this.m_textNextOpenRewardInfo.gameObject.SetActive(false);
			this.m_textNextOpenRewardTutorial.text = Util.GetString("REWARD_NEXT_OPEN_TUTORIAL").Replace("\\n", Environment.NewLine);
			this.m_textTokenName.text = "???";
			this.m_textTokenRequiredChip.text = "???";
			this.m_textNextTokenRequiredChip.text = "???";
			this.m_btnRewardInfo.gameObject.SetActive(false);
		}
		else
		{
			// Exchangeable state: the button names carry the reward id after an underscore, so a
			// touch handler can split the name on '_' to find the action and the reward.
			this.m_button.SetBtnName("CasinoReward_" + this.m_casinoRewardId);
			this.m_btnRewardInfo.SetBtnName("BtnRewardInfo_" + this.m_casinoRewardId);
			this.m_textTokenRequiredChip.text = Util.FormatNumber(casinoReward.requiredChip);
			this.m_textNextTokenRequiredChip.text = Util.FormatNumber(casinoReward.nextRequiredChip);
			this.m_btnRewardInfo.gameObject.SetActive(InfoButtonUtil.IsCasinoRewardInfoButtonActive(casinoReward));
			// The NEW badge was turned off earlier in this method and comes back only when local
			// data still marks this reward as new.
			if (Singleton<LocalDataManager>.I.IsNewTokenExchange(this.m_casinoRewardId))
			{
				this.m_objNewIcon.SetActive(true);
			}
		}
	}
}
