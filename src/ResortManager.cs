/*
 * Runs the resort scene: it holds the cameras, the background view and the AI, car and ferry
 * managers, and keeps building and decoration views in dictionaries keyed both by record id and by
 * slot position. Awake hides the 2D and 3D roots and calls Init, which loads the background view.
 * OnLoaded then wires that view into the managers, spawns hidden fish and diver groups, and
 * deactivates the background until OnLoadedFinish turns it back on. The methods that add, move and
 * remove buildings keep both maps in step and then refresh the turf and the car blocking that read
 * them. On pause or quit it schedules local notifications for the longest pending timers, and on
 * resume it cancels them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// リゾート管理クラス
/// 3Dも2Dも使えるクラス
/// </summary>
public class ResortManager : MonoBehaviour
{
	/// <summary>
	/// Most fish in one group.
	/// </summary>
	private const int FISH_MAX = 4;

	/// <summary>
	/// Init assigns this and m_cam3dRay again from its arguments; Awake passes these same fields,
	/// so the inspector values stay unless Init is called with other cameras.
	/// </summary>
	[SerializeField]
	private Camera m_cam3d;
	public Camera cam3d { get { return m_cam3d; } }

	/// <summary>
	/// The ray camera does the screen-to-world picking in GetPosFromScreenPoint, gives the viewport
	/// positions used to order buildings in InitUserBuildings, and becomes the AI manager's world
	/// camera.
	/// </summary>
	[SerializeField]
	private Camera m_cam3dRay;
	public Camera cam3dRay { get { return m_cam3dRay; } }

	[SerializeField]
	private Camera m_cam2d;
	public Camera cam2d { get { return m_cam2d; } }

	[SerializeField]
	private Camera m_cam2dUI;
	public Camera cam2dUI { get { return m_cam2dUI; } }

	[SerializeField]
	private Camera m_cam3dUI;
	public Camera cam3dUI { get { return m_cam3dUI; } }

	/// <summary>
	/// Both roots are switched off in Awake and on again in OnLoaded, so nothing under them shows
	/// while loading.
	/// </summary>
	[SerializeField]
	private Transform m_trans2d;
	public Transform trans2d { get { return m_trans2d; } }

	[SerializeField]
	private Transform m_trans3d;
	public Transform trans3d { get { return m_trans3d; } }

	[SerializeField]
	private GameObject m_leftTopRoot;
	public GameObject leftTopRoot { get { return m_leftTopRoot; } }

	[SerializeField]
	private Transform m_mapRoot;
	public Transform mapRoot { get { return m_mapRoot; } }

	[SerializeField]
	private AnimatorHelper m_mapAnimator;

	[SerializeField]
	private GameObject m_mapButtonHiding;

	[SerializeField]
	private GameObject m_mapButtonShowing;

	/// <summary>
	/// ShowMap and CloseMap mirror each other: each swaps which of the two map buttons is active
	/// and fires the matching animator trigger.
	/// </summary>
	public void ShowMap()
	{
		m_mapButtonHiding.SetActive(false);
		m_mapButtonShowing.SetActive(true);
		m_mapAnimator.SetTrigger("Show");
	}

	public void CloseMap()
	{
		m_mapButtonHiding.SetActive(true);
		m_mapButtonShowing.SetActive(false);
		m_mapAnimator.SetTrigger("Close");
	}

	[SerializeField]
	protected Transform m_bg3dRoot; // 背景3D

	/// <summary>
	/// Shared parent for the dolphins, fish, divers and the Takarabako view created at runtime.
	/// </summary>
	[SerializeField]
	private Transform m_transOthers;

	[SerializeField]
	private Transform m_skyRoot;

	/// <summary>
	/// OnLoaded passes this by ref to Util.GetResourceObject with the sky prefab path and then
	/// gives its gameObject to the field camera as the cloud, so playFlare reads it through this
	/// field.
	/// </summary>
	[SerializeField]
	private SkyView m_skyView;
	public SkyView skyView { get { return m_skyView; } }
	public bool playFlare { get { return m_skyView.playFlare; } }

	[SerializeField]
	private ResortFieldCamera m_fieldCamera;
	public ResortFieldCamera fieldCamera { get { return m_fieldCamera; } }
	/// <summary>
	/// Stored by SetGameInformationViewCallback; each building view created afterwards receives the
	/// value held at that moment, and views created earlier keep what they had.
	/// </summary>
	private GameInformationView.GameInformationViewCallback m_gameInformationViewCallback;

	[SerializeField]
	private GameObject m_prefabUserBuilding;
	/// <summary>
	/// Loaded on first access when the serialized reference is empty, then served from the field;
	/// OnDestroy clears it.
	/// </summary>
	public GameObject prefabUserBuilding
	{
		get
		{
			if (m_prefabUserBuilding != null)
				return m_prefabUserBuilding;
			// まだ読み込んでいなかったら読み込む
			Util.GetResource(ref m_prefabUserBuilding, "prefabs/View/Resort/UserBuilding");
			return m_prefabUserBuilding;
		}
	}

	/// <summary>
	/// The prefab must carry a UserBuildingView component, since the result of GetComponent is used
	/// at once to attach the information callback.
	/// </summary>
	public UserBuildingView InstatntiateUserBuildingView()
	{
		UserBuildingView instance = ((GameObject)Instantiate(prefabUserBuilding)).GetComponent<UserBuildingView>();
		instance.SetGameInformationViewCallback(m_gameInformationViewCallback);
		return instance;
	}

	[SerializeField]
	private GameObject m_prefabUserDecoration;
	public GameObject prefabUserDecoration
	{
		get
		{
			if (m_prefabUserDecoration != null)
				return m_prefabUserDecoration;
			// まだ読み込んでいなかったら読み込む
			Util.GetResource(ref m_prefabUserDecoration, "prefabs/View/Resort/UserDecoration");
			return m_prefabUserDecoration;
		}
	}

	public UserDecorationView InstatntiateUserDecorationView()
	{
		return ((GameObject)Instantiate(prefabUserDecoration)).GetComponent<UserDecorationView>();
	}

	/// <summary>
	/// Looks up the anchor transform for a building slot in the background view; a null result
	/// makes AddUserBuildingViewWithInstantiatedView give up without registering the view.
	/// </summary>
	public Transform GetBuildingTransform(int pos)
	{
		Transform pointTransform;
		if (m_resortBgView.buildingPositions.TryGetValue(pos, out pointTransform)) {
			return pointTransform;
		}
		return null;
	}

	/// <summary>
	/// Same lookup as GetBuildingTransform, but in the decoration slot table.
	/// </summary>
	public Transform GetDecorationBuildingTransform(int pos)
	{
		Transform pointTransform;
		if (m_resortBgView.decorationBuildingPositions.TryGetValue(pos, out pointTransform)) {
			return pointTransform;
		}
		return null;
	}

	/// <summary>
	/// マンションの場所取得
	/// </summary>
	public Dictionary<int, Transform> middleBuildingPositions { get { return m_resortBgView.middleBuildingPositions; } }

	/// <summary>
	/// カジノの場所取得
	/// </summary>
	public Dictionary<int, Transform> leargeBuildingPositions { get { return m_resortBgView.leargeBuildingPositions; } }

	/// <summary>
	/// 装飾ビルの場所取得
	/// </summary>
	public Dictionary<int, Transform> landDecoBuildingPositions {
		get {
			return m_resortBgView.landDecorationBuildingPositions;
		}
	}

	/// <summary>
	/// 装飾ビルの場所取得
	/// </summary>
	public Dictionary<int, Transform> beachDecoBuildingPositions {
		get {
			return m_resortBgView.beachDecorationBuildingPositions;
		}
	}

	/// <summary>
	/// 装飾ビルの場所取得
	/// </summary>
	public Dictionary<int, Transform> seaDecoBuildingPositions {
		get {
			return m_resortBgView.seaDecorationBuildingPositions;
		}
	}

	/// <summary>
	/// 装飾ビルの場所取得
	/// </summary>
	public Dictionary<int, Transform> seaMoveDecoBuildingPositions {
		get {
			return m_resortBgView.seaMoveDecorationBuildingPositions;
		}
	}

	/// <summary>
	/// 装飾ビルの場所取得
	/// </summary>
	public Dictionary<int, Transform> seaDeepDecoBuildingPositions {
		get {
			return m_resortBgView.seaDeepDecorationBuildingPositions;
		}
	}

	/// <summary>
	/// 装飾ビルの場所取得
	/// </summary>
	public Dictionary<int, Transform> skyDecoBuildingPositions {
		get {
			return m_resortBgView.skyDecorationBuildingPositions;
		}
	}

	/// <summary>
	/// マンションかカジノのどちらかに指定したポジションがあるかどうか
	/// </summary>
	/// <returns><c>true</c>, if large building pos was containsed, <c>false</c> otherwise.</returns>
	public bool ContainsLeargeBuildingId(int middleBuildingPos)
	{
		// Only the middle-building position map of the server data is checked; a key found there
		// means the position belongs to a multi-slot building group.
		return Singleton<ServerDataManager>.I.middleBuildingPosMap.ContainsKey(middleBuildingPos);
	}

	/// <summary>
	/// 港の更新処理
	/// </summary>
	public void RefreshFerryport(bool load = true, List<UserPlaneFerry> userPlaneFerries = null)
	{
		// With no list given, the server's current plane and ferry list is used.
		if (userPlaneFerries == null) {
			userPlaneFerries = Singleton<ServerDataManager>.I.userPlaneFerries;
		}

		// The ferry id doubles as the port level: the highest ferry-category id not above Paradis
		// wins, starting from 1. For example, ferries with ids 2 and 3 (both within the cap) give
		// level 3, and an empty list keeps level 1.
		int ferryLevel = 1;
		foreach (var info in userPlaneFerries) {
			var planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(info.planeFerryId);
			if (planeFerry != null && planeFerry.category == PlaneFerry.Category.Ferry && info.planeFerryId <= (int)(ResortBgView.FerryPortViewId.Paradis)) {
				ferryLevel = Mathf.Max(ferryLevel, info.planeFerryId);
			}
		}
		m_resortBgView.SetFerryPortLevel(ferryLevel, load);
		m_resortBgView.RefreshFerryPortInteractable();

	}

	public void RefreshAirport(bool load = true, List<UserPlaneFerry> userPlaneFerries = null)
	{
		if (userPlaneFerries == null) {
			userPlaneFerries = Singleton<ServerDataManager>.I.userPlaneFerries;
		}
		// Same scheme as the ferry port, but for airplanes, starting at Curtis and capped at
		// Cessna.
		int portLevel = (int)(ResortBgView.AirPortViewId.Curtis);
		foreach (var info in userPlaneFerries) {
			var planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(info.planeFerryId);
			if (planeFerry != null && planeFerry.category == PlaneFerry.Category.AirPlane && info.planeFerryId <= (int)(ResortBgView.AirPortViewId.Cessna)) {
				portLevel = Mathf.Max(portLevel, info.planeFerryId);
			}
		}
		m_resortBgView.SetAirPortLevel(portLevel, load);
		m_resortBgView.RefreshAirPortInteractable();
	}


	/// <summary>
	/// Adds a ferry only when its definition still exists and is a ferry, no ferry with this record
	/// id is already running, and it is not a casino-reward ferry still at level 0.
	/// </summary>
	public void AddFerry(UserPlaneFerry userPlaneFerry, ResortController ctrl)
	{
		var pf = Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
		if (pf == null || pf.category != PlaneFerry.Category.Ferry) { // 物理削除の可能性
			return;
		}
		if (m_ferryManager.ExistFerry(userPlaneFerry.id)) { // すでに船があった
			return;
		}

		// フェリー追加
		if (pf.saleType == SaleType.CasinoReward &&  userPlaneFerry.level == 0) return;
		m_ferryManager.AddFerry(userPlaneFerry, userPlaneFerry.modelId, ctrl);
	}

	public void RefreshAirplane(List<UserPlaneFerry> userPlaneFerrys)
	{
		foreach (var planeFerry in userPlaneFerrys) {
			PlaneFerry pf = Singleton<ServerDataManager>.I.GetPlaneFerry(planeFerry.planeFerryId);
			if (pf != null && pf.category == PlaneFerry.Category.AirPlane && planeFerry.level > 0) {
				break;
			}
		}

	}

	/// <summary>
	/// Prefab cloned by dolphinJump; each clone is destroyed five seconds after it jumps.
	/// </summary>
	[SerializeField]
	private DolphinView m_prefabDolphin;
	[SerializeField]
	private Vector3 m_occurFishPosMin;
	[SerializeField]
	private Vector3 m_occurFishPosMax;
	[SerializeField]
	private Vector3 m_occurDiverPosMin;
	[SerializeField]
	private Vector3 m_occurDiverPosMax;
	[SerializeField]
	private Vector3 m_occurTakarabakoPosMin;
	[SerializeField]
	private Vector3 m_occurTakarabakoPosMax;
	[SerializeField]
	private float m_fishScale = 8.0f;
	[SerializeField]
	private float m_diverScale = 8.0f;
	[SerializeField]
	private float m_dolphinIntervalMin = 2.0f;
	[SerializeField]
	private float m_dolphinIntervalMax = 5.0f;
	[SerializeField]
	private Vector3 m_dolphinPosMin = new Vector3(-10f, -1.5f, -15f);
	[SerializeField]
	private Vector3 m_dolphinPosMax = new Vector3(10f, -1f, -25f);
	[SerializeField]
	private Vector3 m_dolphinPosMin2 = new Vector3(-10f, -1.5f, -15f);
	[SerializeField]
	private Vector3 m_dolphinPosMax2 = new Vector3(10f, -1f, -25f);

	[SerializeField]
	private bool m_dolphinJump = false;
	[SerializeField]
	private float m_nextDolphinTime = 0.0f;
	[SerializeField]
	private float m_nextDolphinTime2 = 0.0f;
	/// <summary>
	/// isDolphinJump requires a building with this id at exactly this level, not at this level or
	/// above.
	/// </summary>
	private int m_dolphinDispBuildingId = 103;  // バカンス小屋のIDを入れる
	private int m_dolphinDispBuildingLevel = 5; // 表示するバカンス小屋のレベルを入れる
	/// <summary>
	/// One group of fish placed together; RefreshFishes shows or hides fish per group by their
	/// order in the list.
	/// </summary>
	public class Submarine
	{
		public List<FishView> fishViews = new List<FishView>();
	}
	public List<Submarine> m_submarines = new List<Submarine>();
	/// <summary>
	/// The range sets both the x spacing between fish groups in CreateFishes and the movement range
	/// handed to each fish.
	/// </summary>
	private float m_moveFishSpeed = 0.75f;    // 動く速さ
	private float m_moveFishRange = 10.0f;   // 動く範囲

	private List<DiverCharaView> m_diverList = new List<DiverCharaView>();
	private List<JetSkiCharaView> m_jetSkiList = new List<JetSkiCharaView>();
	[SerializeField]
	private float m_moveDiverSpeed = 1.0f;    // 動く速さ
	private float m_moveDiverRange = 60.0f;   // 動く範囲

	[SerializeField]
	private float m_moveTakarabakoRange = 60.0f;   // 動く範囲
	[SerializeField]
	private float m_takarabakoScale = 1.2f;    // サイズ

	/// <summary>
	/// RefreshDivers shows the divers once a building with this id reaches this level or higher.
	/// </summary>
	[SerializeField]
	private int m_diverDispBuildingId = 504;  // ダイビングポイントのIDを入れる
	[SerializeField]
	private int m_diverDispBuildingLevel = 5; // 表示するダイビングポイントのレベルを入れる
	private TakarabakoView m_takarabakoView;


	/// <summary>
	/// The 2D and 3D roots and the field camera stay off until OnLoaded has set up the background
	/// and managers; Init is run last here, so the background view already exists when OnLoaded
	/// uses it.
	/// </summary>
	void Awake()
	{
		Singleton<PostEffectManager>.I.Refresh("Resort");
		Singleton<MaterialManager>.I.SetCharaMaterialToon(false);
		m_trans2d.gameObject.SetActive(false);
		m_trans3d.gameObject.SetActive(false);
		m_fieldCamera.gameObject.SetActive(false);
		Singleton<CullingObjectManager>.I.Init(cam3d, 120);
		Init(m_bg3dRoot, m_cam3d, m_cam3dRay);
	}

	/// <summary>
	/// The order of steps matters: the background view must be initialised before the AI manager
	/// reads its appearance points and before the car manager and port refreshes use it.
	/// </summary>
	public void OnLoaded(object param, ResortBgView.Config config, List<UserPlaneFerry> userPlaneFerries, List<Partition> partitions, System.Action bgOnTapAction)
	{
		m_resortBgView.Init(m_cam3d, m_cam3dRay, m_cam2d, config, m_aiManager, userPlaneFerries, partitions, bgOnTapAction);
		Util.GetResourceObject(ref m_skyView, "prefabs/Resort/Sky", m_skyRoot, Vector3.zero);
		m_fieldCamera.cloud = m_skyView.gameObject;

		m_fieldCamera.gameObject.SetActive(true);
		m_trans2d.gameObject.SetActive(true);
		m_trans3d.gameObject.SetActive(true);
		m_aiManager.worldCamera = m_cam3dRay;
		m_aiManager.cam2d = m_cam2d;
		// Every character appearance point list comes from the background view initialised at the
		// top of this method.
		m_aiManager.Init(m_resortBgView.bikiniCharaAppearancePoints, m_resortBgView.visitorCharaAppearancePoints, m_resortBgView.rivalCharaAppearancePoints, m_resortBgView.otherCharaAppearancePoints, this);
		m_carManager.Init(m_resortBgView, m_aiManager, this);
		m_resortBgView.Refresh(false, false);
		RefreshFerryport(true, userPlaneFerries);
		RefreshAirport(true, userPlaneFerries);
		RefreshTurfActive();
		// Fish and divers are created hidden; RefreshFishes and RefreshDivers decide later which
		// ones show.
		CreateFishes();
		CreateDivers();
		Singleton<ModelResourceManager>.I.LoadAll();

		m_resortBgView.gameObject.SetActive(false);// ここで一度、非アクティブにしておかないと、初回の表示バグる
	}

	public void OnLoadedFinish()
	{
		m_resortBgView.gameObject.SetActive(true);
	}

	/// <summary>
	/// Spawns three dolphins around one random point inside the given box, each jittered up to 1.5
	/// in x and z, all facing 0 or 180 degrees, and returns the time of the next jump, 2 to 5
	/// seconds ahead by default.
	/// </summary>
	float dolphinJump(Vector3 posMin, Vector3 posMax)
	{
		var doplhinPos = new Vector3(UnityEngine.Random.Range(posMin.x, posMax.x), UnityEngine.Random.Range(posMin.y, posMax.y), UnityEngine.Random.Range(posMin.z, posMax.z));
		// The integer Random.Range excludes its upper bound, so this gives 0 or 1, times 180
		// degrees.
		var rotY = Vector3.up * (float)UnityEngine.Random.Range(0, 2) * 180;
		DolphinView instance = null;
		for (int i = 0; i < 3; i++) {
			instance = (DolphinView)Instantiate(m_prefabDolphin);
			instance.transform.parent = m_transOthers;
			instance.transform.localPosition = doplhinPos + new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), 0f, UnityEngine.Random.Range(-1.5f, 1.5f));
			instance.transform.localEulerAngles = rotY;
			instance.Jump(UnityEngine.Random.Range(0f, 1f));
			Destroy(instance.gameObject, 5f);
		}

		return Time.time + UnityEngine.Random.Range(m_dolphinIntervalMin, m_dolphinIntervalMax);
	}

	/// <summary>
	/// first selects which of the two partition ids, 201 or 202, the qualifying building must stand
	/// in; any one match is enough.
	/// </summary>
	private bool isDolphinJump(bool first)
	{
		foreach (KeyValuePair<int, UserBuildingView> pair in m_userBuildingViewIdMap) {
			UserBuilding userBuilding = pair.Value.userBuilding;
			if (userBuilding.buildingId == m_dolphinDispBuildingId  && userBuilding.level == m_dolphinDispBuildingLevel) {
				if (first && Singleton<CasinoApp>.I.GetPartitionId(userBuilding.pos) == 201) return true;
				if (!first && Singleton<CasinoApp>.I.GetPartitionId(userBuilding.pos) == 202) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the main sound object at the 3D camera's position so audio follows the view, then runs
	/// culling and the background update; Unity does not call this itself, so the owner must call
	/// it each frame.
	/// </summary>
	public void OnUpdate()
	{
		Singleton<SoundManager>.I.objMainSoundHelper.transform.position = m_cam3d.transform.position;
		Singleton<CullingObjectManager>.I.Culling();
		resortBgView.OnUpdate();
	}

	/// <summary>
	/// Counts open buildings that may stand on the beach, adds every decoration, and caps the total
	/// at the player count divided by three, clamped to 1..8. For example, 5 beach buildings and 2
	/// decorations give 7; with 12 people the cap is 4, so 4 is the target, and an AI manager
	/// holding 1 beach character gets 3 more.
	/// </summary>
	public void RefreshBeachChara()
	{
		int targetCharaCount = 0;
		foreach (UserBuildingView userBuildingView in m_userBuildingViewIdMap.Values)
		{
			if (
				userBuildingView.userBuilding.state == UserBuilding.State.Open  // 建設されてないと除外
				&& userBuildingView.building.posTypes.Contains(Building.PosType.Beach)
				)
			{
				targetCharaCount++;
			}
		}
		// 装飾
		targetCharaCount += m_userDecorationViewIdMap.Count;

		// プレイヤー数/3のキャラが、ビーチにいる
		int peopleTargetCharaCount = Singleton<ServerDataManager>.I.GetPeopleNum() / 3;
		peopleTargetCharaCount = Mathf.Clamp(peopleTargetCharaCount, 1, 8);

		// ビーチに対する人数を比較
		targetCharaCount = Mathf.Min(targetCharaCount, peopleTargetCharaCount);
		// Characters are only ever added here; when the target is below the current count the loop
		// does nothing and none are removed.
		for (int i = m_aiManager.beachCharaCount; i < targetCharaCount; ++i)
		{
			m_aiManager.AddBeachChara();
		}
	}

	/// <summary>
	/// Adds one character for every entry without checking for visitors already present.
	/// </summary>
	public void RefreshOtherVisitorChara(List<OtherVisitor> visitorList)
	{
		for (int i = 0; i < visitorList.Count; ++i)
		{
			m_aiManager.AddOtherVisitorChara(visitorList[i]);
		}
	}

	/// <summary>
	/// Lays fish groups in x slots of width m_moveFishRange across the spawn box. For example, min
	/// x -20, max x 25 and range 10 give 45 / 10 + 1 = 5.5, so j runs 0..5 and six groups are made,
	/// group j starting at a random x in [-20 + 10j, -10 + 10j).
	/// </summary>
	private void CreateFishes()
	{
		FishView instance = null;
		float all = m_occurFishPosMax.x - m_occurFishPosMin.x;
		float limit_num = all / m_moveFishRange + 1;
		for (int j = 0; j < limit_num; j++) {
			Submarine sub = new Submarine();
			Vector3 pos = new Vector3(m_occurFishPosMin.x + j * m_moveFishRange + UnityEngine.Random.Range(0.0f, m_moveFishRange), UnityEngine.Random.Range(m_occurFishPosMin.y, m_occurFishPosMax.y), UnityEngine.Random.Range(m_occurFishPosMin.z, m_occurFishPosMax.z));
			// Each group gets 1 to FISH_MAX fish.
			var num = UnityEngine.Random.Range(1, FISH_MAX + 1);
			for (int k = 0; k < num; k++) {
				var scale = UnityEngine.Random.Range(0.8f, 1.1f);
				// Each further fish in a group sits lower by k times a value between -1 and -0.8,
				// so the group stacks downward.
				var pos_adjust = new Vector3(UnityEngine.Random.Range(-1f, 1f), k * UnityEngine.Random.Range(-0.8f, -1), 0);
				// The integer Random.Range excludes its maximum, so the +1 makes TAI a possible
				// fish type; the speed sign picks the swim direction at random.
				FishView.InstantiateFish(ref instance, UnityEngine.Random.Range((int)FishView.FISH_TYPE.AJI, (int)FishView.FISH_TYPE.TAI + 1), m_transOthers, pos + pos_adjust, scale * m_fishScale, m_moveFishRange, UnityEngine.Random.Range(0, 2) == 0 ? m_moveFishSpeed : -m_moveFishSpeed);
				sub.fishViews.Add(instance);
				instance.gameObject.SetActive(false);
			}
			m_submarines.Add(sub);
		}
	}

	/// <summary>
	/// ゴミ数からブロック内の魚の最大数を求める
	/// </summary>
	public int GetOneBlockFishMax(int trash)
	{
		// Thresholds: below 30 gives 0, 30..99 gives 1, 100..899 gives 2, 900..1799 gives 3, and
		// 1800 or more gives 4, matching FISH_MAX; for example, trash 150 gives 2.
		var num = 0; // Roomの水槽0匹のため、Resortは0から始める
		if (trash >= 30)
			num = 1;
		if (trash >= 100)
			num = 2;
		if (trash >= 900)
			num = 3;
		if (trash >= 1800)
			num = 4;
		return num;
	}

	public void RefreshFishes(User user)
	{
		// With a limit of 2, a group of three shows its first two fish and a group of one shows
		// its only fish; trash below 30 hides every fish.
		int fishMax = GetOneBlockFishMax(user.trash);
		foreach (Submarine sub in m_submarines) {
			int count = 0;
			foreach (FishView view in sub.fishViews) {
				// Shows the first fishMax fish of every group.
				view.gameObject.SetActive(count < fishMax);
				count++;
			}
		}
	}


	/// <summary>
	/// Level 1 below 5, level 2 for 5..299 and level 3 from 300 up.
	/// </summary>
	public int GetInTheSeaLevel(int trash)
	{
		var num = 1;
		if (trash >= 5) num = 2;
		if (trash >= 300) num = 3;
		return num;
	}
	public void RefreshInTheSeaLevel(User user)
	{
		int num = GetInTheSeaLevel(user.trash);
		resortBgView.SetInTheSeaLevel(num);
	}

	/// <summary>
	/// Below user level 5 the trophy is left as it is rather than reset.
	/// </summary>
	public void RefreshCasinoLeagueTrophy(User user)
	{
		if (user.level >= 5) {
			m_resortBgView.RefreshCasinoLeagueTrophy(user.rank1);
		}
	}

	/// <summary>
	/// Uses the same slot spacing as CreateFishes with one diver per slot, so slot j is both the id
	/// given to the diver and its index in m_diverList, which TapDiver relies on.
	/// </summary>
	private void CreateDivers()
	{
		DiverCharaView instance = null;
		m_diverList.Clear();

		float all = m_occurDiverPosMax.x - m_occurDiverPosMin.x;
		float limit_num = all / m_moveDiverRange + 1;
		for (int j = 0; j < limit_num; j++) {
			Vector3 pos = new Vector3(m_occurDiverPosMin.x + j * m_moveDiverRange + UnityEngine.Random.Range(0.0f, m_moveDiverRange), UnityEngine.Random.Range(m_occurDiverPosMin.y, m_occurDiverPosMax.y), UnityEngine.Random.Range(m_occurDiverPosMin.z, m_occurDiverPosMax.z));
			// With one diver per slot k is always 0, so the vertical offset is zero and only the x
			// jitter applies.
			var num = 1;
			for (int k = 0; k < num; k++) {
				var pos_adjust = new Vector3(UnityEngine.Random.Range(-1f, 1f), k * UnityEngine.Random.Range(-0.8f, -1), 0);
				DiverCharaView.Instantiate(ref instance, j, m_transOthers, pos + pos_adjust, m_diverScale, m_moveDiverRange, UnityEngine.Random.Range(0, 2) == 0 ? m_moveDiverSpeed : -m_moveDiverSpeed);
				m_diverList.Add(instance);
				instance.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// All divers share one visibility: any qualifying building turns them all on, none turns them
	/// all off.
	/// </summary>
	public void RefreshDivers()
	{
		bool visible = false;
		foreach (UserBuildingView userBuildingView in m_userBuildingViewIdMap.Values) {
			if (userBuildingView.building.id == m_diverDispBuildingId && userBuildingView.userBuilding.level >= m_diverDispBuildingLevel) {
				visible = true;
				break;
			}
		}

		foreach (DiverCharaView view in m_diverList)
		{
			view.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Ids at or beyond the list size are ignored.
	/// </summary>
	public void TapDiver(int charaId)
	{
		if (charaId >= m_diverList.Count)
			return;

		DiverCharaView view = m_diverList[charaId];
		view.TapAction();
	}

	/// <summary>
	/// Loaded under m_transOthers on first access and scaled once, then reused from the field.
	/// </summary>
	private TakarabakoView takarabakoView
	{
		get
		{
			if (m_takarabakoView != null) return m_takarabakoView;
			Util.GetResourceObject(ref m_takarabakoView, "Prefabs/Resort/Takarabako/TakarabakoPrefab", m_transOthers, null);
			m_takarabakoView.transform.localScale = Vector3.one * m_takarabakoScale;
			return m_takarabakoView;
		}
	}

	/// <summary>
	/// User id of the Takarabako last created; CanOpenTakarabako accepts only this id.
	/// </summary>
	private int m_toUserId = 0;

	public void CreateTakarabako(int toUserId = 0)
	{
		// An id of 0 means no chest, so nothing is created and the stored id is left unchanged.
		if (toUserId == 0) return;
		m_toUserId = toUserId;

		Vector3 pos_adjust = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.8f, -1), 0);
		// x falls in the second diver slot, one range past the minimum; y adds 0.9 to a random
		// height and the adjustment then adds -1..-0.8, a net offset of -0.1..+0.1.
		Vector3 pos = new Vector3(m_occurDiverPosMin.x + m_moveDiverRange + UnityEngine.Random.Range(0.0f, m_moveDiverRange), UnityEngine.Random.Range(m_occurTakarabakoPosMin.y, m_occurTakarabakoPosMax.y) + 0.9f, UnityEngine.Random.Range(m_occurTakarabakoPosMin.z, m_occurTakarabakoPosMax.z));
		takarabakoView.Init(toUserId, pos + pos_adjust);
	}

	/// <summary>
	/// An id of 0 or one that differs from the chest last created shows an error popup and returns
	/// false.
	/// </summary>
	public bool CanOpenTakarabako(int toUserId = 0)
	{
		if (toUserId == 0 || toUserId != m_toUserId) {
			Singleton<CommonUIManager>.I.ShowPopup("ERROR", null);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads the field, not the lazy property, so a chest must have been created first.
	/// </summary>
	public void OpenTakarabako()
	{
		m_takarabakoView.TapAction();
	}

	public void CloseTakarabako(ResortControllerAbstruct resort)
	{
		resort.DestroyTakarabakoGetPopup(0.5f);
	}

	public void OnRefresh()
	{
		Refresh();
	}

	[SerializeField]
	private ResortBgView m_resortBgView;
	public ResortBgView resortBgView { get { return m_resortBgView; } }
	[SerializeField]
	private ResortAIManager m_aiManager;
	public ResortAIManager aiManager { get { return m_aiManager; } }
	[SerializeField]
	private ResortCarManager m_carManager;
	public ResortCarManager carManager { get { return m_carManager; } }
	[SerializeField]
	private ResortFerryManager m_ferryManager;
	public ResortFerryManager ferryManager { get { return m_ferryManager; } }

	[SerializeField]
	private GameObject m_uiRightButton;

	// ゲーム情報コールバックをセットする
	public void SetGameInformationViewCallback(GameInformationView.GameInformationViewCallback callback)
	{
		// Kept for building views created later and handed on to the car manager at once.
		m_gameInformationViewCallback = callback;
		m_carManager.SetGameInformationViewCallback(m_gameInformationViewCallback);
	}

	/// <summary>
	/// Lets one lookup routine search either the id map or the pos map.
	/// </summary>
	public delegate bool TryGetValueByUserBuildingDelegate(int keyPos, out UserBuildingView value);

	public bool TryGetValueByUserBuilding(int key, out UserBuildingView value,
		TryGetValueByUserBuildingDelegate tryGetValueByUserBuildingDelegate)
	{
		if (tryGetValueByUserBuildingDelegate(key, out value)) {
			return true;
		}
		// When the direct lookup misses, the key is looked up in the middle-building map and each
		// listed location is tried in order; only if the key is absent there is the large-building
		// map tried. For example, key 12 mapped to [10, 11] tries 10, then 11.
		List<int> locations;
		if (Singleton<ServerDataManager>.I.middleBuildingPosMap.TryGetValue(key, out locations))
		{
			foreach (int key_in in locations)
			{
				if (tryGetValueByUserBuildingDelegate(key_in, out value))
				{
					return true;
				}
			}
		}
		else if (Singleton<ServerDataManager>.I.largeBuildingPosMap.TryGetValue(key, out locations))
		{
			foreach (int key_in in locations)
			{
				if (tryGetValueByUserBuildingDelegate(key_in, out value))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// ユーザービルディングビュー
	/// </summary>
	public Dictionary<int, UserBuildingView> userBuildingViewIdMap { get { return m_userBuildingViewIdMap; } }

	/// <summary>
	/// ユーザービルディングビューのMapをポジションで取得できるやつ
	/// </summary>
	public Dictionary<int, UserBuildingView> userBuildingViewPosMap { get { return m_userBuildingViewPosMap; } }

	/// <summary>
	/// Icons are created and hidden across every registered building view.
	/// </summary>
	public void ShowUserBuildingIcons()
	{
		foreach (UserBuildingView userBuildingView in m_userBuildingViewIdMap.Values) {
			userBuildingView.CreateIcon();
		}
	}

	public void HiddenUserBuildingIcons()
	{
		foreach (UserBuildingView userBuildingView in m_userBuildingViewIdMap.Values) {
			userBuildingView.HideIcon();
		}
	}


	/// <summary>
	/// ユーザービルディングビューの取得
	/// </summary>
	public UserBuildingView GetUserBuildingViewById(int userBuildingId)
	{
		// Goes through the group fallback, so an id that misses the id map can still resolve by
		// way of the middle or large building map.
		UserBuildingView userBuildingView;
		return TryGetValueByUserBuilding(
			userBuildingId,
			out userBuildingView,
			((int keyId, out UserBuildingView value) => m_userBuildingViewIdMap.TryGetValue(keyId, out value))
			) ? userBuildingView : null;
	}

	/// <summary>
	/// ユーザービルディングビューの取得
	/// </summary>
	public UserBuildingView GetUserBuildingViewByPos(int userBuildingPos)
	{
		UserBuildingView userBuildingView;
		return TryGetValueByUserBuilding(
			userBuildingPos,
			out userBuildingView,
			((int keyPos, out UserBuildingView value) => m_userBuildingViewPosMap.TryGetValue(keyPos, out value))
			) ? userBuildingView : null;
	}

	/// <summary>
	/// ユーザービルディングビューの生成
	/// 生成したビューを使用する
	/// </summary>
	/// <returns>生成したユーザービルディングビュー</returns>
	public UserBuildingView AddUserBuildingViewWithInstantiatedView(UserBuilding userBuilding, UserBuildingView userBuildingView, int buildingId = 0)
	{
		// A slot with no anchor returns null and leaves the passed view unregistered; the caller
		// still owns it.
		var parent = GetBuildingTransform(userBuilding.pos);
		if (parent == null)
		{
			return null;
		}
		// The view is parented under its slot anchor before Init, which gets the anchor's world
		// position.
		userBuildingView.transform.parent = parent;
		userBuildingView.SetCamera(m_cam3d, m_cam2d);
		userBuildingView.Init(userBuilding, GetBuildingTransform(userBuilding.pos).position);

		// Dictionary.Add throws on a duplicate id or position, so any old view at the same id or
		// slot must be removed first, as ChangeUserBuildings does.
		m_userBuildingViewIdMap.Add(userBuildingView.userBuilding.id, userBuildingView);
		m_userBuildingViewPosMap.Add(userBuildingView.userBuilding.pos, userBuildingView);

		RefreshTurfActive();

		// m_carManager.RefreshUserBuildingPosMapではビルを通れない様にブロックしている。
		// 工事中のビルは事前にブロックする
		m_carManager.RefreshUserBuildingPosMap(m_userBuildingViewPosMap);

		// The upgrade sign is built under the view by the background view and then attached to it.
		var uiRoot = createUpgradeKanban(userBuildingView.transform, userBuilding.id);
		userBuildingView.SetUpgradeKanban(uiRoot);

		return userBuildingView;
	}

	GameObject createUpgradeKanban(Transform parent, int userBuildingId)
	{
		return m_resortBgView.CreateSignbordUpgrade(parent, userBuildingId);
	}

	/// <summary>
	/// ユーザービルディングビューの生成
	/// </summary>
	/// <returns>生成したユーザービルディングビュー</returns>
	public UserBuildingView AddUserBuildingView(UserBuilding userBuilding, int buildingId = 0)
	{
		// Null records and position 0 return before anything is instantiated.
		if (userBuilding == null || userBuilding.pos == 0)
		{
			return null;
		}
		var instance = InstatntiateUserBuildingView();
		return AddUserBuildingViewWithInstantiatedView(userBuilding, instance, buildingId);
	}

	/// <summary>
	/// Both views are destroyed and both entries removed from both maps before re-adding, so the
	/// new positions in the records cannot collide with stale entries; an id missing from the id
	/// map throws.
	/// </summary>
	public void ChangeUserBuildings(UserBuilding beforeUserBuilding, UserBuilding afterUserBuilding)
	{
		Destroy(m_userBuildingViewIdMap[beforeUserBuilding.id].gameObject);
		Destroy(m_userBuildingViewIdMap[afterUserBuilding.id].gameObject);
		m_userBuildingViewIdMap.Remove(beforeUserBuilding.id);
		m_userBuildingViewIdMap.Remove(afterUserBuilding.id);
		m_userBuildingViewPosMap.Remove(beforeUserBuilding.pos);
		m_userBuildingViewPosMap.Remove(afterUserBuilding.pos);
		AddUserBuildingView(beforeUserBuilding);
		AddUserBuildingView(afterUserBuilding);
	}

	/// <summary>
	/// Only the position map changes here; the id map and the views' transforms are untouched, so
	/// RefreshTurfActive, which reads the id map, gives the same result before or after.
	/// </summary>
	public void ChangeUserBuildingViewPos(int beforePos, int afterPos)
	{
		RefreshTurfActive();
		if (!m_userBuildingViewPosMap.ContainsKey(beforePos)) return;
		UserBuildingView beforeUserBuildingView = GetUserBuildingViewByPos(beforePos);
		// An occupied target slot swaps the two views' entries; an empty one moves the entry.
		if (m_userBuildingViewPosMap.ContainsKey(afterPos))
		{
			UserBuildingView afterUserBuildingView = GetUserBuildingViewByPos(afterPos);
			m_userBuildingViewPosMap[afterPos] = beforeUserBuildingView;
			m_userBuildingViewPosMap[beforePos] = afterUserBuildingView;
		}
		else
		{
			m_userBuildingViewPosMap.Remove(beforePos);
			m_userBuildingViewPosMap.Add(afterPos, beforeUserBuildingView);
		}
	}

	/// <summary>
	/// Coroutine: run it with StartCoroutine. It plays the implosion, waits
	/// m_removeBuildingViewTime seconds, 10 by default, then removes the view and tells the
	/// controller.
	/// </summary>
	public IEnumerator RemoveUserBuildingView(UserBuilding userBuilding, ResortController ctrl)
	{
		var view = m_userBuildingViewIdMap[userBuilding.id].gameObject.GetComponent<UserBuildingView>();
		view.PlayImplosionAnimation();
		view.PlayImplosionEffect(Singleton<ServerDataManager>.I.GetBuilding(view.buildingId).widthKind);
		yield return new WaitForSeconds(m_removeBuildingViewTime);
		RemoveUserBuildingViewNow(userBuilding);
		ctrl.ResetRemoveUserBuildingView();
		ctrl.RefreshHeadOfficeResortItem();
	}

	/// <summary>
	/// The AI manager is told first so characters tied to this view are released before it is
	/// destroyed; then both maps are cleared and turf and car blocking are recomputed.
	/// </summary>
	public void RemoveUserBuildingViewNow(UserBuilding userBuilding)
	{
		var view = m_userBuildingViewIdMap[userBuilding.id].gameObject.GetComponent<UserBuildingView>();
		m_aiManager.RemoveUserBuildingView(view);
		view.StopImplosionEffect();
		Destroy(m_userBuildingViewIdMap[userBuilding.id].gameObject);
		m_userBuildingViewIdMap.Remove(userBuilding.id);
		m_userBuildingViewPosMap.Remove(userBuilding.pos);
		RefreshTurfActive();
		m_carManager.RefreshUserBuildingPosMap(m_userBuildingViewPosMap);
	}

	[SerializeField]
	private float m_removeBuildingViewTime = 10f;

	/// <summary>
	/// Both maps hold the same building views, one keyed by userBuilding.id and one by slot
	/// position; every add and remove updates both.
	/// </summary>
	private Dictionary<int, UserBuildingView> m_userBuildingViewIdMap = new Dictionary<int, UserBuildingView>();
	private Dictionary<int, UserBuildingView> m_userBuildingViewPosMap = new Dictionary<int, UserBuildingView>();
	/// <summary>
	/// Pairs a building record with its sort score for InitUserBuildings.
	/// </summary>
	private class UserBuildingSort
	{
		public UserBuildingSort(UserBuilding userBuilding, int evalValue)
		{
			m_userBuilding = userBuilding;
			m_evalValue = evalValue;
		}

		public UserBuilding userBuilding { get { return m_userBuilding; } }
		public int evalValue { get { return m_evalValue; } }

		private UserBuilding m_userBuilding;
		private int m_evalValue;
	}

	public delegate bool TryGetValueByUserDecorationDelegate(int keyPos, out UserDecorationView value);

	/// <summary>
	/// Unlike the building lookup there is no group fallback; it is a plain call to the delegate.
	/// </summary>
	public bool TryGetValueByUserDecoration(int key, out UserDecorationView value,
		TryGetValueByUserDecorationDelegate tryGetValueByUserDecorationDelegate)
	{
		if (tryGetValueByUserDecorationDelegate(key, out value)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// ユーザー装飾物ビューの取得
	/// </summary>
	public UserDecorationView GetUserDecorationViewById(int userDecorationId)
	{
		UserDecorationView userDecorationView;
		return TryGetValueByUserDecoration(
			userDecorationId,
			out userDecorationView,
			((int keyId, out UserDecorationView value) => m_userDecorationViewIdMap.TryGetValue(keyId, out value))
			) ? userDecorationView : null;
	}

	/// <summary>
	/// ユーザー装飾物ビューの取得
	/// </summary>
	public UserDecorationView GetUserDecorationViewByPos(int userDecorationPos)
	{
		UserDecorationView userDecorationView;
		return TryGetValueByUserDecoration(
			userDecorationPos,
			out userDecorationView,
			((int keyPos, out UserDecorationView value) => m_userDecorationViewPosMap.TryGetValue(keyPos, out value))
			) ? userDecorationView : null;
	}

	/// <summary>
	/// ユーザー装飾物ビューの生成
	/// 生成したビューを使用する
	/// </summary>
	/// <returns>生成したユーザー装飾物ビュー</returns>
	public UserDecorationView AddUserDecorationViewWithInstantiatedView(UserDecoration userDecoration, UserDecorationView userDecorationView, bool hasParson, int buildingId = 0)
	{
		// Follows the building path but without turf, car-blocking or sign updates; duplicate ids
		// or positions also throw here.
		var parent = GetDecorationBuildingTransform(userDecoration.pos);
		if (parent == null)
		{
			return null;
		}
		userDecorationView.transform.parent = parent;
		userDecorationView.SetCamera(m_cam3d, m_cam2d);
		userDecorationView.Init(userDecoration, GetDecorationBuildingTransform(userDecoration.pos).position, hasParson);

		m_userDecorationViewIdMap.Add(userDecorationView.userDecoration.id, userDecorationView);
		m_userDecorationViewPosMap.Add(userDecorationView.userDecoration.pos, userDecorationView);


		return userDecorationView;
	}

	/// <summary>
	/// ユーザーの装飾物ビューの生成
	/// </summary>
	/// <returns>生成したユーザービルディングビュー</returns>
	public UserDecorationView AddUserDecorationView(UserDecoration userDecoration, int buildingId = 0)
	{
		// 家具がない
		if (userDecoration == null || userDecoration.pos == 0)
		{
			return null;
		}
		// 海
		if (userDecoration.pos == 1000) {
			return null;
		}
		// 空
		if (userDecoration.pos == 1100) {
			return null;
		}

		// Positions 0, 1000 and 1100 return before this point, so no view is created or registered
		// for them; every view added here is initialised with hasParson set to true.
		var instance = InstatntiateUserDecorationView();
		return AddUserDecorationViewWithInstantiatedView(userDecoration, instance, true, buildingId);
	}

	/// <summary>
	/// ユーザー装飾物ビューのポジションを変更
	/// </summary>
	public void ChangeUserDecorationViewPos(int beforePos, int afterPos)
	{

		// Same swap-or-move rule as ChangeUserBuildingViewPos, applied to the decoration position
		// map.
		if (!m_userDecorationViewPosMap.ContainsKey(beforePos)) return;
		UserDecorationView beforeUserDecorationView = GetUserDecorationViewByPos(beforePos);
		if (m_userDecorationViewPosMap.ContainsKey(afterPos))
		{
			UserDecorationView afterUserDecorationView = GetUserDecorationViewByPos(afterPos);
			m_userDecorationViewPosMap[afterPos] = beforeUserDecorationView;
			m_userDecorationViewPosMap[beforePos] = afterUserDecorationView;
		}
		else
		{
			m_userDecorationViewPosMap.Remove(beforePos);
			m_userDecorationViewPosMap.Add(afterPos, beforeUserDecorationView);
		}
	}

	/// <summary>
	/// ユーザー装飾物ビューをリフレッシュ
	/// </summary>
	public void RefreshUserDecorations(UserDecoration beforeUserDecoration, UserDecoration afterUserDecoration)
	{
		// Both decoration views are torn down fully before either is re-added, so positions
		// swapped between the two records cannot collide.
		Destroy(m_userDecorationViewIdMap[beforeUserDecoration.id].gameObject);
		Destroy(m_userDecorationViewIdMap[afterUserDecoration.id].gameObject);
		m_userDecorationViewIdMap.Remove(beforeUserDecoration.id);
		m_userDecorationViewIdMap.Remove(afterUserDecoration.id);
		m_userDecorationViewPosMap.Remove(beforeUserDecoration.pos);
		m_userDecorationViewPosMap.Remove(afterUserDecoration.pos);
		AddUserDecorationView(beforeUserDecoration);
		AddUserDecorationView(afterUserDecoration);
	}

	/// <summary>
	/// ユーザー装飾物ビューの削除
	/// </summary>
	public void RemoveUserDecorationView(UserDecoration userDecoration)
	{
		// Removal is immediate, without the animation used for buildings; an unknown id throws.
		Destroy(m_userDecorationViewIdMap[userDecoration.id].gameObject);
		m_userDecorationViewIdMap.Remove(userDecoration.id);
		m_userDecorationViewPosMap.Remove(userDecoration.pos);
	}

	/// <summary>
	/// Decoration views keyed by record id; m_userDecorationViewPosMap holds the same views keyed
	/// by position.
	/// </summary>
	private Dictionary<int, UserDecorationView> m_userDecorationViewIdMap = new Dictionary<int, UserDecorationView>();
	/// <summary>
	/// ユーザー装飾物ビューのMapをポジションで取得できるやつ
	/// </summary>
	public Dictionary<int, UserDecorationView> userDecorationViewPosMap { get { return m_userDecorationViewPosMap; } }
	private Dictionary<int, UserDecorationView> m_userDecorationViewPosMap = new Dictionary<int, UserDecorationView>();


	/// <summary>
	/// 初回セットアップ
	/// </summary>
	public void Init(Transform parentBgView, Camera articleCamera, Camera articleRayCamera)
	{
		// Awake passes the serialized cameras, so these assignments keep them unless other cameras
		// are supplied.
		m_cam3d = articleCamera;
		m_cam3dRay = articleRayCamera;

		// The background view is loaded under parentBgView here, before OnLoaded initialises it.
		Util.GetResourceObject(ref m_resortBgView, "Prefabs/Resort/Bg/ResortBgView", parentBgView, Vector3.zero);

		// アバター用
		foreach (var info in Singleton<ServerDataManager>.I.userAvatars) {
			Util.DisplayAvatarCharaForResort(info.avatarId);
		}

		// The ferry manager gets the AI manager here, before OnLoaded calls the AI manager's own
		// Init.
		m_ferryManager.Init(m_resortBgView, m_aiManager);
	}

	public void SetDelegate(ResortBgView.GetUserDelegate getUserDelegate, ResortBgView.GetUserItemDelegate getUserItemDelegate)
	{
	}

	public void InitUserBuildings(List<UserBuilding> userBuildings)
	{
		// Each building is scored by 100 times the absolute viewport x of its slot seen from the
		// ray camera, and higher scores are added first. For example, slots at viewport x 0.9 and
		// 0.2 score 90 and 20, so the first is added first.
		List<UserBuildingSort> userBuildingSortList = new List<UserBuildingSort>();

		foreach (var item in userBuildings)
		{
			// Every building's pos must be a key of buildingPositions, or this indexer throws
			// before any old view is touched.
			var pos = cam3dRay.WorldToViewportPoint(resortBgView.buildingPositions[item.pos].position);
			userBuildingSortList.Add(new UserBuildingSort(item, (int)(100 * Mathf.Abs(pos.x))));
		}

		userBuildingSortList.Sort((UserBuildingSort p1, UserBuildingSort p2) =>
								  {
			return p2.evalValue - p1.evalValue;
		});

		List<UserBuilding> sortedUserBuildings = new List<UserBuilding>();
		foreach (var item in userBuildingSortList)
		{
			Debug.Log("evalValue=" + item.evalValue);
			sortedUserBuildings.Add(item.userBuilding);
		}

		foreach (KeyValuePair<int, UserBuildingView> pair in m_userBuildingViewIdMap)
		{
			// Destroy only takes effect at the end of the frame, so the view is deactivated first
			// to vanish at once.
			pair.Value.gameObject.SetActive(false);
			Destroy(pair.Value.gameObject);
		}
		m_userBuildingViewIdMap.Clear();
		m_userBuildingViewPosMap.Clear();

		foreach (var item in sortedUserBuildings)
		{
			// Records with buildingId 0 are logged and skipped rather than shown.
			if (item.buildingId == 0) {
				Debug.SortLogWarning(item.pos, "item.buildingId:", "buildingId = 0");
			} else {
				AddUserBuildingView(item);
			}
		}
	}

	public void InitUserDecorations(List<UserDecoration> userDecorations)
	{
		// Decorations are rebuilt in list order; unlike buildings they are not sorted.
		foreach (KeyValuePair<int, UserDecorationView> pair in m_userDecorationViewIdMap)
		{
			pair.Value.gameObject.SetActive(false);
			Destroy(pair.Value.gameObject);
		}
		m_userDecorationViewIdMap.Clear();
		m_userDecorationViewPosMap.Clear();

		foreach (var item in userDecorations)
		{
			if (item.decorationId == 0) {
				Debug.SortLogWarning(item.pos, "userDecorations:", "item.decorationId = 0");
			} else {
				AddUserDecorationView(item);
			}
		}
	}

	public void ClearUserBus()
	{
		m_carManager.ClearCars();
	}

	public void AddUserBusAll(ResortFieldCamera fieldCamera)
	{
		// All cars are cleared before the buses are added again, so repeated calls do not
		// duplicate them.
		ClearUserBus();

		foreach (var info in Singleton<ServerDataManager>.I.userBuses) {
			AddUserBus(info, fieldCamera);
		}

		// Bus stop routes are refreshed once, after every bus exists.
		RefreshBusstopRoute();
	}

	public void AddUserBus(UserBus userBus, ResortFieldCamera fieldCamera)
	{
		// Buses not marked available get no car.
		if (!userBus.available)
			return;

		m_carManager.AddCar(userBus.id, userBus.modelId, userBus.speed, userBus.routesInt, fieldCamera, true, true);
	}

	public void RefreshUserBus(UserBus userBus, ResortFieldCamera fieldCamera)
	{
		m_carManager.SetBusRoute(userBus.id, userBus.modelId, userBus.speed, userBus.routesInt, fieldCamera);
	}

	public void RefreshUserBusWithRoute(UserBus userBus, ReadOnlyCollection<int> route)
	{
		// Uses the inspector field camera property rather than a camera passed in.
		m_carManager.SetBusRoute(userBus.id, userBus.modelId, userBus.speed, route, fieldCamera);
	}

	public void RefreshBusstopRoute()
	{
		m_carManager.RefreshBusstopRoute();
	}

	/// <summary>
	/// リフレッシュ
	/// </summary>
	public void Refresh()
	{
		m_aiManager.Refresh();
		m_resortBgView.Refresh(false, false);
	}

	public void AddOthersBusAll(ResortFieldCamera fieldCamera, List<UserBus> userBuses)
	{
		// Unlike AddUserBusAll, existing cars are kept and these buses are added beside them.
		foreach (var userBus in userBuses) {
			AddUserBus(userBus, fieldCamera);
		}
		RefreshBusstopRoute();
	}

	public void RefreshBgView()
	{
		m_resortBgView.Refresh(false, false);
	}

	public void RefreshTurfActive()
	{
		// Turf state is derived from the buildings currently in the id map.
		m_resortBgView.RefreshTurfActive(m_userBuildingViewIdMap);
	}

	public void HiddenInpactOfBusstop()
	{
		// Warning icons are hidden on every registered building view.
		foreach (UserBuildingView userBuildingView in m_userBuildingViewPosMap.Values)
		{
			userBuildingView.HiddenWarningIcon();
		}
	}

	public void HiddenInpactOfCombo()
	{
		foreach (UserBuildingView userBuildingView in m_userBuildingViewPosMap.Values)
		{
			userBuildingView.HiddenComboIcon();
		}
	}

	public void ShowCategoryLight(Building.Category category)
	{
		// Only buildings of the given category get the pink selection light; the others are left
		// as they are.
		foreach (KeyValuePair<int, UserBuildingView> pair in m_userBuildingViewIdMap)
		{
			UserBuildingView userBuildingView = pair.Value;
			if (userBuildingView.building.category == category)
			{
				userBuildingView.ShowSelectingLight();
				userBuildingView.SetSelectingLightColor(BuildingViewAbstract.SelectingLightColor.Pink);
			}
		}
	}

	public void HideCategoryLight()
	{
		foreach (KeyValuePair<int, UserBuildingView> pair in m_userBuildingViewIdMap)
		{
			UserBuildingView userBuildingView = pair.Value;
			userBuildingView.HiddenSelectingLight();
		}
	}

	/// <summary>
	/// DoF settings handed to ActiveDoF; Default is one shared instance, so writing its fields
	/// changes it for every later use.
	/// </summary>
	public class DoFConfig
	{
		public bool fadeEnabled;
		public bool fadeColorEnabled;
		public BuildingViewAbstract target;

		public DoFConfig(bool fadeEnabled, bool fadeColorEnabled, BuildingViewAbstract target)
		{
			this.fadeEnabled = fadeEnabled;
			this.fadeColorEnabled = fadeColorEnabled;
			this.target = target;
		}

		public static DoFConfig Default = new DoFConfig(false, false, null);
	}

	/// <summary>
	/// Building that ActiveDoF last set as the DoF target; DeactiveDoF clears it once the effect
	/// has been switched off.
	/// </summary>
	private BuildingViewAbstract m_targetDoFUserBuildingView;
	/// <summary>
	/// DoF対象建物のビューを指定する
	/// 指定したオブジェクトに対してDoFの効果を当てて、スポットライトを当てることができる
	/// </summary>
	public void ActiveDoF(DoFConfig config)
	{
		// The bool cast uses Unity's object test, so a destroyed target counts as none and the
		// previous target is kept.
		if ((bool)config.target) {
			m_targetDoFUserBuildingView = config.target;
			m_targetDoFUserBuildingView.ActiveDoFTarget();
		}
		// The post effect and the character deactivation always run, with or without a target.
		Singleton<PostEffectManager>.I.ActiveDoF(config.fadeEnabled, config.fadeColorEnabled);
		m_aiManager.DeactiveCharacters();
	}

	/// <summary>
	/// 無効化する
	/// </summary>
	public void DeactiveDoF()
	{
		// With no target nothing in the callback below reactivates the characters, so they are
		// reactivated here at once.
		if (!m_targetDoFUserBuildingView) {
			m_aiManager.ActiveCharacters(); // タップする前に存在しないとかなったときに、Nullで例外が出るので
		}
		// The callback reactivates characters only after the target has been released.
		Singleton<PostEffectManager>.I.DeactiveDoF(delegate()
		{
			if ((bool)m_targetDoFUserBuildingView) {
				m_targetDoFUserBuildingView.DeactiveDoFTarget();
				m_targetDoFUserBuildingView = null;
				m_aiManager.ActiveCharacters();
			}
		});
	}

	/// <summary>
	/// 施設区域かどうかの判定をする
	/// </summary>
	public int GetPosFromScreenPoint(Dictionary<int, Transform> buildingPositionMap, Vector3 screenPoint, float posX = 0, float posY = 0, float posZ = 0)
	{
		// Depth 1 gives a point on the camera ray one unit ahead, which is used only for its
		// direction.
		screenPoint.z = 1.0f;
		Vector3 cameraPosition = m_cam3dRay.transform.position;

		var worldPoint = m_cam3dRay.ScreenToWorldPoint(screenPoint) - m_cam3dRay.transform.position;
		// Intersects the ray with the horizontal plane y = posY. For example, a camera at y 20
		// with direction y -0.5 and posY 0 gives t = 40, so the hit is the camera position plus 40
		// times the direction.
		var worldPoint2 = cameraPosition - worldPoint * (cameraPosition.y - posY) / worldPoint.y; // 基本 PosY はRayの地面の位置

		// Returns 0 when the map is empty; on equal distances the later entry wins, because only a
		// strictly larger distance is skipped.
		int pos = 0; // 一番近いところを求める
		float minDistanceSqr = float.MaxValue;
		foreach (KeyValuePair<int, Transform> pair in buildingPositionMap)
		{
			// The offsets shift every slot before the distance is measured; posY also sets the
			// plane height above.
			Vector3 position = pair.Value.position;
			position.x += posX;
			position.y += posY;
			position.z += posZ;
			float distanceSqr = (worldPoint2 - position).sqrMagnitude;
			if (distanceSqr > minDistanceSqr) {
				continue;
			}
			minDistanceSqr = distanceSqr;
			pos = pair.Key;
		}
		return pos;
	}

	public void PlayCharacterAndTrafficModels(UnityEngine.GameObject obj = null)
	{
		// Characters, cars and ferries are switched on together; StopCharacterAndTrafficModels
		// undoes them in the same order.
		m_aiManager.ActiveCharacters();
		m_carManager.Active(obj);
		m_ferryManager.Active();
	}

	public void StopCharacterAndTrafficModels(UnityEngine.GameObject obj = null)
	{
		m_aiManager.DeactiveCharacters();
		m_carManager.Deactive(obj);
		m_ferryManager.Deactive();
	}

	public void StopFerry(UnityEngine.GameObject obj)
	{
		m_ferryManager.StopFerry(obj);
	}

	public void PlayFerry(UnityEngine.GameObject obj)
	{
		m_ferryManager.PlayFerry(obj);
	}

	/// <summary>
	/// The map stays hidden while any key is held. For example, MapOff("a"), MapOff("b"),
	/// MapOn("a") leaves it hidden until MapOn("b").
	/// </summary>
	private HashSet<string> m_hideMapKey = new HashSet<string>();
	public void MapOff(string key)
	{
		// The set ignores duplicate keys, so a single MapOn releases a key however often MapOff
		// added it.
		m_hideMapKey.Add(key);
		HideResortMap();
	}

	public void MapOn(string key)
	{
		m_hideMapKey.Remove(key);
		if (m_hideMapKey.Count > 0) {
			return;
		}
		ShowResortMap();
	}


	public void HideResortMap()
	{
	}

	public void ShowResortMap()
	{
	}

	public void ShowResortUI(bool enable)
	{
		// The top-left UI root and the right-hand button are toggled together.
		m_leftTopRoot.SetActive(enable);
		m_uiRightButton.SetActive(enable);
	}

	[SerializeField]
	private Camera m_camTutorial;


	public void ShowTutorialCasinoButton(bool enable)
	{
		// The tutorial casino button is shown by switching its own camera on or off.
		m_camTutorial.gameObject.SetActive(enable);
	}

	void OnApplicationQuit()
	{
		// Quitting schedules the same notifications as pausing does.
		resortSuspend();
	}

	void OnApplicationPause(bool isPause)
	{
		// Pausing schedules notifications for pending timers; resuming cancels them, since the
		// player is back in the game.
		if (isPause)
		{
			resortSuspend();
		}
		else
		{
			resortResume();
		}
	}

	void resortSuspend()
	{
		// Two separate notifications are scheduled: one for construction and partition work, one
		// for money collection.
		reserveCompleteBuildingCreate();
		reserveCompleteCollectMoney();
	}

	/// <summary>
	/// Fixed ids let resortResume cancel each pending notification, and scheduling again under the
	/// same id reuses it.
	/// </summary>
	public static int LOCAL_RESORT_COMPLETED_NOTIFICATION_ID = 10001;
	void reserveCompleteBuildingCreate()
	{
		// Keeps only the longest remaining time among unfinished buildings and upgrading
		// partitions, with the text of whichever owns it. For example, a building at 300 s and a
		// partition at 600 s give 600 s with the partition text; a strict comparison keeps the
		// first entry on ties, and buildings are checked first.
		int notifySeconds = 0;
		string subject = string.Empty;
		string message = string.Empty;
		//建物の建設完了による通知
		foreach (var item in Singleton<ServerDataManager>.I.userBuildings)
		{
			if (item.state == UserBuilding.State.Open) continue;
			if (notifySeconds < item.remainingTime)
			{
				notifySeconds = item.remainingTime;
				Building building = Singleton<ServerDataManager>.I.GetBuilding(item.buildingId);
				subject = string.Format(Util.GetString("NOTICE_BUILD_COMPLETE_SUBJECT"), building.name);
				message = string.Format(Util.GetString("NOTICE_BUILD_COMPLETE_MSG"), building.name);
			}
		}
		// 区画の拡張による通知 「NOTICE_PARTITION_COMPLETE_SUBJECT」 「NOTICE_PARTITION_COMPLETE_MSG」
		foreach (var item in Singleton<CasinoApp>.I.partitions)
		{
			if (item.state != Partition.State.Upgrading) continue;
			if (notifySeconds < item.remainingTime)
			{
				notifySeconds = item.remainingTime;
				subject = string.Format(Util.GetString("NOTICE_PARTITION_COMPLETE_SUBJECT"), Util.GetString("BUILDING_POS_TYPE_" + (int)item.posType));
				message = string.Format(Util.GetString("NOTICE_PARTITION_COMPLETE_MSG"), Util.GetString("BUILDING_POS_TYPE_" + (int)item.posType));
			}
		}
		// No pending construction or upgrade leaves the time at 0, and nothing is scheduled.
		if (notifySeconds == 0) return;
		Native.MakeLocalNotification(LOCAL_RESORT_COMPLETED_NOTIFICATION_ID, notifySeconds, subject, message, "http://casino.brarovik.jp/");
	}

	public static int LOCAL_RESORT_COMPLETED_COLLECT_MONEY_ID = 10002; // 施設からお金を回収できるようになった
	void reserveCompleteCollectMoney()
	{
		// For each open building the time until its store is full is maxSeconds minus the seconds
		// since collectedAt, and the longest is used. For example, maxSeconds 3600 collected 1000
		// s ago gives 2600.
		int notifySeconds = 0;
		int time = 0;
		//金庫が満タンになったによる通知
		foreach (var item in Singleton<ServerDataManager>.I.userBuildings)
		{
			if (item.state != UserBuilding.State.Open) continue;
			Building.CollectParams cp = Building.CollectParams.Parse(item.parameters);
			time = cp.maxSeconds - ((int)Util.UnixTimestamp - item.collectedAt);
			// Buildings already full give zero or negative times and never raise the maximum, so
			// if all are full no notification is made.
			if (notifySeconds < time) // 最長値を求める
			{
				notifySeconds = time;
			}
		}

		if (notifySeconds == 0) return;
		var subject = Util.GetString("NOTICE_COLLECT_COMPLETE_SUBJECT");
		var message = Util.GetString("NOTICE_COLLECT_COMPLETE_MSG");
		Native.MakeLocalNotification(LOCAL_RESORT_COMPLETED_COLLECT_MONEY_ID, notifySeconds, subject, message, "http://casino.brarovik.jp/");
	}

	void resortResume()
	{
		// Both notification ids are cancelled whether or not they were scheduled.
		Native.CancelLocalNotification(LOCAL_RESORT_COMPLETED_NOTIFICATION_ID);
		Native.CancelLocalNotification(LOCAL_RESORT_COMPLETED_COLLECT_MONEY_ID);
	}

	void OnDestroy()
	{
		// Drops references to the loaded and cached objects when this component is destroyed.
		m_takarabakoView = null;
		m_prefabUserBuilding = null;
		m_prefabUserDecoration = null;
		m_skyView = null;
		m_resortBgView = null;
	}
}
