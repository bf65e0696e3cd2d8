/*
 * Shows a plane or ferry's name, level and passenger count. Init must first supply the camera that
 * HandleTouchEvent raycasts with.
 */
using UnityEngine;

/// <summary>
/// 飛行機・フェリーの情報ポップアップ
/// </summary>
public class PlaneFerryInfoPopup : PopupAbstract
{
	[SerializeField] UILabel m_nameLabel = null;
	[SerializeField] UILabel m_levelLabel = null;
	[SerializeField] UILabel m_passengersLabel = null;
	Camera m_camera = null;

	public void Init(Camera camera)
	{
		m_camera = camera;
	}

	void SetPlaneFerry(PlaneFerry planeFerry, int level, int passengers)
	{
		// With no master data the labels keep their previous text, but the callers still open the
		// popup.
		if (planeFerry == null)
		{
			return;
		}
		m_nameLabel.text = planeFerry.name;
		m_levelLabel.text = level.ToString();
		m_passengersLabel.text = passengers.ToString();
	}

	public void OpenPlaneFerryInfo(UserPlaneFerry userPlaneFerry)
	{
		SetPlaneFerry(userPlaneFerry.planeFerry, userPlaneFerry.level, userPlaneFerry.passengers);
		Open();
	}

	/// <summary>
	/// 報酬の飛行機・フェリーを表示する
	/// </summary>
	public void ShowForUI(int planeFerryId)
	{
		// A reward has no owned state yet, so it is shown at level 1 with 0 passengers.
		SetPlaneFerry(Singleton<ServerDataManager>.I.GetPlaneFerry(planeFerryId), 1, 0);
		Open();
	}

	public void HandleTouchEvent()
	{
		// Acts only on the frame the left button is released.
		if (!Input.GetMouseButtonUp(0))
		{
			return;
		}
		Button btn = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
		if (btn != null && btn.btnName == "BtnClose")
		{
			Singleton<SoundManager>.I.PlaySound(2, false, false, 1f);
			Close();
		}
	}
}
