/*
 * Shows how many user buses there are and their total passengers; every bus is counted, but one
 * without bus data adds no passengers.
 */
using UnityEngine;

/// <summary>
/// バスターミナルの上に出す、持っているバスの情報
/// </summary>
public class BusStationView : MonoBehaviour
{
	[SerializeField] UILabel m_countLabel = null;
	[SerializeField] UILabel m_passengersLabel = null;

	Camera m_camera3d = null;

	public void SetUserBusInfo(Camera camera3d)
	{
		m_camera3d = camera3d;
		int count = 0;
		int passengers = 0;
		foreach (UserBus userBus in Singleton<ServerDataManager>.I.userBuses)
		{
			++count;
			if (userBus.bus != null)
			{
				passengers += userBus.bus.passengers;
			}
		}
		m_countLabel.text = count.ToString();
		m_passengersLabel.text = passengers.ToString();
	}
}
