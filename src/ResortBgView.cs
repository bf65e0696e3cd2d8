/*
 * Builds and runs the 3D resort background. Init fetches prefabs from the asset bundle manager.
 * CreateBg then instantiates the background and walks its children by name to register partitions,
 * building and decoration positions, bus stops, sea tiles, ports, the volcano and the gulls, and
 * RefreshColumns groups the registered objects into depth columns. Child names pick the parser and
 * carry numeric ids, and the Button names set here are split on '_' to route taps. Afterwards
 * callers push state in through Refresh, SetPartitionState, the position-effect and shark methods,
 * while the host calls OnUpdate each frame for fading, pulsing alphas, wave sounds, volcano timing
 * and sea taps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class ResortBgView : MonoBehaviour
{
	/// <summary>
	/// Bus stop model position ids that ParseBusstop builds from the ferry-style prefab instead of
	/// the normal one; Refresh always adds the ferry one to the visible set.
	/// </summary>
	public readonly static int FERRY_PORT_BUSSTOP_MODEL_POS_ID	= 30101;
	public readonly static int AIR_PORT_BUSSTOP_MODEL_POS_ID	= 30201;

	/// <summary>
	/// Value m_selectPartitionId holds while nothing is selected; DeactiveSelectedPartition writes
	/// it back.
	/// </summary>
	private const int SELECT_PARTICLE_ID_NONE = -1;

	/// <summary>
	/// 空港のモデルがある飛行機のID. Curtisが最初、Cessnaが最後
	/// </summary>
	public enum AirPortViewId
	{
		Curtis = 1,
		Cessna = 3,
	}

	/// <summary>
	/// フェリー乗り場のモデルがある最後のフェリーのID
	/// </summary>
	public enum FerryPortViewId
	{
		Paradis = 3,
	}

	public const int BEACH_POS_OFFEST = 10000;
	public const int SEA_POS_OFFEST = 20000;

	/// <summary>
	/// Deco position ids carry their category above the thousands: ParseOpenPartition takes
	/// (int)(id × 0.0001), so 40012 lands in category 4 (land) and 90003 in 9 (sky).
	/// </summary>
	public const int LAND_DECO_POS_CATEGORY	= 4;
	public const int BEACH_DECO_POS_CATEGORY = 5;
	public const int SEA_DECO_POS_CATEGORY = 6;
	public const int SEA_MOVE_DECO_POS_CATEGORY = 7;
	public const int SEA_DEEP_DECO_POS_CATEGORY = 8;
	public const int SKY_DECO_POS_CATEGORY = 9;

	public enum NigiyakashiKind
	{
		My,
		Friend,
	}

	/// <summary>
	/// Direction filter for GetNearPos; each kind keeps only candidates lying on that side of the
	/// current position.
	/// </summary>
	public enum NearPosKind
	{
		Top,
		Right,
		Left,
		Bottom,
	}

	public enum BuildingPosSize
	{
		Middle,	// 中サイズ	2x2
		Learge,	// 大サイズ	4x4
	}

	/// <summary>
	/// GetNearPos returns this when no candidate qualifies; NodeObject also uses it as its default
	/// buildingPos, which availableBuildingPos reads as no position.
	/// </summary>
	public const int INVALID_NEAR_POS = -1;

	/// <summary>
	/// Suppliers Refresh calls on every run for the current user and item map; SetDelegate stores
	/// them, and Refresh does nothing while the user delegate is null.
	/// </summary>
	public delegate User GetUserDelegate();
	public delegate Dictionary<int, UserItem> GetUserItemDelegate();

	/// <summary>
	/// Handles ParsePartition gathers for one partition: the three state subtrees SetPartitionState
	/// toggles, the cursor shown while selected, the rough object that anchors the
	/// UserPartitionView, and the lock and unlocked signboards whose renderers Refresh switches.
	/// </summary>
	public class PartitionView
	{
		public Transform	openObj;
		public Transform	cursor;
		public Transform	selectCollider;

		public Transform	progObj;
		public Transform	closedObj;
		public GameObject	signbordLockObj;
		public GameObject	signbordUnlockedObj;
		public GameObject	roughObj = null;
	}

	/// <summary>
	/// Pairs a bus stop position id with its transform, for the intersection lists and map exposed
	/// as properties.
	/// </summary>
	public class Intersection
	{
		public int			id;				// busstop pos id
		public Transform	transform;

		public Intersection(int id, Transform transform)
		{
			this.id				= id;
			this.transform		= transform;
		}
	}

	/// <summary>
	/// Highlight for one building or decoration position during placement: an arrow plus the planes
	/// whose _Alpha UpdateBuildingPosEffects pulses. A middle or deco position uses its own plane;
	/// a large position uses the planes of the middle positions it covers.
	/// </summary>
	private class BuildingPosEffect
	{
		public List<GameObject> planes;
		public GameObject		arrow;

		/// <summary>
		/// The arrow is activated or deactivated, but planes only have their renderer toggled, so
		/// the plane objects stay active and keep their colliders and buttons.
		/// </summary>
		public void SetActive(bool active)
		{
			if (arrow != null)
			{
				arrow.SetActive(active);
			}

			foreach (GameObject plane in planes)
			{
				if (plane.GetComponent<Renderer>() != null)
				{
					plane.GetComponent<Renderer>().enabled = active;
				}
			}
		}
	}

	/// <summary>
	/// Waiting line at one bus stop: posObject is the stop position, modelObject the bus stop model
	/// shown there, and the characters in m_entryList stand in slots along +x in arrival order.
	/// </summary>
	public class BusstopInfo
	{
		private const float NORMAL_ADD_Z = -1.0f;
		private const float NORMAL_ADD_X = 1.0f;

		private const float FERRY_ADD_Z = -0.5f;
		private const float FERRY_ADD_X = -0.125f;

		private const int BUSSTOP_ENTRY_MAX = 5;

		public GameObject		posObject;
		public GameObject		modelObject;

		private List<ResortCharaView>	m_entryList = new List<ResortCharaView>();

		public BusstopInfo(GameObject posObject, GameObject modelObject)
		{
			this.posObject = posObject;
			this.modelObject = modelObject;
		}
		/// <summary>
		/// Slot for the next arrival, one past the current end of the line.
		/// </summary>
		public Vector3 GetPos()
		{
			return GetPos(m_entryList.Count);
		}
		/// <summary>
		/// Slot for line index no: one unit along +x per index and one unit toward -z from the
		/// stop. For a stop at (10, 0, 5), index 2 gives (12, 0, 4).
		/// </summary>
		public Vector3 GetPos(int no)
		{
			int entryNo = no;

			float add_z = NORMAL_ADD_Z;
			float add_x = entryNo * NORMAL_ADD_X;

			return new Vector3(posObject.transform.position.x + add_x, posObject.transform.position.y, posObject.transform.position.z + add_z);
		}
		/// <summary>
		/// Appends the character and returns its index, which is the slot to pass to GetPos(int).
		/// </summary>
		public int Entry(ResortCharaView view)
		{
			m_entryList.Add(view);
			return (m_entryList.Count - 1);
		}
		/// <summary>
		/// After removal every remaining character is told its new index through MoveBusstop,
		/// closing the gap: with A, B, C waiting, removing A moves B to slot 0 and C to slot 1.
		/// </summary>
		public void Remove(ResortCharaView view)
		{
			m_entryList.Remove(view);
			for (int i = 0; i < m_entryList.Count; ++i)
			{
				m_entryList[i].MoveBusstop(i);
			}
		}
		/// <summary>
		/// True while fewer than BUSSTOP_ENTRY_MAX (5) characters wait; Entry does not test this
		/// itself.
		/// </summary>
		public bool IsBusstopEntry()
		{
			return (m_entryList.Count < BUSSTOP_ENTRY_MAX);
		}
	}

	/// <summary>
	/// One spawned shark with the reward given to CreateShark; oldShakeIn starts false there.
	/// </summary>
	public class SharkInfo
	{
		public SharkView	sharkView;
		public int			reward;
		public bool			oldShakeIn;
	}

	/// <summary>
	/// A band of objects at similar depth that fade together when the camera comes near.
	/// RefreshColumns fills objects and UpdateObjectTransparent picks the alpha from z.
	/// </summary>
	private class ColumnNode
	{
		private const float		m_hitRange	= 1f;
		public float			z;

		public List<NodeObject>	objects		= new List<NodeObject>();
		/// <summary>
		/// Last alpha pushed to the objects; both alpha methods return early when asked for the
		/// same value again.
		/// </summary>
		private float			m_alpha		= 1f;

		/// <summary>
		/// An object taking part in column fading; buildingPos and partitionView record which
		/// position and partition it was parsed from.
		/// </summary>
		public class NodeObject
		{
			public GameObject	gameObject;
			public int			buildingPos;
			public PartitionView	partitionView = null;

			public NodeObject(GameObject gameObject, BuildingPosSize buildingPosSize = BuildingPosSize.Middle, PartitionView partiotionView = null, int buildingPos = INVALID_NEAR_POS)
			{
				this.gameObject		= gameObject;
				this.buildingPos	= buildingPos;
				this.partitionView	= partiotionView;
			}
			public bool availableBuildingPos
			{
				get { return (buildingPos != INVALID_NEAR_POS); }
			}
		}

		/// <summary>
		/// Sets a value the update never passes (it uses 0 to 1), so the next alpha call cannot hit
		/// the equality short cut and reapplies to every object.
		/// </summary>
		public void Refresh()
		{
			m_alpha = -1f;
		}
		/// <summary>
		/// Inclusive test of ±m_hitRange around the column's z: a column at 10 takes objects from 9
		/// to 11.
		/// </summary>
		public bool IsHit(float z)
		{
			float minZ = this.z - m_hitRange;
			float maxZ = this.z + m_hitRange;
			return (minZ <= z && z <= maxZ);
		}
		/// <summary>
		/// Walks each node's ResortObjectView components, including those on inactive children, and
		/// sets the alpha on each.
		/// </summary>
		public void ActiveTransparent(float alpha)
		{
			if (m_alpha == alpha)
			{
				return;
			}

			foreach (NodeObject nodeObject in objects)
			{
				if (nodeObject.gameObject == null)
				{
					// nodeObject.gameObject はデストロイされる事がある
					continue;
				}

				ResortObjectView[] views = nodeObject.gameObject.transform.GetComponentsInChildren<ResortObjectView>(true);

				foreach (ResortObjectView view in views)
				{
					view.SetAlpha(alpha);
				}
			}

			m_alpha = alpha;
		}
		/// <summary>
		/// Same walk as ActiveTransparent; the update calls it with 1 to restore full opacity.
		/// </summary>
		public void DeactiveTransparent(float alpha)
		{
			if (m_alpha == alpha)
			{
				return;
			}

			foreach (NodeObject nodeObject in objects)
			{
				if (nodeObject.gameObject == null)
				{
					// nodeObject.gameObject はデストロイされる事がある
					continue;
				}

				ResortObjectView[] views = nodeObject.gameObject.transform.GetComponentsInChildren<ResortObjectView>(true);

				foreach (ResortObjectView view in views)
				{
					view.SetAlpha(alpha);
				}
			}

			m_alpha = alpha;
		}
	}

	/// <summary>
	/// Render queue override for one material name; -1 means the queue is left as it is.
	/// </summary>
	public class MaterialInfo
	{
		public int renderQueue;

		public MaterialInfo(int renderQueue = -1)
		{
			this.renderQueue = renderQueue;
		}

		public bool availableRenderQueue { get { return (renderQueue != -1); } }
	}

	/// <summary>
	/// Options given to Init; useSignbord makes ParseClosedPartition build lock and unlocked
	/// signboards.
	/// </summary>
	public class Config
	{
		public bool useSignbord = false;
	}

	public Transform	ferryRoot
	{
		get { return m_ferryRoot; }
	}

	public List<Transform> ferryPoints
	{
		get { return m_ferryPoints; }
	}

	public List<Transform> bikiniCharaAppearancePoints
	{
		get { return m_bikiniCharaAppearancePoints; }
	}
	public List<Transform> visitorCharaAppearancePoints
	{
		get { return m_visitorCharaAppearancePoints; }
	}
	public List<Transform> rivalCharaAppearancePoints
	{
		get { return m_rivalCharaAppearancePoints; }
	}
	public List<Transform> otherCharaAppearancePoints
	{
		get { return m_otherCharaAppearancePoints; }
	}
	public List<Transform> carAppearancePoints
	{
		get { return m_carAppearancePoints; }
	}

	public Transform ferryOutsidePoint
	{
		get { return m_ferryOutsidePoint; }
	}

	public Transform ferryInPoint
	{
		get { return m_ferryInPoint; }
	}

	public Transform getOffFerryAppearancePoint
	{
		get { return m_getOffFerryAppearancePoint; }
	}

	public Transform getOffFerryPoint
	{
		get { return m_getOffFerryPoint; }
	}

	public int	selectPartitionId
	{
		get { return m_selectPartitionId; }
	}

	public GameObject headOfficeRoot
	{
		get { return m_headOfficeRoot; }
	}

	public List<Intersection>	topIntersections
	{
		get { return m_topIntersections; }
	}
	public List<Intersection>	middleIntersections
	{
		get { return m_middleIntersections; }
	}
	public List<Intersection>	bottomIntersections
	{
		get { return m_bottomIntersections; }
	}
	public Dictionary<int,Intersection>	intersectionMap
	{
		get { return m_intersectionMap; }
	}

	public Dictionary<int,Transform>	landDecorationBuildingPositions
	{
		get { return m_landDecorationBuildingPositions; }
	}

	public Dictionary<int,Transform>	beachDecorationBuildingPositions
	{
		get { return m_beachDecorationBuildingPositions; }
	}

	public Dictionary<int, Transform> seaDecorationBuildingPositions
	{
		get { return m_seaDecorationBuildingPositions; }
	}

	public Dictionary<int, Transform> seaMoveDecorationBuildingPositions
	{
		get { return m_seaMoveDecorationBuildingPositions; }
	}

	public Dictionary<int, Transform> seaDeepDecorationBuildingPositions
	{
		get { return m_seaDeepDecorationBuildingPositions; }
	}

	public Dictionary<int, Transform> skyDecorationBuildingPositions
	{
		get { return m_skyDecorationBuildingPositions; }
	}

	public Dictionary<int,Transform>	middleBuildingPositions
	{
		get { return m_middleBuildingPositions; }
	}

	public Dictionary<int,Transform>	leargeBuildingPositions
	{
		get { return m_leargeBuildingPositions; }
	}

	public Dictionary<int, Transform> buildingPositions
	{
		get { return m_buildingPositions; }
	}

	public Dictionary<int, Transform> decorationBuildingPositions
	{
		get { return m_decorationBuildingPositions; }
	}

	public Dictionary<int,Transform>	busstopPositions
	{
		get { return m_busstopPositions; }
	}

	/// <summary>
	/// Null for an id that ParseBusstop never registered.
	/// </summary>
	public Transform GetBusStopPosition(int busstopId)
	{
		if (!m_busstopPositions.ContainsKey(busstopId))
		{
			return null;
		}
		return m_busstopPositions[busstopId];
	}

	public Dictionary<int, BusstopInfo>	busstopInfoMap
	{
		get { return m_busstopInfoMap; }
	}

	public Vector3 ferryPortPos
	{
		get { return m_ferryPortRoot.transform.position; }
	}

	public Vector3 airPortPos
	{
		get { return m_airportRoot.transform.position; }
	}

	/// <summary>
	/// Each read destroys the previous tap effect object and loads a fresh one under
	/// m_volcanoEffectRoot, so two reads leave only the second instance.
	/// </summary>
	public GameObject VolcanoTap
	{
		get {
            if (m_volcanoTap != null)
            {
                Destroy(m_volcanoTap);
                m_volcanoTap = null;
            }
			Util.GetResourceGameObject(ref m_volcanoTap, "Prefabs/Effect/Volcano/VolcanoTap", m_volcanoEffectRoot);
			return m_volcanoTap;
		}
	}

	/// <summary>
	/// Partition id to its PartitionView, filled by ParsePartition from the part_ child names.
	/// </summary>
	protected Dictionary<int, PartitionView>	m_partitionMap = new Dictionary<int, PartitionView>();
	/// <summary>
	/// Turf objects by position id from turf_pos_ children; RefreshTurfActive hides the turf under
	/// occupied positions.
	/// </summary>
	protected Dictionary<int, CullingObjView>	m_turfMap = new Dictionary<int, CullingObjView>();
	protected Transform						m_buildingPositionObj;

	protected Transform						m_partitionPosObj;

	protected Transform						m_yashiPositionObj;		// 宿

	protected Transform						m_selectPartitionObj;	// 選択中のパーティション

	protected Transform						m_partitionObj = null;	// パーティションのbigジャンル

	protected GameObject					m_resResortBg = null;				//!< 海リゾートBG
	protected GameObject					m_resResortInTheSea = null;				//!< 海に入ったところの画
	protected GameObject					m_resResortSea = null;				//!< 海リゾートのBG部分

	protected Dictionary<int,UserPartitionView> m_userPartitionViewMap = new Dictionary<int, UserPartitionView>();

	[SerializeField] protected List<Transform>	m_blueYachtPoints;
	[SerializeField] protected List<Transform>	m_redYachtPoints;

	[SerializeField] protected Transform				m_ferryRoot;			//!< フェリー
	[SerializeField] protected List<Transform>			m_ferryPoints;			//!< フェリーが発着する地点

	[SerializeField] protected List<Transform>	m_trashAppearancePoints;
	[SerializeField] protected List<Transform>	m_bikiniCharaAppearancePoints;
	[SerializeField] protected List<Transform>	m_visitorCharaAppearancePoints;
	[SerializeField] protected List<Transform>	m_rivalCharaAppearancePoints;
	[SerializeField] protected List<Transform>	m_otherCharaAppearancePoints;
	[SerializeField] protected List<Transform>	m_carAppearancePoints;
	[SerializeField] protected Transform				m_ferryOutsidePoint;	//!< フェリーの外側ポイント
	[SerializeField] protected Transform				m_ferryInPoint;	//!< フェリーの内側ポイント
	[SerializeField] protected Transform				m_getOffFerryAppearancePoint;	//!< 下船出現ポイント
	[SerializeField] protected Transform				m_getOffFerryPoint;	//!< 下船ポイント

	[SerializeField] protected GameObject		m_seaLightRoot;			//!< 海上の灯り

	[SerializeField] protected Transform		m_sharkRoot;			//!< サメ
	[SerializeField] public Transform		m_krakenRoot;			//!< 怪獣
	/// <summary>
	/// Shark per position index, the child index of m_sharkRoot used in CreateShark. DestroyShark
	/// leaves the entry in place; CreateShark overwrites it.
	/// </summary>
	private Dictionary<int, SharkInfo>	m_sharkInfoMap = new Dictionary<int, SharkInfo>();
	private KrakenView						m_krakenView = new KrakenView();

	//!< パーティション選択表示
	[SerializeField] protected float		m_selectPartitionAlphaMin				= 0.15f;
	/// <summary>
	/// The cursor alpha runs between min and max at speed per second, reversing at each end: 0.50
	/// down to 0.15 at 0.25 takes 1.4 seconds.
	/// </summary>
	[SerializeField] protected float		m_selectPartitionAlphaMax				= 0.50f;
	[SerializeField] protected float		m_selectPartitionAlphaSpeed				= 0.25f;

	//!< 建物位置表示
	[SerializeField] protected float		m_selectBuildingAlphaMin				= 0.05f;
	/// <summary>
	/// Same bouncing rule for position planes: 0.05 to 0.25 at 0.20 per second is one second per
	/// sweep.
	/// </summary>
	[SerializeField] protected float		m_selectBuildingAlphaMax				= 0.25f;
	[SerializeField] protected float		m_selectBuildingAlphaSpeed				= 0.20f;

	/// <summary>
	/// Partition whose cursor is shown, or SELECT_PARTICLE_ID_NONE.
	/// </summary>
	protected int							m_selectPartitionId						= SELECT_PARTICLE_ID_NONE;
	[SerializeField] protected GameObject				m_trashCanRoot;			//!< ゴミ箱
	[SerializeField] protected GameObject				m_headOfficeRoot;		//!< 本社一位の看板
	[SerializeField] public Transform					m_crossingOutTop;		//!< 見切切る方の灰色な枠(上
	[SerializeField] public Transform					m_crossingOutBottom;	//!< 見切切る方の灰色な枠(下

	protected Transform							m_selectPartition;
	/// <summary>
	/// Current pulsing values, changed by OnUpdate and UpdateBuildingPosEffects.
	/// </summary>
	protected float								m_selectPartitionAlpha					= 0.0f;
	protected float								m_selectBuildingAlpha					= 0.0f;

	protected List<Intersection>				m_topIntersections = new List<Intersection>();
	protected List<Intersection>				m_middleIntersections = new List<Intersection>();
	protected List<Intersection>				m_bottomIntersections = new List<Intersection>();
	protected Dictionary<int,Intersection>		m_intersectionMap = new Dictionary<int, Intersection>();

	protected Dictionary<int,Transform>			m_landDecorationBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int,Transform>			m_beachDecorationBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int, Transform> m_seaDecorationBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int, Transform> m_seaMoveDecorationBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int, Transform> m_seaDeepDecorationBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int, Transform> m_skyDecorationBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int,Transform>			m_middleBuildingPositions = new Dictionary<int, Transform>();
	protected Dictionary<int,Transform>			m_leargeBuildingPositions = new Dictionary<int, Transform>();
	/// <summary>
	/// Middle and large building positions together, keyed by position id.
	/// </summary>
	protected Dictionary<int,Transform>			m_buildingPositions = new Dictionary<int, Transform>();
	/// <summary>
	/// Every decoration position that ParseOpenPartition sorted into a known category.
	/// </summary>
	protected Dictionary<int,Transform>			m_decorationBuildingPositions = new Dictionary<int, Transform>();

	/// <summary>
	/// Building position highlights; decoration highlights live in the next map, and
	/// StopBuildingPosEffects turns off both.
	/// </summary>
	private Dictionary<int,BuildingPosEffect>	m_buildingPosEffectMap = new Dictionary<int, BuildingPosEffect>();
	private Dictionary<int, BuildingPosEffect> m_decorationPosEffectMap = new Dictionary<int, BuildingPosEffect>();

	[SerializeField] protected GameObject			m_casinoTrophyRoot;		//!< カジノトロフィー

	/// <summary>
	/// Bus stop id to its position transform and to its line info; ParseBusstop fills both
	/// together.
	/// </summary>
	protected Dictionary<int,Transform>				m_busstopPositions = new Dictionary<int, Transform>();
	protected Dictionary<int,BusstopInfo>			m_busstopInfoMap = new Dictionary<int, BusstopInfo>();

	[SerializeField] protected GameObject			m_busstopPosesRoot;
	[SerializeField]	protected List<Transform>	m_bikiniChara1002Points;
	[SerializeField]	protected List<Transform>	m_bikiniChara1003Points;

	[SerializeField] protected GameObject			m_ferryPortRoot;
	[SerializeField] protected GameObject			m_airportRoot;

	[SerializeField] protected GameObject			m_areaKanbanTunnelRoot;
	[SerializeField] protected GameObject			m_areaKanbanBridgeRoot;

	[SerializeField] protected GameObject			m_volcanoRoot;
	[SerializeField] protected Transform			m_volcanoEffectRoot;
	[SerializeField] protected GameObject			m_volcanoCoinRoot;
	[SerializeField] protected GameObject			m_volcanoCoinEffect;
	protected GameObject		m_volcanoTap;
	protected GameObject		m_volcanoEffect;
	protected GameObject		m_volcanoEffectFirst;
	protected int				m_volcanoLevel;

	/// <summary>
	/// All objects that join column fading, collected during parsing and grouped by RefreshColumns.
	/// </summary>
	private List<ColumnNode.NodeObject>	m_resortObjects = new List<ColumnNode.NodeObject>();
	protected Camera					m_articleCamera;
	protected Camera					m_articleRayCamera;
	protected Camera					m_camera2d;

	protected List<WaveView>			m_waveViews = new List<WaveView>();
	protected GameObject				m_tmpWaterSurfaceEffect = null;
	protected List<GameObject>			m_waterSurfaceEffect = new List<GameObject>();

	[SerializeField] protected Transform	m_uminekoRoot;
	[SerializeField] protected Transform[]	m_uminekoWalkRoot;
	[SerializeField] public Transform	m_decoLightRoot;
	[SerializeField] public Transform	m_decoRoadRoot;
	/// <summary>
	/// Last bus stop model ParseBusstop instantiated; OnDestroy destroys it.
	/// </summary>
	private GameObject	m_busstopObject = null;
	private GameObject	m_douroEnseki = null;
	private Shader		m_albedoShader;

	//!< 透過オブジェクトの管理
	[SerializeField]	private List<ColumnNode>	m_resortColumns = new List<ColumnNode>();
	private int		m_currentTransparentColumn = -1;

	/// <summary>
	/// Camera-to-column z distances for fading: at or below the end value a column is fully faded,
	/// from end to start it fades in steps, and from start on it is opaque.
	/// </summary>
	[SerializeField]	protected float	m_transparentStartDiff = 26f;
	[SerializeField]	protected float	m_transparentEndDiff = 23f;

	//!< マテリアルの管理
	protected Dictionary<string, MaterialInfo>	m_materialInfoMap	= new Dictionary<string, MaterialInfo>()
	{
		{ "beach"			, new MaterialInfo(1007) },
		{ "arechi_v02"		, new MaterialInfo(1000) },
		{ "car_road"		, new MaterialInfo(1002) },
		{ "arechi"			, new MaterialInfo(1000) },
		{ "r_w_way_052101"	, new MaterialInfo(1009) },
		{ "River"			, new MaterialInfo(1005) },
		{ "river_side"		, new MaterialInfo(1004) },
		{ "stone_river"		, new MaterialInfo(1004) },
		{ "resort_rock_A"	, new MaterialInfo(1004) },

		// 海リゾートBG
		{ "sea_all_kari"	, new MaterialInfo(2999) },
		{ "beach_far"		, new MaterialInfo(1001) },
		{ "beach_2_M"		, new MaterialInfo(1001) },
		{ "sea_all_far"		, new MaterialInfo(1002) },
		{ "lambert176"		, new MaterialInfo(2999) },
		{ "lambert145"		, new MaterialInfo(2998) },

		{ "c_road"			, new MaterialInfo(1002) },
		{ "grass_oku"		, new MaterialInfo(1007) },
		{ "seaside_road_M"	, new MaterialInfo(1009) },
		{ "arech_E"			, new MaterialInfo(1002) },
		{ "arech_F"			, new MaterialInfo(1002) },
		{ "road_sakaime"	, new MaterialInfo(1009) },
		{ "road_sakaime02"	, new MaterialInfo(1009) },
		{ "front_shibafu"	, new MaterialInfo(1009) },
		{ "walking_way_loop_M"	, new MaterialInfo(1009) },
		{ "shibafu_loop_M"	, new MaterialInfo(1003) },
		{ "shibafu_loop_2_M"	, new MaterialInfo(1003) },

		{ "sea_bed_back"	, new MaterialInfo(1010) },
		{ "sea_bed_ground"	, new MaterialInfo(1011) },
	};

	protected GameObject		m_myNigiyakashiRoot;	// 自分の賑やかし
	protected GameObject		m_friendNigiyakashiRoot;	// フレンドの賑やかし

	protected AirPortView		m_airPortView;
	protected FerryPortView		m_ferryPortView;
	protected InteractableView	m_ferryPortSubObj;
	protected List<Transform>	m_inTheSeaRoot = new List<Transform>();
	protected GameObject		m_airportClose;
	protected GameObject		m_airportOpen;

	[SerializeField] protected Transform			m_lightRoot;
	protected GameObject				m_lightObj = null;
	public	Transform[]					m_categoryOfficeRoot = new Transform[Building.CATEGORY_NUM];
	public	GameObject[]				m_categoryKanban = new GameObject[Building.CATEGORY_NUM];

	private GameObject			m_prefabResortBg = null;

	protected UminekoEggView			m_uminekoEggView;
	protected UminekoView				m_uminekoView;

	/// <summary>
	/// SetLightGroup sorts light children into groups by (number − light_no) / light_model_digit,
	/// so 1023 and 1025 both fall in group 2.
	/// </summary>
	private int					light_no = 1000;
	private int					light_model_digit = 10;

	private GameObject		m_resSeaLight;				//!< 海上の灯り

	private GameObject		m_resBuildingArrow;			//!< 各建物の上の矢印

	private GameObject		m_resShark;					//!< サメ
	private GameObject		m_resKraken;					//!< クラーケン

	private GameObject		m_resUserPartitionView;		//!< 表示中プレハブ

	private GameObject		m_resSignbordLock;			//!< 看板解放条件
	private GameObject		m_resSignbordUnlocked;		//!< 看板解放
	private GameObject		m_resSignbordLock2;
	private GameObject		m_resSignbordUnlocked2;
	private GameObject		m_resSignbordLock3;
	private GameObject		m_resSignbordUnlocked3;
	private GameObject		m_resSignbordUpgrade;		//!< 建物の看板

	private GameObject		m_resYacht;					//!< ヨット

	private GameObject		m_resTrashCanR;				//!< ゴミ箱 赤
	private GameObject		m_resTrashCanB;				//!< ゴミ箱 青
	private GameObject		m_resTrashBinA;				//!< ゴミ箱 A
	private GameObject		m_resTrashBinB;				//!< ゴミ箱 B
	private GameObject		m_resTrashDriftwood;		//!< 流木

	private GameObject		m_resBusstop;				//!< バス停

	private GameObject		m_resFerryBusstop;

	private GameObject		m_resFerryPort;

	private GameObject		m_resFerryPortB;

	private GameObject		m_resVolcano;

	protected GameObject[]	m_resBuildingKanban = new GameObject[Building.CATEGORY_NUM];

	private Config	m_config;

	/// <summary>
	/// Flight list given to Init; when null, the port refresh methods read the server data
	/// manager's list instead.
	/// </summary>
	private List<UserPlaneFerry> m_userPlaneFerries;
	/// <summary>
	/// Partitions given to Init; Refresh reads them for bus stops and SetLightGroup for
	/// per-partition lights.
	/// </summary>
	private List<Partition>	m_partitions;

	private GameInformationView.GameInformationViewCallback	m_gameInformationViewCallback = null;

	[SerializeField] private ResortAirplaneCtrl		m_airplaneCtrl = null;

	private GetUserDelegate			m_getUserDelegate;
	private GetUserItemDelegate		m_getUserItemDelegate;

	/// <summary>
	/// Planes whose material _Alpha UpdateBuildingPosEffects pulses; each Play call clears and
	/// rebuilds it.
	/// </summary>
	private List<GameObject> m_userBuildingEffectObjects = new List<GameObject>();
	/// <summary>
	/// Set by the Play methods and cleared by StopBuildingPosEffects; it gates the pulse and makes
	/// a second decoration Play return early.
	/// </summary>
	private bool m_buildingPosEffectEnabled = false;

	/// <summary>
	/// Time.time at which OnUpdate next plays the waves.
	/// </summary>
	private float m_waveSoundTimer;

	private GameObject		m_casinoLeagueTrophy;
	private string			m_league = string.Empty;

	private IEnumerator		m_createSharkEnumrator;
	private Action			m_onTapAction;
	/// <summary>
	/// Set in CreateBg when the volcano cannot be tapped yet; OnUpdate then starts volcanoWait once
	/// and clears it.
	/// </summary>
	private bool			m_waitVolcanoEffect;

	/// <summary>
	/// Null for partitions without a rough object, since AddUserPartitonView only runs for those.
	/// </summary>
	public UserPartitionView GetUserPartitionView(int partitionId)
	{
		if (m_userPartitionViewMap.ContainsKey(partitionId))
		{
			return m_userPartitionViewMap[partitionId];
		}
		return null;
	}
	/// <summary>
	/// Looked up once; AttachFixedBikiniCharaShader assigns it to shared materials.
	/// </summary>
	private void Awake()
	{
		m_albedoShader = Shader.Find("Custom/Albedo");
	}

	/// <summary>
	/// Shows or hides every bus stop model at once, regardless of which ones Refresh chose.
	/// </summary>
	public void SetBusstopActive(bool active)
	{
		foreach (BusstopInfo busstopInfo in m_busstopInfoMap.Values)
		{
			if (busstopInfo.modelObject)
			{
				busstopInfo.modelObject.SetActive(active);
			}
		}
	}

	/// <summary>
	/// Shows exactly the listed stops and hides all others. An empty list returns before anything
	/// is hidden, so the current set stays; ids without an entry are skipped.
	/// </summary>
	public void RefreshBusstopInt(List<int> busstops)
	{
		if (busstops.Count == 0 )
		{
			return;
		}

		foreach (BusstopInfo busstopInfo in m_busstopInfoMap.Values)
		{
			if (busstopInfo.modelObject)
			{
				busstopInfo.modelObject.SetActive(false);
			}
		}

		foreach (int id in busstops)
		{
			BusstopInfo busstopInfo;
			if (!m_busstopInfoMap.TryGetValue(id, out busstopInfo))
			{
				continue;
			}

			if (busstopInfo.modelObject)
			{
				busstopInfo.modelObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Takes comma-separated ids; each piece must parse as an int or int.Parse throws. Null or
	/// empty input changes nothing.
	/// </summary>
	public void RefreshBusstop(string busstop)
	{
		if (string.IsNullOrEmpty(busstop))
		{
			return;
		}
		List<int> busstopInts = new List<int>();

		string[] busstopAry = busstop.Split(',');
		foreach (string str in busstopAry)
		{
			busstopInts.Add(int.Parse(str));
		}

		RefreshBusstopInt(busstopInts);
	}

	/// <summary>
	/// The position child's name is the numeric id. The model is parented at the position's origin,
	/// gets a BtnBusstop_&lt;id&gt; button, and starts hidden because Refresh decides visibility. A
	/// repeated id throws from Dictionary.Add.
	/// </summary>
	private void ParseBusstop(string busstopId, Transform busstopPos)
	{
		int busstopIdInt		= int.Parse(busstopId);
		m_busstopObject = null;
		// The ferry and airport stop positions get the ferry-style model.
		if (busstopIdInt == FERRY_PORT_BUSSTOP_MODEL_POS_ID
				||busstopIdInt == AIR_PORT_BUSSTOP_MODEL_POS_ID)
		{
			m_busstopObject = (GameObject)Instantiate(m_resFerryBusstop);
		}
		else
		{
			m_busstopObject = (GameObject)Instantiate(m_resBusstop);
		}

		m_busstopObject.transform.parent			= busstopPos;
		m_busstopObject.transform.localPosition		= Vector3.zero;
		m_busstopObject.transform.localScale		= Vector3.one;

		var button = m_busstopObject.AddComponent<Button>();
		button.SetBtnName("BtnBusstop_" + busstopId);

		RefreshMaterials(m_busstopObject);
		m_busstopPositions.Add(busstopIdInt, busstopPos);
		m_busstopInfoMap.Add(busstopIdInt, new BusstopInfo(busstopPos.gameObject, m_busstopObject));

		m_busstopObject.SetActive(false);
	}

	/// <summary>
	/// Arrow over a position: put on the ColliderBuilding3D layer, named BuildingArrow_&lt;pos&gt;
	/// with a matching Btn button, and left inactive until a BuildingPosEffect shows it.
	/// </summary>
	private void CreateBuildingArrow(ref GameObject buildingArrow, int buildingPos, Transform parent)
	{
		buildingArrow		= Instantiate(m_resBuildingArrow) as GameObject;
		buildingArrow.name	= "BuildingArrow_" + buildingPos;
		buildingArrow.transform.parent				= parent;
		buildingArrow.transform.localPosition		= Vector3.zero;
		buildingArrow.transform.localScale			= Vector3.one;
		buildingArrow.layer							= GameObjectLayer.ColliderBuilding3D;

		// sharedMaterial is changed, so queue 3001 applies to every user of those material assets,
		// not only this arrow.
		foreach (Renderer renderer in buildingArrow.GetComponentsInChildren<Renderer>(true))
		{
			renderer.sharedMaterial.renderQueue		= 3001;
		}

		var button									= buildingArrow.AddComponent<Button>();
		button.SetBtnName("Btn" + buildingArrow.name);

		buildingArrow.SetActive(false);
	}

	/// <summary>
	/// Sorts the children of a partition's open subtree by name prefix (building_pos_,
	/// learge_building_pos_, deco_pos_, turf_pos_), each followed by a numeric id. The prefix test
	/// strips it with an anchored regex and checks whether the name changed. Registered positions
	/// get their renderer hidden and a highlight effect; building positions also get a BoxCollider
	/// and a BtnBuildingPos_ button on the Collider3D layer.
	/// </summary>
	private void ParseOpenPartition(string partitionId, Transform openObject, PartitionView partitionView)
	{
		List<int>	poses = new List<int>();
		int	childCount = openObject.childCount;

		for (int i = 0; i < childCount; i++)
		{
			Transform child = openObject.GetChild(i);
			string buildingPosId = Regex.Replace(child.name, @"^building_pos_", string.Empty);

			if (buildingPosId != child.name)
			{
				int buildingPosIdInt = int.Parse(buildingPosId);
				poses.Add(buildingPosIdInt);

				if (child.GetComponent<Renderer>())
				{
					child.GetComponent<Renderer>().enabled = false;
				}

				// Dictionary.Add throws on a repeated id, so position ids must be unique across
				// all partitions.
				m_middleBuildingPositions.Add(buildingPosIdInt, child);
				m_buildingPositions.Add(buildingPosIdInt, child);

				// Building positions and sea deco positions join column fading; the other deco
				// categories do not.
				m_resortObjects.Add(new ColumnNode.NodeObject(child.gameObject, BuildingPosSize.Middle,  partitionView, buildingPosIdInt));

				// 建設位置エフェクト
				var buildingPosEffect	= new BuildingPosEffect();

				CreateBuildingArrow(ref buildingPosEffect.arrow, buildingPosIdInt, child);

				buildingPosEffect.planes = new List<GameObject>(){ child.gameObject };
				m_buildingPosEffectMap.Add(buildingPosIdInt, buildingPosEffect);

				child.gameObject.AddComponent<BoxCollider>();
				var button = child.gameObject.AddComponent<Button>();
				button.SetBtnName("BtnBuildingPos_" + buildingPosId);
				child.gameObject.layer = GameObjectLayer.Collider3D;
			}
			else 
			{
				string leargeBuildingPosId = Regex.Replace(child.name, @"^learge_building_pos_", string.Empty);
				if (leargeBuildingPosId != child.name)
				{
					int buildingPosIdInt = int.Parse(leargeBuildingPosId);

					poses.Add(buildingPosIdInt);

					if (child.GetComponent<Renderer>())
					{
						child.GetComponent<Renderer>().enabled = false;
					}

					m_leargeBuildingPositions.Add(buildingPosIdInt, child);
					m_buildingPositions.Add(buildingPosIdInt, child);

					m_resortObjects.Add(new ColumnNode.NodeObject(child.gameObject, BuildingPosSize.Learge,  partitionView, buildingPosIdInt));

					// 建設位置エフェクト
					var buildingPosEffect	= new BuildingPosEffect();

					CreateBuildingArrow(ref buildingPosEffect.arrow, buildingPosIdInt, child);

					buildingPosEffect.planes = new List<GameObject>();

					// A large position highlights the middle planes it covers, found through
					// largeBuildingPosMap. Each listed middle id must already be in
					// m_middleBuildingPositions, or the indexer throws KeyNotFoundException.
					List<int> poses2 = null;
					if (Singleton<ServerDataManager>.I.largeBuildingPosMap.TryGetValue(buildingPosIdInt, out poses2) == true)
					{
						foreach (int pos2 in poses2)
						{
							buildingPosEffect.planes.Add(m_middleBuildingPositions[pos2].gameObject);
						}
					}
					else
					{
						DebugUtil.LogError("");
					}

					m_buildingPosEffectMap.Add(buildingPosIdInt, buildingPosEffect);
				}
				else
				{
					string	decoBuildingPosId = Regex.Replace(child.name, @"^deco_pos_", string.Empty);
					if (decoBuildingPosId != child.name)
					{
						int buildingPosIdInt	= int.Parse(decoBuildingPosId);

						if (child.GetComponent<Renderer>())
						{
							child.GetComponent<Renderer>().enabled = false;
						}
						// The float multiply truncates to the category: 60005 × 0.0001 gives 6, a
						// sea deco position.
						int category = (int)(buildingPosIdInt * 0.0001f);
						switch (category)
						{
						case LAND_DECO_POS_CATEGORY:
							m_landDecorationBuildingPositions.Add(buildingPosIdInt, child);

							m_decorationBuildingPositions.Add(buildingPosIdInt, child);
							break;
						case SEA_DECO_POS_CATEGORY:
							m_resortObjects.Add(new ColumnNode.NodeObject(child.gameObject, BuildingPosSize.Middle,  partitionView, buildingPosIdInt));

							m_seaDecorationBuildingPositions.Add(buildingPosIdInt, child);

							m_decorationBuildingPositions.Add(buildingPosIdInt, child);
							break;
						case BEACH_DECO_POS_CATEGORY:
							m_beachDecorationBuildingPositions.Add(buildingPosIdInt, child);

							m_decorationBuildingPositions.Add(buildingPosIdInt, child);
							break;

						case SEA_MOVE_DECO_POS_CATEGORY:
							m_seaMoveDecorationBuildingPositions.Add(buildingPosIdInt, child);

							m_decorationBuildingPositions.Add(buildingPosIdInt, child);
							break;

						case SEA_DEEP_DECO_POS_CATEGORY:
							m_seaDeepDecorationBuildingPositions.Add(buildingPosIdInt, child);

							m_decorationBuildingPositions.Add(buildingPosIdInt, child);
							break;

						case SKY_DECO_POS_CATEGORY:
							m_skyDecorationBuildingPositions.Add(buildingPosIdInt, child);

							m_decorationBuildingPositions.Add(buildingPosIdInt, child);
							break;

						// continue leaves the switch and goes to the next child, so ids of unknown
						// categories get no highlight either.
						default:
							continue;
						}

						// 建設位置エフェクト
						var buildingPosEffect	= new BuildingPosEffect();
						CreateBuildingArrow(ref buildingPosEffect.arrow, buildingPosIdInt, child);
						buildingPosEffect.planes = new List<GameObject>(){ child.gameObject };
						m_decorationPosEffectMap.Add(buildingPosIdInt, buildingPosEffect);
					}
					else 
					{
						string	turfId = Regex.Replace(child.name, @"^turf_pos_", string.Empty);
						if (turfId != child.name)
						{
							// The component is added and registered before int.Parse runs, so a
							// turf child with a non-numeric suffix still gets culling; only its
							// m_turfMap entry is skipped.
							try
							{
								var culling = child.gameObject.AddComponent<CullingObjView>();

								Singleton<CullingObjectManager>.I.Add(culling);

								m_turfMap.Add(int.Parse(turfId), culling);
							}
							catch (FormatException)
							{
								// マネージャーの作る場所 (無視する)
							}
						}
						else
						{
							DebugUtil.LogError("パースできないIdがあった！");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The per-partition UI view is placed under the rough object with zero local position and
	/// rotation.
	/// </summary>
	private void AddUserPartitonView(int partitionId, Transform parent)
	{
		var userPartitionView = ((GameObject)Instantiate(m_resUserPartitionView)).GetComponent<UserPartitionView>();
		userPartitionView.transform.parent			= parent;
		userPartitionView.transform.localPosition	= Vector3.zero;
		userPartitionView.transform.localEulerAngles= Vector3.zero;
		m_userPartitionViewMap.Add(partitionId, userPartitionView);
	}

	private void AddButtonOfRoughPartition(int partitionId, GameObject roughObj)
	{
	}

	/// <summary>
	/// Takes the first child whose name starts with rough. This runs after ParseClosedPartition, so
	/// a rough child found here replaces the closed one.
	/// </summary>
	private void ParseProgPartition(string partitionId, Transform progObject, PartitionView partitionView)
	{
		int partitionIdInt = int.Parse(partitionId);
		int childCount = progObject.childCount;

		for (int i = 0; i < childCount; i++)
		{
			Transform child = progObject.GetChild(i);

			if (Regex.IsMatch(child.name, @"^rough"))
			{
				partitionView.roughObj	= child.gameObject;
				AddButtonOfRoughPartition(partitionIdInt, child.gameObject);
				break;
			}
		}
	}

	/// <summary>
	/// Records the rough and cursor children of the closed subtree. With useSignbord set, both
	/// signboards are built on the rough object; the unlocked one starts with its renderers off,
	/// and Refresh later decides which board shows.
	/// </summary>
	private void ParseClosedPartition(string partitionId, Transform closedObject, PartitionView partitionView)
	{
		int partitionIdInt	= int.Parse(partitionId);
		int childCount = closedObject.childCount;

		for (int i = 0; i < childCount; i++)
		{
			Transform child = closedObject.GetChild(i);

			if (Regex.IsMatch(child.name, @"^rough"))
			{
				partitionView.roughObj	= child.gameObject;
				AddButtonOfRoughPartition(partitionIdInt, child.gameObject);

				if (m_config.useSignbord)
				{
					Partition partition = Singleton<CasinoApp>.I.GetPartition(partitionIdInt);
					// The first required item's id picks the board pair: 2 and 3 select the
					// alternate prefabs, anything else the default. It stays 1 when the partition
					// is unknown or needs no items.
					int signbordNum = 1;
					if (partition != null)
					{
						foreach (RequiredItem item in partition.requiredItems)
						{
							signbordNum = item.itemId;
							break;
						}
					}

					GameObject lockSignbord = m_resSignbordLock;
					GameObject unlockSignbord = m_resSignbordUnlocked;

					if (signbordNum == 2)
					{
						lockSignbord = m_resSignbordLock2;
						unlockSignbord = m_resSignbordUnlocked2;
					}
					else if (signbordNum == 3)
					{
						lockSignbord = m_resSignbordLock3;
						unlockSignbord = m_resSignbordUnlocked3;
					}

					partitionView.signbordLockObj			= CreateSignbord(partitionIdInt, child, lockSignbord, partitionIdInt.ToString());
					partitionView.signbordUnlockedObj		= CreateSignbord(partitionIdInt, child, unlockSignbord, partitionIdInt.ToString());

					// リソースに合ったものを印ける
					foreach (MeshRenderer meshRenderer in partitionView.signbordUnlockedObj.GetComponentsInChildren<MeshRenderer>(true))
					{
						meshRenderer.GetComponent<Renderer>().enabled	= false;
					}
				}
			}
			else if (Regex.IsMatch(child.name, @"^cursor"))
			{
				partitionView.cursor	= child;
			}
		}
	}

	/// <summary>
	/// Parents the new board under parent with identity local transform, refreshes its shaders,
	/// adds a BtnPartition_&lt;id&gt; button, and renames the object last.
	/// </summary>
	private GameObject CreateSignbord(int partitionId, Transform parent, GameObject prefab, string signbordName)
	{
		GameObject signbord = (GameObject)Instantiate(prefab);
		signbord.transform.parent				= parent;
		signbord.transform.localPosition		= Vector3.zero;
		signbord.transform.localEulerAngles		= Vector3.zero;
		signbord.transform.localScale			= Vector3.one;

		Util.RefreshShader(signbord);

		var button = signbord.AddComponent<Button>();
		button.SetBtnName("BtnPartition_" + partitionId.ToString());


		signbord.name			= signbordName;


		return signbord;
	}

	/// <summary>
	/// Same setup as CreateSignbord for a building upgrade board, with a
	/// BtnUserBuildingUpgrade_&lt;buildingId&gt; button and the fixed name BuildingUpgrade.
	/// </summary>
	public GameObject CreateSignbordUpgrade(Transform parent, int buildingId)
	{
		GameObject signbord = (GameObject)Instantiate(m_resSignbordUpgrade);
		signbord.transform.parent				= parent;
		signbord.transform.localPosition		= Vector3.zero;
		signbord.transform.localEulerAngles		= Vector3.zero;
		signbord.transform.localScale			= Vector3.one;

		Util.RefreshShader(signbord);

		var button = signbord.AddComponent<Button>();
		button.SetBtnName("BtnUserBuildingUpgrade_" + buildingId.ToString());

		signbord.name			= "BuildingUpgrade";


		return signbord;
	}

	/// <summary>
	/// Registers one part_ child. Names are matched anywhere in the string, not as prefixes.
	/// Subtrees with closed in the name are parsed in a first pass and open or prog ones in a
	/// second, so the prog pass can override the rough object. Visibility starts with open on and
	/// the other two off, and the rough object in force at the end receives the UserPartitionView.
	/// </summary>
	private void ParsePartition(string partitionId, Transform partitionObject)
	{
		int	partitionIdInt = int.Parse(partitionId);

		PartitionView partitionView = new PartitionView();
		// Added before any parsing, so a partition with no usable children still has an entry; a
		// duplicate id throws here.
		m_partitionMap.Add(partitionIdInt, partitionView);

		Transform	openObj = null;
		Transform	progObj = null;
		Transform	closedObj = null;

		int	childCount = 0;

		childCount = partitionObject.childCount;

		for (int i = 0; i < childCount; i++)
		{
			Transform child = partitionObject.GetChild(i);

			if (Regex.IsMatch(child.name, @"closed"))
			{
				ParseClosedPartition(partitionId, child, partitionView);
				closedObj	= child;
			}
		}

		for (int i = 0; i < childCount; i++)
		{
			Transform	child = partitionObject.GetChild(i);
			if (Regex.IsMatch(child.name, @"open"))
			{
				ParseOpenPartition(partitionId, child, partitionView);
				openObj	= child;
			}
			else if (Regex.IsMatch(child.name, @"prog"))
			{
				ParseProgPartition(partitionId, child, partitionView);
				progObj	= child;
			}
			else 
			{
				string	busstopPosId = Regex.Replace(child.name, @"^busstop_pos_", string.Empty);
				if (busstopPosId != child.name)
				{
				}
			}
		}

		if (openObj)
		{
			openObj.gameObject.SetActive(true);
		}
		
		if (progObj)
		{
			progObj.gameObject.SetActive(false);
		}

		if (closedObj)
		{
			closedObj.gameObject.SetActive(false);
		}

		if (partitionView.roughObj)
		{
			AddUserPartitonView(partitionIdInt, partitionView.roughObj.transform);
		}

		partitionView.openObj	= openObj;
		partitionView.progObj	= progObj;
		partitionView.closedObj	= closedObj;
	}
	
	/// <summary>
	/// Every direct child of the sea group becomes a tap target on the Ray layer named BtnSea,
	/// which OnUpdate answers with a sound and a splash.
	/// </summary>
	private void ParseSea(Transform seaObject)
	{
		for (int i = 0, childCount = seaObject.childCount; i < childCount; i++)
		{
			Transform child	= seaObject.GetChild(i);
			child.gameObject.layer	= GameObjectLayer.Ray;

			var button = child.gameObject.AddComponent<Button>();
			button.SetBtnName("BtnSea");
		}
	}

	/// <summary>
	/// Each manhole child gets a culling component registered with the culling manager; no
	/// reference is kept here.
	/// </summary>
	private void ParseManhoall(Transform manhoallObject)
	{
		for (int i = 0, childCount = manhoallObject.childCount; i < childCount; i++)
		{
			Transform	child = manhoallObject.GetChild(i);
			var culling = child.gameObject.AddComponent<CullingObjView>();
			Singleton<CullingObjectManager>.I.Add(culling);
		}
	}

	private void ParsedouroEnseki(Transform douroEnsekiObject)
	{
		m_douroEnseki		= douroEnsekiObject.gameObject;
	}

	/// <summary>
	/// Does nothing when no douro_enseki_GP child was found.
	/// </summary>
	public void SetDouroEnsekiActive(bool active)
	{
		if (m_douroEnseki != null)
		{
			m_douroEnseki.SetActive(active);
		}
	}

	/// <summary>
	/// Replaces all trash with trushNum new pieces spread along x. offset is the x distance between
	/// the two appearance points divided by trushNum, and piece i lands between offset × (i + 0.2)
	/// and offset × (i + 0.8) past the first point's local x; with distance 20 and 4 pieces, offset
	/// is 5 and piece 1 falls between 6 and 9. Each piece also moves 2.5 to 5.5 in z.
	/// </summary>
	public void CreateTrash(int trushNum, bool gameInfomationMessageEnabled, int reward)
	{
		// ゴミ箱削除
		int childCount = m_trashCanRoot.transform.childCount;
		// Walking from the last child keeps the remaining indexes valid while destroying.
		for (int i = childCount - 1; i >= 0; i--)
		{
			GameObject.Destroy(m_trashCanRoot.transform.GetChild(i).gameObject);
		}

		float	allRange	= m_trashAppearancePoints[1].position.x - m_trashAppearancePoints[0].position.x;

		float	offset		= allRange / trushNum;

		for (int i = 1; i < trushNum + 1; i++)
		{
			GameObject trash	= null;
			Vector3 trashPos	= m_trashAppearancePoints[0].localPosition;

			trashPos.x			+= (offset * i) + UnityEngine.Random.Range(0.2f * offset,0.8f * offset);
			trashPos.z			+= UnityEngine.Random.Range(-0.5f,2.5f) + 3;

			// 乱数でゴミを生成する
			switch (UnityEngine.Random.Range(0, 5))
			{
			case 0:
				trash			= Instantiate(m_resTrashCanB) as GameObject;
				break;
			case 1:
				trash			= Instantiate(m_resTrashCanR) as GameObject;
				break;
			case 2:
				trash			= Instantiate(m_resTrashBinA) as GameObject;
				break;
			case 3:
				trash			= Instantiate(m_resTrashBinB) as GameObject;
				break;
			case 4:
				trash			= Instantiate(m_resTrashDriftwood) as GameObject;
				break;
			}

			trash.transform.parent				= m_trashCanRoot.transform;
			trash.transform.localPosition		= trashPos;
			trash.transform.localEulerAngles	= new Vector3(0, UnityEngine.Random.Range(0f,359f), 0);

			// The prefab must already carry a Button; its name encodes the slot and the reward.
			trash.transform.GetComponent<Button>()
				.SetBtnName("BtnTrash_" + i.ToString() + "_" + reward.ToString());

		}

		// The alert goes out only when allowed and at least five pieces were placed.
		if (gameInfomationMessageEnabled && trushNum >= 5)
		{
			SendGameInformationMessage(Util.GetString("RESORT_INFORMATION_TEXT_TRUSH_ALERT"), GameInformationView.IconType.None);
		}
	}

	public SharkInfo GetSharkInfo(int pos)
	{
		if (m_sharkInfoMap.ContainsKey(pos))
		{
			return m_sharkInfoMap[pos];
		}
		return null;
	}

	/// <summary>
	/// Spawns a shark under child pos of m_sharkRoot unless a living one is already there;
	/// IsSharkGoOut is true for an empty or dead slot. The view gets a BtnShark_&lt;pos&gt; name,
	/// its ids, the ray and 2D cameras, and starts moving at once.
	/// </summary>
	public void CreateShark(int sharkId, int pos, int reward)
	{
		if (!IsSharkGoOut(pos))
		{
			return;
		}

		var sharkInfo = new SharkInfo();
		sharkInfo.sharkView		= (Instantiate(m_resShark) as GameObject).GetComponent<SharkView>();


		sharkInfo.sharkView.gameObject.transform.parent				= m_sharkRoot.transform.GetChild(pos);
		sharkInfo.sharkView.gameObject.transform.localPosition		= new Vector3(0, 0.24f, 0);
		sharkInfo.sharkView.SetBtnName("BtnShark_" + pos);
		sharkInfo.sharkView.SetSharkId(sharkId);
		sharkInfo.sharkView.SetSharkPosId(pos);
		sharkInfo.oldShakeIn									= false;

		sharkInfo.sharkView.SetCamera(m_articleRayCamera, m_camera2d);
		sharkInfo.reward = reward;

		// A dead shark's entry at this position is replaced.
		m_sharkInfoMap[pos] = sharkInfo;

		sharkInfo.sharkView.StartMoving();
	}

	public KrakenView krakenView
	{
		get { return m_krakenView; }
	}

	/// <summary>
	/// Spawns only when there is no kraken or the current one is in the Down state. The new view
	/// replaces the field, sits at the kraken root, takes the data dictionary and cameras, and
	/// starts swimming.
	/// </summary>
	public void CreateKraken(Dictionary<string, object> obj)
	{
		if (m_krakenView != null && !m_krakenView.IsState(KrakenView.State.Down))
		{
			return;
		}

		m_krakenView = (Instantiate(m_resKraken) as GameObject).GetComponent<KrakenView>();
		m_krakenView.transform.parent		= m_krakenRoot;
		m_krakenView.transform.localPosition = Vector3.zero;
		m_krakenView.SetKrakenInfo(obj);
		m_krakenView.SetCamera(m_articleRayCamera, m_camera2d);

		m_krakenView.StartSwim();
	}

	private void CreateSealights()
	{
		float	start	= -100;
		float	end		= 100;
		float	width	= 10;

		// (end − start) / width = 200 / 10 = 20 gaps, so the loop places 21 lights at local x
		// −100, −90, … 100.
		float	count	= (end - start) / width;

		 for (int i = 0; i < count + 1; i++)
		{
			GameObject sealight				= Instantiate(m_resSeaLight) as GameObject;
			sealight.transform.parent		= m_seaLightRoot.transform;
			sealight.transform.localPosition	= new Vector3( start + (i * width), 0, 0);

		}

	}

	/// <summary>
	/// Assigns to the shared material, so every renderer using that material gets the albedo
	/// shader.
	/// </summary>
	private void AttachFixedBikiniCharaShader(Renderer renderer)
	{
		renderer.sharedMaterial.shader		= m_albedoShader;
	}

	/// <summary>
	/// CreateFixedBikiniCharas runs from the completion callback, after the shared character
	/// materials are loaded.
	/// </summary>
	private void LoadSharedCharaMaterials()
	{
		Singleton<MaterialManager>.I.LoadSharedCharacterMaterials(() =>
		{
			CreateFixedBikiniCharas();
		});
	}

	private void CreateFixedBikiniCharas()
	{
	}

	/// <summary>
	/// True when GetNearPos finds any candidate in that direction.
	/// </summary>
	public bool HasNearPos(Transform currentWorldPos, Dictionary<int, Transform> buildingPositionMap, NearPosKind nearPosKind)
	{
		int nearPos							= GetNearPos(currentWorldPos, buildingPositionMap, nearPosKind);
		return (nearPos != INVALID_NEAR_POS);
	}

	/// <summary>
	/// Finds the closest position on one side, measured on the horizontal plane with y zeroed.
	/// Candidates within 0.5 are skipped as the current spot itself. Top keeps z at least 0.5
	/// ahead; Right keeps x at least 0.1 over with z within 0.5; Left mirrors Right; Bottom skips
	/// anything more than 0.5 ahead or within 0.5 in z. From the origin, (2, 0, 0.3) qualifies as
	/// Right and (0.2, 0, 3) as Top.
	/// </summary>
	public int GetNearPos(Transform currentWorldPos, Dictionary<int, Transform> buildingPositionMap, NearPosKind nearPosKind)
	{
		float minLength							= float.MaxValue;
		int nearPosFinal						= INVALID_NEAR_POS;
		foreach (var p in buildingPositionMap)
		{
			Vector3 diff	= p.Value.position - currentWorldPos.transform.position;
			diff.y			= 0;
			if (diff.magnitude < 0.5f)
			{
				continue;
			}

			switch (nearPosKind)
			{
			case NearPosKind.Top:
				if (diff.z < 0.5f || Mathf.Abs(diff.z) < 0.5f)
				{
					continue;
				}
				break;

			case NearPosKind.Right:
				if (diff.x < 0.1f || Mathf.Abs(diff.z) > 0.5f)
				{
					continue;
				}
				break;

			case NearPosKind.Bottom:
				if (diff.z > 0.5f || Mathf.Abs(diff.z) < 0.5f)
				{
					continue;
				}
				break;

			case NearPosKind.Left:
				if (diff.x > 0.1f || Mathf.Abs(diff.z) > 0.5f)
				{
					continue;
				}
				break;
			}

			// Among the candidates left, the smallest horizontal distance wins; on a tie the first
			// in dictionary order stays.
			if (diff.magnitude < minLength)
			{
				minLength				= diff.magnitude;
				nearPosFinal			= p.Key;
			}
		}

		return nearPosFinal;
	}

	/// <summary>
	/// Puts each object into the first existing column whose ±1 band contains its z, or starts a
	/// new column at that object's z. Objects at z 5, 5.8 and 6.9 give a column at 5 holding the
	/// first two and a new one at 6.9. The list is then sorted by ascending z, which is what the
	/// column indexes in UpdateObjectTransparent refer to.
	/// </summary>
	private void RefreshColumns()
	{
		foreach (ColumnNode.NodeObject node in m_resortObjects)
		{
			bool isSet	= false;
			foreach (ColumnNode column in m_resortColumns)
			{
				if (column.IsHit(node.gameObject.transform.position.z))
				{
					column.objects.Add(node);
					isSet	= true;
					break;
				}
			}

			if (!isSet)
			{
				var column	= new ColumnNode();
				column.z	= node.gameObject.transform.position.z;
				column.objects.Add(node);

				m_resortColumns.Add(column);
			}
		}

		// だし終わった所ですぐソート
		m_resortColumns.Sort((a,b) => { return a.z.CompareTo(b.z); });
	}

	/// <summary>
	/// Only indexes past the end are ignored.
	/// </summary>
	public void ActiveTransparent(int column, float alpha)
	{
		if (column >= m_resortColumns.Count)
		{
			return;
		}

		m_resortColumns[column].ActiveTransparent(alpha);
	}

	public void DeactiveTransparent(int column, float alpha)
	{
		if (column >= m_resortColumns.Count)
		{
			return;
		}

		m_resortColumns[column].DeactiveTransparent(alpha);
	}

	/// <summary>
	/// Returns at once while m_currentTransparentColumn is negative; otherwise restores full
	/// opacity on every column.
	/// </summary>
	private void DeactiveTransparentAll()
	{
		if (m_currentTransparentColumn < 0)
		{
			return;
		}

		foreach (ColumnNode column in m_resortColumns)
		{
			column.DeactiveTransparent(1f);
		}
	}

	/// <summary>
	/// Marks every column stale so the next OnUpdate reapplies its alpha even if the value did not
	/// change.
	/// </summary>
	public void RefreshObjectTransparent()
	{
		foreach (ColumnNode column in m_resortColumns)
		{
			column.Refresh();
		}
	}

	/// <summary>
	/// For each column, diffZ is its z minus the camera's z. At or below m_transparentEndDiff (23)
	/// the alpha is 0. Between 23 and m_transparentStartDiff (26) it goes linearly from 0.5 at 26
	/// to 0 at 23: diffZ 24.5 gives value 0.5 and alpha 0.25. From 26 up the column is opaque
	/// again.
	/// </summary>
	private void UpdateObjectTransparent()
	{
		int columnNo	= 0;
		foreach (ColumnNode column in m_resortColumns)
		{
			float diffZ	= column.z - m_articleCamera.transform.position.z;
			if (diffZ < m_transparentStartDiff)
			{
				if (diffZ <= m_transparentEndDiff)
				{
					ActiveTransparent(columnNo, 0f);
				}
				else
				{
					float value	= (m_transparentStartDiff - diffZ) / (m_transparentStartDiff - m_transparentEndDiff);
					float alpha	= Mathf.Lerp(0.5f, 0f, value);

					ActiveTransparent(columnNo, alpha);
				}
			}
			else
			{
				DeactiveTransparent(columnNo, 1f);
			}

			++columnNo;
		}
	}

	public void SetNigiyakashi(NigiyakashiKind kind)
	{
	}

	/// <summary>
	/// Looks the material up by name; names missing from the table are left unchanged.
	/// </summary>
	private void RefreshMatarial(Material material)
	{
		if (m_materialInfoMap == null)
		{
			return;
		}

		MaterialInfo info;
		if (m_materialInfoMap.TryGetValue(material.name, out info))
		{
		 	if (info.availableRenderQueue)
			{
				material.renderQueue = info.renderQueue;
			}

			// The texture rules run after the table value and override it: grass_all gives 1003,
			// walking_way_loop gives 1009. They only apply to materials whose name is in the
			// table.
			if (material.mainTexture != null)
			{
				if (material.mainTexture.name == "grass_all")
				{
					material.renderQueue = 1003;
				}
				else if(material.mainTexture.name == "walking_way_loop")
				{
					material.renderQueue = 1009;
				}
			}
		}
	}

	/// <summary>
	/// The child ferryport_pos_A gets the FerryPortView and ferryport_pos_B the instantiated B
	/// model wrapped in an InteractableView; other children are ignored. Materials are refreshed
	/// over the whole port afterwards.
	/// </summary>
	private void ParseFerryPort(Transform ferryPortRoot)
	{
		for (int i = 0, childCount = ferryPortRoot.childCount; i < childCount; i++)
		{
			Transform	child = ferryPortRoot.GetChild(i);
			if (child.name == "ferryport_pos_A")
			{
				// ポートビュー生成
				Util.GetResourceObject<FerryPortView>(ref m_ferryPortView, "Prefabs/View/Resort/FerryPortView", child, Vector3.zero);

			}
			else if (child.name == "ferryport_pos_B")
			{
				// 生成
				GameObject subObj	= (GameObject)Instantiate(m_resFerryPortB);
				m_ferryPortSubObj				= subObj.AddComponent<InteractableView>();
				m_ferryPortSubObj.transform.parent				= child;
				m_ferryPortSubObj.transform.localPosition		= Vector3.zero;
				m_ferryPortSubObj.SetInteractableTarget(m_ferryPortSubObj.gameObject);
			}
		}

		RefreshMaterials(ferryPortRoot.gameObject);
	}

	private void ParseBgForest(Transform bgForestRoot)
	{
		for (int i = 0, childCount = bgForestRoot.childCount; i < childCount; i++)
		{
			Transform	child = bgForestRoot.GetChild(i);
			// River renderers get two UV scrolls: the main texture in v at −0.002, and _HamonTex
			// in u at 0.001 and v at −0.001.
			if (child.GetComponent<Renderer>() != null && child.GetComponent<Renderer>().sharedMaterial.name == "River")
			{
				// アニメーションを追加
				var uvAnimation		= child.gameObject.AddComponent<UVAnimation>();
				uvAnimation.SetVAnime(-0.002f);

				var uvAnimationAbr	= child.gameObject.AddComponent<UVAnimation>();
				uvAnimationAbr.SetUAnime(0.001f);
				uvAnimationAbr.SetVAnime(-0.001f);
				uvAnimationAbr.SetTexturePropertyName("_HamonTex");
			}
		}
	}

	/// <summary>
	/// Refreshes shaders, then applies the render-queue table to every shared material under
	/// gameObject, inactive children included. Because shared materials are changed, each queue
	/// holds for all users of that material asset.
	/// </summary>
	private void RefreshMaterials(GameObject gameObject)
	{
		Util.RefreshShader(gameObject);

		Renderer[]	renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers)
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				RefreshMatarial(material);
			}
		}
	}

	/// <summary>
	/// The open model shows while interactable and the closed one otherwise.
	/// </summary>
	public void SetAirPortInteractable(bool interactable)
	{
		m_airPortView.SetInteractable(interactable);

		m_airportOpen.SetActive(interactable);
		m_airportClose.SetActive(!interactable);
	}

	public void SetFerryPortInteractable(bool interactable)
	{
		m_ferryPortView.SetInteractable(interactable);
		m_ferryPortSubObj.SetInteractable(interactable);
	}

	public void SetFerryPortLevel(int level, bool load = true)
	{
		// The third argument is true while the port's interactable kind is Disable.
		m_ferryPortView.SetLevel(level, load, m_ferryPortView.GetInteractableKind() == InteractableView.InterractableKind.Disable);
	}

	public void SetAirPortLevel(int level, bool load = true)
	{
		m_airPortView.SetLevel(level, load, m_airPortView.GetInteractableKind() == InteractableView.InterractableKind.Disable);
	}

	/// <summary>
	/// For every in-sea piece, loads levels 1 up to level (at most 3) asynchronously under that
	/// piece and skips any level whose SeaInLv&lt;n&gt; object already exists there. Level 2 with
	/// Lv1 present loads only Lv2, and level 0 loads nothing.
	/// </summary>
	public void SetInTheSeaLevel(int level)
	{
		foreach (Transform root in m_inTheSeaRoot)
		{
			for (int i = 1; i <= 3; i++)
			{
				if (i > level)
				{
					break;
				}

				bool activeLv = true;
				Transform[] trans = root.GetComponentsInChildren<Transform>(true);
				foreach (Transform tran in trans)
				{
					if (tran.name.Contains("SeaInLv" + i.ToString()))
					{
						activeLv = false;
						break;
					}
				}

				if (!activeLv)
				{
					continue;
				}

				Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync(PartialAssetBundleLabel.ResortModels__SeaIn__ + i.ToString(), "SeaInLv" + i.ToString(), (instantiatedObject) =>
				{
					instantiatedObject.transform.localPosition = Vector3.zero;
					instantiatedObject.transform.localEulerAngles = Vector3.zero;
					instantiatedObject.transform.localScale = Vector3.one;
					RefreshMaterials(instantiatedObject);
				}, (errorCode) =>
				{
				}, root);
			}
		}
	}

	/// <summary>
	/// Instance n sits at local x 50n − 150, so pieces 0 to 5 fall at −150, −100, … 100. The box
	/// collider covers the tappable area, and the BtnInTheSea button on the Ray layer routes taps
	/// to OnUpdate.
	/// </summary>
	private GameObject ParseInTheSea(GameObject inTheSeaRoot, int inTheSeaNo)
	{
		GameObject	subObj	= (GameObject)Instantiate(m_resResortInTheSea);
		subObj.transform.parent				= inTheSeaRoot.transform;
		subObj.transform.localPosition		= new Vector3(50 * inTheSeaNo - 150, 0, 0);

		RefreshMaterials(subObj);

		m_inTheSeaRoot.Add(subObj.transform);

		BoxCollider collider = subObj.AddComponent<BoxCollider>();
		collider.size = new Vector3(48f, 6f, 28f);
		collider.center = new Vector3(0f, 1.5f, -9f);
		var button = subObj.AddComponent<Button>();
		subObj.layer = GameObjectLayer.Ray;
		button.SetBtnName("BtnInTheSea");

		return subObj;
	}

	/// <summary>
	/// Instantiates the background under this object and dispatches its children by name. Partition
	/// parsing registers building positions before the bus stop loop after it, and the closing
	/// Refresh calls read the flight list, partitions and config that Init stored beforehand.
	/// </summary>
	private void CreateBg(ResortAIManager aiManager)
	{
		GameObject resortBg	= (GameObject)Instantiate(m_resResortBg);

		resortBg.transform.parent							= transform;
		resortBg.transform.localPosition					= Vector3.zero;
		resortBg.name										= "ResortBg";

		RefreshMaterials(resortBg);

		m_prefabResortBg = resortBg;

		// プレハブの生成
		Util.GetResource<GameObject>(ref m_resUserPartitionView, "Prefabs/View/Resort/UserPartitionView");

		Util.GetResource<GameObject>(ref m_resTrashCanR, "Prefabs/Resort/TrashCanR/TrashCanRPrefab");
		Util.GetResource<GameObject>(ref m_resTrashCanB, "Prefabs/Resort/TrashCanB/TrashCanBPrefab");
		Util.GetResource<GameObject>(ref m_resTrashBinA, "Prefabs/Resort/TrashBin/TrashBinAPrefab");
		Util.GetResource<GameObject>(ref m_resTrashBinB, "Prefabs/Resort/TrashBin/TrashBinBPrefab");
		Util.GetResource<GameObject>(ref m_resTrashDriftwood, "Prefabs/Resort/Driftwood");
		Util.GetResource<GameObject>(ref m_resShark, "Prefabs/View/Resort/SharkView");
		Util.GetResource<GameObject>(ref m_resKraken, "Prefabs/View/Resort/KrakenView");
		Util.GetResource<GameObject>(ref m_resBuildingArrow, "Prefabs/Resort/BuildingArrow/BuildingArrowPrefab");
		Util.GetResource<GameObject>(ref m_resSeaLight, "Prefabs/View/Resort/SeaLightView/SeaLightView");

		AirplaneCreateAll(aiManager);
		// バイキニのキャラが使用するシェーダを取得
		LoadSharedCharaMaterials();

		CreateSealights();

		GameObject	seaRoot = new GameObject();
		seaRoot.name = "sea_in_roop_GP";
		seaRoot.transform.parent = resortBg.transform;
		seaRoot.transform.localPosition = new Vector3(0, -4.8f, -75);
		seaRoot.transform.localEulerAngles = Vector3.zero;
		seaRoot.transform.localScale = Vector3.one;

		for (int i = 0, childCount = resortBg.transform.childCount; i < childCount; i++)
		{
			Transform	child = resortBg.transform.GetChild(i);
			// part_ is removed wherever it appears; a name that changes is a partition, and what
			// remains is its id.
			string partitionId	= Regex.Replace(child.gameObject.name, @"part_", string.Empty);

			if (partitionId != child.gameObject.name)
			{
				ParsePartition(partitionId, child);
			}
			else 
			{
				if (child.name == "kanban_rock_GP")
				{
					child.gameObject.SetActive(false);
				}
				else if (child.name == "inter_NV")
				{
					continue;
				}
				else if (child.name == "frend_nigiyakashi_GP")
				{
					m_friendNigiyakashiRoot	= child.gameObject;
					m_friendNigiyakashiRoot.SetActive(false);
				}
				else if (child.name == "my_nigiyakashi_GP1")
				{
					m_myNigiyakashiRoot	= child.gameObject;
					m_myNigiyakashiRoot.SetActive(false);
				}
				else if (child.name == "manhoall_GP")
				{
					ParseManhoall(child);
				}
				else if (child.name == "douro_enseki_GP")
				{
					ParsedouroEnseki(child);
				}
				else if (child.name == "BG_forest")
				{
					ParseBgForest(child);
				}
				else if (child.name == "sea_GP")
				{
					ParseSea(child);
				}
				else if (child.name == "sea_in_roop_GP")
				{
					int mode = 0;
					// Six in-sea pieces are built; their z shifts by 11 × mode on top of the x
					// from ParseInTheSea.
					for (int i2 = 0; i2 < 6; ++i2)
					{
						GameObject inTheSea = ParseInTheSea(child.gameObject, i2);
						Vector3 offset = inTheSea.transform.localPosition;
						offset.z -= 11 * mode;
						inTheSea.transform.localPosition = offset;
					}
				}
				else if (child.name == "my_casino_all")
				{
					child.gameObject.SetActive(false);
				}
				else if (child.name == "airport")
				{
					var childrenObj = child.FindChild("closed");
					if (childrenObj != null)
					{
						m_airportClose = childrenObj.gameObject;
					}

					childrenObj = child.FindChild("open");
					if (childrenObj != null)
					{
						m_airportOpen = childrenObj.gameObject;
					}
				}
				else if (child.name == "f_building_pos_group")
				{
					// The text after the last '_' is a 1-based category, so office_3 goes to index
					// 2; it must lie between 1 and Building.CATEGORY_NUM.
					foreach (Transform o in child.GetChildren(true))
					{
						string[] splitNames = o.name.Split('_');
						int index = int.Parse(splitNames[splitNames.Length - 1]) - 1;
						m_categoryOfficeRoot[index] = o;
					}
				}

			}
		}
		// 建物登録が完成してからやらないといいけないので
		for (int i = 0; i < m_busstopPosesRoot.transform.childCount; i++)
		{
			Transform busstopPos = m_busstopPosesRoot.transform.GetChild(i);
			ParseBusstop(busstopPos.name, busstopPos);
		}

		ParseFerryPort(m_ferryPortRoot.transform);

		// 海
		GameObject	seaParent = new GameObject();
		seaParent.name											= "SeaRoot";
		seaParent.transform.parent								= resortBg.transform;
		seaParent.transform.localPosition						= new Vector3(0,-1,0);

		// Sixteen sea tiles 20 apart starting at x −120; tiles after the first move 0.3 left, so
		// tile 1 is at −100.3 and tile 15 at 179.7. Each becomes a BtnSea tap target with its own
		// water surface effect.
		for (int i = 0; i < 16; ++i)
		{
			GameObject	sea = (GameObject)Instantiate(m_resResortSea);
			sea.transform.parent									= seaParent.transform;

			float add = (i <= 0 ? 0f : -0.3f);
			sea.transform.localPosition							= new Vector3(20 * i - 120 + add, 0f, 0f);

			RefreshMaterials(sea);

			sea.layer													= GameObjectLayer.Ray;
			var button = sea.AddComponent<Button>();
			button.SetBtnName("BtnSea");

			// 波のエフェクト設置
			Util.GetResourceGameObject(ref m_tmpWaterSurfaceEffect, "Prefabs/Effect/Resort/WaterSurfaceEffect", sea.transform);
			m_tmpWaterSurfaceEffect.transform.localPosition	= new Vector3(-46f, 0f, -58f);
			m_waterSurfaceEffect.Add(m_tmpWaterSurfaceEffect);
			// The temporary field is cleared after each tile; the instance itself lives on in
			// m_waterSurfaceEffect.
			m_tmpWaterSurfaceEffect = null;
		}

		WaveView waveView = null;
		Util.GetResourceObject<WaveView>(ref waveView, "Prefabs/View/Resort/WaveView", seaParent.transform, Vector3.zero);

		m_waveViews.Add(waveView);

		Util.GetResourceObject<AirPortView>(ref m_airPortView, "Prefabs/View/Resort/AirPortView", m_airportRoot.transform, Vector3.zero);

		// 火山関連
		GameObject	volcanoObj				= (GameObject)Instantiate(m_resVolcano);
		volcanoObj.transform.parent				= m_volcanoRoot.transform;
		volcanoObj.transform.localPosition		= Vector3.zero;
		Button volcanoButton	= volcanoObj.AddComponent<Button>();
		volcanoButton.SetBtnName("BtnVolcano");
		RefreshMaterials(volcanoObj);
		// Volcano effects attach under the new model's Effect child, replacing the serialized
		// root.
		m_volcanoEffectRoot			= volcanoObj.transform.FindChild("Effect");

		RefreshWaveSoundTimer();
		RefreshAirPortInteractable();
		RefreshFerryPortInteractable();
		RefreshLightGroup();
		RefreshRoad();

		// When the volcano is tappable the first effect shows now; otherwise OnUpdate starts
		// volcanoWait, which waits for that state.
		if (Singleton<LocalDataManager>.I.IsTapVolcano())
		{
			Util.GetResourceGameObject(ref m_volcanoEffectFirst, "Prefabs/Effect/Volcano/VolcanoEffect1", m_volcanoEffectRoot);
            m_waitVolcanoEffect = false;
		}
		else
		{
			m_waitVolcanoEffect = true;
		}

		//umineko
		{
			// Each gull view is created only when its bundle object is already loaded; both start
			// at the stored level, and the walking gull moves between the first two walk points.
			int level = Singleton<LocalDataManager>.I.GetUminekoLevel();
			if (Singleton<AssetBundleManager>.I.IsLoaded<GameObject>(AssetBundleLabel.ResortModels__Etc.ToString(), "UminekoEggView"))
			{
				GameObject egg_prefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__Etc, "UminekoEggView");
				if (egg_prefab != null)
				{
					GameObject	eggObj = (GameObject)Instantiate(egg_prefab);
					eggObj.transform.parent				= m_uminekoRoot;
					eggObj.transform.localPosition		= Vector3.zero;
					eggObj.transform.localEulerAngles	= Vector3.zero;
					eggObj.transform.localScale			= Vector3.one;
					var button = eggObj.AddComponent<Button>();
					button.SetBtnName("BtnUminekoEgg");
					RefreshMaterials(eggObj);
					m_uminekoEggView	= eggObj.AddComponent<UminekoEggView>();
					m_uminekoEggView.Init();
					m_uminekoEggView.SetLevel(level, true);
				}
			}
			if (Singleton<AssetBundleManager>.I.IsLoaded<GameObject>(AssetBundleLabel.ResortModels__Etc.ToString(), "UminekoView"))
			{
				GameObject prefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__Etc, "UminekoView");
				if (prefab != null)
				{
					GameObject	obj = (GameObject)Instantiate(prefab);
					obj.transform.parent				= m_uminekoRoot;
					obj.transform.localPosition			= Vector3.zero;
					obj.transform.localEulerAngles		= Vector3.zero;
					obj.transform.localScale			= Vector3.one;
					var button = obj.AddComponent<Button>();
					button.SetBtnName("BtnUmineko");
					RefreshMaterials(obj);
					m_uminekoView	= obj.AddComponent<UminekoView>();
					m_uminekoView.Init(m_uminekoWalkRoot[0].position, m_uminekoWalkRoot[1].position);
					m_uminekoView.SetLevel(level, true);
				}
			}
		}

	}

	/// <summary>
	/// These methods use both gull views without checks, so they need the objects CreateBg made.
	/// </summary>
	public void ShowUmineko(int level)
	{
		m_uminekoEggView.SetLevel(level, false);
		m_uminekoView.SetLevel(level, false);
	}

	public void ActionUmineko()
	{
		m_uminekoView.Action();
	}

	public bool IsUminekoWalk()
	{
		return m_uminekoView.IsStay();
	}

	public void FlyUmineko(int level)
	{
		m_uminekoView.Born(level);
	}

	/// <summary>
	/// Acts on the first position type equal to Light: destroys the current light object and
	/// instantiates the decoration's prefab asynchronously under m_lightRoot, hidden. Each child
	/// named light_part_&lt;id&gt; shows only for an open partition. Under it, the child whose
	/// number falls in the same group as the decoration id stays on. The texture then loads, is
	/// applied to active renderers under m_lightRoot, and the object is shown.
	/// </summary>
	public bool SetLightGroup(int decorationId)
	{
		Decoration decoration	= Singleton<CasinoApp>.I.GetDecoration(decorationId);
		foreach(Decoration.PosType pos_type in decoration.posTypes)
		{
			if(pos_type == Decoration.PosType.Light)
			{
				if(m_lightObj != null)
				{
					Destroy(m_lightObj);
					m_lightObj = null;
				}

				var modelParser	= new UserDecorationView.ModelParser(decoration.id);

				// Prefab,Textureは非同期でロードを開始してしまっているのでInstantiateも非同期とする
				Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync(PartialAssetBundleLabel.DecorationModels__ + modelParser.prefabId.ToString(), modelParser.prefabId.ToString(), (instantiatedObject) =>
				{
				    m_lightObj						= instantiatedObject;
				    instantiatedObject.SetActive(false);
				    instantiatedObject.transform.localPosition		= Vector3.zero;
				    instantiatedObject.transform.localEulerAngles	= Vector3.zero;
				    instantiatedObject.transform.localScale			= Vector3.one;

					Transform[] children = instantiatedObject.transform.GetComponentsInChildren<Transform>(true);
					foreach(Partition current_partition in m_partitions)
					{
						foreach(Transform child in children)
						{
							if(child.name == "light_part_" + current_partition.id)
							{
                                if (current_partition.state == Partition.State.Open)
								{
                    				child.gameObject.SetActive(true);

									foreach(Transform light_no_child in child.GetChildren(true))
									{
										string[] splitNames = light_no_child.name.Split('_');

										// Children must end in a number after '_'. With decoration
										// id 1023 the group is (1023 − 1000) / 10 = 2, so a child
										// ending in 1025 shows and one ending in 1031 (group 3)
										// hides.
										int current_no = (int.Parse(splitNames[splitNames.Length - 1]) - light_no) / light_model_digit;
										light_no_child.gameObject.SetActive(current_no == (decoration.id - light_no) / light_model_digit);
									}
								}
								else
								{
	                    			child.gameObject.SetActive(false);
								}
							}
						}
					}

					Singleton<ResourceManager>.I.LoadAsync<Texture>(PartialAssetBundleLabel.DecorationModels__ + modelParser.prefabId.ToString(), modelParser.textureId.ToString(), (loadedtexture) =>
					{
					    // If the texture does not load, the light object stays inactive.
					    if (loadedtexture == null)
					    {
					        return;
						}

						Renderer[] renderers = m_lightRoot.GetComponentsInChildren<Renderer>(true);
						foreach (Renderer renderer in renderers)
						{
							if (renderer.gameObject.activeSelf)
							{
								if (renderer.material && renderer.material.mainTexture)
								{
									renderer.material.mainTexture = loadedtexture;
								}
							}
						}

						RefreshMaterials(instantiatedObject);
					    instantiatedObject.SetActive(true);
					}, (errorCode) =>
					{
					}, null);
				}, (errorCode) =>
				{
				}, m_lightRoot);

				// Returns before the async work finishes; true only means a light decoration was
				// found.
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the visited resort's decorations when the current controller has an
	/// OtherResortController, otherwise the player's. The first decoration with a Light position
	/// wins; with none, the existing light object is destroyed.
	/// </summary>
	public void RefreshLightGroup()
	{
		ControllerAbstruct currentController = Singleton<CasinoApp>.I.currentController;
		OtherResortController otherResortController = currentController.GetComponent<OtherResortController>();
		if (otherResortController == null)
		{
			foreach(UserDecoration userDecoration in Singleton<CasinoApp>.I.userDecorations)
			{
				if(SetLightGroup(userDecoration.decorationId))
				{
					return;
				}
			}
		}
		else
		{
			foreach(UserDecoration userDecoration in otherResortController.userDecorations)
			{
				if(SetLightGroup(userDecoration.decorationId))
				{
					return;
				}
			}
		}

		if(m_lightObj != null)
		{
			Destroy(m_lightObj);
			m_lightObj = null;
		}
	}

	/// <summary>
	/// For the first Road position type, loads the decoration texture and puts it on every mesh
	/// renderer under the background whose main texture name contains seaside_road_v001 or 110.
	/// Reading .material gives each renderer its own material instance. Returns true before the
	/// load completes.
	/// </summary>
	public bool SetRoad(int decorationId)
	{
		Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(decorationId);
		foreach (Decoration.PosType pos_type in decoration.posTypes)
		{
			if (pos_type == Decoration.PosType.Road)
			{
				var modelParser = new UserDecorationView.ModelParser(decoration.id);

				Singleton<ResourceManager>.I.LoadAsync<Texture>(PartialAssetBundleLabel.DecorationModels__ + modelParser.prefabId.ToString(), modelParser.textureId.ToString(), (loadedtexture) =>
				{
				    if (loadedtexture == null)
				    {
				        return;
				    }

				    MeshRenderer[] meshRenderers = m_prefabResortBg.GetComponentsInChildren<MeshRenderer>(true);
				    foreach (MeshRenderer meshRenderer in meshRenderers)
				    {
				        if (meshRenderer.material != null)
				        {
				            if (meshRenderer.material.HasProperty("_MainTex"))
				            {
				                if (meshRenderer.material.mainTexture != null)
				                {
				                    if (meshRenderer.material.mainTexture.name.Contains("seaside_road_v001") ||
				                        meshRenderer.material.mainTexture.name.Contains("110"))
				                    {
				                        meshRenderer.material.mainTexture = loadedtexture;
				                    }
				                }
				            }
				        }
				    }
				}, (errorCode) =>
				{
				});

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Applies the first road decoration found, picked the same way as RefreshLightGroup; when none
	/// is found the road textures are left as they are.
	/// </summary>
	public void RefreshRoad()
	{
		ControllerAbstruct currentController = Singleton<CasinoApp>.I.currentController;
		OtherResortController otherResortController = currentController.GetComponent<OtherResortController>();
		if (otherResortController == null)
		{
			foreach (UserDecoration userDecoration in Singleton<CasinoApp>.I.userDecorations)
			{
				if (SetRoad(userDecoration.decorationId))
				{
					break;
				}
			}
		}
		else
		{
			foreach (UserDecoration userDecoration in otherResortController.userDecorations)
			{
				if (SetRoad(userDecoration.decorationId))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// The airport opens when any flight in the list is of the AirPlane category; flights with no
	/// PlaneFerry data are skipped.
	/// </summary>
	public void RefreshAirPortInteractable()
	{
		List<UserPlaneFerry> userPlaneFerries;
		if (m_userPlaneFerries == null)
		{
			userPlaneFerries	= Singleton<ServerDataManager>.I.userPlaneFerries;
		}
		else
		{
			userPlaneFerries	= m_userPlaneFerries;
		}

		// 飛んでいるなら空港は開いている
		bool interactable					= false;
		foreach (UserPlaneFerry userPlaneFerry in userPlaneFerries)
		{
			PlaneFerry planeFerry		= Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
			if (planeFerry != null && planeFerry.category == PlaneFerry.Category.AirPlane)
			{
				interactable			= true;
				break;
			}
		}

		SetAirPortInteractable(interactable);
	}


	/// <summary>
	/// Same rule for the ferry port with the Ferry category.
	/// </summary>
	public void RefreshFerryPortInteractable()
	{
		List<UserPlaneFerry> userPlaneFerries;
		if (m_userPlaneFerries == null)
		{
			userPlaneFerries	= Singleton<ServerDataManager>.I.userPlaneFerries;
		}
		else
		{
			userPlaneFerries	= m_userPlaneFerries;
		}

		// 就航中ならポートは開いている
		bool interactable					= false;
		foreach (UserPlaneFerry userPlaneFerry in userPlaneFerries)
		{
			PlaneFerry planeFerry		= Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
			if (planeFerry != null && planeFerry.category == PlaneFerry.Category.Ferry)
			{
				interactable			= true;
				break;
			}
		}

		SetFerryPortInteractable(interactable);
	}

	/// <summary>
	/// Stores the cameras, config, lists and tap callback before anything else, because CreateBg
	/// and its Refresh calls read them. Then it fetches the prefabs, builds the background, and
	/// groups the parsed objects into fading columns with RefreshColumns.
	/// </summary>
	public void Init(Camera articleCamera, Camera articleRayCamera, Camera camera2d, Config config, ResortAIManager aiManager, List<UserPlaneFerry> userPlaneFerries, List<Partition> partitions, Action onTapAction)
	{
		m_articleCamera		= articleCamera;
		m_articleRayCamera	= articleRayCamera;
		m_camera2d			= camera2d;
		m_config			= config;
		m_userPlaneFerries	= userPlaneFerries;
		m_partitions		= partitions;

		m_onTapAction		= onTapAction;

		// プレハブの取得
		m_resResortBg			= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortBgV2Prefab");
		m_resResortInTheSea		= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortInTheSeaV2Prefab");
		m_resResortSea			= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortSeaPrefab");

		m_resBusstop			= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortBusstopPrefab");
		m_resFerryPortB			= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortFerryPortBPrefab");

		m_resFerryBusstop		= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortFerryBusstopPrefab");

		m_resVolcano			= Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "ResortVolcanoPrefab");

		m_resSignbordLock = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanLockPrefab");
		m_resSignbordUnlocked = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanUnlockedPrefab");
		m_resSignbordLock2 = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanLock2Prefab");
		m_resSignbordUnlocked2 = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanUnlocked2Prefab");
		m_resSignbordLock3 = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanLock3Prefab");
		m_resSignbordUnlocked3 = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanUnlocked3Prefab");
		m_resSignbordUpgrade = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__BgV2, "KanbanUpgradePrefab");

		// 背景生成
		CreateBg(aiManager);
		// 見切れ算出用のパーティション生成
		RefreshColumns();
	}

	/// <summary>
	/// Refresh runs at once with the new delegates, without recreating objects or refreshing light
	/// and road.
	/// </summary>
	public void SetDelegate(GetUserDelegate getUserDelegate, GetUserItemDelegate getUserItemDelegate)
	{
		m_getUserDelegate		= getUserDelegate;
		m_getUserItemDelegate	= getUserItemDelegate;

		Refresh(false, false);
	}

	public void SetGameInformationViewCallback(GameInformationView.GameInformationViewCallback callback)
	{
		m_gameInformationViewCallback = callback;
	}

	/// <summary>
	/// Messages are dropped while no callback is set.
	/// </summary>
	public void SendGameInformationMessage(string message, GameInformationView.IconType iconType = GameInformationView.IconType.None, int soundId = 0)
	{
		if (m_gameInformationViewCallback != null)
		{
			m_gameInformationViewCallback(message, iconType, soundId);
		}
	}

	/// <summary>
	/// Collects every occupied position; a building on a large position counts as all the middle
	/// positions listed for it in largeBuildingPosMap. Turf shows only where no building stands,
	/// and culling follows the active state. A building on large position L covering a, b, c and d
	/// hides turf at a, b, c and d.
	/// </summary>
	public void RefreshTurfActive(Dictionary<int, UserBuildingView> userBuildingViewMap)
	{
		var poses = new Dictionary<int, UserBuildingView>();

		foreach (var userBuilding in userBuildingViewMap)
		{
			List<int> largeBuildingIds;
			if (Singleton<ServerDataManager>.I.largeBuildingPosMap.TryGetValue(userBuilding.Value.userBuilding.pos, out largeBuildingIds))
			{
				foreach (var pos in largeBuildingIds)
				{
					if (!poses.ContainsKey(pos))
					{
						poses.Add(pos, userBuilding.Value);
					}
				}
			}
			else
			{
				if (!poses.ContainsKey(userBuilding.Value.userBuilding.pos))
				{
					poses.Add(userBuilding.Value.userBuilding.pos, userBuilding.Value);
				}
			}
		}

		foreach (var turf in m_turfMap)
		{
			turf.Value.gameObject.SetActive(poses.ContainsKey(turf.Key) == false);
			turf.Value.cullingEnabled = turf.Value.gameObject.activeSelf;
		}
	}
	/// <summary>
	/// Unknown positions are ignored; culling follows the new active state.
	/// </summary>
	public void SetTurfActive(int pos, bool active)
	{
		CullingObjView culling;
		if (m_turfMap.TryGetValue(pos, out culling))
		{
			culling.gameObject.SetActive(active);

			culling.cullingEnabled = culling.gameObject.activeSelf;
		}
	}

	public void RefreshPartition(Partition partition)
	{
		SetPartitionState(partition.id, partition.state);
	}

	/// <summary>
	/// Stops the pre-unlock loop effect when the partition has a closed subtree and its lock
	/// signboard carries a UserPartitionView.
	/// </summary>
	public void StopLoopEffectBefor(int partitionId)
	{
		PartitionView	partitionView	= null;
		if (m_partitionMap.TryGetValue(partitionId, out partitionView))
		{
			if (partitionView.closedObj)
			{
				// エフェクト
				if (partitionView.signbordLockObj != null && partitionView.signbordLockObj.GetComponent<UserPartitionView>() != null)
				{
					partitionView.signbordLockObj.GetComponent<UserPartitionView>().StopLoopEffectBefor();
				}
			}
		}
	}

	/// <summary>
	/// This and the next two methods forward to the partition's UserPartitionView and do nothing
	/// when it has none.
	/// </summary>
	public void DestroyEffectBefor(int partitionId)
	{
		UserPartitionView view;
		if (m_userPartitionViewMap.TryGetValue(partitionId, out view))
		{
			view.DestroyEffectBefor();
		}
	}

	public void PlayEffectArea(int partitionId)
	{
		UserPartitionView view;
		if (m_userPartitionViewMap.TryGetValue(partitionId, out view))
		{
			view.PlayEffectArea();
		}
	}

	public void DestroyEffectArea(int partitionId)
	{
		UserPartitionView view;
		if (m_userPartitionViewMap.TryGetValue(partitionId, out view))
		{
			view.DestroyEffectArea();
		}
	}

	/// <summary>
	/// Hides the cursor, then shows the subtree that matches the state: Close shows closed, Open
	/// shows open, and Upgrading shows prog. Unknown partition ids are ignored.
	/// </summary>
	public void SetPartitionState(int partitionId, Partition.State state)
	{
		PartitionView partitionView	= null;
		if (m_partitionMap.TryGetValue(partitionId, out partitionView))
		{
			if (partitionView.cursor)
			{
				partitionView.cursor.gameObject.SetActive(false);
			}

			switch (state)
			{
			case Partition.State.Close:
				if (partitionView.closedObj)
				{
					partitionView.closedObj.gameObject.SetActive(true);
				}
				if (partitionView.progObj)
				{
					partitionView.progObj.gameObject.SetActive(false);
				}
				if (partitionView.openObj)
				{
					partitionView.openObj.gameObject.SetActive(false);
				}
				break;

			// Without a prog subtree, an upgrading partition keeps showing its closed subtree.
			case Partition.State.Upgrading:
				if (partitionView.progObj)
				{
					if (partitionView.closedObj)
					{
						partitionView.closedObj.gameObject.SetActive(false);
					}
					partitionView.progObj.gameObject.SetActive(true);
				}
				else
				{
					if (partitionView.closedObj)
					{
						partitionView.closedObj.gameObject.SetActive(true);
					}
				}

				if (partitionView.openObj)
				{
					partitionView.openObj.gameObject.SetActive(false);
				}
				break;

			case Partition.State.Open:
				if (partitionView.closedObj)
				{
					partitionView.closedObj.gameObject.SetActive(false);
				}
				if (partitionView.progObj)
				{
					partitionView.progObj.gameObject.SetActive(false);
				}
				if (partitionView.openObj)
				{
					partitionView.openObj.gameObject.SetActive(true);
				}
				break;
			}

			// The select collider is active only while the partition is closed.
			if (partitionView.selectCollider)
			{
				partitionView.selectCollider.gameObject.SetActive(state == Partition.State.Close);
			}
		}
	}

	/// <summary>
	/// Clears any previous selection first. Unknown partitions and partitions whose open subtree is
	/// active are not selected. Otherwise the cursor shows, the pulse starts at its maximum, and
	/// the UserPartitionView is marked selected.
	/// </summary>
	public void ActiveSelectedPartition(int partitionId)
	{
		DeactiveSelectedPartition();

		if (!m_partitionMap.ContainsKey(partitionId))
		{
			return;
		}

		PartitionView partitionView	= m_partitionMap[partitionId];
		if (partitionView.openObj.gameObject.activeSelf)
		{
			// オープンしているパーティションは何もしない
			return;
		}

		m_selectPartitionId			= partitionId;
		m_selectPartition			= partitionView.cursor;

		if (m_selectPartition != null)
		{
			m_selectPartition.gameObject.SetActive(true);
		}
		m_selectPartitionAlpha		= m_selectPartitionAlphaMax;
		UpdateSelectPartiotionAlpha();

		PlayTouchSignboard(partitionView);

		UserPartitionView userPartitionView = GetUserPartitionView(m_selectPartitionId);
		if (userPartitionView != null)
		{
			userPartitionView.SetSelect(true);
		}
	}

	/// <summary>
	/// Hides the cursor and closes the selected partition's event view before forgetting the
	/// selection; safe to call with nothing selected.
	/// </summary>
	public void DeactiveSelectedPartition()
	{
		if (m_selectPartition)
		{
			m_selectPartition.gameObject.SetActive(false);
		}

		UserPartitionView userPartitionView = GetUserPartitionView(m_selectPartitionId);
		if (userPartitionView != null)
		{
			userPartitionView.DestroyUserPartitionEventView();
			userPartitionView.SetSelect(false);
		}

		m_selectPartitionId			= SELECT_PARTICLE_ID_NONE;
		m_selectPartition			= null;
	}

	/// <summary>
	/// Writes _Alpha through .material, which uses a per-renderer material instance.
	/// </summary>
	protected void UpdateSelectPartiotionAlpha()
	{
		if (m_selectPartition && m_selectPartition.GetComponent<Renderer>())
		{
			m_selectPartition.GetComponent<Renderer>().material.SetFloat("_Alpha", m_selectPartitionAlpha);
		}
	}

	/*!
	 * @brief	飛行机再生開始
	 */
	public void AirplanePlay()
	{
		m_airplaneCtrl.Play();
	}

	/*!
	 * @brief	飛行机再生終了
	 */
	public void AirplaneStop()
	{
		m_airplaneCtrl.Stop();
	}

	/*!
	 * @brief	飛行机全再生成
	 */
	public void AirplaneCreateAll(ResortAIManager aiManager)
	{
		m_airplaneCtrl.CreateAll(aiManager, m_userPlaneFerries);
	}

	/*!
	 * @brief	飛行机再生成
	 * @param	int	ユーザー便格納ファイルID
	 */
	public AirPlaneView AirplaneCreate(int id)
	{
		return m_airplaneCtrl.Create(id);
	}

	/*!
	 * @brief	飛行機飛行画像セット
	 * @param	UserPlaneFerry	ユーザー便
	 */
	public AirPlaneView AirplaneSetTexture(UserPlaneFerry upf)
	{
		return m_airplaneCtrl.SetTexture(upf);
	}

	/*!
	 * @brief	飛行機全削除
	 */
	public void AirplaneDeleteAll()
	{
		m_airplaneCtrl.DeleteAll();
	}

	/*!
	 * @brief	飛行機削除
	 * @param	int	ユーザー便格納ファイルID
	 */
	public void AirplaneDelete(int id)
	{
		m_airplaneCtrl.Delete(id);
	}

	/*!
	 * @brief	飛行機取得
	 * @param	int	ユーザー便格納ファイルID
	 */
	public AirPlaneView GetAirplaneView(int id)
	{
		return m_airplaneCtrl.GetAirplaneView(id);
	}


	/// <summary>
	/// Returns the zero vector for unknown partitions or those without a rough object.
	/// </summary>
	public Vector3 GetPartitionPos(int partitionNo)
	{
		PartitionView partitionView	= null;
		if (m_partitionMap.TryGetValue(partitionNo, out partitionView) && partitionView.roughObj)
		{
			return partitionView.roughObj.transform.position;
		}
		return Vector3.zero;
	}

	/*!
	 *	看板タッチエフェクト
	 */
	public void PlayTouchSignboard(PartitionView partitionView)
	{
	}

	/// <summary>
	/// Returns at once until SetDelegate has set the user delegate. For each known partition it
	/// syncs the shown state unless bCreate is set, then sets the signboards. It rebuilds the
	/// visible bus stops from open partitions and refreshes light and road when bLightRoad is set.
	/// </summary>
	public void Refresh(bool bCreate = false, bool bLightRoad = false)
	{
        if (m_getUserDelegate == null)
        {
            return;
        }
        User user														= m_getUserDelegate();
        Dictionary<int, UserItem>	userItemMap							= m_getUserItemDelegate();

		foreach (KeyValuePair<int, PartitionView> pair in m_partitionMap) 
		{
			int pertitionId				= pair.Key;
			PartitionView partitionView	= pair.Value;
			Partition partition			= Singleton<CasinoApp>.I.GetPartition(pertitionId);
			if(partition == null)
			{
				continue;
			}

			if (!bCreate)
			{
				SetPartitionState(pertitionId, partition.state);
			}
			
			// Partitions built without signboards only get the state update.
			if (partitionView.signbordLockObj == null || partitionView.signbordUnlockedObj == null)
			{
				continue;
			}

				// The board is locked when the cost exceeds the user's money or any required item
				// count falls short. With cost 500 and money 300, a closed partition shows the
				// lock board and hides the unlocked one. Any state other than Close hides both.
				bool lockedSignbord			= false;
			// お金が足りているか
			{
				if (partition.cost > user.money)
				{
					lockedSignbord		= true;
				}
			}

			// アイテムが足りているか
			if (userItemMap != null)
			{
				for (int i = 0; i < partition.requiredItems.Count; i++)
				{
					RequiredItem requiredItem	= partition.requiredItems[i];
					// Every required item id must be a key in the item map, or the indexer throws.
					UserItem userItem			= userItemMap[requiredItem.itemId];
					if (userItem.count < requiredItem.count)
					{
						lockedSignbord			= true;
					}
				}
			}

				// ロック状態
				if (partition.state == Partition.State.Close)
				{
					foreach (MeshRenderer meshRenderer in partitionView.signbordLockObj.GetComponentsInChildren<MeshRenderer>(true))
					{
						meshRenderer.GetComponent<Renderer>().enabled = lockedSignbord;
					}
					foreach (MeshRenderer meshRenderer in partitionView.signbordUnlockedObj.GetComponentsInChildren<MeshRenderer>(true))
					{
						meshRenderer.GetComponent<Renderer>().enabled = !lockedSignbord;
					}
				}
				else
				{
					foreach (MeshRenderer meshRenderer in partitionView.signbordLockObj.GetComponentsInChildren<MeshRenderer>(true))
					{
						meshRenderer.GetComponent<Renderer>().enabled = false;
					}
					foreach (MeshRenderer meshRenderer in partitionView.signbordUnlockedObj.GetComponentsInChildren<MeshRenderer>(true))
					{
						meshRenderer.GetComponent<Renderer>().enabled = false;
					}
					// Once the partition leaves Close, both boards stop taking taps; nothing here
					// turns the colliders back on.
					partitionView.signbordLockObj.GetComponent<BoxCollider>().enabled = false;
					partitionView.signbordUnlockedObj.GetComponent<BoxCollider>().enabled = false;
				}

		}

		// Bus stop ids of open partitions are mapped to model position ids through
		// ResortRelayPointManager.
		List<int> activeBusstopPosId = new List<int>();
		foreach (Partition partition in m_partitions)
		{
			if (partition.state != Partition.State.Open)
			{
				continue;
			}

			foreach (int busstopId in partition.busStopIds)
			{
				activeBusstopPosId.Add(busstopId);
			}
		}

		List<int> activeBusstopModelPosId = new List<int>();
		foreach (int busstopPosId in activeBusstopPosId)
		{
			activeBusstopModelPosId.AddRange(Singleton<ResortRelayPointManager>.I.GetBusstopModelPosIds(busstopPosId));
		}

		// フェリー乗り場のバス停は常に配置する
		if (!activeBusstopModelPosId.Contains(FERRY_PORT_BUSSTOP_MODEL_POS_ID))
		{
			activeBusstopModelPosId.Add(FERRY_PORT_BUSSTOP_MODEL_POS_ID);
		}

		// The ferry stop is always added, so the list is never empty and RefreshBusstopInt hides
		// every stop outside it.
		RefreshBusstopInt(activeBusstopModelPosId);

		if (bLightRoad)
		{
			RefreshLightGroup();
			RefreshRoad();
		}
	}

	/// <summary>
	/// Highlights each free building position in the map; positions that already hold a user
	/// building are skipped. deactiveBuildingPos keeps its arrow and plane renderers off, but its
	/// planes still join the pulse list.
	/// </summary>
	public void PlayBuildingPosEffects(Dictionary<int,Transform> buildingPositionMap, int deactiveBuildingPos)
	{
		m_buildingPosEffectEnabled		= true;
		m_userBuildingEffectObjects.Clear();

		foreach (var pair in buildingPositionMap)
		{
			UserBuilding userBuilding		= Singleton<ServerDataManager>.I.GetUserBuildingByPos(pair.Key);
			if (userBuilding != null)
			{
				continue;
			}

			BuildingPosEffect effect;
			if (m_buildingPosEffectMap.TryGetValue(pair.Key, out effect))
			{
				effect.SetActive(deactiveBuildingPos != pair.Key);

				foreach (GameObject plane in effect.planes)
				{
					m_userBuildingEffectObjects.Add(plane);
				}
			}
		}
	}

	// 家具配置用
	public void PlayDecorationBuildingPosEffects(Dictionary<int,Transform> buildingPositionMap)
	{
		// Returns when any placement highlight is already on, so StopBuildingPosEffects must run
		// before switching modes. Otherwise it highlights every free decoration position.
		if(m_buildingPosEffectEnabled == false)
		{
			m_buildingPosEffectEnabled		= true;
		}
		else
		{
			return;
		}
		m_userBuildingEffectObjects.Clear();

		foreach (var pair in buildingPositionMap)
		{
			UserDecoration userBuilding		= Singleton<CasinoApp>.I.GetUserDecorationByPos(pair.Key);
			if (userBuilding != null)
			{
				continue;
			}

			BuildingPosEffect effect;
			if (m_decorationPosEffectMap.TryGetValue(pair.Key, out effect))
			{
				effect.SetActive(true);

				foreach (GameObject plane in effect.planes)
				{
					m_userBuildingEffectObjects.Add(plane);
				}
			}
		}
	}

	/// <summary>
	/// Turns off both highlight maps and clears the pulse list; does nothing while effects are off.
	/// </summary>
	public void StopBuildingPosEffects()
	{
		if (!m_buildingPosEffectEnabled)
		{
			return;
		}
		m_userBuildingEffectObjects.Clear();

		m_buildingPosEffectEnabled						= false;
		foreach (BuildingPosEffect effect in m_buildingPosEffectMap.Values)
		{
			effect.SetActive(false);
		}
		foreach (BuildingPosEffect effect in m_decorationPosEffectMap.Values)
		{
			effect.SetActive(false);
		}
	}

	/// <summary>
	/// Bounces the alpha between min and max and writes _Alpha on each plane's material instance;
	/// every plane must have a Renderer.
	/// </summary>
	public void UpdateBuildingPosEffects()
	{
		if (!m_buildingPosEffectEnabled)
		{
			return;
		}

		m_selectBuildingAlpha			+= Time.deltaTime * m_selectBuildingAlphaSpeed;

		if (m_selectBuildingAlpha < m_selectBuildingAlphaMin)
		{
			m_selectBuildingAlphaSpeed			= Mathf.Abs(m_selectBuildingAlphaSpeed);
			m_selectBuildingAlpha				= m_selectBuildingAlphaMin;
		}
		else if(m_selectBuildingAlpha > m_selectBuildingAlphaMax)
		{
			m_selectBuildingAlphaSpeed			= -Mathf.Abs(m_selectBuildingAlphaSpeed);
			m_selectBuildingAlpha				= m_selectBuildingAlphaMax;
		}

		foreach (GameObject plane in m_userBuildingEffectObjects)
		{
			plane.GetComponent<Renderer>().material.SetFloat("_Alpha", m_selectBuildingAlpha);
		}
	}

	/// <summary>
	/// Returns BeatenState.None when no shark was spawned at pos.
	/// </summary>
	public SharkView.BeatenState GoOutShark(int pos)
	{
		SharkInfo sharkInfo;
		if (m_sharkInfoMap.TryGetValue(pos, out sharkInfo))
		{
			return sharkInfo.sharkView.GoOut();
		}

		return SharkView.BeatenState.None;
	}

	/// <summary>
	/// Only asks the view to destroy itself; the entry stays until CreateShark replaces it.
	/// </summary>
	public void DestroyShark(int pos)
	{
		SharkInfo sharkInfo;
		if (m_sharkInfoMap.TryGetValue(pos, out sharkInfo))
		{
			sharkInfo.sharkView.DestroyShark();
		}
	}

	/// <summary>
	/// True when the slot is empty or its shark is in the Death state, which is when CreateShark
	/// may spawn again.
	/// </summary>
	public bool IsSharkGoOut(int pos)
	{
		SharkInfo sharkInfo;
		if (m_sharkInfoMap.TryGetValue(pos, out sharkInfo) && sharkInfo.sharkView.m_state != SharkView.State.Death)
		{
			return false;
		}

		return true;
	}

	public bool IsSharkMoving(int pos)
	{
		SharkInfo sharkInfo;
		if (m_sharkInfoMap.TryGetValue(pos, out sharkInfo))
		{
			if (sharkInfo.sharkView.m_state != SharkView.State.Moving)
			{
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Maps partitions 101–102, 103–104 and 105–106 to shark positions 0, 1 and 2; other ids give
	/// false.
	/// </summary>
	public bool IsSharkMovingFromPartitionId(int partitionId)
	{
		int pos = -1;

		if (partitionId == 101 || partitionId == 102)
		{
			pos = 0;
		}
		else if (partitionId == 103 || partitionId == 104)
		{
			pos = 1;
		}
		else if (partitionId == 105 || partitionId == 106)
		{
			pos = 2;
		}
		else 
		{
			return false;
		}

		return IsSharkMoving(pos);
	}

	/// <summary>
	/// The next wave plays 2 to 3 seconds from now.
	/// </summary>
	private void RefreshWaveSoundTimer()
	{
		m_waveSoundTimer	= Time.time + UnityEngine.Random.Range(2f, 3f);
	}

	/// <summary>
	/// Returns when the league did not change. Otherwise it destroys the old trophy and
	/// instantiates a new one under the trophy root, hidden. It shows the trophy only after a
	/// texture from a bundle named after the upper-cased league has loaded, and only if the
	/// manifest lists that bundle.
	/// </summary>
	public void RefreshCasinoLeagueTrophy(string league)
	{
		if (m_league == league)
		{
			return;
		}

		m_league	= league;

		if (m_casinoLeagueTrophy != null)
		{
			GameObject.Destroy(m_casinoLeagueTrophy);
			m_casinoLeagueTrophy = null;
		}

		Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync(AssetBundleLabel.ResortModels__Trophy.ToString(), "Trophy", (instantiatedObject) =>
		{
			// Unity's == reports a destroyed object as null, so late callbacks stop once this view
			// is gone.
			if (this == null)
			{
				return;
			}

			m_casinoLeagueTrophy					= instantiatedObject;
			m_casinoLeagueTrophy.transform.localEulerAngles	= Vector3.zero;
			m_casinoLeagueTrophy.transform.localScale		= Vector3.one;
			m_casinoLeagueTrophy.SetActive(false);

			Util.RefreshShader(m_casinoLeagueTrophy);

			string					trophyStr = league.Substring(0, league.Length).ToUpper();
			string					textureName		= PartialAssetBundleLabel.Textures__Resort__Trophy__ + trophyStr;

			if (Singleton<AssetBundleManifestManager>.I.Contains(textureName))
			{
				Singleton<ResourceManager>.I.LoadAsync<Texture>(textureName, league.ToString(), (assetObject) =>
				{
					if (this == null)
					{
						return;
					}

					foreach (Renderer renderer in m_casinoLeagueTrophy.GetComponentsInChildren<Renderer>(true))
					{
						renderer.material.mainTexture	= assetObject;
					}

					m_casinoLeagueTrophy.SetActive(true);
				}, null, null);
			}
		}, (errorCode) =>
		{
		}, m_casinoTrophyRoot.transform, Vector3.zero, true, PosType.TAIL);
	}

	/// <summary>
	/// Cached tap prefabs, loaded on first use, and the last spawned splash of each kind.
	/// </summary>
	private GameObject	m_seaTapEffectRef		= null;
	private GameObject	m_seaTapEffect			= null;
	private GameObject	m_inTheseaTapEffectRef	= null;
	private GameObject	m_inTheSeaTapEffect		= null;

	// タップエフェクト(海)
	void startSeaTapEffect(Vector3 pos)
	{
		if (m_seaTapEffectRef == null)
		{
			Util.GetResource(ref m_seaTapEffectRef, "Prefabs/Effect/Resort/SeaTapEffect");
		}

		m_seaTapEffect = null;
		Util.InstantiateGameObject(ref m_seaTapEffect, m_seaTapEffectRef, this.transform, null, false);
		m_seaTapEffect.transform.position				= pos;

		// The int overload excludes 360, so the turn is 0 to 359 degrees.
		float add										= UnityEngine.Random.Range(0, 360);
		m_seaTapEffect.transform.localEulerAngles		= new Vector3(0, add, 0);

		// Each splash destroys itself after two seconds.
		Destroy(m_seaTapEffect, 2f);
	}
	// タップエフェクト(海に入っている所)
	void startInTheSeaTapEffect(Vector3 pos)
	{
		if (m_inTheseaTapEffectRef == null)
		{
			Util.GetResource(ref m_inTheseaTapEffectRef, "Prefabs/Effect/Resort/InTheSeaTapEffect");
		}

		m_inTheSeaTapEffect = null;
		Util.InstantiateGameObject(ref m_inTheSeaTapEffect, m_inTheseaTapEffectRef, this.transform, null, false);
		// The in-sea splash keeps the hit's x and z but is fixed at y −4.
		m_inTheSeaTapEffect.transform.position			= new Vector3(pos.x, -4f, pos.z);

		Destroy(m_inTheSeaTapEffect, 2f);
	}

	// シャーク表示中か
	bool isSharkIn(int partationId)
	{
		// 未オープンは表示しない
		Partition partition = Singleton<CasinoApp>.I.GetPartition(partationId);
		// True when the partition is open and at least one of its positions holds an open user
		// building.
		if (partition == null || partition.state != Partition.State.Open)
		{
			return false;
		}

		foreach (int pos in partition.poses)
		{
			UserBuilding userBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
			// 建物タイプ（オープン/クローズ）
			if (userBuilding != null && userBuilding.state == UserBuilding.State.Open)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Each shark's parent name must parse as an int; the first shark whose parent name equals no
	/// decides, and counts as active while Moving or GoOut.
	/// </summary>
	bool isSharkMoving(int no)
	{
		foreach (var sharkInfo in m_sharkInfoMap.Values)
		{
			string parentName = sharkInfo.sharkView.transform.parent.name;
			if(no == int.Parse(parentName))
			{
				return (sharkInfo.sharkView.m_state == SharkView.State.Moving || sharkInfo.sharkView.m_state == SharkView.State.GoOut);
			}
		}

		return false;
	}

	/// <summary>
	/// Slots 1 to 3 check their two partitions and, for slots 1 and 3, any shark moving there. Slot
	/// 2 depends on tutorial progress: after the final tutorial it uses the same rule; after
	/// tutorial 2 or the tutorial camera move it checks only the partitions; before that it is
	/// always true. Other numbers give false.
	/// </summary>
	public bool IsSharkMove(int no)
	{
		bool result = false;
		switch(no)
		{
		case 1:
			result = isSharkIn(101) || isSharkIn(102) || isSharkMoving(1);
			break;
		case 2:
			if(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
			{
				result = isSharkIn(103) || isSharkIn(104) || isSharkMoving(2);
			}
			else if((Singleton<ServerDataManager>.I.ExistUserTutorial(2)) || (Singleton<TutorialManager>.I.GetCameraMgr().IsMoveCameraFinish()))
			{
				result = isSharkIn(103) || isSharkIn(104);
			}
			else
			{
				result = true;
			}
			break;
		case 3:
			result = isSharkIn(105) || isSharkIn(106) || isSharkMoving(3);
			break;
		}
		return result;
	}

	/// <summary>
	/// Destroys the light object and the last bus stop model, then drops prefab references and the
	/// shark and kraken records.
	/// </summary>
	protected void OnDestroy()
	{
		if(m_lightObj != null)
		{
			Destroy(m_lightObj);
			m_lightObj = null;
		}

		if (m_busstopObject != null)
		{
			GameObject.Destroy(m_busstopObject);
		}
		m_busstopObject = null;

		m_inTheSeaRoot.Clear();
		m_resResortBg =
		m_resResortInTheSea =
		m_resResortSea =
		m_resVolcano =
		m_resSeaLight =
		m_resBuildingArrow =
		m_resShark =
		m_resKraken =
		m_resUserPartitionView =
		m_resSignbordLock =
		m_resSignbordUnlocked =
		m_resSignbordLock2 =
		m_resSignbordUnlocked2 =
		m_resSignbordLock3 =
		m_resSignbordUnlocked3 =
		m_resSignbordUpgrade =
		m_resYacht =
		m_resTrashCanR =
		m_resTrashCanB =
		m_resTrashBinA =
		m_resTrashBinB =
		m_resTrashDriftwood =
		m_resBusstop =
		m_resFerryBusstop =
		m_resFerryPort =
		m_resFerryPortB =
		m_resVolcano = null;
		for (int i = 0; i < m_resBuildingKanban.Length; i++)
		{
			m_resBuildingKanban[i] = null;
		}

		m_sharkInfoMap.Clear();
		m_krakenView = null;
	}
	
	/// <summary>
	/// Runs once per frame from the host. It starts the volcano wait once, plays the waves when the
	/// timer expires, updates column fading and the position pulse, and bounces the cursor alpha
	/// while a partition is selected. On mouse release it handles sea, in-sea and river taps.
	/// </summary>
	public void OnUpdate()
	{
        // start waitはボタンが登録された後
		if (m_waitVolcanoEffect)
		{
			StartCoroutine(volcanoWait());
			m_waitVolcanoEffect = false;
		}

		// 波の効果音
		if (m_waveSoundTimer < Time.time)
		{
			foreach	(WaveView waveView in m_waveViews)
			{
				waveView.Wave();
			}
			RefreshWaveSoundTimer();
		}

		// 透過
		UpdateObjectTransparent();

		UpdateBuildingPosEffects();

		// 選択UI
		if (m_selectPartition)
		{
			// Same bounce as the building pulse: alpha moves by speed per second and the speed's
			// sign flips at min and max.
			m_selectPartitionAlpha			+= Time.deltaTime * m_selectPartitionAlphaSpeed;

			if (m_selectPartitionAlpha < m_selectPartitionAlphaMin)
			{
				m_selectPartitionAlphaSpeed			= Mathf.Abs(m_selectPartitionAlphaSpeed);
				m_selectPartitionAlpha				= m_selectPartitionAlphaMin;
			}
			else if(m_selectPartitionAlpha > m_selectPartitionAlphaMax)
			{
				m_selectPartitionAlphaSpeed			= -Mathf.Abs(m_selectPartitionAlphaSpeed);
				m_selectPartitionAlpha				= m_selectPartitionAlphaMax;
			}

			UpdateSelectPartiotionAlpha();
		}

		// クリック
		if (Input.GetMouseButtonUp(0))
		{
			Button button	= Singleton<ButtonManager>.I.hitButton;
			if (button != null)
			{
				// Only the part before the first '_' chooses the case; other button names are not
				// handled here.
				string[] btnNames	= button.btnName.Split('_');
				switch (btnNames[0])
				{
				case "BtnSea":
					// 効果音
					Singleton<SoundManager>.I.PlaySound(21, false, false, 1f);
					// タップエフェクトを出力
					startSeaTapEffect(Singleton<ButtonManager>.I.hit.point);
					if (m_onTapAction != null)
					{
						m_onTapAction();
					}
					break;

				case "BtnInTheSea":
					// 効果音
					Singleton<SoundManager>.I.PlaySound(70, false, false, 1f);
					// タップエフェクトを出力
					startInTheSeaTapEffect(Singleton<ButtonManager>.I.hit.point);
					if (m_onTapAction != null)
					{
						m_onTapAction();
					}
					break;

				case "BtnRiver":
					// 海と同じ音で良いみたいなので海と同じ音をならす
					Singleton<SoundManager>.I.PlaySound(21, false, false, 1f);

					startSeaTapEffect(Singleton<ButtonManager>.I.hit.point);
					if (m_onTapAction != null)
					{
						m_onTapAction();
					}
					break;
				}
			}
		}

	}

	/// <summary>
	/// Ignored from level 2 until volcanoWait resets. The tap effect is recreated on every call,
	/// but taps only count while the volcano is tappable. The count carries across levels: the
	/// third tap gives level 1 and effect 2, the fifth gives the eruption with sound 514, effect 3,
	/// coins and the reset timer.
	/// </summary>
	public void TapVolcano(ResortController resort)
    {
        if (m_volcanoLevel >= 2)
        {
            return;
        }

		VolcanoTap.SetActive(true);	//常に見えるの

		if (!Singleton<LocalDataManager>.I.IsTapVolcano())
		{
			return;
		}

		m_volcanoTapCount++;

        if (m_volcanoLevel == 0 && m_volcanoTapCount >= 3)
        {
			// The first effect is removed four seconds later unless the fifth tap comes sooner, in
			// which case the next branch stops this coroutine and destroys it at once.
			m_deleteVolcanoEffectFirst = deleteVolcanoEffectFirst();
			StartCoroutine(m_deleteVolcanoEffectFirst);
			Util.GetResourceGameObject(ref m_volcanoEffect, "Prefabs/Effect/Volcano/VolcanoEffect2", m_volcanoEffectRoot);
			m_volcanoLevel = 1;
		}
        else if (m_volcanoLevel == 1 && m_volcanoTapCount >= 5)
        {
			if (m_deleteVolcanoEffectFirst != null)
			{
				StopCoroutine(m_deleteVolcanoEffectFirst);
				UnityEngine.Object.Destroy(m_volcanoEffectFirst);
				m_volcanoEffectFirst = null;
				m_deleteVolcanoEffectFirst = null;
			}

			if (m_volcanoEffect != null)
			{
	            UnityEngine.Object.Destroy(m_volcanoEffect);
				m_volcanoEffect = null;
			}

			Singleton<SoundManager>.I.PlaySound(514, false, false, 1f);
			Util.GetResourceGameObject(ref m_volcanoEffect, "Prefabs/Effect/Volcano/VolcanoEffect3", m_volcanoEffectRoot);
            m_volcanoLevel = 2;

			StartCoroutine(volcanoWait());

            int iMin = 5;
            int iMax = 11;

			// The int overload excludes 11, so the coin count is 5 to 10, and the collect effect
			// shows the same number.
			int r = UnityEngine.Random.Range(iMin, iMax);

			resort.SendCollectVolcanoCoin(r, m_volcanoRoot.transform);

            // コイン演出
            if (m_volcanoCoinEffect != null)
            {
                UnityEngine.Object.Destroy(m_volcanoCoinEffect);
				m_volcanoCoinEffect = null;
            }

			Util.GetResourceGameObject(ref m_volcanoCoinEffect, "Prefabs/View/Resort/UserBuildingCollectEffect", m_volcanoCoinRoot.transform);
			m_volcanoCoinEffect.transform.localScale = Vector3.one;

			UserBuildingCollectEffect effect = m_volcanoCoinEffect.GetComponent<UserBuildingCollectEffect>();
			effect.SetIcon(UserBuildingCollectEffect.EffectType.Coin, r, resort.resortManager.cam3d);

			exSpriteFont spriteFont = m_volcanoCoinEffect.GetComponent<exSpriteFont>();

			effect.ShowIcon();

			//ここで火山復活の処理
            Singleton<LocalDataManager>.I.EruptionVolcano(ERUPTION_VOLCANO_ADD_TIME);
        }
    }
	private static float ERUPTION_VOLCANO_ADD_TIME = 300f;	// 五分
	/// <summary>
	/// After two seconds resets the level and tap count and removes the current effect. It then
	/// checks every frame until the volcano is tappable again and shows the first effect.
	/// </summary>
	IEnumerator volcanoWait()
	{
		yield return new WaitForSeconds(2);

		m_volcanoLevel = 0;
		m_volcanoTapCount = 0;

		if (m_volcanoEffect != null)
		{
            UnityEngine.Object.Destroy(m_volcanoEffect);
			m_volcanoEffect = null;
		}

		while (!Singleton<LocalDataManager>.I.IsTapVolcano())
		{
			yield return null;
		}
		Util.GetResourceGameObject(ref m_volcanoEffectFirst, "Prefabs/Effect/Volcano/VolcanoEffect1", m_volcanoEffectRoot);
	}

	/// <summary>
	/// Removes the first effect after four seconds and clears the handle so TapVolcano knows it has
	/// finished.
	/// </summary>
	IEnumerator deleteVolcanoEffectFirst()
	{
		yield return new WaitForSeconds(4);

		UnityEngine.Object.Destroy(m_volcanoEffectFirst);
		m_volcanoEffectFirst = null;

		m_deleteVolcanoEffectFirst = null;
	}

	private int					m_volcanoTapCount;
	private IEnumerator		    m_deleteVolcanoEffectFirst = null;
}
