/*
 * Keeps a 2D label over a 3D airport or port. It shows either the number of owned planes or
 * ferries of one category with their total passengers, or a construction marker.
 */
using UnityEngine;

/// <summary>
/// 空港・フェリー乗り場の上に出す情報
/// </summary>
public class PlaneFerryPortView : MonoBehaviour
{
	[SerializeField] UILabel m_countLabel = null;
	[SerializeField] UILabel m_passengersLabel = null;
	[SerializeField] GameObject m_constructionObj = null;

	Camera m_camera3d = null;
	Camera m_camera2d = null;
	GameObject m_target = null;

	public void SetUserFerryInfo(Camera camera3d)
	{
		SetUserPlaneFerryInfo(camera3d, PlaneFerry.Category.Ferry);
	}

	public void SetUserPlaneInfo(Camera camera3d)
	{
		SetUserPlaneFerryInfo(camera3d, PlaneFerry.Category.AirPlane);
	}

	/// <summary>
	/// 持っている便の数と乗客数の合計
	/// </summary>
	void SetUserPlaneFerryInfo(Camera camera3d, PlaneFerry.Category category)
	{
		m_camera3d = camera3d;
		int count = 0;
		int passengers = 0;
		// For example, two owned ferries with 30 and 45 passengers show 2 and 75; entries without
		// master data are skipped.
		foreach (UserPlaneFerry userPlaneFerry in Singleton<ServerDataManager>.I.userPlaneFerries)
		{
			PlaneFerry planeFerry = userPlaneFerry.planeFerry;
			if (planeFerry != null && planeFerry.category == category)
			{
				++count;
				passengers += userPlaneFerry.passengers;
			}
		}
		m_countLabel.text = count.ToString();
		m_passengersLabel.text = passengers.ToString();
		// The info and construction views replace each other, so each setter sets the marker.
		m_constructionObj.SetActive(false);
	}

	/// <summary>
	/// 建設中
	/// </summary>
	public void SetConstruction(Camera camera3d)
	{
		m_camera3d = camera3d;
		m_constructionObj.SetActive(true);
	}

	public void SetTarget(GameObject target)
	{
		m_target = target;
		// GetComponentInChildren also checks the parent itself, and takes the first camera it
		// finds.
		m_camera2d = transform.parent.GetComponentInChildren<Camera>();
		// Placing the label at once avoids one frame at its old position; it moves only once the
		// 3D camera has been set by one of the setters.
		LateUpdate();
	}

	void LateUpdate()
	{
		if (m_target == null || m_camera3d == null || m_camera2d == null)
		{
			return;
		}
		Vector3 pos = m_camera2d.ScreenToWorldPoint(m_camera3d.WorldToScreenPoint(m_target.transform.position));
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
