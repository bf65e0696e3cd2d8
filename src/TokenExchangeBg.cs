/*
 * Shows a board that holds up to three token exchange items. SetTokenBuilding makes each item from
 * the prefab, passes it the camera and the reward, parents it under m_trans2d, and shows the board
 * with the first item. The last reward added is kept, and the table sprite is reloaded. SetCamera
 * must come before adding items, since each item gets m_camera when created.
 */
using UnityEngine;
using System.Collections.Generic;

public class TokenExchangeBg : MonoBehaviour
{
	/// <summary>
	/// Horizontal spacing between neighbouring items.
	/// </summary>
	protected const float kAlinmentX	= 280f;

	protected Camera		m_camera	= null;
	[SerializeField]
	protected GameObject	m_board	= null;
	[SerializeField] 
	protected Transform	m_trans2d	= null;
	[SerializeField]
	protected GameObject	m_prefabTokenExchangeItem	= null;
	[SerializeField]
	protected SpriteRenderer m_tableRenderer = null;
	protected bool			m_bAlignment	= false;

	protected CasinoReward m_casinoReward	= null;
	protected CasinoRewardLimitedGroup m_casinoRewardLimitedGroup = null;

	protected List<TokenExchangeItem>	m_listToken		= new List<TokenExchangeItem>();

	protected virtual void Awake()
	{
		m_board.SetActive(false);
		m_bAlignment = false;
	}

	public virtual void SetCamera(Camera camera)
	{
		m_camera = camera;
	}

	protected virtual TokenExchangeItem instantiateItem()
	{
		GameObject gameObject	= GameObject.Instantiate(m_prefabTokenExchangeItem) as GameObject;
		return gameObject.GetComponent<TokenExchangeItem>();
	}

	protected virtual void OnVisible() { }

	public void SetTokenBuilding(CasinoReward casinoReward, CasinoRewardLimitedGroup casinoRewardLimitedGroup)
	{
		// The board holds three items; any further calls are ignored.
		if(m_listToken.Count >= 3)
		{
			// スペースが足りねぇよ！
			return;
		}

		if(m_listToken.Count == 0)
		{
			m_board.SetActive(true);
		}

		TokenExchangeItem tokenExchangeItem	= instantiateItem();
		tokenExchangeItem.SetCamera(m_camera);
		tokenExchangeItem.SetToken(casinoReward, casinoRewardLimitedGroup);
		tokenExchangeItem.transform.parent	= m_trans2d;
		// Uses the count before adding, so items start at x = -280, 0 and 280; Alignment can
		// recenter them.
		tokenExchangeItem.transform.localPosition	= new Vector3((m_listToken.Count - 1) * kAlinmentX, 0f, -4f);
		m_listToken.Add(tokenExchangeItem);

		// Only the most recently added reward and group are kept.
		m_casinoReward = casinoReward;
		m_casinoRewardLimitedGroup = casinoRewardLimitedGroup;
		SetSprite(casinoReward);
	}

	public virtual void SetSprite(CasinoReward casinoReward = null)
	{
		m_tableRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__TokenExchange, "gift_table");
	}

	public virtual void Alignment()
	{
		if(m_bAlignment == false)
		{
			// アライメント不要です。
			return;
		}

		float firstPosx	= 0f;
		// Centers the row, e.g. two items go to -140 and 140, three to -280, 0 and 280; any other
		// count leaves positions unchanged.
		switch(m_listToken.Count)
		{
			case 1:
				firstPosx	= 0f;
				break;
			case 2:
				firstPosx	= -140f;
				break;
			case 3:
				firstPosx	= -280f;
				break;
			default:
				// あるはずないよ。
				return;
		}

		for(int i = 0; i < m_listToken.Count; i++)
		{
			m_listToken[i].transform.localPosition	= new Vector3(firstPosx + i * kAlinmentX, 0f, -4f);
		}
	}

	protected virtual void OnDestroy()
	{
		// Drops the prefab, list and table sprite references when the board is destroyed.
		m_prefabTokenExchangeItem = null;
		if (m_listToken != null)
		{
			m_listToken.Clear();
		}
		if (m_tableRenderer != null)
		{
			m_tableRenderer.sprite = null;
		}
		m_tableRenderer = null;
	}
}
