/*
 * Drives a horizontally scrolling shop and storage list for buildings, buses, planes, ferries and
 * decorations, shown in an NGUI panel. Open picks a tab, fills m_objShoppingListItemList with
 * ShoppingListItem entries built from the server and local data singletons, and starts
 * CreateShoppingItem, which instantiates one prefab view per entry and spreads the work over
 * frames. While the list is open, the owner polls HandleTouchEvent each frame; it maps touched
 * button names to purchases, popups or string commands for the caller, and steps the bus and
 * plane/ferry flows through m_state. The filter, sort and order buttons reorder or hide the views
 * already created and lay out the visible ones again. Plane/ferry server responses set
 * m_closeAction, and Close uses it to move the camera to the new vehicle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ////////////////////////////////////////////////////////////
public class BuildingListView : MonoBehaviour
{
	private const string ObjName = "BuildingListView";

	// /////////////////////////////
	// Parameters.
	// /////////////////////////////
	[SerializeField] TouchEventState	m_touchEventState			= TouchEventState.Idle;
	[SerializeField] UIWidget 			m_FrameWidget;
	[SerializeField] UnityEngine.BoxCollider m_ScrollCollider;
	[SerializeField] UIPanel 			m_ScrollPanel;
	[SerializeField] UIScrollView		m_ScrollView;
	/// <summary>
	/// Latched true while the scroll view reports a drag and cleared on the next release, so a
	/// release that ends a drag is not taken as a tap on empty space, which would close the list.
	/// </summary>
	bool 								m_bScrollDragged 			= false;
	/// <summary>
	/// True only after CreateShoppingItem has created every view for the current tab. The filter,
	/// sort and order buttons do nothing before then, because their relayout reads each entry's
	/// view Transform.
	/// </summary>
	bool 								m_bCreatedList 				= false;
	[SerializeField] Transform			m_transItems;
	/// <summary>
	/// Prefab caches, filled on first use by the matching private properties further down and
	/// reused after that.
	/// </summary>
	GameObject 							m_prefabBuildingListItemView= null;
	GameObject 							m_prefabShoppingListItemBus	= null;
	GameObject 							m_prefabShoppingListItemPlaneFerry = null;
	GameObject 							m_prefabShoppingListItemDecoration	= null;
	GameObject 							m_prefabGotoExchange		= null;
	GameObject 							m_prefabStorageListItemEmpty = null;



	/// <summary>
	/// Entries of the current tab in display order. ShoppingListItem is a struct, so code that
	/// changes an entry must write the copy back by index, as CreateShoppingItem does. Placeholder
	/// entries with category None (the exchange link or the empty-storage card) can be appended
	/// after the real items.
	/// </summary>
	List<ShoppingListItem> 				m_objShoppingListItemList = new List<ShoppingListItem>();

	FlexibleScreen 						m_screen					= null;
	/// <summary>
	/// Makes repeated Open or Close calls return early. Close clears it, and CreateShoppingItem
	/// checks it before each item so it can stop part-way.
	/// </summary>
	bool								m_isOpen					= false;
	Camera								m_cam						= null;
	Camera								m_camNGUI					= null;

	/// <summary>
	/// Holds no entries in the code shown here; the list is only created.
	/// </summary>
	List<Building>						m_viewBuildings				= new List<Building>();



	/// <summary>
	/// Horizontal spacing between item views in the local space of m_transItems. The n-th visible
	/// view sits at x = n * 245, so the fourth one (n = 3) is at 735.
	/// </summary>
	float								m_offsetX					= 245f;
	/// <summary>
	/// Shared local y of every item view and placeholder.
	/// </summary>
	float								m_offsetY					= -10f;

	/// <summary>
	/// Item view under the current press. It is opened when the press starts and closed on the next
	/// release, whatever was released on.
	/// </summary>
	BuildingListItemView				m_selectBuildingListItemView= null;
	/// <summary>
	/// Tab whose entries are in the list. Its int value is passed to the tab slider, and the
	/// per-tab tables below are indexed by the slider's current index.
	/// </summary>
	TabInfo 							m_activeTabIndex			= TabInfo.Picup;

	[SerializeField] FlexibleOrigin 	m_closeBtn;

	[SerializeField] Transform 			m_tranTabSliderParent		= null;
	[SerializeField] TabSlider 			m_objTabSlider				= null;
	[SerializeField] GameObject 		m_objTabSliderFrame			= null;
	/// <summary>
	/// Badge labels, one per tab number. The list is taken from the tab slider's
	/// BuildingListTabInfo when the list is first built, and _CountNewItem indexes it by tab
	/// number.
	/// </summary>
	private List<CasinoUILabel>			m_newBuildingCountText		= new List<CasinoUILabel>();


	GameObject							m_prefabShoppingPopup		= null;
	/// <summary>
	/// Popup instance created on first access through trafficShoppingPopup and reused after that.
	/// </summary>
	TrafficShoppingPopup				m_trafficShoppingPopup		= null;

	/// <summary>
	/// Flow state for bus and plane/ferry purchases. In WaitRoutePopup and PopupEnter,
	/// HandleTouchEvent ignores input while a request is pending. In RoutePopup, its next call
	/// opens the bus route editor and closes the list.
	/// </summary>
	[SerializeField] State								m_state				= State.ShoppingList;
	/// <summary>
	/// Bus chosen through the BusList or UserBusList buttons or through SelectUserBusId.
	/// </summary>
	Bus								m_selectBus			= null;
	[SerializeField] GameObject								m_btnClose			= null;
	PlaneFerry							m_selectPlaneFerry	= null;

	/// <summary>
	/// Reset to None by Open and set by a successful plane/ferry create or setup response. Close
	/// reads it to decide whether to focus a ferry or an airplane.
	/// </summary>
	[SerializeField] CloseAction		m_closeAction		= CloseAction.None;

	ResortController 					m_resortController 	= null;
	ResortManager 						m_resortManager		= null;

	/// <summary>
	/// Becomes true 0.2 seconds after Open starts building the list and false again in Close.
	/// HandleTouchEvent ignores all input until it is set.
	/// </summary>
	bool								m_isLoad			= false;
	/// <summary>
	/// Only reset in Init; nothing shown here reads it.
	/// </summary>
	bool								m_busRouteCloseFlag = false;


	/// <summary>
	/// Callback passed to Open. Close invokes it, and the vehicle focus after a purchase runs only
	/// when it is non-null.
	/// </summary>
	System.Action						m_closedAction		= null;
	/// <summary>
	/// Response of the last successful plane/ferry create request. It is kept until FocusFerry or
	/// FocusAirPlane shows the experience gain and parses the user from it, then set back to null.
	/// </summary>
	Dictionary<string, object>			m_lastDic = null;
	/// <summary>
	/// Id of the user airplane that FocusAirPlane spawns once the camera has moved.
	/// </summary>
	int									m_airplaneForceId = 0;
	/// <summary>
	/// User bus whose route editor is opened when HandleTouchEvent runs in the RoutePopup state.
	/// </summary>
	int									m_selectUserBusId	= 0;


	// Sort Button
	[SerializeField] CasinoUILabel		m_FilterLabel		= null;
	[SerializeField] CasinoUILabel		m_SortLabel			= null;
	[SerializeField] CasinoUILabel		m_OrderLabel		= null;

	/// <summary>
	/// Label suffixes for the filter button. _SetFilter indexes this list with the bit position of
	/// the chosen PosType plus one, and 0 stands for ALL. The text is then read through
	/// Util.GetString with the RESORT_LIST_FILTER_ prefix.
	/// </summary>
	List<string> kFilterString = new List<string>()
	{
		"ALL",
		"BLANK",
		"BEACH",
		"ONSEA",
		"INSEA",
		"INSKY",
		"OTHER"
	};

	/// <summary>
	/// Filter choices per tab, indexed by the tab slider's current index. Its twelve lists line up
	/// with the TabInfo values 0 to 11, the same numbering that HandleTouchEvent casts to TabInfo.
	/// An empty list hides the filter button. Index 4 cycles through all seven position types, and
	/// indexes 6 to 11 cycle through All, Blank, Beach and OnSea.
	/// </summary>
	List<ShoppingListItem.PosType>[] kFilterTypes = new List<ShoppingListItem.PosType>[]
	{
		new List<ShoppingListItem.PosType>(),
		new List<ShoppingListItem.PosType>(),
		new List<ShoppingListItem.PosType>(),
		new List<ShoppingListItem.PosType>(),
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
			ShoppingListItem.PosType.InSea,
			ShoppingListItem.PosType.Sky,
			ShoppingListItem.PosType.Other,
		},
		new List<ShoppingListItem.PosType>(),
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
		},
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
		},
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
		},
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
		},
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
		},
		new List<ShoppingListItem.PosType>()
		{
			ShoppingListItem.PosType.All,
			ShoppingListItem.PosType.Blank,
			ShoppingListItem.PosType.Beach,
			ShoppingListItem.PosType.OnSea,
		},
	};

	/// <summary>
	/// Position in the current tab's filter list, or -1 while the button is hidden. Each press
	/// increments it, and _SetFilter wraps it back to 0 once it passes the end.
	/// </summary>
	int m_FilterIndex = 0;

	/// <summary>
	/// Sort label suffixes indexed by (int)eSortType. Default uses "GET", and the key is formed
	/// with the RESORT_LIST_SORT_ prefix.
	/// </summary>
	List<string> kSortString = new List<string>()
	{
		"GET",
		"ATTRACT",
		"PASSENGER",
		"SPEED",
		"KANE",
		"GUEST"
	};

	/// <summary>
	/// The declaration order must match kSortString, because a value's int is used directly as an
	/// index into it.
	/// </summary>
	enum eSortType
	{
		Default,
		Attract,
		Passenger,
		Speed,
		Kane,
		Guest
	}

	/// <summary>
	/// Sort choices per tab, indexed like kFilterTypes. Indexes 0 and 5 are empty, so their sort
	/// button is hidden. Index 2 offers passenger and speed, and indexes 6 to 11 offer money, guest
	/// and attract. The first choice of every non-empty list is Default.
	/// </summary>
	List<eSortType>[] kSortTypes = new List<eSortType>[]
	{
		new List<eSortType>()
		{
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Attract,
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Passenger,
			eSortType.Speed
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Attract,
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Attract,
		},
		new List<eSortType>()
		{
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Kane,
			eSortType.Guest,
			eSortType.Attract
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Kane,
			eSortType.Guest,
			eSortType.Attract
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Kane,
			eSortType.Guest,
			eSortType.Attract
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Kane,
			eSortType.Guest,
			eSortType.Attract
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Kane,
			eSortType.Guest,
			eSortType.Attract
		},
		new List<eSortType>()
		{
			eSortType.Default,
			eSortType.Kane,
			eSortType.Guest,
			eSortType.Attract
		},
	};

	/// <summary>
	/// Position in the current tab's sort list, or -1 while the sort button is hidden. It wraps to
	/// 0 in _SetSort.
	/// </summary>
	int m_SortIndex = 0;

	/// <summary>
	/// Order labels per tab, indexed like kFilterTypes. An empty list (indexes 0 and 5) hides the
	/// order button. Index 1 in a list means descending.
	/// </summary>
	List<string>[] kOrderTypes = new List<string>[]
	{
		new List<string>()
		{
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
		new List<string>()
		{
			"ASCEND",
			"DESCEND"
		},
	};

	/// <summary>
	/// 0 for ascending, 1 for descending, -1 while hidden. When it is 1, _SetFilter and _SetSort
	/// reverse the list again after sorting, so descending survives a re-sort.
	/// </summary>
	int m_OrderIndex = 0;

	/// <summary>
	/// One list entry. It holds the source object, the sort keys used by the comparers, the
	/// position bit mask tested by the filter, and, once created, the view Transform and its item
	/// component.
	/// </summary>
	private struct ShoppingListItem
	{
		/// <summary>
		/// Bit flags that the constructors OR into posTypes. All is 0 and never appears as a bit;
		/// _SetFilter treats it as "show everything" instead of testing it.
		/// </summary>
		public enum PosType
		{
			All		= 0,

			Blank	= (1 << 0),
			Beach	= (1 << 1),
			OnSea	= (1 << 2),
			InSea	= (1 << 3),
			Sky		= (1 << 4),
			Other	= (1 << 5),
		}

		public ShoppingCategory	category;
		/// <summary>
		/// Rank in CompareShoppingListItem, where a larger value sorts earlier.
		/// </summary>
		public int				priority;
		public int				requiredUserLevel;
		/// <summary>
		/// One of Building, Bus, PlaneFerry, Decoration, UserBuildingStorage or
		/// UserPlaneFerryStorage. It is left null for placeholder entries created with the default
		/// struct constructor.
		/// </summary>
		public object			obj;
		/// <summary>
		/// Number of copies the user owns. Only the decoration constructor sets it; the decoration
		/// view receives it in CreateShoppingItem.
		/// </summary>
		public int				count;
		/// <summary>
		/// A TutorialCategoly value, used as the last tie-breaker between two level-1 buildings.
		/// </summary>
		public int				category2;
		/// <summary>
		/// OR of PosType bits. 0 means the entry is shown only when the filter is All.
		/// </summary>
		public int				posTypes;
		public Transform		view;
		public bool				isNew;
		public BuildingListItemAbstract		listItemClass;

		public ShoppingListItem(Building building)
		{
			this.category			= ShoppingCategory.Building;

			// Priority is 4 for event buildings, 1 when the user's level is below the requirement,
			// 2 when the user already owns building.count or more placed copies, and 3 otherwise.
			// The checks run in that order, so an event building stays at 4 even when locked. For
			// example, an unlocked building with count 3 and three placed copies gets 2.
			if (building.eventFlag == 1)
			{
				this.priority		= 4;
			}
			else if (Singleton<ServerDataManager>.I.user.level < building.requiredUserLevel)
			{
				this.priority		= 1;
			}
			else if ( Singleton<ServerDataManager>.I.userBuildings.Count( b => b.buildingId == building.id ) >= building.count )
			{
				this.priority		= 2;
			}
			else
			{
				this.priority		= 3;
			}

			this.requiredUserLevel	= building.requiredUserLevel;
			this.obj				= building;


			// Only Hotel, Food and Casino get their own tie-break rank; every other building
			// category falls into Etc, which sorts last.
			if (building.category == Building.Category.Hotel)
			{
				this.category2		= (int)TutorialCategoly.Hotel;
			}
			else if (building.category == Building.Category.Food)
			{
				this.category2		= (int)TutorialCategoly.Food;
			}
			else if (building.category == Building.Category.Casino)
			{
				this.category2		= (int)TutorialCategoly.Casino;
			}
			else
			{
				this.category2		= (int)TutorialCategoly.Etc;
			}

			this.count				= 0;
			this.view				= null;

			this.listItemClass		= null;

			// Entries flagged as new come before everything else in all of the default comparers.
			this.isNew				= Singleton<LocalDataManager>.I.IsNewBuilding(building.id);

			this.posTypes = 0;

			// Ground maps to Blank, Beach to Beach and Sea to OnSea. Boatslip, SeaMove, InSea and
			// Air all map to Other. Any other value leaves tmp at 0 and adds nothing.
			foreach (Building.PosType pt in building.posTypes)
			{
				int tmp = 0;
				switch(pt)
				{
					case Building.PosType.Ground:	tmp = (int)ShoppingListItem.PosType.Blank;	break;
					case Building.PosType.Beach:	tmp = (int)ShoppingListItem.PosType.Beach;	break;
					case Building.PosType.Sea:		tmp = (int)ShoppingListItem.PosType.OnSea;	break;

					case Building.PosType.Boatslip:
					case Building.PosType.SeaMove:
					case Building.PosType.InSea:
					case Building.PosType.Air:
						tmp = (int)ShoppingListItem.PosType.Other;
						break;
				}

				// The bit is added only when it is not already set, so the sum works as a bitwise
				// OR. Ground plus Sea gives 1 + 4 = 5, and a second Ground adds nothing.
				if ((this.posTypes & tmp) == 0)
				{
					this.posTypes += tmp;
				}
			}
		}

		/// <summary>
		/// Declaration order Casino, Hotel, Food, Etc is the ascending order used when category2
		/// breaks a tie.
		/// </summary>
		private enum TutorialCategoly
		{
			Casino = 0,
			Hotel,
			Food,
			Etc,
		}

		/// <summary>
		/// Bus entries have a fixed priority of 1 and no position bits, so any filter other than
		/// All hides them.
		/// </summary>
		public ShoppingListItem(Bus bus)
		{
			this.category			= ShoppingCategory.Bus;

			this.priority			= 1;

			this.requiredUserLevel	= bus.requiredUserLevel;
			this.obj				= bus;

			this.category2			= (int)TutorialCategoly.Etc;

			this.posTypes			= 0;

			this.count				= 0;
			this.view				= null;

			this.listItemClass		= null;
			this.isNew				= Singleton<LocalDataManager>.I.IsNewBus(bus.id);
		}

		public ShoppingListItem(PlaneFerry planeFerry)
		{
			// Maps Ferry to Ferry and every other category, including AirPlane, to Plane.
			switch(planeFerry.category)
			{
				case PlaneFerry.Category.AirPlane:	this.category = ShoppingCategory.Plane;		break;
				case PlaneFerry.Category.Ferry:		this.category = ShoppingCategory.Ferry;		break;
				default:							this.category = ShoppingCategory.Plane;		break;
			}

			this.priority			= 1;

			this.requiredUserLevel	= planeFerry.requiredUserLevel;
			this.obj				= planeFerry;

			this.category2			= (int)TutorialCategoly.Etc;

			this.posTypes			= 0;

			this.count				= 0;
			this.view				= null;

			this.listItemClass		= null;
			this.isNew				= Singleton<LocalDataManager>.I.IsNewBus(planeFerry.id);
		}

		/// <summary>
		/// The decoration constructor takes the owned count from DrawDecorationItems and fixes the
		/// required level at 1, so level never separates decorations.
		/// </summary>
		public ShoppingListItem(Decoration decoration, int count)
		{
			this.category			= ShoppingCategory.Decoration;

			this.priority			= 1;

			this.requiredUserLevel	= 1;
			this.obj				= decoration;

			this.category2			= (int)TutorialCategoly.Etc;

			this.count = count;
			this.view				= null;

			this.listItemClass		= null;

			this.isNew				= Singleton<LocalDataManager>.I.IsNewDecoration(decoration.id);

			this.posTypes = 0;

			foreach (Decoration.PosType pt in decoration.posTypes)
			{
				int tmp = 0;
				switch(pt)
				{
					// Sea and SeaMove both become OnSea, SeaDeep becomes InSea, Sky becomes Sky,
					// and Light and Road become Other. The bits are merged the same way as in the
					// building constructor.
					case Decoration.PosType.Ground:		tmp = (int)ShoppingListItem.PosType.Blank;	break;
					case Decoration.PosType.Beach:		tmp = (int)ShoppingListItem.PosType.Beach;	break;
					case Decoration.PosType.Sea:
					case Decoration.PosType.SeaMove:	tmp = (int)ShoppingListItem.PosType.OnSea;	break;
					case Decoration.PosType.SeaDeep:	tmp = (int)ShoppingListItem.PosType.InSea;	break;
					case Decoration.PosType.Sky:		tmp = (int)ShoppingListItem.PosType.Sky;	break;

					case Decoration.PosType.Light:
					case Decoration.PosType.Road:
						tmp = (int)ShoppingListItem.PosType.Other;
						break;
				}

				if ((this.posTypes & tmp) == 0)
				{
					this.posTypes += tmp;
				}
			}
		}

		/// <summary>
		/// Stored buildings have required level 0 and are never flagged new, so in the default sort
		/// they come after new entries and are then ordered by priority, which is always 1 here.
		/// </summary>
		public ShoppingListItem(UserBuildingStorage userBuildingStorage)
		{
			this.category = ShoppingCategory.UserBuildingStorage;

			this.priority			= 1;

			this.requiredUserLevel	= 0;
			this.obj				= userBuildingStorage;

			this.category2			= (int)TutorialCategoly.Etc;

			this.posTypes = 0;

			this.count				= 0;
			this.view				= null;

			this.listItemClass		= null;
			this.isNew				= false;
		}

		public ShoppingListItem(UserPlaneFerryStorage userPlaneFerryStorage)
		{
			// The level requirement comes from the stored entry's planeFerry. obj keeps the
			// storage entry itself, which is what CreateShoppingItem casts back.
			PlaneFerry planeFerry = userPlaneFerryStorage.planeFerry;
			this.category = ShoppingCategory.UserPlaneFerryStorage;

			this.priority			= 1;

			this.requiredUserLevel	= planeFerry.requiredUserLevel;
			this.obj				= userPlaneFerryStorage;

			this.category2			= (int)TutorialCategoly.Etc;

			this.posTypes = 0;

			this.count				= 0;
			this.view				= null;

			this.listItemClass		= null;
			this.isNew				= false;
		}	

	}

	/// <summary>
	/// RoutePopup, WaitRoutePopup and PopupEnter are set and tested in this class. ShoppingList is
	/// the resting state that every completed flow returns to.
	/// </summary>
	public enum State
	{
		ShoppingList,
		BusListPopup,
		WaitRoutePopup,
		RoutePopup,
		RouteEnterPopup,
		PlaneFerryListPopup,
		PopupEnter
	}

	/// <summary>
	/// Tab numbers. Values 0 to 11 also match the per-tab filter, sort and order tables and the
	/// badge label positions in _CountNewItem. None lies outside that range.
	/// </summary>
	public enum TabInfo
	{
		UserBuildingStorage = 0,
		Plane,
		Bus,
		Ferry,
		Decoration,
		Picup,
		Skill,
		Hotel,
		Casino,
		Shop,
		Food,
		Leisure,
		None = 99,
	}

	/// <summary>
	/// Chosen by the plane/ferry responses and read in Close. Only FocusFerry and FocusAirPlane
	/// have a case there.
	/// </summary>
	enum CloseAction
	{
		None = 0,
		FocusBus,
		FocusFerry,
		FocusAirPlane,
	}

	/// <summary>
	/// The declaration order is the third key of CompareShoppingListItem, so Building sorts before
	/// Plane, Ferry, Bus and the storage kinds. None marks placeholder entries, which every
	/// relayout keeps at the end.
	/// </summary>
	enum ShoppingCategory
	{
		None = 0,
		Building,
		Plane,
		Ferry,
		Bus,
		Decoration,
		UserBuildingStorage,
		UserPlaneFerryStorage,
	}

	enum TouchEventState
	{
		Idle,
		Button
	}

	/// <summary>
	/// Each prefab property returns the cached field once it is set. Otherwise it hands the field
	/// by reference to Util.GetResource with the prefab path and returns whatever that left in it.
	/// </summary>
	private GameObject prefabBuildingListItemView
	{
		get
		{
			if(m_prefabBuildingListItemView != null)
			{
				return m_prefabBuildingListItemView;
			}
			
			Util.GetResource<GameObject>(ref m_prefabBuildingListItemView, "Prefabs/BuildingList/BuildingListItem");
			
			return m_prefabBuildingListItemView;
		}
	}

	private GameObject prefabShoppingListItemBus
	{
		get
		{
			if(m_prefabShoppingListItemBus != null)
			{
				return m_prefabShoppingListItemBus;
			}
			
			Util.GetResource<GameObject>(ref m_prefabShoppingListItemBus, "Prefabs/BuildingList/ShoppingListItemBus");
			
			return m_prefabShoppingListItemBus;
		}
	}

	private GameObject prefabShoppingListItemPlaneFerry
	{
		get
		{
			if(m_prefabShoppingListItemPlaneFerry != null)
			{
				return m_prefabShoppingListItemPlaneFerry;
			}
			
			Util.GetResource<GameObject>(ref m_prefabShoppingListItemPlaneFerry, "Prefabs/BuildingList/ShoppingListItemPlaneFerry");
			
			return m_prefabShoppingListItemPlaneFerry;
		}
	}

	private GameObject prefabShoppingListItemDecoration
	{
		get
		{
			if(m_prefabShoppingListItemDecoration != null)
			{
				return m_prefabShoppingListItemDecoration;
			}
			
			Util.GetResource<GameObject>(ref m_prefabShoppingListItemDecoration, "Prefabs/BuildingList/ShoppingListItemDecoration");
			
			return m_prefabShoppingListItemDecoration;
		}
	}

	private GameObject prefabGotoExchange
	{
		get
		{
			if(m_prefabGotoExchange != null)
			{
				return m_prefabGotoExchange;
			}
			
			Util.GetResource<GameObject>(ref m_prefabGotoExchange, "Prefabs/BuildingList/MoveToTokenExchange");
			
			return m_prefabGotoExchange;
		}
	}

	private GameObject prefabStorageListItemEmpty
	{
		get
		{
			if(m_prefabStorageListItemEmpty != null)
			{
				return m_prefabStorageListItemEmpty;
			}
			
			Util.GetResource<GameObject>(ref m_prefabStorageListItemEmpty, "Prefabs/BuildingList/StorageListItemEmpty");
			
			return m_prefabStorageListItemEmpty;
		}
	}

	public bool isOpen									{ get { return m_isOpen; } }
	public TabInfo activeTabIndex						{ get { return m_activeTabIndex; } }

	private TabSlider objTabSlider							{ get { return m_objTabSlider; } }
	private GameObject objTabSliderFrame					{ get { return m_objTabSliderFrame; } }

	private GameObject prefabShoppingPopup
	{
		get
		{
			if(m_prefabShoppingPopup != null)
			{
				return m_prefabShoppingPopup;
			}
			
			Util.GetResource<GameObject>(ref m_prefabShoppingPopup, "Prefabs/BuildingList/TrafficShopppingPopup");

			return m_prefabShoppingPopup;
		}
	}

	/// <summary>
	/// Instantiates the popup prefab on first access, parents it to the tab slider parent, and
	/// hides it. Later accesses return the same component.
	/// </summary>
	private TrafficShoppingPopup trafficShoppingPopup
	{
		get
		{
			if(m_trafficShoppingPopup != null)
			{
				return m_trafficShoppingPopup;
			}
			
			GameObject obj = (GameObject)Instantiate(prefabShoppingPopup);
			m_trafficShoppingPopup = obj.GetComponent<TrafficShoppingPopup>();
			m_trafficShoppingPopup.transform.parent = m_tranTabSliderParent;
			// Vector3.back * 250 gives local z = -250 relative to the tab slider parent.
			m_trafficShoppingPopup.transform.localPosition = Vector3.back * 250f;
			m_trafficShoppingPopup.gameObject.SetActive(false);
			
			return m_trafficShoppingPopup;
		}
	}

	/// <summary>
	/// Public setter, so the owner can also move the purchase flow between states.
	/// </summary>
	public State state													{ get { return m_state; } set { m_state = value; } }
	public Bus selectBus													{ get { return m_selectBus; } }
	public GameObject btnClose											{ get { return m_btnClose; } }
	// /////////////////////////////
	// methods.
	// /////////////////////////////
	public void Init( Camera cam, Camera camNGUI, FlexibleScreen screen, ResortController resortController, ResortManager resortManager	)
	{
		// to prevent weird BuildingListView scale from Unity Tween Scale Plugin bug.
		transform.localScale = Vector3.one;

		// Must run before Open, because Open and the touch handling dereference the cameras, the
		// screen and both resort references stored here.
		m_cam				= cam;
		m_camNGUI			= camNGUI;
		m_screen			= screen;

		m_closeBtn.Refresh( m_screen );

		m_state = State.ShoppingList;
		m_activeTabIndex = TabInfo.Picup;

		m_resortController = resortController;
		m_resortManager = resortManager;

		m_busRouteCloseFlag = false;

		// The frame is 64 units wider than the screen and 660 high. The scroll collider and clip
		// region are 176 units narrower than the screen. For a 1136-wide screen this gives a
		// 1200-wide frame and a 960-wide clip region.
		m_FrameWidget.SetDimensions( (int)m_screen.width + 64, 660 );
		m_ScrollCollider.size = new Vector3( m_screen.width - 176f,  m_ScrollCollider.size.y, m_ScrollCollider.size.z );
		m_ScrollPanel.baseClipRegion = new Vector4( m_ScrollPanel.baseClipRegion.x,  m_ScrollPanel.baseClipRegion.y, m_screen.width - 176f, m_ScrollPanel.baseClipRegion.w );
	}

	public void Open( TabInfo tabIndex ,System.Action closedAction = null )
	{
		// Opening an already open list is ignored, so the tab and callback of a second call are
		// dropped.
		if (m_isOpen)
		{
			return;
		}
		
		m_isOpen = true;
		m_closeAction = CloseAction.None;
		m_closedAction = closedAction;
		// The close button is shown only once the user has the tutorial recorded as the last one.
		// Before that, neither a tap outside nor Escape closes the list either.
		m_closeBtn.gameObject.SetActive(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()));

		Util.PlayAnimationByName(animation, "BuildingListOpen");

		// Cars stop while the list is open; Close turns them back on.
		m_resortManager.carManager.Deactive(null);

		m_activeTabIndex = tabIndex;
		// The old views must be destroyed before the coroutine fills the list again, or the new
		// entries would be appended after the previous tab's.
		ClearBuildingList();
		StartCoroutine("CreateBuildingListView");

		// StartCoroutine runs CreateBuildingListView up to its first yield before returning. So
		// m_newBuildingCountText is already filled from the tab slider by the time the badges are
		// counted here.
		_CountNewItem();
	}

	/// <summary>
	/// Destroys every created view, empties the list, and marks it as not created, which disables
	/// the sort buttons until CreateShoppingItem finishes again.
	/// </summary>
	private void ClearBuildingList()
	{
		foreach(ShoppingListItem item in m_objShoppingListItemList)
		{
			if (item.view != null)
			{
				Destroy(item.view.gameObject);
			}
		}

		m_objShoppingListItemList.Clear();
		m_bCreatedList = false;
	}


	/// <summary>
	/// Selects the tab on the slider, builds the entries, and grabs the badge labels in the same
	/// frame. After 0.2 seconds it enables touch handling through m_isLoad.
	/// </summary>
	private IEnumerator CreateBuildingListView()
	{
		objTabSlider.SelectTab((int)m_activeTabIndex);
		CreateBuildingList();
		m_newBuildingCountText = objTabSlider.GetComponent<BuildingListTabInfo>().newBuildingCountText;

		yield return new WaitForSeconds(0.2f);
		m_isLoad = true;
		
	}

	/// <summary>
	/// setup is forwarded to FocusFerry, which passes it to the ferry view. SendSetupPlaneFerry
	/// closes with true and SendCreatePlaneFerry with false.
	/// </summary>
	public void Close(bool setup = false )
	{
		if (!m_isOpen)
		{
			return;
		}

		m_isOpen = false;
		m_isLoad = false;
		m_bScrollDragged = false;
		Util.PlayBackAnimationByName(animation, "BuildingListOpen");

		// Both coroutines were started by name, so stopping them by name here ends any item
		// creation still in progress.
		StopCoroutine("CreateBuildingListView");
		StopCoroutine( "CreateShoppingItem" );

		m_resortManager.carManager.Active (null);

		// The focus step after a purchase only happens when Open was given a callback. Without
		// one, m_closeAction and m_lastDic stay as they are.
		if (m_closedAction != null)
		{
			m_closedAction.Invoke();

			switch(m_closeAction)
			{
				case CloseAction.FocusFerry:	FocusFerry(setup);		break;
				case CloseAction.FocusAirPlane:	FocusAirPlane();			break;
			}
		}
	}

	private void CreateBuildingList()
	{
		// Each tab fills m_objShoppingListItemList with unsorted entries and then sorts them with
		// its own comparer. A value with no case, such as None, leaves the list empty.
		switch (m_activeTabIndex)
		{
			case TabInfo.Plane:
				DrawPlaneItems();
				break;

			case TabInfo.Bus:
				DrawBusItems();
				break;

			case TabInfo.Ferry:
				DrawFerry();
				break;

			case TabInfo.Decoration:
				DrawDecorationItems();
				break;

			case TabInfo.Picup:
				DrawPickupItems();
				break;

			case TabInfo.Skill:
				DrawBuildingItems(Building.Category.Skill);
				break;

			case TabInfo.Hotel:
				DrawBuildingItems(Building.Category.Hotel);
				break;

			case TabInfo.Casino:
				DrawBuildingItems(Building.Category.Casino);
				break;

			case TabInfo.Shop:
				DrawBuildingItems(Building.Category.Shop);
				break;

			case TabInfo.Food:
				DrawBuildingItems(Building.Category.Food);
				break;

			case TabInfo.Leisure:
				DrawBuildingItems(Building.Category.Leisure);
				break;

			case TabInfo.UserBuildingStorage:
				DrawUserBuildingStrageItems();
				break;
		}

		// reset scroll position
		m_ScrollView.ResetPosition();

		// Resets the filter, sort and order labels to their first choice without refreshing,
		// because no views exist yet at this point.
		_ResetSortButtonText();

		// create actual panel and images from the item list
		StartCoroutine("CreateShoppingItem");
	}

	private void DrawPlaneItems()
	{
		// Lists airplanes that are available in the shop and then every stored airplane. Stored
		// entries are added even when the plane itself is no longer available.
		foreach( PlaneFerry planeFerry in Singleton<ServerDataManager>.I.planeFerries )
		{
			if (planeFerry.isAvailable == false)
			{
				continue;
			}

			if (planeFerry.category != PlaneFerry.Category.AirPlane)
			{
				continue;
			}

			m_objShoppingListItemList.Add( new ShoppingListItem(planeFerry) );
		}

		foreach (UserPlaneFerryStorage userPlaneFerryStorage in Singleton<ServerDataManager>.I.userPlaneFerryStorages)
		{
			PlaneFerry planeFerry = userPlaneFerryStorage.planeFerry;
			if (planeFerry.category != PlaneFerry.Category.AirPlane)
			{
				continue;
			}

			m_objShoppingListItemList.Add(new ShoppingListItem(userPlaneFerryStorage));
		}

		// CompareShoppingListItem puts new entries first. Plane entries all have priority 1, so
		// they then order by required level.
		m_objShoppingListItemList.Sort( CompareShoppingListItem );
	}

	private void DrawFerry()
	{
		// Same as DrawPlaneItems but keeps only the Ferry category.
		foreach( PlaneFerry planeFerry in Singleton<ServerDataManager>.I.planeFerries )
		{
			if (planeFerry.isAvailable == false)
			{
				continue;
			}

			if (planeFerry.category != PlaneFerry.Category.Ferry)
			{
				continue;
			}

			m_objShoppingListItemList.Add( new ShoppingListItem(planeFerry) );
		}

		foreach (UserPlaneFerryStorage userPlaneFerryStorage in Singleton<ServerDataManager>.I.userPlaneFerryStorages)
		{
			PlaneFerry planeFerry = userPlaneFerryStorage.planeFerry;
			if (planeFerry.category != PlaneFerry.Category.Ferry)
			{
				continue;
			}

			m_objShoppingListItemList.Add(new ShoppingListItem(userPlaneFerryStorage));
		}

		m_objShoppingListItemList.Sort( CompareShoppingListItem );
	}

	private void DrawBusItems()
	{
		// Shop buses are listed when they unlock within ten levels (see CheckUserLevel). Buses of
		// any other sale type are listed only if the user already owns one.
		foreach( Bus bus in Singleton<CasinoApp>.I.buses )
		{
			switch( bus.saleType )
			{
				case SaleType.Shop:
					if( !CheckUserLevel( bus.requiredUserLevel ) )
					{
						continue;
					}
					break;

				default:
					if( !Singleton<ServerDataManager>.I.ExistUserBusByBusId( bus.id ) )
					{
						continue;
					}
					break;
			}

			m_objShoppingListItemList.Add( new ShoppingListItem(bus) );
		}

		m_objShoppingListItemList.Sort( CompareShoppingListItem );
	}

	/// <summary>
	/// Compares the shopping list item.
	/// </summary>
	static private int CompareShoppingListItem(ShoppingListItem a, ShoppingListItem b)
	{
		// Keys in order: new before not new, higher priority, lower required level, lower
		// ShoppingCategory value, and finally category2, but only between two level-1 buildings.
		// List.Sort is not stable, so entries equal on every key may end up in either order.
		if( a.isNew && ! b.isNew)	return -1;
		if( ! a.isNew && b.isNew)	return 1;

		if (a.priority != b.priority)
		{
			// b - a puts the larger priority first. A buyable building (3) against a maxed one (2)
			// gives 2 - 3 = -1, so the buyable one comes first.
			return b.priority - a.priority;
		}
		
		if (a.requiredUserLevel != b.requiredUserLevel)
		{
			return a.requiredUserLevel - b.requiredUserLevel;
		}
		
		if (a.category != b.category)
		{
			return (int)a.category - (int)b.category;

		}

		// The Casino, Hotel, Food, Etc order applies only when both entries are level-1 buildings;
		// every other tie stays at 0.
		if (
			a.requiredUserLevel		== 1					&&
			b.requiredUserLevel		== 1					&&
			a.category				== ShoppingCategory.Building	&&
			b.category				== ShoppingCategory.Building
		)
		{
			return a.category2 - b.category2;
		}
		
		/////////////////////////////
		// Currently Equal.
		/////////////////////////////
		return 0;
	}

	/// <summary>
	/// Default decoration order: new first, then the decoration's own count field in descending
	/// order, then entries with a shop listing before those without, then the shop price type in
	/// ascending order, and finally id in ascending order.
	/// </summary>
	static private int CompareDecorationList(ShoppingListItem a, ShoppingListItem b)
	{
		if( a.isNew && ! b.isNew)	return -1;
		if( ! a.isNew && b.isNew)	return 1;

		Decoration aDecoration = a.obj as Decoration;
		Decoration bDecoration = b.obj as Decoration;

		// Uses Decoration.count from the catalog object, not the owned count stored in the entry.
		if( aDecoration.count != bDecoration.count )
		{
			return bDecoration.count - aDecoration.count;
		}

		// Shop listings come first. The price type is compared only when both decorations are
		// listed; when both are unlisted, the code falls through to the id.
		if( Singleton<ServerDataManager>.I.ExistShopDecoration(aDecoration.id) )
		{
			if( Singleton<ServerDataManager>.I.ExistShopDecoration(bDecoration.id) )
			{
				ShopDecoration aShopDecoration = Singleton<ServerDataManager>.I.GetShopDecoration(aDecoration.id);
				ShopDecoration bShopDecoration = Singleton<ServerDataManager>.I.GetShopDecoration(bDecoration.id);

				if( aShopDecoration.priceType != bShopDecoration.priceType )
				{
					return (int)aShopDecoration.priceType - (int)bShopDecoration.priceType;
				}
			}
			else
			{
				return -1;
			}
		}
		else if( Singleton<ServerDataManager>.I.ExistShopDecoration(bDecoration.id) )
		{
			return 1;
		}

		if( aDecoration.id != bDecoration.id )
		{
			return aDecoration.id - bDecoration.id;
		}
		return 0;
	}

	/// <summary>
	/// Sorts buildings by attractGuest in ascending order. Placeholder entries compare as smaller,
	/// so they move to the front; the relayout in _SetSort still positions them last.
	/// </summary>
	static private int CompareBuildingListAttract(ShoppingListItem a, ShoppingListItem b)
	{
		if( a.category == ShoppingCategory.None ){		return -1; }
		if( b.category == ShoppingCategory.None ){		return 1; }
		
		Building A = a.obj as Building;
		Building B = b.obj as Building;

		if( A.attractGuest > B.attractGuest)	return 1;
		if( A.attractGuest < B.attractGuest)	return -1;

		return 0;
	}

	static private int CompareDecorationListAttract(ShoppingListItem a, ShoppingListItem b)
	{
		Decoration A = a.obj as Decoration;
		Decoration B = b.obj as Decoration;

		if( A.attract > B.attract)	return 1;
		if( A.attract < B.attract)	return -1;

		return 0;
	}

	static private int ComparePlaneFerryListAttract(ShoppingListItem a, ShoppingListItem b)
	{
		// The plane or ferry is resolved from obj as a PlaneFerry, a UserPlaneFerry or a
		// UserPlaneFerryStorage. An entry that is none of these compares as smaller (a) or larger
		// (b).
		PlaneFerry A = a.obj as PlaneFerry;
		if (A == null)
		{
			UserPlaneFerry userPlaneFerry = a.obj as UserPlaneFerry;
			if (userPlaneFerry != null)
			{
				A = userPlaneFerry.planeFerry;
			}
			else
			{
				UserPlaneFerryStorage userPlaneFerryStorage = a.obj as UserPlaneFerryStorage;
				if (userPlaneFerryStorage != null)
				{
					A = userPlaneFerryStorage.planeFerry;
				}
				else
				{
					return -1;
				}
			}
		}

		PlaneFerry B = b.obj as PlaneFerry;
		if (B == null)
		{
			UserPlaneFerry userPlaneFerry = b.obj as UserPlaneFerry;
			if (userPlaneFerry != null)
			{
				B = userPlaneFerry.planeFerry;
			}
			else
			{
				UserPlaneFerryStorage userPlaneFerryStorage = b.obj as UserPlaneFerryStorage;
				if (userPlaneFerryStorage != null)
				{
					B = userPlaneFerryStorage.planeFerry;
				}
				else
				{
					return 1;
				}
			}
		}

		// Ascending by attract; descending display comes from the reverse in _SetSort.
		if (A.attract > B.attract) return 1;
		if (A.attract < B.attract) return -1;

		return 0;
	}

	static private int CompareBusListPassenger(ShoppingListItem a, ShoppingListItem b)
	{
		// Resolves a Bus from obj directly or through a UserBus. Sorts by passengers in ascending
		// order and breaks ties with speed.
		Bus A = a.obj as Bus;
		if (A == null)
		{
			UserBus userBus = a.obj as UserBus;
			if (userBus != null)
			{
				A = userBus.bus;
			}
			else
			{
				return -1;
			}
		}

		Bus B = b.obj as Bus;
		if (B == null)
		{
			UserBus userBus = b.obj as UserBus;
			if (userBus != null)
			{
				B = userBus.bus;
			}
			else
			{
				return 1;
			}
		}

		if (A.passengers > B.passengers) return 1;
		if (A.passengers < B.passengers) return -1;

		if (A.speed > B.speed) return 1;
		if (A.speed < B.speed) return -1;

		return 0;
	}

	static private int CompareBusListSpeed(ShoppingListItem a, ShoppingListItem b)
	{
		// Same resolution as CompareBusListPassenger, but speed is the main key and passengers the
		// tie-breaker.
		Bus A = a.obj as Bus;
		if (A == null)
		{
			UserBus userBus = a.obj as UserBus;
			if (userBus != null)
			{
				A = userBus.bus;
			}
			else
			{
				return -1;
			}
		}

		Bus B = b.obj as Bus;
		if (B == null)
		{
			UserBus userBus = b.obj as UserBus;
			if (userBus != null)
			{
				B = userBus.bus;
			}
			else
			{
				return 1;
			}
		}

		if (A.speed > B.speed) return 1;
		if (A.speed < B.speed) return -1;

		if (A.passengers > B.passengers) return 1;
		if (A.passengers < B.passengers) return -1;

		return 0;
	}

	static private int CompareBuildingListKane(ShoppingListItem a, ShoppingListItem b)
	{
		if( a.category == ShoppingCategory.None ){		return -1; }
		if( b.category == ShoppingCategory.None ){		return 1; }
		
		Building A = a.obj as Building;
		Building B = b.obj as Building;

		// Parses both buildings' levelParameters on every comparison. It then compares max,
		// maxGuest and attractGuest, each in ascending order, stopping at the first difference.
		Building.CollectParams Params = Building.CollectParams.Parse( A.levelParameters );
		Building.CollectParams Params2 = Building.CollectParams.Parse( B.levelParameters );

		if( Params.max > Params2.max)	return 1;
		if( Params.max < Params2.max)	return -1;
		if( Params.maxGuest > Params2.maxGuest)	return 1;
		if( Params.maxGuest < Params2.maxGuest)	return -1;
		if( A.attractGuest > B.attractGuest)	return 1;
		if( A.attractGuest < B.attractGuest)	return -1;

		return 0;
	}

	static private int CompareBuildingListGuest(ShoppingListItem a, ShoppingListItem b)
	{
		if( a.category == ShoppingCategory.None ){		return -1; }
		if( b.category == ShoppingCategory.None ){		return 1; }
		
		Building A = a.obj as Building;
		Building B = b.obj as Building;

		// Like CompareBuildingListKane, but maxGuest is the first key and max the second.
		Building.CollectParams Params = Building.CollectParams.Parse( A.levelParameters );
		Building.CollectParams Params2 = Building.CollectParams.Parse( B.levelParameters );

		if( Params.maxGuest > Params2.maxGuest)	return 1;
		if( Params.maxGuest < Params2.maxGuest)	return -1;
		if( Params.max > Params2.max)	return 1;
		if( Params.max < Params2.max)	return -1;
		if( A.attractGuest > B.attractGuest)	return 1;
		if( A.attractGuest < B.attractGuest)	return -1;

		return 0;
	}

	/// <summary>
	/// Draws the pickup items.
	/// </summary>
	private void DrawPickupItems()
	{
		// Builds two groups. The first holds new buildings, buses and planes/ferries, plus event
		// buildings with stock left. The second holds the rest whose required level lies one to
		// three levels above the user, so level 12 takes levels 13 to 15. Each group is sorted on
		// its own, and the second is appended after the first.
		User user = Singleton<ServerDataManager>.I.user;
		int lower = user.level+1;
		int upper = user.level+3;

		List<ShoppingListItem> lowData = new List<ShoppingListItem>();

		foreach( Building building in Singleton<ServerDataManager>.I.buildings )
		{
			// An event building with count 0 does not go into the first group, but it can still
			// land in the second one if its level is in range.
			if(	Singleton<LocalDataManager>.I.IsNewBuilding(building.id) || 
			   	( building.eventFlag == 1 &&
			 		building.count > 0 ) )
			{
				m_objShoppingListItemList.Add( new ShoppingListItem(building) );
			}
			else if( lower <= building.requiredUserLevel && building.requiredUserLevel <= upper )
			{
				lowData.Add( new ShoppingListItem(building) );
			}
		}

		foreach( Bus bus in Singleton<CasinoApp>.I.buses )
		{
			if( Singleton<LocalDataManager>.I.IsNewBus( bus.id ) )
			{
				m_objShoppingListItemList.Add( new ShoppingListItem(bus) );
			}
			else if( lower <= bus.requiredUserLevel && bus.requiredUserLevel <= upper )
			{
				lowData.Add( new ShoppingListItem(bus) );
			}
		}

		foreach( PlaneFerry planeFerry in Singleton<ServerDataManager>.I.planeFerries )
		{
			if( Singleton<LocalDataManager>.I.IsNewPlaneFerry( planeFerry.id ) )
			{
				m_objShoppingListItemList.Add( new ShoppingListItem(planeFerry) );
			}
			else if( lower <= planeFerry.requiredUserLevel && planeFerry.requiredUserLevel <= upper )
			{
				lowData.Add( new ShoppingListItem(planeFerry) );
			}
		}

		m_objShoppingListItemList.Sort( CompareShoppingListItem);
		lowData.Sort(CompareShoppingListItem);

		m_objShoppingListItemList.AddRange( lowData );
	}

	bool CheckUserLevel(int requiredlevel)
	{
		// Accepts requirements up to ten levels above the user. At level 5, a required level of 15
		// passes and 16 does not.
		if (Singleton<ServerDataManager>.I.user.level+10 >= requiredlevel )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Draws the building items.
	/// </summary>
	/// <param name="category">Category.</param>
	private void DrawBuildingItems( Building.Category category	 )
	{
		foreach( Building building in Singleton<ServerDataManager>.I.buildings )
		{
			// Event buildings with no stock left are skipped. Buildings without an event flag are
			// kept whatever their count.
			if( building.eventFlag != 0 &&
			    building.count <= 0 ) continue;

			if( building.category == category &&
			    CheckUserLevel( building.requiredUserLevel ) )
			{
				m_objShoppingListItemList.Add( new ShoppingListItem(building) );
			}
		}

		m_objShoppingListItemList.Sort( CompareShoppingListItem);
	}

	/// <summary>
	/// Draws the stored building items.
	/// </summary>
	private void DrawUserBuildingStrageItems( )
	{
		// Every stored building is listed, with no level or category check.
		foreach( UserBuildingStorage userBuildingStorage in Singleton<ServerDataManager>.I.userBuildingStorages )
		{
			m_objShoppingListItemList.Add( new ShoppingListItem(userBuildingStorage) );
		}

		m_objShoppingListItemList.Sort( CompareShoppingListItem);
	}

	/// <summary>
	/// Draws the decoration items.
	/// </summary>
	private void DrawDecorationItems()
	{
		// Counts owned copies per decoration id from the user's decorations, so two copies of id 7
		// give map[7] = 2.
		Dictionary<int,int> decorationCountMap = new Dictionary<int,int>();

		foreach( UserDecoration userDecoration in Singleton<CasinoApp>.I.userDecorations )
		{
			if( ! decorationCountMap.ContainsKey( userDecoration.decorationId ) )
			{
				decorationCountMap[userDecoration.decorationId] = 0;
			}
			decorationCountMap[userDecoration.decorationId]++;
		}

		foreach( Decoration decoration in Singleton<CasinoApp>.I.decorations )
		{
			int price = 0;
			if( Singleton<ServerDataManager>.I.ExistShopDecoration( decoration.id ) )
			{
				price = Singleton<ServerDataManager>.I.GetShopDecoration( decoration.id ).price;
			}

			// A decoration with no shop entry has price 0, so it is listed only while its count is
			// above 0.
			if( decoration.count <= 0 && price <= 0 ) continue;


			int count = 0;
			if( decorationCountMap.ContainsKey( decoration.id ) )
			{
				count = decorationCountMap[decoration.id];
			}

			m_objShoppingListItemList.Add( new ShoppingListItem( decoration, count	) );
		}

		m_objShoppingListItemList.Sort( CompareDecorationList);
	}

	/// <summary>
	/// Creates the shopping item.
	/// </summary>
	/// <returns>The shopping item.</returns>
	private IEnumerator CreateShoppingItem()
	{
		// Shows the item container again, since the bus route branch of HandleTouchEvent hides it,
		// and turns off the tutorial arrow.
		m_transItems.gameObject.SetActive(true);		
		Singleton<TutorialManager>.I.SetArrow(false,null);

		// The owned count per building id adds placed and stored copies. One placed and two stored
		// copies of id 3 give 3, which the view receives.
		Dictionary<int,int> buildingCountMap = new Dictionary<int,int>();

		foreach( UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings )
		{
			if( ! buildingCountMap.ContainsKey( userBuilding.buildingId ) )
			{
				buildingCountMap[userBuilding.buildingId] = 0;
			}
			buildingCountMap[userBuilding.buildingId]++;
		}

		foreach( UserBuildingStorage userBuildingStorage in Singleton<ServerDataManager>.I.userBuildingStorages )
		{
			if (!buildingCountMap.ContainsKey(userBuildingStorage.buildingId))
			{
				buildingCountMap[userBuildingStorage.buildingId] = 0;
			}
			buildingCountMap[userBuildingStorage.buildingId]++;
		}

		// create items
		int index = 0;
		while( index < m_objShoppingListItemList.Count )
		{
			// if close is called, exit coroutine.
			if( ! m_isOpen ) break;
			// Stops creating views once the state moves to RoutePopup, leaving the rest of the
			// entries without a view.
			if( m_state == State.RoutePopup ) break;

			ShoppingListItem item = m_objShoppingListItemList[index];
			

			GameObject shoppingObj = null;
			// Each category picks its prefab and initializes its component. Plane and Ferry share
			// one prefab, and stored planes/ferries reuse it with the stored entry's planeFerry.
			// Stored buildings reuse the building prefab.
			switch( item.category )
			{
				case ShoppingCategory.Building:
					Building building = (Building)item.obj;

					shoppingObj = Instantiate( prefabBuildingListItemView ) as GameObject;
					
					{
						int count = 0;
						if( buildingCountMap.ContainsKey( building.id ) )
						{
							count = buildingCountMap[building.id];
						}
						shoppingObj.transform.GetComponent<BuildingListItemView>().Init( building,count, m_camNGUI );
					}
					break;
				
				case ShoppingCategory.Bus:
					Bus bus = (Bus)item.obj;


					shoppingObj = Instantiate( prefabShoppingListItemBus ) as GameObject;
					shoppingObj.transform.GetComponent<ShoppingListItemBus>().	SetBusState(bus,0, m_camNGUI);


					break;

				case ShoppingCategory.Plane:
				case ShoppingCategory.Ferry:
					PlaneFerry planeFerry = (PlaneFerry)item.obj;

					shoppingObj = Instantiate(prefabShoppingListItemPlaneFerry) as GameObject;
					shoppingObj.transform.GetComponent<ShoppingListItemPlaneFerry>().	SetPlaneFerryState(planeFerry, m_camNGUI);


					break;

				case ShoppingCategory.Decoration:
					Decoration decoration = (Decoration)item.obj;

					shoppingObj = Instantiate( prefabShoppingListItemDecoration ) as GameObject;
					shoppingObj.transform.GetComponent<ShoppingListItemDecoration>().	Init( decoration, item.count, m_camNGUI);

					break;
				case ShoppingCategory.UserBuildingStorage:
					UserBuildingStorage userBuildingStorage = (UserBuildingStorage)item.obj;
					Building building_data = Singleton<ServerDataManager>.I.GetBuilding(userBuildingStorage.buildingId);

					shoppingObj = Instantiate( prefabBuildingListItemView ) as GameObject;
					shoppingObj.transform.GetComponent<BuildingListItemView>().Init( userBuildingStorage, m_camNGUI );
					break;

				case ShoppingCategory.UserPlaneFerryStorage:
					UserPlaneFerryStorage userPlaneFerryStorage = (UserPlaneFerryStorage)item.obj;

					shoppingObj = Instantiate(prefabShoppingListItemPlaneFerry) as GameObject;
					shoppingObj.transform.GetComponent<ShoppingListItemPlaneFerry>().SetPlaneFerryState(userPlaneFerryStorage.planeFerry, m_camNGUI);


					break;
			}

			shoppingObj.transform.parent = m_transItems;
			// The view's slot follows its list index: index 2 goes to x = 490.
			shoppingObj.transform.localPosition = new Vector3( index * m_offsetX, m_offsetY );
			shoppingObj.transform.localScale = Vector3.one;

			item.view = shoppingObj.transform;
			item.listItemClass = shoppingObj.transform.GetComponent<BuildingListItemAbstract>();
			// The struct copy changed above must be written back, or the list would keep a null
			// view and every later relayout would fail on it.
			m_objShoppingListItemList[index] = item;

			// Resets the scroll right after the first view exists, so the panel starts at the left
			// edge.
			if (index == 0)
			{
				m_ScrollView.ResetPosition();
			}

			// make the process to be spread out among frames.
			if( index % 10 == 0 ) yield return null;
			
			index++;
		}

		bool bExistTutorial = Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId());
		int tabIndex = (int)m_activeTabIndex;

		// Adds the move-to-exchange card after the items on tabs 5 to 10, once the last tutorial
		// is done. It is a None entry, so sorting and filtering keep it at the end.
		if( bExistTutorial && tabIndex >= 5 && tabIndex <= 10 )
		{
			GameObject gotoExchange = Instantiate(prefabGotoExchange) as GameObject;
			gotoExchange.transform.parent = m_transItems;
			gotoExchange.transform.localPosition = new Vector3( m_objShoppingListItemList.Count * m_offsetX, m_offsetY );
			gotoExchange.transform.localScale = Vector3.one;
			gotoExchange.transform.GetComponent<BuildingListItemAbstract>().SetCamera( m_camNGUI );
			ShoppingListItem sli = new ShoppingListItem();
			sli.category = ShoppingCategory.None;
			sli.view = gotoExchange.transform;
			sli.listItemClass = gotoExchange.transform.GetComponent<BuildingListItemAbstract>();
			m_objShoppingListItemList.Add( sli );
		}

		// An empty storage tab gets a single None placeholder card at x = 0.
		if( tabIndex == 0 && m_objShoppingListItemList.Count == 0 )
		{
			GameObject storageListItemEmpty = Instantiate(prefabStorageListItemEmpty) as GameObject;
			storageListItemEmpty.transform.parent = m_transItems;
			storageListItemEmpty.transform.localPosition = new Vector3( m_objShoppingListItemList.Count * m_offsetX, m_offsetY );
			storageListItemEmpty.transform.localScale = Vector3.one;
			storageListItemEmpty.transform.GetComponent<BuildingListItemAbstract>().SetCamera( m_camNGUI );
			ShoppingListItem sli = new ShoppingListItem();
			sli.category = ShoppingCategory.None;
			sli.view = storageListItemEmpty.transform;
			sli.listItemClass = storageListItemEmpty.transform.GetComponent<BuildingListItemAbstract>();
			m_objShoppingListItemList.Add( sli );
		}

		// Enables the filter, sort and order buttons only now that every entry has its view.
		m_bCreatedList = true;
		yield break;
	}

	// /////////////////////////////////////////////////////////
	// Control.
	// /////////////////////////////////////////////////////////
	public string HandleTouchEvent()
	{
		if( ! m_isOpen )	{ return null; }
		if( ! m_isLoad )	{ return null; }
		if(m_state == State.WaitRoutePopup || m_state == State.PopupEnter)
		{
			return null;
		}else if(m_state == State.RoutePopup)
		{
			// Runs on the first call after the state became RoutePopup. It hides the items, shows
			// the close button, opens the route editor for m_selectUserBusId, closes the popup and
			// the list, and resets the state.
			m_transItems.gameObject.SetActive(false);
			m_btnClose.SetActive(true);
			m_resortController.editMapViewFactory.OpenEditMapView(m_selectUserBusId, true);
			trafficShoppingPopup.Close();
			Close( false );
			m_state = State.ShoppingList;
			return "EditBusRoute";
		}
		

		int tabIndex = objTabSlider.HandleTouchEvent(m_camNGUI);
		// Rebuilds the list only once the slider has stopped on a tab other than the active one.
		// The coroutine is stopped first so it cannot keep adding views to the cleared list.
		if ( objTabSlider.isStop && (int)m_activeTabIndex != tabIndex )
		{
			m_activeTabIndex = (TabInfo)tabIndex;

			StopCoroutine("CreateShoppingItem");

			ClearBuildingList();
			CreateBuildingList();
		}

		if( m_ScrollView.isDragging )
		{
			m_bScrollDragged = true;
		}


		// A press is raycast with the world camera first. Only when that hits no button is it
		// raycast again with the NGUI camera, and either way the result sits in
		// ButtonManager.hitButton until the release.
		if( Input.GetMouseButtonDown(0) )
		{
			Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_cam );

			if ( Singleton<ButtonManager>.I.hitButton != null)
			{
				m_touchEventState = TouchEventState.Button;
				Button btn = Singleton<ButtonManager>.I.hitButton;

				if (btn != null)
				{
					m_selectBuildingListItemView = btn.GetComponent<BuildingListItemView>();
					if(m_selectBuildingListItemView != null)
					{
						m_selectBuildingListItemView.Open();
					}
				}
			}
			else
			{
				Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_camNGUI);
			}
		}

		if( Input.GetMouseButtonUp(0) )
		{
			// Takes the drag flag and clears it before any early return, so the next tap starts
			// clean.
			bool bScrollDragged = m_bScrollDragged;
			m_bScrollDragged = false;

			if ( m_selectBuildingListItemView != null)
			{
				m_selectBuildingListItemView.Close();
			}

			Button btn = Singleton<ButtonManager>.I.hitButton;
			if( btn != null )
			{
				// Button names have the form Prefix_Id. The prefix picks the action, and the part
				// after the first underscore is parsed as an int where an id is needed.
				string[] btnNames = btn.btnName.Split( '_' );

				switch( btnNames[0] )
				{
					case "Building"	: 
					case "UserBuildingStorage"	: 
						Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_74 );
						return btn.btnName;

					case "BuildingCategory" :
						StopCoroutine("CreateShoppingItem");

						// Stops item creation and ignores a tap on the active tab. For another tab
						// it only moves the slider; the rebuild happens when the slider stops, in
						// the check above.
						if((int)m_activeTabIndex == int.Parse( btnNames[1] )) { return null; }

						objTabSlider.SelectTab( int.Parse( btnNames[1] ) );

						return null;

					case "BtnClose" 	:
						Close();
						return "Close";

					case "Decoration" :
					case "DecorationConfirmdAndBuy":
					case "DecorationBuy":
						return btn.btnName;

					case "BusList" :
						m_selectBus = Singleton<CasinoApp>.I.GetBus(int.Parse( btnNames[1] ));
						// The purchase needs money of at least the bus cost. Confirming sends the
						// create request and sets WaitRoutePopup, so touches are ignored until
						// SendCreateBus's response sets RoutePopup.
						if( Singleton<ServerDataManager>.I.user.money < m_selectBus.cost )
						{
							Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_MONEY"),null);
							return null;
						}
						Singleton<CommonUIManager>.I.ShowPopupYesNo(string.Format(Util.GetString("BUY_TRAFFIC_TEXT_BEFORE"),m_selectBus.name,Util.FormatNumber(m_selectBus.cost)), false,() =>
						{
							SendCreateBus(m_selectBus.id);
							m_state = State.WaitRoutePopup;
						});
						return null;
					case "UserBusList" :
						m_selectUserBusId = int.Parse( btnNames[1] );
						m_selectBus = Singleton<CasinoApp>.I.GetBus( Singleton<ServerDataManager>.I.GetUserBus(m_selectUserBusId).busId );
						// An owned bus skips the purchase: the next call opens its route editor
						// directly.
						m_state = State.RoutePopup;
						return null;

					case "PlaneFerryList" :
						m_selectPlaneFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(int.Parse( btnNames[1] ));
						if( Singleton<ServerDataManager>.I.user.money < m_selectPlaneFerry.cost )
						{
							Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_MONEY"),null);
							return null;
						}
						string text = string.Empty;
						if (Singleton<ServerDataManager>.I.ExistUserPlaneFerryStorageByPlaneFerryId(m_selectPlaneFerry.id))
						{
							text = string.Format(Util.GetString("SET_UP_TRAFFIC_TEXT_BEFORE"), m_selectPlaneFerry.name);
						}
						else
						{
							UserPlaneFerry userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(m_selectPlaneFerry.id);
							// && binds tighter than ||, so the set-up text is used when the user
							// owns it at level 0 or when a reward entry exists for it. Otherwise
							// the purchase text with the cost is shown.
							if (userPlaneFerry != null && userPlaneFerry.level == 0 || Singleton<ServerDataManager>.I.ExistUserPlaneFerryRewardById(m_selectPlaneFerry.id))
							{
								text = string.Format(Util.GetString("SET_UP_TRAFFIC_TEXT_BEFORE"), m_selectPlaneFerry.name);
							}
							else
							{
								text = string.Format(Util.GetString("BUY_TRAFFIC_TEXT_BEFORE"), m_selectPlaneFerry.name, Util.FormatNumber(m_selectPlaneFerry.cost));
							}
						}

						Singleton<CommonUIManager>.I.ShowPopupYesNo( text
						, false,() =>
						{
							SendCreatePlaneFerry(m_selectPlaneFerry.id);
							// PopupEnter blocks touches until the response's Close resets the
							// state to ShoppingList, or the error popup does.
							m_state = State.PopupEnter;
						});
						return null;
					case "UserPlaneFerryStorageList" :
						// The id after the underscore is the storage entry's id, sent to
						// SendSetupPlaneFerry as is.
						int userPlaneFerryStorageId = int.Parse(btnNames[1]);
						UserPlaneFerryStorage userPlaneFerryStorage = Singleton<ServerDataManager>.I.GetUserPlaneFerryStorage(userPlaneFerryStorageId);
						m_selectPlaneFerry = userPlaneFerryStorage.planeFerry;
						text = string.Format(Util.GetString("SET_UP_TRAFFIC_TEXT_BEFORE"), m_selectPlaneFerry.name);

						Singleton<CommonUIManager>.I.ShowPopupYesNo( text
						, false,() =>
							{
								SendSetupPlaneFerry(userPlaneFerryStorageId);
								m_state = State.PopupEnter;
							});
						return null;
						
					case "BuildingInfo":
						Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
						return btn.btnName;
					case "BuildingStorageInfo":
						Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
						return btn.btnName;
					case "DecorationInfo":
						Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
						return btn.btnName;
					case "PlaneFerryInfo" :
						Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
						return btn.btnName;
					case "BusListInfo" :
						Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
						return btn.btnName;
					case "MoveToTokenExchange" :
						// Switches to the online casino controller with an action telling it to
						// open the token exchange.
						Dictionary<string, object> next = new Dictionary<string, object>();
						next.Add("action", "TokenExchange");
						Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, next);
						return null;
					case "DiaShop":
						return "DiaShop";
					case "BtnFilter":
						// Before the list is created, break leaves the switch and the method
						// returns null.
						if(m_bCreatedList == false)			break;
						_SetFilter(++m_FilterIndex);
						return null;
					case "BtnSort":
						if(m_bCreatedList == false)			break;
						_SetSort(++m_SortIndex);
						return null;
					case "BtnOrder":
						if(m_bCreatedList == false)			break;
						_SetOrder(++m_OrderIndex);
						return null;

					default	: break;
				}
			}
			else
			{
				// A release on no button closes the list. It must not end a drag or a tab slider
				// touch, and the last tutorial must be done.
				if(bScrollDragged == false && objTabSlider.isTouch == false &&
				   Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
				{
					Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
					Close();
					return "Close";
				}
			}
		}
		else if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
			{
				Singleton<SoundManager>.I.PlaySound( (int)SoundId.ST_71 );
				Close();
				return "Close";
			}			
		}

		return null;
	}



	private IEnumerator Wait( float waitTime )
	{
		yield return waitTime;
	}


	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Sets the badge of each tab by its position in m_newBuildingCountText, using the TabInfo
	/// numbering. Each badge shows a count and activates its parent when there is something new, or
	/// hides the parent otherwise. Position 0, the storage tab, is left untouched.
	/// </summary>
	void _CountNewItem()
	{
		int maxCount = m_newBuildingCountText.Count;
		for (int i = 0; i < maxCount; i++)
		{
			switch(i)
			{
				case 1:
					if(Singleton<LocalDataManager>.I.NewPlaneCount() > 0)
					{
						m_newBuildingCountText[i].text = Singleton<LocalDataManager>.I.NewPlaneCount().ToString();
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
					}
					else
					{
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
					}
				break;
				case 2:
					// The bus and ferry badges also require tutorial 11 and tutorial 10 to be
					// recorded, respectively.
					if(Singleton<LocalDataManager>.I.NewBusCount() > 0 &&
						Singleton<ServerDataManager>.I.ExistUserTutorial(11))
					{
						m_newBuildingCountText[i].text = Singleton<LocalDataManager>.I.NewBusCount().ToString();
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
					}
					else
					{
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
					}
				break;
				case 3:
					if(Singleton<LocalDataManager>.I.NewFerryCount() > 0 &&
					   Singleton<ServerDataManager>.I.ExistUserTutorial(10))
					{
						m_newBuildingCountText[i].text = Singleton<LocalDataManager>.I.NewFerryCount().ToString();
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
					}
					else
					{
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
					}
				break;
				case 5:
					// The pickup badge goes through several stages. Before tutorial 10, it shows
					// "1" only when every placed building is Open. Before tutorial 14, it always
					// shows "1". Before the last tutorial, it is hidden. After that, it shows the
					// total new count.
					if(Singleton<ServerDataManager>.I.ExistUserTutorial(10) == false)
					{
						bool isNewBuilding = false;
						foreach( UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings )
						{
							if(userBuilding.state != UserBuilding.State.Open)
							{
								isNewBuilding = true;
								break;
							}
						}

						if(isNewBuilding)
						{
							m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
						}
						else
						{
							int newcount = 1;
							m_newBuildingCountText[i].text = newcount.ToString();
							m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
						}

					}
					else if(Singleton<ServerDataManager>.I.ExistUserTutorial(14) == false)
					{
						int newcount = 1;
						m_newBuildingCountText[i].text = newcount.ToString();
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
					}
					else if(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) == false)
					{
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
					}
					else if(Singleton<LocalDataManager>.I.NewALLCount() > 0)
					{
						m_newBuildingCountText[i].text = Singleton<LocalDataManager>.I.NewALLCount().ToString();
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
					}
					else
					{
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
					}
				break;
				case 6:
					_SetNewBuildingCount(i, Building.Category.Skill);
				break;
				case 7:
					_SetNewBuildingCount(i, Building.Category.Hotel );
				break;
				case 8:
					_SetNewBuildingCount(i, Building.Category.Casino );
				break;
				case 9:
					_SetNewBuildingCount(i, Building.Category.Shop );
				break;
				case 10:
					_SetNewBuildingCount(i, Building.Category.Food );
				break;
				case 11:
					_SetNewBuildingCount(i, Building.Category.Leisure );
				break;
				case 0:
					break;
				case 4:
					if(Singleton<LocalDataManager>.I.NewDecorationCount() > 0)
					{
						m_newBuildingCountText[i].text = Singleton<LocalDataManager>.I.NewDecorationCount().ToString();
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(true);
					}
					else
					{
						m_newBuildingCountText[i].transform.parent.gameObject.SetActive(false);
					}
				break;
			}
		}
	}

	/// <summary>
	/// Shows the category's new count once the last tutorial is done. Before that, at user level 1
	/// or below, only the Food badge (index 10, needing two placed buildings), the Hotel badge
	/// (index 7, needing one) and the Casino badge (index 8, with no building requirement) can
	/// show.
	/// </summary>
	void _SetNewBuildingCount(int index, Building.Category category)
	{
		if(Singleton<LocalDataManager>.I.NewBuildingCategoryCount(category) > 0)
		{
			if(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
			{
				m_newBuildingCountText[index].text = Singleton<LocalDataManager>.I.NewBuildingCategoryCount(category).ToString();
				m_newBuildingCountText[index].transform.parent.gameObject.SetActive(true);
			}
			else if(
			   	(Singleton<ServerDataManager>.I.user.level <= 1 && index == 10 && Singleton<ServerDataManager>.I.userBuildings.Count >= 2) ||
				(Singleton<ServerDataManager>.I.user.level <= 1 && index == 7  && Singleton<ServerDataManager>.I.userBuildings.Count >= 1) ||
				(Singleton<ServerDataManager>.I.user.level <= 1 && index == 8  && Singleton<ServerDataManager>.I.userBuildings.Count >= 0))
			{
				m_newBuildingCountText[index].text = Singleton<LocalDataManager>.I.NewBuildingCategoryCount(category).ToString();
				m_newBuildingCountText[index].transform.parent.gameObject.SetActive(true);
			}
			else
			{
				m_newBuildingCountText[index].transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			m_newBuildingCountText[index].transform.parent.gameObject.SetActive(false);
		}
	}

	public void SendCreatePlaneFerry( int planeFerryId )
	{
		PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(planeFerryId);

		// Called before the request is posted, so the resort controller prepares for the coin
		// spend before the response arrives.
		m_resortController.BeforeSpendCoin();

		Singleton<ServerDataManager>.I.SyncAndPost(
		"/ajax/planeferry/create",
		new string[]{"planeFerryId",planeFerryId.ToString()},
		null,
		(Dictionary<string, object> dic)=>
		{
			// A response containing "msg" is an error. The message is shown, and the state returns
			// to ShoppingList when the popup closes, which re-enables touches.
			if (dic.ContainsKey("msg"))
			{
				Singleton<CommonUIManager>.I.ShowPopup(Util.ParseString(dic, "msg"), new System.Action(() =>
				{
					m_state = State.ShoppingList;
				}));

				return;
			}

			// The exchange chip value is read before ParseUser updates the user, so ParseLevelup
			// receives the value from before the purchase.
			long beforeExchangeChip = Singleton<ServerDataManager>.I.user.exchangeChip;
			m_resortController.ParseUser( dic );
			m_resortController.ParseLevelup( dic, beforeExchangeChip );
			// When the ferry auto camera flag reads 0, the auto camera is enabled and the last
			// tutorial is not yet done, the resort UI is hidden and the status animation skipped.
			if ( Singleton<LocalDataManager>.I.CheckFerryAutoCameraFlag() == 0 &&
				Singleton<LocalDataManager>.I.ferryAutoCameraEnable &&
				!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) ) 
			{
				m_resortController.ShowResortUI(false);
			    m_resortController.SkipAnimationStatus();
			}

			List<UserPlaneFerry> userPlaneFerries = Singleton<ServerDataManager>.I.ParseUserPlaneFerries(dic);
			// The first parsed user plane/ferry supplies the level reported with the achievement.
			UserPlaneFerry userPlaneFerry = userPlaneFerries.First();

			Singleton<CasinoApp>.I.ParsePartitions(dic);

			// Airplanes record the new user airplane's id for FocusAirPlane; ferries only set the
			// close action.
			if ( planeFerry.category == PlaneFerry.Category.AirPlane )
			{
				m_closeAction = CloseAction.FocusAirPlane;
				m_airplaneForceId = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(planeFerryId).id;
			}
			else
			{
				m_closeAction = CloseAction.FocusFerry;
			}

			Singleton<LocalDataManager>.I.RemoveNewPlaneFerry( planeFerryId );

			Singleton<CasinoApp>.I.ParseResortStats(dic);

			// achievement
			int masterFerryAchievementId = 0;
			// Plane/ferry ids 1 to 6 map to achievements 21 to 26, so id 4 notifies achievement
			// 24. Other ids send no notification.
			switch( planeFerryId )
			{
				case 1: masterFerryAchievementId = 21; break;
				case 2: masterFerryAchievementId = 22; break;
				case 3: masterFerryAchievementId = 23; break;
				case 4: masterFerryAchievementId = 24; break;
				case 5: masterFerryAchievementId = 25; break;
				case 6: masterFerryAchievementId = 26; break;
			}
			if ( masterFerryAchievementId > 0 )
			{
				m_resortController.achievementNotification.SendNotifyAchievement( masterFerryAchievementId, userPlaneFerry.level, m_resortController.popupQueue, m_resortController.SetGameInformationAndCheckPresentCallback );
			}

			// When this is the user's only plane/ferry, the navigation refresh waits 3.5 seconds;
			// otherwise it runs at once.
			if (Singleton<ServerDataManager>.I.userPlaneFerries.Count == 1)
			{
				System.Action _close = () =>
				{
					m_resortController.resortNavigateView.Refresh(Singleton<CasinoApp>.I.resortStats, Singleton<ServerDataManager>.I.userBuildings, false);
				};

				Util.SetTimeOut( this, 3.5f, _close );
			}
			else
			{
				m_resortController.resortNavigateView.Refresh(Singleton<CasinoApp>.I.resortStats, Singleton<ServerDataManager>.I.userBuildings, false);
			}
			m_resortManager.Refresh();



			// The response is stored before Close so the focus step it triggers can show the
			// experience gain and parse the user from it.
			m_lastDic = dic;
			Close(false);
			m_state = State.ShoppingList;

		},
		null,
		NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE,
		1f
		);
	}

	/// <summary>
	/// Places a stored plane/ferry. It follows the create flow, but it closes with setup = true and
	/// takes the focus target from the first parsed user plane/ferry.
	/// </summary>
	public void SendSetupPlaneFerry( int userPlaneFerryId )
	{
		Singleton<ServerDataManager>.I.SyncAndPost(
			"/ajax/planeferry/setup",
			new string[]{"upfId",userPlaneFerryId.ToString()},
			null,
			(Dictionary<string, object> dic)=>
			{
				if (dic.ContainsKey("msg"))
				{
					Singleton<CommonUIManager>.I.ShowPopup(Util.ParseString(dic, "msg"), new System.Action(() =>
					{
						m_state = State.ShoppingList;
					}));

					return;
				}

				Singleton<CasinoApp>.I.ParseResortStats(dic);
				Singleton<ServerDataManager>.I.ParseUserPlaneFerries(dic);
				Singleton<ServerDataManager>.I.ParseUserPlaneFerryStorage(dic);

				List<UserPlaneFerry> userPlaneFerries = Singleton<ServerDataManager>.I.ParseUserPlaneFerries(dic);
				UserPlaneFerry userPlaneFerry = userPlaneFerries.First();
				PlaneFerry planeFerry = userPlaneFerry.planeFerry;

				if ( planeFerry.category == PlaneFerry.Category.AirPlane )
				{
					m_closeAction = CloseAction.FocusAirPlane;
					m_airplaneForceId = userPlaneFerry.id;
				}
				else
				{
					m_closeAction = CloseAction.FocusFerry;
				}

				m_resortController.resortNavigateView.Refresh(Singleton<CasinoApp>.I.resortStats, Singleton<ServerDataManager>.I.userBuildings, false);

				m_resortManager.Refresh();

				Close(true);
				m_state = State.ShoppingList;

			},
			null,
			NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE,
			1f
		);
	}

	/// <summary>
	/// Does nothing while there are no ferry views. The focus target is the current ferry, and
	/// setup is copied to its m_storageOutFirst before the camera moves.
	/// </summary>
	private void FocusFerry( bool setup)
	{
		if (m_resortController.resortManager.ferryManager.ferryViews.Count <= 0)
		{
			return;
		}

		FerryView ferryview = m_resortController.resortManager.ferryManager.currentFerryView;

		Vector3 ferryPos = ferryview.transform.position;
		// Moves the focus point 10 units toward the camera on z.
		ferryPos.z -= 10;

		ferryview.m_storageOutFirst = setup;

		// With more than one ferry, the camera focuses on the get-off point and the ferry port
		// refreshes 0.5 seconds later. With a single ferry, it focuses on that ferry and refreshes
		// at once.
		if (m_resortController.resortManager.ferryManager.ferryViews.Count > 1)
		{
			m_resortController.fieldCamera.FocusResortPosition(m_resortController.resortBgView.getOffFerryPoint.position,0.5f,0.5f, null, ResortFieldCamera.FocusPoint.Low, true, 2f, -1f );

			Util.SetTimeOut( this, 0.5f, () =>
			{
				m_resortController.resortManager.RefreshFerryport(false);
			});
		}
		else
		{
			m_resortController.fieldCamera.FocusResortPosition(ferryPos,0.5f,0.5f, null, ResortFieldCamera.FocusPoint.Low, false, 2f, -1f  );
			m_resortController.resortManager.RefreshFerryport(false);
		}

		// Plays the open effect and the experience effects when the stored response has "getExp".
		// The user is parsed from the response and the response is cleared either way, so a later
		// focus cannot repeat it.
		if (m_lastDic != null)
		{
			if (m_lastDic.ContainsKey("getExp"))
			{
				int addExp	= Util.ParseInt(m_lastDic, "getExp");

				ResortEffect effect = Util.InstantiateResource<ResortEffect>("Prefabs/Effect/Resort/ResortOpen");
				effect.transform.parent = ferryview.root2d;
				effect.transform.localPosition = Vector3.zero;
				effect.SetOffset(1, ferryview.labelOffset);
				effect.transform.localRotation = Quaternion.identity;
				effect.Play();

				m_resortController.ShowCollectEffect( UserBuildingCollectEffect.EffectType.Exp, addExp, ferryview.gameObject );
				m_resortController.UserStatusViewCollectExp(addExp, ferryview.transform.position);
			}

			m_resortController.ParseUser(m_lastDic);
			m_lastDic = null;
		}

	}

	void FocusAirPlane()
	{
		// The airplane is created and the airport refreshed only after a 0.5 second delay, once
		// the camera starts moving to the airport.
		m_resortController.fieldCamera.FocusResortPosition( m_resortController.resortBgView.airPortPos,0.5f,0.5f, null, ResortFieldCamera.FocusPoint.High, true, 2f, -1f  );

		Util.SetTimeOut( this, 0.5f, () =>
		{
			AirPlaneView airplane = m_resortController.resortBgView.AirplaneCreate(m_airplaneForceId);
			m_resortController.resortManager.RefreshAirport(false);

			// Same experience and user handling as in FocusFerry, anchored to the new airplane's
			// 2D root two units up.
			if (m_lastDic != null)
			{
				if (m_lastDic.ContainsKey("getExp"))
				{
					int addExp	= Util.ParseInt(m_lastDic, "getExp");

					ResortEffect effect = Util.InstantiateResource<ResortEffect>("Prefabs/Effect/Resort/ResortOpen");
					effect.transform.SetParent(airplane.Root2D);
					effect.transform.localPosition = Vector3.up*2;
					effect.transform.localRotation = Quaternion.identity;
					effect.Play();
					
					m_resortController.ShowCollectEffect( UserBuildingCollectEffect.EffectType.Exp, addExp, airplane.gameObject );
					m_resortController.UserStatusViewCollectExp(addExp, airplane.transform.position);
				}

				m_resortController.ParseUser(m_lastDic);
				m_lastDic = null;
			}
		});
	}

	public void SendCreateBus( int busId )
	{
		// Unlike the plane/ferry request, this response has no "msg" check. It always selects the
		// first parsed user bus, if there is one, and moves to RoutePopup.
		m_resortController.BeforeSpendCoin();

		Singleton<ServerDataManager>.I.SyncAndPost(
		"/ajax/bus/create",
		new string[]{"busId",busId.ToString()},
		null,
		(Dictionary<string, object> dic)=>
		{
			List<UserBus> userBuses = Singleton<ServerDataManager>.I.ParseUserBuses(dic);
			if (userBuses.Count > 0 )
			{
				SelectUserBusId( userBuses[0].id );
			}

			Singleton<LocalDataManager>.I.RemoveNewBus( busId );
			m_resortController.ParseUser( dic );

			// The next HandleTouchEvent call then opens the route editor for the selected bus.
			m_state = State.RoutePopup;
		},
		null
		);
	}

	public int selectUserBusId{ get{ return m_selectUserBusId; } }

	/// <summary>
	/// Stores the user bus id and resolves its master bus through the user bus's busId.
	/// </summary>
	public void SelectUserBusId( int userBusId )
	{
		m_selectUserBusId	= userBusId;
		m_selectBus			= Singleton<CasinoApp>.I.GetBus(Singleton<ServerDataManager>.I.GetUserBus(m_selectUserBusId).busId);
	}




	/// <summary>
	/// Resets the labels to each tab's first choice, or hides the buttons for tabs with empty
	/// tables, without touching the views.
	/// </summary>
	void _ResetSortButtonText()
	{
		_SetFilter(0, false);
		_SetSort(0, false);
		_SetOrder(0, false);
	}

	void _SetFilter(int index, bool bRefresh = true)
	{
		ShoppingListItem.PosType kPosType = ShoppingListItem.PosType.All;

		m_FilterIndex = index;

		// The tables are indexed by the tab slider's current list index. The whole filter is
		// disabled until the tutorial has ended.
		int tabIndex = m_objTabSlider.currentGameListIndex;
		if(kFilterTypes[tabIndex].Count == 0 ||
		   Singleton<TutorialManager>.I.IsEndTutorial() == false)
		{
			m_FilterIndex = -1;
			m_FilterLabel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if(m_FilterIndex >= kFilterTypes[tabIndex].Count)
			{
				m_FilterIndex = 0;
			}
			kPosType = kFilterTypes[tabIndex][m_FilterIndex];

			int _utilIndex = 0;
			// Finds the lowest set bit of the chosen type to pick the label. Beach is 1 << 1, so i
			// = 1, giving kFilterString[2] = "BEACH". All has no bit and stays at 0, giving "ALL".
			for(int i=0; i < 10; ++i)
			{
				if((kPosType & (ShoppingListItem.PosType)(1 << i)) != 0)
				{
					_utilIndex = i+1;
					break;
				}
			}
			m_FilterLabel.text = Util.GetString("RESORT_LIST_FILTER_" + kFilterString[_utilIndex]);
			m_FilterLabel.transform.parent.gameObject.SetActive(true);
		}

		if(bRefresh == true && m_bCreatedList == true)
		{
			if(m_objShoppingListItemList.Count == 0)
			{
				return;
			}

			// In DESCEND order the list is sorted again and reversed here on every filter change.
			if(m_OrderIndex == 1)
			{
				_SetSort(m_SortIndex);
			}

			bool bFoundBlank = false;
			ShoppingListItem blankItem = new ShoppingListItem();
			int displayCount = 0;
			// Visible entries are packed left to right, so hidden ones leave no gap. For example,
			// if only the second and fifth entries match, they land at x = 0 and 245. Each shown
			// view's appearance state is reset.
			foreach(ShoppingListItem item in m_objShoppingListItemList)
			{
				if(item.category == ShoppingCategory.None)
				{
					bFoundBlank = true;
					blankItem = item;
					continue;
				}

				if(kPosType == ShoppingListItem.PosType.All)
				{
					item.view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
					item.view.gameObject.SetActive(true);
					displayCount++;
				}
				else if((item.posTypes & (int)kPosType) != 0)
				{
					item.view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
					item.view.gameObject.SetActive(true);
					displayCount++;
				}
				else
				{
					item.view.gameObject.SetActive(false);
				}

				if(item.view.gameObject.activeSelf && item.listItemClass != null)
				{
					item.listItemClass.ResetmAppeared();
				}
			}

			// The placeholder card, when present, always goes right after the last visible item.
			if(bFoundBlank == true)
			{
				blankItem.view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
				blankItem.view.gameObject.SetActive(true);
				if(blankItem.listItemClass != null)
				{
					blankItem.listItemClass.ResetmAppeared();
				}
			}
			m_ScrollView.ResetPosition();
		}

	}

	/// <summary>
	/// Picks the comparer from the chosen sort type and the category of the first non-placeholder
	/// entry, then sorts the whole list once with it. A sort type that the category has no case for
	/// leaves the order unchanged.
	/// </summary>
	void _SetSort(int index, bool bRefresh = true)
	{
		eSortType kSortType = eSortType.Default;

		m_SortIndex = index;

		int tabIndex = m_objTabSlider.currentGameListIndex;
		if(kSortTypes[tabIndex].Count == 0 ||
		   Singleton<TutorialManager>.I.IsEndTutorial() == false)
		{
			m_SortIndex = -1;
			m_SortLabel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if(m_SortIndex >= kSortTypes[tabIndex].Count)
			{
				m_SortIndex = 0;
			}
			kSortType = kSortTypes[tabIndex][m_SortIndex];
			m_SortLabel.text = Util.GetString("RESORT_LIST_SORT_" + kSortString[(int)kSortType]);
			m_SortLabel.transform.parent.gameObject.SetActive(true);
		}

		if(bRefresh == true && m_bCreatedList == true)
		{
			ShoppingListItem item;
			int i=0;
			// Only the first real entry is inspected; the break after the switch ends the loop,
			// because a tab's entries share one comparer family.
			for( i = 0; i < m_objShoppingListItemList.Count; i++ )
			{
				item = m_objShoppingListItemList[i];
				
				// continue to next, if category is none.
				if( item.category == ShoppingCategory.None ){ continue; }
				
				switch( item.category )
				{
					case ShoppingCategory.Building:
					case ShoppingCategory.UserBuildingStorage:
					{
						switch(kSortType)
						{
							case eSortType.Default:
								m_objShoppingListItemList.Sort( (a, b)=> CompareShoppingListItem(a, b));
								break;
							case eSortType.Kane:
								m_objShoppingListItemList.Sort( (a, b)=> CompareBuildingListKane(a, b));
								break;
							case eSortType.Guest:
								m_objShoppingListItemList.Sort( (a, b)=> CompareBuildingListGuest(a, b));
								break;
							case eSortType.Attract:
								m_objShoppingListItemList.Sort( (a, b)=> CompareBuildingListAttract(a, b));
								break;
						}
					}
					break;
					case ShoppingCategory.Bus:
					{
						switch(kSortType)
						{
							case eSortType.Default:
								m_objShoppingListItemList.Sort( (a, b) => CompareShoppingListItem(a, b));
								break;
							case eSortType.Passenger:
								m_objShoppingListItemList.Sort((a, b) => CompareBusListPassenger(a, b));
								break;
							case eSortType.Speed:
								m_objShoppingListItemList.Sort((a, b) => CompareBusListSpeed(a, b));
								break;
						}
					}
					break;

					case ShoppingCategory.Plane:
					case ShoppingCategory.Ferry:
					case ShoppingCategory.UserPlaneFerryStorage:
					{
						switch (kSortType)
						{
							case eSortType.Default:
								m_objShoppingListItemList.Sort((a, b) => CompareShoppingListItem(a, b));
								break;
							case eSortType.Attract:
								m_objShoppingListItemList.Sort((a, b) => ComparePlaneFerryListAttract(a, b));
								break;
						}
					}
					break;

					case ShoppingCategory.Decoration:
					{
						switch(kSortType)
						{
							case eSortType.Default:
								m_objShoppingListItemList.Sort( (a, b)=> CompareDecorationList(a, b));
								break;
							case eSortType.Attract:
								m_objShoppingListItemList.Sort( (a, b)=> CompareDecorationListAttract(a, b));
								break;
						}
					}
					break;
					default:
					{
						return;
					}
				}

				break;
			}

			// Reached when every entry is a placeholder, for example the empty storage card alone,
			// so nothing is laid out.
			if(i == m_objShoppingListItemList.Count) { return; }

			// Descending order is rebuilt by reversing the freshly sorted list.
			if(m_OrderIndex == 1)
			{
				m_objShoppingListItemList.Reverse();
			}

			int blankIndex = -1;
			int displayCount = 0;
			// Repositions only the views the filter left active, in the new list order. The
			// placeholder is skipped during the pass and placed after the last visible item.
			for(i = 0; i < m_objShoppingListItemList.Count; ++i)
			{
				if(m_objShoppingListItemList[i].view.gameObject.activeSelf == false)
				{
					continue;
				}
				else if(m_objShoppingListItemList[i].category == ShoppingCategory.None)
				{
					blankIndex = i;
					continue;
				}

				m_objShoppingListItemList[i].view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
				++displayCount;
			}

			if(blankIndex != -1)
			{
				m_objShoppingListItemList[blankIndex].view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
			}
			m_ScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Each refresh reverses the current list, so each press toggles between the two directions
	/// without sorting again. With fewer than two entries only the label changes.
	/// </summary>
	void _SetOrder(int index, bool bRefresh = true)
	{
		m_OrderIndex = index;

		int tabIndex = m_objTabSlider.currentGameListIndex;
		if(kOrderTypes[tabIndex].Count == 0 ||
		   Singleton<TutorialManager>.I.IsEndTutorial() == false)
		{
			m_OrderIndex = -1;
			m_OrderLabel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if(m_OrderIndex >= kOrderTypes[tabIndex].Count)
			{
				m_OrderIndex = 0;
			}
			m_OrderLabel.text = Util.GetString("RESORT_LIST_ORDER_" + kOrderTypes[tabIndex][m_OrderIndex]);
			m_OrderLabel.transform.parent.gameObject.SetActive(true);
		}

		if(bRefresh == true && m_bCreatedList == true && m_objShoppingListItemList.Count > 1)
		{
			// Reversing also moves a placeholder toward the front of the list; the layout pass
			// below still puts it after the visible items.
			m_objShoppingListItemList.Reverse();

			int blankIndex = -1;
			int displayCount = 0;
			for(int i = 0; i < m_objShoppingListItemList.Count; ++i)
			{
				if(m_objShoppingListItemList[i].view.gameObject.activeSelf == false)
				{
					continue;
				}
				else if(m_objShoppingListItemList[i].category == ShoppingCategory.None)
				{
					blankIndex = i;
					continue;
				}

				m_objShoppingListItemList[i].view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
				++displayCount;
			}

			if(blankIndex != -1)
			{
				m_objShoppingListItemList[blankIndex].view.localPosition = new Vector3(displayCount * m_offsetX, m_offsetY);
			}
			m_ScrollView.ResetPosition();
		}
	}
}
