/*
 * Shows a limited-time token exchange background: it builds its items as TokenExchangeItemLimited
 * and, for the first entry, shows a term label with the reward's end date, tinted from the limited
 * group. Awake hides the term. SetTokenBuildingLimited fills the term after the base
 * SetTokenBuilding has run. OnVisible loads the table and term sprites from a bundle named after
 * the reward's limitedAssetId. SetCamera passes the camera to the four term texts as well as to
 * the base.
 */
using System;
using UnityEngine;

public class TokenExchangeBgLimited : TokenExchangeBg
{
	private float m_outlineWidth = 1f;

	[SerializeField]
	private GameObject m_term;

	[SerializeField]
	private exSpriteFont m_termText;

	[SerializeField]
	private exSpriteFont m_termTextEnd;

	[SerializeField]
	private exSpriteFont m_termText2;

	[SerializeField]
	private exSpriteFont m_termText2End;

	[SerializeField]
	private SpriteRenderer m_termRenderer;

	private bool m_isCollabo;

	protected override void Awake()
	{
		base.Awake();
		m_bAlignment = true;
		// Stays hidden until SetTokenBuildingLimited is called with isFirst set to true.
		m_term.SetActive(false);
	}

	public override void SetCamera(Camera camera)
	{
		base.SetCamera(camera);
		m_termText.renderCamera = camera;
		m_termTextEnd.renderCamera = camera;
		m_termText2.renderCamera = camera;
		m_termText2End.renderCamera = camera;
	}

	protected override TokenExchangeItem instantiateItem()
	{
		// GetComponent returns null when the prefab has no TokenExchangeItemLimited component.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(m_prefabTokenExchangeItem);
		return gameObject.GetComponent<TokenExchangeItemLimited>();
	}

	public void SetTokenBuildingLimited(CasinoReward casinoReward, CasinoRewardLimitedGroup casinoRewardLimitedGroup, bool isFirst)
	{
		SetTokenBuilding(casinoReward, casinoRewardLimitedGroup);
		if (isFirst)
		{
			m_term.SetActive(true);
			// For an end date of 3/9 at 9:05 this gives "3/9", and the next line gives "9:05": the
			// minute is padded to two digits but the hour is not.
			m_termText.text = $"{casinoReward.endDate.Month}/{casinoReward.endDate.Day}";
			m_termText2.text = $"{casinoReward.endDate.Hour}:{casinoReward.endDate.Minute:00}";
			// DayOfWeek runs from 0 for Sunday to 6 for Saturday, so a Wednesday end date looks up
			// CASINO_REWARD_DAYOFAWEEK3.
			m_termTextEnd.text = Util.GetString("CASINO_REWARD_DAYOFAWEEK" + (int)casinoReward.endDate.DayOfWeek);
			// Fixed suffix text placed after the time.
			m_termText2End.text = "まで";
		}
		m_isCollabo = casinoReward.isCollabo;
		// Without a limited group, the term texts keep their current colors and outline settings.
		if (!(m_casinoRewardLimitedGroup == null))
		{
			Color color = Color.white;
			// The main color goes to both gradient ends, so the text is a flat color; if the
			// lookup fails, the colors are left as they were.
			if (m_casinoRewardLimitedGroup.TryGetTermColor(ref color, CasinoRewardLimitedGroup.eColorType.Main))
			{
				m_termText.topColor = color;
				m_termText.botColor = color;
				m_termText2.topColor = color;
				m_termText2.botColor = color;
				m_termTextEnd.topColor = color;
				m_termTextEnd.botColor = color;
				m_termText2End.topColor = color;
				m_termText2End.botColor = color;
			}
			if (m_casinoRewardLimitedGroup.TryGetTermColor(ref color, CasinoRewardLimitedGroup.eColorType.Outline))
			{
				m_termText.outlineColor = color;
				// Every outline uses m_outlineWidth, which is 1.
				m_termText.outlineWidth = m_outlineWidth;
				m_termText.useOutline = true;
				m_termText2.outlineColor = color;
				m_termText2.outlineWidth = m_outlineWidth;
				m_termText2.useOutline = true;
				m_termTextEnd.outlineColor = color;
				m_termTextEnd.outlineWidth = m_outlineWidth;
				m_termTextEnd.useOutline = true;
				m_termText2End.outlineColor = color;
				m_termText2End.outlineWidth = m_outlineWidth;
				m_termText2End.useOutline = true;
			}
		}
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		// Both sprites come from the same bundle. The failure callbacks do nothing, so a failed
		// load leaves the previous sprite in place.
		Singleton<ResourceManager>.I.LoadAsync(PartialAssetBundleLabel.Sprites__OnlineCasino__TokenExchange__LimitedReward__.ToString() + m_casinoReward.limitedAssetId, "gift_table", delegate(Sprite assetObject)
		{
			m_tableRenderer.sprite = assetObject;
		}, delegate
		{
		});
		string assetBundleName = PartialAssetBundleLabel.Sprites__OnlineCasino__TokenExchange__LimitedReward__.ToString() + m_casinoReward.limitedAssetId;
		Singleton<ResourceManager>.I.LoadAsync(assetBundleName, "gift_term", delegate(Sprite assetObject)
		{
			m_termRenderer.sprite = assetObject;
		}, delegate
		{
		});
	}

	/// <summary>
	/// Does nothing here; this class's sprites are set in OnVisible instead.
	/// </summary>
	public override void SetSprite(CasinoReward casinoReward = null)
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_termRenderer != null)
		{
			m_termRenderer.sprite = null;
		}
		m_termRenderer = null;
	}
}
