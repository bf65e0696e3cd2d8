/*
 * Drives the seat of one other player at the daifugo table. Init loads the OtherPlayer prefab,
 * takes over the turn-order effect, mirrors a right seat and resets the seat to empty, and later
 * calls switch between the empty, waiting and in-game displays. Face-down cards are kept as a
 * wanted count plus a list of sprites: SetRemainingTrumpCount changes the count and redraws, while
 * ShiftRemainingTrumpCards and PushRemainingTrumpCards move existing sprites between seats, and
 * RedrawRemainingTrump then lays them out again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Another player's seat at the daifugo table: their avatar and chips, rank, entry bet and the
/// face-down cards left in their hand.
/// </summary>
public class DaifugoPlayerView : MonoBehaviour
{
	/// <summary>
	/// Horizontal gap in local units between neighbouring face-down cards.
	/// </summary>
	private const float REMAINING_TRUMP_SPACE = 8f;

	[SerializeField]
	private Transform m_otherPlayerParent;

	[SerializeField]
	private Transform m_transChipIconPos;

	[SerializeField]
	private Transform m_transOrderPos;

	[SerializeField]
	private GameObject m_infoObject;

	[SerializeField]
	private UI2DSprite m_rankSprite;

	[SerializeField]
	private GameObject m_entryInfo;

	[SerializeField]
	private UILabel m_entryBetLabel;

	[SerializeField]
	private GameObject m_waitObject;

	[SerializeField]
	private Transform m_remainingTrumpParent;

	[SerializeField]
	private UI2DSprite m_remainingTrumpPrefab;

	[SerializeField]
	private UILabel m_remainingTrumpCountLabel;

	private NGUIOtherPlayer m_otherPlayer;

	/// <summary>
	/// Sprites actually on screen; RedrawRemainingTrump brings its length in line with
	/// m_remainingTrumpCount.
	/// </summary>
	private List<UI2DSprite> m_remainingTrumps = new List<UI2DSprite>();

	/// <summary>
	/// Wanted number of face-down cards, which can differ from the list length until the next
	/// redraw.
	/// </summary>
	private int m_remainingTrumpCount;

	public NGUIOtherPlayer otherPlayer
	{
		get { return m_otherPlayer; }
	}

	public ModelThumbnailView Avatar
	{
		get { return m_otherPlayer.avatar; }
	}

	public Transform transChipIconPos
	{
		get { return m_transChipIconPos; }
	}

	/// <summary>A seat on the right side mirrors its info and cards to the inner side.</summary>
	public void Init(Camera uiCamera, GameObject junbanEffect, bool isRight)
	{
		Util.GetResourceObject(ref m_otherPlayer, "prefabs/casino/OtherPlayer", m_otherPlayerParent, Vector3.zero);
		m_otherPlayer.SetUiCamera(uiCamera);

		// The effect is reparented under the seat, centred and hidden until used.
		junbanEffect.transform.parent = transform;
		junbanEffect.transform.localPosition = Vector3.zero;
		junbanEffect.SetActive(false);

		if (isRight)
		{
			// Negating local x moves each element to the other side of the seat, e.g. a panel at x
			// = 120 moves to x = -120.
			foreach (var trans in new Transform[] { m_infoObject.transform, m_entryInfo.transform, m_remainingTrumpParent, m_transOrderPos })
			{
				var pos = trans.localPosition;
				trans.localPosition = new Vector3(-pos.x, pos.y, pos.z);
			}
		}
		// The seat starts empty, with no cards, until a player is set.
		SetEmpty();
	}

	public void SetBtnName(string btnName)
	{
		m_otherPlayer.SetButtonName(btnName);
	}

	public void SetPlayer(OnlinePlayer player)
	{
		m_otherPlayer.SetPlayer(player);
	}

	public bool IsEmpty()
	{
		return m_otherPlayer.IsEmpty();
	}

	public void SetEmpty()
	{
		m_otherPlayer.SetEmpty();
		m_otherPlayer.HideTimeGauge();
		m_waitObject.SetActive(false);
		HideInfo();
		HideEntryInfo();
		SetRemainingTrumpCount(0);
	}

	/// <summary>Seated, waiting for the next game.</summary>
	public void SetWait()
	{
		m_waitObject.SetActive(true);
	}

	public void SetRank(DaifugoRank rank)
	{
		// Any rank not matched below uses this sprite.
		string spriteName = "commoner";
		switch (rank)
		{
		case DaifugoRank.Daifugo:
			spriteName = "millionaire";
			break;
		case DaifugoRank.Fugo:
			spriteName = "rich_man";
			break;
		case DaifugoRank.Hinmin:
			spriteName = "poor_man";
			break;
		case DaifugoRank.Daihinmin:
			spriteName = "penniless";
			break;
		}
		m_rankSprite.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineDaifugo__UI, spriteName);
	}

	public void ShowInfo()
	{
		// Showing the info also hides the waiting marker.
		m_waitObject.SetActive(false);
		m_infoObject.SetActive(true);
	}

	public void HideInfo()
	{
		m_infoObject.SetActive(false);
	}

	public void ShowTimeGauge(float time)
	{
		m_otherPlayer.ShowTimeGauge(time);
	}

	public void HideTimeGauge()
	{
		m_otherPlayer.HideTimeGauge();
	}

	public void ShowEntryInfo(long bet, float scale)
	{
		m_entryBetLabel.text = bet.ToString();
		m_entryInfo.SetActive(true);
		// The bet panel bounces by the given scale over one second each time it appears.
		iTween.PunchScale(m_entryInfo, Vector3.one * scale, 1f);
	}

	public void HideEntryInfo()
	{
		m_entryInfo.SetActive(false);
	}

	public Vector3 GetOrderPos()
	{
		return m_transOrderPos.position;
	}

	public void ShowRemainingTrumpImage()
	{
		m_remainingTrumpParent.gameObject.SetActive(true);
	}

	public void HideRemainingTrumpImage()
	{
		m_remainingTrumpParent.gameObject.SetActive(false);
	}

	public Vector3 GetRemainingTrumpCardPos()
	{
		return m_remainingTrumpParent.position;
	}

	public void SetRemainingTrumpCount(int count)
	{
		m_remainingTrumpCount = count;
		RedrawRemainingTrump();
	}

	/// <summary>Takes up to count cards off the hand, to be handed to another seat.</summary>
	public List<UI2DSprite> ShiftRemainingTrumpCards(int count)
	{
		// Asking for more cards than there are takes all of them, e.g. 5 from a hand of 3 returns
		// 3.
		count = Mathf.Min(count, m_remainingTrumps.Count);
		// Cards come off the end of the list, which are drawn rightmost and on top.
		var cards = m_remainingTrumps.GetRange(m_remainingTrumps.Count - count, count);
		m_remainingTrumps.RemoveRange(m_remainingTrumps.Count - count, count);
		m_remainingTrumpCount -= count;
		// The sprites are neither destroyed nor moved here, so they stay alive for another seat's
		// PushRemainingTrumpCards.
		return cards;
	}

	public void PushRemainingTrumpCards(List<UI2DSprite> cards)
	{
		foreach (var card in cards)
		{
			// Setting the parent keeps each card where it is on screen until RedrawRemainingTrump
			// moves it into place.
			card.transform.parent = m_remainingTrumpParent;
			m_remainingTrumps.Add(card);
		}
		m_remainingTrumpCount += cards.Count;
	}

	/// <summary>Lays out one face-down card for each card left in the hand.</summary>
	public void RedrawRemainingTrump()
	{
		// Missing cards are made from the prefab, and surplus ones are destroyed from the end.
		while (m_remainingTrumps.Count < m_remainingTrumpCount)
		{
			m_remainingTrumps.Add(Util.GetInstantiateObject(m_remainingTrumpPrefab, m_remainingTrumpParent, null));
		}
		while (m_remainingTrumpCount < m_remainingTrumps.Count)
		{
			Destroy(m_remainingTrumps[m_remainingTrumps.Count - 1].gameObject);
			m_remainingTrumps.RemoveAt(m_remainingTrumps.Count - 1);
		}
		// Each card sits REMAINING_TRUMP_SPACE further right and one depth higher, e.g. three
		// cards sit at x 0, 8 and 16 with depths d, d+1 and d+2 for a prefab depth d, so later
		// cards draw on top.
		for (int i = 0; i < m_remainingTrumps.Count; i++)
		{
			m_remainingTrumps[i].transform.localPosition = new Vector3(REMAINING_TRUMP_SPACE * i, 0f, 0f);
			m_remainingTrumps[i].depth = m_remainingTrumpPrefab.depth + i;
		}
		m_remainingTrumpCountLabel.text = m_remainingTrumpCount.ToString();
	}
}
