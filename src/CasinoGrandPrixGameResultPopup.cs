using System;
using UnityEngine;

/// <summary>
/// After a game during the casino grand prix: the grand prix points the game earned. A tap
/// closes it and goes on.
/// </summary>
public class CasinoGrandPrixGameResultPopup : MonoBehaviour
{
	[SerializeField] private UILabel m_pointLabel;
	[SerializeField] private UI2DSprite m_gameIcon;

	private Action m_onClose;
	private bool m_isOpen = false;
	private bool m_isPressed = false;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public static CasinoGrandPrixGameResultPopup CreateCasinoGrandPrixGameResultPopup(Transform parent)
	{
		CasinoGrandPrixGameResultPopup popup = null;
		Util.GetResourceObject(ref popup, "Prefabs/View/Casino/CasinoGrandPrixGameResultPopup", parent, Vector3.zero);
		popup.transform.localScale = Vector3.one;
		popup.gameObject.SetActive(false);
		return popup;
	}

	/// <summary>
	/// Shown only for a game that counts for the running grand prix, when it earned points.
	/// </summary>
	public static bool IsShouldShow(int gameId, int point)
	{
		return 0 < point && Singleton<ServerDataManager>.I.IsWinRanking(gameId);
	}

	public void Show(int gameId, int point, Action onClose)
	{
		OnlineGame onlineGame = Singleton<ServerDataManager>.I.onlineGameList.Find(x => x.id == gameId);
		if (onlineGame != null)
		{
			m_gameIcon.sprite2D = RankingPanelViewBase.GetGameIconSprite(onlineGame.type);
		}
		m_pointLabel.text = Util.FormatNumber(point);
		m_onClose = onClose;
		m_isOpen = true;
		m_isPressed = false;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!m_isOpen)
		{
			return;
		}
		// The release that opened the popup does not close it; only a new tap does.
		if (Input.GetMouseButtonDown(0))
		{
			m_isPressed = true;
		}
		else if (m_isPressed && Input.GetMouseButtonUp(0))
		{
			Hide();
			if (m_onClose != null)
			{
				m_onClose();
			}
		}
	}
}
