/*
 * Runs the paid collection speedup popup for the resort. Open refuses with an error popup when no
 * building is open or any open building's stock is already full; otherwise it prices the 1, 3 and
 * 6 hour speedups and scales the select panel in. UpdateGold rebuilds the list of open buildings
 * and writes the money and gold labels. SetConfirmationPopupText later reads the chosen price back
 * from those labels, so UpdateGold must run before a BtnHour tap is handled. HandleTouchEvent
 * routes taps by button name to purchase, close, the confirmation panel or help pages, and
 * coroutines turn the buttons off while panels animate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectSpeedupPopup : MonoBehaviour
{
	[SerializeField]
	public Camera m_cam;

	/// <summary>
	/// Speedup length in hours, set from a BtnHour button name and sent with the speedup request.
	/// </summary>
	private int m_hour = 1;
	/// <summary>
	/// Gold price of the selected length, parsed back from its label and compared with the player's
	/// gold before sending.
	/// </summary>
	private int m_gold;

	[SerializeField]
	public GameObject m_selectPopup;
	[SerializeField]
	private GameObject m_confirmationPopup;
    [SerializeField]
    private List<BoxCollider> m_colliderButtons;

	[SerializeField]
	private UILabel m_textInfomation;
	[SerializeField]
	private UILabel m_textButtonDia;
	[SerializeField]
	private UILabel m_textMoneyHour1;
	[SerializeField]
	private UILabel m_textDiaHour1;
	[SerializeField]
	private UILabel m_textMoneyHour3;
	[SerializeField]
	private UILabel m_textDiaHour3;
	[SerializeField]
	private UILabel m_textMoneyHour6;
	[SerializeField]
	private UILabel m_textDiaHour6;

	[SerializeField]
	private GameObject m_close;
	[SerializeField]
	private GameObject m_closePopup;
	[SerializeField]
	private GameObject m_hour1;
	[SerializeField]
	private GameObject m_hour3;
	[SerializeField]
	public GameObject m_hour6;

	private ResortController m_resort;
	private bool m_isOpen;
	/// <summary>
	/// Open buildings captured by the last UpdateGold; camera focus and depth-of-field targeting
	/// read this list, so it must be current before they run.
	/// </summary>
	private List<UserBuilding> m_targetUserBuildings = new List<UserBuilding>();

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
		// A closed root stays hidden unless every check below passes, so an error popup never shows
		// over a half-built popup.
		gameObject.SetActive(isOpen);

		// With no open building there is nothing to speed up; if the spending-gold tutorial step
		// is not yet recorded, it is marked cleared and the speedup button and tutorial arrow are
		// hidden.
		if (OpenBuildingCount() == 0) {
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.HaveSpendingGold)) {
				Singleton<TutorialManager>.I.SendClearTutorial((int)TutorialId.HaveSpendingGold);

				resort.collectSpeedup.SetActive(false);
				Singleton<TutorialManager>.I.SetArrow(false);
			}
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_NOT_COLLECT"), delegate
			{
                resort.Mask.FadeOut ();

				float delay;
				// After the error popup is dismissed, the tutorial manager may name a follow-up
				// step and a delay; that step opens only after the delay.
				TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerCollectSpeedError (out delay);
				if (tutorialId != TutorialId.None) {
					Util.SetTimeOut (delay, () => {
						Singleton<TutorialManager>.I.Open (tutorialId);
					});
				}
			});
			return;
		}

		// Any open building whose stock is already full blocks the purchase, with the same
		// tutorial handling as the empty case.
		if (ExistFullStockBuilding()) {
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.HaveSpendingGold)) {
				Singleton<TutorialManager>.I.SendClearTutorial((int)TutorialId.HaveSpendingGold);

				resort.collectSpeedup.SetActive(false);
				Singleton<TutorialManager>.I.SetArrow(false);
			}
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_STOCK_FULL"), delegate
			{
				resort.Mask.FadeOut ();

				float delay;
				TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerCollectSpeedError (out delay);
				if (tutorialId != TutorialId.None) {
					Util.SetTimeOut (delay, () => {
						Singleton<TutorialManager>.I.Open (tutorialId);
					});
				}
			});
			return;
		}

		// Prices are refreshed even when the popup is already open, so a repeated Open call only
		// updates the labels and does not restart the animation.
		UpdateGold();
		if (isOpen) {
			return;
		}

		m_isOpen = true;
		gameObject.SetActive(true);
		// Both close buttons appear only after the final tutorial step is recorded, so the player
		// cannot leave the popup during the tutorial.
		m_close.SetActive (Singleton<ServerDataManager>.I.ExistUserTutorial ((int)Singleton<TutorialManager>.I.GetEndTutorialId ()));
		m_closePopup.SetActive (Singleton<ServerDataManager>.I.ExistUserTutorial ((int)Singleton<TutorialManager>.I.GetEndTutorialId ()));

		StartCoroutine(OpenSelectPopup());
	}

	/// <summary>
	/// Grows the select panel from zero scale with an overshoot ease; buttons stay off for the 0.3
	/// s the tween runs, so a tap cannot land mid-animation.
	/// </summary>
	private IEnumerator OpenSelectPopup()
	{
		ButtonEnable(false);

		m_confirmationPopup.SetActive(false);
		m_selectPopup.SetActive(true);
		m_selectPopup.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_selectPopup, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds(0.3f);

		ButtonEnable(true);
	}

	/// <summary>
	/// Shrinks the select panel and focuses the camera on the first open building. After 0.5 s it
	/// reprices, blurs everything except open buildings and grows the confirmation panel, then
	/// hides the tutorial arrows.
	/// </summary>
	private IEnumerator OpenConfirmationPopup(ResortController resort)
	{
		ButtonEnable(false);

		iTween.ScaleTo(m_selectPopup, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		if (m_targetUserBuildings.Count > 0)
		{
			UserBuildingView useBuildingView = resort.GetUserBuildingViewById(m_targetUserBuildings[0].id);
			resort.fieldCamera.FocusResortPosition(useBuildingView.transform.position, 0.5f, 0.7f, null, ResortFieldCamera.FocusPoint.Low);
		}

		yield return new WaitForSeconds(0.5f);

		UpdateGold();
		ActiveUserBuilding (resort);

		m_selectPopup.SetActive(false);
		m_confirmationPopup.SetActive(true);
		m_confirmationPopup.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_confirmationPopup, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        Singleton<TutorialManager>.I.SetArrow(false);
		Singleton<TutorialManager>.I.SetArrow3d(false);

		yield return new WaitForSeconds(0.3f);

		ButtonEnable(true);
	}

	/// <summary>
	/// Reverses the confirmation step: removes depth-of-field and shrinks the confirmation panel.
	/// It waits 0.4 s so the 0.3 s tween finishes, then reprices and grows the select panel again.
	/// </summary>
	private IEnumerator CloseConfirmationPopup(ResortController resort)
	{
		ButtonEnable(false);

		DeactiveUserBuilding (resort);

		iTween.ScaleTo(m_confirmationPopup, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		yield return new WaitForSeconds(0.4f);

		m_confirmationPopup.SetActive(false);
		UpdateGold();
		m_selectPopup.SetActive(true);
		m_selectPopup.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_selectPopup, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds(0.3f);

		ButtonEnable(true);
	}

	/// <summary>
	/// The flag is cleared before the animation starts, while the object is deactivated only when
	/// CoroutineClose finishes.
	/// </summary>
	public void Close()
	{
		if (!isOpen)
		{
			return;
		}
		m_isOpen = false;
		StartCoroutine (CoroutineClose ());
	}

	private IEnumerator CoroutineClose()
	{
		m_selectPopup.transform.localScale = Vector3.one;
		iTween.ScaleTo(m_selectPopup, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		yield return new WaitForSeconds(0.3f);

		gameObject.SetActive(false);
	}

	public void HandleTouchEvent(ResortController resort)
	{
		// Multi-touch input is ignored entirely, so a pinch never triggers a button.
		if (Input.touchCount > 1)
		{
			return;
		}

		// An open web view page takes all input until it closes.
		if (WebViewPopup.isOpen)
		{
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return;
		}

		// The press raycasts through m_cam, and the release acts on whatever button ButtonManager
		// reports as hit.
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
		}

		if (Input.GetMouseButtonUp(0))
		{
			Button button = Singleton<ButtonManager>.I.hitButton;
			if (button != null)
			{
				// Button names can carry an argument after an underscore, and the part before it
				// picks the action; for example, BtnHour_3 takes the BtnHour case and sets m_hour
				// to 3.
				switch (button.btnName.Split('_')[0])
				{
				case "BtnHour":
					m_hour = int.Parse(button.btnName.Split('_')[1]);
					SetConfirmationPopupText();
                    // Without enough gold, a shortage popup offers to close this popup and open
                    // the shop; otherwise the speedup is sent at once, without the confirmation
                    // panel.
                    if (Singleton<CasinoApp>.I.gold < m_gold)
                    {
                        Singleton<CommonUIManager>.I.ShowTextButtonPopup(Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"), Util.GetString("GO_TO_SHOP_BUTTON_TEXT"), delegate
                            {
                                resort.Mask.FadeOut();
                                Close();
                                resort.menu.OpenDiaShop();
                            });
                    } else {
                        resort.Mask.FadeOut();
                        Close();
                        Singleton<TutorialManager>.I.SetArrow (false);
						Singleton<TutorialManager>.I.SetArrow3d (false);
						// The speedup button stays visible only once the tutorial has ended.
						resort.collectSpeedup.SetActive (Singleton<TutorialManager>.I.IsEndTutorial());
                        resort.SendCollectSpeedupUserBuilding(m_hour);
                    }
					break;
				case "BtnClose":
					DeactiveUserBuilding (resort);
                    resort.Mask.FadeOut();
                    Close();
					break;
				// Accepting on the confirmation panel clears depth-of-field first, then sends the
				// request for the stored m_hour.
				case "BtnYes":
					DeactiveUserBuilding (resort);
                    resort.SendCollectSpeedupUserBuilding(m_hour);
                    resort.Mask.FadeOut();
					Close();
					break;
				case "BtnCloseConfirmationPopup":
					StartCoroutine(CloseConfirmationPopup(resort));
					break;
				// Legal help pages open in the web view, which then receives touches through the
				// check above.
				case "paymentlaw":
					Singleton<WebViewPopup>.I.Open ("/help/paymentlaw", Util.GetString ("PAYMENTLAW_POPUP_TITLE"));
					break;
				case "commercialtransactions":
					Singleton<WebViewPopup>.I.Open ("/help/commercialtransactions", Util.GetString ("COMMERCIALTRANSACTIONS_POPUP_TITLE"));
					break;
				case "goldtos":
					Singleton<WebViewPopup>.I.Open ("/help/goldtos", Util.GetString ("GOLDTOS_POPUP_TITLE"));
					break;
				}
			}
		}
	}

	/// <summary>
	/// Counts buildings in the Open state; a count of zero makes Open show an error instead of the
	/// popup.
	/// </summary>
	private int OpenBuildingCount()
	{
		int openBuildingCount = 0;
		foreach (var userBuilding in Singleton<ServerDataManager>.I.userBuildings)
		{
			if (userBuilding.state == UserBuilding.State.Open)
			{
				openBuildingCount++;
			}
		}

		return openBuildingCount;
	}

	/// <summary>
	/// Remaining seconds are maxSeconds minus the time since the last collection. For example,
	/// maxSeconds 7200 with the last collection 7200 s ago gives 0, which counts as full. Buildings
	/// that are not open are skipped.
	/// </summary>
	private bool ExistFullStockBuilding()
	{
		long current = Util.UnixTimestamp;

		foreach (var userBuilding in Singleton<ServerDataManager>.I.userBuildings)
		{
			if (userBuilding.state != UserBuilding.State.Open)
			{
				continue;
			}
			Building.CollectParams collectParams = Building.CollectParams.Parse(userBuilding.parameters);
			long remainingTime = collectParams.maxSeconds - (current - userBuilding.collectedAt);
			if (remainingTime <= 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// For each open building, the money for an option is what the building would hold at now plus
	/// 1, 3 or 6 hours, minus what it holds now. Cost is counted in seconds: a building still not
	/// full after the period adds the whole period, one that fills sooner adds only its seconds
	/// until full, and a full one adds nothing. For example, 5400 s left gives 3600 for 1 h and
	/// 5400 for both 3 h and 6 h. Each summed total becomes gold through CalcRequiredGold.
	/// </summary>
	private void UpdateGold()
	{
		m_targetUserBuildings.Clear();

		long current = Util.UnixTimestamp;
		long current1Hour = current + (60 * 60);
		long current3Hour = current + (60 * 60 * 3);
		long current6Hour = current + (60 * 60 * 6);
		long currentCost1Hour = 0;
		long currentCost3Hour = 0;
		long currentCost6Hour = 0;

		int currentMoney1Hour = 0;
		int currentMoney3Hour = 0;
		int currentMoney6Hour = 0;

		foreach (var userBuilding in Singleton<ServerDataManager>.I.userBuildings)
		{
			if (userBuilding.state == UserBuilding.State.Open)
			{
				m_targetUserBuildings.Add(userBuilding);

				Building.CollectParams collectParams = Building.CollectParams.Parse(userBuilding.parameters);

				UserBuilding.CollectInfo current1HourInfo = userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, current);
				UserBuilding.CollectInfo current1HourCollectInfo = userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, current1Hour);
				UserBuilding.CollectInfo current3HourCollectInfo = userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, current3Hour);
				UserBuilding.CollectInfo currentOver3HourCollectInfo = userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, current6Hour);
				currentMoney1Hour += (int)(current1HourCollectInfo.current - current1HourInfo.current);
				currentMoney3Hour += (int)(current3HourCollectInfo.current - current1HourInfo.current);
				currentMoney6Hour += (int)(currentOver3HourCollectInfo.current - current1HourInfo.current);
				
				long remainingTime = collectParams.maxSeconds - (current - userBuilding.collectedAt);
                if (remainingTime > 0)
                {
                    long remainingTime1Hour = collectParams.maxSeconds - (current1Hour - userBuilding.collectedAt);
                    if (remainingTime1Hour > 0)
                    {
                        currentCost1Hour += 3600;
                    }
                    else
                    {
                        currentCost1Hour += remainingTime;
                    }
                    long remainingTime3Hour = collectParams.maxSeconds - (current3Hour - userBuilding.collectedAt);
                    if (remainingTime3Hour > 0)
                    {
                        currentCost3Hour += 3600 * 3;
                    }
                    else
                    {
                        currentCost3Hour += remainingTime;
                    }
                    long remainingTimeOver3Hour = collectParams.maxSeconds - (current6Hour - userBuilding.collectedAt);
                    if (remainingTimeOver3Hour > 0)
                    {
                        currentCost6Hour += 3600 * 6;
                    }
                    else
                    {
                        currentCost6Hour += remainingTime;
                    }
                }
			}
		}

		m_textMoneyHour1.text = Util.FormatNumber(currentMoney1Hour);
		m_textDiaHour1.text = Util.FormatNumber(CalcRequiredGold((int)currentCost1Hour, m_resort));
		m_textMoneyHour3.text = Util.FormatNumber(currentMoney3Hour);
		m_textDiaHour3.text = Util.FormatNumber(CalcRequiredGold((int)currentCost3Hour, m_resort));
		m_textMoneyHour6.text = Util.FormatNumber(currentMoney6Hour);
		m_textDiaHour6.text = Util.FormatNumber(CalcRequiredGold((int)currentCost6Hour, m_resort));

	}

	/// <summary>
	/// Prices seconds against ServerDataManager.discounts, whose keys are cumulative hour
	/// boundaries and whose values are per-hour rates, in the order the collection yields them.
	/// Whole tiers cost rate times hours, and the tier where the time ends is charged pro rata. For
	/// example, with tiers {1:10, 3:8} and 5400 s, tier one costs 10 and leaves 1800 s, and tier
	/// two adds 1800*8/3600 = 4, for a total of 14. An active speedup event then scales the price
	/// by one minus its discount rate, and the result is rounded up.
	/// </summary>
	public static int CalcRequiredGold(int remainingTime, ResortController resort)
	{
		// Zero seconds costs nothing and never touches resort.
		if (remainingTime == 0)
		{
			return 0;
		}
		float price = 0;
		int prev = 0;
		int unit = 3600;
		float lastRate = 1.0f;
		foreach (var kvp in Singleton<ServerDataManager>.I.discounts)
		{
			int times = kvp.Key - prev;
			int seconds = times * unit;
			if (remainingTime < seconds)
			{
				price += remainingTime * kvp.Value / unit;
				remainingTime = 0;
				break;
			}
			else
			{
				price += kvp.Value * times;
				remainingTime -= seconds;
				prev = kvp.Key;
				lastRate = kvp.Value;
			}
		}

		// Time past the last tier uses the last tier's rate, or 1.0 when the discount collection
		// is empty.
		if (remainingTime > 0)
		{
			price += (remainingTime / unit) * lastRate; // 割引がない時間帯での料金
		}

		if (resort.collectSpeedup.IsUnderway())
		{
			price *= 1.0f - resort.collectSpeedup.GetDiscountRate(true); // 回収速度上昇バランスの適用
		}

		return Mathf.CeilToInt(price);
	}

	/// <summary>
	/// Reads the price back from the label UpdateGold wrote for m_hour; any hour other than 1, 3 or
	/// 6 leaves m_gold unchanged. The localized template receives the gold amount and then the
	/// hours, and literal \n sequences become real line breaks.
	/// </summary>
	private void SetConfirmationPopupText()
	{
		switch (m_hour)
		{
		case 1:
			m_gold = int.Parse(m_textDiaHour1.text);
			break;
		case 3:
			m_gold = int.Parse(m_textDiaHour3.text);
			break;
		case 6:
			m_gold = int.Parse(m_textDiaHour6.text);
			break;
		}

		m_textInfomation.text = string.Format(Util.GetString("COLLECT_SPEEDUP_CONFIRMATION"), m_gold, m_hour).Replace("\\n", System.Environment.NewLine);
		m_textButtonDia.text = Util.FormatNumber(m_gold);
	}

	/// <summary>
	/// The 1 and 3 hour buttons ignore the flag and stay off until the final tutorial step is
	/// recorded; every other collider follows enable.
	/// </summary>
	private void ButtonEnable(bool enable)
	{
		foreach (BoxCollider box in m_colliderButtons)
		{
            if (box.gameObject == m_hour1 || box.gameObject == m_hour3)
            {  
				box.enabled = Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId());
			}
			else 
			{
				box.enabled = enable;
			}
		}
	}

	/// <summary>
	/// Turns on depth-of-field and marks the view of each open building in the list as an in-focus
	/// target, finding each view by its grid position.
	/// </summary>
	private void ActiveUserBuilding(ResortController resort)
	{
		resort.resortManager.ActiveDoF(new ResortManager.DoFConfig(true, true, null));
		foreach (UserBuilding userBulding in m_targetUserBuildings)
		{
			if (userBulding.state != UserBuilding.State.Open)
			{
				continue;
			}
			var userBuildingView = resort.GetUserBuildingViewByPos(userBulding.pos);
			userBuildingView.ActiveDoFTarget();
		}
	}

	/// <summary>
	/// Clears the focus target for every building in the list, whatever its state, before switching
	/// depth-of-field off.
	/// </summary>
	private void DeactiveUserBuilding(ResortController resort)
	{
		foreach (UserBuilding userBulding in m_targetUserBuildings)
		{
			var userBuildingView = resort.GetUserBuildingViewByPos(userBulding.pos);
			userBuildingView.DeactiveDoFTarget();
		}

		resort.resortManager.DeactiveDoF();
	}
}
