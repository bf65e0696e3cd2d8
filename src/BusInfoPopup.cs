/*
 * Fills the name, passenger and speed labels from a bus, taken either from a user's bus or by id,
 * then opens the popup. A null bus leaves the labels as they were, but the popup still opens.
 * HandleTouchEvent closes it, with a sound, when the mouse button is released over a button named
 * BtnClose, found through Init's camera.
 */
using UnityEngine;

/// <summary>
/// バスの情報ポップアップ
/// </summary>
public class BusInfoPopup : PopupAbstract
{
	[SerializeField] UILabel m_nameLabel = null;
	[SerializeField] UILabel m_passengersLabel = null;
	[SerializeField] UILabel m_speedLabel = null;
	Camera m_camera = null;

	public void Init(Camera camera)
	{
		m_camera = camera;
	}

	void SetBus(Bus bus)
	{
		if (bus == null)
		{
			return;
		}
		m_nameLabel.text = bus.name;
		m_passengersLabel.text = bus.passengers.ToString();
		m_speedLabel.text = bus.speedLevel.ToString();
	}

	public void OpenBusInfo(UserBus userBus)
	{
		SetBus(userBus.bus);
		Open();
	}

	/// <summary>
	/// 報酬のバスを表示する
	/// </summary>
	public void ShowForUI(int busId)
	{
		SetBus(Singleton<CasinoApp>.I.GetBus(busId));
		Open();
	}

	public void HandleTouchEvent()
	{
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
