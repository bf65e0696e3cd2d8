/*
 * Shows a ranking reward's amount and, for items, its picture, and closes on a released OK button.
 * HandleTouchEvent is meant to be polled; m_close makes it ignore touches after Close until the
 * next Open.
 */
using UnityEngine;

/// <summary>
/// Reward of a ranking: its picture and how many were won (the chips of a league result). OK
/// closes it.
/// </summary>
public class RankingRewardPopup : MonoBehaviour
{
	[SerializeField] private Camera m_camera2dNGUI;
	[SerializeField] private Camera m_cameraEffect;
	[SerializeField] private UILabel m_amountLabel;
	[SerializeField] private UI2DSprite m_rewardImage;

	private bool m_isOpen;
	private bool m_close;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public static RankingRewardPopup CreateRankingRewardPopup(Transform parent)
	{
		RankingRewardPopup popup = null;
		Util.GetResourceObject<RankingRewardPopup>(ref popup, "Prefabs/View/Casino/RankingRewardPopup", parent);
		popup.transform.Initialize(null);
		return popup;
	}

	public void SetDepth(float depth)
	{
		// The NGUI camera is kept one above the effect camera, so a depth of 10 gives 10 and 11,
		// and the UI draws over the effects.
		m_cameraEffect.depth = depth;
		m_camera2dNGUI.depth = depth + 1;
	}

	public void Open(Reward.Type type, int id, long amount, bool playSound)
	{
		m_isOpen = true;
		m_close = false;
		gameObject.SetActive(true);
		// Only items load a picture, from Sprites/Items/ followed by the id; other reward types
		// keep the image already set.
		m_amountLabel.text = Util.FormatNumber(amount);
		if (type == Reward.Type.Item)
		{
			m_rewardImage.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + id);
		}
		if (playSound)
		{
			SoundManager.I.PlaySound(SoundId.RankingBonus);
		}
	}

	public void Close()
	{
		m_close = true;
		m_isOpen = false;
		gameObject.SetActive(false);
	}

	public void HandleTouchEvent()
	{
		if (m_close)
		{
			return;
		}
		Button button = ButtonManager.I.GetReleasedButton(m_camera2dNGUI);
		if (button != null && button.btnName == "BtnOK")
		{
			Close();
		}
	}
}
