/*
 * Open sets the guest count and the reward, shows the frame with its reward part hidden, and then
 * opens the popup. The caller then steps through CloseFrame and OpenRewardPopup to move on to the
 * reward.
 */
using UnityEngine;

/// <summary>
/// 個人実績(来場者数)達成ポップアップ
/// </summary>
public class PersonAchievementPopup : PopupAbstract
{
	[SerializeField] UILabel m_totalGuestLabel = null;
	[SerializeField] GameObject m_frame = null;
	[SerializeField] GameObject m_rewardPopup = null;
	Camera m_camera = null;
	Reward m_reward = null;
	public int m_totalGuest;

	public Reward reward { get { return m_reward; } }

	public void SetCamera(Camera camera)
	{
		m_camera = camera;
	}

	public void Open(int totalGuest, Reward reward = null)
	{
		m_totalGuest = totalGuest;
		m_reward = reward;
		m_totalGuestLabel.text = totalGuest.ToString();
		m_frame.SetActive(true);
		m_rewardPopup.SetActive(false);
		Open();
	}

	public void CloseFrame()
	{
		m_frame.SetActive(false);
	}

	public void OpenRewardPopup()
	{
		m_rewardPopup.SetActive(true);
	}
}
