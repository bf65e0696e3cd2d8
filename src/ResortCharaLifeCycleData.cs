/*
 * Holds the mutable state of one resort visitor: phase and state, bus stops and car, stay timer,
 * port, VIP and tutorial flags, the current building and a count of buildings visited. A static
 * counter gives each instance its own sequence number at construction. The visit count is measured
 * against TRIP_BUILDING_MAX to give a fill rate and the Good or Great effect name, and
 * UpdateOldTripBuildingRate takes a snapshot of the count so the old and current rates can be
 * compared. The stay timer stores an absolute Time.time deadline rather than a countdown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リゾートの来場者一人の一生(港→バス停→建物→港)のデータ
/// </summary>
public class ResortCharaLifeCycleData
{
	/// <summary>
	/// 一人が回る建物の数の上限
	/// </summary>
	public const int TRIP_BUILDING_MAX = 3;

	public enum PHASE
	{
		FERRY_BUSSTOP,
		GO_BUILDING,
		RETURN_BUSSTOP,
		RETURN_FERRY,
	}

	public enum STATE
	{
		NONE,
		WALK,
		WAIT,
		RIDE,
		STAY,
	}

	/// <summary>
	/// Shared by every instance and never reset here, so sequence numbers keep rising for as long
	/// as the process runs.
	/// </summary>
	static int s_lcdNoCounter = 0;

	int m_lcdNo;
	int m_modelId;
	PHASE m_phase = PHASE.FERRY_BUSSTOP;
	STATE m_state = STATE.NONE;
	int m_busstopId;
	int m_busstopModelId;
	List<int> m_busstopIds = new List<int>();
	int m_bagNo;
	/// <summary>
	/// -1 means no car; ResetCarId puts this value back.
	/// </summary>
	int m_carId = -1;
	/// <summary>
	/// Absolute deadline in Time.time seconds: SetStayTime(2) called at time 10 stores 12. It
	/// starts at 0, so IsStayTime is true until a stay is set.
	/// </summary>
	float m_stayEndTime;
	bool m_airport;
	bool m_vip;
	int m_vipMoney;
	Visitor m_visitor;
	int m_tutorialFirst;
	bool m_sameBad;
	bool m_sharkBad;
	UserBuildingView m_nowBuildingView;
	int m_tripBuildingCount;
	int m_oldTripBuildingCount;
	/// <summary>
	/// GOOD until SetStatus records another result.
	/// </summary>
	ResortCharaStatusItemView.State m_lastCharaState = ResortCharaStatusItemView.State.GOOD;
	int m_statusBuildingId;
	int m_statusImageId;
	int m_statusUserId;

	public ResortCharaLifeCycleData()
	{
		// Pre-increment, so the first instance gets 1, the second 2, and so on.
		m_lcdNo = ++s_lcdNoCounter;
	}

	public int GetLcdNo() { return m_lcdNo; }

	public void SetModelId(int modelId) { m_modelId = modelId; }
	public int GetModelId() { return m_modelId; }

	public void SetPhase(PHASE phase) { m_phase = phase; }
	public PHASE GetPhase() { return m_phase; }

	public void SetState(STATE state) { m_state = state; }
	public STATE GetState() { return m_state; }

	public void SetBusstopId(int busstopId) { m_busstopId = busstopId; }
	public int GetBusstopId() { return m_busstopId; }

	public void SetBusstopModelId(int busstopModelId) { m_busstopModelId = busstopModelId; }
	public int GetBusstopModelId() { return m_busstopModelId; }

	/// <summary>
	/// 降りたバス停を記録する. もう降りたことがあればfalse
	/// </summary>
	public bool AddBusstopId(int busstopId)
	{
		// A duplicate id leaves the list unchanged and returns false; no member here removes
		// entries, so each stop counts once per visitor.
		if (m_busstopIds.Contains(busstopId))
		{
			return false;
		}
		m_busstopIds.Add(busstopId);
		return true;
	}

	public void SetBagNo(int bagNo) { m_bagNo = bagNo; }
	public int GetBagNo() { return m_bagNo; }

	public void SetCarId(int carId) { m_carId = carId; }
	public int GetCarId() { return m_carId; }
	/// <summary>
	/// Puts back the -1 "no car" value.
	/// </summary>
	public void ResetCarId() { m_carId = -1; }

	/// <summary>
	/// 今からstayTime秒止まる
	/// </summary>
	public void SetStayTime(float stayTime) { m_stayEndTime = Time.time + stayTime; }
	/// <summary>
	/// 止まる時間が過ぎたか
	/// </summary>
	public bool IsStayTime() { return Time.time >= m_stayEndTime; }

	public void SetAirport(bool airport) { m_airport = airport; }
	public bool IsAirport() { return m_airport; }

	/// <summary>
	/// 帰る港(空港かフェリー乗り場)の位置
	/// </summary>
	public Vector3 GetPortPosition(ResortBgView resortBgView)
	{
		// Airport visitors return to the air port position and all others to the ferry port, both
		// read from the given view.
		return m_airport ? resortBgView.airPortPos : resortBgView.ferryPortPos;
	}

	public int GetPortBusstopModelId()
	{
		// Picks the port bus-stop model position id by the same airport flag as GetPortPosition.
		return m_airport ? ResortBgView.AIR_PORT_BUSSTOP_MODEL_POS_ID : ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID;
	}

	public void SetVip(bool vip) { m_vip = vip; }
	public bool IsVip() { return m_vip; }
	public int GetVipMoney() { return m_vipMoney; }

	public void SetVisitor(Visitor visitor) { m_visitor = visitor; }
	public Visitor GetVisitor() { return m_visitor; }

	/// <summary>
	/// チュートリアルの来場者. 1は最初の一人、2はそれ以外
	/// </summary>
	public void SetTutorialFirst(int tutorialFirst) { m_tutorialFirst = tutorialFirst; }
	/// <summary>
	/// Any nonzero value counts as a tutorial visitor.
	/// </summary>
	public bool IsTutorialFirst() { return m_tutorialFirst != 0; }
	/// <summary>
	/// Only the value 1 marks the first tutorial visitor.
	/// </summary>
	public bool IsTutorialFirstHead() { return m_tutorialFirst == 1; }

	public void SetSameBad(bool sameBad) { m_sameBad = sameBad; }
	public bool IsSameBad() { return m_sameBad; }

	public void SetSharkBad(bool sharkBad) { m_sharkBad = sharkBad; }
	public bool IsSharkBad() { return m_sharkBad; }

	public void SetNowBuildingView(UserBuildingView view) { m_nowBuildingView = view; }
	public UserBuildingView GetNowBuildingView() { return m_nowBuildingView; }

	/// <summary>
	/// Has no cap, so the count can go above TRIP_BUILDING_MAX.
	/// </summary>
	public void AddTripBuildingCount() { ++m_tripBuildingCount; }
	public void ResetTripBuildingCount() { m_tripBuildingCount = 0; }
	public int GetTripBuildingCount() { return m_tripBuildingCount; }
	public int GetOldTripBuildingCount() { return m_oldTripBuildingCount; }

	/// <summary>
	/// 回った建物の数が上限か. resultは集金結果(Great)の判定で呼ぶ時true
	/// </summary>
	public bool IsTripBuildingCountMax(bool result)
	{
		// True once the count reaches 3; because the count has no cap, values above 3 also give
		// true.
		return m_tripBuildingCount >= TRIP_BUILDING_MAX;
	}

	/// <summary>
	/// The float cast avoids integer division: 2 visits give 2/3, about 0.667, where int division
	/// would give 0. Counts above 3 give rates above 1.
	/// </summary>
	public float GetTripBuildingRate() { return (float)m_tripBuildingCount / TRIP_BUILDING_MAX; }
	/// <summary>
	/// Same ratio, taken from the snapshot made by UpdateOldTripBuildingRate.
	/// </summary>
	public float GetOldTripBuildingRate() { return (float)m_oldTripBuildingCount / TRIP_BUILDING_MAX; }

	/// <summary>
	/// 今の回った数を記録する
	/// </summary>
	public void UpdateOldTripBuildingRate() { m_oldTripBuildingCount = m_tripBuildingCount; }

	public string GetTripBuildingCountEffectName()
	{
		// "Great" once the visit count is at its maximum, otherwise "Good".
		return IsTripBuildingCountMax(true) ? "Great" : "Good";
	}

	/// <summary>
	/// 最後に出た結果
	/// </summary>
	public void SetStatus(int buildingId, int imageId, int userId, ResortCharaStatusItemView.State state)
	{
		// Overwrites whatever the previous call stored, so only the latest result is kept.
		m_statusBuildingId = buildingId;
		m_statusImageId = imageId;
		m_statusUserId = userId;
		m_lastCharaState = state;
	}

	public ResortCharaStatusItemView.State GetLastCharaState() { return m_lastCharaState; }
}
