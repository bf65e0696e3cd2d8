/*
 * Keeps the player's device-local state in Unity PlayerPrefs and mirrors much of it in memory:
 * "new" badges for buildings, buses, decorations, plane/ferries, token exchanges and cleared
 * achievements, plus chat logs, casino history, UI flags, settings, saved bets and reserved event
 * schedules. Most collections are stored as comma-joined strings. They are rebuilt by a Create*
 * method and rewritten in full by a Convert* or Add* method after every change, so memory and
 * prefs stay in step. Awake runs Load, which restores only some of the state. The badge lists need
 * their own Create* calls once ServerDataManager and CasinoApp data exist, because their Add*
 * checks read that data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalDataManager : Singleton<LocalDataManager> {
    /// <summary>
    /// Nine hours in milliseconds (32,400,000), added to epoch-millisecond times so that chat
    /// stamps show Japan Standard Time.
    /// </summary>
    private const long JST_TIME = 9 * 3600 * 1000;
    /// <summary>
    /// Caps both the casino play history and the free-chat buffer at ten entries.
    /// </summary>
    private const int CASINO_PLAY_HISTORY_MAX = 10;
    /// <summary>
    /// Numeric value of the first Building.Category. It is subtracted to turn a category into an
    /// index in m_categoryOfficeExperiences.
    /// </summary>
    private const int BUILDING_CATEGORY_TOP = 1;
    private const string EventScheduleExpiredAtKey = "EventScheduleExpiredAt";
    private const string DaifugoRuleSelectPageKey = "DaifugoRuleSelectPage";

    /// <summary>
    /// Formatted chat lines, oldest first. They live in memory only and are trimmed by AddFreeChat.
    /// </summary>
    [SerializeField]
    private List<string> m_freeChatList = new List<string>();
    /// <summary>
    /// Ids of game texts already shown. The list is never persisted, so it empties when the app
    /// restarts, and it may hold duplicates.
    /// </summary>
    private List<string> m_showedGameTextIdList = new List<string>();
    /// <summary>
    /// Every building id with a "new" badge. The six category dictionaries below hold the same keys
    /// split by category, and only this one is written to the "newBuildingList" pref.
    /// </summary>
    private Dictionary<int, string> m_newBuildingsAll = new Dictionary<int, string>();
    private Dictionary<int, string> m_newBuildingsHotel = new Dictionary<int, string>();
    private Dictionary<int, string> m_newBuildingsCasino = new Dictionary<int, string>();
    private Dictionary<int, string> m_newBuildingsShop = new Dictionary<int, string>();
    private Dictionary<int, string> m_newBuildingsFood = new Dictionary<int, string>();
    private Dictionary<int, string> m_newBuildingsLeisure = new Dictionary<int, string>();
    private Dictionary<int, string> m_newBuildingsSkill = new Dictionary<int, string>();

    private Dictionary<int, string> m_newBuses = new Dictionary<int, string>();

    private Dictionary<int, string> m_newDecorations = new Dictionary<int, string>();

    /// <summary>
    /// Union of the plane and ferry dictionaries below, keyed by PlaneFerry id. Only this one is
    /// persisted, under "newPlaneFerryList".
    /// </summary>
    private Dictionary<int, string> m_newPlaneFerries = new Dictionary<int, string>();
    private Dictionary<int, string> m_newPlanes = new Dictionary<int, string>();
    private Dictionary<int, string> m_newFerries = new Dictionary<int, string>();

    private Dictionary<int, string> m_newTokenExchange = new Dictionary<int, string>();
    private Dictionary<int, string> m_clearAchievement = new Dictionary<int, string>();

    public bool ferryAutoCameraEnable;
    public bool carAutoCameraEnable;
    /// <summary>
    /// Chat ids ordered by last use; the most recently added id is at the end. The chatLogList
    /// getter reloads it from prefs on every read.
    /// </summary>
    private List<int> m_chatLogList = new List<int>();
	/// <summary>
	/// Newest game type at index 0, holding at most CASINO_PLAY_HISTORY_MAX entries.
	/// </summary>
	[SerializeField]
	private List<OnlineGame.Type> m_casinoPlayHistories = new List<OnlineGame.Type>();
    [SerializeField]
    private float m_resortElapsedMoney = 0f;
	public bool watchedTitleEnable;
	/// <summary>
	/// Time.time value at which the volcano may be tapped again. Load resets it to 0, so it does
	/// not survive a restart.
	/// </summary>
	[SerializeField]
	private float m_volcanoEruptionTime;
	[SerializeField]
	private List<OnlineGame.Type> m_watchedCasinoTutorialMovies = new List<OnlineGame.Type>();

	public bool watchedAccountInfo;
	public bool newsViewFlag;
	/// <summary>
	/// Unread-message senders, held in memory only; no method here writes them to prefs.
	/// </summary>
	private Dictionary<int, string> m_unreadMessageUsers = new Dictionary<int, string>();
	private bool answeredAgeChack, passedCommunityCheck;
	public bool userLevelRefresh;
	[SerializeField]
	private List<int> m_partitionPassingThroughRoutes = new List<int>();
    /// <summary>
    /// Load clears this list before reading "showedAvatars", so these initial ids remain only until
    /// Awake runs.
    /// </summary>
    [SerializeField]
    private List<int> m_showedAvatars = new List<int>() { 1, 2, 3, 4 };
	[SerializeField]
	private List<int> m_showedCasinoSkills = new List<int>();
	[SerializeField]
	private List<int> m_categoryOfficeExperiences = new List<int>();
	/// <summary>
	/// Entries have the form "id-scheduleType". The list is loaded lazily by the methods that query
	/// it whenever it is empty.
	/// </summary>
	private List<string> m_reservedEventSchedules = new List<string>();
	/// <summary>
	/// Game-to-game transition marker kept only in memory.
	/// </summary>
	private bool m_fromGameToGameFlag = false;

    // Unixエポック(1970/1/1 00:00:00)
    static readonly System.DateTime m_unixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    protected override void Awake() {
        base.Awake();

        // Restores the flags and lists that do not depend on server data. The new-item lists are
        // created separately.
        Load();
    }

    /// <summary>
    /// Wipes every PlayerPrefs key, then reloads, which leaves each Load-managed value at its
    /// default.
    /// </summary>
    public void Clear() {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.DeleteKey("watchedTitleEnable");
        PlayerPrefs.DeleteKey(Cipher.USER_KEY_KEY);

        Load();
    }

    /// <summary>
    /// Only resets the title-watched flag, then reloads so that watchedTitleEnable reads false.
    /// </summary>
    public void ClearCache() {
        PlayerPrefs.DeleteKey("watchedTitleEnable");
        Load();
    }

    /// <summary>
    /// Order is free here because each Create* call reads its own key. New-item lists, the chat log
    /// and reserved schedules are not loaded here.
    /// </summary>
    public void Load() {
		CreateCasinoPlayHistory();
        CreateResortElapsedMoney();
		CreateWatchedTitleFlag();
		CreateVolcanoEruptionTime();
		CreateWatchedCasinoTutorialMovie();
        CreateWatchedAccountInfoFlag();
        CreateAgeCheckFlag();
        CreatePassedCommunityCheckFlag();
		CreatePartitionPassingThroughRoutes();
        CreateShowedAvatars();
        CreateShowedCasinoSkills();
		CreateCategoryOfficeExperiences();
    }

    /// <summary>
    /// Example: time 0 with name "A" and text "hi" becomes "[09:00]A:\nhi", because JST_TIME shifts
    /// the epoch by nine hours. When an eleventh line arrives, the oldest one at index 0 is
    /// dropped.
    /// </summary>
    public void AddFreeChat(string name, long time, string text) {
        System.DateTime t = m_unixEpoch.AddMilliseconds(time + JST_TIME);
        string freeChat = string.Format("[{0:D2}:{1:D2}]", t.Hour, t.Minute) + name + ":\n" + text;
        m_freeChatList.Add(freeChat);

        if (m_freeChatList.Count > CASINO_PLAY_HISTORY_MAX)
            m_freeChatList.RemoveAt(0);
    }

    public string GetFreeChat() {
        string text = string.Empty;
        int startNo = m_freeChatList.Count > 3 ? m_freeChatList.Count - 3 : 0;
        for (int i = startNo; i < m_freeChatList.Count; i++) {
            text += m_freeChatList[i];
            if (i < m_freeChatList.Count-1)
                text += "\n";
        }
        return text;
    }

    public bool IsShowedGameText(string id) {
        if (m_showedGameTextIdList.Contains(id))
            return true;

        return false;
    }

    public void AddShowedGameTextId(string id) {
        m_showedGameTextIdList.Add(id);
    }

    /// <summary>
    /// Drops badges for items the player can no longer have: buildings whose eventFlag is nonzero
    /// and count is at most 0, buses the user does not own, plane/ferries neither owned nor in the
    /// reward list, and decorations whose count is at most 0. Each removal rewrites its prefs key.
    /// </summary>
    public void RefleshNewList() {
        foreach (Building building in Singleton<ServerDataManager>.I.buildings) {
            if (building.eventFlag != 0 && building.count <= 0)//1(可変建物) || count == 0
                RemoveNewBuilding(building.id);
        }

        foreach (Bus bus in Singleton<CasinoApp>.I.buses) {
            if (!Singleton<ServerDataManager>.I.ExistUserBusByBusId(bus.id)) {
                RemoveNewBus(bus.id);
            }
        }

        foreach (PlaneFerry planeFerry in Singleton<ServerDataManager>.I.planeFerries) {
            if (!Singleton<ServerDataManager>.I.ExistUserPlaneFerryById(planeFerry.id)
                && !Singleton<ServerDataManager>.I.ExistUserPlaneFerryRewardById(planeFerry.id)) {
                RemoveNewPlaneFerry(planeFerry.id);
            }
        }

        foreach (Decoration decoration in Singleton<CasinoApp>.I.decorations) {
            if (decoration.count <= 0) {
                RemoveNewDecoration(decoration.id);
            }
        }
    }

    public bool IsNewBuilding(int key) {
        return m_newBuildingsAll.ContainsKey(key);
    }
    /// <summary>
    /// Categories other than the six listed return 0.
    /// </summary>
    public int NewBuildingCategoryCount(Building.Category category) {
        switch (category) {
        case Building.Category.Hotel:   return m_newBuildingsHotel.Count;
        case Building.Category.Casino:  return m_newBuildingsCasino.Count;
        case Building.Category.Shop:    return m_newBuildingsShop.Count;
        case Building.Category.Food:    return m_newBuildingsFood.Count;
        case Building.Category.Leisure: return m_newBuildingsLeisure.Count;
        case Building.Category.Skill:   return m_newBuildingsSkill.Count;
        }
        return 0;
    }
    /// <summary>
    /// Looks up the building's category to remove the key from the matching sub-dictionary. The
    /// full set is then rewritten to prefs.
    /// </summary>
    public void RemoveNewBuilding(int key) {
        if(!m_newBuildingsAll.ContainsKey(key)) return;

        Building building = Singleton<ServerDataManager>.I.GetBuilding(key);
        switch (building.category) {
        case Building.Category.Hotel:   m_newBuildingsHotel.Remove(key); break;
        case Building.Category.Casino:  m_newBuildingsCasino.Remove(key); break;
        case Building.Category.Shop:    m_newBuildingsShop.Remove(key); break;
        case Building.Category.Food:    m_newBuildingsFood.Remove(key); break;
        case Building.Category.Leisure: m_newBuildingsLeisure.Remove(key); break;
        case Building.Category.Skill:   m_newBuildingsSkill.Remove(key); break;
        }
        m_newBuildingsAll.Remove(key);
        ConvertNewBuildingList(m_newBuildingsAll);
    }
    /// <summary>
    /// Ignores duplicate keys and buildings the user already has. Buildings above the user's level
    /// are silently not added, so replaying stored ids can drop some. The key goes into the
    /// category dictionary and the full dictionary, and the full set is saved after every add.
    /// </summary>
    public void AddNewBuildingList(int key, string value) {
        if (m_newBuildingsAll.ContainsKey(key)) return;
        if (Singleton<ServerDataManager>.I.hasUserBuilding(key)) return;

        Building building = Singleton<ServerDataManager>.I.GetBuilding(key);
        if (Singleton<ServerDataManager>.I.user.level >= building.requiredUserLevel) {
            switch (building.category) {
            case Building.Category.Hotel:   m_newBuildingsHotel.Add(key, value); break;
            case Building.Category.Casino:  m_newBuildingsCasino.Add(key, value); break;
            case Building.Category.Shop:    m_newBuildingsShop.Add(key, value); break;
            case Building.Category.Food:    m_newBuildingsFood.Add(key, value); break;
            case Building.Category.Leisure: m_newBuildingsLeisure.Add(key, value); break;
            case Building.Category.Skill:   m_newBuildingsSkill.Add(key, value); break;
            }
            m_newBuildingsAll.Add(key, value);
            ConvertNewBuildingList(m_newBuildingsAll);
        }
    }

    /// <summary>
    /// Joins the stored string values with commas, for example {5:"5", 9:"9"} becomes "5,9". An
    /// empty dictionary deletes the key instead of storing an empty string.
    /// </summary>
    private void ConvertNewBuildingList(Dictionary<int, string> newBuildings) {
        string value = string.Empty;
        foreach (var newBuilding in newBuildings)
            value = (value.Length == 0) ? newBuilding.Value : value + "," + newBuilding.Value;

        if (value.Length == 0)
            PlayerPrefs.DeleteKey("newBuildingList");
        else
            PlayerPrefs.SetString("newBuildingList", value);
    }

    /// <summary>
    /// Resets all seven building dictionaries, then rebuilds them from the "newBuildingList" pref.
    /// When that pref is empty, it asks the server instead, so the lists stay empty until the
    /// response arrives. Every stored id goes back through AddNewBuildingList, so filtered ids
    /// vanish from prefs as the key is rewritten. int.Parse throws on any non-numeric entry.
    /// </summary>
    public void CreateNewBuildingList() {
        string value = PlayerPrefs.GetString("newBuildingList", string.Empty);

        m_newBuildingsAll = new Dictionary<int, string>();
        m_newBuildingsHotel = new Dictionary<int, string>();
        m_newBuildingsCasino = new Dictionary<int, string>();
        m_newBuildingsShop = new Dictionary<int, string>();
        m_newBuildingsFood = new Dictionary<int, string>();
        m_newBuildingsLeisure = new Dictionary<int, string>();
        m_newBuildingsSkill = new Dictionary<int, string>();
        if (value.Length == 0) {
            int itemType = 1;
            // The server path posts itemType 1 to listused and then badges each building that
            // passes all of these checks: requiredUserLevel above 1, a nonzero buildCost, within
            // the user's level, not in usedIds, and not in storage.
            Singleton<NetworkManager>.I.Post("/ajax/userhaving/listused", new string[] { "itemType", itemType.ToString() }, null, res=> {
                if (res.ContainsKey("usedIds")) {
                    List<int> usedIds = Util.ParseListInt(res, "usedIds");
                    foreach (Building building in Singleton<ServerDataManager>.I.buildings) {
                        if (building.requiredUserLevel <= 1 || building.buildCost == 0) continue;
                        if (Singleton<ServerDataManager>.I.user.level < building.requiredUserLevel) continue;
                        if (usedIds.Contains(building.id)) continue;
                        if (Singleton<ServerDataManager>.I.userBuildingStorages.Exists(b => b.buildingId == building.id)) continue;
                        AddNewBuildingList(building.id, building.id.ToString());
                    }
                }
            });
        } else {
            string[] values = value.Split(',');
            foreach (string valueTemp in values)
                AddNewBuildingList(int.Parse(valueTemp), valueTemp);
        }
    }

    public bool IsNewBus(int key) {
        return m_newBuses.ContainsKey(key);
    }
    public int NewBusCount() {
        return m_newBuses.Count;
    }
    /// <summary>
    /// Clearing isNew on the owned UserBus matters: AddNewBusList rejects owned buses whose isNew
    /// is false, so a removed badge cannot be re-added later.
    /// </summary>
    public void RemoveNewBus(int key) {
        if(!m_newBuses.ContainsKey(key)) return;

        if (Singleton<ServerDataManager>.I.ExistUserBusByBusId(key)) {
            UserBus userBus = Singleton<ServerDataManager>.I.GetUserBusByBusId(key);
            userBus.isNew = false;
        }
        m_newBuses.Remove(key);
        ConvertNewBusList(m_newBuses);
    }
    /// <summary>
    /// Key 1 skips the ownership check. Any other owned bus is added only while its UserBus.isNew
    /// is true, and unowned buses are always added.
    /// </summary>
    public void AddNewBusList(int key, string value) {
        if (m_newBuses.ContainsKey(key)) return;

        if (key != 1 && Singleton<ServerDataManager>.I.ExistUserBusByBusId(key)) {
            UserBus userBus = Singleton<ServerDataManager>.I.GetUserBusByBusId(key);
            if (!userBus.isNew) return;
        }

        m_newBuses.Add(key, value);
        ConvertNewBusList(m_newBuses);
    }

    private void ConvertNewBusList(Dictionary<int, string> newBuses) {
        string value = string.Empty;
        foreach (var newBuse in newBuses)
            value = (value.Length == 0) ? newBuse.Value : value + "," + newBuse.Value;

        if (value.Length == 0)
            PlayerPrefs.DeleteKey("newBusList");
        else
            PlayerPrefs.SetString("newBusList", value);
    }

    /// <summary>
    /// Same scheme as buildings, under the "newBusList" pref with itemType 3. On the server path,
    /// an owned bus flagged isNew is badged immediately and skips the level, cost and usedIds
    /// filters that apply to every other bus.
    /// </summary>
    public void CreateNewBusList() {
        string value = PlayerPrefs.GetString("newBusList", string.Empty);

        m_newBuses = new Dictionary<int, string>();
        if(value.Length == 0) {
            int itemType = 3;
            Singleton<NetworkManager>.I.Post("/ajax/userhaving/listused", new string[] { "itemType", itemType.ToString() }, null, res=> {
                if (res.ContainsKey("usedIds")) {
                    List<int> usedIds = Util.ParseListInt(res, "usedIds");
                    foreach (Bus bus in Singleton<CasinoApp>.I.buses) {
                        if (Singleton<ServerDataManager>.I.ExistUserBusByBusId(bus.id)) {
                            UserBus userBus = Singleton<ServerDataManager>.I.GetUserBusByBusId(bus.id);
                            if (userBus.isNew) {
                                AddNewBusList(bus.id, bus.id.ToString());
                                continue;
                            }
                        }
                        if (bus.requiredUserLevel <= 1 || bus.cost == 0) continue;
                        if (Singleton<ServerDataManager>.I.user.level < bus.requiredUserLevel) continue;
                        if (usedIds.Contains(bus.id)) continue;
                        AddNewBusList(bus.id, bus.id.ToString());
                    }
                }
            }, null);
        }else{
            string[] values = value.Split(',');
            foreach (string valueTemp in values)
                AddNewBusList(int.Parse(valueTemp), valueTemp);
        }
    }

    public bool IsNewDecoration(int key) {
        return m_newDecorations.ContainsKey(key);
    }
    public int NewDecorationCount() {
        return m_newDecorations.Count;
    }
    public void RemoveNewDecoration(int key) {
        if(!m_newDecorations.ContainsKey(key)) return;

        m_newDecorations.Remove(key);
        ConvertNewDecorationList(m_newDecorations);
    }
    /// <summary>
    /// Rejects any decoration id already present in CasinoApp.userDecorations, checked by a linear
    /// scan.
    /// </summary>
    public void AddNewDecorationList(int key, string value) {
        if (m_newDecorations.ContainsKey(key)) return;

        foreach (UserDecoration userDeco in Singleton<CasinoApp>.I.userDecorations) {
            if (userDeco.decorationId == key) return;
        }

        m_newDecorations.Add(key, value);
        ConvertNewDecorationList(m_newDecorations);
    }

    private void ConvertNewDecorationList(Dictionary<int, string> newDecorations) {
        string value = string.Empty;
        foreach (var newDecoration in newDecorations)
            value = (value.Length == 0) ? newDecoration.Value : value + "," + newDecoration.Value;

        if (value.Length == 0)
            PlayerPrefs.DeleteKey("newDecorationList");
        else
            PlayerPrefs.SetString("newDecorationList", value);
    }

    /// <summary>
    /// Restores decoration badges from "newDecorationList". If that pref is empty, it posts
    /// itemType 2 and badges decorations that have a nonzero count and are not in usedIds.
    /// </summary>
    public void CreateNewDecorationList() {
        string value = PlayerPrefs.GetString("newDecorationList", string.Empty);

        m_newDecorations = new Dictionary<int, string>();
        if(value.Length == 0) {
            int itemType = 2;
            Singleton<NetworkManager>.I.Post("/ajax/userhaving/listused", new string[] { "itemType", itemType.ToString() }, null, res=> {
                if (res.ContainsKey("usedIds")) {
                    List<int> usedIds = Util.ParseListInt(res, "usedIds");
                    foreach(Decoration deco in Singleton<CasinoApp>.I.decorations){
                        // A decoration held and never placed is badged
                        if (deco.count == 0 || usedIds.Contains(deco.id)) continue;
                        AddNewDecorationList(deco.id, deco.id.ToString());
                    }
                }
            });
        }else{
            string[] values = value.Split(',');
            foreach (string valueTemp in values)
                AddNewDecorationList(int.Parse(valueTemp), valueTemp);
        }
    }

    public bool IsNewPlaneFerry(int key) {
        return m_newPlaneFerries.ContainsKey(key);
    }
    public int NewPlaneCount() {
        return m_newPlanes.Count;
    }
    public int NewFerryCount() {
        return m_newFerries.Count;
    }
    /// <summary>
    /// Removes the key from the plane or ferry sub-dictionary according to the catalog category,
    /// then from the union, then rewrites the stored union.
    /// </summary>
    public void RemoveNewPlaneFerry(int key) {
        if(!m_newPlaneFerries.ContainsKey(key)) return;

        PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(key);
        switch (planeFerry.category) {
        case PlaneFerry.Category.AirPlane:  m_newPlanes.Remove(key); break;
        case PlaneFerry.Category.Ferry:     m_newFerries.Remove(key); break;
        }
        m_newPlaneFerries.Remove(key);
        ConvertNewPlaneFerryList(m_newPlaneFerries);
    }
    /// <summary>
    /// Rejects an id when the user's entry exists with a level above 0, unless the id is 1. A
    /// missing user entry or a level-0 entry is allowed. A category other than AirPlane or Ferry is
    /// stored only in the union.
    /// </summary>
    public void AddNewPlaneFerryList(int key, string value) {
        if (m_newPlaneFerries.ContainsKey(key)) return;

		UserPlaneFerry userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(key);
		if (key != 1 && userPlaneFerry != null && userPlaneFerry.level > 0) return;

        PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(key);
        switch (planeFerry.category) {
        case PlaneFerry.Category.AirPlane:  m_newPlanes.Add(key, value); break;
        case PlaneFerry.Category.Ferry:     m_newFerries.Add(key, value); break;
        }
        m_newPlaneFerries.Add(key, value);
        ConvertNewPlaneFerryList(m_newPlaneFerries);
    }

    private void ConvertNewPlaneFerryList(Dictionary<int, string> newPlaneFerries) {
        string value = String.Empty;
        foreach (var newPlaneFerry in newPlaneFerries)
            value = (value.Length == 0) ? newPlaneFerry.Value : value + "," + newPlaneFerry.Value;

        if (value.Length == 0)
            PlayerPrefs.DeleteKey("newPlaneFerryList");
        else
            PlayerPrefs.SetString("newPlaneFerryList", value);
    }

    /// <summary>
    /// Clears the union and both sub-dictionaries before rebuilding. The server path (itemType 4)
    /// first badges eligible catalog entries that are not in usedIds. It then also badges every
    /// owned entry still at level 0; duplicates are ignored by AddNewPlaneFerryList.
    /// </summary>
    public void CreateNewPlaneFerryList() {
        string value = PlayerPrefs.GetString("newPlaneFerryList", String.Empty);

        m_newPlaneFerries = new Dictionary<int, string>();
        m_newPlanes = new Dictionary<int, string>();
        m_newFerries = new Dictionary<int, string>();
        if (value.Length == 0) {
            int itemType = 4;
            Singleton<NetworkManager>.I.Post("/ajax/userhaving/listused", new string[] { "itemType", itemType.ToString() }, null, res=> {
                if (res.ContainsKey("usedIds")) {
                    List<int> usedIds = Util.ParseListInt(res, "usedIds");
                    foreach (PlaneFerry planeFerry in Singleton<ServerDataManager>.I.planeFerries) {
                        if (planeFerry.requiredUserLevel <= 1 || planeFerry.cost == 0) continue;
                        if (Singleton<ServerDataManager>.I.user.level < planeFerry.requiredUserLevel) continue;
                        if (usedIds.Contains(planeFerry.id)) continue;
                        AddNewPlaneFerryList(planeFerry.id, planeFerry.id.ToString());
                    }
                    foreach (UserPlaneFerry userPlaneFerry in Singleton<ServerDataManager>.I.userPlaneFerries) {
                        if (userPlaneFerry.level == 0)
                            AddNewPlaneFerryList(userPlaneFerry.planeFerryId, userPlaneFerry.planeFerryId.ToString());
                    }
                }
            });
        }else{
            string[] values = value.Split(',');
            foreach (string valueTemp in values)
                AddNewPlaneFerryList(int.Parse(valueTemp), valueTemp);
        }
    }

    /// <summary>
    /// Decorations and token exchanges are not part of this total.
    /// </summary>
    public int NewALLCount() {
        return m_newBuildingsAll.Count + m_newBuses.Count + m_newPlaneFerries.Count;
    }

    public bool IsNewTokenExchange(int key) {
        return m_newTokenExchange.ContainsKey(key);
    }
    public int NewTokenExchangeCount() {
        return calcNewTokenExchangeCount(false);
    }
    public int NewVipTokenExchangeCount() {
        return calcNewTokenExchangeCount(true);
    }

    /// <summary>
    /// Counts only badged keys that still resolve to a CasinoReward, that are not limited, and
    /// whose isVip matches the argument. Stale or limited keys stay stored but are not counted.
    /// </summary>
    private int calcNewTokenExchangeCount(bool isVip) {
        int count = 0;
        CasinoReward reward = null;
        foreach (int key in m_newTokenExchange.Keys) {
            if (!Singleton<ServerDataManager>.I.ExistCasinoReward(key)) continue;
            reward = Singleton<ServerDataManager>.I.GetCasinoReward(key);
            if (reward.isLimited) continue;
            if (reward.isVip == isVip) count++;
        }

        return count;
    }

    public void RemoveNewTokenExchange(int key) {
        if(!m_newTokenExchange.ContainsKey(key)) return;

        m_newTokenExchange.Remove(key);
        ConvertNewTokenExchangeList(m_newTokenExchange);
    }
    public void AddNewTokenExchangeList(int key, string value) {
        if (m_newTokenExchange.ContainsKey(key)) return;

        m_newTokenExchange.Add(key, value);
        ConvertNewTokenExchangeList(m_newTokenExchange);
    }

    private void ConvertNewTokenExchangeList(Dictionary<int, string> newTokenExchanges) {
        string value = string.Empty;
        foreach (var newTokenExchange in newTokenExchanges)
            value = (value.Length == 0) ? newTokenExchange.Value : value + "," + newTokenExchange.Value;

        if (value.Length == 0)
            PlayerPrefs.DeleteKey("newTokenExchangeList");
        else
            PlayerPrefs.SetString("newTokenExchangeList", value);
    }

    /// <summary>
    /// Unlike the item lists, this has no server fallback: an empty pref leaves the set empty.
    /// </summary>
    public void CreateNewTokenExchangeList() {
        string value = PlayerPrefs.GetString("newTokenExchangeList", String.Empty);

        m_newTokenExchange = new Dictionary<int, string>();
        if (value.Length != 0) {
            string[] values = value.Split(',');
            foreach (string valueTemp in values)
                AddNewTokenExchangeList(int.Parse(valueTemp), valueTemp);
        }
    }

    public int ClearAchievementCount() {
        return m_clearAchievement.Count;
    }
    /// <summary>
    /// Clears every cleared-achievement badge at once. The prefs key is deleted because the joined
    /// string is empty.
    /// </summary>
    public void RemoveClearAchievementCount() {
        m_clearAchievement.Clear();
        ConvertClearAchievementList (m_clearAchievement);
    }
    public void AddClearAchievement(int key, string value) {
        if (m_clearAchievement.ContainsKey (key)) return;

        m_clearAchievement.Add (key, value);
        ConvertClearAchievementList(m_clearAchievement);
    }

    private void ConvertClearAchievementList(Dictionary<int, string> clearAchievements) {
        string value = string.Empty;
        foreach (var clearAchievement in clearAchievements)
            value = (value.Length == 0) ? clearAchievement.Value : value + "," + clearAchievement.Value;

        if (value.Length == 0)
            PlayerPrefs.DeleteKey ("clearAchievement");
        else
            PlayerPrefs.SetString ("clearAchievement", value);
    }

    /// <summary>
    /// Rebuilds from "clearAchievement" through AddClearAchievement, which rewrites the key after
    /// each id. No server lookup is made when the pref is empty.
    /// </summary>
    public void CreateClearAchievement() {
        string value = PlayerPrefs.GetString ("clearAchievement", String.Empty);

        m_clearAchievement = new Dictionary<int, string>();
        if (value.Length != 0) {
            string[] values = value.Split (',');
            foreach (string valueTemp in values)
                AddClearAchievement (int.Parse (valueTemp), valueTemp);
        }
    }

    public bool CheckClearAchievement(int key) {
        return m_clearAchievement.ContainsKey (key);
    }
		
    /// <summary>
    /// These flag groups share one three-state scheme. Check returns -1 when the key is absent, 0
    /// after Create and 1 after Set. Calling Create again resets the flag to 0.
    /// </summary>
    public void CreateAreaOpenItemGetFocusFlag() {
        PlayerPrefs.SetInt("areaOpenItemGetFocusFlag", 0);
    }
    public int CheckAreaOpenItemGetFocusFlag() {
        if(!PlayerPrefs.HasKey("areaOpenItemGetFocusFlag")) return -1;
        return PlayerPrefs.GetInt("areaOpenItemGetFocusFlag");
    }
    public void SetAreaOpenItemGetFocusFlag() {
        PlayerPrefs.SetInt("areaOpenItemGetFocusFlag", 1);
    }
    public void CreateFerryAutoCameraFlag() {
        PlayerPrefs.SetInt("ferryAutoCameraFlag", 0);
    }
    public int CheckFerryAutoCameraFlag() {
        if(!PlayerPrefs.HasKey("ferryAutoCameraFlag")) return -1;
        return PlayerPrefs.GetInt("ferryAutoCameraFlag");
    }
    public void SetFerryAutoCameraFlag() {
        PlayerPrefs.SetInt("ferryAutoCameraFlag", 1);
    }
    public void CreateCarAutoCameraFlag() {
        PlayerPrefs.SetInt("carAutoCameraFlag", 0);
    }
    public int CheckCarAutoCameraFlag() {
        if(!PlayerPrefs.HasKey("carAutoCameraFlag")) return -1;
        return PlayerPrefs.GetInt("carAutoCameraFlag");
    }
    public void SetCarAutoCameraFlag() {
        PlayerPrefs.SetInt("carAutoCameraFlag", 1);
    }
    public void CreateRivalCompleteFlag() {
        PlayerPrefs.SetInt("rivalCompleteFlag", 0);
    }
    public int CheckRivalCompleteFlag() {
        if(!PlayerPrefs.HasKey("rivalCompleteFlag")) return -1;
        return PlayerPrefs.GetInt("rivalCompleteFlag");
    }
    public void SetRivalCompleteFlag() {
        PlayerPrefs.SetInt("rivalCompleteFlag", 1);
    }
    public void CreateRivalReturnFlag() {
        PlayerPrefs.SetInt("rivalReturnFlag", 0);
    }
    public int CheckRivalReturnFlag() {
        if(!PlayerPrefs.HasKey("rivalReturnFlag")) return -1;
        return PlayerPrefs.GetInt("rivalReturnFlag");
    }
    public void SetRivalReturnFlag() {
        PlayerPrefs.SetInt("rivalReturnFlag", 1);
    }

    /// <summary>
    /// Each read discards the in-memory list and reparses "chatLogList", so changes made directly
    /// to the returned list are lost on the next read.
    /// </summary>
    public List<int> chatLogList {
        get {
            CreateChatLogList();
            return m_chatLogList;
        }
    }

    /// <summary>
    /// Moves an existing id to the end instead of duplicating it, then rewrites the whole list to
    /// prefs.
    /// </summary>
    public void AddChatLogList(int chatId) {
        int lastIndex = m_chatLogList.IndexOf(chatId);
        if (lastIndex > -1)
            m_chatLogList.RemoveAt(lastIndex);
        m_chatLogList.Add(chatId);
        ConvertChatLogList();
    }

    private void ConvertChatLogList() {
        string value = string.Empty;
        foreach (int chatId in m_chatLogList) {
            value = (value.Length == 0) ? chatId.ToString() : value + "," + chatId.ToString();
        }
        if (value.Length == 0)
            PlayerPrefs.DeleteKey("chatLogList");
        else
            PlayerPrefs.SetString("chatLogList", value);
    }

    /// <summary>
    /// Reparsing through AddChatLogList also collapses duplicates. Example: stored "3,5,3" yields
    /// [5,3], because the last 3 removes the first one. The pref is rewritten after each id.
    /// </summary>
    public void CreateChatLogList() {
        string value = PlayerPrefs.GetString("chatLogList", string.Empty);

        m_chatLogList = new List<int>();
        if (value.Length == 0) return;

        string[] values = value.Split(',');
        foreach (string valueTemp in values)
            AddChatLogList(int.Parse(valueTemp));
    }

	public List<OnlineGame.Type> casinoPlayHistories {
		get { return m_casinoPlayHistories; }
	}

	/// <summary>
	/// Returns None when there is no history; otherwise it returns the newest entry at index 0.
	/// </summary>
	public OnlineGame.Type latestOnlineGameType {
		get {
			if (m_casinoPlayHistories.Count == 0) return OnlineGame.Type.None;
			return m_casinoPlayHistories[0];
		}
	}

	/// <summary>
	/// Casts each stored integer back to OnlineGame.Type without checking that it is a defined enum
	/// value.
	/// </summary>
	public void CreateCasinoPlayHistory() {
		m_casinoPlayHistories.Clear();
        string value = PlayerPrefs.GetString("casinoPlayHistory", string.Empty);
		if (value.Length == 0) return;
        
        string[] values = value.Split(',');
        foreach (string valueTemp in values)
			m_casinoPlayHistories.Add((OnlineGame.Type)int.Parse(valueTemp));
    }

	/// <summary>
	/// Newest goes first. Once an eleventh entry is inserted, the oldest one at the end is dropped,
	/// and the list is then saved as comma-joined enum integers.
	/// </summary>
	public void InsertCasinoPlayHistory(OnlineGame.Type casinoMachineIN) {
		m_casinoPlayHistories.Insert(0, casinoMachineIN);
		if (m_casinoPlayHistories.Count > CASINO_PLAY_HISTORY_MAX) m_casinoPlayHistories.RemoveAt (m_casinoPlayHistories.Count - 1);
		string value = string.Empty;
		foreach (OnlineGame.Type type in m_casinoPlayHistories) {
			string typeString = ((int)type).ToString();
			value += (value == string.Empty) ? typeString : ("," + typeString);
		}
		PlayerPrefs.SetString ("casinoPlayHistory", value);
	}

    public float resortElapsedMoney {
        get { return m_resortElapsedMoney; }
    }

    public void CreateResortElapsedMoney() {
        m_resortElapsedMoney = PlayerPrefs.GetFloat("resortElapsedMoney", 0f);
    }
    /// <summary>
    /// Writes to prefs first, then caches the value for the resortElapsedMoney getter.
    /// </summary>
    public void SetResortElapsedMoney(float resortElapsedMoney) {
        PlayerPrefs.SetFloat("resortElapsedMoney", resortElapsedMoney);
        m_resortElapsedMoney = resortElapsedMoney;
    }

    /// <summary>
    /// Defaults when unset: BGM 0, BGM on/off 1, sound effect 1, notice vibration 1, start scene 0.
    /// The speed-up UI index below also defaults to 0.
    /// </summary>
    public int CheckLocalSettingBgm() {
        if(!PlayerPrefs.HasKey("localSettingBgm")) return 0;
        return PlayerPrefs.GetInt("localSettingBgm");
    }
    public void SetLocalSettingBgm(int value) {
        PlayerPrefs.SetInt("localSettingBgm", value);
    }
    public int CheckLocalSettingOnOffBgm() {
        if(!PlayerPrefs.HasKey("localSettingOnOffBgm")) return 1;
        return PlayerPrefs.GetInt("localSettingOnOffBgm");
    }
    public void SetLocalSettingOnOffBgm(int value) {
        PlayerPrefs.SetInt("localSettingOnOffBgm", value);
    }
    public int CheckLocalSettingSoundEffect() {
        if(!PlayerPrefs.HasKey("localSettingSoundEffect")) return 1;
        return PlayerPrefs.GetInt("localSettingSoundEffect");
    }
    public void SetLocalSettingSoundEffect(int value) {
        PlayerPrefs.SetInt("localSettingSoundEffect", value);
    }
    public int CheckLocalSettingNoticeVib() {
        if(!PlayerPrefs.HasKey("localSettingNoticeVib")) return 1;
        return PlayerPrefs.GetInt("localSettingNoticeVib");
    }
    public void SetLocalSettingNoticeVib(int value) {
        PlayerPrefs.SetInt("localSettingNoticeVib", value);
    }
    public int CheckLocalSettingStartScene() {
        if(!PlayerPrefs.HasKey("localSettingStartScene")) return 0;
        return PlayerPrefs.GetInt("localSettingStartScene");
    }
    public void SetLocalSettingStartScene(int value) {
        PlayerPrefs.SetInt("localSettingStartScene", value);
    }
    public int GetDefaultCollectSpeedupUIIndex() {
        if(!PlayerPrefs.HasKey("defaultCollectSpeedupUIIndex")) return 0;
        return PlayerPrefs.GetInt("defaultCollectSpeedupUIIndex");
    }
    public void SetDefaultCollectSpeedupUIIndex(int value) {
        PlayerPrefs.SetInt("defaultCollectSpeedupUIIndex", value);
    }
    public void CreateWatchedTitleFlag() {
        watchedTitleEnable = PlayerPrefs.GetInt("watchedTitleEnable", 0) == 1;
    }
    public bool IsWatchedTitleFlag() {
        return watchedTitleEnable;
    }
    /// <summary>
    /// Writes 1, then rereads the pref so the public field matches the stored value.
    /// </summary>
    public void SetWatchedTitleFlag() {
        PlayerPrefs.SetInt("watchedTitleEnable", 1);
        CreateWatchedTitleFlag();
    }

	public void CreateVolcanoEruptionTime() {
		m_volcanoEruptionTime = 0f;
	}

	/// <summary>
	/// Example: called with 30 when Time.time is 100, taps are refused until Time.time reaches 130.
	/// </summary>
	public void EruptionVolcano(float addTime) {
		m_volcanoEruptionTime = Time.time + addTime;
	}

	/// <summary>
	/// Also true when the time is negative, and true right after CreateVolcanoEruptionTime sets it
	/// to 0.
	/// </summary>
	public bool IsTapVolcano() {
		return (m_volcanoEruptionTime < 0f || Time.time >= m_volcanoEruptionTime);
	}

	public int GetPriorityPort() {
		return PlayerPrefs.GetInt("PriorityPort", 0);
	}

	public void SetPriorityPort(int port) {
		PlayerPrefs.SetInt("PriorityPort", port);
	}

	public List<OnlineGame.Type> watchedCasinoTutorialMovies {
		get { return m_watchedCasinoTutorialMovies; }
	}

	public void CreateWatchedCasinoTutorialMovie() {
		m_watchedCasinoTutorialMovies.Clear();
		string value = PlayerPrefs.GetString("watchedCasinoTutorialMovies", string.Empty);
		if (value.Length == 0) return;

		string[] values = value.Split(',');
		foreach (string valueTemp in values)
			m_watchedCasinoTutorialMovies.Add((OnlineGame.Type)int.Parse(valueTemp));
	}

	/// <summary>
	/// Ignores a type that is already recorded. Otherwise it appends the type and rewrites the
	/// whole list as enum integers.
	/// </summary>
	public void AddWatchedCasinoTutorialMovie(OnlineGame.Type onlineGameTypeIn) {
		if (IsWatchedCasinoTutorialMovie(onlineGameTypeIn)) return;

		m_watchedCasinoTutorialMovies.Add(onlineGameTypeIn);
		string value = string.Empty;
		foreach (OnlineGame.Type typeTemp in m_watchedCasinoTutorialMovies) {
			string typeString = ((int)typeTemp).ToString();
			value += (value == string.Empty) ? typeString : ("," + typeString);
		}
		PlayerPrefs.SetString("watchedCasinoTutorialMovies", value);
	}

	public bool IsWatchedCasinoTutorialMovie(OnlineGame.Type onlineGameType) {
		return m_watchedCasinoTutorialMovies.Contains(onlineGameType);
	}

    public void CreateWatchedAccountInfoFlag() {
        watchedAccountInfo = PlayerPrefs.GetInt("watchedAccountInfo", 0) == 1;
    }
    public bool IsWatchedAccountInfoFlag() {
        return watchedAccountInfo;
    }
    public void SetWatchedAccountInfoFlag() {
        PlayerPrefs.SetInt("watchedAccountInfo", 1);
        CreateWatchedAccountInfoFlag();
    }
    public int CheckLocalLastNewsId() {
        if(!PlayerPrefs.HasKey("lastNewsId")) return 0;
        return PlayerPrefs.GetInt("lastNewsId");
    }
    public void SetLocalLastNewsId(int value) {
        PlayerPrefs.SetInt("lastNewsId", value);
    }
	public bool IsUnreadMessageUser(int key) {
		return m_unreadMessageUsers.ContainsKey(key);
	}
    public int UnreadMessageUserCount() {
        return m_unreadMessageUsers.Count;
    }
	/// <summary>
	/// Removal affects only the in-memory set; no prefs key is involved.
	/// </summary>
	public void RemoveUnreadMessageUser(int key) {
		if(!m_unreadMessageUsers.ContainsKey(key)) return;
		
		m_unreadMessageUsers.Remove(key);
	}
	public void AddUnreadMessageUser(int key, string value) {
		if (m_unreadMessageUsers.ContainsKey(key)) return;
		
		m_unreadMessageUsers.Add(key, value);
	}

    public void ClearUnreadMessageUser() {
        m_unreadMessageUsers.Clear();
    }

    public void CreateAgeCheckFlag() {
        answeredAgeChack = PlayerPrefs.GetInt("isAnsweredAgeChack", 0) == 1;
    }

    public bool IsAnswerdAgeCheck() {
        return answeredAgeChack;
    }

    /// <summary>
    /// The OK and NG setters store 1 or 0 and then refresh the cached bool. The community-check
    /// pair below works the same way.
    /// </summary>
    public void SetAnswerdAgeCheckOKFlag() {
        PlayerPrefs.SetInt("isAnsweredAgeChack", 1);
        CreateAgeCheckFlag();
    }

    public void SetAnswerdAgeCheckNGFlag() {
        PlayerPrefs.SetInt("isAnsweredAgeChack", 0);
        CreateAgeCheckFlag();
    }

    public void CreatePassedCommunityCheckFlag() {
        passedCommunityCheck = PlayerPrefs.GetInt("isPassedCommunityCheck", 0) == 1;
    }

    public bool IsPassedCommunityCheck() {
        return passedCommunityCheck;
    }

    public void SetPassedCommunityCheckOKFlag() {
        PlayerPrefs.SetInt("isPassedCommunityCheck", 1);
        CreatePassedCommunityCheckFlag();
    }

    public void SetPassedCommunityCheckNGFlag() {
        PlayerPrefs.SetInt("isPassedCommunityCheck", 0);
        CreatePassedCommunityCheckFlag();
    }
		
	/// <summary>
	/// Bets are kept as strings because PlayerPrefs has no 64-bit integer type. A missing key falls
	/// back to "0".
	/// </summary>
	public long GetRouletteBet() {
        string value = PlayerPrefs.GetString("rouletteBet", "0");
        return Util.ConvertLong(value);
	}
	public void SetRouletteBet(long value) {
		PlayerPrefs.SetString ("rouletteBet", value.ToString ());
	}
	public long GetBaccaratBet() {
        string value = PlayerPrefs.GetString("baccaratBet", "0");
        return Util.ConvertLong(value);
	}
	public void SetBaccaratBet(long value) {
		PlayerPrefs.SetString ("baccaratBet", value.ToString ());
	}
	public long GetBlackjackBet() {
        string value = PlayerPrefs.GetString("blackjackBet", "0");
        return Util.ConvertLong(value);
	}
	public void SetBlackjackBet(long value) {
		PlayerPrefs.SetString ("blackjackBet", value.ToString ());
	}
	public long GetSicBoBet() {
        string value = PlayerPrefs.GetString("sicboBet", "0");
        return Util.ConvertLong(value);
	}
	public void SetSicBoBet(long value) {
		PlayerPrefs.SetString ("sicboBet", value.ToString ());
	}

	public List<int> partitionPassingThroughRoutes {
		get { return m_partitionPassingThroughRoutes; }
	}
	
	private void CreatePartitionPassingThroughRoutes() {
	}

	public List<int> showedAvatars {
		get { return m_showedAvatars; }
	}
	
	/// <summary>
	/// Replaces the whole list with the stored ids, so an empty pref leaves the list empty.
	/// </summary>
	private void CreateShowedAvatars() {
		m_showedAvatars.Clear();
		string value = PlayerPrefs.GetString("showedAvatars", string.Empty);
		if (value.Length == 0) return;
		
		string[] values = value.Split(',');
		foreach (string valueTemp in values)
			m_showedAvatars.Add(int.Parse(valueTemp));
	}

	public bool ContainsShowedAvatar(int avatarId) {
		return m_showedAvatars.Contains(avatarId);
	}

	/// <summary>
	/// Skips ids that are already present, appends the new one, and rewrites the full list.
	/// </summary>
	public void AddShowedAvatar(int avatarIdIn) {
		if (ContainsShowedAvatar(avatarIdIn)) return;
		
		m_showedAvatars.Add(avatarIdIn);
		string value = string.Empty;
		foreach (int avatarTemp in m_showedAvatars) {
			string showedAvatarString = avatarTemp.ToString();
			value += (value == string.Empty) ? showedAvatarString : ("," + showedAvatarString);
		}
		PlayerPrefs.SetString("showedAvatars", value);
	}

	public List<int> showedCasinoSkills {
		get { return m_showedCasinoSkills; }
	}
	
	private void CreateShowedCasinoSkills() {
		m_showedCasinoSkills.Clear();
		string value = PlayerPrefs.GetString("showedCasinoSkills", string.Empty);
		if (value.Length == 0) return;
		
		string[] values = value.Split(',');
		foreach (string valueTemp in values)
			m_showedCasinoSkills.Add(int.Parse(valueTemp));
	}
	
	public bool ContainsShowedCasinoSkill(int casinoSkillId) {
		return m_showedCasinoSkills.Contains(casinoSkillId);
	}
	
	/// <summary>
	/// Same add-once-and-rewrite pattern as AddShowedAvatar, under "showedCasinoSkills".
	/// </summary>
	public void AddShowedCasinoSkill(int casinoSkillIdIn) {
		if (ContainsShowedCasinoSkill(casinoSkillIdIn)) return;
		
		m_showedCasinoSkills.Add(casinoSkillIdIn);
		string value = string.Empty;
		foreach (int casinoSkillTemp in m_showedCasinoSkills) {
			string showedAvatarString = casinoSkillTemp.ToString();
			value += (value == string.Empty) ? showedAvatarString : ("," + showedAvatarString);
		}
		PlayerPrefs.SetString("showedCasinoSkills", value);
	}

    /// <summary>
    /// Resets touches to 0 and the level to 1.
    /// </summary>
    public void CreateUminekoParam() {
        PlayerPrefs.SetInt("UminekoTouchCount", 0);
        PlayerPrefs.SetInt("UminekoLevel", 1);
    }
    /// <summary>
    /// Every fifth touch raises the level by one and resets the count. Example: at count 4 and
    /// level 1, the fifth touch stores level 2 and count 0. A missing level reads as 0 and is
    /// raised to 1 before the increment.
    /// </summary>
    public void AddUminekoTouchCount() {
        int cnt = PlayerPrefs.GetInt("UminekoTouchCount");
        cnt++;
        PlayerPrefs.SetInt("UminekoTouchCount", cnt);
        if (cnt >= 5) {
            int lv = PlayerPrefs.GetInt("UminekoLevel");
            lv = Mathf.Max(lv, 1);
            lv++;
            PlayerPrefs.SetInt("UminekoLevel", lv);
            PlayerPrefs.SetInt("UminekoTouchCount", 0);
        }
    }
    public int GetUminekoLevel() {
        return PlayerPrefs.GetInt("UminekoLevel");
    }
	
	public List<int> categoryOfficeExperiences {
		get { return m_categoryOfficeExperiences; }
	}
	
	/// <summary>
	/// On first run it stores five zeros and reads them back, so the list always gets entries from
	/// prefs.
	/// </summary>
	private void CreateCategoryOfficeExperiences() {
		m_categoryOfficeExperiences.Clear();
		string value = PlayerPrefs.GetString("categoryOfficeExperiences", string.Empty);
        if (value.Length == 0) {
            PlayerPrefs.SetString("categoryOfficeExperiences", "0,0,0,0,0");
            value = PlayerPrefs.GetString("categoryOfficeExperiences", string.Empty);
        }
		
		string[] values = value.Split(',');
		foreach (string valueTemp in values)
			m_categoryOfficeExperiences.Add(int.Parse(valueTemp));
	}
	
	/// <summary>
	/// Reloads the list only if it is empty. A category whose numeric value is 3 reads index 2. A
	/// value outside 1 through the list's count throws ArgumentOutOfRangeException.
	/// </summary>
	public int GetCategoryOfficeExperience(Building.Category buildingCategory) {
		if (m_categoryOfficeExperiences.Count == 0) CreateCategoryOfficeExperiences();
		return m_categoryOfficeExperiences[(int)buildingCategory-BUILDING_CATEGORY_TOP];
	}
	
	/// <summary>
	/// Assumes the list has already been loaded, since it has no empty check. It updates one slot
	/// and then rewrites all slots in order.
	/// </summary>
	public void SetCategoryOfficeExperience(Building.Category buildingCategory, int expIn) {
		m_categoryOfficeExperiences[(int)buildingCategory-BUILDING_CATEGORY_TOP] = expIn;
		string value = string.Empty;
		foreach (int expTemp in m_categoryOfficeExperiences) {
			string expString = expTemp.ToString();
			value += (value == string.Empty) ? expString : ("," + expString);
		}
		PlayerPrefs.SetString("categoryOfficeExperiences", value);
    }

    /// <summary>
    /// Stored as "gameId-type-roomLevel" with the enums written as integers, for example "42-3-1".
    /// </summary>
    public void SetOnlineGameState(int gameId, OnlineGame.Type gameType, OnlineGame.RoomLevel roomLevel) {
        PlayerPrefs.SetString("OnlineGameState", string.Format("{0}-{1}-{2}", gameId, (int)gameType, (int)roomLevel));
    }

    public void ClearOnlineGameState() {
        PlayerPrefs.DeleteKey("OnlineGameState");
    }

    /// <summary>
    /// Reads the string written by SetOnlineGameState. The returned gameId is 0 when the key is
    /// absent or its first field does not parse.
    /// </summary>
    public int GetOnlineGameState(out OnlineGame.Type gameType, out OnlineGame.RoomLevel roomLevel) {
        int gameId = 0;

        string value = PlayerPrefs.GetString("OnlineGameState", string.Empty);
        string[] values = value.Split('-');
        if (1 <= values.Length)
            int.TryParse(values[0], out gameId);

        gameType = OnlineGame.Type.None;
        if (2 <= value.Length)
            gameType = (OnlineGame.Type)int.Parse(values[1]);

        roomLevel = OnlineGame.RoomLevel.None;
        if (3 <= value.Length)
            roomLevel = (OnlineGame.RoomLevel)int.Parse(values[2]);

        return gameId;
    }

    /// <summary>
    /// Create stores 0 and ClearVipTalkFirstClear stores 1. The check is true only after the latter
    /// has been called.
    /// </summary>
    public void CreateVipTalkFirstClear() {
        PlayerPrefs.SetInt("VipTalkFirst", 0);
    }
    public void ClearVipTalkFirstClear() {
        PlayerPrefs.SetInt("VipTalkFirst", 1);
    }
    public bool IsVipTalkFirstClear() {
        return PlayerPrefs.GetInt("VipTalkFirst", 0) != 0;
    }

    public bool IsTexasHoldEmUIPro() {
        return PlayerPrefs.GetInt("TexasHoldEmUIPro", 0) != 0;
    }
    public void SetTexasHoldEmUIPro(bool b) {
        PlayerPrefs.SetInt("TexasHoldEmUIPro", b ? 1 : 0);
    }

    public void SetWinRankingLastSelectGameId(int gameId) {
        PlayerPrefs.SetInt("WinRankingLastSelectGameId", gameId);
    }

    public int GetWinRankingLastSelectGameId()  {
        return PlayerPrefs.GetInt("WinRankingLastSelectGameId", 0);
    }

    public void SetRestoreSortState(int searchIndex, int sortIndex) {
        PlayerPrefs.SetInt("RestoreSearchIndex", searchIndex);
        PlayerPrefs.SetInt("RestoreSortIndex", sortIndex);
    }

    public void GetRestoreSortState(out int refSearchIndex, out int refSortIndex) {
        refSearchIndex = PlayerPrefs.GetInt("RestoreSearchIndex", 0);
        refSortIndex = PlayerPrefs.GetInt("RestoreSortIndex", 0);
    }

	/// <summary>
	/// Records the time of the last schedule fetch in whole seconds since the Unix epoch.
	/// UpdateScheduleList reads it back as its base time.
	/// </summary>
	public void SaveEventScheduleExpiredAt(int expiredAt) {
		PlayerPrefs.SetInt(EventScheduleExpiredAtKey, expiredAt);
	}

	public int LoadEventScheduleExpiredAt() {
		return PlayerPrefs.GetInt(EventScheduleExpiredAtKey, 0);
	}

	public void ClearEventScheduleExpiredAt() {
		PlayerPrefs.DeleteKey(EventScheduleExpiredAtKey);
	}

	public List<string> reservedEventSchedules {
		get { return m_reservedEventSchedules; }
	}

	/// <summary>
	/// Loads "id-scheduleType" strings verbatim and does not validate them.
	/// </summary>
	private void CreateReservedEventSchedules() {
		m_reservedEventSchedules.Clear();
		string value = PlayerPrefs.GetString("reservedEventSchedules", string.Empty);
		if (value.Length == 0)return;

		string[] values = value.Split(',');
		foreach (string valueTemp in values) {
			m_reservedEventSchedules.Add(valueTemp);
		}
	}

	// EventScheduleIDのイベントが予約済みならtrue、そうでないならfalseを返す。
	public bool CheckReservedEventSchedule(int id, int scheduleType) {
		// Because loading happens only when the list is empty, an empty reservation set rereads
		// prefs on each call. Example: id 12 with type 2 matches the entry "12-2".
		if (m_reservedEventSchedules.Count == 0) CreateReservedEventSchedules();

		foreach (string scheduleInfo in m_reservedEventSchedules) {
			string[] tmp = scheduleInfo.Split('-');
			// An entry without a '-' would make tmp[1] throw IndexOutOfRangeException.
			if (Util.ConvertInt(tmp[0]) == id && Util.ConvertInt(tmp[1]) == scheduleType) {
				return true;
			}
		}
		return false;
	}

	// m_reservedEventSchedulesをスケジュールリストに変換して保存
	private void ConvertReservedEventSchedule() {
		string value = string.Empty;
		foreach (string scheduleInfo in m_reservedEventSchedules) {
			value = (value.Length == 0) ? scheduleInfo : value + "," + scheduleInfo;
		}
		PlayerPrefs.DeleteKey("reservedEventSchedules");
		PlayerPrefs.SetString("reservedEventSchedules", value);
	}

	public void RemoveReservedEventSchedule(int id, int scheduleType)
	{
		if (m_reservedEventSchedules.Count == 0) CreateReservedEventSchedules();
		// Returns without touching prefs when the "id-type" string is not present.
		if (!m_reservedEventSchedules.Contains(string.Format("{0}-{1}", id, scheduleType))) return;
		
		m_reservedEventSchedules.Remove(string.Format("{0}-{1}", id, scheduleType));
		ConvertReservedEventSchedule();
	}

	// 引数で指定したイベントを予約済みリストに登録（永続化）する。
	public void AddReservedEventSchedule(int id, int scheduleType) {
		if (m_reservedEventSchedules.Count == 0) CreateReservedEventSchedules();
		// Duplicate reservations are ignored; the list is persisted only on a real add.
		if (m_reservedEventSchedules.Contains(string.Format("{0}-{1}", id, scheduleType))) return;

		m_reservedEventSchedules.Add(string.Format("{0}-{1}", id, scheduleType));
		ConvertReservedEventSchedule();
	}

	/// <summary>
	/// サーバから取得したスケジュールリストを使って
	/// ・予約済みリストにあるスケジュールが取得したリストにないものだったら削除する
	/// ・スケジュール情報が古すぎたら予約済みリストを削除する。
	/// </summary>
    public void UpdateScheduleList(List<EventScheduleDataModel> scheduleList) {
		// Base time is the previous fetch moment, or 0 if none has been recorded.
		int baseTime = LoadEventScheduleExpiredAt();
		TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		int maxLimitedTime = 0;
		foreach (EventScheduleDataModel data in scheduleList) {
			if (maxLimitedTime < data.limit) maxLimitedTime = data.limit;
		}

		// サーバから取得したスケジュールリストで取得時から最も長いスケジュール終了時刻よりも
		// 現在の時刻が後であれば全て終わっていると判定して予約済みリストをクリア
		if (baseTime + maxLimitedTime <= (int)t.TotalSeconds) {
			PlayerPrefs.DeleteKey("reservedEventSchedules");
		}

		ClearEventScheduleExpiredAt();
		// The current time becomes the base for the next call, whether or not reservations were
		// dropped.
		SaveEventScheduleExpiredAt((int)t.TotalSeconds);

		string value = PlayerPrefs.GetString("reservedEventSchedules", string.Empty);

		// With nothing stored, the method returns before touching m_reservedEventSchedules.
		if (value.Length == 0) return;
        
        // Keeps only stored entries that still match an id/type pair in the server list. The
        // result follows the server list's order, and a pair that appears twice there is kept
        // twice.
        List<string> newList = new List<string>();
		string[] values = value.Split(',');
		foreach (EventScheduleDataModel scheduleInfo in scheduleList) {
			foreach (string data in values) {
				if (data == string.Format("{0}-{1}", scheduleInfo.id, scheduleInfo.scheduleType)) {
					newList.Add(data);
				}
			}
		}
		m_reservedEventSchedules.Clear();
		foreach (string data in newList) {
			m_reservedEventSchedules.Add(data);
		}
		ConvertReservedEventSchedule();
	}

	/// <summary>
	/// In memory only; it resets to false when a new instance is created.
	/// </summary>
	public bool fromGameToGameFlag { get { return m_fromGameToGameFlag; } }

	// ゲーム間の移動フラグを立てる
	public void SetFromGameToGameFlag() {
		m_fromGameToGameFlag = true;
	}
	// ゲーム間の移動フラグを初期化
	public void ResetFromGameToGameFlag() {
		m_fromGameToGameFlag = false;
	}

    public void SaveDaifugoRuleSelectPage(int page) {
        PlayerPrefs.SetInt(DaifugoRuleSelectPageKey, page);
    }

    /// <summary>
    /// Defaults to page 1 when no page has been saved.
    /// </summary>
    public int LoadDaifugoRuleSelectPage() {
        return PlayerPrefs.GetInt(DaifugoRuleSelectPageKey, 1);
    }
}
