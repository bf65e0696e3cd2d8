/*
 * Builds and drives a top-down 3D route map. World positions of relay-point nodes, building slots
 * and partitions are projected onto a flat map plane under m_root, where icons, road lines and
 * partition shadows are created once. Awake precomputes the projection ranges and loads the
 * prefabs. Init must come next: it stores the cameras and the background view, then calls
 * CreateObjects, which creates every object, straightens positions through AdjustPos and fills the
 * lookup dictionaries the rest of the class reads. Later calls such as Refresh, RefreshRoute,
 * RefreshGhostRoute and the two RefreshValidStartingPoint methods only show, hide, recolour or
 * redraw on top of those objects. RouteLineManager keeps one LineRenderer per consecutive pair of
 * relay points for the current, ghost and other routes, and RouteEffect keeps marker effects by
 * id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

public class ResortMap3DView : MonoBehaviour
{
	public delegate void RefreshBusPassengers(Dictionary<int, int> busPassengersMap);

	[SerializeField]
	private ResortBusRouteCamera m_busRouteCamera;
	[SerializeField]
	private GameObject m_floor;
	[SerializeField]
	private GameObject m_bgWhite;
	[SerializeField]
	private GameObject m_bg;
	[SerializeField]
	private GameObject m_beachObject;
	[SerializeField]
	private GameObject m_seaObject;
	[SerializeField]
	private GameObject m_bgRoot;
	[SerializeField]
	private GameObject m_root;
	[SerializeField]
	private GameObject m_ferryRoot;
	[SerializeField]
	private GameObject m_airportRoot;
	[SerializeField]
	private GameObject m_headOfficeRoot;
	[SerializeField]
	private Material m_roadMaterial;
	[SerializeField]
	private Material m_routeLineMaterial;
	[SerializeField]
	private Material m_otherRouteLineMaterial;
	/// <summary>
	/// Not serialized, so it stays null until Init stores the 2D camera. CreateObjects passes it to
	/// each partition view, so Init must run before CreateObjects.
	/// </summary>
	private Camera m_camera2d;
	[SerializeField]
	private Camera m_camera3d;
	[SerializeField]
	private LineRenderer m_ferryRoadRenderer;
	[SerializeField]
	private GameObject m_routePartitionRoot;
	[SerializeField]
	private GameObject m_routeBuildingRoot;
	[SerializeField]
	private GameObject m_routeUserBuildingRoot;
	[SerializeField]
	private GameObject m_routeIntersectionRoot;
	[SerializeField]
	private GameObject m_routeRoadRoot;
	[SerializeField]
	private GameObject m_routeBusstopRoot;
	[SerializeField]
	private GameObject m_routeEffectRoot;
	[SerializeField]
	private GameObject m_routeEdditingRoot;
	[SerializeField]
	private GameObject m_routeGhostRoot;
	[SerializeField]
	private GameObject m_routeOtherRoot;
	[SerializeField]
	private GameObject m_ferryPortPassengersRoot;
	[SerializeField]
	private MapArrowView m_mapArrowView;
	/// <summary>
	/// Size of the map plane that the background x and z ranges are stretched onto.
	/// GetMapPosFromWorldPos multiplies by these values when icons are created, so changing them
	/// through the setters after CreateObjects leaves existing icons where they are.
	/// </summary>
	[SerializeField]
	private float m_mapWidth = 480;
	[SerializeField]
	private float m_mapHeight = 90;
	/// <summary>
	/// Scales both the icons and every offset applied in AdjustPos and in the intersection shift,
	/// so icons and their spacing grow together. mapEffectScale derives 30% of it.
	/// </summary>
	[SerializeField]
	private float m_mapIconScale = 1;
	private ResortBgView m_resortBgView;
	/// <summary>
	/// Holds one BoxCollider per busstop icon, added in CreateObjects, and is exposed through
	/// busstopIconColliders.
	/// </summary>
	private List<Collider> m_busstopIconColliders = new List<Collider>();
	private GameObject m_resBusstopIconView;
	private GameObject m_resIntersectionIconView;
	private GameObject m_resBuildingIconView;
	private GameObject m_resBuildingBgIconView;
	/// <summary>
	/// World-space bounds of the background area on x and z. Together with the map size they define
	/// the linear projection in GetMapPosFromWorldPos and its inverse. Awake derives the ranges and
	/// their reciprocals once, so these bounds must not change afterwards.
	/// </summary>
	private float m_bg3dMinX = 4830;
	private float m_bg3dMaxX = 5130;
	private float m_bg3dMinZ = -24;
	private float m_bg3dMaxZ = 22;
	private GameObject m_resRouteBusstop;
	private GameObject m_resRouteFerry;
	private GameObject m_resRoutePartitionView;
	private Vector3 m_iconScale;
	/// <summary>
	/// Half of the background's local x and y scale, set in Awake. GetRoadPosFromWorldPos adds it
	/// to a projected position together with the root position.
	/// </summary>
	private Vector3 m_iconOffset;
	private float m_bg3dXRange;
	private float m_bg3dZRange;
	/// <summary>
	/// Reciprocals of the ranges, so the projection multiplies instead of dividing. A zero range
	/// would make them infinite.
	/// </summary>
	private float m_bg3dXRangeRec;
	private float m_bg3dZRangeRec;
	/// <summary>
	/// Keyed by building slot position. CreateUserBuilding fills it for middle and large slots, and
	/// RefreshBuilding shows or hides each icon depending on whether its slot is in
	/// m_userBuildingPosMap.
	/// </summary>
	private Dictionary<int, BuildingIconView> m_buildingIconObjectMap = new Dictionary<int, BuildingIconView>();
	private List<BuildingBgIcon3DView> m_buildingBgIconObjects = new List<BuildingBgIcon3DView>();
	private List<GameObject> m_mapIconObjects = new List<GameObject>();
	/// <summary>
	/// Busstop icon views by relay point id. GetBusstopIconView indexes this map directly, so an
	/// unknown id throws KeyNotFoundException.
	/// </summary>
	private Dictionary<int, BusstopIconView> m_busstopIconViewMap = new Dictionary<int, BusstopIconView>();
	/// <summary>
	/// Holds the caller's dictionary handed to Init as a reference, so RefreshBuilding sees
	/// whatever that dictionary contains when it runs.
	/// </summary>
	private Dictionary<int, UserBuildingView> m_userBuildingPosMap = new Dictionary<int, UserBuildingView>();
	private RouteLineManager m_ghostRouteLineManager = new RouteLineManager();
	[SerializeField]
	private PartitionList m_partitionList;
	/// <summary>
	/// Partition shadow views by partition id. Only partitions that CreateObjects found in
	/// m_partitionList.map get an entry; RefreshPartitionActive ignores any other id.
	/// </summary>
	private Dictionary<int, RoutePartitionView> m_routePartitionViewMap = new Dictionary<int, RoutePartitionView>();
	[SerializeField]
	private MapCarView m_mapCarView;
	[SerializeField]
	private MapCarView m_mapGhostCarView;
	[SerializeField]
	private MapFerryPortView m_mapFerryPortView;
	[SerializeField]
	private GameObject m_ferryPortPassengersTarget;
	// コールバック
	private RefreshBusPassengers m_refreshBusPassengersDelegate;
	/// <summary>
	/// Cleared together with the current and ghost routes in ClearAllRoute.
	/// </summary>
	RouteLineManager m_otherRouteRouteLineManager = new RouteLineManager();
	/// <summary>
	/// Map position of a relay node of Point category, which gets no icon of its own. mapPos is the
	/// root position plus the projected position. adjustMapPos is that value after AdjustPos.Adjust
	/// and the beach offset, and partition shadows read it when a route id has no icon.
	/// </summary>
	class RelayPointNode2d
	{
		public Vector3 mapPos = Vector3.zero;
		public Vector3 adjustMapPos = Vector3.zero;
		public RelayPointNode2d(Vector3 mapPos)
		{
			this.mapPos = mapPos;
		}
	}
	/// <summary>
	/// Keyed by node id and filled only for Point nodes in CreateObjects.
	/// </summary>
	Dictionary<int, RelayPointNode2d> m_relayPointNode2dMap = new Dictionary<int, RelayPointNode2d>();
	PassengersUtil m_passengersUtil = new PassengersUtil();
	Dictionary<int, PassengersUtil.PassengersInfo> m_partitionInpactInfoMap = new Dictionary<int, PassengersUtil.PassengersInfo>();
	/// <summary>
	/// Emptied every time the ghost route is cleared.
	/// </summary>
	Dictionary<int, PassengersUtil.PassengersInfo> m_prePartitionPassengersMap = new Dictionary<int, PassengersUtil.PassengersInfo>();
	/// <summary>
	/// Moves positions by a horizontal shear measured between the leftmost intersections of the top
	/// row and the bottom row, and adds fixed per-area offsets for building icons. CreateObjects
	/// builds the single instance, and GetAdjustedMapPosFromWorldPos reuses it, so that getter
	/// needs CreateObjects to have run.
	/// </summary>
	class AdjustPos
	{
		private float m_topIntersectionY;
		private float m_diffX;
		private float m_diffY;
		public AdjustPos(float topIntersectionY, float diffX, float diffY)
		{
			m_topIntersectionY = topIntersectionY;
			m_diffX = diffX;
			m_diffY = diffY;
		}
		public void AdjustBeach(ref Vector3 pos, float iconScale)
		{
			// Moves z up by 4 units per icon scale, for example 2 units at scale 0.5. It is used
			// for building slots from 10000 up to 19999 and for every Point node's adjusted
			// position.
			pos.z += 4f * iconScale;
		}
		public Vector3 AdjustBuildingIconView(GameObject view, int buildingPos, float iconScale, bool beachAdjustPos = true)
		{
			// Starts from the sheared position, then adds at most one area offset.
			var pos = Adjust(view.gameObject.transform.position);
			// The place number is the slot position divided by 100 and rounded down: slot 1234
			// gives place 12. The place decides whether the mountain offsets apply.
			var place = Mathf.FloorToInt(buildingPos * 0.01f);
			// Mountain places are checked first and get their offsets even when beachAdjustPos is
			// false. Right-hand mountain places also move 50 units left per icon scale.
			if (Partition.IsMountainPartition(place))
			{
				pos.z -= (11f * iconScale);
				if (Partition.IsRightMountainPartition(place))
				{
					pos.x -= (50f * iconScale);
				}
			}
			else if (beachAdjustPos && buildingPos >= 20000)
			{
				// Tested before the 10000 threshold, so positions from 20000 up get only the
				// 40-unit shift and not the beach shift as well.
				pos.z += (40f * iconScale);
			}
			else if (beachAdjustPos && buildingPos >= 10000)
			{
				AdjustBeach(ref pos, iconScale);
			}
			return pos;
		}
		public Vector3 Adjust(Vector3 targetPosition)
		{
			// upY is how far below the top row the target lies on z. At or above the top row, r
			// stays 1 and the full diffX is subtracted. At the bottom row, upY equals diffY, so r
			// is 0 and x is unchanged. For example, with diffX 20 and diffY 40, a point 10 below
			// the top gives r = 1 - 0.25 = 0.75 and moves 15 left. Points below the bottom row get
			// a negative r and move right. diffY must not be zero.
			float upY = m_topIntersectionY - targetPosition.z;
			float r = 1;
			if (upY > 0)
			{
				r = upY / m_diffY;
				r = 1 - r;
			}
			Vector3 adjustPosition = targetPosition;
			adjustPosition.x -= ((m_diffX * r) * 1);
			targetPosition = adjustPosition;
			return targetPosition;
		}
	}
	Dictionary<int, RelayPointObjectInfo> m_relayPointObjectMap = new Dictionary<int, RelayPointObjectInfo>();
	Dictionary<int, RelayPointObjectInfo> m_busstopRelayPointFromBusstopIdMap = new Dictionary<int, RelayPointObjectInfo>();
	Dictionary<int, RelayPointObjectInfo> m_relayPointObjectNodeMap = new Dictionary<int, RelayPointObjectInfo>();
	RelayPointNode[] m_intersectionNodeRowTops = new RelayPointNode[6];
	ResortMapMaterialCluster m_materialCluster = new ResortMapMaterialCluster();
	[SerializeField]
	private RouteLineManager m_routeLineManager = new RouteLineManager();
	/// <summary>
	/// Owns an ordered list of two-point line segments, each a LineRenderer on its own GameObject,
	/// that together draw one route. The list order is the route order, and the routes property
	/// rebuilds the relay id sequence from it.
	/// </summary>
	[System.Serializable]
	public class RouteLineManager
	{
		/// <summary>
		/// Bundles the arguments for AddLine. The colour is read from the material's _Color
		/// property during construction, so the material must have that property.
		/// </summary>
		public class LineConfig
		{
			public string name;
			public ResortMap3DView mapView;
			public Transform parent;
			public int renderQueue;
			public RelayPointObjectInfo startRelayPointInfo;
			public RelayPointObjectInfo endRelayPointInfo;
			public Material lineMaterial;
			public bool textureAnime;
			public float lineSize;
			private Color m_lineColor;
			public LineConfig(
				ResortMap3DView mapView,
				Transform parent, 
				string name, 
				int renderQueue, 
				RelayPointObjectInfo startRelayPointInfo, 
				RelayPointObjectInfo endRelayPointInfo, 
				Material lineMaterial, 
				float lineSize, 
				bool textureAnime = false)
			{
				this.mapView = mapView;
				this.parent = parent;
				this.name = name;
				this.renderQueue = renderQueue;
				this.startRelayPointInfo = startRelayPointInfo;
				this.endRelayPointInfo = endRelayPointInfo;
				this.lineMaterial = lineMaterial;
				this.textureAnime = textureAnime;
				this.lineSize = lineSize;
				m_lineColor = lineMaterial.GetColor("_Color");
			}
			public Color lineColor
			{
				get { return m_lineColor; }
			}
		}
		/// <summary>
		/// Id of the route being shown; RefreshGhostRoute stores the user bus id here. Clear resets
		/// it to -1.
		/// </summary>
		int m_id;
		[System.Serializable]
		public class LineInfo
		{
			public GameObject gameObject;
			public LineRenderer lineRenderer;
			public RelayPointObjectInfo startRelayPoint = null;
			public RelayPointObjectInfo endRelayPoint = null;
			public UVAnimation uvAnimation;
			private Vector3 m_startPos;
			private Vector3 m_endPos;
			private Color m_color;
			/// <summary>
			/// Written to the line's material every time an endpoint changes, through
			/// RefreshRenderQueue.
			/// </summary>
			public int renderQueue = 3000;
			public LineInfo()
			{
			}
			public Vector3 startPos
			{
				get { return m_startPos; }
			}
			public Vector3 endPos
			{
				get { return m_endPos; }
			}
			public Color color
			{
				get { return m_color; }
			}
			public void Init(GameObject gameObject, int renderQueue)
			{
				this.gameObject = gameObject;
				this.renderQueue = renderQueue;
			}
			public void PlayUVAnimation()
			{
				uvAnimation.Play();
			}
			public void StopUVAnimation()
			{
				uvAnimation.Stop();
			}
			/// <summary>
			/// Adds the component whether or not enabled is true, so every line created by AddLine
			/// has one and the Play and Stop calls always find it. Only enabled lines get the -0.04
			/// U scroll.
			/// </summary>
			public void AddUVAnimation(bool enabled)
			{
				if (uvAnimation == null)
				{
					uvAnimation = gameObject.AddComponent<UVAnimation>();
				}

				if (enabled)
				{
					uvAnimation.SetUAnime(-0.04f);
				}
			}
			/// <summary>
			/// In Unity, reading lineRenderer.material returns that renderer's own material
			/// instance. Changing one line's colour or alpha therefore leaves the material asset
			/// and other lines unchanged.
			/// </summary>
			public void SetColor(Color color)
			{
				m_color = color;
				lineRenderer.material.SetColor("_Color", m_color);
			}
			/// <summary>
			/// Only drops references, which turns active false; RouteLineManager.Clear destroys the
			/// GameObject itself.
			/// </summary>
			public void Clear()
			{
				lineRenderer = null;
				startRelayPoint = null;
				endRelayPoint = null;
			}
			public void AttachLineRenderer(LineRenderer lineRenderer)
			{
				this.lineRenderer = lineRenderer;
			}
			private void SetStartPos(Vector3 pos)
			{
				m_startPos = pos;
				lineRenderer.SetPosition(0, pos);
			}
			private void SetEndPos(Vector3 pos)
			{
				m_endPos = pos;
				lineRenderer.SetPosition(1, pos);

				// Repeats the texture once per 10 units of length so the animated pattern keeps
				// its density; a 50-unit line gets a U scale of 5. Only the end setter does this
				// and it reads m_startPos, so the start must be set first, as AddLine does.
				if (uvAnimation != null)
				{
					var distance = (m_endPos - m_startPos).magnitude;
					uvAnimation.SetTextureScale(distance / 10f, 1);
				}
			}
			public Vector3 SetStartingRelayPoint(RelayPointObjectInfo startRelayPoint)
			{
				this.startRelayPoint = startRelayPoint;
				// The icon's localPosition is used, and because useWorldSpace is off, the point is
				// read in the line object's own space.
				var pos = startRelayPoint.iconObject.transform.localPosition;
				RefreshRenderQueue();
				SetStartPos(pos);
				return pos;
			}
			public Vector3 SetEndingRelayPoint(RelayPointObjectInfo endRelayPoint)
			{
				this.endRelayPoint = endRelayPoint;
				var pos = endRelayPoint.iconObject.transform.localPosition;
				RefreshRenderQueue();
				SetEndPos(pos);
				return pos;
			}
			public void SetEndingPos(Vector3 pos, bool front = false)
			{
				RefreshRenderQueue(front);
				SetEndPos(pos);
			}
			public void RefreshRenderQueue(bool front = false)
			{
				lineRenderer.material.renderQueue = renderQueue;
			}
			public bool active
			{
				get { return (lineRenderer != null); }
			}

		}
		[SerializeField]
		private List<LineInfo> m_lineObjects = new List<LineInfo>();
		public RouteLineManager()
		{
		}
		public int id
		{
			set { m_id = value; }
			get { return m_id; }
		}
		public List<LineInfo> lineObjects
		{
			get { return m_lineObjects; }
		}
		/// <summary>
		/// Rebuilds the relay id sequence from the segments: the start of every line, plus the last
		/// line's end unless it closes on itself. For example, RefreshRoute with [A, B, C] creates
		/// A→B, B→C and C→C, and this property returns [A, B, C] again. An empty manager returns an
		/// empty list.
		/// </summary>
		public List<int> routes {
			get
			{
				List<int> r = new List<int>();
				if (m_lineObjects.Count == 0) return r;
				foreach (var lineObject in m_lineObjects)
				{
					r.Add(lineObject.startRelayPoint.id);
				}
				int last = m_lineObjects.Count - 1;
				if (m_lineObjects[last].startRelayPoint.id == m_lineObjects[last].endRelayPoint.id) 
				{
					return r;
				}

				r.Add(m_lineObjects[last].endRelayPoint.id);
				return r;
			}
		}
		/// <summary>
		/// Each object is deactivated first because Destroy only takes effect at the end of the
		/// frame; deactivating hides the line right away.
		/// </summary>
		public void Clear()
		{
			foreach (var lineObject in m_lineObjects)
			{
				if (lineObject.gameObject) 
				{
					lineObject.gameObject.SetActive(false);
					GameObject.Destroy(lineObject.gameObject);
				}
				lineObject.Clear();
			}
			m_lineObjects.Clear();
			m_id = -1;
		}
		public void PlayUVAnimation()
		{
			foreach (var lineObject in m_lineObjects)
			{
				lineObject.PlayUVAnimation();
			}
		}
		public void StopUVAnimation()
		{
			foreach (var lineObject in m_lineObjects)
			{
				lineObject.StopUVAnimation();
			}
		}
		/// <summary>
		/// Keeps the rgb last stored by SetColor and replaces only the alpha on every line.
		/// </summary>
		public void SetLineAlpha(float alpha)
		{
			foreach (var lineInfo in m_lineObjects)
			{
				var c = lineInfo.color;
				c.a = alpha;
				lineInfo.SetColor(c);
			}
		}
		public int Count
		{
			get { return m_lineObjects.Count; }
		}
		public LineInfo GetLineInfo(int index)
		{
			return m_lineObjects[index];
		}
		public RelayPointObjectInfo GetStartRelayPoint(int index)
		{
			return m_lineObjects[index].startRelayPoint;
		}
		public RelayPointObjectInfo GetEndRelayPoint(int index)
		{
			return m_lineObjects[index].endRelayPoint;
		}
		public void RemoveRelayPoint(LineInfo lineInfo)
		{
			m_lineObjects.Remove(lineInfo);
		}
		public LineInfo GetLastLineInfo()
		{
			if (m_lineObjects.Count == 0) return null;
			return m_lineObjects[m_lineObjects.Count - 1];
		}
		/// <summary>
		/// Creates the object, its UV animation, the renderer, the material and colour, then both
		/// endpoints from the relay icons. Only after that is the object parented, with zero local
		/// offset and unit scale, and appended to the end of the route.
		/// </summary>
		public void AddLine(LineConfig config)
		{
			var lineInfo = new LineInfo();
			lineInfo.gameObject = new GameObject();
			lineInfo.AddUVAnimation(config.textureAnime);
			lineInfo.renderQueue = config.renderQueue;
			lineInfo.gameObject.name = config.name;
			lineInfo.lineRenderer = lineInfo.gameObject.AddComponent<LineRenderer>();
			lineInfo.lineRenderer.SetWidth(config.lineSize, config.lineSize);
			lineInfo.lineRenderer.material = config.lineMaterial;
			lineInfo.SetColor(config.lineColor);
			lineInfo.lineRenderer.SetVertexCount(2);
			lineInfo.lineRenderer.useWorldSpace = false;
			lineInfo.SetStartingRelayPoint(config.startRelayPointInfo);
			lineInfo.SetEndingRelayPoint(config.endRelayPointInfo);
			lineInfo.gameObject.SetActive(true);
			lineInfo.gameObject.transform.parent = config.parent;
			lineInfo.gameObject.transform.localPosition = new Vector3(0, 0, 0);
			lineInfo.gameObject.transform.localScale = Vector3.one;
			m_lineObjects.Add(lineInfo);
		}
		/// <summary>
		/// Removes the last segment and returns its end relay id. If another remaining segment
		/// still starts at that id, it returns -1. For example, with A→B, B→C it returns C; with
		/// A→B, B→A it returns -1, because A→B still starts at A. The list must not be empty.
		/// </summary>
		public int DeleteLastRelayPoint(ResortMap3DView mapView)
		{
			int index = m_lineObjects.Count - 1;
			var lineInfo = m_lineObjects[index];
			var lastRelayPointId = lineInfo.endRelayPoint.id;
			m_lineObjects.RemoveAt(index);
			lineInfo.gameObject.SetActive(false);
			GameObject.Destroy(lineInfo.gameObject);
			if (m_lineObjects.Count > 0)
			{
				// Fetches the LineRenderer from the new last line's own GameObject and attaches it
				// to that same LineInfo.
				GetLastLineInfo().AttachLineRenderer(m_lineObjects[m_lineObjects.Count - 1].gameObject.GetComponent<LineRenderer>());
			}

			var lineInfoObject = m_lineObjects.Find(x =>
			x.startRelayPoint.id == lastRelayPointId
			);
			if (lineInfoObject != null) return -1;
			return lastRelayPointId;
		}
	}
	List<GameObject> m_roadObjects = new List<GameObject>();
	/// <summary>
	/// Width of the current and ghost route lines; roads and other routes use the fixed
	/// roadLineSize of 4.
	/// </summary>
	float m_lineSize = 8;
	public ResortBusRouteCamera busRouteCamera {
		get 
		{
			return m_busRouteCamera;
		}
	}
	public float mapWidth
	{
		set { m_mapWidth = value; }
	}
	public float mapHeight
	{
		set { m_mapHeight = value; }
	}
	public float mapIconScale
	{
		get { return m_mapIconScale; }
		set { m_mapIconScale = value; }
	}
	public float mapEffectScale
	{
		// Effects are drawn at 30% of the icon scale, for example 0.3 at icon scale 1.
		get { return (m_mapIconScale * 0.3f); }
	}
	public GameObject bgWhite {
		get { return m_bgWhite; }
	}
	public GameObject bg {
		get { return m_bg; }
	}
	public GameObject beach {
		get { return m_beachObject; }
	}
	public GameObject sea {
		get { return m_seaObject; }
	}
	public GameObject bgRoot {
		get { return m_bgRoot; }
	}
	public GameObject root {
		get { return m_root; }
	}
	public Material roadMaterial {
		get { return m_roadMaterial; }
	}
	public Material routeLineMaterial {
		get { return m_routeLineMaterial; }
	}
	public Material otherRouteLineMaterial {
		get { return m_otherRouteLineMaterial; }
	}
	public List<Collider> busstopIconColliders {
		get { return m_busstopIconColliders;  }
	}
	public Camera camera2d
	{
		get { return m_camera2d; }
	}
	public Camera camera3d
	{
		get { return m_camera3d; }
	}
	public GameObject routeEffectRoot
	{
		get { return m_routeEffectRoot; }
	}
	public GameObject routeEdditingRoot
	{
		get { return m_routeEdditingRoot; }
	}
	/// <summary>
	/// Builds a new list on every access from the current route's segments.
	/// </summary>
	public List<int> currentRoute {
		get 
		{
			return m_routeLineManager.routes;
		}
	}
	/// <summary>
	/// Counts the ids in the current route whose category is Busstop, and returns 0 for an empty
	/// route.
	/// </summary>
	public int currentRouteBusstopCount {
		get
		{
			var currentRoute = this.currentRoute;
			if(currentRoute != null && currentRoute.Count > 0){
				int busstopCount = 0;
				foreach(var relayPointId in currentRoute){
					if(RelayPointNode.GetCategory(relayPointId) == RelayPointNode.Category.Busstop) busstopCount += 1;
				}
				return busstopCount;
			}
			return 0;
		}
	}
	public Dictionary<int, BusstopIconView> busstopIconViewMap {
		get { return m_busstopIconViewMap; }
	}
	public RouteLineManager ghostRouteLineManager
	{
		get { return m_ghostRouteLineManager; }
	}
	public MapCarView mapCarView
	{
		get { return m_mapCarView; }
	}
	public MapCarView mapGhostCarView
	{
		get { return m_mapGhostCarView; }
	}
	public MapFerryPortView mapFerryPortView
	{
		get { return m_mapFerryPortView; }
	}
	public Dictionary<int, PassengersUtil.PassengersInfo> partitionInpactInfoMap
	{
		get { return m_partitionInpactInfoMap; }
	}
	public Dictionary<int, PassengersUtil.PassengersInfo> prePartitionPassengersMap
	{
		get { return m_prePartitionPassengersMap; }
	}
	/// <summary>
	/// Destroys each relay point icon and the ferry model, then drops references to the maps,
	/// prefabs and car views.
	/// </summary>
	void OnDestroy()
	{
		if (m_relayPointObjectNodeMap != null)
		{
			foreach(var relayPoint in m_relayPointObjectNodeMap.Values)
			{
				if (relayPoint.iconObject != null)
				{
					GameObject.Destroy(relayPoint.iconObject);
				}
				relayPoint.iconObject = null;
			}
			m_relayPointObjectNodeMap.Clear();
		}
		m_relayPointObjectNodeMap = null;
		if (m_routePartitionViewMap != null)
		{
			m_routePartitionViewMap.Clear();
		}
		m_routePartitionViewMap = null;

		if (m_buildingIconObjectMap != null)
		{
			m_buildingIconObjectMap.Clear();
		}
		m_buildingIconObjectMap = null;

		if (m_ferryModel != null)
		{
			GameObject.Destroy(m_ferryModel);
		}
		m_ferryModel = null;

		m_resBusstopIconView = null;
		m_resIntersectionIconView = null;
		m_resBuildingIconView = null;
		m_resBuildingBgIconView = null;

		m_resRouteBusstop = null;
		m_resRouteFerry = null;
		m_resRoutePartitionView = null;

		m_mapCarView = null;
		m_mapGhostCarView = null;
	}
	/// <summary>
	/// Precomputes the projection ranges before anything else, because GetMapPosFromWorldPos needs
	/// them during CreateObjects.
	/// </summary>
	void Awake()
	{
		m_bg3dXRange = m_bg3dMaxX - m_bg3dMinX;
		m_bg3dZRange = m_bg3dMaxZ - m_bg3dMinZ;
		m_bg3dXRangeRec = (1f / m_bg3dXRange);
		m_bg3dZRangeRec = (1f / m_bg3dZRange);
		m_iconOffset = new Vector3(m_bg.transform.localScale.x * 0.5f, m_bg.transform.localScale.y * 0.5f, 0);
		// Prefabs are loaded once here and later instantiated by CreateObjects and
		// CreateUserBuilding.
		Util.GetResource<GameObject>(ref m_resBusstopIconView, "Prefabs/View/Resort/Map/BusstopIcon");
		Util.GetResource<GameObject>(ref m_resBuildingIconView, "Prefabs/View/Resort/Map/BuildingIcon3D");
		Util.GetResource<GameObject>(ref m_resBuildingBgIconView, "Prefabs/View/Resort/Map/BuildingBgIcon3D");
		Util.GetResource<GameObject>(ref m_resRouteBusstop, "Prefabs/Resort/RouteBusstop/RouteBusstop");
		Util.GetResource<GameObject>(ref m_resRouteFerry, "Prefabs/Resort/RouteFerry/RouteFerry");
		Util.GetResource<GameObject>(ref m_resRoutePartitionView, "Prefabs/View/Resort/Map/RoutePartitionView");
		Util.GetResource<GameObject>(ref m_resIntersectionIconView, "Prefabs/View/Resort/Map/IntersectionIcon");

		// The route car and the ghost car both come from the same prefab under m_root and stay
		// hidden until a route is set. Only the route car is moved to layer 19.
		Util.GetResourceObject<MapCarView>(ref m_mapCarView, "Prefabs/View/Resort/Map/MapCarView", m_root.transform, Vector3.zero);
		m_mapCarView.Init();
		m_mapCarView.gameObject.SetLayer(19, true);
		m_mapCarView.gameObject.SetActive(false);
		Util.GetResourceObject<MapCarView>(ref m_mapGhostCarView, "Prefabs/View/Resort/Map/MapCarView", m_root.transform, Vector3.zero);
		m_mapGhostCarView.Init();
		// Half alpha tells the ghost car apart from the route car.
		m_mapGhostCarView.SetAlpha(0.5f);
		m_mapGhostCarView.gameObject.SetActive(false);
		
		
	}
	/// <summary>
	/// Must run after Awake. The sea and beach are shown and the ferry root hidden before anything
	/// is built.
	/// </summary>
	public void Init(
		Camera camera2d,
		ResortBgView resortBgView,
		Dictionary<int, UserBuildingView> userBuildingViewPosMap
	)
	{
		ActiveSea(true);
		ActiveBeach(true);
		ActiveFlug(false);

		m_camera2d = camera2d;
		m_resortBgView = resortBgView;
		m_userBuildingPosMap = userBuildingViewPosMap;
		// フェリー待ち人数岸も作っていくとする
		Util.GetResourceObject<MapFerryPortView>(ref m_mapFerryPortView, "Prefabs/View/Resort/Map/MapFerryPortView", m_ferryPortPassengersRoot.transform, Vector3.zero);
		m_mapFerryPortView.transform.localPosition = Vector3.zero;
		m_mapFerryPortView.transform.localScale = Vector3.one;
		m_mapFerryPortView.transform.localEulerAngles = Vector3.zero;
		m_mapFerryPortView.Init(m_camera2d, m_camera3d, m_ferryPortPassengersTarget);
		// Reads the root z before CreateObjects builds anything on the map.
		RefreshDefaultPosition();
		CreateObjects();
	}
	/// <summary>
	/// Creates the arrow view under m_root and gives it the route. SetBusRoute relies on the view
	/// this stores.
	/// </summary>
	public void CreateMapArrow(ReadOnlyCollection<int> busRoutes)
	{
		Util.GetResourceObject<MapArrowView>(ref m_mapArrowView, "Prefabs/View/Resort/Map/MapArrowView", m_root.transform, Vector3.zero);
		m_mapArrowView.Init();
		m_mapArrowView.SetBusRoute(busRoutes, this);
	}
	public void SetMapArrowActive(bool active)
	{
		if (m_mapArrowView != null)
		{
			m_mapArrowView.gameObject.SetActive(active);
		}
	}
	/// <summary>
	/// Unlike SetMapArrowActive, this has no null check, so m_mapArrowView must be set.
	/// </summary>
	public void SetBusRoute(ReadOnlyCollection<int> busRoutes)
	{
		m_mapArrowView.SetBusRoute(busRoutes, this);
	}
	/// <summary>
	/// Shows a user building icon only when its slot position is in the caller's building map, and
	/// colours it from that building view.
	/// </summary>
	void RefreshBuilding()
	{
		foreach (var pair in m_buildingIconObjectMap)
		{
			UserBuildingView buildingView;
			if(m_userBuildingPosMap.TryGetValue(pair.Key, out buildingView))
			{
				pair.Value.gameObject.SetActive(true);
				pair.Value.SetBuildingIconColor(buildingView);
			} 
			else
			{
				// 自分の敷地じゃないので非表示
				pair.Value.gameObject.SetActive(false);
			}
		}
		
		foreach (var buildingObj in m_buildingBgIconObjects)
		{
			// 港以外は土地所持しているか判断する。港は少し特殊なので。
			buildingObj.gameObject.SetActive(m_resortBgView.middleBuildingPositions.ContainsKey(buildingObj.buildingPos));
		}
	}
	void CreateUserBuilding(Vector3 buildingWorldPos, int pos, BuildingImageView.BuildingWidthKind buildingWidthKind)
	{
		BuildingIcon3DView buildingIconView = null;
		GameObject createObject = null;
		CreateMapIcon(ref createObject, m_resBuildingIconView, m_routeUserBuildingRoot.transform, "UserBuilding" + pos, buildingWorldPos);
		buildingIconView = createObject.GetComponent<BuildingIcon3DView>();
		buildingIconView.ActiveIconObject(true);
		buildingIconView.Init(pos, m_materialCluster);
		// The scale read before SetBuildingSize is written back afterwards, so the icon keeps the
		// scale CreateMapIcon gave it.
		Vector3 newScale = buildingIconView.transform.localScale;
		buildingIconView.SetBuildingSize(buildingWidthKind);
		buildingIconView.transform.localScale = newScale;
		// ルートの終点に指定できる３Ｄビルボード
		m_buildingIconObjectMap.Add(pos, buildingIconView);
		buildingIconView.gameObject.SetActive(false);
	}
	/// <summary>
	/// Tints every renderer under the airport, including inactive ones, gray when masked and white
	/// otherwise. m_airportModel exists only after CreateObjects.
	/// </summary>
	public void SetAirportMask(bool mask)
	{
		var renderers = m_airportModel.GetComponentsInChildren<Renderer>(true);
		foreach (var renderer in renderers)
		{
			renderer.material.color = mask ? Color.gray : Color.white;
		}
	}
	GameObject m_ferryModel;
	GameObject m_airportModel;
	bool m_created = false;
	/// <summary>
	/// Runs in a fixed order: models, user building icons, background building icons, relay point
	/// registration, icon creation, row alignment, shear adjustment, roads and finally partition
	/// shadows. Each step reads positions that the earlier steps have settled.
	/// </summary>
	public void CreateObjects()
	{
		// 一度でもデータ取得したら作り直さない。時間がかかってるから。
		if (m_created) return;
		m_created = true;
		m_ferryModel = (GameObject)Instantiate(m_resRouteFerry);
		m_ferryModel.transform.parent = m_ferryRoot.transform;
		m_ferryModel.transform.localPosition = Vector3.zero;
		m_ferryModel.transform.localScale = Vector3.one;
		m_ferryModel.transform.localEulerAngles = Vector3.zero;
		// 空港作成
		Util.GetResourceGameObject(ref m_airportModel, "Prefabs/Resort/RouteAirPort/RouteAirPort", m_airportRoot.transform, Vector3.zero);
		m_airportModel.transform.localEulerAngles = Vector3.zero;
		m_airportModel.transform.localScale = Vector3.one;
		// 会社作成
		GameObject createdObject = null;
		Util.GetResourceGameObject(ref createdObject, "Prefabs/Resort/RouteHeadOffice/RouteHeadOffice", m_headOfficeRoot.transform, Vector3.zero);
		createdObject.transform.localEulerAngles = Vector3.zero;
		createdObject.transform.localScale = Vector3.one;
		
		// ユーザ建物作成
		foreach(var userBuildingPos in m_resortBgView.middleBuildingPositions)
		{
			// Middle slots and large slots share one map, so their keys must not overlap.
			CreateUserBuilding(userBuildingPos.Value.position, userBuildingPos.Key, BuildingImageView.BuildingWidthKind.Middle);
		}
		
		foreach(var leargeBuildingPos in m_resortBgView.leargeBuildingPositions)
		{
			CreateUserBuilding(leargeBuildingPos.Value.position, leargeBuildingPos.Key, BuildingImageView.BuildingWidthKind.Learge);
		}
		// 建物作成
		var openPartitionPoses = new HashSet<int>();
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			if(partition.state != Partition.State.Open) continue;
			foreach (var pos in partition.poses)
			{
				if(openPartitionPoses.Contains(pos)) continue;
				openPartitionPoses.Add(pos);
			}
		}
		foreach (var buildingPos in m_resortBgView.buildingPositions)
		{
			GameObject buildingObject = null;
			CreateMapIcon(ref buildingObject, m_resBuildingBgIconView, m_routeBuildingRoot.transform, "Building" + buildingPos.Key, buildingPos.Value.position);
			buildingObject.SetActive(false);
			BuildingBgIcon3DView buildingView = null;
			buildingView = buildingObject.GetComponent<BuildingBgIcon3DView>();
			buildingView.Init(buildingPos.Key, m_materialCluster);
			var scale = buildingView.transform.localScale;
			buildingView.transform.localScale = scale;
			var pos = buildingView.transform.localPosition;
			buildingView.transform.localPosition = pos;
			m_buildingBgIconObjects.Add(buildingView);
		}
		// ここからリレーポイント作成
		foreach(var node in Singleton<ResortRelayPointManager>.I.relayPointNodeMap.Values)
		{
			// The row comes from the parent name with a leading "Row" removed, so "Row3" gives 3.
			// The row must be 0 to 5 to fit m_intersectionNodeRowTops.
			var rowStr = Regex.Replace(node.transform.parent.name, "^Row", string.Empty);
			var row = int.Parse(rowStr);
			var routeId = int.Parse(node.name);
			// The category is decided from the id parsed out of the node's name, while maps are
			// keyed by nodeId.
			switch(RelayPointNode.GetCategory(routeId))
			{
			case RelayPointNode.Category.Busstop:
				// This continue skips to the next node, so invalid busstop nodes get no icon and
				// no map entries.
				if (!node.valid) continue;
				var busstopRelayPointObjectInfo = new BusstopRelayPointObjectInfo(node, node.nodeId, row);
				m_relayPointObjectNodeMap.Add(node.nodeId, busstopRelayPointObjectInfo);
				var busstopNode = node.GetBusstopNode();
				foreach(var busstopId in busstopNode.busstopIds)
				{
					// Every busstop id of the node maps to the same info object. A busstop id
					// repeated across nodes makes Add throw.
					m_busstopRelayPointFromBusstopIdMap.Add(busstopId, busstopRelayPointObjectInfo);
				}
				break;
			case RelayPointNode.Category.Intersection:
				var intersectionRelayPointObjectInfo = new IntersectionRelayPointObjectInfo(node, node.nodeId, row);
				m_relayPointObjectNodeMap.Add(node.nodeId, intersectionRelayPointObjectInfo);
				// Keeps, for each row, the intersection with the smallest world x, which becomes
				// the reference for that row.
				if (m_intersectionNodeRowTops[row] == null) 
				{
					m_intersectionNodeRowTops[row] = node;
				}
				else if (m_intersectionNodeRowTops[row].transform.position.x > node.transform.position.x) 
				{
					m_intersectionNodeRowTops[row] = node;
				}
				break;
			case RelayPointNode.Category.Point:
				// Point nodes only get a map position and no icon or entry in
				// m_relayPointObjectMap.
				m_relayPointNode2dMap.Add(node.nodeId, 
					new RelayPointNode2d(
					m_root.transform.position + GetMapPosFromWorldPos(node.transform.position)
					)
				);
				break;
			}
		}
		// バス停作成
		// 位置微妙のため調整用のデータ取得<= 最上行の交点の座標から推測して座標確定しているので、追加するたび調整が必要
		foreach (var routeInfo in m_relayPointObjectNodeMap.Values)
		{
			if (RelayPointObjectInfo.IsBusstop(routeInfo.id))
			{
				var id = routeInfo.id;
				routeInfo.iconObject = GameObject.Instantiate(m_resBusstopIconView) as GameObject;
				var busstopObject = routeInfo.iconObject;
				busstopObject.transform.parent = m_routeBusstopRoot.transform;
				var busstopRenderers = busstopObject.GetComponentsInChildren<Renderer>(true);
				foreach (var mat in busstopRenderers)
				{
					// Busstop icons use queue 3007, above intersections at 3006, effects at 3005,
					// route lines at 3004 and ghost lines at 3003. In the transparent range, later
					// queues draw on top.
					mat.material.renderQueue = 3007;
				}
				// The busstop icon is placed by the projection alone. Its scale is (s, s, 1)
				// rather than CreateMapIcon's (s, 1, s) because its 2D root is rotated 90 degrees
				// on x.
				Vector3 moveout = GetMapPosFromWorldPos(routeInfo.node.transform.position);
				busstopObject.transform.localPosition = moveout;
				busstopObject.transform.localScale = new Vector3(m_mapIconScale, m_mapIconScale, 1);
				var view = busstopObject.GetComponent<BusstopIconView>();
				routeInfo.Refresh();
				view.Init(id, routeInfo.node.transform.position);
				view.root2d.transform.localEulerAngles = new Vector3(90, 0, 0);
				// The collider and Button sit on the 2D root at 80 by 80, on layer 10, named with
				// the relay id for lookup by name.
				var collider = view.root2d.AddComponent<BoxCollider>();
				collider.size = new Vector3(80, 80, 0);
				var button = view.root2d.AddComponent<Button>();
				button.SetBtnName("BtnBusstop_" + id);
				view.root2d.layer = 10;
				view.root2d.name = "BusstopIcon" + id;
				m_busstopIconColliders.Add(collider);
				m_busstopIconViewMap.Add(id, view);
				m_relayPointObjectMap.Add(id, routeInfo);
				view.CreateBusstop3DModel(m_resRouteBusstop, view.root3d.transform);
				view.root3d.SetActive(false);
			}
			else if (RelayPointObjectInfo.IsIntersection(routeInfo.id))
			{
				// Intersections use the shared icon helper and show only the background part of
				// the icon.
				CreateMapIcon(ref routeInfo.iconObject, m_resIntersectionIconView, m_routeIntersectionRoot.transform, "Intersection" + routeInfo.id, routeInfo.node.transform.position);
				m_mapIconObjects.Add(routeInfo.iconObject);
				var view = routeInfo.iconObject.GetComponent<BuildingIconView>();
				view.Init(m_materialCluster);
				routeInfo.Refresh();
				var buildingInfo = routeInfo as IntersectionRelayPointObjectInfo;
				buildingInfo.buildingIconView.SetIntersectionActive(false);
				buildingInfo.buildingIconView.ActiveIconObject(false);
				buildingInfo.buildingIconView.ActiveBgObject(true);
				var renderers = buildingInfo.buildingIconView.GetComponentsInChildren<Renderer>(true);
				foreach(var renderer in renderers) 
				{
					renderer.material.renderQueue = 3006;
				}
				// Only x and z are flattened to 0.1; y keeps the icon scale.
				var newScale = routeInfo.iconObject.transform.localScale;
				newScale.x = 0.1f;
				newScale.z = 0.1f;
				routeInfo.iconObject.transform.localScale = newScale;
				var newPos = routeInfo.iconObject.transform.localPosition;
				routeInfo.iconObject.transform.localPosition = newPos;
				routeInfo.iconObject.layer = 10;
				var collider = routeInfo.iconObject.AddComponent<BoxCollider>();
				var size = collider.size;
				// Multiplying the local collider size by 200 on x and z outweighs the 0.1 scale,
				// leaving a footprint 20 times the prefab's collider size.
				size.x *= 200;
				size.z *= 200;
				
				collider.size = size;
				var button = routeInfo.iconObject.AddComponent<Button>();
				button.SetBtnName("BtnIntersection_" + routeInfo.id);
				m_relayPointObjectMap.Add(routeInfo.id, routeInfo);
			}
		}
		// Rows 1, 2, 3 and 5 must each have at least one intersection, or the lookups below fail.
		var topRowCross = m_relayPointObjectMap[m_intersectionNodeRowTops[1].nodeId];
		var secondRowCross = m_relayPointObjectMap[m_intersectionNodeRowTops[2].nodeId];
		var thirdRowCross = m_relayPointObjectMap[m_intersectionNodeRowTops[3].nodeId];
		var bottomRowCross = m_relayPointObjectMap[m_intersectionNodeRowTops[5].nodeId];
		//描画場所調整
		foreach (var busstopInfo in m_relayPointObjectMap.Values)
		{
			if(busstopInfo.IsIntersection())
			{
				if (busstopInfo.row == 1)
				{
					var pos = busstopInfo.iconObject.transform.position;
					pos.z = topRowCross.iconObject.transform.position.z;
					busstopInfo.iconObject.transform.position = pos;
					continue;
				}
				else if (busstopInfo.row == 2)
				{
					var pos = busstopInfo.iconObject.transform.position;
					pos.z = secondRowCross.iconObject.transform.position.z;
					busstopInfo.iconObject.transform.position = pos;
					continue;
				}
				else if (busstopInfo.row == 3)
				{
					var pos = busstopInfo.iconObject.transform.position;
					pos.z = thirdRowCross.iconObject.transform.position.z;
					busstopInfo.iconObject.transform.position = pos;
					continue;
				}
				continue;
			}
		}
		// Despite its name, this holds the top row's z, which AdjustPos compares against.
		float topIntersectionX = topRowCross.iconObject.transform.position.z;
		float diffX = topRowCross.iconObject.transform.position.x - bottomRowCross.iconObject.transform.position.x;
		float diffY = topIntersectionX - bottomRowCross.iconObject.transform.position.z;
		m_adjustPos = new AdjustPos(topIntersectionX, diffX, diffY);
		// Building icons are sheared only after row alignment, because the shear parameters come
		// from the aligned reference intersections.
		foreach(var buildingIconView in m_buildingIconObjectMap.Values)
		{
			buildingIconView.gameObject.transform.position = m_adjustPos.AdjustBuildingIconView(buildingIconView.gameObject, buildingIconView.buildingPos, m_mapIconScale);
		}
		foreach(var buildingView in m_buildingBgIconObjects)
		{
			buildingView.gameObject.transform.position = m_adjustPos.AdjustBuildingIconView(buildingView.gameObject, buildingView.buildingPos, m_mapIconScale);
		}
		// Point nodes get the shear and the beach offset on their map position; partition shadows
		// read the result.
		foreach(var node2d in m_relayPointNode2dMap.Values)
		{
			node2d.adjustMapPos = m_adjustPos.Adjust(node2d.mapPos);
			m_adjustPos.AdjustBeach(ref node2d.adjustMapPos, m_mapIconScale);
		}
		foreach (var info in m_relayPointObjectNodeMap.Values)
		{
			if (RelayPointObjectInfo.IsBusstop(info.id))
			{
				// Busstops get the shear, but intersections do not. Instead they take the x of the
				// lowest node reached by following bottom links.
				info.iconObject.transform.position = m_adjustPos.Adjust(info.iconObject.transform.position);
			}
			else 
			{
				// intersectionの横がずれるのを阻止する。
				if (info.row < 5)
				{
					// For rows below 5, the x comes from the bottom of the column. If that bottom
					// node is itself in a row below 5, the x moves a further 30 units left per
					// icon scale. The bottom node must be registered in m_relayPointObjectMap.
					var lastBottomNode = GetLastBottomNode(info.node);
					if(lastBottomNode)
					{
						var bottomPos = info.iconObject.transform.localPosition;
						var bottomNodeInfo = m_relayPointObjectMap[lastBottomNode.nodeId];
						bottomPos.x = m_relayPointObjectMap[lastBottomNode.nodeId].iconObject.transform.localPosition.x;
						if (bottomNodeInfo.row < 5)
						{
							bottomPos.x -= 30f * m_mapIconScale;
						}
						info.iconObject.transform.localPosition = bottomPos;
					}
				}
			}
		}
		// Roads read icon local positions once, so they must be built after all position changes
		// above.
		CreateRoadObjects();
		// パーティションの影作成
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			// ユーザ所属 or 1番は会社の敷地だから
			if ((partition.id >= 10000) || Partition.IsHeadOfficePartition(partition.id)) continue;
			ReadOnlyCollection<int> routes;
			// Only partitions listed in m_partitionList.map get a shadow view.
			if (m_partitionList.map.TryGetValue(partition.id, out routes))
			{
				var routePartitionViewObject = GameObject.Instantiate(m_resRoutePartitionView) as GameObject;
				var routePartitionView = routePartitionViewObject.GetComponent<RoutePartitionView>();
				routePartitionView.transform.parent = m_routePartitionRoot.transform;
				routePartitionView.transform.localPosition = Vector3.zero;
				routePartitionView.transform.localEulerAngles = Vector3.zero;
				routePartitionView.transform.localScale = Vector3.one;
				routePartitionView.name = partition.id.ToString();
				var partitionRange = new Rect();
				float minX = float.MaxValue;
				float minY = float.MaxValue;
				float maxMoveX = float.MinValue;
				float maxMoveY = float.MinValue;
				// Collects the bounding box on x and z of the partition's route points. Busstop
				// and intersection ids use their icon's world position, Point ids use
				// adjustMapPos, and an id found in neither map counts as the origin.
				foreach (var routeId in routes)
				{
					Vector3 pos = Vector3.zero;
					RelayPointObjectInfo routeInfo;
					if (m_relayPointObjectMap.TryGetValue(routeId, out routeInfo))
					{
						pos = routeInfo.iconObject.transform.position;
					}
					else
					{
						RelayPointNode2d node2d;
						if (m_relayPointNode2dMap.TryGetValue(routeId, out node2d))
						{
							pos = node2d.adjustMapPos;
						}
					}
					if (pos.x < minX)
					{
						minX = pos.x;
					}
					if (pos.x > maxMoveX)
					{
						// partitionRange is still zero at this point, so maxMoveX and maxMoveY are
						// simply the largest x and z.
						maxMoveX = pos.x - partitionRange.x;
					}
					if (pos.z < minY)
					{
						minY = pos.z;
					}
					if (pos.z > maxMoveY)
					{
						maxMoveY = pos.z - partitionRange.y;
					}
				}
				// For example, points with x 10 and 30 and z 5 and 25 give a rect at (10, 5) of
				// size 20 by 20. The view is centred at (20, 15), and its plane is scaled to 20 by
				// 20. A single point gives zero size.
				partitionRange.x = minX;
				partitionRange.y = minY;
				partitionRange.width = maxMoveX - minX;
				partitionRange.height = maxMoveY - minY;
				var newPos = routePartitionView.transform.position;
				newPos.x = partitionRange.center.x;
				newPos.z = partitionRange.center.y;
				routePartitionView.transform.position = newPos;
				routePartitionView.SetPlaneScale(new Vector3(partitionRange.width, partitionRange.height, 1f));
				routePartitionView.Init(partition.id, m_camera3d, m_camera2d);
				routePartitionView.SetDeepest(routePartitionView.transform.localPosition.z);
				m_routePartitionViewMap.Add(partition.id, routePartitionView);
			}
		}
	}
	/// <summary>
	/// Background icons whose position belongs to an open partition switch to the PartitionActive
	/// state, and all others to Building. The shadow is then active for every partition that is not
	/// open.
	/// </summary>
	void RefreshPartition()
	{
		var openPartitionPoses = new HashSet<int>();
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			if (partition.state == Partition.State.Open)
			{
				foreach (var pos in partition.poses)
				{
					openPartitionPoses.Add(pos);
				}
			}
		}
		foreach (var buildingObj in m_buildingBgIconObjects)
		{
			buildingObj.SetBuildingState(openPartitionPoses.Contains(buildingObj.buildingPos) ? BuildingBgIcon3DView.BuildingState.PartitionActive : BuildingBgIcon3DView.BuildingState.Building);
		}
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			RefreshPartitionActive(partition.id, !(partition.state == Partition.State.Open));
		}
	}
	public void RefreshPartitionActive(int partitionId, bool active)
	{
		RoutePartitionView view;
		if (m_routePartitionViewMap.TryGetValue(partitionId, out view))
		{
			view.SetPartitionActive(active);
		}
	}
	/// <summary>
	/// true draws the ferry road with the road material, and false with the route line material.
	/// </summary>
	void SetOtherFerryRoadMaterial(bool otherMaterial)
	{
		m_ferryRoadRenderer.material = otherMaterial ? m_roadMaterial : m_routeLineMaterial;
	}
	/// <summary>
	/// Removes the current route lines, hides the route car and sets every registered relay point
	/// back to the Invalid state.
	/// </summary>
	public void ClearRoute()
	{
		m_routeLineManager.Clear();
		mapCarView.gameObject.SetActive(false);
		foreach(var relayPoint in m_relayPointObjectMap.Values)
		{
			relayPoint.SetState(RelayPointObjectInfo.State.Invalid);
		}
	}
	/// <summary>
	/// Each background object needs a renderer, and its material instance gets the given queue.
	/// </summary>
	public void SetBgRenderQueue(int bgWhiteRenderQueue, int bgRenderQueue, int beachRenderQueue, int seaRenderQueue, int floorRenderQueue)
	{
		bgWhite.renderer.material.renderQueue = bgWhiteRenderQueue;
		bg.renderer.material.renderQueue = bgRenderQueue;
		beach.renderer.material.renderQueue = beachRenderQueue;
		sea.renderer.material.renderQueue = seaRenderQueue;
		m_floor.renderer.material.renderQueue = floorRenderQueue;
	}
	// キャラクターイベント
	public void RefreshValidStartingPointForCharaEvent(int startUserBuildingId)
	{
		// Every busstop relay point is reset first. Busstops of open partitions become Normal, and
		// only the ferry port becomes a valid and fixed starting point. Partition busstop ids are
		// looked up in the relay point map, and ids without an entry are skipped.
		foreach(var busstopRelayPoint in m_busstopRelayPointFromBusstopIdMap.Values)
		{
			busstopRelayPoint.SetAttribute(RelayPointObjectInfo.Attribute.Invalid);
			busstopRelayPoint.SetState(RelayPointObjectInfo.State.Invalid);
		}
		RelayPointObjectInfo busstopInfo;
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			var active = partition.state == Partition.State.Open;
			foreach(var busstopId in partition.busStopIds)
			{
				if (m_relayPointObjectMap.TryGetValue(busstopId, out busstopInfo))
				{
					if (active)
					{
						busstopInfo.SetAttribute(RelayPointObjectInfo.Attribute.Normal);
					}
				}
			}
		}
		// フェリーポートはどの建物が所持していても行けるようにする
		RelayPointObjectInfo ferryPortRelayPoint;
		if(m_busstopRelayPointFromBusstopIdMap.TryGetValue( ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID, out ferryPortRelayPoint))
		{
			ferryPortRelayPoint.SetAttribute(RelayPointObjectInfo.Attribute.ValidStartingPoint);
			ferryPortRelayPoint.AddAttribute(RelayPointObjectInfo.Attribute.FixedStartingPoint);
		}
	}
	/// <summary>
	/// Same reset and Normal pass as the character event version. In addition, the ferry port and
	/// every busstop of an open partition end up as valid starting points, because the last loop
	/// overwrites Normal with ValidStartingPoint.
	/// </summary>
	public void RefreshValidStartingPoint(Bus selectBus)
	{
		foreach(var busstopRelayPoint in m_busstopRelayPointFromBusstopIdMap.Values)
		{
			busstopRelayPoint.SetAttribute(RelayPointObjectInfo.Attribute.Invalid);
			busstopRelayPoint.SetState(RelayPointObjectInfo.State.Invalid);
		}
		RelayPointObjectInfo busstopInfo;
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			var active = partition.state == Partition.State.Open;
			foreach(var busstopId in partition.busStopIds)
			{
				if (m_relayPointObjectMap.TryGetValue(busstopId, out busstopInfo))
				{
					if (active)
					{
						busstopInfo.SetAttribute(RelayPointObjectInfo.Attribute.Normal);
					}
				}
			}
		}
		// フェリーポートはどの建物が所持していても行けるようにする
		RelayPointObjectInfo ferryPortRelayPoint;
		if(m_busstopRelayPointFromBusstopIdMap.TryGetValue( ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID, out ferryPortRelayPoint))
		{
			ferryPortRelayPoint.SetAttribute(RelayPointObjectInfo.Attribute.ValidStartingPoint);
		}
		foreach (var partition in Singleton<CasinoApp>.I.partitions)
		{
			if(partition.state != Partition.State.Open) continue;
			foreach(var busstopId in partition.busStopIds)
			{
				if (m_relayPointObjectMap.TryGetValue(busstopId, out busstopInfo))
				{
					busstopInfo.SetAttribute(RelayPointObjectInfo.Attribute.ValidStartingPoint);
				}
			}
		}
	}
	/// <summary>
	/// Full alpha plus the UV scroll marks the ghost route as active.
	/// </summary>
	public void PlayGhostRouteAnime()
	{
		m_ghostRouteLineManager.SetLineAlpha(1f);
		m_ghostRouteLineManager.PlayUVAnimation();
	}
	/// <summary>
	/// Dims the ghost lines to half alpha; the UV scroll is left as it is.
	/// </summary>
	public void StopGhostRouteAnime()
	{
		m_ghostRouteLineManager.SetLineAlpha(0.5f);
	}
	public void SetGhost3DBusActive(bool active)
	{
		// The car is hidden whenever it has no usable routes, whatever active says, but ReStartCar
		// is still called when active is true.
		if (!m_mapGhostCarView.availableBusRoutes)
		{
			m_mapGhostCarView.gameObject.SetActive(false);
		}
		else
		{
			m_mapGhostCarView.gameObject.SetActive(active);
		}
		if (active)
		{
			m_mapGhostCarView.ReStartCar();
		}
	}
	public void RefreshGhostBusstopState(ResortEditMapView editMapView)
	{
		RelayPointObjectInfo possiableStartStation = null;
		RelayPointObjectInfo possiableEndStation = null;
		// Marks every busstop at either end of a ghost segment with the RelayPointGhost state.
		foreach (var lineInfo in m_ghostRouteLineManager.lineObjects)
		{
			if (lineInfo.startRelayPoint.IsBusstop())
			{
				possiableStartStation = lineInfo.startRelayPoint as RelayPointObjectInfo;
				lineInfo.startRelayPoint.SetState(RelayPointObjectInfo.State.RelayPointGhost);
			}
			if (lineInfo.endRelayPoint.IsBusstop())
			{
				possiableEndStation = lineInfo.endRelayPoint as RelayPointObjectInfo;
				lineInfo.endRelayPoint.SetState(RelayPointObjectInfo.State.RelayPointGhost);
			}
		}
	}
	
	// ゴーストルート表示
	public void RefreshGhostRoute(UserBus userBus)
	{
		// The previous ghost route is always cleared first. A null bus only hides the ghost car.
		ClearGhostRoute();
		if(userBus == null)
		{
			SetGhost3DBusActive(false);
			return;
		}
		m_ghostRouteLineManager.id = userBus.id;
		ReadOnlyCollection<int> routes = userBus.routesInt;
		// Connects each id to the next. The last index is clamped to itself, so the final segment
		// closes on the last point and routes still returns the original sequence. For example,
		// [A, B] gives A→B and B→B.
		for (int i = 0; i < routes.Count; i++)
		{
			var prevRelayId = routes[i];
			var nextRelayId = prevRelayId;
			var nextIndex = i + 1;
			if (nextIndex >= routes.Count)
			{
				nextIndex = routes.Count - 1;
			}
			nextRelayId = routes[nextIndex];
			var config = new RouteLineManager.LineConfig(
				this,
				m_routeGhostRoot.transform, 
				"GhostRouteLine", 
				3003, 
				GetRelayPointObjectInfo(prevRelayId), 
				GetRelayPointObjectInfo(nextRelayId), 
				m_routeLineMaterial, 
				lineSize, 
				true);
			m_ghostRouteLineManager.AddLine(config);
		}
		m_mapGhostCarView.gameObject.SetActive(true);
		m_mapGhostCarView.SetBusRoute(routes, this);
	}
	/// <summary>
	/// Does nothing for a null bus. Otherwise it draws the bus route with the bus's fuel as fuelMax
	/// and a fixed busstop limit of 999.
	/// </summary>
	public void RefreshRoute(UserBus userBus)
	{
		if(userBus == null)
		{
			return;
		}
		var bus = Singleton<CasinoApp>.I.GetBus(userBus.busId);
		RefreshRoute(userBus.routesInt, userBus.fuel, 999);
	}
	public RouteLineManager routeLineManager
	{
		get { return m_routeLineManager; }
	}
	[SerializeField]
	int m_fuelMax;
	[SerializeField]
	int m_busstopMax;
	/// <summary>
	/// Clears the old route first, stores the limits, activates the busstop icons on the route,
	/// then adds one segment per id with the same clamping as the ghost route. Every id must be
	/// registered in m_relayPointObjectMap.
	/// </summary>
	public void RefreshRoute(ReadOnlyCollection<int> routes, int fuelMax, int busstopMax)
	{
		ClearRoute();
		m_fuelMax = fuelMax;
		m_busstopMax = busstopMax;
		var busstopRoutes = GetBusstopRoutes(routes);
		foreach (var routeId in busstopRoutes)
		{
			// 表示
			BusstopIconView icon;
			if(m_busstopIconViewMap.TryGetValue(routeId, out icon))
			{
				icon.gameObject.SetActive(true);
			}
		}
		for (int i = 0; i < routes.Count; i++)
		{
			var prevRelayId = routes[i];
			var nextRelayId = prevRelayId;
			var nextIndex = i + 1;
			if (nextIndex >= routes.Count)
			{
				nextIndex = routes.Count - 1;
			}
			nextRelayId = routes[nextIndex];
			var config = new RouteLineManager.LineConfig(
				this,
				root.transform,
				"RouteLine",
				3004,
				GetRelayPointObjectInfo(prevRelayId),
				GetRelayPointObjectInfo(nextRelayId),
				m_routeLineMaterial,
				lineSize
				 );
			m_routeLineManager.AddLine(config);
		}
	}
	void RefreshDefaultPosition()
	{
		// Depths are measured from the root's z: roads sit 1 below it and intersections 6 below
		// it.
		m_defaultZ = m_root.transform.position.z;
		m_roadZ = m_defaultZ - 1;
		m_intersectionZ = m_defaultZ - 6;
	}
	float m_defaultZ;
	float m_roadZ;
	float m_intersectionZ;
	/// <summary>
	/// Turns the busstop marker on every user building icon on or off.
	/// </summary>
	public void SetActiveInpactOfBusstop(bool active)
	{
		foreach(BuildingIcon3DView building in m_buildingIconObjectMap.Values)
		{
			building.SetBusstopIconActive(active);
		}
	}
	public void ActiveBeach(bool active)
	{
		m_beachObject.SetActive(active);
	}
	public void ActiveSea(bool active)
	{
		m_seaObject.SetActive(active);
	}
	public void ActiveFlug(bool active)
	{
		m_ferryRoot.SetActive(active);
	}
	/// <summary>
	/// Null until CreateObjects builds it.
	/// </summary>
	AdjustPos m_adjustPos;
	/// <summary>
	/// 目標座標を調整してくれる
	/// </summary>
	/// <returns>The adjusted map position from world position.</returns>
	/// <param name="worldPos">ワールド座標</param>
	public Vector3 GetAdjustedMapPosFromWorldPos(Vector3 worldPos)
	{
		return m_adjustPos.Adjust(worldPos);
	}
	/// <summary>
	/// ワールド座標を2D座標に写す
	/// </summary>
	/// <returns>3Dなのに2D座標を返す</returns>
	public Vector3 GetMapPosFromWorldPos(Vector3 worldPos, float mapPosY = 0f)
	{
		// Linear projection from the background's world bounds onto the map plane, with y always
		// 0. With the default sizes 480 by 90, world x 4980 gives (150 × 480) / 300 = 240, and
		// world z -1 gives (23 × 90) / 46 = 45.
		float plotX = (worldPos.x - m_bg3dMinX) * m_mapWidth;
		float plotY = (worldPos.z - m_bg3dMinZ) * m_mapHeight;
		Vector3 pos = new Vector3(plotX * m_bg3dXRangeRec, 0, plotY * m_bg3dZRangeRec);
		return pos;
	}
	/// <summary>
	/// Inverse of the projection, with the vector's y mapping to world z. Map (240, 45) gives back
	/// world x 4980 and z -1.
	/// </summary>
	public Vector3 GetWorldPosFromMapPos(Vector2 mapPos)
	{
		float plotX = mapPos.x * m_bg3dXRange;
		float plotZ = mapPos.y * m_bg3dZRange;
		Vector3 pos = new Vector3((plotX / m_mapWidth) + m_bg3dMinX, 0, (plotZ / m_mapHeight) + m_bg3dMinZ);
		return pos;
	}
	/// <summary>
	/// Returns the projected position moved by the root position and m_iconOffset.
	/// </summary>
	private Vector3 GetRoadPosFromWorldPos(Vector3 worldPos)
	{
		Vector3 roadPos = GetMapPosFromWorldPos(worldPos);
		roadPos += m_root.transform.position + m_iconOffset;
		return roadPos;
	}
	public BusstopIconView GetBusstopIconView(int busstopId)
	{
		return m_busstopIconViewMap[busstopId];
	}
	/// <summary>
	/// Keeps only Busstop-category ids, in route order, as a read-only list.
	/// </summary>
	private ReadOnlyCollection<int> GetBusstopRoutes(ReadOnlyCollection<int> routes)
	{
		List<int> array = new List<int>();
		foreach (var routeId in routes)
		{
			if (RelayPointNode.GetCategory(routeId) == RelayPointNode.Category.Busstop)
			{
				array.Add(routeId);
			}
		}
		return array.AsReadOnly();
	}
	/// <summary>
	/// Keeps every id that is not a busstop, so Point ids stay in as well.
	/// </summary>
	private List<int> GetIntersectionRoutes(List<int> routes)
	{
		List<int> array = new List<int>();
		foreach (var routeId in routes)
		{
			if (RelayPointNode.GetCategory(routeId) == RelayPointNode.Category.Busstop)
			{
				// バス停情報はいらない
				continue;
			}
			array.Add(routeId);
		}
		return array;
	}
	/// <summary>
	/// Builds a new list on each access with the busstop id of every icon flagged as fixed.
	/// </summary>
	public List<int> fixedBusstopIds
	{
		get {
			var r = new List<int>();
			foreach(var info in m_busstopIconViewMap.Values)
			{
				if(info.fixedBusstop) 
				{
					r.Add(info.busstopId);
				}
			}
			return r;
		}
	}
	/// <summary>
	/// Places the new object at the projected position under the given parent, with the icon scale
	/// on x and z and 1 on y.
	/// </summary>
	void CreateMapIcon(ref GameObject createdObject, GameObject resource, Transform parent, string name, Vector3 worldPos)
	{
		createdObject = GameObject.Instantiate(resource) as GameObject;
		createdObject.name = name;
		createdObject.transform.parent = parent;
		createdObject.transform.localScale = new Vector3(m_mapIconScale, 1, m_mapIconScale);
		createdObject.transform.localPosition = GetMapPosFromWorldPos(worldPos);
	}
	public Dictionary<int, RelayPointObjectInfo> relayPointObjectMap
	{
		get { return m_relayPointObjectMap; }
	}
	/// <summary>
	/// Only busstops and intersections are registered here. A Point id or an invalid busstop throws
	/// KeyNotFoundException.
	/// </summary>
	public RelayPointObjectInfo GetRelayPointObjectInfo(int routeId)
	{
		return m_relayPointObjectMap[routeId];
	}

	/// <summary>
	/// Maps a busstop id to the relay point that serves it, and throws for an unknown id.
	/// </summary>
	public RelayPointObjectInfo usstopRelayPointFromBusstopIdMap(int busstopId)
	{
		return m_busstopRelayPointFromBusstopIdMap[busstopId];
	}

	public RelayPointObjectInfo GetRelayPointByNodeId(int nodeId)
	{
		return m_relayPointObjectNodeMap[nodeId];
	}
	/// <summary>
	/// ゴーストルートを消去
	/// </summary>
	public void ClearGhostRoute()
	{
		// Also resets the ghost car's route to null before hiding it.
		m_prePartitionPassengersMap.Clear();
		m_ghostRouteLineManager.Clear();
		m_mapGhostCarView.SetBusRoute(null, this);
		SetGhost3DBusActive(false);
	}
	/// <summary>
	/// Clears the current route, the ghost route and the other route.
	/// </summary>
	public void ClearAllRoute()
	{
		ClearRoute();
		ClearGhostRoute();
		m_otherRouteRouteLineManager.Clear();
	}
	public void Refresh()
	{
		// All routes are cleared before buildings and partitions are refreshed, so the map shows
		// no route until RefreshRoute or RefreshGhostRoute runs again.
		ClearAllRoute();
		RefreshBuilding();
		RefreshPartition();
		int passengers = 0;
		// Adds up the passengers of the user's planes and ferries whose data category is Ferry or
		// AirPlane, and shows the total at the ferry port.
		foreach (var planeFerry in Singleton<ServerDataManager>.I.userPlaneFerries)
		{
			var data = Singleton<ServerDataManager>.I.GetPlaneFerry(planeFerry.planeFerryId);
			if (data.category == PlaneFerry.Category.Ferry || data.category == PlaneFerry.Category.AirPlane)
			{
				passengers += planeFerry.passengers;
			}
		}
		m_mapFerryPortView.SetPassengers(passengers);
		SetOtherFerryRoadMaterial(true);
	}
	/// <summary>
	/// Follows bottom links past busstop nodes to the next non-busstop node, or null. If an
	/// intersection's bottom is busstop B and B's bottom is intersection C, the result is C.
	/// </summary>
	RelayPointNode GetIntersectionBottomNode(RelayPointNode node)
	{
		if (node.bottom != null && RelayPointNode.GetCategory(node.bottom.nodeId) == RelayPointNode.Category.Busstop)
		{
			return GetIntersectionBottomNode(node.bottom);
		}
		return node.bottom;
	}
	RelayPointNode GetIntersectionRightNode(RelayPointNode node)
	{
		if (node.right != null && RelayPointNode.GetCategory(node.right.nodeId) == RelayPointNode.Category.Busstop)
		{
			return GetIntersectionRightNode(node.right);
		}
		return node.right;
	}
	/// <summary>
	/// Follows bottom links until there are none and returns the last node, which is the node
	/// itself if it has no bottom.
	/// </summary>
	RelayPointNode GetLastBottomNode(RelayPointNode node)
	{
		if (node.bottom != null)
		{
			return GetLastBottomNode(node.bottom);
		}
		return node;
	}
	/// <summary>
	/// Draws a straight road of roadLineSize width between the two icons' local positions and
	/// records it for DestroyRoadObjects.
	/// </summary>
	void CreateRoad(RelayPointObjectInfo startInfo, RelayPointObjectInfo endInfo)
	{
		var roadObject = new GameObject();
		roadObject.name = "road" + startInfo.id + "_" + endInfo.id;
		roadObject.transform.parent = m_routeRoadRoot.transform;
		roadObject.transform.localPosition = new Vector3(0, 0, 0);
		roadObject.transform.localScale = Vector3.one;
		var lineRenderer = roadObject.AddComponent<LineRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRenderer.material = m_roadMaterial;
		lineRenderer.SetWidth(roadLineSize, roadLineSize);
		lineRenderer.SetVertexCount(2);
		var startPos = startInfo.iconObject.transform.localPosition;
		lineRenderer.SetPosition(0, startPos);
		startPos = endInfo.iconObject.transform.localPosition;
		lineRenderer.SetPosition(1, startPos);
		m_roadObjects.Add(roadObject);
	}
	public float lineSize
	{
		get { return m_lineSize; }
		set { m_lineSize = value; }
	}
	public float otherRouteLineSize
	{
		get { return roadLineSize; }
	}
	public float roadLineSize
	{
		get { return 4f; }
	}
	/// <summary>
	/// Each intersection draws at most two roads, to the right and downwards, skipping busstops in
	/// between, so each link is drawn once. The node reached must be registered in
	/// m_relayPointObjectMap.
	/// </summary>
	void CreateRoadObjects()
	{
		foreach(var intersectionInfo in m_relayPointObjectNodeMap.Values)
		{
			if(!intersectionInfo.IsIntersection()) continue;
			// 横から横
			var rightNode = GetIntersectionRightNode(intersectionInfo.node);
			if (rightNode != null)
			{
				CreateRoad(intersectionInfo, m_relayPointObjectMap[rightNode.nodeId]);
			}
			// 上から下
			var bottomNode = GetIntersectionBottomNode(intersectionInfo.node);
			if (bottomNode != null)
			{
				CreateRoad(intersectionInfo, m_relayPointObjectMap[bottomNode.nodeId]);
			}
		}
	}
	/// <summary>
	/// Destroys every recorded road and empties the list.
	/// </summary>
	void DestroyRoadObjects()
	{
		foreach (var road in m_roadObjects)
		{
			GameObject.Destroy(road);
		}
		m_roadObjects.Clear();
	}
	/// <summary>
	/// 経路の中に停留所がどのぐらいあるかを返す
	/// </summary>
	/// <returns>The busstop count.</returns>
	/// <param name="routes">Route identifiers.</param>
	public int GetBusstopCount(List<int> routes)
	{
		// Uses RelayPointObjectInfo.IsBusstop on each id, and returns 0 for an empty list.
		int count = 0;
		foreach(var route in routes)
		{
			if(RelayPointObjectInfo.IsBusstop(route))
			{
				++count;
			}
		}
		return count;
	}
	public int busstopMax
	{
		get
		{
			return m_busstopMax;
		}
		set
		{
			m_busstopMax = value;
		}
	}
	public int fuelMax
	{
		get
		{
			return m_fuelMax;
		}
		set
		{
			m_fuelMax = value;
		}
	}
	/// <summary>
	/// Keeps one marker effect per id, built from a single prefab, so repeated calls reuse and
	/// replay the same object.
	/// </summary>
	public class RouteEffect
	{
		private GameObject m_resMarkerEffect;
		private Dictionary<int, GameObject> m_effectMap = new Dictionary<int, GameObject>();
		private WrapMode m_wrapMode;
		public void Init(string effectPath, WrapMode wrapMode)
		{
			m_wrapMode = wrapMode;
			// The prefab is loaded only once; later Init calls change only the wrap mode.
			if (m_resMarkerEffect == null)
			{
				Util.GetResource<GameObject>(ref m_resMarkerEffect, effectPath);
			}
		}
		public void Clear()
		{
			foreach(var effect in m_effectMap.Values)
			{
				GameObject.Destroy(effect);
			}
			m_effectMap.Clear();
		}
		public void CreateEffect(int effectId, Transform parent, Vector3 pos, float scale, int renderQueue = 3005)
		{
			GameObject effect;
			if(m_effectMap.TryGetValue(effectId, out effect))
			{
				// An entry whose object has been destroyed compares equal to null in Unity and is
				// left untouched.
				if (effect == null) return;
				effect.transform.GetComponent<Animation>().Play();
				effect.SetActive(true);
			}
			else
			{
				effect = GameObject.Instantiate(m_resMarkerEffect) as GameObject;
				m_effectMap.Add(effectId, effect);
			}
			// New and reused effects alike are reparented, placed, rotated flat by 90 degrees on x
			// and scaled to (scale, scale, 1). Their sprites get the render queue, which defaults
			// to 3005.
			effect.transform.parent = parent;
			effect.transform.localPosition = pos;
			effect.transform.localEulerAngles = new Vector3(90, 0, 0);
			effect.transform.localScale = new Vector3(scale, scale, 1);
			var effectAnimation = effect.transform.GetComponent<Animation>();
			effectAnimation.wrapMode = m_wrapMode;
			var sprites = effect.transform.GetComponentsInChildren<SpriteRenderer>(true);
			foreach(var sprite in sprites)
			{
				sprite.material.renderQueue = renderQueue;
			}
		}
		/// <summary>
		/// Shows or hides a single effect; unknown ids are ignored.
		/// </summary>
		public void PlayEffect(int effectId, bool play)
		{
			GameObject effect;
			if(m_effectMap.TryGetValue(effectId, out effect))
			{
				effect.SetActive(play);
			}
		}
		public void PlayAllEffects(bool play)
		{
			foreach(var effect in m_effectMap.Values)
			{
				effect.SetActive(play);
			}
		}
	}
}
