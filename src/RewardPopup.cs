/*
 * Shows one reward (an item, money or chips) with an image, an optional name and a count, and is
 * opened and closed by toggling its game object.
 */
using UnityEngine;
using System;

public class RewardPopup : MonoBehaviour
{
	private bool m_isOpen = false;

	[SerializeField]
	private UI2DSprite m_image;

	[SerializeField]
	private UILabel m_name;

	[SerializeField]
	private UILabel m_count;

	[SerializeField]
	private Sprite m_imageMoney;

	[SerializeField]
	private Sprite m_imageChip;

	public bool isOpen { get { return (m_isOpen); } }

	public void SetReward(Reward reward)
	{
		if (reward == null)
		{
			return;
		}

		// Item images are sized at 0.9 and money or chip images at 0.8 through
		// Util.AdjustUI2DSpriteSize; an unlisted type keeps 1.0 and the previous image.
		float imageScale = 1.0f;
		switch (reward.type)
		{
			case Reward.Type.Item:
				UserItem usrItem = Singleton<CasinoApp>.I.GetUserItem(reward.itemId);
				m_image.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + reward.itemId);
				imageScale = 0.9f;
				m_name.text = usrItem.name;
				m_name.gameObject.SetActive(true);
				// Items show "x" and the count right-aligned beside the name; money and chips
				// centre the count with a unit string and hide the name.
				m_count.text = "x" + reward.count;
				m_count.pivot = UIWidget.Pivot.Right;
				break;
			case Reward.Type.Money:
				m_image.sprite2D = m_imageMoney;
				imageScale = 0.8f;
				m_name.gameObject.SetActive(false);
				m_count.text = reward.count + Util.GetString("UNIT_MONEY");
				m_count.pivot = UIWidget.Pivot.Center;
				break;
			case Reward.Type.Chip:
				m_image.sprite2D = m_imageChip;
				imageScale = 0.8f;
				m_name.gameObject.SetActive(false);
				m_count.text = reward.count + Util.GetString("UNIT_CHIP");
				m_count.pivot = UIWidget.Pivot.Center;
				break;
		}

		Util.AdjustUI2DSpriteSize(m_image, imageScale);
	}

	public void Open()
	{
		// Open and Close do nothing when the popup is already in the requested state, so a
		// repeated Open does not restart the animation.
		if (m_isOpen)
		{
			return;
		}

		m_isOpen = true;
		gameObject.SetActive(true);
		Util.PlayAnimation(animation);
	}

	public void Close()
	{
		if (!m_isOpen)
		{
			return;
		}

		m_isOpen = false;
		gameObject.SetActive(false);
	}
}
