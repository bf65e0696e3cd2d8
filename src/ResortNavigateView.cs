/*
 * Shows the resort's guest total and the sum of hourly sales over the given buildings. Refresh
 * recomputes both from its arguments on every call and writes them to the labels.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リゾートの来場者数と売上の表示
/// </summary>
public class ResortNavigateView : MonoBehaviour
{
	[SerializeField] UILabel m_totalGuestLabel = null;
	[SerializeField] UILabel m_totalSaleLabel = null;

	int m_totalGuest;
	int m_totalSale;

	public int totalGuest { get { return m_totalGuest; } }
	public int totalSale { get { return m_totalSale; } }

	public void Init()
	{
		m_totalGuest = 0;
		m_totalSale = 0;
	}

	/// <summary>
	/// 来場者数と、建物の1時間あたりの売上の合計を表示する
	/// </summary>
	public void Refresh(ResortStats resortStats, IEnumerable<UserBuilding> userBuildings, bool other)
	{
		m_totalGuest = resortStats.totalGuest;
		// Reset before summing so repeated Refresh calls do not add up.
		m_totalSale = 0;
		foreach (UserBuilding userBuilding in userBuildings)
		{
			// Buildings without collect parameters add nothing: hourly 100 and 250 plus one
			// building without parameters give 350.
			if (userBuilding.collectParameters != null)
			{
				m_totalSale += userBuilding.collectParameters.hourly;
			}
		}
		m_totalGuestLabel.text = m_totalGuest.ToString();
		m_totalSaleLabel.text = m_totalSale.ToString();
	}
}
