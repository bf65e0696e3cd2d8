using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows which tutorials the user has ended (ServerDataManager's user tutorials) and which one is open, runs the open one's
/// actions from TutorialList, and tells the screens which tutorial a trigger opens.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	/// <summary>
	/// Wait before a triggered tutorial opens.
	/// </summary>
	private const float TriggerWaitTime = 0.5f;

	/// <summary>
	/// The secretary, who says the tutorial's lines.
	/// </summary>
	private const int SecretaryModelId = 3010101;

	/// <summary>
	/// The tutorial that each trigger opens, when the server's master data has it and the user has not ended it.
	/// </summary>
	private static readonly Dictionary<TutorialTriggerType, TutorialId> s_triggerTutorials = new Dictionary<TutorialTriggerType, TutorialId>
	{
		{ TutorialTriggerType.BuildingOpen, TutorialId.ResortHotel },
		{ TutorialTriggerType.FerryCameraEnd, TutorialId.ResortFerry },
		{ TutorialTriggerType.BusRouteOpen, TutorialId.ResortBus },
		{ TutorialTriggerType.Levelup, TutorialId.ResortLevelup },
		{ TutorialTriggerType.UserBuildingNum, TutorialId.ResortHamburger },
		{ TutorialTriggerType.BusMoveEnd, TutorialId.ResortBusMoveEnd },
		{ TutorialTriggerType.PartitionOpen, TutorialId.ResortAreaOpen },
		{ TutorialTriggerType.AvaterSelectAfter, TutorialId.CasinoAvatar },
		{ TutorialTriggerType.GiftOpen, TutorialId.CasinoGiftExplain },
		{ TutorialTriggerType.GiftClose, TutorialId.CasinoGiftExplain },
		{ TutorialTriggerType.DecoOpen, TutorialId.ResortDeco },
		{ TutorialTriggerType.HeadOfficeUpdate, TutorialId.ResortHeadOfficeUpdate },
		{ TutorialTriggerType.RouteEndTutorialAfter, TutorialId.ResortBusRouteReset },
		{ TutorialTriggerType.LeageRankup, TutorialId.LeagueRankup },
		{ TutorialTriggerType.LeageRankupVip, TutorialId.LeagueRankupVip },
		{ TutorialTriggerType.CollectSpeed, TutorialId.ResortCollectSpeedup },
		{ TutorialTriggerType.CollectSpeedError, TutorialId.ResortCollectSpeedupError },
	};

	/// <summary>
	/// The camera moves of the open tutorial.
	/// </summary>
	public class CameraManager
	{
		private ResortFieldCamera m_resortCamera;
		private bool m_isFade;
		private bool m_isMoveCamera;

		public ResortFieldCamera resortCamera { get { return m_resortCamera; } }

		public void SetResortCamera(ResortFieldCamera resortCamera)
		{
			m_resortCamera = resortCamera;
		}

		public bool IsFade()
		{
			return m_isFade;
		}

		public bool IsMoveCameraFinish()
		{
			return !m_isMoveCamera;
		}
	}

	private bool m_ready;
	private TutorialId m_openedId = TutorialId.None;
	private List<TutorialList.TutorialAction> m_actions;
	private int m_actionIndex;
	private float m_waitUntil;
	private Action m_endCallback;
	private bool m_levelupPopupStop;
	private CameraManager m_cameraManager = new CameraManager();

	private bool m_isArrow;
	private GameObject m_arrowTarget;
	private Camera m_arrowCamera;
	private Vector3 m_arrowOffset;
	private float m_arrowAngle;
	private bool m_isArrow3d;
	private GameObject m_arrow3dTarget;
	private Vector4 m_arrow3dParam;
	private TalkPlayer m_talkPlayer;
	private bool m_returnResort;
	private string m_message;

	public bool ready { get { return m_ready; } }

	public TutorialId openedId { get { return m_openedId; } }

	public bool isArrow { get { return m_isArrow; } }

	public GameObject arrowTarget { get { return m_arrowTarget; } }

	/// <summary>
	/// The tutorial data is Util's, read at start, so the manager is ready once it is awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_ready = true;
	}

	public void SetUp()
	{
		m_openedId = TutorialId.None;
		m_actions = null;
		m_levelupPopupStop = false;
	}

	public CameraManager GetCameraMgr()
	{
		return m_cameraManager;
	}

	/// <summary>
	/// The last tutorial of the first run; once it is ended the whole game is open.
	/// </summary>
	public int GetEndTutorialId()
	{
		return (int)TutorialId.TutorialAfterNone;
	}

	/// <summary>
	/// The last tutorial of the first run that shows anything.
	/// </summary>
	public int GetActuallyEndTutorialId()
	{
		return (int)TutorialId.ResortDeco;
	}

	public bool IsEndTutorial()
	{
		return Singleton<ServerDataManager>.I.ExistUserTutorial(GetEndTutorialId());
	}

	public bool IsTutorialVipRoomOpen()
	{
		return IsEnded(TutorialId.VipRoom01);
	}

	public bool IsOpened()
	{
		return m_openedId != TutorialId.None;
	}

	private bool IsEnded(TutorialId id)
	{
		return Singleton<ServerDataManager>.I.ExistUserTutorial((int)id);
	}

	public void Open(TutorialId id, Action endCallback = null)
	{
		if (id == TutorialId.None || IsOpened())
		{
			return;
		}
		m_openedId = id;
		m_endCallback = endCallback;
		m_actions = Util.GetTutorialData(id.ToString()) ?? new List<TutorialList.TutorialAction>();
		m_actionIndex = 0;
		m_waitUntil = 0f;
		Debug.Log("TutorialManager.Open " + id);
	}

	/// <summary>
	/// Runs the open tutorial's actions in order, one a frame, waiting where an action says so and while a line is
	/// said; at the end the tutorial is sent as cleared, and once the first run's tutorials are all cleared, its end.
	/// </summary>
	public void OnUpdate()
	{
		if (!IsOpened() || Time.time < m_waitUntil || (m_talkPlayer != null && m_talkPlayer.isPlaying))
		{
			return;
		}
		if (m_actionIndex < m_actions.Count)
		{
			RunAction(m_actions[m_actionIndex++]);
			return;
		}
		var id = m_openedId;
		var callback = m_endCallback;
		var returnResort = m_returnResort;
		var message = m_message;
		Close();
		// The screen is told once the server holds the tutorial as cleared, as the resort checks it each frame
		SendClearTutorial((int)id, message == null ? null : (Action)(() => Singleton<CasinoApp>.I.currentController.gameObject.SendMessage(message)));
		if (IsFirstRunEnded(id))
		{
			SendClearTutorial(GetEndTutorialId());
		}
		if (returnResort)
		{
			// The resort is loaded again as the tutorial leaves it
			Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort);
		}
		if (callback != null)
		{
			callback();
		}
	}

	private void RunAction(TutorialList.TutorialAction action)
	{
		switch (action.actionId)
		{
		case TutorialActionId.Wait:
			m_waitUntil = Time.time + (action.parameters.Length > 0 ? Util.ConvertFloat(action.parameters[0]) : 0f);
			break;
		case TutorialActionId.SetLevelupPopupStop:
			SetLevelupPopupStop(action.parameters.Length > 0 && action.parameters[0] == "1");
			break;
		case TutorialActionId.SoundPlay:
			Singleton<SoundManager>.I.PlaySound(Util.ConvertInt(action.parameters[0]));
			break;
		case TutorialActionId.Talk:
			Talk(action.parameters[0]);
			break;
		case TutorialActionId.SwitchController:
			Singleton<CasinoApp>.I.SwitchController((ControllerName)Enum.Parse(typeof(ControllerName), action.parameters[0]));
			break;
		case TutorialActionId.ReturnResort:
			m_returnResort = true;
			break;
		case TutorialActionId.SendMessage:
			m_message = action.parameters[0];
			break;
		case TutorialActionId.StartTitlePlay:
			((OnlineCasinoControllerAbstract)Singleton<CasinoApp>.I.currentController).StartTitlePlay();
			break;
		case TutorialActionId.Trigger:
			Debug.Log("TutorialManager trigger " + string.Join(",", action.parameters));
			break;
		default:
			Debug.Log("TutorialManager " + m_openedId + ": " + action.actionId);
			break;
		}
	}

	/// <summary>
	/// The secretary says the tutorial string's line; a tap goes on.
	/// </summary>
	private void Talk(string key)
	{
		if (m_talkPlayer == null)
		{
			Util.GetResourceObject(ref m_talkPlayer, "prefabs/View/Common/TalkPLayer", transform, Vector3.zero);
			m_talkPlayer.Init();
		}
		m_talkPlayer.Play(new TalkChara[] { new TalkChara(1, SecretaryModelId) },
			new TalkAction[] { new TalkActionSecretaryFukidashi(1, Util.GetTutorialAnimationKind(key), Util.GetTutorialString(key)) }, false);
	}

	/// <summary>
	/// The screen's touches while a tutorial is open: a tap goes on where a line is said.
	/// </summary>
	public void HandleTouchEvent()
	{
		if (m_talkPlayer != null && m_talkPlayer.isPlaying && Input.GetMouseButtonUp(0))
		{
			m_talkPlayer.HandleTouchEvent();
		}
	}

	/// <summary>
	/// Whether, with the tutorial just ended, every first-run tutorial of the master data is cleared: those before the
	/// casino's; the casino's and the return to the resort are met on the first visit to the casino, after the first run.
	/// </summary>
	private bool IsFirstRunEnded(TutorialId ended)
	{
		for (int id = 1; id < (int)TutorialId.CasinoOpening; id++)
		{
			if (id != (int)ended && Singleton<ServerDataManager>.I.ExistTutorial(id) && !IsEnded((TutorialId)id))
			{
				return false;
			}
		}
		return !IsEndTutorial();
	}

	private void Close()
	{
		m_openedId = TutorialId.None;
		m_actions = null;
		m_endCallback = null;
		m_returnResort = false;
		m_message = null;
		SetArrow(false);
		SetArrow3d(false);
	}

	/// <summary>
	/// Closes the open tutorial without clearing it, unless it is keepId.
	/// </summary>
	public void ForceDeactive(bool hideArrow = true, TutorialId keepId = TutorialId.None)
	{
		if (IsOpened() && m_openedId != keepId)
		{
			Close();
		}
		if (hideArrow)
		{
			SetArrow(false);
		}
	}

	public void SendClearTutorial(TutorialId id)
	{
		SendClearTutorial((int)id);
	}

	/// <summary>
	/// The answer is kept whichever screen is up by then: a tutorial often ends as its screen switches; cleared is
	/// called once it is kept.
	/// </summary>
	public void SendClearTutorial(int tutorialId, Action cleared = null)
	{
		Singleton<NetworkManager>.I.Post("/ajax/tutorial/clear", new string[] { "tutorialId", tutorialId.ToString() }, null, (Dictionary<string, object> res) =>
		{
			object userTutorial;
			if (res.TryGetValue("userTutorial", out userTutorial))
			{
				Singleton<ServerDataManager>.I.ParseUserTutorial(userTutorial);
			}
			if (cleared != null)
			{
				cleared();
			}
		}, null, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);
	}

	public void SetLevelupPopupStop(bool stop)
	{
		m_levelupPopupStop = stop;
	}

	public bool IsLevelupPopupStop()
	{
		return m_levelupPopupStop;
	}

	public void SetArrow(bool isShow, GameObject target = null, Camera camera = null, float arrowYFix = 0f, float arrowXFix = 0f, float angle = 0f)
	{
		m_isArrow = isShow && target != null;
		m_arrowTarget = m_isArrow ? target : null;
		m_arrowCamera = m_isArrow ? camera : null;
		m_arrowOffset = new Vector3(arrowXFix, arrowYFix, 0f);
		m_arrowAngle = angle;
	}

	public void SetArrow3d(bool isShow, GameObject target = null, float x = 0f, float y = 0f, float z = 0f, float angle = 0f)
	{
		m_isArrow3d = isShow && target != null;
		m_arrow3dTarget = m_isArrow3d ? target : null;
		m_arrow3dParam = new Vector4(x, y, z, angle);
	}

	/// <summary>
	/// Keeps the resort's 3D arrow on its target while a tutorial is open; gives whether the arrow is still to be placed.
	/// </summary>
	public bool ResortArrow(bool first, ref float time, ResortController resort)
	{
		return UpdateArrow(first, ref time);
	}

	public bool CasinoArrow(bool first, ref float time, ControllerAbstruct controller = null)
	{
		return UpdateArrow(first, ref time);
	}

	private bool UpdateArrow(bool first, ref float time)
	{
		if (!IsOpened() || !m_isArrow3d)
		{
			time = 0f;
			return first;
		}
		time += Time.deltaTime;
		return false;
	}

	private TutorialId Trigger(TutorialTriggerType type, out float waitTime)
	{
		waitTime = TriggerWaitTime;
		TutorialId id;
		if (!s_triggerTutorials.TryGetValue(type, out id) || IsOpened() || IsEnded(id) || !Singleton<ServerDataManager>.I.ExistTutorial((int)id))
		{
			return TutorialId.None;
		}
		return id;
	}

	public TutorialId IsTriggerOpenControllerLoad(ControllerName controllerName)
	{
		float waitTime;
		TutorialId id = TutorialId.None;
		if (controllerName == ControllerName.Resort)
		{
			// The first run's tutorials that the master data has, in order (the story too, where the slot's spin was left
			// before it ended), then the return from the casino
			id = IsEnded(TutorialId.CasinoOpening) ? TutorialId.ResortReturn : TutorialId.None;
			for (var next = TutorialId.Opening; next <= TutorialId.ResortCasino; next++)
			{
				if (!IsEnded(next) && Singleton<ServerDataManager>.I.ExistTutorial((int)next))
				{
					id = next;
					break;
				}
			}
		}
		else if (controllerName == ControllerName.OnlineCasino)
		{
			id = TutorialId.CasinoOpening;
		}
		else if (controllerName == ControllerName.OnlineSlot2)
		{
			// A new user's first game, the slot's tutorial spin, opens the story
			id = TutorialId.Opening;
		}
		if (id == TutorialId.None || IsOpened() || IsEnded(id) || !Singleton<ServerDataManager>.I.ExistTutorial((int)id))
		{
			return TutorialId.None;
		}
		return id;
	}

	public TutorialId IsTriggerOpenBuildingOpen(int buildingId, int partitionId, out float waitTime)
	{
		return Trigger(TutorialTriggerType.BuildingOpen, out waitTime);
	}

	/// <summary>
	/// Clears the arrows a screen left behind when no tutorial is open.
	/// </summary>
	public void CheckTutorial()
	{
		if (!IsOpened())
		{
			SetArrow(false);
			SetArrow3d(false);
		}
	}

	public TutorialId IsTriggerOpenFerryCameraEnd(out float waitTime)
	{
		return Trigger(TutorialTriggerType.FerryCameraEnd, out waitTime);
	}

	public TutorialId IsTriggerOpenBusRouteOpen(out float waitTime)
	{
		return Trigger(TutorialTriggerType.BusRouteOpen, out waitTime);
	}

	public TutorialId IsTriggerOpenLevelup(int level, out float waitTime)
	{
		return Trigger(TutorialTriggerType.Levelup, out waitTime);
	}

	public TutorialId IsTriggerOpenUserBuildingNum(int userBuildingNum, out float waitTime)
	{
		return Trigger(TutorialTriggerType.UserBuildingNum, out waitTime);
	}

	public TutorialId IsTriggerBusMoveEnd(int busstopId, out float waitTime)
	{
		return Trigger(TutorialTriggerType.BusMoveEnd, out waitTime);
	}

	public TutorialId IsTriggerOpenPartitionOpen(int partitionId, out float waitTime)
	{
		return Trigger(TutorialTriggerType.PartitionOpen, out waitTime);
	}

	public TutorialId IsTriggerAvaterSelectAfter(out float waitTime)
	{
		return Trigger(TutorialTriggerType.AvaterSelectAfter, out waitTime);
	}

	public TutorialId IsTriggerGiftOpen(out float waitTime)
	{
		return Trigger(TutorialTriggerType.GiftOpen, out waitTime);
	}

	public TutorialId IsTriggerGiftClose(out float waitTime)
	{
		return Trigger(TutorialTriggerType.GiftClose, out waitTime);
	}

	public TutorialId IsTriggerDecoOpen(out float waitTime)
	{
		return Trigger(TutorialTriggerType.DecoOpen, out waitTime);
	}

	public TutorialId IsTriggerHeadOfficeUpdate(int level, out float waitTime)
	{
		return Trigger(TutorialTriggerType.HeadOfficeUpdate, out waitTime);
	}

	public TutorialId IsTriggerOpenRouteEndTutorialAfter(out float waitTime)
	{
		return Trigger(TutorialTriggerType.RouteEndTutorialAfter, out waitTime);
	}

	public TutorialId IsTriggerLeageRankup(string rank)
	{
		float waitTime;
		return Trigger(TutorialTriggerType.LeageRankup, out waitTime);
	}

	public TutorialId IsTriggerLeageRankupVip(string rank)
	{
		float waitTime;
		return Trigger(TutorialTriggerType.LeageRankupVip, out waitTime);
	}

	public TutorialId IsTriggerCollectSpeed(out float waitTime)
	{
		return Trigger(TutorialTriggerType.CollectSpeed, out waitTime);
	}

	public TutorialId IsTriggerCollectSpeedError(out float waitTime)
	{
		return Trigger(TutorialTriggerType.CollectSpeedError, out waitTime);
	}
}
