/*
 * Fills one bus row in one of two modes. SetBusTerminalData shows an owned bus with its passenger
 * count and hides the lock. SetRequiredData looks a bus up by id and shows its required user level
 * behind the lock.
 */
using UnityEngine;

/// <summary>
/// 乗り物一覧のバスの行. 持っていればバスの情報、なければ必要なレベルを出す
/// </summary>
public class TrafficPopupViewListItemBus : MonoBehaviour
{
	[SerializeField] UILabel m_nameLabel = null;
	[SerializeField] UILabel m_infoLabel = null;
	[SerializeField] GameObject m_lockObj = null;

	public void SetBusTerminalData(UserBus userBus)
	{
		Bus bus = userBus.bus;
		m_nameLabel.text = bus.name;
		m_infoLabel.text = bus.passengers.ToString();
		m_lockObj.SetActive(false);
	}

	public void SetRequiredData(int busId)
	{
		Bus bus = Singleton<CasinoApp>.I.GetBus(busId);
		m_nameLabel.text = bus.name;
		m_infoLabel.text = Util.GetString("REQUIRED_USER_LEVEL") + bus.requiredUserLevel.ToString();
		m_lockObj.SetActive(true);
	}
}
