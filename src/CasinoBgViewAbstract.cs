/*
 * Turns a loaded casino background into a usable floor. Subclasses build it in CreateBg and call
 * the protected helpers: these make machines, the cashier and the resort object tappable, gather
 * seats, walking nodes and dealer positions by node name, place drop chips and monitors, and set
 * render queues. Init must supply the cameras first, because tappable objects read them when they
 * are added. Each frame, OnUpdate drops culling entries whose transform is gone and updates the
 * rest against the 3D camera's position.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Base of the casino floor backgrounds: the machines, cashier and exit become tappable 3D
/// objects, and the seats, walking nodes, dealers, drop chips, monitors and distance culling are
/// laid out from the loaded background model.
/// </summary>
public class CasinoBgViewAbstract : MonoBehaviour
{
	public const int FIXED_LIMITED_ID = 1;
	public const int FIXED_LIMITED_ID_BEGIN = 100;
	public const int BUTTON_TYPE_DIRECT = 1;
	public const int BUTTON_TYPE_SEARCH = 2;

	protected const string BtnMachineRoulette = "BtnMachineRoulette";
	protected const string BtnMachinePoker = "BtnMachinePoker";
	protected const string BtnMachineSlot = "BtnMachineSlot";
	protected const string BtnMachineBakara = "BtnMachineBakara";
	protected const string BtnMachineReversi = "BtnMachineReversi";
	protected const string BtnMachineGolf = "BtnMachineGolf";
	protected const string BtnMachineBlackjack = "BtnMachineBlackjack";
	protected const string BtnMachineTexasHoldEm = "BtnMachineTexasHoldEm";
	protected const string BtnMachineFiveReels = "BtnMachineFiveReels";
	protected const string BtnMachineDaifugo = "BtnMachineDaifugo";
	protected const string BtnMachineSicBo = "BtnMachineSicBo";
	protected const string BtnMachineVip = "BtnMachineVip";
	protected const string BtnMachineStatueGold = "BtnMachineStatueGold";
	protected const string BtnMachineStatueSilver = "BtnMachineStatueSilver";
	protected const string BtnMachineStatueBronze = "BtnMachineStatueBronze";

	/// <summary>
	/// AddButton moves every tappable object to this layer.
	/// </summary>
	private const int LAYER_CASINO_OBJECT = 12;

	/// <summary>
	/// Name prefixes of the seat nodes under "SittingPos", and the game each seat belongs to.
	/// </summary>
	private static readonly KeyValuePair<string, OnlineGame.Type>[] s_sittingPrefixes = new KeyValuePair<string, OnlineGame.Type>[] {
		new KeyValuePair<string, OnlineGame.Type>("ru", OnlineGame.Type.Roulette),
		new KeyValuePair<string, OnlineGame.Type>("po", OnlineGame.Type.DrawPoker),
		new KeyValuePair<string, OnlineGame.Type>("sl", OnlineGame.Type.Slot),
		new KeyValuePair<string, OnlineGame.Type>("jk", OnlineGame.Type.Slot),
		new KeyValuePair<string, OnlineGame.Type>("ba", OnlineGame.Type.Baccarat),
		new KeyValuePair<string, OnlineGame.Type>("rev", OnlineGame.Type.Reversi),
		new KeyValuePair<string, OnlineGame.Type>("golf", OnlineGame.Type.PutterGolf),
		new KeyValuePair<string, OnlineGame.Type>("bj", OnlineGame.Type.Blackjack),
		new KeyValuePair<string, OnlineGame.Type>("te", OnlineGame.Type.TexasHoldEm),
		new KeyValuePair<string, OnlineGame.Type>("five", OnlineGame.Type.FiveReels),
		new KeyValuePair<string, OnlineGame.Type>("fugo", OnlineGame.Type.Daifugo),
		new KeyValuePair<string, OnlineGame.Type>("sicbo", OnlineGame.Type.SicBo),
	};

	[SerializeField]
	protected GameObject m_cashierCollider;
	[SerializeField]
	protected GameObject m_resortCollider;
	[SerializeField]
	protected List<Transform> m_dealerPoses = new List<Transform>();
	/// <summary>
	/// If this is left null, Awake creates an empty RivalCharaRoot at this object's origin.
	/// </summary>
	public Transform m_rivalCharaRoot;

	/// <summary>
	/// Null until setWalkingNode finds PlayerStartPos; GetPlayerStartPos then falls back to this
	/// object's position.
	/// </summary>
	protected Transform m_playerStartPos;
	protected Camera m_camera2d;
	protected Camera m_camera3d;
	protected Camera m_rayCamera;

	protected List<Casino3DObjectView> m_casino3dObjectViews = new List<Casino3DObjectView>();
	protected List<CullingInfo> m_cullingObjects = new List<CullingInfo>();
	protected Dictionary<string, Transform> m_monitorPosMap = new Dictionary<string, Transform>();
	/// <summary>
	/// Keyed by game type, with one list per type; the OnlineGame.Type.None list holds the walking
	/// nodes rather than seats.
	/// </summary>
	protected Dictionary<OnlineGame.Type, List<Transform>> m_machinePlayerNodeMap = new Dictionary<OnlineGame.Type, List<Transform>>();
	protected Transform m_dropChipRoot;
	protected List<DropChipView> m_dropChipViews = new List<DropChipView>();
	protected List<GameObject> m_monitors = new List<GameObject>();

	public List<Transform> dealerPoses
	{
		get { return m_dealerPoses; }
	}

	public List<Casino3DObjectView> casino3dObjectViews
	{
		get { return m_casino3dObjectViews; }
	}

	public List<DropChipView> dropChipViews
	{
		get { return m_dropChipViews; }
	}

	protected virtual void Awake()
	{
		if (m_rivalCharaRoot == null)
		{
			m_rivalCharaRoot = new GameObject("RivalCharaRoot").transform;
			m_rivalCharaRoot.parent = transform;
			m_rivalCharaRoot.localPosition = Vector3.zero;
		}
	}

	public virtual void Init(Camera camera2d, Camera camera3d, Camera rayCamera)
	{
		m_camera2d = camera2d;
		m_camera3d = camera3d;
		m_rayCamera = rayCamera;
	}

	protected virtual void CreateBg(GameObject casinoBg)
	{
	}

	public virtual void OnUpdate()
	{
		if (m_camera3d == null)
		{
			return;
		}
		Vector3 center = m_camera3d.transform.position;
		// Destroyed transforms compare equal to null in Unity, so entries for objects removed
		// since the last frame are dropped before Update runs.
		m_cullingObjects.RemoveAll(x => x.transform == null);
		foreach (CullingInfo info in m_cullingObjects)
		{
			info.Update(center);
		}
	}

	public Vector3 GetPlayerStartPos()
	{
		return m_playerStartPos != null ? m_playerStartPos.position : transform.position;
	}

	public static OnlineGame.Type MachineNameToType(string btnName)
	{
		// A name not listed here, null included, gives OnlineGame.Type.None; BtnMachineFriendRoom
		// has no constant and is matched by its literal string.
		switch (btnName)
		{
		case BtnMachineRoulette:
			return OnlineGame.Type.Roulette;
		case BtnMachinePoker:
			return OnlineGame.Type.DrawPoker;
		case BtnMachineSlot:
			return OnlineGame.Type.Slot;
		case BtnMachineBakara:
			return OnlineGame.Type.Baccarat;
		case BtnMachineReversi:
			return OnlineGame.Type.Reversi;
		case BtnMachineGolf:
			return OnlineGame.Type.PutterGolf;
		case BtnMachineBlackjack:
			return OnlineGame.Type.Blackjack;
		case BtnMachineTexasHoldEm:
			return OnlineGame.Type.TexasHoldEm;
		case BtnMachineFiveReels:
			return OnlineGame.Type.FiveReels;
		case "BtnMachineFriendRoom":
			return OnlineGame.Type.FriendRoom;
		case BtnMachineDaifugo:
			return OnlineGame.Type.Daifugo;
		case BtnMachineSicBo:
			return OnlineGame.Type.SicBo;
		case BtnMachineVip:
			return OnlineGame.Type.Vip;
		case BtnMachineStatueGold:
			return OnlineGame.Type.StatueGold;
		case BtnMachineStatueSilver:
			return OnlineGame.Type.StatueSilver;
		case BtnMachineStatueBronze:
			return OnlineGame.Type.StatueBronze;
		default:
			return OnlineGame.Type.None;
		}
	}

	#region 3D objects
	/// <summary>
	/// The object itself is the tap target (a collider and a button named after the machine); a
	/// child trigger, enlarged by addSize, shows the machine's icon while the player stands in it.
	/// </summary>
	protected void AddMachineColliderComponent(GameObject targetGameObject, string btnName, Vector3? offset = null, Vector3? addSize = null, bool isVip = false)
	{
		// AddButton reuses an existing BoxCollider, so the trigger below copies that box's center.
		BoxCollider box = AddButton(targetGameObject, btnName);

		GameObject trigger = new GameObject("MachineTrigger");
		trigger.layer = targetGameObject.layer;
		trigger.transform.parent = targetGameObject.transform;
		trigger.transform.localPosition = Vector3.zero;
		trigger.transform.localRotation = Quaternion.identity;
		trigger.transform.localScale = Vector3.one;
		BoxCollider triggerBox = trigger.AddComponent<BoxCollider>();
		triggerBox.isTrigger = true;
		triggerBox.center = box.center;
		// The trigger doubles the tap box and then adds addSize: a size of (1, 2, 1) with addSize
		// (0.5, 0, 0.5) gives (2.5, 4, 2.5). Its unit local transform makes it share the object's
		// scale.
		triggerBox.size = box.size * 2.0f + (addSize ?? Vector3.zero);

		CasinoMachineViewV2 machineView = trigger.AddComponent<CasinoMachineViewV2>();
		// The cameras are read now, so Init must already have run; with no 2D camera, this
		// object's transform is passed instead.
		machineView.Init(m_camera2d, m_rayCamera, MachineNameToType(btnName), btnName, m_camera2d != null ? m_camera2d.transform : transform, isVip, offset);
		m_casino3dObjectViews.Add(machineView);
	}

	protected virtual void AddCachColliderComponent(GameObject targetGameObject)
	{
		Add3DObject(targetGameObject, "Btn3DObjectCach", Casino3DObjectView.Kind.Cash);
	}

	protected void AddResortColliderComponent(GameObject targetGameObject)
	{
		Add3DObject(targetGameObject, "Btn3DObjectResort", Casino3DObjectView.Kind.Resort);
	}

	public void AddTokenExchangeColliderComponent(GameObject targetGameObject)
	{
		Add3DObject(targetGameObject, "Btn3DObjectTokenExchange", Casino3DObjectView.Kind.Token);
	}

	private void Add3DObject(GameObject targetGameObject, string btnName, Casino3DObjectView.Kind kind)
	{
		// A missing cashier, resort or token object is skipped without error.
		if (targetGameObject == null)
		{
			return;
		}
		AddButton(targetGameObject, btnName);
		// Calling this twice for one object reuses the existing view, but adds it to the list a
		// second time.
		var view = targetGameObject.GetOrAddComponent<Casino3DObjectView>();
		view.Init(m_camera2d, m_rayCamera, kind, targetGameObject.transform, targetGameObject.transform);
		m_casino3dObjectViews.Add(view);
	}

	private BoxCollider AddButton(GameObject targetGameObject, string btnName)
	{
		targetGameObject.layer = LAYER_CASINO_OBJECT;
		BoxCollider box = targetGameObject.GetOrAddComponent<BoxCollider>();
		targetGameObject.GetOrAddComponent<Button>().SetBtnName(btnName);
		return box;
	}

	public void RefreshMachineIconInfo()
	{
		foreach (Casino3DObjectView view in m_casino3dObjectViews)
		{
			// Entries for destroyed objects compare equal to null and are skipped, not removed.
			if (view != null)
			{
				view.Refresh();
			}
		}
	}
	#endregion

	#region culling
	public void AddCulling3DObject(Transform target, float distance)
	{
		m_cullingObjects.Add(new CullingInfo(target, distance));
	}

	public void RemoveCulling3DObject(Transform target)
	{
		// FindAll returns a separate list, so removing entries inside the loop is allowed; each
		// entry is made visible first, so a culled object does not stay hidden.
		foreach (CullingInfo info in m_cullingObjects.FindAll(x => x.transform == target))
		{
			info.SetVisible(true);
			m_cullingObjects.Remove(info);
		}
	}
	#endregion

	#region nodes
	public List<Transform> GetcasinoMachinePlayerNode(OnlineGame.Type type)
	{
		List<Transform> nodes;
		// An empty list is created and stored on the first request, so callers always get a list,
		// and adding to it updates the map.
		if (!m_machinePlayerNodeMap.TryGetValue(type, out nodes))
		{
			nodes = new List<Transform>();
			m_machinePlayerNodeMap.Add(type, nodes);
		}
		return nodes;
	}

	/// <summary>
	/// Seats are the children of every "SittingPos" node, given to the game their name starts with.
	/// </summary>
	protected void setSittingPoses()
	{
		// Searches every descendant, inactive ones included, for nodes named exactly SittingPos.
		// Seats are appended and never cleared, so a second call lists each seat twice.
		foreach (Transform root in transform.GetComponentsInChildren<Transform>(true))
		{
			if (root.name != "SittingPos")
			{
				continue;
			}
			foreach (Transform seat in root.GetChildren(true))
			{
				// Prefixes are tried in table order, ignoring case, and the first match wins:
				// "Ba01" goes to Baccarat, and both "sl" and "jk" seats go to Slot. A seat
				// matching no prefix is not added anywhere.
				foreach (var prefix in s_sittingPrefixes)
				{
					if (seat.name.StartsWith(prefix.Key, System.StringComparison.OrdinalIgnoreCase))
					{
						GetcasinoMachinePlayerNode(prefix.Value).Add(seat);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Seats whose table was just hidden (daifugo or baccarat) are given up.
	/// </summary>
	protected void changeDaifugoSittingPoses()
	{
		// Must run after the tables are hidden: only seats still active in the hierarchy stay in
		// the daifugo and baccarat lists.
		GetcasinoMachinePlayerNode(OnlineGame.Type.Daifugo).RemoveAll(x => !x.gameObject.activeInHierarchy);
		GetcasinoMachinePlayerNode(OnlineGame.Type.Baccarat).RemoveAll(x => !x.gameObject.activeInHierarchy);
	}

	protected void disableSlotSittingPoses()
	{
		// Removes inactive slot seats and every seat starting with lower-case "jk", even active
		// ones. This StartsWith is case-sensitive, unlike the prefix match above, so a seat named
		// "JK1" stays.
		GetcasinoMachinePlayerNode(OnlineGame.Type.Slot).RemoveAll(x => !x.gameObject.activeInHierarchy || x.name.StartsWith("jk"));
	}

	protected void setWalkingNode(GameObject casinoBg)
	{
		// Walking nodes are appended to the None list and dealer positions to m_dealerPoses;
		// neither list is cleared first.
		List<Transform> nodes = GetcasinoMachinePlayerNode(OnlineGame.Type.None);
		foreach (Transform root in casinoBg.transform.GetComponentsInChildren<Transform>(true))
		{
			if (root.name == "WalkingNode")
			{
				nodes.AddRange(root.GetChildren(true));
			}
		}
		// FindChild looks only at the background's direct children, so a deeper PlayerStartPos is
		// not found, and the start falls back to this object's position.
		m_playerStartPos = casinoBg.transform.FindChild("PlayerStartPos");
		foreach (Transform root in casinoBg.transform.GetComponentsInChildren<Transform>(true))
		{
			if (root.name == "DealerPos")
			{
				m_dealerPoses.AddRange(root.GetChildren(true));
			}
		}
	}
	#endregion

	#region drop chips and monitors
	/// <summary>
	/// One chip for each drop the server reports, on the drop points in turn.
	/// </summary>
	protected void setDropChip()
	{
		if (m_dropChipRoot == null || m_dropChipRoot.childCount == 0)
		{
			return;
		}
		List<DropInfo> dropInfos = Singleton<ServerDataManager>.I.dropInfos;
		for (int i = 0; i < dropInfos.Count; ++i)
		{
			DropChipView view = null;
			// Drops go round the points in turn: with 3 points and 5 drops, the drops land on
			// points 0, 1, 2, 0, 1, so one point can hold more than one chip.
			Util.GetResourceObject(ref view, "Prefabs/View/Casino/DropChipView", m_dropChipRoot.GetChild(i % m_dropChipRoot.childCount), Vector3.zero);
			view.setData(dropInfos[i]);
			m_dropChipViews.Add(view);
		}
	}

	public void RemoveDropChipViews(List<DropChipView> removeList)
	{
		foreach (DropChipView view in removeList)
		{
			// removeList must not be m_dropChipViews itself, because removing from a List while
			// iterating it with foreach throws.
			m_dropChipViews.Remove(view);
			Destroy(view.gameObject);
		}
	}

	protected void createMonitorPos()
	{
		// One monitor is created for each entry in m_monitorPosMap, and each is kept in
		// m_monitors.
		foreach (Transform pos in m_monitorPosMap.Values)
		{
			GameObject monitor = null;
			CasinoMonitorView.Create(ref monitor, pos);
			m_monitors.Add(monitor);
		}
	}
	#endregion

	protected void setRenderQueue(GameObject target, Dictionary<string, ResortBgView.MaterialInfo> materialInfoMap)
	{
		foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				ResortBgView.MaterialInfo info;
				// Unity appends " (Instance)" to an instanced material's name, so the suffix is
				// cut before the lookup: "Floor (Instance)" looks up "Floor". These are shared
				// materials, so a new queue affects every renderer that uses them.
				if (material != null && materialInfoMap.TryGetValue(Regex.Replace(material.name, @" \(Instance\)$", string.Empty), out info) && info.availableRenderQueue)
				{
					material.renderQueue = info.renderQueue;
				}
			}
		}
	}
}
