using System.Collections;
using UnityEngine;

/// <summary>
/// Popup for buying faster income on every open building for a time the player picks, an hour a
/// step, up to the longest any open building can still fill. Touch input reaches it only through
/// HandleTouchEvent, with buttons told apart by name.
/// </summary>
public class CollectSpeedupCustomPopup : MonoBehaviour
{
	private const long STEP_SECONDS = 60 * 60;

	[SerializeField]
	public Camera m_cam;

	[SerializeField]
	private GameObject m_popup;
	[SerializeField]
	private UILabel m_textTime;
	[SerializeField]
	private UILabel m_textMoney;
	[SerializeField]
	private UILabel m_textDia;

	private ResortController m_resort;
	private bool m_isOpen;
	private long m_seconds;
	private long m_maxSeconds;
	private int m_gold;

	public bool isOpen
	{
		get
		{
			return m_isOpen;
		}
	}

	public void Open(ResortController resort)
	{
		m_resort = resort;
		gameObject.SetActive(isOpen);

		// Nothing to speed up without an open building, or where every open one is full
		m_seconds = STEP_SECONDS;
		UpdateGold();
		if (m_maxSeconds <= 0)
		{
			bool anyOpen = Singleton<ServerDataManager>.I.userBuildings.Exists(userBuilding => userBuilding.state == UserBuilding.State.Open);
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString(anyOpen ? "ERROR_CODE_BUILDING_STOCK_FULL" : "ERROR_CODE_BUILDING_NOT_COLLECT"), delegate
			{
				resort.Mask.FadeOut();
			});
			return;
		}
		if (m_seconds > m_maxSeconds)
		{
			m_seconds = m_maxSeconds;
			UpdateGold();
		}
		if (isOpen)
		{
			return;
		}

		m_isOpen = true;
		gameObject.SetActive(true);
		m_popup.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_popup, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
	}

	public void Close()
	{
		if (!isOpen)
		{
			return;
		}
		m_isOpen = false;
		StartCoroutine(CoroutineClose());
	}

	private IEnumerator CoroutineClose()
	{
		iTween.ScaleTo(m_popup, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		yield return new WaitForSeconds(0.3f);

		gameObject.SetActive(false);
	}

	public void HandleTouchEvent(ResortController resort)
	{
		if (Input.touchCount > 1)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
		}

		if (!Input.GetMouseButtonUp(0) || Singleton<ButtonManager>.I.hitButton == null)
		{
			return;
		}
		switch (Singleton<ButtonManager>.I.hitButton.btnName)
		{
		case "BtnPlus":
			m_seconds = System.Math.Min(m_seconds + STEP_SECONDS, m_maxSeconds);
			UpdateGold();
			break;
		case "BtnMinus":
			m_seconds = System.Math.Max(m_seconds - STEP_SECONDS, System.Math.Min(STEP_SECONDS, m_maxSeconds));
			UpdateGold();
			break;
		case "BtnOK":
			Singleton<SoundManager>.I.PlaySound(2, false, false, 1f);
			if (Singleton<CasinoApp>.I.gold < m_gold)
			{
				Singleton<CommonUIManager>.I.ShowTextButtonPopup(Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"), Util.GetString("GO_TO_SHOP_BUTTON_TEXT"), delegate
				{
					resort.Mask.FadeOut();
					Close();
					resort.menu.OpenDiaShop();
				});
			}
			else
			{
				resort.Mask.FadeOut();
				Close();
				resort.SendCollectSpeedupCustomUserBuilding(m_seconds);
			}
			break;
		case "BtnClose":
			Singleton<SoundManager>.I.PlaySound(2, false, false, 1f);
			resort.Mask.FadeOut();
			Close();
			break;
		}
	}

	/// <summary>
	/// The money the picked time brings and its gold: each open building is billed the time it
	/// can still fill, at most the time picked.
	/// </summary>
	private void UpdateGold()
	{
		long current = Util.UnixTimestamp;
		long cost = 0;
		long money = 0;
		m_maxSeconds = 0;
		foreach (UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings)
		{
			long remainingTime = Building.CollectParams.Parse(userBuilding.parameters).maxSeconds - (current - userBuilding.collectedAt);
			if (userBuilding.state != UserBuilding.State.Open || remainingTime <= 0)
			{
				continue;
			}
			m_maxSeconds = System.Math.Max(m_maxSeconds, remainingTime);
			cost += System.Math.Min(m_seconds, remainingTime);
			money += userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, current + m_seconds).current - userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, current).current;
		}
		m_gold = CollectSpeedupPopup.CalcRequiredGold((int)cost, m_resort);

		m_textTime.text = Util.FormatTime((int)m_seconds);
		m_textMoney.text = Util.FormatNumber(money);
		m_textDia.text = Util.FormatNumber(m_gold);
	}
}
