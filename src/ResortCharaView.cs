/*
 * Drives one resort guest character on a NavMesh and keeps its screen overlays in sync. Create
 * instantiates the prefab and injects the managers, InitAsync loads the model and finishes
 * readiness in the model callback, and SetParam and SetLCD supply the route and the life-cycle
 * data. Each frame Update runs a state machine whose branches read that data to send the character
 * to a building, a bus-stop slot or the ferry port, queue it at a full building, or hand it to
 * ResortAIManager for removal. onPathComplete records the visit result and collects coins, and the
 * Stop3 branch with greatGoodWait then plays the reaction. The speech bubble, effects and
 * progress/timer bar are instantiated under the 2D camera's parent, moved every Update by
 * projecting the world position through both cameras, and hidden or destroyed by culling, OnEnable
 * and OnDisable.
 */
using System.Collections;
using UnityEngine;

public class ResortCharaView : NavMeshAgentView {
	public delegate void InstantiatedCallback(ResortCharaView instantiatedResortCharaView);

	/// <summary>
	/// ShowFukidashi only toggles the bubble object while the state is ShowFukidashi, so
	/// UnsetFukidashi turns later show calls into no-ops until SetFukidashi runs again.
	/// </summary>
	public enum FukidashiState : int {
		None = 0,
		ShowFukidashi = 1,
	}

	/// <summary>
	/// NO_MOVE and NO_MOVE_ANIM skip base.Update and trigger handling and park in Stop, and
	/// NO_MOVE_ANIM keeps rolling idles. BEACH and VISITOR path straight to m_endPos and are handed
	/// to EntryRemoveBeachChara. Any other type takes the Thinking and building/bus-stop flow.
	/// </summary>
	public enum MOVE_TYPE : int {
		MOVE = 0,
		NO_MOVE = 1,
		NO_MOVE_ANIM = 2,
		BEACH = 3,
		VISITOR = 4,
	}

	/// <summary>
	/// These are the sub-steps of Stop3 after a visit. INIT and INIT2 each use up one Update, ITEM
	/// then polls the reaction animation, and GREAT_GOOD plays the result once and starts
	/// greatGoodWait.
	/// </summary>
	private enum STOP3_MODE : int {
		INIT = 0,
		INIT2 = 1,
		ITEM = 2,
		GREAT_GOOD = 3,
	}

	public enum SelectingLightColor : int {
		Yellow = 0,
		Red = 1,
		Pink = 2,
	}

	public class WalkingTargetBuilding
	{
		public float magunitude;
		public UserBuildingView view;

		public WalkingTargetBuilding(float magunitude, UserBuildingView view)
		{
			this.magunitude = magunitude;
			this.view = view;
		}

		/// <summary>
		/// Returns true only when the building's state is Open. A null view or userBuilding throws
		/// a NullReferenceException here.
		/// </summary>
		public static bool Validate(UserBuildingView userBuildingView)
		{
			return userBuildingView.userBuilding.state == UserBuilding.State.Open;
		}
	}

	public const int INVALID_GET_OFF_BUSSTOP_MODEL_POS_ID = -1;

	[SerializeField]
	public int m_id;

	[SerializeField]
	public int m_charaModelId;

	[SerializeField]
	private CullingObjView m_viewRoot;

	private CharaModelView m_model;

	[SerializeField]
	private Camera m_cam;

	[SerializeField]
	private Camera m_cam2d;

	[SerializeField]
	private Button m_button;

	[SerializeField]
	private Collider m_collider;

	/// <summary>
	/// A value of -1 means the character is not heading to a bus stop. Any other value is a key
	/// into resortBgView.busstopInfoMap, looked up by Update, OnEnd, MoveBusstop, MoveEndChara and
	/// setBadReturn.
	/// </summary>
	[SerializeField]
	private int m_towardBusstopModelPosId = -1;

	private Transform m_objfukidashi;

	private Transform m_obj2DEffect;

	private Transform m_objMoneyEffect;

	private SoundHelper m_soundHelper;

	[SerializeField]
	private bool m_fukidashiEnabled = true;

	/// <summary>
	/// This is the slot index at the bus stop. It stays negative until busstopInfo.Entry assigns a
	/// slot on arrival, and SetParam resets it. While it is negative, the Walking branch keeps
	/// re-targeting busstopInfo.GetPos() each frame.
	/// </summary>
	[SerializeField]
	public int m_busstopCountNo = -1;

	[SerializeField]
	private FukidashiState m_fukidashiState;

	private FukidashiIcon m_fukidashiIcon;

	private GameObject m_selectingLight;

	/// <summary>
	/// This is the vertical offset added before projecting the money effect. SetMoneyEffect
	/// replaces it with its offsetY argument.
	/// </summary>
	private float m_moneyEffectOffsetY = 3.4f;

	private float m_fukidashiOffsetY = 1.8f;

	[SerializeField]
	private Transform m_selectLightRoot;

	private ResortManager m_resortManager;

	private ResortAIManager m_resortAIManager;

	public CharaTalk.Type charaTalkType;

	[SerializeField]
	private int m_getOffBusstopModelPosId;

	private bool m_running;

	public UserBuildingView m_targetBuildingView;

	private Vector3 m_endPos;

	private UserBuildingView m_startUserBuildingView;

	private MOVE_TYPE m_moveType;

	/// <summary>
	/// Slots for the bar view children "Icon0" to "Icon3". InitCharaBarView and SetNewCharaBarView
	/// activate only the slot whose index equals the clamped trip-building count.
	/// </summary>
	private GameObject[] m_icon = new GameObject[]
	{
		null,
		null,
		null,
		null
	};

	private bool m_bTapDisable;

	private bool m_myResort;

	public CharaTalk charaTalk;

	public UserCasinoQuestChara userCasinoQuestChara;

	public Transform charaEventRoundTarget;

	public bool charaEventMoveRight;

	/// <summary>
	/// A value of -2 means the character is not yet registered at a full building, and only then
	/// does End call AddGuestMaxCharaCount and Walking re-path to GetCharaMoveEndPos(). MoveStop2
	/// decrements values of 0 or more. Once it reaches -1, End skips the full-building queue.
	/// </summary>
	public int m_guestMaxNo = -2;

	/// <summary>
	/// Decremented by MoveMaxGuest before the character re-paths.
	/// </summary>
	public int m_waitMaxGuestNo;

	private BarViewScale m_barView;

	private BarView m_barViewTime;

	private GameObject m_iconTime;

	private GameObject m_charaBarView;

	/// <summary>
	/// This is the ticket bar value currently shown. Update eases it toward m_newBarRate by 0.02
	/// per frame.
	/// </summary>
	[SerializeField]
	private float m_barRate;

	[SerializeField]
	private float m_newBarRate;

	/// <summary>
	/// This is the remaining bus-stop wait. Update drains it by deltaTime, and BusstopWait turns a
	/// zero value into a bad return.
	/// </summary>
	[SerializeField]
	private float m_timer;

	[SerializeField]
	private float m_totoalTime;

	/// <summary>
	/// This is the pending extra time queued by TapActionMove. Update moves one tenth of
	/// m_addTotalTime per frame into m_timer until it is used up or m_timer reaches the total.
	/// </summary>
	[SerializeField]
	private float m_addTime;

	[SerializeField]
	private float m_addTotalTime;

	[SerializeField]
	private ResortCharaLifeCycleData m_lcd;

	/// <summary>
	/// Thinking arms this for bus-stop routes, and MoveBusstop and ferry arrival also set it. End
	/// consumes it once to play BagStand and, at a bus stop, start the wait timer.
	/// </summary>
	private bool m_bEndFirst;

	/// <summary>
	/// This prevents a second BusstopIdle from starting while one runs. The coroutine clears it at
	/// its end. OnEnable also clears it, because deactivating the object stops running coroutines.
	/// </summary>
	private bool m_bEndCoroutine;

	public bool m_removeLcd;

	private GameObject m_itemObj;

	private string m_itemWalkAnimName;

	private string m_itemNextAnimName;

	private bool m_itemActionAfterDelete;

	private bool m_barViewInit;

	private float ITEM_NEXT_ANIM_START_RATIO = 10f;

	/// <summary>
	/// The enumerator is kept so it can be stopped on a bad return or a stay. OnEnable passes the
	/// same enumerator back to StartCoroutine, which resumes it where it left off.
	/// </summary>
	private IEnumerator m_busstopWaitEnumrator;

	private STOP3_MODE m_stop3Mode;

	/// <summary>
	/// This is non-null from the moment GREAT_GOOD fires until greatGoodWait or OnEnable finishes
	/// resuming the walk. The GREAT_GOOD case uses it to run only once.
	/// </summary>
	private IEnumerator m_greatGoodWaitEnumrator;

	private bool m_sharkBadEnable;

	private GameObject m_casinoEffect;

	private CoinView m_coinView;

	public int m_visitorId;

	private int m_visitorPos;

	public int id { get { return m_id; } }

	public int charaModelId { get { return m_charaModelId; } }

	public CullingObjView cullingObjView { get { return m_viewRoot; } }

	public SoundHelper soundHelper { get { return m_soundHelper; } }

	public FukidashiState fukidashiState { get { return m_fukidashiState; } }

	public FukidashiIcon fukidashiIcon { get { return m_fukidashiIcon; } }

	public int getOffBusstopModelPosId { get { return m_getOffBusstopModelPosId; } }

	public int towardBusstopModelPosId { get { return m_towardBusstopModelPosId; } }

	public bool running { get { return m_running; } }

	public UserBuildingView GetTargetBuildingView()
	{
		return m_targetBuildingView;
	}

	public MOVE_TYPE GetMoveType()
	{
		return m_moveType;
	}

	/// <summary>
	/// The bar prefab is instantiated lazily on first access and its icon, timer icon and first
	/// BarViewScale/BarView children are cached, inactive ones included. Returns null if the prefab
	/// cannot be loaded. Code that destroys the bar sets m_charaBarView to null, so the next access
	/// builds a fresh one.
	/// </summary>
	public GameObject CharaBarView
	{
		get
		{
			if (m_charaBarView == null)
			{
				GameObject original = (GameObject)Resources.Load("Prefabs/View/Resort/CharaBarView");
				if (original == null)
				{
					return null;
				}

				// This is only the starting local position. Update replaces it with the projected
				// position while the bar exists.
				Vector3 pos = new Vector3(-5000f, 1000f, -10f);
				Vector3 eulerAngles = original.transform.localEulerAngles;

				m_charaBarView = (GameObject)Instantiate(original);

				m_charaBarView.transform.parent = m_cam2d.transform.parent;
				m_charaBarView.transform.localPosition = pos;
				m_charaBarView.transform.localEulerAngles = eulerAngles;

				// アイコン
				m_charaBarView.transform.localScale = new Vector3(0.6f, 0.6f, 0.4f);
				for (int i = 0; i < 4; ++i)
				{
					Transform tran = m_charaBarView.transform.FindChild("Icon" + i);
					if (tran != null)
					{
						m_icon[i] = tran.gameObject;
					}
				}

				// 時間
				Transform tran1 = m_charaBarView.transform.FindChild("IconTime");
				if (tran1 != null)
				{
					m_iconTime = tran1.gameObject;
				}

				BarViewScale[] barScales = m_charaBarView.GetComponentsInChildren<BarViewScale>(true);
				if (barScales.Length > 0)
				{
					m_barView = barScales[0];
					m_barView.SetRate(0f);
				}

				BarView[] bars = m_charaBarView.GetComponentsInChildren<BarView>(true);
				if (bars.Length > 0)
				{
					m_barViewTime = bars[0];
					m_barViewTime.SetRate(0f);
				}
			}

			return m_charaBarView;
		}
	}

	/// <summary>
	/// Every read destroys any previous casino effect and loads a new one under this transform, so
	/// each access creates a new instance. onPathComplete reads it once and activates the result.
	/// </summary>
	public GameObject CasinoEffect
	{
		get
		{
			if (m_casinoEffect != null)
			{
				Destroy(m_casinoEffect);
				m_casinoEffect = null;
			}

			Util.GetResourceGameObject(ref m_casinoEffect, "Prefabs/Effect/Resort/CasinoEffect", transform, null);

			return m_casinoEffect;
		}
	}

	/// <summary>
	/// setBadReturn, the Stop3 branch and the ferry branches call GetLCD() without a null check.
	/// The data must therefore be set before the character reaches a bus stop, the ferry port or a
	/// building.
	/// </summary>
	public void SetLCD(ResortCharaLifeCycleData lcd)
	{
		m_lcd = lcd;
	}

	public ResortCharaLifeCycleData GetLCD()
	{
		return m_lcd;
	}

	public void SetRide(int carId)
	{
		if (m_lcd != null)
		{
			m_lcd.SetState(ResortCharaLifeCycleData.STATE.RIDE);
			m_lcd.SetCarId(carId);
		}
	}

	/// <summary>
	/// True for every phase except RETURN_FERRY, and false when no life-cycle data is set.
	/// </summary>
	public bool IsStayBusstop()
	{
		if (m_lcd != null)
		{
			return m_lcd.GetPhase() != ResortCharaLifeCycleData.PHASE.RETURN_FERRY;
		}

		return false;
	}

	public void SetStay()
	{
		if (m_lcd != null)
		{
			m_lcd.SetState(ResortCharaLifeCycleData.STATE.STAY);
			m_lcd.SetStayTime(0f);
		}
	}

	public bool IsReturnBusstop()
	{
		if (m_lcd != null)
		{
			return m_lcd.GetPhase() == ResortCharaLifeCycleData.PHASE.RETURN_BUSSTOP;
		}

		return false;
	}

	public bool IsReturnFerry()
	{
		if (m_lcd != null)
		{
			return m_lcd.GetPhase() == ResortCharaLifeCycleData.PHASE.RETURN_FERRY;
		}

		return false;
	}

	public float GetTripBuildingRate()
	{
		if (m_lcd != null)
		{
			return m_lcd.GetTripBuildingRate();
		}

		return 0f;
	}

	/// <summary>
	/// Stores the route only and starts no movement; the Standing and End branches of Update later
	/// act on these values. Resetting m_busstopCountNo makes the character take a new slot on its
	/// next bus-stop arrival.
	/// </summary>
	public void SetParam(int id, int getOffBusstopModelPosId, int towardBusstopModelPosId, UserBuildingView targetBuildingView, Vector3 endPos, UserBuildingView startUserBuildingView, MOVE_TYPE moveType, bool bTapDisable)
	{
		m_id = id;
		m_getOffBusstopModelPosId = getOffBusstopModelPosId;
		m_towardBusstopModelPosId = towardBusstopModelPosId;
		m_targetBuildingView = targetBuildingView;
		m_endPos = endPos;
		m_startUserBuildingView = startUserBuildingView;
		m_moveType = moveType;
		m_bTapDisable = bTapDisable;

		m_busstopCountNo = -1;
	}

	/// <summary>
	/// m_resortManager and m_resortAIManager are assigned only here, and Update, triggers and
	/// setBadReturn dereference them. Characters need to be made through this method.
	/// </summary>
	public static ResortCharaView Create(bool myResort, bool fukidashiEnabled, ResortManager resortManager, ResortAIManager resortAIManager, Transform parent, Vector3? localPosition = null)
	{
		ResortCharaView instantiated = null;
		Util.GetResourceObject(ref instantiated, "Prefabs/View/Character/ResortCharaView", parent, localPosition);
		instantiated.m_resortManager = resortManager;
		instantiated.m_resortAIManager = resortAIManager;
		instantiated.m_myResort = myResort;
		instantiated.m_fukidashiEnabled = fukidashiEnabled;
		instantiated.m_busstopWaitEnumrator = null;
		return instantiated;
	}

	/// <summary>
	/// Sound from this character fades linearly between 20 and 70 units. The object is then
	/// deactivated and stays inactive until InitAsync's model callback or ActivePlaying activates
	/// it.
	/// </summary>
	protected override void Awake()
	{
		m_soundHelper = base.GetComponent<SoundHelper>();
		m_soundHelper.seAudioSource.rolloffMode = AudioRolloffMode.Linear;
		m_soundHelper.seAudioSource.minDistance = 20;
		m_soundHelper.seAudioSource.maxDistance = 70;
		cullingObjView.cullingEnabled = true;

		gameObject.SetActive(false);
	}

	protected override void InitWalkableMask()
	{
		// Only NavMesh area index 3 is set in the mask, so the agent walks only on that area.
		m_navMeshAgent.walkableMask = 1 << 3;
	}

	private void createItem(CharaModelView instantiatedCharaModelView, CharaItemData itemData)
	{
		Singleton<CharaItemManager>.I.CreateItem(ref m_itemObj, instantiatedCharaModelView, itemData, ref m_itemNextAnimName, ref m_itemWalkAnimName, ref m_itemActionAfterDelete, false);
	}

	/// <summary>
	/// The setup runs in two parts. Synchronously, it sets the fields, names the button
	/// "Chara_&lt;id&gt;", registers Culling, makes the collider a trigger and adds a kinematic,
	/// gravity-free Rigidbody, which Unity needs before trigger events fire. Once the model has
	/// loaded, the callback activates the object, shows the standing pose, calls ReadyFinish,
	/// invokes the caller's callback and then attaches the item.
	/// </summary>
	public virtual void InitAsync(int id, int charaModelId, float speed, bool myResort, bool fukidashiEnabled, Camera cam, Camera cam2d, InstantiatedCallback callback, CharaItemData itemData)
	{
		base.InitAsync(speed);
		m_id = id;
		m_charaModelId = charaModelId;
		m_myResort = myResort;
		m_fukidashiEnabled = fukidashiEnabled;
		m_cam = cam;
		m_cam2d = cam2d;
		m_button.SetBtnName("Chara_" + m_id);
		m_collider = GetComponent<Collider>();

		m_viewRoot.SetCullingDelegate(Culling);

		Util.GetResourceObject(ref m_model, "Prefabs/CharaModels/ResortCharaModel", m_viewRoot.transform, Vector3.zero);
		m_model.InitAsync(charaModelId, delegate(CharaModelView instantiatedCharaModelView)
		{
			gameObject.SetActive(true);

			instantiatedCharaModelView.SetAnimator<ResortCharaAnimator>().Standing();

			ReadyFinish();

			// コールバック
			if (callback != null)
			{
				callback(this);
			}

			createItem(instantiatedCharaModelView, itemData);
		});

		m_collider.isTrigger = true;

		Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;

		// Turns the character 180 degrees about the y axis from its prefab rotation.
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 180f, transform.eulerAngles.z);
		m_stop3Mode = STOP3_MODE.INIT;
	}

	/// <summary>
	/// Applies once: speed and angular speed are multiplied by 1.5 and acceleration by 5. Nothing
	/// in this class clears m_running, so repeat calls change nothing.
	/// </summary>
	public void Run()
	{
		if (!m_running)
		{
			m_running = true;
			speed = speed * 1.5f;
			acceleration = acceleration * 5f;
			angularSpeed = angularSpeed * 1.5f;
		}
	}

	/// <summary>
	/// Re-issues the path to m_endPos. For bus-stop routes it also arms the one-time arrival setup
	/// that End performs.
	/// </summary>
	private void Thinking()
	{
		StartPath(m_endPos);

		if (m_towardBusstopModelPosId != -1)
		{
			m_bEndFirst = true;
		}
	}

	public void MoveMaxGuest()
	{
		m_waitMaxGuestNo--;
		Thinking();
	}

	public void ClearMaxGuest()
	{
		Thinking();
	}

	/// <summary>
	/// Polls every frame until Update's timer block has drained m_timer to zero, then triggers a
	/// bad return. The timer only drains while the bar exists, the total is positive and the
	/// tutorial flag is off, so the wait can last indefinitely otherwise.
	/// </summary>
	private IEnumerator BusstopWait()
	{
		while (m_timer > 0)
		{
			yield return null;
		}

		setBadReturn(true);
	}

	/// <summary>
	/// The order matters here. The ferry destination is written into m_endPos by reference and the
	/// bus-stop id is cleared before Thinking runs, so Thinking paths to the ferry and does not
	/// re-arm bus-stop arrival. Afterwards the bar is destroyed and every timer field is zeroed, so
	/// a later SetCharaBarViewTime can start again.
	/// </summary>
	private void setBadReturn(bool effect)
	{
		// 失敗
		Singleton<ResortSimulator>.I.AddResultCount(ResortSimulator.Result.Bad);

		m_resortAIManager.ReturnFerry(ref m_endPos);

		ResortBgView.BusstopInfo busstopInfo;

		if (m_resortManager.resortBgView.busstopInfoMap.TryGetValue(m_towardBusstopModelPosId, out busstopInfo))
		{
			busstopInfo.Remove(this);
		}

		m_towardBusstopModelPosId = -1;
		GetLCD().SetPhase(ResortCharaLifeCycleData.PHASE.RETURN_FERRY);
		m_resortAIManager.DettachFukidashiTalk(this);
		m_startUserBuildingView = null;

		if (m_busstopWaitEnumrator != null)
		{
			StopCoroutine(m_busstopWaitEnumrator);
			m_busstopWaitEnumrator = null;
		}

		Thinking();

		if (effect == true)
		{
			SetMoneyEffect("Bad", 2.7f);
			// 結果
			GetLCD().SetStatus(0, 0, 0, ResortCharaStatusItemView.State.BAD);
		}

		Destroy(m_charaBarView);
		m_charaBarView = null;

		m_timer = m_totoalTime = 0f;
		m_addTime = m_addTotalTime = 0f;
	}

	/// <summary>
	/// With an item, it waits 2, 4, 6 or 8 seconds ((0..3 + 1) * 2), plays a random bag action for
	/// 2.3 s and returns to BagStand. Without an item, it waits 2 s, plays one of three idles for
	/// 1.7 s and returns to Standing. Clearing the flag at the end lets End start the next round,
	/// so idles loop while the character waits.
	/// </summary>
	private IEnumerator BusstopIdle()
	{
		if (m_itemObj != null)
		{
			int rand = UnityEngine.Random.Range(0, 4);
			yield return new WaitForSeconds((rand+1)*2);

			BagStandKyoro();

			yield return new WaitForSeconds(2.3f);

			BagStand();
		}
		else
		{
			yield return new WaitForSeconds(2);

			int rand = UnityEngine.Random.Range(0, 3);
			switch (rand)
			{
				case 0:
					// アイドル１
					Idleing1(false);
					break;
				case 1:
					// アイドル２
					Idleing2(false);
					break;
				case 2:
					// アイドル４
					Idleing4(false);
					break;
			}

			yield return new WaitForSeconds(1.7f);

			Standing();
		}

		m_bEndCoroutine = false;
	}

	/// <summary>
	/// Clearing both animation names makes Walking fall back to the plain walk and onPathComplete
	/// skip ItemAction.
	/// </summary>
	private void deleteItem()
	{
		if (m_itemObj != null)
		{
			m_itemWalkAnimName = null;
			m_itemNextAnimName = null;
			Destroy(m_itemObj);
			m_itemObj = null;
		}
	}

	/// <summary>
	/// Waits one fixed step, then waits until the model stands again or is hidden. The character
	/// then restarts pathing if no distance remains and otherwise walks on. The building's
	/// money-wait flag is released and Stop3 is reset. OnEnable does the same work and nulls the
	/// field when the object is re-enabled mid-wait.
	/// </summary>
	private IEnumerator greatGoodWait()
	{
		yield return new WaitForFixedUpdate();

		while (m_model.root.activeInHierarchy && !IsStanding())
		{
			yield return null;
		}

		if (m_greatGoodWaitEnumrator != null)
		{
			if (m_navMeshAgent.remainingDistance <= 0)
			{
				this.state = State.PathStarting;
				this.m_changePath = false;
			}
			else
			{
				Play();
				Walking();
				this.state = State.Walking;
			}

			if (m_startUserBuildingView != null)
			{
				m_startUserBuildingView.SetMoneyCharaWait(false);
				m_startUserBuildingView = null;
			}

			m_stop3Mode = STOP3_MODE.INIT;
			m_greatGoodWaitEnumrator = null;
		}
	}

	/// <summary>
	/// Only acts in Stop2 with m_guestMaxNo at 0 or more, and moves the character one place up the
	/// queue at the full building. For example, 2 becomes 1 and the character paths to
	/// GetCharaMoveEndPos(1), while 0 becomes -1 and GetCharaMoveEndPos(-1) is used.
	/// </summary>
	public void MoveStop2()
	{
		if (m_state == State.Stop2)
		{
			if (m_guestMaxNo >= 0)
			{
				m_guestMaxNo--;
				Vector3 oldEndPos = m_endPos;
				m_endPos = m_targetBuildingView.GetCharaMoveEndPos(m_guestMaxNo);
				StartPath(m_endPos);
			}
		}
	}

	/// <summary>
	/// Nothing runs in State.None. Navigation through base.Update is skipped for the two stationary
	/// move types. The state switch runs first, then animation speed and overlay positions are
	/// updated.
	/// </summary>
	protected override void Update()
	{
		if (m_state == State.None)
		{
			return;
		}

		if (m_moveType != MOVE_TYPE.NO_MOVE &&
		    m_moveType != MOVE_TYPE.NO_MOVE_ANIM)
		{
			base.Update();
		}

		switch (this.state)
		{
			case State.Ready:
				{
					break;
				}
			// Stationary types park in Stop, and NO_MOVE_ANIM plays a random idle first. Beach and
			// visitor characters path straight to m_endPos. Every other type goes through
			// Thinking.
			case State.Standing:
				{
					if (m_moveType == MOVE_TYPE.NO_MOVE ||
					    m_moveType == MOVE_TYPE.NO_MOVE_ANIM)
					{
						if (m_moveType == MOVE_TYPE.NO_MOVE_ANIM)
						{
							// NOのデータ
							int rand = UnityEngine.Random.Range(0, 3);
							switch (rand)
							{
								case 0:
									// アイドル１
									Idleing1(false);
									break;
								case 1:
									// アイドル２
									Idleing2(false);
									break;
								case 2:
									// アイドル４
									Idleing4(false);
									break;
							}
						}
			
						this.m_state = State.Stop;
					}
					else if (m_moveType == MOVE_TYPE.BEACH ||
							 m_moveType == MOVE_TYPE.VISITOR)
					{
						StartPath(m_endPos);
					}
					else
					{
						Thinking();
					}
					break;
				}
			// A new random idle is chosen each time the model is back to standing or hidden, so
			// NO_MOVE_ANIM characters cycle idles indefinitely.
			case State.Stop:
				{
					if (m_moveType == MOVE_TYPE.NO_MOVE_ANIM)
					{
						if (m_model.root.activeInHierarchy == false || IsStanding())
						{
							// NOのデータ
							int rand = UnityEngine.Random.Range(0, 3);
							switch (rand)
							{
								case 0:
									// アイドル１
									Idleing1(false);
									break;
								case 1:
									// アイドル２
									Idleing2(false);
									break;
								case 2:
									// アイドル４
									Idleing4(false);
									break;
							}
						}
					}
					break;
				}
			// onPathComplete enters Stop3 after a building visit.
			case State.Stop3:
				{
					switch(m_stop3Mode)
					{
						// The two INIT steps delay polling by two Updates, so IsStanding is not
						// read on the frames where the reaction was just triggered.
						case STOP3_MODE.INIT:
							{
								// アイテムは2回目の待ち
								m_stop3Mode = STOP3_MODE.INIT2;
							}
							break;
						case STOP3_MODE.INIT2:
							{
								m_stop3Mode = STOP3_MODE.ITEM;
							}
							break;
						// Waits until the reaction or item animation ends or the model is hidden.
						// A shark-bad visit walks on at once with its effect, drops the bar and
						// releases the building. Any other visit moves on to GREAT_GOOD.
						case STOP3_MODE.ITEM:
							{
								if (m_model.root.activeInHierarchy == false ||
								    IsEatWalkEnd() ||
								    IsStanding() ||
								    false)
								{
									if (m_itemActionAfterDelete == true)
									{
										deleteItem();
									}

									if (GetLCD().IsSharkBad())
									{
										// 歩く
										Play();
										Walking();
										this.state = State.Walking;
										// エフェクト
										SetMoneyEffect("SharkBad", 2.7f);

										Destroy(m_charaBarView);
										m_charaBarView = null;

										if (m_startUserBuildingView != null)
										{
											m_startUserBuildingView.SetMoneyCharaWait(false);
											m_startUserBuildingView = null;
										}

										m_stop3Mode = STOP3_MODE.INIT;
										m_greatGoodWaitEnumrator = null;
									}
									else
									{
										m_stop3Mode = STOP3_MODE.GREAT_GOOD;
										m_greatGoodWaitEnumrator = null;
									}
								}
							}
							break;
						// If the trip count has not reached the count maximum (false), Good plays
						// and no bag is attached. Otherwise Great plays when
						// IsTripBuildingCountMax(true) also holds, Good plays when it does not,
						// and the bag item for GetBagNo is attached in both cases. Setting the
						// enumerator makes this block run only once per visit.
						case STOP3_MODE.GREAT_GOOD:
							{
								if (m_greatGoodWaitEnumrator == null)
								{
									CharaItemData itemData = null;
									// GOOD または GREAT
									if (GetLCD().IsTripBuildingCountMax(false) == false)
									{
										Good();
									}
									else
									{
										if (GetLCD().IsTripBuildingCountMax(true))
										{
											Great();
										}
										else
										{
											Good();
										}

										itemData = Singleton<CharaItemManager>.I.GetBagItemData(GetLCD().GetBagNo());
										Singleton<CharaItemManager>.I.CreateItem(ref m_itemObj, m_model, itemData, ref m_itemNextAnimName, ref m_itemWalkAnimName, ref m_itemActionAfterDelete, false);
									}

									// エフェクト
									SetMoneyEffect(GetLCD().GetTripBuildingCountEffectName(), 3.4f);

									SetNewCharaBarView();

									m_greatGoodWaitEnumrator = greatGoodWait();
									StartCoroutine(m_greatGoodWaitEnumrator);
								}
							}
							break;
					}
					break;
				}
			// The character is queued at a full building. It keeps rolling random idles until
			// MoveStop2 or the AI manager moves it.
			case State.Stop2:
				{
					ResortCharaLifeCycleData lcd = GetLCD();

					if (m_model.root.activeInHierarchy == false || IsStanding())
					{
						// R18のデータ
						int rand = UnityEngine.Random.Range(0, 3);
						switch (rand)
						{
							case 0:
								// アイドル１
								Idleing1(false);
								break;
							case 1:
								// アイドル２
								Idleing2(false);
								break;
							case 2:
								// アイドル４
								Idleing4(false);
								break;
						}
					}
					break;
				}
			case State.Idling:
				{
					break;
				}
			// Entered when a moving car blocks the crossing. Walking resumes once the idle or item
			// animation finishes.
			case State.Idling2:
				{
					if (m_model.root.activeInHierarchy == false ||
					    IsEatWalkEnd() ||
					    IsStanding() ||
					    false)
					{
						if (m_itemActionAfterDelete == true)
						{
							deleteItem();
						}

						Play();
						Walking();
						this.state = State.Walking;
					}
					break;
				}
			// The path could not reach the target, so another building is requested. If none is
			// found, or the same building comes back, the character is removed and flagged for
			// life-cycle removal.
			case State.PathPartial:
				{
					string type;
					ResortCharaLifeCycleData lcd = GetLCD();
					if (lcd != null)
					{
						int lcdNo = lcd.GetLcdNo();
						type = lcdNo.ToString();
					}
					else
					{
						type = string.Empty;
					}

					UserBuildingView oldTargetBuildingView = m_targetBuildingView;

					m_targetBuildingView = m_resortAIManager.SearchTargetBuildingView(ref m_endPos, m_getOffBusstopModelPosId);

					if (m_targetBuildingView != null && oldTargetBuildingView != m_targetBuildingView)
					{
						Thinking();
					}
					else
					{
						Remove();
						m_removeLcd = true;
					}

					break;
				}
			// At a bus stop within 0.1 units, the character takes a slot once, stops, faces yaw
			// -90, drops its item when returning, and enters End. Until a slot is taken, it
			// re-targets the stop's current position every frame. The ferry port uses a 1-unit
			// tolerance. At a full building with m_guestMaxNo at -2, it re-paths to the building's
			// queue position.
			case State.Walking:
				{
					// 画面外通過対応
					if (!gameObject.activeSelf)
					{
						break;
					}

					if (m_running)
					{
						Running();
					}
					else
					{
						Walking();
					}

					if (m_towardBusstopModelPosId != -1)
					{
						ResortBgView.BusstopInfo busstopInfo;

						if (m_resortManager.resortBgView.busstopInfoMap.TryGetValue(m_towardBusstopModelPosId, out busstopInfo))
						{
							float diff = 0.1f;
							if (m_navMeshAgent.remainingDistance <= diff)
							{
								if (m_busstopCountNo < 0)
								{
									m_busstopCountNo = busstopInfo.Entry(this);
								}

								Stop();

								transform.eulerAngles = new Vector3(transform.eulerAngles.x, -90f, transform.eulerAngles.z);

								if (IsReturnBusstop())
								{
									deleteItem();
								}

								this.state = State.End;
							}
							else
							{
								if (m_busstopCountNo < 0)
								{
									m_endPos = busstopInfo.GetPos();
									ChangePath(m_endPos);
								}
							}
						}
					}
					else if (IsReturnFerry())
					{
						float diff = 1f;
						if (m_navMeshAgent.remainingDistance <= diff)
						{
							if (GetLCD().IsAirport() == false)
							{
								m_resortManager.ferryManager.EntryFerryPortChara(this);
								Stop();
								m_bEndFirst = true;
								this.state = State.End;
							}
							else
							{
								// 現存するキャラ
								Stop();

								// The delay scales inversely with game speed; for example, a
								// moveTimeScale of 2 gives a removal after 0.25 s.
								DelayRemove(0.5f / GameTime.moveTimeScale);
								m_removeLcd = true;
							}
						}
						else
						{
							// Only ferry routes add the ferry manager's offset to the port
							// position; airport routes use the port position unchanged.
							Vector3 pos = GetLCD().GetPortPosition(m_resortManager.resortBgView);
							if (GetLCD().IsAirport() == false)
							{
								Vector3 diffPos = m_resortManager.ferryManager.GetDiffPos();
								pos += diffPos;
							}

							ChangePath(pos);
						}
					}
					else if (m_targetBuildingView != null)
					{
						ResortCharaLifeCycleData lcd = GetLCD();
						if (lcd != null)
						{
							ResortStats stats = Singleton<CasinoApp>.I.resortStats;
							if (stats.IsMaxGuest(m_targetBuildingView.userBuilding))
							{
								if (m_guestMaxNo == -2)
								{
									m_endPos = m_targetBuildingView.GetCharaMoveEndPos();
									ChangePath(m_endPos);
								}
							}
						}
					}

					break;
				}
			// The branches are checked in priority order: beach/visitor removal, bus-stop waiting,
			// arrival at a valid target building, ferry-port waiting, and finally a search for a
			// new building.
			case State.End:
				{
					if (m_moveType == MOVE_TYPE.BEACH ||
					    m_moveType == MOVE_TYPE.VISITOR)
					{
						m_resortAIManager.EntryRemoveBeachChara(this);
					}
					else if (m_towardBusstopModelPosId != -1)
					{
						if (m_bEndFirst)
						{
							BagStand();
							m_bEndFirst = false;

							// The wait is GetBusWaitTime for this model times waitTimeScale.
							// SetCharaBarViewTime ignores it while a countdown is already running,
							// so a second arrival keeps the existing timer.
							float time = Util.GetBusWaitTime(m_charaModelId) * GameTime.waitTimeScale;
							SetCharaBarViewTime(time);

							if (m_busstopWaitEnumrator != null)
							{
								StopCoroutine(m_busstopWaitEnumrator);
							}
							m_busstopWaitEnumrator = BusstopWait();
							StartCoroutine(m_busstopWaitEnumrator);
						}
						else
						{
							if (m_bEndCoroutine == false)
							{
								m_bEndCoroutine = true;
								StartCoroutine(BusstopIdle());
							}
						}
					}
					else if (m_resortAIManager.CheckTargetBuildingView(m_targetBuildingView, m_getOffBusstopModelPosId))
					{
						ResortStats stats = Singleton<CasinoApp>.I.resortStats;
						ResortCharaLifeCycleData lcd = GetLCD();
						// The queue branch requires a full building, life-cycle data and an
						// m_guestMaxNo other than -1. Registration with the building happens only
						// on the first pass (-2).
						if (m_guestMaxNo != -1 && stats.IsMaxGuest(m_targetBuildingView.userBuilding) && lcd != null)
						{
							// R18と同じ処理
							Stop();

							deleteItem();

							int rand = UnityEngine.Random.Range(0, 3);
							switch (rand)
							{
								case 0:
									// アイドル１
									Idleing1(false);
									break;
								case 1:
									// アイドル２
									Idleing2(false);
									break;
								case 2:
									// アイドル４
									Idleing4(false);
									break;
							}
							this.state = State.Stop2;

							// 下を向く
							transform.localEulerAngles = new Vector3(0f, -90f, 0f);

							m_resortAIManager.AttachFukidashiTalk(this, CharaTalk.Type.MaxGuest);

							if (m_guestMaxNo == -2)
							{
								m_targetBuildingView.AddGuestMaxCharaCount(this);
							}
						}
						else
						{
							// 建物の方を向く
							transform.LookAt(m_targetBuildingView.transform.position);

							Stop();

							DelayRemove(0.5f / GameTime.moveTimeScale);
							SetStay();

							if (m_busstopWaitEnumrator != null)
							{
								StopCoroutine(m_busstopWaitEnumrator);
								m_busstopWaitEnumrator = null;
							}

							// UTの touch アニメーション
							m_targetBuildingView.DelayPlayTouchAnimation(0.8f / GameTime.moveTimeScale);
						}
					}
					else if (IsReturnFerry())
					{
						if (m_bEndFirst)
						{
							BagStand();
							m_bEndFirst = false;
						}
						else
						{
							if (m_bEndCoroutine == false)
							{
								m_bEndCoroutine = true;
								StartCoroutine(BusstopIdle());
							}
						}
					}
					else
					{
						// With no target, the character searches again. If nothing is found, it
						// stays and is removed the same way as on a building arrival.
						m_targetBuildingView = m_resortAIManager.SearchTargetBuildingView(ref m_endPos, m_getOffBusstopModelPosId);

						if (m_targetBuildingView != null)
						{
							Thinking();
						}
						else
						{
							Stop();

							DelayRemove(0.5f / GameTime.moveTimeScale);
							SetStay();

							if (m_busstopWaitEnumrator != null)
							{
								StopCoroutine(m_busstopWaitEnumrator);
								m_busstopWaitEnumrator = null;
							}
						}
					}
					break;
				}
			case State.WaitingRemove:
				{
					break;
				}
			// Runs every frame while the state is Remove, handing the character to the matching
			// AI-manager removal list and destroying its bar.
			case State.Remove:
				{
					if (m_moveType != MOVE_TYPE.BEACH &&
					    m_moveType != MOVE_TYPE.VISITOR)
					{
						m_resortAIManager.EntryRemoveResortChara(this);
					}
					else
					{
						m_resortAIManager.EntryRemoveBeachChara(this);
					}
					Destroy(m_charaBarView);
					m_charaBarView = null;
					break;
				}
			// When the tap animation ends, the base class's cached state is restored and a
			// lingering Tap is treated as Walking. Stop returns to Standing, End at a bus stop
			// returns to BagStand, and any other state restarts movement.
			case State.Tap:
				{
					if (m_model.root.activeInHierarchy == false ||
						IsEatWalkEnd() ||
					    IsStanding() ||
					    false)
					{
						if (m_itemActionAfterDelete == true)
						{
							deleteItem();
						}

						StateToCachedState();
						if (m_state == State.Tap) m_state = State.Walking;

						if (m_state != State.Stop)
						{
							// 歩く
							if (m_state != State.End)
							{
								MoveStart();
							}
							else
							{
								// 何かの phase がセットきれる
								if (m_towardBusstopModelPosId != -1)
								{
									BagStand();
								}
							}
						}
						else
						{
							Standing();
						}
					}
					break;
				}
		}

		// アニメーションのゲームタイムスケール
		UpdateMotionSpeed();

		// 吹き出し位置更新
		if (m_objfukidashi != null)
		{
			UpdateFukidashiPosition(transform.position);
		}

		// 2Dエフェクト
		if (m_obj2DEffect != null)
		{
			Update2DEffectPosition(transform.position);
		}

		// エフェクト
		if (m_objMoneyEffect != null)
		{
			UpdateMoneyEffectPosition(transform.position);
		}

		// The bar eases in fixed frame steps of 0.02 and clamps at the target. For example, going
		// from 0.3 to 0.5 takes 10 Updates whatever the frame rate.
		if (m_charaBarView != null)
		{
			// アニメーション
			if (m_barView != null)
			{
				if (m_barRate < m_newBarRate)
				{
					m_barRate += 0.02f;
					if (m_barRate >= m_newBarRate)
					{
						m_barRate = m_newBarRate;
					}
					m_barView.SetRate(m_barRate);
				}
				else if (m_barRate > m_newBarRate)
				{
					m_barRate -= 0.02f;
					if (m_barRate <= m_newBarRate)
					{
						m_barRate = m_newBarRate;
					}
					m_barView.SetRate(m_barRate);
				}
			}

			// タイムゲージ
			if (m_barViewTime != null &&
				!m_lcd.IsTutorialFirst() &&
				m_totoalTime > 0f)
			{
				if (m_addTime > 0f)
				{
					m_timer += (float)m_addTotalTime / 10f;
					if (m_timer >= m_totoalTime)
					{
						m_timer = m_totoalTime;
						m_addTime = 0f;
						m_addTotalTime = 0f;
					}
					else
					{
						m_addTime -= (float)m_addTotalTime / 10f;
						if (m_addTime <= 0f)
						{
							m_addTime = m_addTotalTime = 0f;
						}
					}
				}

				m_timer -= Time.deltaTime;
				if (m_timer < 0)
				{
					m_timer = 0f;
				}

				float rate = m_timer / m_totoalTime;
				m_barViewTime.SetRate(rate);
			}
			
			UpdateCharaBarView(transform.position);
		}
	}

	/// <summary>
	/// Called when the base class completes a path. It always initialises the bar once. Results are
	/// recorded only when a start building is set and the current controller is a ResortController;
	/// otherwise only the same-bad case below is handled.
	/// </summary>
	protected override void onPathComplete()
	{
		InitCharaBarView();

		if (m_startUserBuildingView != null)
		{
			if (Singleton<CasinoApp>.I.currentController != null)
			{
				ResortController resortController = (Singleton<CasinoApp>.I.currentController) as ResortController;
				if (resortController != null)
				{
					int userId = 0;

					// A shark-bad visit records its result and status but collects no coins.
					if (GetLCD().IsSharkBad())
					{
						Singleton<ResortSimulator>.I.AddResultCount(ResortSimulator.Result.SharkBad);

						// コイン生成に使わないが一応
						GetLCD().SetStatus(0, 0, 0, ResortCharaStatusItemView.State.SHARK_BAD);
					}
					else
					{
						// コイン生成
						int count = GetLCD().GetTripBuildingCount();

						Vector3 charaVct = base.gameObject.transform.position;
						charaVct.y += 1f; //キャラが入れない場合に建物の上に飛ばないよう修正

						// Coins go through the VIP, friend-visitor or normal collect call, in that
						// priority, using the trip-building count. The returned user id is stored
						// with the GOOD or GREAT status.
						if (GetLCD().IsVip())
						{
							userId = resortController.SendCollectCoinVip(charaVct, m_startUserBuildingView, GetLCD().GetVipMoney(), count);
						}
						else if (GetLCD().GetVisitor() != null)
						{
							userId = resortController.SendCollectCoinFriend(charaVct, m_startUserBuildingView, count);
						}
						else
						{
							userId = resortController.SendCollectCoin(charaVct, m_startUserBuildingView, count);
						}

						// 結果
						if (GetLCD().IsTripBuildingCountMax(true) == false)
						{
							Singleton<ResortSimulator>.I.AddResultCount(ResortSimulator.Result.Good);

							GetLCD().SetStatus(m_startUserBuildingView.buildingId, m_startUserBuildingView.userBuilding.imageId, userId, ResortCharaStatusItemView.State.GOOD);
						}
						else
						{
							Singleton<ResortSimulator>.I.AddResultCount(ResortSimulator.Result.Great);

							GetLCD().SetStatus(m_startUserBuildingView.buildingId, m_startUserBuildingView.userBuilding.imageId, userId, ResortCharaStatusItemView.State.GREAT);
						}
					}

					// State is set directly, without the base state setter, before stopping, so
					// the Stop3 branch starts at INIT on the next Update.
					this.m_state = State.Stop3;
					Stop();

					// 驚く、ガッツポーズ、満足
					if (GetLCD().IsSharkBad())
					{
						Odoroku();
						m_stop3Mode = STOP3_MODE.INIT;
					}
					else if (m_itemWalkAnimName != null)
					{
						ItemAction();
						m_stop3Mode = STOP3_MODE.INIT;
					}
					else
					{
						// Casino visits play Great and spawn the casino effect, and the other
						// listed categories play Idle3. Any unlisted category plays no reaction
						// but still enters Stop3.
						switch (m_startUserBuildingView.building.category)
						{
							case Building.Category.Hotel:
								Idleing3(false);
								break;
							case Building.Category.Casino:
								Great();
								// エフェクト
								CasinoEffect.SetActive(true);
								break;
							case Building.Category.Food:
								Idleing3(false);
								break;
							case Building.Category.Shop:
								Idleing3(false);
								break;
							case Building.Category.Leisure:
								Idleing3(false);
								break;
							case Building.Category.Skill:
								Idleing3(false);
								break;
						}

						m_stop3Mode = STOP3_MODE.INIT;
					}
				}
			}
		}
		else if (GetLCD() != null &&
				 GetLCD().IsSameBad())
		{
			// バッド
			SetMoneyEffect("Bad", 3.4f);

			// 結果
			Singleton<ResortSimulator>.I.AddResultCount(ResortSimulator.Result.Bad);

			GetLCD().SetStatus(0, 0, 0, ResortCharaStatusItemView.State.SAME_BAD);

			GetLCD().SetSameBad(false);
		}
	}

	/// <summary>
	/// Raises the world point, converts it to screen space with the 3D camera and back to world
	/// space with the 2D camera, and flattens z to 0. This keeps the 2D bubble over the 3D
	/// character every frame.
	/// </summary>
	private void UpdateFukidashiPosition(Vector3 pos) // ワールド座標を引数に
	{
		pos.y += m_fukidashiOffsetY;

		Vector3 pos1 = m_cam.WorldToScreenPoint(pos);
		Vector3 pos2 = m_cam2d.ScreenToWorldPoint(pos1);
		pos2.z = 0;

		m_objfukidashi.transform.position = pos2;
	}

	/// <summary>
	/// Uses the same two-camera projection with a fixed 1.7 height offset for the happy effect.
	/// </summary>
	private void Update2DEffectPosition(Vector3 pos) // ワールド座標を引数に
	{
		pos.y += 1.7f;

		Vector3 pos1 = m_cam.WorldToScreenPoint(pos);
		Vector3 pos2 = m_cam2d.ScreenToWorldPoint(pos1);
		pos2.z = 0;

		m_obj2DEffect.transform.position = pos2;
	}

	/// <summary>
	/// Uses the same projection, shifted 0.5 left and raised by the offset given to SetMoneyEffect.
	/// </summary>
	private void UpdateMoneyEffectPosition(Vector3 pos) // ワールド座標を引数に
	{
		pos.y += m_moneyEffectOffsetY;
		pos.x += -0.5f;

		Vector3 pos1 = m_cam.WorldToScreenPoint(pos);
		Vector3 pos2 = m_cam2d.ScreenToWorldPoint(pos1);
		pos2.z = 0;

		m_objMoneyEffect.transform.position = pos2;
	}

	/// <summary>
	/// Uses the same projection, shifted 0.5 right and raised by 2, for the progress/timer bar.
	/// </summary>
	private void UpdateCharaBarView(Vector3 pos) // ワールド座標を引数に
	{
		pos.y += 2f;
		pos.x += 0.5f;

		Vector3 pos1 = m_cam.WorldToScreenPoint(pos);
		Vector3 pos2 = m_cam2d.ScreenToWorldPoint(pos1);
		pos2.z = 0;

		m_charaBarView.transform.position = pos2;
	}

	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
	}

	/// <summary>
	/// Returns without effect when bubbles are disabled, or when the resort is not the player's own
	/// and the talk type is not Other. The state and icon are recorded before the prefab is loaded,
	/// so a missing prefab leaves the old bubble hidden but still referenced. The offset is stored
	/// only once a bubble has been created.
	/// </summary>
	public void SetFukidashi(FukidashiIcon icon, float offsetY = 1.8f)
	{
		if (!m_fukidashiEnabled)
		{
			return;
		}

		if (!m_myResort && charaTalkType != CharaTalk.Type.Other)
		{
			return;
		}

		ShowFukidashi(false);
		m_fukidashiState = FukidashiState.ShowFukidashi;
		m_fukidashiIcon = icon;
		GameObject go = (GameObject)Resources.Load("Prefabs/Effect/Fukidashi/" + icon);
		if (go == null)
		{
			return;
		}

		if (m_objfukidashi != null)
		{
			Destroy(m_objfukidashi.gameObject);
		}

		Vector3 pos = new Vector3(-5000f, 100f, -10f);
		Vector3 eulerAngles = go.transform.localEulerAngles;

		m_objfukidashi = ((GameObject)Instantiate(go)).transform;

		m_objfukidashi.transform.parent = m_cam2d.transform.parent;
		m_objfukidashi.transform.localPosition = pos;
		m_objfukidashi.transform.localEulerAngles = eulerAngles;

		Button btn = m_objfukidashi.GetComponent<Button>();
		if (btn != null)
		{
			btn.SetBtnName("CharaFukidashi_" + m_id);
		}
		m_fukidashiOffsetY = offsetY;
	}

	/// <summary>
	/// Writes the name into a UILabel on the bubble's first child, so a bubble must already exist;
	/// without one the call does nothing.
	/// </summary>
	public void SetVisitorName(string visitorName)
	{
		if (m_objfukidashi == null)
		{
			return;
		}

		Transform child = m_objfukidashi.transform.GetChild(0);

		if (child != null)
		{
			UILabel label = child.GetComponent<UILabel>();
			if (label != null)
			{
				label.text = visitorName;
			}
		}
	}

	public void SetVisitorCoin(int uid, int money)
	{
		m_visitorId = uid;
		// The button name carries both the visitor id and the coin amount.
		m_button.SetBtnName("VisitorCoin_" + uid + "_" + money);
	}

	public int VisitorPos
	{
		get
		{
			return m_visitorPos;
		}
	}

	public void SetVisitorPos(int pos)
	{
		m_visitorPos = pos;
	}

	/// <summary>
	/// Only in the player's own resort, and it replaces any existing happy effect. Show2dEffect
	/// destroys it on culling or disable.
	/// </summary>
	public void Set2DEffect()
	{
		if (!m_myResort)
		{
			return;
		}

		GameObject go = (GameObject)Resources.Load("Prefabs/Effect/Resort/Happy");
		if (go == null)
		{
			return;
		}

		if (m_obj2DEffect != null)
		{
			Destroy(m_obj2DEffect.gameObject);
		}

		Vector3 pos = new Vector3(-5000f, 100f, -10f);
		Vector3 eulerAngles = go.transform.localEulerAngles;

		m_obj2DEffect = ((GameObject)Instantiate(go)).transform;

		m_obj2DEffect.transform.parent = m_cam2d.transform.parent;
		m_obj2DEffect.transform.localPosition = pos;
		m_obj2DEffect.transform.localEulerAngles = eulerAngles;
	}

	/// <summary>
	/// The old effect is destroyed before the new prefab loads, so an unknown name leaves no effect
	/// and schedules no bubble. Two seconds after a successful load, if the Resort controller is
	/// still current, a talk bubble matching the last BAD, SAME_BAD or SHARK_BAD status is
	/// attached.
	/// </summary>
	public void SetMoneyEffect(string name, float offsetY = 3.4f)
	{
		if (!m_myResort)
		{
			return;
		}

		if (m_objMoneyEffect != null)
		{
			Destroy(m_objMoneyEffect.gameObject);
		}

		GameObject go = (GameObject)Resources.Load(string.Format("Prefabs/Effect/Resort/{0}", name));
		if (go == null)
		{
			return;
		}

		Vector3 pos = new Vector3(-5000f, 1000f, -10f);
		Vector3 eulerAngles = go.transform.localEulerAngles;

		m_objMoneyEffect = ((GameObject)Instantiate(go)).transform;

		m_objMoneyEffect.transform.parent = m_cam2d.transform.parent;
		m_objMoneyEffect.transform.localPosition = pos;
		m_objMoneyEffect.transform.localEulerAngles = eulerAngles;

		m_moneyEffectOffsetY = offsetY;

		// バッドの吹き出し表示
		Util.SetTimeOut(this, 2f, () =>
		{
			if (Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.Resort)
			{
				ResortCharaStatusItemView.State state = GetLCD().GetLastCharaState();

				// バッドの場合
				if (state == ResortCharaStatusItemView.State.BAD)
				{
					// お客状態：ホテル予約・周遊失敗
					m_resortAIManager.AttachFukidashiTalk(this, CharaTalk.Type.StatusBad);
				}
				else if (state == ResortCharaStatusItemView.State.SAME_BAD)
				{
					// お客状態：ホテル別
					m_resortAIManager.AttachFukidashiTalk(this, CharaTalk.Type.StatusSameBad);
				}
				else if (state == ResortCharaStatusItemView.State.SHARK_BAD)
				{
					// お客状態：船着場
					m_resortAIManager.AttachFukidashiTalk(this, CharaTalk.Type.StatusSharkBad);
				}
			}
		});
	}

	/// <summary>
	/// Only five categories have bubble icons; Skill and any other category show nothing.
	/// </summary>
	public void ShowCategory(Building.Category category)
	{
		switch (category)
		{
			case Building.Category.Casino:
				SetFukidashi(FukidashiIcon.Category_Casino);
				break;
			case Building.Category.Food:
				SetFukidashi(FukidashiIcon.Category_Food);
				break;
			case Building.Category.Hotel:
				SetFukidashi(FukidashiIcon.Category_Hotel);
				break;
			case Building.Category.Leisure:
				SetFukidashi(FukidashiIcon.Category_Leisure);
				break;
			case Building.Category.Shop:
				SetFukidashi(FukidashiIcon.Category_Shop);
				break;
		}
	}

	/// <summary>
	/// Hides the bubble without destroying it; the next SetFukidashi destroys and replaces it.
	/// </summary>
	public void UnsetFukidashi()
	{
		ShowFukidashi(false);
		m_fukidashiState = FukidashiState.None;
	}

	/// <summary>
	/// Only one light exists at a time; a call while one is shown does nothing.
	/// </summary>
	public void ShowSelectingLight()
	{
		if (m_selectingLight != null)
		{
			return;	// some wrong
		}
		GameObject go = (GameObject)Resources.Load("Prefabs/Resort/SelectCharaLight/chara_light");
		if (go == null)
		{
			return;
		}
		m_selectingLight = (GameObject)Instantiate(go);
		m_selectingLight.transform.parent = m_selectLightRoot;
		m_selectingLight.transform.localPosition = Vector3.zero;
		m_selectingLight.transform.localRotation = Quaternion.identity;
	}

	public void HiddenSelectingLight()
	{
		if (m_selectingLight != null)
		{
			Destroy(m_selectingLight);
			m_selectingLight = null;
		}
	}

	/// <summary>
	/// Swaps the light's texture; the call does nothing when no light is shown.
	/// </summary>
	public void SetSelectingLightColor(SelectingLightColor color)
	{
		if (m_selectingLight == null)
		{
			return;
		}

		switch (color)
		{
			case SelectingLightColor.Red:
				m_selectingLight.renderer.material.mainTexture = Resources.Load("Prefabs/Resort/SelectBuildingLight/back_red") as Texture;
				break;
			case SelectingLightColor.Yellow:
				m_selectingLight.renderer.material.mainTexture = Resources.Load("Prefabs/Resort/SelectBuildingLight/back_yellow") as Texture;
				break;
			case SelectingLightColor.Pink:
				m_selectingLight.renderer.material.mainTexture = Resources.Load("Prefabs/Resort/SelectBuildingLight/back_pink") as Texture;
				break;
		}
	}

	public override void MoveStop()
	{
		base.MoveStop();
	}

	public override void MoveStart()
	{
		base.MoveStart();
	}

	/// <summary>
	/// The overlays are parented under the 2D camera's parent, not under this character, so
	/// destroying the character would leave them behind without these explicit destroys.
	/// </summary>
	private void OnDestroy()
	{
		if (m_objfukidashi != null)
		{
			Destroy(m_objfukidashi.gameObject);
		}

		if (m_obj2DEffect != null)
		{
			Destroy(m_obj2DEffect.gameObject);
		}

		if (m_objMoneyEffect != null)
		{
			Destroy(m_objMoneyEffect.gameObject);
		}

		if (m_charaBarView != null)
		{
			Destroy(m_charaBarView.gameObject);
		}

		if (m_coinView != null)
		{
			Destroy(m_coinView.gameObject);
		}
	}

	public void ActivePlaying()
	{
		cullingObjView.cullingEnabled = true;
		gameObject.SetActive(true);
	}

	public void Deactive()
	{
		cullingObjView.cullingEnabled = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Called every Update, so any speed set by StopMotionSpeed lasts only until the next frame
	/// unless Update is not running.
	/// </summary>
	public void UpdateMotionSpeed()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.speed = GameTime.motionTimeScale;
			}
		}
	}

	public void StopMotionSpeed(float speed)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.speed = speed;
			}
		}
	}

	public void Standing()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Standing();
			}
		}
	}

	/// <summary>
	/// Uses the item walk animation whenever an item has set its name; otherwise it uses the plain
	/// walk.
	/// </summary>
	public void Walking()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				if (string.IsNullOrEmpty(m_itemWalkAnimName))
				{
					animator.Walking();
				}
				else
				{
					animator.ItemWalking(m_itemWalkAnimName);
				}
			}
		}
	}

	public void ItemAction()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.ItemAction(m_itemNextAnimName);
			}
		}
	}

	public void Running()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Running();
			}
		}
	}

	/// <summary>
	/// With changeState false, only the animation plays. The default switches to Idling, which
	/// Update leaves untouched, so the character holds until other code changes its state.
	/// </summary>
	public void Idleing1(bool changeState = true)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Idle1();
			}
		}

		// バスの席について使用
		if (changeState)
		{
			state = State.Idling;
		}
	}

	public void Idleing2(bool changeState = true)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Idle2();
			}
		}

		// バスの席について使用
		if (changeState)
		{
			state = State.Idling;
		}
	}

	public void Idleing3(bool changeState = true)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Idle3();
			}
		}

		// バスの席について使用
		if (changeState)
		{
			state = State.Idling;
		}
	}

	public void Idleing4(bool changeState = true)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Idle4();
			}
		}

		// バスの席について使用
		if (changeState)
		{
			state = State.Idling;
		}
	}

	public void BagStand()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.BagStand();
			}
		}
	}

	public void BagStandKyoro()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				// Picks one of four bag-stand actions at random (Range's int upper bound is
				// exclusive).
				int rand = UnityEngine.Random.Range(0, 4);
				switch (rand)
				{
					case 0:
						// きょろきょろ
						animator.BagStandKyoro();
						break;
					case 1:
						// あくしょん１
						animator.BagStandAction1();
						break;
					case 2:
						// あくしょん２
						animator.BagStandAction2();
						break;
					case 3:
						// あくしょん３
						animator.BagStandAction3();
						break;
				}
			}
		}
	}

	public void Odoroku()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Odoroku();
			}
		}
	}

	public bool IsStanding()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				return animator.IsStanding();
			}
		}

		return false;
	}

	public bool IsActionWalkingEnd(string animName)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				return animator.IsActionWalkingEnd(animName);
			}
		}

		return false;
	}

	/// <summary>
	/// The state changes to Tap only when an animator exists. Update's Tap branch then restores the
	/// cached state after the animation.
	/// </summary>
	public void TapAction(bool waitAnim)
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.TapAction(m_itemNextAnimName, waitAnim);
				this.state = State.Tap;
			}
		}
	}

	public bool IsEatWalkEnd()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				return animator.IsEatWalkEnd();
			}
		}

		return false;
	}

	public void Good()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Good();
			}
		}
	}

	public void Great()
	{
		if (m_model != null)
		{
			ResortCharaAnimator animator = m_model.GetAnimator<ResortCharaAnimator>();
			if (animator != null)
			{
				animator.Great();
			}
		}
	}

	/// <summary>
	/// Showing is forced off in another player's resort unless the talk type is Other. Nothing
	/// happens unless a bubble has been set.
	/// </summary>
	private void ShowFukidashi(bool visible)
	{
		if (visible)
		{
			if (!m_myResort && charaTalkType != CharaTalk.Type.Other)
			{
				visible = false;
			}
		}

		switch (m_fukidashiState)
		{
			case FukidashiState.ShowFukidashi:
				if (m_objfukidashi != null)
				{
					m_objfukidashi.gameObject.SetActive(visible);
				}
				break;
		}
	}

	/// <summary>
	/// Unlike the bubble and bar, hiding destroys the effect and showing never recreates it, so
	/// culling ends the effect for good.
	/// </summary>
	private void Show2dEffect(bool visible)
	{
		if (visible)
		{
			if (!m_myResort)
			{
				visible = false;
			}
		}

		if (m_obj2DEffect != null)
		{
			if (!visible)
			{
				Destroy(m_obj2DEffect.gameObject);
				m_obj2DEffect = null;
			}
		}
	}

	private void ShowMoneyEffect(bool visible)
	{
		if (visible)
		{
			if (!m_myResort)
			{
				visible = false;
			}
		}

		if (m_objMoneyEffect != null)
		{
			if (!visible)
			{
				Destroy(m_objMoneyEffect.gameObject);
				m_objMoneyEffect = null;
			}
		}
	}

	/// <summary>
	/// The bar is only toggled and keeps its state; it is forced hidden outside the player's own
	/// resort.
	/// </summary>
	private void ShowCharaBar(bool visible)
	{
		if (visible)
		{
			if (!m_myResort)
			{
				visible = false;
			}
		}

		if (m_charaBarView != null)
		{
			m_charaBarView.SetActive(visible);
		}
	}

	private void ShowCoinView(bool visible)
	{
		if (visible)
		{
			if (!m_myResort)
			{
				visible = false;
			}
		}

		if (m_coinView != null)
		{
			m_coinView.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Deactivation stops coroutines, so re-enabling restores overlays and resumes the bus-stop
	/// wait. A pending great/good wait is finished directly, with the same steps as greatGoodWait.
	/// Moving states with no remaining distance restart pathing.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		ShowFukidashi(true);
		ShowCharaBar(true);
		ShowCoinView(true);

		if (m_busstopWaitEnumrator != null)
		{
			StartCoroutine(m_busstopWaitEnumrator);
		}

		if (m_greatGoodWaitEnumrator != null)
		{
			if (m_navMeshAgent.remainingDistance <= 0)
			{
				this.state = State.PathStarting;
				this.m_changePath = false;
			}
			else
			{
				Play();
				Walking();
				this.state = State.Walking;
			}

			if (m_startUserBuildingView != null)
			{
				m_startUserBuildingView.SetMoneyCharaWait(false);
				m_startUserBuildingView = null;
			}

			m_stop3Mode = STOP3_MODE.INIT;
			m_greatGoodWaitEnumrator = null;
		}
		// アイテム持ち中で SharkBad の待ちの場合はナビゲーションの制御が変
		else if (m_state == State.Idling2 ||
				 (m_state == State.Stop3 && m_stop3Mode == STOP3_MODE.ITEM && GetLCD().IsSharkBad()) ||
		         m_state == State.Tap ||
		         m_state == State.Walking)
		{
			// Pathing restarts only for these states with no distance remaining, and GetLCD() is
			// read only for the Stop3 ITEM case.
			if (m_navMeshAgent != null && m_navMeshAgent.remainingDistance <= 0)
			{
				this.state = State.PathStarting;
				this.m_changePath = false;
			}
		}
		
		m_bEndCoroutine = false;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		ShowFukidashi(false);
		Show2dEffect(false);
		ShowMoneyEffect(false);
		ShowCharaBar(false);
		ShowCoinView(false);
	}

	/// <summary>
	/// InitAsync registers this as the culling delegate. Being culled hides the bubble, bar and
	/// coin view and destroys the 2D and money effects.
	/// </summary>
	public void Culling(bool culling)
	{
		ShowFukidashi(!culling);
		Show2dEffect(!culling);
		ShowMoneyEffect(!culling);
		ShowCharaBar(!culling);
		ShowCoinView(!culling);
	}

	public override void ReadyFinish()
	{
		base.ReadyFinish();
		ShowFukidashi(true);
	}

	private void OnBecameVisible()
	{
		ShowFukidashi(true);
	}

	private void OnBecameInvisible()
	{
		ShowFukidashi(false);
	}

	/// <summary>
	/// Only applies inside the crossing's z range, between the bottom and top markers. A car
	/// stopped at this position is put into its character wait. Otherwise a walking, tappable
	/// character halts, plays its item action or a random idle, and becomes Idling2 until the
	/// animation ends.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (m_moveType == MOVE_TYPE.NO_MOVE ||
		    m_moveType == MOVE_TYPE.NO_MOVE_ANIM)
		{
			return;
		}

		CarHitView carHit = other.gameObject.GetComponent<CarHitView>();
		if (carHit != null)
		{
			if (transform.position.z >= m_resortManager.resortBgView.m_crossingOutBottom.position.z)
			{
				if (transform.position.z <= m_resortManager.resortBgView.m_crossingOutTop.position.z)
				{
					// 車が前方 or 後方にいる
					if (carHit.view.IsCarStop(transform.position))
					{
						// Car の戻処理
						carHit.view.StartCharaWait();
					}
					else
					{
						// Chara の戻処理
						// コントローラーのタップを無効にしている
						if (this.state == State.Walking &&
						    !m_bTapDisable)
						{
							MoveStop();

							if (m_itemWalkAnimName != null)
							{
								ItemAction();
							}
							else
							{
							    int rand = UnityEngine.Random.Range(0, 3);
							    switch (rand)
							    {
							    	case 0:
							    		// アイドル１
							    		Idleing1(false);
							    		break;
							    	case 1:
							    		// アイドル２
							    		Idleing2(false);
							    		break;
							    	case 2:
							    		// アイドル４
							    		Idleing4(false);
							    		break;
							    }
							}

							this.state = State.Idling2;
						}
					}
				}
			}
		}
		else
		{
			ResortCharaView resortChara = other.gameObject.GetComponent<ResortCharaView>();
			if (resortChara != null)
			{
				// Two characters walking at the same pace with yaws within 2 degrees make the
				// other one stop and play its tap animation. The difference uses raw angles, so
				// 359 and 1 give 358 and do not match.
				if (this.state == State.Walking && resortChara.state == State.Walking && running == resortChara.running)
				{
					if (Mathf.Abs(transform.localEulerAngles.y - resortChara.transform.localEulerAngles.y) < 2.0f)
					{
						resortChara.MoveStop();
						resortChara.TapAction(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs on every physics step while overlapping. Unlike enter, it never starts the car's wait,
	/// and it leaves the character walking when the car is in Wait3 or stopped at this position.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if (m_moveType == MOVE_TYPE.NO_MOVE ||
		    m_moveType == MOVE_TYPE.NO_MOVE_ANIM)
		{
			return;
		}

		CarHitView carHit = other.gameObject.GetComponent<CarHitView>();
		if (carHit != null)
		{
			if (transform.position.z >= m_resortManager.resortBgView.m_crossingOutBottom.position.z)
			{
				if (transform.position.z <= m_resortManager.resortBgView.m_crossingOutTop.position.z)
				{
					// Wait3 対応
					if (carHit.view.state != PathAgentView.State.Wait3 &&
					    !carHit.view.IsCarStop(transform.position))
					{
						// コントローラーのタップを無効にしている
						if (this.state == State.Walking &&
						    !m_bTapDisable)
						{
							MoveStop();

							if (m_itemWalkAnimName != null)
							{
								ItemAction();
							}
							else
							{
							    int rand = UnityEngine.Random.Range(0, 3);
							    switch (rand)
							    {
							    	case 0:
							    		// アイドル１
							    		Idleing1(false);
							    		break;
							    	case 1:
							    		// アイドル２
							    		Idleing2(false);
							    		break;
							    	case 2:
							    		// アイドル４
							    		Idleing4(false);
							    		break;
							    }
							}

							this.state = State.Idling2;
						}
					}
				}
			}
		}
		else
		{
			ResortCharaView resortChara = other.gameObject.GetComponent<ResortCharaView>();
			if (resortChara != null)
			{
				if (this.state == State.Walking && resortChara.state == State.Walking && running == resortChara.running)
				{
					if (Mathf.Abs(transform.localEulerAngles.y - resortChara.transform.localEulerAngles.y) < 2.0f)
					{
						resortChara.MoveStop();
						resortChara.TapAction(true);
					}
				}
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		CarHitView carHit = other.gameObject.GetComponent<CarHitView>();
		if (carHit != null)
		{
			// A car left in Wait3 is released when the character leaves its trigger.
			if (carHit.view.state == PathAgentView.State.Wait3)
			{
				carHit.view.EndCharaWait();
			}
		}
	}

	/// <summary>
	/// Only changes anything for a different slot on a bus-stop route. The character re-paths to
	/// the new slot and re-arms the first-arrival setup.
	/// </summary>
	public void MoveBusstop(int no)
	{
		if (m_busstopCountNo != no)
		{
			if (m_towardBusstopModelPosId != -1)
			{
				m_busstopCountNo = no;

				ResortBgView.BusstopInfo busstopInfo;

				if (m_resortManager.resortBgView.busstopInfoMap.TryGetValue(m_towardBusstopModelPosId, out busstopInfo))
				{
					m_endPos = busstopInfo.GetPos(no);
					ChangePath(m_endPos);
					m_bEndFirst = true;
				}
			}
		}
	}

	/// <summary>
	/// Called by the base class at path end. Bus-stop arrival uses a 0.1 tolerance and turns the
	/// character 180 degrees only when its yaw is 180 or less. Ferry arrival also uses 0.1 here,
	/// compared with 1 in Update.
	/// </summary>
	public override void OnEnd()
	{
		if (m_towardBusstopModelPosId != -1)
		{
			ResortBgView.BusstopInfo busstopInfo;

			if (m_resortManager.resortBgView.busstopInfoMap.TryGetValue(m_towardBusstopModelPosId, out busstopInfo))
			{
				float diff = 0.1f;
				if (m_navMeshAgent.remainingDistance <= diff)
				{
					if (m_busstopCountNo < 0)
					{
						m_busstopCountNo = busstopInfo.Entry(this);
					}

					Stop();

					if (transform.eulerAngles.y <= 180f)
					{
						transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 180f, transform.eulerAngles.z);
					}

					this.state = State.End;
				}
			}
		}
		else
		{
			if (IsReturnFerry())
			{
				// 船着場
				float diff = 0.1f;
				if (m_navMeshAgent.remainingDistance <= diff)
				{
					m_resortManager.ferryManager.EntryFerryPortChara(this);
					Stop();
					m_bEndFirst = true;
					this.state = State.End;
				}
			}
		}
	}

	public override void OnForceRemove()
	{
		m_removeLcd = true;
	}

	/// <summary>
	/// Only proceeds for a matching phase, life-cycle state WAIT, a state other than End and a
	/// known bus stop. The character is teleported two slots back and walks to slot no; for
	/// example, no = 1 places it at GetPos(3) and paths to GetPos(1).
	/// </summary>
	public bool MoveEndChara(ResortCharaLifeCycleData.PHASE phase, int no)
	{
		ResortCharaLifeCycleData lcd = GetLCD();
		if (lcd.GetPhase() != phase)
		{
			return false;
		}
		if (lcd.GetState() != ResortCharaLifeCycleData.STATE.WAIT)
		{
			return false;
		}
		if (this.state == State.End)
		{
			return false;
		}

		ResortBgView.BusstopInfo busstopInfo;

		if (m_towardBusstopModelPosId != -1 &&
			m_resortManager.resortBgView.busstopInfoMap.TryGetValue(m_towardBusstopModelPosId, out busstopInfo))
		{
			m_endPos = busstopInfo.GetPos(no);
			ChangePath(m_endPos);

			transform.position = busstopInfo.GetPos(no + 2);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Runs once per character, since nothing in this class resets m_barViewInit. The bar is
	/// created only for MOVE characters in the player's own resort. It snaps to the previous trip
	/// rate and shows the icon for the previous count, clamped to TRIP_BUILDING_MAX.
	/// </summary>
	public void InitCharaBarView()
	{
		if (!m_barViewInit)
		{
			if (m_myResort)
			{
				if (m_moveType == MOVE_TYPE.MOVE)
				{
					CharaBarView.SetActive(true);
				}
			}

			if (GetLCD() != null)
			{
				float rate = GetLCD().GetOldTripBuildingRate();
				m_barRate = m_newBarRate = rate;
				// チケット
				if (m_barView != null)
				{
					m_barView.gameObject.SetActive(true);
					m_barView.SetRate(rate);
				}

				// 時間
				if (m_barViewTime != null)
				{
					m_barViewTime.gameObject.SetActive(true);
				}

				// アイコン
				int count = GetLCD().GetOldTripBuildingCount();
				count = Mathf.Min(count, ResortCharaLifeCycleData.TRIP_BUILDING_MAX);
				for (int i = 0; i < 4; ++i)
				{
					if (m_icon[i] != null)
					{
						m_icon[i].SetActive(i == count);
					}
				}

				// 時間
				if (m_iconTime != null)
				{
					m_iconTime.SetActive(false);
				}
			}

			m_barViewInit = true;
		}
	}

	/// <summary>
	/// Sets only the target rate; Update animates the ticket bar toward it. The icon switches at
	/// once to the current clamped trip count.
	/// </summary>
	public void SetNewCharaBarView()
	{
		if (GetLCD() != null)
		{
			float rate = GetLCD().GetTripBuildingRate();
			m_newBarRate = rate;
			// アイコン
			int count = GetLCD().GetTripBuildingCount();
			count = Mathf.Min(count, ResortCharaLifeCycleData.TRIP_BUILDING_MAX);
			for (int i = 0; i < 4; ++i)
			{
				if (m_icon[i] != null)
				{
					m_icon[i].SetActive(i == count);
				}
			}

			// 時間
			if (m_iconTime != null)
			{
				m_iconTime.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Switches the bar to timer mode, with the ticket bar and count icons hidden and the time bar
	/// full. It does nothing while a countdown is running (m_totoalTime above 0).
	/// </summary>
	public void SetCharaBarViewTime(float time)
	{
		if (m_totoalTime <= 0f)
		{
			// タイムゲージ
			if (m_barView != null)
			{
				m_barView.gameObject.SetActive(false);
			}

			if (m_barViewTime != null)
			{
				m_barViewTime.gameObject.SetActive(true);
				m_barViewTime.SetRate(1f);
			}

			// アイコン
			for (int i = 0; i < 4; ++i)
			{
				if (m_icon[i] != null)
				{
					m_icon[i].SetActive(false);
				}
			}

			// 時間
			if (m_iconTime != null)
			{
				m_iconTime.SetActive(true);
			}

			m_timer = m_totoalTime = time;
		}
	}

	/// <summary>
	/// While a countdown runs and no bonus is pending, a tap queues a quarter of the total wait to
	/// be added to the timer. Otherwise a ferry-bound character that is not in Stop3 or Tap stops
	/// and plays its tap animation, and in every other case the character starts running.
	/// </summary>
	public void TapActionMove()
	{
		// タップできる
		if (m_timer > 0f && m_addTime <= 0f)
		{
			// 時間を減らす
			m_addTime = m_addTotalTime = m_totoalTime / 4f;
		}
		// 船着場に戻る場合のみ
		else if (GetLCD().GetPhase() == ResortCharaLifeCycleData.PHASE.RETURN_FERRY &&
		         m_state != State.Stop3 &&
		         m_state != State.Tap)
		{
			MoveStop();

			// アイドリング状態になる
			TapAction(false);
		}
		else
		{
			Run();
		}
	}

	public void SetCharaItem()
	{
		Singleton<CharaItemManager>.I.CreateCharaItem(m_model, m_charaModelId, false, null);
	}
}
