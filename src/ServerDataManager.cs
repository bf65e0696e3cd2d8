/*
 * Holds the client's cached copy of server game data (user profile, buildings, buses, plane and
 * ferry units, quests, rewards, avatars, presents, tutorials and assorted settings) and keeps it
 * in step with the server. Responses pass through ParseAll or a single ParseX method, and most of
 * these merge entries into a paired list and id map via ParseModelList and drop ids named under a
 * "del..." key via ParseDeleteModel. Existing objects are updated in place rather than replaced.
 * Building collections, rewinds and small money or experience gains are applied locally first and
 * queued; GenerateSyncData packs the queue into post fields, which go out when a timer expires in
 * Update, when the queue is full, or when experience reaches the next level. Update also fires the
 * timed user refresh and advances serverNow from the last server timestamp, while Expire methods
 * queue refreshes that run on the next Refresh call.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

public class ServerDataManager : Singleton<ServerDataManager>
{
    /// <summary>
    /// Callers receive the stored m_userPresents list itself, not a copy, so it also reflects any
    /// later parse.
    /// </summary>
    public delegate void GetUserPresentCallback(List<UserPresent> list);
    /// <summary>
    /// Signature of the per-key parsers passed to RefreshModel; any ParseX method that takes a
    /// response dictionary fits, whatever it returns.
    /// </summary>
    delegate T ParseDictionary<T>(Dictionary<string, object> dic);
    /// <summary>
    /// Seconds added to the Unix time after each poll in MessageCountRefresh before
    /// CheckMessageCountTime turns true again.
    /// </summary>
    const int MESSAGE_COUNT_REFRESH_INTERVAL = 300;//１時間=3600
    /// <summary>
    /// Once the pending building-update queue holds this many entries, Collect and Rewind send it
    /// at once instead of waiting for the timer.
    /// </summary>
    const int MaxUserBuildingUpdateCount = 20;
    /// <summary>
    /// Seconds of Unity Time.time between the first unsent local change and the automatic flush in
    /// Update.
    /// </summary>
    const int SyncInterval = 20;

    private List<GameInformationView.WinRankingData> m_winRankingList = null; // 勝ちパート
    /// <summary>
    /// Only the value 1 counts as ended; winRankingTermed reads it.
    /// </summary>
    private int m_winRankingTermed; // 終了フラグ
    /// <summary>
    /// Compared with serverNow, so it is a Unix time in seconds.
    /// </summary>
    private int m_winRankingLimitTime; // 終了時間
    private WinRankingState m_winRankingState = null; // WinRankingState情報

    /// <summary>
    /// 勝ちパート残り時間.
    /// </summary>
    public int winRankingLimitRemainTime{
        // Remaining seconds of the winning window, measured against serverNow. For example, a
        // limit of 1060 with serverNow at 1000 gives 60, and any time at or past the limit gives 0
        // rather than a negative number.
        get{
            if(serverNow < m_winRankingLimitTime){
                return m_winRankingLimitTime - serverNow;
            }
            return 0;
        }
    }

    /// <summary>
    /// 勝ちパート中か.
    /// </summary>
    /// <returns><c>true</c>, if winning part was ised, <c>false</c> otherwise.</returns>
    public bool isWinRanking{
        get{
            return 0 < winRankingLimitRemainTime;
        }
    }
    
    /// <summary>
    /// 勝ちパート終了を通知したか.
    /// </summary>
    /// <returns><c>true</c>, if winning part was termed, <c>false</c> otherwise.</returns>
    public bool winRankingTermed {
        // True only once the window has closed and the flag is exactly 1; an open window or any
        // other flag value gives false.
        get { return !isWinRanking && m_winRankingTermed == 1; } 
    }

    public bool IsWinRanking(int gameId){
        // Returns false without searching while no window is open or before the list is set, so
        // the lookup below runs only during an active window.
        if (!isWinRanking || m_winRankingList == null) { return false; } // コンピューティングCount抑制
        // Find returns the first entry with this game id; a game absent from the list counts as
        // not ranking.
        GameInformationView.WinRankingData view = m_winRankingList.Find(x => x.gameId == gameId);
        if(view != null){return view.isWinRanking;}
        return false;
    }
    
    /// <summary>
    /// True as soon as any online game has a start effect whose termEnd is earlier than serverNow;
    /// games without a start effect are ignored.
    /// </summary>
    private bool IsEndEffectTerm() {
        foreach(OnlineGame win in onlineGameList) {
            if(win.gameStartEffect != null && win.gameStartEffect.termEnd < serverNow) { return true; }
        }
        return false;
    }

    /// <summary>
    /// WinRankingState情報取得.
    /// </summary>
    public WinRankingState winRankingState
    {
        get { return m_winRankingState; }
    }

    /// <summary>
    /// The numeric values are what the server receives as timingId, so renumbering a member changes
    /// the request.
    /// </summary>
    public enum WinRankingStateTiming
    {
        Resort = 1001,
        Lobby = 2001,
        GameStart = 3001,
        Game = 3002,
        GameEnd = 3003,
    }
    
    /// <summary>
    /// WinRankingStateを取得.
    /// </summary>
    public void RequestWinRankingGetState(WinRankingStateTiming timing, int gameId = 0, Action<WinRankingState> callback = null, Action errorCallback = null, NetworkManager.RequestOptions requestOptions = NetworkManager.RequestOptions.NONE) {
        // NetworkManager.Get takes parameters as one flat array of alternating names and values,
        // e.g. {"timingId","3002","gameId","7"}.
        List<string> parameter = new List<string>();
        parameter.AddRange(new string[] { "timingId", ((int)timing).ToString() });
        // Only the three in-game timings carry gameId; Resort and Lobby send timingId alone, so
        // the gameId argument is ignored for them.
        switch (timing)
        {
            case WinRankingStateTiming.GameStart:
            case WinRankingStateTiming.Game:
            case WinRankingStateTiming.GameEnd:
                parameter.AddRange(new string[] { "gameId", gameId.ToString() });
                break;
        }
        Singleton<NetworkManager>.I.Get("/ajax/winranking/getstate", parameter.ToArray(), null, response =>
        {
            // Parsed by reference, so m_winRankingState may be replaced by a new instance; the
            // callback gets whatever the property holds afterwards.
            WinRankingState.ParseWinRankingState(response, ref m_winRankingState);
            if (callback != null) { callback(winRankingState); }
        }, (message, obj) =>
        {
            // Error details are dropped; errorCallback only learns that the request failed.
            if (errorCallback != null) { errorCallback(); }
        }, requestOptions);
    }

    protected override void Awake(){
        base.Awake();
        // Sets the chip extension info's refresh time to 0 and installs the default exchange rate,
        // so readers get a value before a polling response supplies exRate.
        m_casinoChipExtensionInfo.SetRefreshingAt(0);
        m_casinoChipExchangeRate = CasinoChipExchangeRate.getDefault();
        // Creates one office per building category up front, so GetUserCategoryOffice can answer
        // before any server data arrives.
        ClearUserCategoryOffice();
    }

    /// <summary>
    /// Refresh actions queued by the Expire methods; a HashSet compares delegates by target and
    /// method, so each action is queued once until Refresh runs it.
    /// </summary>
    HashSet<Action> m_refreshActions = new HashSet<Action>();
    /// <summary>
    /// URLs of RefreshModel requests still in flight; isRefreshing is true while any remain.
    /// </summary>
    HashSet<string> m_refreshingUrls = new HashSet<string>();

    /// <summary>
    /// Runs every queued refresh action and then empties the queue. Each action only starts a
    /// request, so results arrive later and isRefreshing stays true until they do.
    /// </summary>
    public void Refresh(){
        foreach(var action in m_refreshActions){
            action();
        }
        m_refreshActions.Clear();
    }

    public bool isRefreshing{
        get{
            return m_refreshingUrls.Count>0;
        }
    }

    /// <summary>
    /// Applies a full response by calling each section parser in turn. ParseServerNow runs first so
    /// serverNow is current for the rest; parsers that check for their key leave a section
    /// unchanged when the response lacks it.
    /// </summary>
    public void ParseAll(Dictionary<string, object> dic){
        ParseServerNow(dic);
        ParseUser(dic);
        ParseBuildings(dic);
        ParseBuildingPoses(dic);
        ParseUserBuildings(dic);
        ParseShopDecorations(dic);
        ParseUserBuses(dic);
        ParsePlaneFerries(dic);
        ParseUserPlaneFerries(dic);
        ParseCasinoQuest(dic);
        ParseCasinoReward(dic);
        ParseCasinoRewardLimitedGroup(dic);
        ParseAchievement(dic);
        ParseUserCasinoQuest(dic);
        ParseUserCasinoQuestChara(dic);
        ParseAvatars(dic);
        ParseUserAvatar(dic);
        ParseCasinoSkills(dic);
        ParseUserCasinoSkill(dic);
        ParseUserPresent(dic);
        ParseTutorials(dic);
        ParseUserTutorials(dic);
        ParsePeopleNums(dic);
        ParseCharaItems(dic);
        ParseResortCharaItems(dic);
        ParseUserCategoryOffice(dic);
        ParseUserSetting(dic);
        ParseUserBuildingStorage(dic);
        ParseJumpFlags(dic);
        ParseUserPlaneFerryStorage(dic);
    }

    /// <summary>
    /// Empties the stored server data, drops unsent building updates and the pending money and
    /// experience deltas, and disarms the sync timer, so nothing from the previous state is posted
    /// later.
    /// </summary>
    public void ClearAll(){
        ClearUser();
        ClearBuildings();
        m_middleBuildingPosMap.Clear();
        m_largeBuildingPosMap.Clear();
        ClearUserBuildings();
        m_shopDecorations.Clear();
        m_shopDecorationMap.Clear();
        ClearUserBuses();
        m_planeFerries.Clear();
        m_planeFerryMap.Clear();
        m_userPlaneFerries.Clear();
        m_userPlaneFerryMap.Clear();
        m_userPlaneFerriesReward.Clear();
        m_userPlaneFerryRewardMap.Clear();
        m_casinoQuests.Clear();
        m_casinoQuestMap.Clear();
        m_casinoRewards.Clear();
        m_casinoRewardMap.Clear();
        m_casinoRewardLimitedGroup.Clear();
        m_casinoRewardLimitedGroupMap.Clear();
        m_userCasinoQuests.Clear();
        m_userCasinoQuestMap.Clear();
        m_userCasinoQuestCharas.Clear();
        m_userCasinoQuestCharaMap.Clear();
        m_avatars.Clear();
        m_avatarMap.Clear();
        m_userAvatars.Clear();
        m_userAvatarMap.Clear();
        m_casinoSkills.Clear();
        m_casinoSkillMap.Clear();
        ClearUserCasinoSkill();
        m_userPresents.Clear();
        m_userPresentMap.Clear();
        m_clearedTutorials.Clear();
        m_peopleNums.Clear();
        m_peopleNumMap.Clear();
        m_resortCharaItems.Clear();
        m_resortCharaItemMap.Clear();
        m_charaItems.Clear();
        m_charaItemMap.Clear();
        // ClearUserCategoryOffice recreates the default offices instead of leaving the list empty.
        ClearUserCategoryOffice();
        m_userBuildingStorages.Clear();
        m_userBuildingStorageMap.Clear();
        m_userPlaneFerryStorages.Clear();
        m_userPlaneFerryStorageMap.Clear();

        // Queued refreshes and in-flight URL markers are dropped as well; a request already sent
        // still runs its parser when it returns.
        m_refreshActions.Clear();
        m_refreshingUrls.Clear();
        m_userBuildingUpdates.Clear();
        m_userBuildingUpdateIds.Clear();
        ResetSyncTimer();
        m_addUserMoney = 0;
        m_addUserExperience = 0;
        m_addLittleMoney = 0;
        m_addLittleExp = 0;
    }



    /// <summary>
    /// The user record is serialized for the inspector. ClearUser replaces the instance, so
    /// references taken via user before a clear keep the old object.
    /// </summary>
    [SerializeField] User m_user = new User();

    public User user{
        get{ return m_user; }
    }

    private UserSetting m_userSetting = new UserSetting();
    public UserSetting userSetting
    {
        get { return m_userSetting; }
    }

    /// <summary>
    /// Runs only when "setting" is present; otherwise the settings stay as they were.
    /// </summary>
    public void ParseUserSetting(Dictionary<string, object> dic)
    {
        object objectValue = null;
        if (!dic.TryGetValue("setting", out objectValue)) { return; }
        m_userSetting.Parse(objectValue as Dictionary<string, object>);
    }
    /// <summary>
    /// Unix time at which Update calls UserRefresh; int.MaxValue means no refresh is scheduled.
    /// </summary>
    int m_userRefreshingAt = int.MaxValue;
    /// <summary>
    /// Money and experience added locally since the last sync. They are sent as syncAddMoney and
    /// syncAddExp together with building updates, and re-added after each ParseUser.
    /// </summary>
    [SerializeField] long m_addUserMoney;
    [SerializeField] int m_addUserExperience;
    /// <summary>
    /// Small gains from AddLittleMoney and AddLittleExp, sent as syncAddLittleMoney and
    /// syncAddLittleExp whenever they are positive.
    /// </summary>
    [SerializeField] int m_addLittleMoney;
    [SerializeField] int m_addLittleExp;

    /// <summary>
    /// Credits the user at once and records the delta, so the next sync reports it and ParseUser
    /// can put it back on top of the server figure.
    /// </summary>
    void AddUserMoney(long addMoney){
        m_addUserMoney += addMoney;
        m_user.AddMoney(addMoney);
    }

    void AddUserExperience(int addExperience){
        m_addUserExperience += addExperience;
        m_user.AddExperience(addExperience);
        // Reaching requiredExperience triggers an immediate sync instead of waiting for the timer.
        if(m_user.experience >= m_user.requiredExperience){
            SyncUserBuildings();
        }
    }

    /// <summary>
    /// Unlike AddUserMoney, this arms the sync timer by itself, so small gains are sent within
    /// SyncInterval even when no building update is queued.
    /// </summary>
    public void AddLittleMoney(int addLittleMoney){
        m_addLittleMoney += addLittleMoney;
        m_user.AddMoney(addLittleMoney);
        StartSyncTimer();
    }

    public void AddLittleExp(int addLittleExp){
        m_addLittleExp += addLittleExp;
        m_user.AddExperience(addLittleExp);
        // At the level threshold the sync runs at once; otherwise the timer is armed so the gain
        // is posted within SyncInterval seconds.
        if(m_user.experience >= m_user.requiredExperience){
            SyncUserBuildings();
        }else{
            StartSyncTimer();
        }
    }

    /// <summary>
    /// Returns null and changes nothing when "my" is absent.
    /// </summary>
    public User ParseUser(Dictionary<string, object> dic){
        object objectValue = null;
        if(!dic.TryGetValue("my", out objectValue)){return null;}
        m_user.Parse(objectValue as Dictionary<string, object>);
        // The server figures exclude deltas not yet synced, so these are re-applied; e.g. server
        // money 5000 with 300 pending shows 5300.
        m_user.AddMoney(m_addUserMoney);
        m_user.AddExperience(m_addUserExperience);

        // user.refreshingAt is treated as seconds from now and turned into an absolute Unix time.
        // It is clamped to int.MaxValue so the cast cannot wrap, and Update calls UserRefresh once
        // that time passes.
        long refreshingAt = Util.UnixTimestamp + user.refreshingAt;
        if(refreshingAt > int.MaxValue){ refreshingAt = int.MaxValue; }
        m_userRefreshingAt = (int)refreshingAt;

        return m_user;
    }

    /// <summary>
    /// Queued through ExpireUser; goes through RefreshModel, so isRefreshing covers this request.
    /// </summary>
    void RefreshUser(){
        RefreshModel("/ajax/user/my", ParseUser);
    }

    void RefreshUser(NetworkManager.RequestOptions requestOptions){
        RefreshModel("/ajax/user/my", ParseUser, requestOptions);
    }

    /// <summary>
    /// Queues RefreshUser for the next Refresh call; a second call before then does nothing.
    /// </summary>
    public void ExpireUser(){
        if(m_refreshActions.Contains(RefreshUser)){
            return;
        }
        m_refreshActions.Add(RefreshUser);
    }

    /// <summary>
    /// The whole response goes through ParseAll, so it can update any section. There is no failure
    /// callback, and Update has already set m_userRefreshingAt to int.MaxValue, so another timed
    /// refresh needs a new ParseUser with refreshingAt.
    /// </summary>
    void UserRefresh(){
        Singleton<NetworkManager>.I.Get("/ajax/user/refresh", null, null, r => {
            Singleton<ServerDataManager>.I.ParseAll(r);
        }, null, NetworkManager.RequestOptions.REQUEST_PASS | NetworkManager.RequestOptions.NO_ERROR_POPUP | NetworkManager.RequestOptions.NO_BREAK_NETWORK);
    }

    /// <summary>
    /// Also cancels the pending timed refresh.
    /// </summary>
    public void ClearUser(){
        m_user = new User();
        m_userRefreshingAt = int.MaxValue;
    }

    /// <summary>
    /// Starts at 0, so the first CheckMessageCountTime returns true.
    /// </summary>
    private int m_messageCountRefreshAt;

    /// <summary>
    /// Uses strictly greater, so a poll is due only after the scheduled second has passed.
    /// </summary>
    public bool CheckMessageCountTime(){
        var time = (int)Util.UnixTimestamp;
        return time > m_messageCountRefreshAt;
    }

    public void MessageCountRefresh(){
        
        // Setting int.MaxValue makes CheckMessageCountTime false while the poll is in flight.
        // Success or failure schedules the next poll MESSAGE_COUNT_REFRESH_INTERVAL (300) seconds later,
        // also when a screen switch has disabled the other requests' callbacks meanwhile.
        m_messageCountRefreshAt = int.MaxValue;
        Action scheduleNext = () => {
            long time = Util.UnixTimestamp + MESSAGE_COUNT_REFRESH_INTERVAL;
            // Clamped like m_userRefreshingAt so the int cast cannot wrap.
            if(time > int.MaxValue){ time = int.MaxValue; }
            m_messageCountRefreshAt = (int)time;
        };
        Singleton<NetworkManager>.I.Get("/ajax/userpolling/list", null, null, r => {
            ParseUnreadMessages(r);
            ParseDropInfos(r);
            ParseChipExchangeRate(r);
            scheduleNext();
        }, (errorMessage, obj) => scheduleNext(), NetworkManager.RequestOptions.NO_ERROR_POPUP | NetworkManager.RequestOptions.BACKGROUND | NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);

    }

    /// <summary>
    /// Expects a "users" key; the indexer throws when it is missing. The unread set is rebuilt from
    /// scratch: it is cleared first, then each id is added with its decimal string as the second
    /// argument.
    /// </summary>
    void ParseUnreadMessages(Dictionary<string, object> res){
        var users = res["users"] as List<object>;
        if(users == null){ return; }

        Singleton<LocalDataManager>.I.ClearUnreadMessageUser();

        foreach(var it in users){
            if(it == null){
                // 不正な値
                continue;
            }
            // Convert.ToInt32 also accepts boxed long or numeric string values, e.g. 12345L
            // becomes 12345.
            var id = Convert.ToInt32(it);
            Singleton<LocalDataManager>.I.AddUnreadMessageUser(id, id.ToString());
        }
    }

    [SerializeField] List<DropInfo> m_dropInfos = new List<DropInfo>();

    /// <summary>
    /// Replaces all drop infos only when "dropInfos" holds a list; a missing or non-list value
    /// keeps the previous ones.
    /// </summary>
    public void ParseDropInfos(Dictionary<string, object> res){
        if(!res.ContainsKey("dropInfos")){ return; }

        var infos = res["dropInfos"] as List<object>;
        if(infos == null){ return; }

        m_dropInfos.Clear();

        foreach(var it in infos) {
            var dict = it as Dictionary<string, object>;
            m_dropInfos.Add(DropInfo.ParseDictionary(dict));
        }
    }

    /// <summary>
    /// A missing or null exRate keeps the current rate, which is the default from Awake until a
    /// poll supplies one.
    /// </summary>
    public void ParseChipExchangeRate(Dictionary<string, object> res){
        if(!res.ContainsKey("exRate")) { return; }
        var exRateData = res["exRate"];
        if(exRateData == null) { return; }
        m_casinoChipExchangeRate = CasinoChipExchangeRate.ParseDictionary(exRateData as Dictionary<string, object>);
    }

    public List<DropInfo> dropInfos{
        get{ return m_dropInfos; }
    }

    /// <summary>
    /// Linear search returning the first match, or null when there is none.
    /// </summary>
    public DropInfo GetDropInfo(int dropInfoId){
        foreach(var it in m_dropInfos){
            if(it.id == dropInfoId){ return it; }
        }
        return null;
    }

    [SerializeField] CasinoChipExchangeRate m_casinoChipExchangeRate;

    public CasinoChipExchangeRate casinoChipExchangeRate{
        get{ return m_casinoChipExchangeRate; }
    }

    [SerializeField] CasinoChipExtensionInfo m_casinoChipExtensionInfo = new CasinoChipExtensionInfo();

    public CasinoChipExtensionInfo casinoChipExtensionInfo
    {
        get { return m_casinoChipExtensionInfo; }
    }

    /// <summary>
    /// Master building data, indexed by building id in m_buildingMap.
    /// </summary>
    [SerializeField] List<Building> m_buildings = new List<Building>();
    Dictionary<int, Building> m_buildingMap = new Dictionary<int, Building>();

    public List<Building> buildings{
        get{ return m_buildings; }
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for unknown ids, so callers need an id taken from
    /// parsed data.
    /// </summary>
    public Building GetBuilding(int buildingId){
        return m_buildingMap[buildingId];
    }

    public List<Building> ParseBuildings(Dictionary<string, object> dic){
        return ParseModelList<Building, int>(dic, "buildings", m_buildings, m_buildingMap);
    }

    public void ClearBuildings(){
        m_buildings.Clear();
        m_buildingMap.Clear();
    }
    
    /// <summary>
    /// Filled by ParseBuildingPoses: each key is a position and each value the list of positions it
    /// occupies.
    /// </summary>
    Dictionary<int, List<int>> m_middleBuildingPosMap = new Dictionary<int, List<int>>();
    Dictionary<int, List<int>> m_largeBuildingPosMap = new Dictionary<int, List<int>>();

    public Dictionary<int, List<int>> middleBuildingPosMap{
        get{ return m_middleBuildingPosMap; }
    }

    public Dictionary<int, List<int>> largeBuildingPosMap{
        get{ return m_largeBuildingPosMap; }
    }

    /// <summary>
    /// Entries occupying two or more positions go to the large map and the rest to the middle map;
    /// e.g. p 12 with op [12,13] is large, while op [12] is middle. A position that appears again
    /// overwrites its earlier entry.
    /// </summary>
    public void ParseBuildingPoses(Dictionary<string, object> dic){
        var list = Util.ParseListDictionary(dic, "buildingPoses");
        if(list == null){ return; }

        foreach(var it in list){
            var pos = Util.ParseInt(it, "p");
            var occupies = Util.ParseListInt(it, "op");
            if(2 <= occupies.Count){
                m_largeBuildingPosMap[pos] = occupies;
            }else{
                m_middleBuildingPosMap[pos] = occupies;
            }
        }
    }

    /// <summary>
    /// Parses a single building under paramName, "userBuilding" by default, and hands it to the
    /// building manager; returns null when the key is missing or does not hold a dictionary.
    /// </summary>
    public UserBuilding ParseUserBuilding(Dictionary<string, object> dic, string paramName = "userBuilding"){
        if(!dic.ContainsKey(paramName)) {return null;}
        var dict = dic[paramName] as Dictionary<string, object>;
        if(dict == null) {return null;}
        return m_userBuildingManager.AddUserElement(dict);
    }

    /// <summary>
    /// Returns an empty list when the key is absent; otherwise it holds whatever the manager
    /// returns for each entry, in response order.
    /// </summary>
    public List<UserBuilding> ParseUserBuildings(Dictionary<string, object> dic){
        var list = new List<UserBuilding>();
        var lstDics = Util.ParseListDictionary(dic, "userBuildings");
        if(lstDics == null){ return list; }
        foreach(var dict in lstDics){
            list.Add(m_userBuildingManager.AddUserElement(dict));
        }
        return list;
    }

    public bool hasUserBuilding(int buildingId){
        // Scans every user building and stops at the first with this building id.
        foreach(var ub in (userBuildings as List<UserBuilding>)){
            if(ub.buildingId == buildingId) {return true;}
        }
        return false;
    }

    [SerializeField] UserBuildingManager m_userBuildingManager = new UserBuildingManager();

    public UserBuildingManager userBuildingManager{
        get { return m_userBuildingManager; }
    }

    public List<UserBuilding> userBuildings{
        get { return m_userBuildingManager.userElements; }
    }

    /// <summary>
    /// 建設作業者数取得.
    /// </summary>
    public int GetUsingBuilderCount()
    {
        int count = 0;
        foreach (var building in this.userBuildings)
        {
            if (building.state == UserBuilding.State.Building || building.state == UserBuilding.State.Upgrading || building.state == UserBuilding.State.ReBuilding)
            {
                if (!building.IsCompleted())
                {
                    count++;
                }
            }
        }

        return count;
    }

    public UserBuilding GetUserBuilding(int userBuildingId){
        return m_userBuildingManager.GetElement(userBuildingId);
    }

    /// <summary>
    /// Passes both position maps to the manager, which performs the lookup.
    /// </summary>
    public UserBuilding GetUserBuildingByPos(int pos)
    {
        return m_userBuildingManager.GetUserBuildingByPos(middleBuildingPosMap, largeBuildingPosMap, pos);
    }

    public bool ExistsUserBuildingPos(int pos)
    {
        return m_userBuildingManager.ExistsUserBuildingPos(middleBuildingPosMap, largeBuildingPosMap, pos);
    }

    public UserBuilding RemoveUserBuilding(int userBuildingId){
        return m_userBuildingManager.RemoveUserElement(userBuildingId);
    }

    public void ClearUserBuildings(){
        m_userBuildingManager.Clear();
    }
    
    /// <summary>
    /// One queued local change. As the callers below pass them, val holds the new collectedAt for
    /// Collect and the rewound seconds for Rewind.
    /// </summary>
    [Serializable]
    class UserBuildingUpdate{
        /// <summary>
        /// Cast to int in the sync string: None 0, Collect 1, Rewind 2.
        /// </summary>
        public enum Action{
            None,
            Collect,
            Rewind,
        }
        
        public Action action;
        public int userBuildingId;
        public int val;
        
        public UserBuildingUpdate(Action action, int userBuildingId, int val){
            this.action = action;
            this.userBuildingId = userBuildingId;
            this.val = val;
        }
    }

    /// <summary>
    /// Unsent changes in the order they happened; GenerateSyncData swaps the list out when sending.
    /// </summary>
    [SerializeField] List<UserBuildingUpdate> m_userBuildingUpdates = new List<UserBuildingUpdate>();
    /// <summary>
    /// Ids of the buildings in the queue; cleared together with it.
    /// </summary>
    HashSet<int> m_userBuildingUpdateIds = new HashSet<int>();
    /// <summary>
    /// The batch currently being posted; set to null when the sync request succeeds or fails.
    /// </summary>
    List<UserBuildingUpdate> m_syncingUserBuildingUpdates;
    /// <summary>
    /// Time.time deadline for the automatic flush; float.MaxValue means the timer is disarmed.
    /// </summary>
    [SerializeField] float m_syncingUserBuildingTime = float.MaxValue;

    /// <summary>
    /// Arms only when disarmed, so the deadline counts from the first unsent change, not the
    /// latest; e.g. changes at 100s and 115s both flush after 120s.
    /// </summary>
    void StartSyncTimer(){
        if(m_syncingUserBuildingTime < float.MaxValue) { return; }
        m_syncingUserBuildingTime = Time.time + SyncInterval;
    }

    void ResetSyncTimer(){
        m_syncingUserBuildingTime = float.MaxValue;
    }

    /// <summary>
    /// Every update arms the timer before it is queued.
    /// </summary>
    void AddUserBuildingUpdate(UserBuildingUpdate.Action action, int userBuildingId, int val){

        StartSyncTimer();

        m_userBuildingUpdates.Add(new UserBuildingUpdate(action, userBuildingId, val));
        m_userBuildingUpdateIds.Add(userBuildingId);
    }
    
    /// <summary>
    /// Applies the collection locally, queues it with the new collectedAt, then credits money and
    /// experience. AddUserExperience may already sync at a level threshold, which empties the queue
    /// so the count check below returns.
    /// </summary>
    public void CollectUserBuilding(int userBuildingId, int collectedAt, int addMoney, int addExp){
        m_userBuildingManager.GetElement(userBuildingId).SetCollectedAt(collectedAt);
        AddUserBuildingUpdate(UserBuildingUpdate.Action.Collect, userBuildingId, collectedAt);

        AddUserMoney(addMoney);
        AddUserExperience(addExp);

        // The queue is sent as soon as it holds MaxUserBuildingUpdateCount (20) entries.
        if(m_userBuildingUpdates.Count < MaxUserBuildingUpdateCount){
            return;
        }
        SyncUserBuildings();
    }

    public void RewindUserBuilding(int userBuildingId, int rewindSecond){
        var userBuilding = GetUserBuilding(userBuildingId);
        // Moves collectedAt back by the given seconds; e.g. 1000 minus 60 gives 940, and 60 is
        // what gets queued.
        userBuilding.SetCollectedAt(userBuilding.collectedAt - rewindSecond);
        AddUserBuildingUpdate(UserBuildingUpdate.Action.Rewind, userBuildingId, rewindSecond);
        if(m_userBuildingUpdates.Count < MaxUserBuildingUpdateCount){
            return;
        }

        SyncUserBuildings();
    }
    
    /// <summary>
    /// Builds alternating name/value post fields and hands off pending data. Building updates
    /// become "action:ids:val" groups separated by "|", and consecutive updates with the same
    /// action and val share one group of comma-joined ids. E.g. Collect 5 at 1000, Collect 7 at
    /// 1000, Rewind 5 by 60 gives "1:5,7:1000|2:5:60".
    /// </summary>
    List<string> GenerateSyncData(){

        var postData = new List<string>();

        // Disarms the timer on every call, even with nothing pending; the next change arms it
        // again.
        ResetSyncTimer();

        var syncData = new StringBuilder();
        var list = new StringBuilder();
        for(int i = 0; i < m_userBuildingUpdates.Count; i++){
            var cur = m_userBuildingUpdates[i];
            // list gathers the ids of the current group; commas go only between ids.
            if(0 < list.Length){
                list.Append(",");
            }
            list.Append(cur.userBuildingId);

            var isNotLast = i < m_userBuildingUpdates.Count-1;
            if(isNotLast){
                var next = m_userBuildingUpdates[i+1];
                // Only the directly following update can extend a group; equal updates separated
                // by a different one produce separate groups.
                if(cur.action == next.action && cur.val == next.val){
                    continue;
                }
            }

            if(0 < syncData.Length){
                syncData.Append("|");
            }

            syncData.Append((int)cur.action);
            syncData.Append(":");
            syncData.Append(list.ToString());
            syncData.Append(":");
            syncData.Append(cur.val);
            // Empties the id buffer for the next group.
            list.Remove(0, list.Length);

        }
        // Building-related money and experience go out only with building updates; with an empty
        // queue they stay accumulated for a later sync.
        if(0 < syncData.Length){
            postData.Add("syncUpdates");
            postData.Add(syncData.ToString());
            // The queue is moved, not copied, into the in-flight slot and replaced, so changes
            // made while the request runs go into the next sync.
            m_syncingUserBuildingUpdates = m_userBuildingUpdates;
            m_userBuildingUpdates = new List<UserBuildingUpdate>();
            m_userBuildingUpdateIds.Clear();
            postData.Add("syncAddMoney");
            postData.Add(m_addUserMoney.ToString());
            m_addUserMoney = 0;
            postData.Add("syncAddExp");
            postData.Add(m_addUserExperience.ToString());
            m_addUserExperience = 0;
        }
        // Small gains are sent whenever positive, with or without building updates.
        if(0 < m_addLittleMoney){
            postData.Add("syncAddLittleMoney");
            postData.Add(m_addLittleMoney.ToString());
            m_addLittleMoney = 0;
        }
        if(0 < m_addLittleExp){
            postData.Add("syncAddLittleExp");
            postData.Add(m_addLittleExp.ToString());
            m_addLittleExp = 0;
        }

        return postData;
    }
    
    /// <summary>
    /// Sends nothing when GenerateSyncData returned no fields. On success the response updates the
    /// user and buildings and is then passed to the current controller's OnSync, if a controller
    /// exists.
    /// </summary>
    public void SyncUserBuildings(){
        var postData = GenerateSyncData();
        if(postData.Count <= 0) { return; }

        Singleton<NetworkManager>.I.Post("/ajax/building/sync", postData.ToArray(), null, res => {
            ParseUser(res);
            ParseUserBuildings(res);
            m_syncingUserBuildingUpdates = null;

            if(Singleton<CasinoApp>.I.currentController != null) {
                Singleton<CasinoApp>.I.currentController.OnSync(res);
            }
        }, (errorMessage, obj) =>{
            m_syncingUserBuildingUpdates = null;
        }, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE);
    }

    /// <summary>
    /// Adds the caller's post data after the pending sync fields, so one request carries both; it
    /// is posted even when there is nothing to sync. On success the user and buildings are parsed
    /// before successCallback, which is called directly and so must not be null; failedCallback is
    /// optional.
    /// </summary>
    public void SyncAndPost(string url, string[] postData, HTTPProgressCallback progressCallback, HttpAuthSuccessCallback successCallback, NetworkManager.FailedCallback failedCallback = null, NetworkManager.RequestOptions requestOptions = NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, float showConnectionTime = 1.0f){
        var results = GenerateSyncData();
        foreach(var it in postData){
            results.Add(it);
        }
        Singleton<NetworkManager>.I.Post(url, results.ToArray(), progressCallback, res => {
            m_syncingUserBuildingUpdates = null;
            ParseUser(res);
            ParseUserBuildings(res);
            successCallback(res);
        }, (errorMessage, obj) =>{
            m_syncingUserBuildingUpdates = null;
            if(failedCallback != null) {
                failedCallback(errorMessage, obj);
            }
        }, requestOptions, showConnectionTime);
    }

    void Update(){
        // Flushes once the deadline passes; the disarmed value float.MaxValue is never exceeded.
        if(Time.time > m_syncingUserBuildingTime){
            SyncUserBuildings();
        }

        var time = (int)Util.UnixTimestamp;
        // The timed user refresh fires once and is disarmed; only the next ParseUser schedules it
        // again.
        if(time > m_userRefreshingAt){
            m_userRefreshingAt = int.MaxValue;
            UserRefresh();
        }

        // Keeps serverNow advancing every frame.
        UpdateElapsedTime();
    }

    [SerializeField] List<ShopDecoration> m_shopDecorations = new List<ShopDecoration>();
    Dictionary<int, ShopDecoration> m_shopDecorationMap = new Dictionary<int, ShopDecoration>();

    public List<ShopDecoration> shopDecorations{
        get { return m_shopDecorations; }
    }

    /// <summary>
    /// Throws for unknown ids; check with ExistShopDecoration first.
    /// </summary>
    public ShopDecoration GetShopDecoration(int shopDecorationId){
        return m_shopDecorationMap[shopDecorationId];
    }

    public bool ExistShopDecoration(int decorationId){
        return m_shopDecorationMap.ContainsKey(decorationId);
    }

    public List<ShopDecoration> ParseShopDecorations(Dictionary<string, object> dic){
        return ParseModelList<ShopDecoration, int>(dic, "shopDecos", m_shopDecorations, m_shopDecorationMap);
    }

    [SerializeField] List<UserBus> m_userBuses = new List<UserBus>();
    Dictionary<int, UserBus> m_userBusMap = new Dictionary<int, UserBus>();

    public List<UserBus> userBuses{
        get{ return m_userBuses; }
    }

    public UserBus GetUserBus(int userBusId){
        return m_userBusMap[userBusId];
    }

    /// <summary>
    /// Lazy index from bus id to user bus, built on first lookup; null means it must be rebuilt.
    /// </summary>
    Dictionary<int, UserBus> m_busIdAndUserBusMap = null;

    public UserBus GetUserBusByBusId(int busId)
    {
        InitBusIdAndUserBusMap();
        // Throws for an unknown bus id; check with ExistUserBusByBusId first.
        return m_busIdAndUserBusMap[busId];
    }

    public bool ExistUserBusByBusId(int busId)
    {
        InitBusIdAndUserBusMap();
        return m_busIdAndUserBusMap.ContainsKey(busId);
    }

    private void InitBusIdAndUserBusMap()
    {
        // The index is reused until DeleteUserBuses resets it, which ParseUserBuses does before
        // each merge.
        if (m_busIdAndUserBusMap != null) { return; }
        m_busIdAndUserBusMap = new Dictionary<int, UserBus>();
        foreach (var userBus in m_userBuses)
        {
            // If two user buses share a busId, the later one in the list wins.
            m_busIdAndUserBusMap[userBus.busId] = userBus;
        }
    }

    /// <summary>
    /// Deletions are applied before the merge, so an id that is both deleted and listed ends up
    /// present.
    /// </summary>
    public List<UserBus> ParseUserBuses(Dictionary<string, object> dic){
        DeleteUserBuses(dic);
        return ParseModelList<UserBus, int>(dic, "userBuses", m_userBuses, m_userBusMap);
    }
    
    public void DeleteUserBuses(Dictionary<string, object> dic){
        m_busIdAndUserBusMap = null;
        ParseDeleteModel<int, UserBus>(dic, "delUserBusIds", m_userBuses, m_userBusMap);
    }

    public void ClearUserBuses(){
        m_userBuses.Clear();
        m_userBusMap.Clear();
    }

    /// <summary>
    /// 使用可能なバスを取得.
    /// </summary>
    public List<UserBus> GetAvailableUserBuses(){
        // Returns a new list of the available buses in stored order.
        List<UserBus> list = new List<UserBus>();
        foreach(var bus in Singleton<ServerDataManager>.I.userBuses) {
            if(bus.available) {
                list.Add(bus);
            }
        }

        return list;
    }

    /// <summary>
    /// 稼働中のバス数を取得.
    /// </summary>
    /// <returns>The moving user bus count.</returns>
    public int GetMovingUserBusCount(){
        int count = 0;
        foreach(var bus in Singleton<ServerDataManager>.I.userBuses) {
            // A bus counts as moving when it is available and has at least one route.
            if(bus.available && 1 <= bus.routes.Length) {
                count++;
            }
        }
        return count;
    }
        

    [SerializeField] List<PlaneFerry> m_planeFerries = new List<PlaneFerry>();
    Dictionary<int, PlaneFerry> m_planeFerryMap = new Dictionary<int, PlaneFerry>();

    public List<PlaneFerry> planeFerries{
        get{ return m_planeFerries; }
    }

    /// <summary>
    /// Unlike most getters here, returns null for an unknown id instead of throwing.
    /// </summary>
    public PlaneFerry GetPlaneFerry(int id){
        if(!m_planeFerryMap.ContainsKey(id)){ return null; }
        return m_planeFerryMap[id];
    }

    public List<PlaneFerry> ParsePlaneFerries(Dictionary<string, object> dic){
        return ParseModelList<PlaneFerry, int>(dic, "planeFerries", m_planeFerries, m_planeFerryMap);
    }

    [SerializeField] List<UserPlaneFerry> m_userPlaneFerries = new List<UserPlaneFerry>();
    Dictionary<int, UserPlaneFerry> m_userPlaneFerryMap = new Dictionary<int, UserPlaneFerry>();

    /// <summary>
    /// A separate store for level-0 units sold as casino rewards; ParseUserPlaneFerries moves them
    /// here.
    /// </summary>
    [SerializeField] List<UserPlaneFerry> m_userPlaneFerriesReward = new List<UserPlaneFerry>();
    Dictionary<int, UserPlaneFerry> m_userPlaneFerryRewardMap = new Dictionary<int, UserPlaneFerry>();

    public List<UserPlaneFerry> userPlaneFerries{
        get{ return m_userPlaneFerries; }
    }

    public List<UserPlaneFerry> userPlaneFerriesReward{
        get{ return m_userPlaneFerriesReward; }
    }

    /// <summary>
    /// Counts units of the category whose level is above 0; level-0 records are not counted.
    /// </summary>
    public int GetSetupPlaneFerryCount(PlaneFerry.Category category){
        int count = 0;
        foreach(var userPlaneFerry in userPlaneFerries){
            var planeFerry = userPlaneFerry.planeFerry; 
            if(planeFerry.category == category && 0 < userPlaneFerry.level){
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Checks against the limits from ParseMaxPlaneFerryCounts; e.g. with a maximum of 3, two set
    /// up gives true and three gives false. Both limits start at 0, so air planes and ferries are
    /// refused until the counts are parsed, and other categories are always allowed.
    /// </summary>
    public bool CanSetupPlaneFerry(PlaneFerry.Category category){
        int setupCount = GetSetupPlaneFerryCount(category);

        if(category == PlaneFerry.Category.AirPlane && maxAirPlaneCount <= setupCount){
            return false;
        }
        if(category == PlaneFerry.Category.Ferry && maxFerryCount <= setupCount){
            return false;
        }

        return true;
    }

    public bool ExistUserPlaneFerry(int id){
        return m_userPlaneFerryMap.ContainsKey(id);
    }

    public UserPlaneFerry GetUserPlaneFerry(int id){
        return m_userPlaneFerryMap[id];
    }
    public UserPlaneFerry GetUserPlaneFerryReward(int id){
        return m_userPlaneFerryRewardMap[id];
    }
    
    public bool ExistUserPlaneFerryById(int planeFerryId) {
        return GetUserPlaneFerryById(planeFerryId) != null;
    }

    public bool ExistUserPlaneFerryRewardById(int planeFerryId)
    {
        return GetUserPlaneFerryRewardById(planeFerryId) != null;
    }

    /// <summary>
    /// Scans the whole list without stopping, so with duplicate planeFerryId values the last match
    /// is returned; null when none matches.
    /// </summary>
    public UserPlaneFerry GetUserPlaneFerryById(int planeFerryId) {
        UserPlaneFerry userPlaneFerry = null;
        foreach(var item in m_userPlaneFerries) {
            if(item.planeFerryId == planeFerryId) {
                userPlaneFerry = item;
            }
        }
        return userPlaneFerry;
    }

    public UserPlaneFerry GetUserPlaneFerryRewardById(int planeFerryId)
    {
        UserPlaneFerry userPlaneFerry = null;
        foreach (var item in m_userPlaneFerriesReward)
        {
            if (item.planeFerryId == planeFerryId)
            {
                userPlaneFerry = item;
            }
        }
        return userPlaneFerry;
    }


    /// <summary>
    /// Merges the units, then moves each parsed entry at level 0 whose plane ferry has sale type
    /// CasinoReward into the reward store, copying into an existing reward record with the same id.
    /// Each moved entry is removed from the main list, its map and the returned list, so callers
    /// get only main-store entries.
    /// </summary>
    public List<UserPlaneFerry> ParseUserPlaneFerries(Dictionary<string, object> dic){
        DeleteUserPlaneFerries(dic);
        var list = ParseModelList<UserPlaneFerry, int>(dic, "userPlaneFerries", m_userPlaneFerries, m_userPlaneFerryMap);
        var removes = new List<UserPlaneFerry>();
        foreach(var userPlaneFerry in list){
            if(userPlaneFerry.level != 0){ continue; }
            if(userPlaneFerry.planeFerry.saleType != SaleType.CasinoReward){ continue; } 
            var i = userPlaneFerry.id;
            if(m_userPlaneFerryRewardMap.ContainsKey(i)){
                m_userPlaneFerryRewardMap[i].Copy(userPlaneFerry);
            }else{
                m_userPlaneFerriesReward.Add(userPlaneFerry);
                m_userPlaneFerryRewardMap.Add(userPlaneFerry.id, userPlaneFerry);
            }
            removes.Add(userPlaneFerry);
        }
        foreach(var item in removes){
            m_userPlaneFerries.Remove(item);
            m_userPlaneFerryMap.Remove(item.id);
            list.Remove(item);
        }
        return list;
    }

    /// <summary>
    /// The same deletion key is applied to both stores, since an id may sit in either one.
    /// </summary>
    public void DeleteUserPlaneFerries(Dictionary<string, object> dic){
        ParseDeleteModel<int, UserPlaneFerry>(dic, "delUserPlaneFerryIds", m_userPlaneFerries, m_userPlaneFerryMap);
        ParseDeleteModel<int, UserPlaneFerry>(dic, "delUserPlaneFerryIds", m_userPlaneFerriesReward, m_userPlaneFerryRewardMap);
    }

    [SerializeField] List<UserPlaneFerryStorage> m_userPlaneFerryStorages = new List<UserPlaneFerryStorage>();
    Dictionary<int, UserPlaneFerryStorage> m_userPlaneFerryStorageMap = new Dictionary<int, UserPlaneFerryStorage>();

    public List<UserPlaneFerryStorage> userPlaneFerryStorages{
        get{ return m_userPlaneFerryStorages; }
    }

    public Dictionary<int, UserPlaneFerryStorage> userPlaneFerryStorageMap{
        get{ return m_userPlaneFerryStorageMap; }
    }

    public bool ExistUserPlaneFerryStorage(int userPlaneFerryId){
        return m_userPlaneFerryStorageMap.ContainsKey(userPlaneFerryId);
    }

    /// <summary>
    /// Matches on planeFerryId, not on the userPlaneFerryId that keys the map.
    /// </summary>
    public bool ExistUserPlaneFerryStorageByPlaneFerryId(int planeFerryId){
        foreach(UserPlaneFerryStorage storage in userPlaneFerryStorages){
            if(storage.planeFerryId == planeFerryId){return true;}
        }
        return false;
    }

    public UserPlaneFerryStorage GetUserPlaneFerryStorage(int userPlaneFerryId){
        return m_userPlaneFerryStorageMap[userPlaneFerryId];
    }

    public UserPlaneFerryStorage GetUserPlaneFerryStorageByPlaneFerryId(int planeFerryId){
        foreach(UserPlaneFerryStorage storage in userPlaneFerryStorages){
            if(storage.planeFerryId == planeFerryId){return storage;}
        }
        return null;
    }

    public List<UserPlaneFerryStorage> ParseUserPlaneFerryStorage(Dictionary<string, object> dic){
        DeleteUserPlaneFerryStorage(dic);
        return ParseModelList<UserPlaneFerryStorage, int>(dic, "userPlaneFerryStorages", m_userPlaneFerryStorages, m_userPlaneFerryStorageMap);
    }

    public void DeleteUserPlaneFerryStorage(Dictionary<string, object> dic){
        ParseDeleteModel<int, UserPlaneFerryStorage>(dic, "delUserPlaneFerryStorageIds", m_userPlaneFerryStorages, m_userPlaneFerryStorageMap);
    }

    [SerializeField] List<CasinoReward> m_casinoRewards = new List<CasinoReward>();
    Dictionary<int, CasinoReward> m_casinoRewardMap = new Dictionary<int, CasinoReward>();

    public List<CasinoReward> casinoRewards{
        get{ return m_casinoRewards; }
    }

    public bool ExistCasinoReward(int id){
        return m_casinoRewardMap.ContainsKey(id);
    }

    public CasinoReward GetCasinoReward(int id){
        return m_casinoRewardMap[id];
    }

    public CasinoReward GetCasinoReward(Reward.Type type, int itemId){
        return m_casinoRewards.Find(x => x.type == type && x.itemId == itemId);
    }

    /// <summary>
    /// Picks among open rewards for the game, skipping exhausted ones (remainingPlayCount 0),
    /// limited ones when eventVal is 0, and expired ones. Among the rest the smallest
    /// remainingPlayCount wins and ties keep the earlier entry; e.g. remaining 5 and 2 gives the
    /// one with 2.
    /// </summary>
    public CasinoReward GetNextOpenCasinoReward(OnlineGame.Type gameType, int eventVal = 0){
        CasinoReward target = null;
        foreach(CasinoReward obj in m_casinoRewards){
            if(!obj.isNextOpen){ continue; }
            if(obj.remainingPlayCount == 0) { continue; }
            if(eventVal == 0 && obj.isLimited) { continue; }
            // リスト取得時に期間内のもののみ取得しているので判定不要のため念のために
            if(obj.IsOverEndTime()) { continue; }
            if(obj.game == (int)gameType){
                if(target == null){
                    target = obj;
                }else if(target.remainingPlayCount > obj.remainingPlayCount) {
                    target = obj;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Removes expired rewards locally by wrapping their ids in the same shape as a server delete
    /// list and reusing ParseDeleteModel.
    /// </summary>
    public void ExpireCasinoRewards() {
        var delCasinoIdList = new List<object>();
        foreach(CasinoReward obj in m_casinoRewards) {
            if(obj.IsOverEndTime()) {
                delCasinoIdList.Add(obj.id);
            }
        }

        if (delCasinoIdList.Count == 0) { return; }
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("delCasinoRewardIds", delCasinoIdList);
        ParseDeleteModel<int, CasinoReward>(paramDic, "delCasinoRewardIds", m_casinoRewards, m_casinoRewardMap);
    }

    /// <summary>
    /// Deletions are applied before the merge.
    /// </summary>
    public List<CasinoReward> ParseCasinoReward(Dictionary<string, object> dic) {
        ParseDeleteModel<int, CasinoReward>(dic, "delCasinoRewardIds", m_casinoRewards, m_casinoRewardMap);
        return ParseModelList<CasinoReward, int>(dic, "casinoRewards", m_casinoRewards, m_casinoRewardMap);
    }

    [SerializeField] List<CasinoRewardLimitedGroup> m_casinoRewardLimitedGroup = new List<CasinoRewardLimitedGroup>();
    Dictionary<int, CasinoRewardLimitedGroup> m_casinoRewardLimitedGroupMap = new Dictionary<int, CasinoRewardLimitedGroup>();

    public List<CasinoRewardLimitedGroup> casinoRewardLimitedGroup {
        get { return m_casinoRewardLimitedGroup; }
    }

    public bool ExistCasinoRewardLimitedGroup(int id) {
        return m_casinoRewardLimitedGroupMap.ContainsKey(id);
    }

    public CasinoRewardLimitedGroup GetCasinoRewardLimitedGroup(int id) {
        return m_casinoRewardLimitedGroupMap[id];
    }

    public List<CasinoRewardLimitedGroup> ParseCasinoRewardLimitedGroup(Dictionary<string, object> dic){
        return ParseModelList<CasinoRewardLimitedGroup, int>(dic, "casinoRewardLimitedGroup", m_casinoRewardLimitedGroup, m_casinoRewardLimitedGroupMap);
    }


    [SerializeField] List<Achievement> m_achievements = new List<Achievement>();
    /// <summary>
    /// Index by condition, then by primary key, over the same objects as m_achievements.
    /// </summary>
    private Dictionary<int, Dictionary<int, Achievement>> m_achievementMap = new Dictionary<int, Dictionary<int, Achievement>>();

    public List<Achievement> achievements {
        get { return m_achievements; }
    }

    /// <summary>
    /// Returns null for a condition that has no achievements.
    /// </summary>
    public Dictionary<int, Achievement> GetAchievementMap(int condition){
        if(m_achievementMap.ContainsKey(condition)){
            return m_achievementMap[condition];
        }
        return null;
    }

    /// <summary>
    /// Stores each achievement under its condition and primary key, updating existing ones in
    /// place. The returned list holds separate instances parsed from the same data, so changes to
    /// them do not touch the stored ones; non-dictionary items are skipped.
    /// </summary>
    public List<Achievement> ParseAchievement(Dictionary<string, object> dic){
        var list = new List<Achievement>();
        if(!dic.ContainsKey("achievements")){ return list; }
        var achievements = dic["achievements"] as List<object>;
        if(achievements == null){ return list; }

        foreach(var dictValue in achievements) {
            var dicItem = dictValue as Dictionary<string, object>;
            if(dicItem == null) { continue; }
            var achievement = new Achievement();
            achievement.Parse(dicItem);
            var listed = new Achievement();
            listed.Parse(dicItem);
            list.Add(listed);

            // Existing achievements are updated via Copy so references held elsewhere see the new
            // data.
            if(m_achievementMap.ContainsKey(achievement.condition)){
                var dicCondition = m_achievementMap[achievement.condition];
                if(dicCondition.ContainsKey(achievement.primaryKey)){
                    dicCondition[achievement.primaryKey].Copy(achievement);
                }else{
                    m_achievements.Add(achievement);
                    dicCondition.Add(achievement.primaryKey, achievement);
                }
            }
            else {
                m_achievements.Add(achievement);
                Dictionary<int, Achievement> dicCondition = new Dictionary<int, Achievement>();
                dicCondition.Add(achievement.primaryKey, achievement);
                m_achievementMap.Add(achievement.condition, dicCondition);
            }
        }
        return list;
    }


    [SerializeField] List<CasinoQuest> m_casinoQuests = new List<CasinoQuest>();
    Dictionary<int, CasinoQuest> m_casinoQuestMap = new Dictionary<int, CasinoQuest>();

    public List<CasinoQuest> casinoQuests {
        get { return m_casinoQuests; }
    }

    public CasinoQuest GetCasinoQuest(int id) {
        return m_casinoQuestMap[id];
    }

    public List<CasinoQuest> ParseCasinoQuest(Dictionary<string, object> dic) {
        return ParseModelList<CasinoQuest, int>(dic, "casinoQuests", m_casinoQuests, m_casinoQuestMap);
    }

    [SerializeField] List<UserCasinoQuest> m_userCasinoQuests = new List<UserCasinoQuest>();
    Dictionary<int, UserCasinoQuest> m_userCasinoQuestMap = new Dictionary<int, UserCasinoQuest>();

    public List<UserCasinoQuest> userCasinoQuests {
        get { return m_userCasinoQuests; }
    }

    public UserCasinoQuest GetUserCasinoQuest(int id) {
        return m_userCasinoQuestMap[id];
    }

    public bool ExistUserCasinoQuest(int id) {
        return m_userCasinoQuestMap.ContainsKey(id);
    }

    /// <summary>
    /// Local removal only; does nothing for an unknown id.
    /// </summary>
    public void RemoveCasinoQuest(int id) {
        if (!m_userCasinoQuestMap.ContainsKey(id)) { return; }
        m_userCasinoQuests.Remove(m_userCasinoQuestMap[id]);
        m_userCasinoQuestMap.Remove(id);
    }

    public List<UserCasinoQuest> ParseUserCasinoQuest(Dictionary<string, object> dic) {
        return ParseModelList<UserCasinoQuest, int>(dic, "userCasinoQuests", m_userCasinoQuests, m_userCasinoQuestMap);
    }

    /// <summary>
    /// Queued through ExpireUserCasinoQuest; goes through RefreshModel, so isRefreshing covers it.
    /// </summary>
    void RefreshUserCasinoQuest() {
        RefreshModel("/ajax/casinoquest/list", ParseUserCasinoQuest);
    }

    public void ExpireUserCasinoQuest() {
        if(m_refreshActions.Contains(RefreshUserCasinoQuest)){
            return;
        }
        m_refreshActions.Add(RefreshUserCasinoQuest);
    }

    [SerializeField] List<UserCasinoQuestChara> m_userCasinoQuestCharas = new List<UserCasinoQuestChara>();
    Dictionary<int, UserCasinoQuestChara> m_userCasinoQuestCharaMap = new Dictionary<int, UserCasinoQuestChara>();

    public List<UserCasinoQuestChara> userCasinoQuestCharas {
        get { return m_userCasinoQuestCharas; }
    }

    public UserCasinoQuestChara GetUserCasinoQuestChara(int id) {
        return m_userCasinoQuestCharaMap[id];
    }

    public void RemoveCasinoQuestChara(int id) {
        if (!m_userCasinoQuestCharaMap.ContainsKey(id)) { return; }
        m_userCasinoQuestCharas.Remove(m_userCasinoQuestCharaMap[id]);
        m_userCasinoQuestCharaMap.Remove(id);
    }

    public List<UserCasinoQuestChara> ParseUserCasinoQuestChara(Dictionary<string, object> dic) {
        return ParseModelList<UserCasinoQuestChara, int>(dic, "userCasinoQuestCharas", m_userCasinoQuestCharas, m_userCasinoQuestCharaMap);
    }

    [SerializeField] List<Avatar> m_avatars = new List<Avatar>();
    Dictionary<int, Avatar> m_avatarMap = new Dictionary<int, Avatar>();

    public List<Avatar> avatars{
        get { return m_avatars; }
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public Avatar GetAvatar(int avatarId){
        if(m_avatarMap.ContainsKey(avatarId)){
            return m_avatarMap[avatarId];
        }
        return null;
    }

    /// <summary>
    /// Returns 0 for an unknown avatar.
    /// </summary>
    public int GetAvatarModelId(int avatarId){
        if(m_avatarMap.ContainsKey(avatarId)){
            return m_avatarMap[avatarId].modelId;
        }
        return 0;
    }


    /// <summary>
    /// Returns the first avatar with this model id, or null.
    /// </summary>
    public Avatar GetAvatarByModelId(int modelId){
        foreach(Avatar avatar in m_avatars){
            if(avatar.modelId == modelId){ return avatar; }
        }
        return null;
    }

    public List<Avatar> ParseAvatars(Dictionary<string, object> dic){
        return ParseModelList<Avatar, int>(dic, "avatars", m_avatars, m_avatarMap);
    }

    [SerializeField] List<UserAvatar> m_userAvatars = new List<UserAvatar>();
    Dictionary<int, UserAvatar> m_userAvatarMap = new Dictionary<int, UserAvatar>();

    public List<UserAvatar> userAvatars{
        get { return m_userAvatars; }
    }

    public bool ExistUserAvatar(int avatarId){
        return m_userAvatarMap.ContainsKey(avatarId);
    }

    /// <summary>
    /// False both when there is no record and when the record is not acquired.
    /// </summary>
    public bool IsAcquiredUserAvatar(int avatarId){
        if(!m_userAvatarMap.ContainsKey(avatarId)) { return false; }
        return m_userAvatarMap[avatarId].isAcquired;
    }
    
    public List<UserAvatar> ParseUserAvatar(Dictionary<string, object> dic){
        DeleteUserAvatar(dic);
        return ParseModelList<UserAvatar, int>(dic, "userAvatars", m_userAvatars, m_userAvatarMap);
    }

    public void DeleteUserAvatar(Dictionary<string, object> dic){
        ParseDeleteModel<int, UserAvatar>(dic, "delUserAvatarIds", m_userAvatars, m_userAvatarMap);
    }

    [SerializeField] List<CasinoSkill> m_casinoSkills = new List<CasinoSkill>();
    Dictionary<int, CasinoSkill> m_casinoSkillMap = new Dictionary<int, CasinoSkill>();

    public List<CasinoSkill> casinoSkills
    {
        get { return m_casinoSkills; }
    }

    public CasinoSkill GetCasinoSkill(int id)
    {
        if (!m_casinoSkillMap.ContainsKey(id)) { return null; }
        return m_casinoSkillMap[id];
    }

    public List<CasinoSkill> ParseCasinoSkills(Dictionary<string, object> dic)
    {
        return ParseModelList<CasinoSkill, int>(dic, "casinoSkills", m_casinoSkills, m_casinoSkillMap);
    }

    /// <summary>
    /// The setter replaces the instance; ParseUserCasinoSkill parses into whichever instance is
    /// current.
    /// </summary>
    [SerializeField] UserCasinoSkill m_userCasinoSkill = new UserCasinoSkill();

    public UserCasinoSkill userCasinoSkill
    {
        get { return m_userCasinoSkill; }
        set { m_userCasinoSkill = value; }
    }

    public void ParseUserCasinoSkill(Dictionary<string, object> dic)
    {
        object objectValue = null;
        if (!dic.TryGetValue("userCasinoSkill", out objectValue)) { return; }
        m_userCasinoSkill.Parse(objectValue as Dictionary<string, object>);
    }

    public void ClearUserCasinoSkill()
    {
        m_userCasinoSkill = new UserCasinoSkill();
    }

    /// <summary>
    /// Number of present records held locally, as opposed to presentCount, the server total read
    /// from "presentCount", which can be larger.
    /// </summary>
    public int presentDataCount{
        get{ return m_userPresents.Count; }
    }

    [SerializeField] int m_presentCount;

    public int presentCount{
        get{ return m_presentCount;}
    }

    [SerializeField] List<UserPresent> m_userPresents = new List<UserPresent>();
    Dictionary<long, UserPresent> m_userPresentMap = new Dictionary<long, UserPresent>();

    /// <summary>
    /// Serves the cache when it holds at least minCount presents, and then the callback runs
    /// synchronously. Otherwise it requests the shortfall after the last id; the list is sorted by
    /// id descending, so that is the oldest held. E.g. 4 cached with minCount 6 asks for 2 after
    /// the oldest id, and an empty cache sends lastId 0. The callback runs only on success.
    /// </summary>
    public void GetUserPresents(GetUserPresentCallback callback, int minCount = 6){
        if (m_userPresents.Count >= minCount){
            callback(m_userPresents);
            return;
        }

        long lastId = 0;

        if(0 < m_userPresents.Count){
            lastId = m_userPresents[m_userPresents.Count - 1].id;
        }

        int getCount = minCount - m_userPresents.Count;

        Singleton<NetworkManager>.I.Get("/ajax/present/list", new string[] { "lastId", lastId.ToString(), "cnt", getCount.ToString() }, null, res => {
            ParseUserPresent(res);
            callback(m_userPresents);
        });

    }

    /// <summary>
    /// Requests count presents without a lastId; results are merged into the cache and the whole
    /// cache is passed back.
    /// </summary>
    public void SyncUserPresents(GetUserPresentCallback callback, int count)
    {
        Singleton<NetworkManager>.I.Get("/ajax/present/list", new string[] { "cnt", count.ToString() }, null, res => {
            ParseUserPresent(res);
            callback(m_userPresents);
        });
    }

    public bool ExistUserPresent(long userPresentId){
        return m_userPresentMap.ContainsKey(userPresentId);
    }

    public UserPresent GetUserPresent(long id){
        if(!ExistUserPresent(id)){ return null; }
        return m_userPresentMap[id];
    }

    /// <summary>
    /// Updates the total, applies deletions, merges, and then sorts the whole cache by id
    /// descending so index 0 is the newest. The returned list keeps response order.
    /// </summary>
    public List<UserPresent> ParseUserPresent(Dictionary<string, object> dic){
        object objValue = null;
        if(dic.TryGetValue("presentCount", out objValue)){
            m_presentCount = Util.ConvertInt(objValue);
        }
        
        ParseDeleteModel<long, UserPresent>(dic, "delPresentIds", m_userPresents, m_userPresentMap);
        var list = ParseModelList<UserPresent, long>(dic, "presents", m_userPresents, m_userPresentMap);
        m_userPresents.Sort((UserPresent a, UserPresent b) => {
                if (b.id > a.id) {
                    return 1;
                } else if (b.id < a.id) {
                    return -1;
                } else {
                    return 0;
                }
            });
        return list;
    }

    [SerializeField] List<Tutorial> m_tutorials = new List<Tutorial>();
    Dictionary<int, Tutorial> m_tutorialMap = new Dictionary<int, Tutorial>();
    /// <summary>
    /// Ids of cleared tutorials; as a set, repeated ids are stored once.
    /// </summary>
    HashSet<int> m_clearedTutorials = new HashSet<int>();

    public bool ExistTutorial(int tutorialId){
        return m_tutorialMap.ContainsKey(tutorialId);
    }

    public void ParseTutorials(Dictionary<string, object> res){
        if(!res.ContainsKey("tutorials")) { return; }
        var tutorials = res["tutorials"] as List<object>;
        if(tutorials == null) { return; }

        foreach(var it in tutorials) {
            var dict = it as Dictionary<string, object>;
            if(dict == null) { continue; }
            var tutorial = Tutorial.ParseDictionary(dict);
            if(m_tutorialMap.ContainsKey(tutorial.id)){
                m_tutorialMap[tutorial.id].Copy(tutorial);
            }else{
                m_tutorials.Add(tutorial);
                m_tutorialMap.Add(tutorial.id, tutorial);
            }
        }
    }

    /// <summary>
    /// With skipTutorial on, every id up to the end tutorial counts as cleared even if it was never
    /// recorded.
    /// </summary>
    public bool ExistUserTutorial(int tutorialId){
        if(Singleton<CasinoApp>.I.skipTutorial && tutorialId <= (int)Singleton<TutorialManager>.I.GetEndTutorialId()){
            return true;
        }
        return m_clearedTutorials.Contains(tutorialId);
    }

    public void ParseUserTutorials(Dictionary<string, object> res){
        if(!res.ContainsKey("userTutorials")) { return; }
        var userTutorials = res["userTutorials"] as List<object>;
        if(userTutorials == null) { return; }
        foreach(var it in userTutorials) {
            ParseUserTutorial(it);
        }
    }

    /// <summary>
    /// Ignores null and non-dictionary input.
    /// </summary>
    public void ParseUserTutorial(object res){
        if(res == null) { return; }
        var userTutorial = res as Dictionary<string, object>;
        if(userTutorial == null) { return; }
        var dict = UserTutorial.ParseDictionary(userTutorial);
        if(!m_clearedTutorials.Contains(dict.tutorialId)){
            m_clearedTutorials.Add(dict.tutorialId);
        }
    }

    [SerializeField] List<PeopleNum> m_peopleNums = new List<PeopleNum>();
    Dictionary<int, PeopleNum> m_peopleNumMap = new Dictionary<int, PeopleNum>();

    /// <summary>
    /// Same merge pattern as the other master tables: known ids are updated in place via Copy, new
    /// ones appended.
    /// </summary>
    public void ParsePeopleNums(Dictionary<string, object> res)
    {
        if (!res.ContainsKey("peopleNums")) { return; }
        var peopleNums = res["peopleNums"] as List<object>;
        if (peopleNums == null) { return; }

        foreach (var it in peopleNums)
        {
            var dict = it as Dictionary<string, object>;
            if (dict == null) { continue; }
            var peopleNum = PeopleNum.ParseDictionary(dict);
            if (m_peopleNumMap.ContainsKey(peopleNum.id))
            {
                m_peopleNumMap[peopleNum.id].Copy(peopleNum);
            }
            else
            {
                m_peopleNums.Add(peopleNum);
                m_peopleNumMap.Add(peopleNum.id, peopleNum);
            }
        }
    }

    /// <summary>
    /// Walks m_peopleNums in stored order and stops at the first threshold above the resort's
    /// totalGuest, so the list needs ascending totalGuest; the default is 2. The result is capped
    /// by the units' total passengers, floored at 2. E.g. thresholds 0→2, 100→4, 500→8 with 300
    /// guests give 4, and 3 passengers cap it to 3.
    /// </summary>
    public int GetPeopleNum(){
        var peopleNum = 2;
        foreach(var p in m_peopleNums){
            if(Singleton<CasinoApp>.I.resortStats.totalGuest < p.totalGuest) {
                break;
            }
            peopleNum = p.peopleNum;
        }
        var mooringPeopleNum = 0;
        foreach(UserPlaneFerry plane in m_userPlaneFerries){
            mooringPeopleNum += plane.passengers;
        }
        mooringPeopleNum = Mathf.Max(mooringPeopleNum, 2);
        return Mathf.Min(peopleNum, mooringPeopleNum);
    }

    [SerializeField] List<CharaItem> m_charaItems = new List<CharaItem>();
    Dictionary<int, CharaItem> m_charaItemMap = new Dictionary<int, CharaItem>();
    public List<CharaItem> charaItems
    {
        get { return m_charaItems; }
    }
    
    public void ParseCharaItems(Dictionary<string, object> res)
    {
        if (!res.ContainsKey("charaItems")) { return; }
        var charaItems = res["charaItems"] as List<object>;
        if (charaItems == null) { return; }

        foreach (var it in charaItems)
        {
            var dict = it as Dictionary<string, object>;
            if (dict == null) { continue; }
            var charaItem = CharaItem.ParseDictionary(dict);
            if (m_charaItemMap.ContainsKey(charaItem.id))
            {
                m_charaItemMap[charaItem.id].Copy(charaItem);
            }
            else
            {
                m_charaItems.Add(charaItem);
                m_charaItemMap.Add(charaItem.id, charaItem);
            }
        }
    }

    /// <summary>
    /// Collects every chara item whose itemId matches, keyed 1, 2, 3 and so on in map enumeration
    /// order; returns an empty dictionary when none match.
    /// </summary>
    public Dictionary<int, CharaItem> GetCharaItem(int charaItemId)
    {
        var results = new Dictionary<int, CharaItem>();
        var repeatCount = 1;
        foreach(KeyValuePair<int, CharaItem> it in m_charaItemMap)
        {
            if(it.Value.itemId == charaItemId)
            {
                results.Add(repeatCount, it.Value);
                repeatCount++;
            }
        }
        return results;
    }

    public List<CharaItem> GetBeachCharaItems()
    {
        var results = new List<CharaItem>();
        foreach (KeyValuePair<int, CharaItem> it in m_charaItemMap)
        {
            if (it.Value.beachItem)
            {
                results.Add(it.Value);
            }
        }
        return results;
    }

    public List<CharaItem> GetBagItems()
    {
        var results = new List<CharaItem>();
        foreach (KeyValuePair<int, CharaItem> it in m_charaItemMap)
        {
            if (it.Value.bagItem)
            {
                results.Add(it.Value);
            }
        }
        return results;
    }
    
    [SerializeField] List<ResortCharaItem> m_resortCharaItems = new List<ResortCharaItem>();
    Dictionary<int, ResortCharaItem> m_resortCharaItemMap = new Dictionary<int, ResortCharaItem>();
    public List<ResortCharaItem> resortCharaItems
    {
        get { return m_resortCharaItems; }
    }

    public void ParseResortCharaItems(Dictionary<string, object> res)
    {
        if (!res.ContainsKey("resortCharaItems")) { return; }
        var resortCharaItems = res["resortCharaItems"] as List<object>;
        if (resortCharaItems == null) { return; }

        foreach (var it in resortCharaItems)
        {
            var dict = it as Dictionary<string, object>;
            if (dict == null) { continue; }
            var resortCharaItem = ResortCharaItem.ParseDictionary(dict);
            if (m_resortCharaItemMap.ContainsKey(resortCharaItem.id))
            {
                m_resortCharaItemMap[resortCharaItem.id].Copy(resortCharaItem);
            }
            else
            {
                m_resortCharaItems.Add(resortCharaItem);
                m_resortCharaItemMap.Add(resortCharaItem.id, resortCharaItem);
            }
        }
    }

    /// <summary>
    /// Of the items matching building id and id type, animCondition 0 is always included, 2 only
    /// when great is true, and 1 only when it is false; any other value is never included.
    /// </summary>
    public List<ResortCharaItem> GetResortCharaItem(int buidingId, bool great, ResortCharaItem.BUILDING_ID_TYPE type = ResortCharaItem.BUILDING_ID_TYPE.BUILDING_ID)
    {
        var results = new List<ResortCharaItem>();
        foreach(KeyValuePair<int, ResortCharaItem> it in m_resortCharaItemMap)
        {
            if(it.Value.buildingId == buidingId && it.Value.buildingIdType == type)
            {
                var animCondition = (int)it.Value.animCondition;
                if(animCondition==0)
                {
                    results.Add(it.Value);
                }else
                {
                    if(great)
                    {
                        if(animCondition == 2)
                        {
                            results.Add(it.Value);
                        }
                    }else
                    {
                        if (animCondition == 1)
                        {
                            results.Add(it.Value);
                        }
                    }
                }
            }
        }
        return results;
    }


    [SerializeField] List<Tips> m_tips = new List<Tips>();
    Dictionary<int, Tips> m_tipsMap = new Dictionary<int, Tips>();

    public void ParseTips(Dictionary<string, object> res)
    {
        if (!res.ContainsKey("tips")) { return; }
        var tips = res["tips"] as List<object>;
        if (tips == null) { return; }

        foreach (var it in tips)
        {
            var dict = it as Dictionary<string, object>;
            if (dict == null) { continue; }
            var tip = Tips.ParseDictionary(dict);
            if (m_tipsMap.ContainsKey(tip.id))
            {
                m_tipsMap[tip.id].Copy(tip);
            }
            else
            {
                m_tips.Add(tip);
                m_tipsMap.Add(tip.id, tip);
            }
        }
    }

    /// <summary>
    /// Weighted random pick. A tip whose dates are both 0 is always eligible; otherwise now must
    /// lie within start and end inclusive. Each eligible tip is added weight times, so weight 0 or
    /// less is never picked; e.g. A with weight 1 and B with weight 3 gives B three times in four.
    /// Returns null when nothing is eligible.
    /// </summary>
    public Tips GetRandomTips()
    {
        List<Tips> randomTipsList  = new List<Tips>();
        long now = Util.UnixTimestamp;
        foreach (var it in m_tips)
        {
            if ((it.startDate != 0 || it.endDate != 0) && (it.startDate > now || now > it.endDate)) { continue; } // 期間範囲外
            for (int i = 0; i < it.weight; i++) { randomTipsList.Add(it); } // 指定された数分優先される
        }
        if (randomTipsList.Count == 0) { return null; }
        // Random.Range with int arguments excludes the maximum, so the index stays in range.
        return randomTipsList[UnityEngine.Random.Range(0, randomTipsList.Count)];
    }

    [SerializeField] List<UserCategoryOffice> m_userCategoryOffices = new List<UserCategoryOffice>();
    /// <summary>
    /// Keyed by category rather than an id, so ParseDeleteModel cannot be used on this store.
    /// </summary>
    Dictionary<Building.Category, UserCategoryOffice> m_userCategoryOfficeMap = new Dictionary<Building.Category, UserCategoryOffice>();

    public List<UserCategoryOffice> categoryOffices {
        get{ return m_userCategoryOffices; }
    }

    public UserCategoryOffice GetUserCategoryOffice(Building.Category buildingCategory) {
        if(m_userCategoryOfficeMap.ContainsKey(buildingCategory)) {
            return m_userCategoryOfficeMap[buildingCategory];
        }
        return null;
    }

    public void ClearUserCategoryOffice() {
        m_userCategoryOffices.Clear();
        m_userCategoryOfficeMap.Clear();
        // Starts at 1, so category value 0 gets no office; offices cover 1 to CATEGORY_NUM minus
        // 1.
        for(int i = 1; i < Building.CATEGORY_NUM; ++i){
            var c = new UserCategoryOffice((Building.Category)i);
            m_userCategoryOffices.Add(c);
            m_userCategoryOfficeMap.Add(c.category, c);
        }
    }

    /// <summary>
    /// Offices already exist from ClearUserCategoryOffice, so server entries update them in place
    /// and only unseen categories are appended.
    /// </summary>
    public List<UserCategoryOffice> ParseUserCategoryOffice(Dictionary<string, object> dic) {
        return ParseModelList<UserCategoryOffice, Building.Category>(dic, "userCategoryOffices", m_userCategoryOffices, m_userCategoryOfficeMap);
    }

    [SerializeField] List<SecretaryTalk> m_secretaryTalks = new List<SecretaryTalk>();
    Dictionary<int, SecretaryTalk> m_secretaryTalkMap = new Dictionary<int, SecretaryTalk>();

    public List<SecretaryTalk> secretaryTalks {
        get{ return m_secretaryTalks; }
    }

    /// <summary>
    /// Standard merge; entries are never removed here.
    /// </summary>
    public List<SecretaryTalk> ParseSecretaryTalks(Dictionary<string, object> dic) {
        return ParseModelList<SecretaryTalk, int>(dic, "secretaryTalks", m_secretaryTalks, m_secretaryTalkMap);
    }

    [SerializeField] List<JumpFlag> m_jumpFlags = new List<JumpFlag>();
    Dictionary<int, JumpFlag> m_jumpFlagMap = new Dictionary<int, JumpFlag>();
    public List<JumpFlag> jumpFlags
    {
        get { return m_jumpFlags; }
    }
    public Dictionary<int, JumpFlag> jumpFlagMap
    {
        get { return m_jumpFlagMap; }
    }

    public List<JumpFlag> ParseJumpFlags(Dictionary<string, object> dic){
        return ParseModelList<JumpFlag, int>(dic, "jumpFlags", m_jumpFlags, m_jumpFlagMap);
    }

    /// <summary>
    /// Shared merge. The key is read first; an existing model is updated in place and keeps its
    /// list position, while a new one is parsed, appended and indexed by its primaryKey. Results
    /// hold the stored instances in response order, and no entries are ever removed here.
    /// </summary>
    protected List<T> ParseModelList<T, P>(Dictionary<string, object> dic, string paramName, List<T> list, Dictionary<P, T> map) where T : ModelInterface<T, P>, new() where P : struct {
        var results = new List<T>();
        var dicts = Util.ParseListDictionary(dic, paramName);
        if(dicts == null){ return results; }

        foreach(var dict in dicts){
            var model = new T();
            // The key read from raw data decides update or insert before the full parse.
            var key = model.ParsePrimaryKey(dict);
            if(map.ContainsKey(key)){
                var existing = map[key];
                existing.Parse(dict);
                model = map[key];
            }else{
                model.Parse(dict);
                list.Add(model);
                map.Add(model.primaryKey, model);
            }
            results.Add(model);
        }
        return results;
    }

    /// <summary>
    /// Removes the ids listed under paramName from both list and map. Keys are read as int or long
    /// to match P; any other key type leaves keys null, so nothing is removed. Ids not in the map
    /// are skipped.
    /// </summary>
    protected void ParseDeleteModel<P, T>(Dictionary<string, object> dic, string paramName, List<T> list, Dictionary<P, T> map) where P : struct where T : ModelInterface<T, P>, new() {
        if(!dic.ContainsKey(paramName)){ return; }

        var keyType = typeof(P);
        List<P> keys = null;
        if(keyType == typeof(int)){
            // Cast through object because List<int> cannot be converted to List<P> directly; when
            // P is int, as yields the same list.
            keys = (object)Util.ParseListInt(dic, paramName) as List<P>;
        }else if(keyType == typeof(long)){
            keys = (object)Util.ParseListLong(dic, paramName) as List<P>;
        }
        if(keys == null){ return; }

        foreach(var key in keys){
            if(!map.ContainsKey(key)){ continue; }
            list.Remove(map[key]);
            map.Remove(key);
        }
    }

    /// <summary>
    /// Marks the url as in flight until success or error, so isRefreshing is true meanwhile; the
    /// parser runs only on success and its return value is ignored.
    /// </summary>
    void RefreshModel<T>(string url, ParseDictionary<T> parser, NetworkManager.RequestOptions requestOptions = NetworkManager.RequestOptions.NONE){
        m_refreshingUrls.Add(url);
        Singleton<NetworkManager>.I.Get(url, null, null, res => {
            m_refreshingUrls.Remove(url);
            parser(res);
        }, (error, errorDic) => {
            m_refreshingUrls.Remove(url);
        }, requestOptions);
    }


    Dictionary<int, float> m_discounts = new Dictionary<int, float>();
    public Dictionary<int, float> discounts
    {
        get { return m_discounts; }
    }

    /// <summary>
    /// Replaces the discount table only when "discount" holds a dictionary. Keys are decimal ids
    /// read with Int32.Parse and values are converted to float; e.g. {"12":0.8} maps 12 to 0.8f.
    /// </summary>
    public void ParseDiscount(Dictionary<string, object> dic){
        object objectValue = null;
        if(!dic.TryGetValue("discount", out objectValue)) { return; }
        var discountDictionary = objectValue as Dictionary<string, object>;
        if(discountDictionary == null) { return; }

        m_discounts.Clear();
        foreach(var item in discountDictionary) {
            m_discounts.Add(Int32.Parse(item.Key), Convert.ToSingle(item.Value));
        }
    }

    /// <summary>
    /// Unix time after which IsLoginCheck turns true; starting at 0 makes the first check true.
    /// </summary>
    int m_nextLoginCheckAt;

    /// <summary>
    /// Sets the mark to now, so the check turns true from the next second.
    /// </summary>
    public void ResetLoginCheck(){
        m_nextLoginCheckAt = (int)Util.UnixTimestamp;
    }

    public bool IsLoginCheck() {
        return (int) Util.UnixTimestamp > m_nextLoginCheckAt;
    }

    public void UpdateNextLoginCheck(int nextLoginCheckAt) {
        m_nextLoginCheckAt = nextLoginCheckAt;
    }

    [SerializeField] List<UserBuildingStorage> m_userBuildingStorages = new List<UserBuildingStorage>();
    Dictionary<int, UserBuildingStorage> m_userBuildingStorageMap = new Dictionary<int, UserBuildingStorage>();

    public List<UserBuildingStorage> userBuildingStorages{
        get{ return m_userBuildingStorages; }
    }

    /// <summary>
    /// Throws for unknown ids.
    /// </summary>
    public UserBuildingStorage GetUserBuildingStorage(int userBuildingId){
        return m_userBuildingStorageMap[userBuildingId];
    }

    /// <summary>
    /// Deletions are applied before the merge.
    /// </summary>
    public List<UserBuildingStorage> ParseUserBuildingStorage(Dictionary<string, object> dic){
        DeleteUserBuildingStorage(dic);
        return ParseModelList<UserBuildingStorage, int>(dic, "userBuildingStorages", m_userBuildingStorages, m_userBuildingStorageMap);
    }

    public void DeleteUserBuildingStorage(Dictionary<string, object> dic){
        ParseDeleteModel<int, UserBuildingStorage>(dic, "delUserBuildingStorageIds", m_userBuildingStorages, m_userBuildingStorageMap);
    }

    // サーバー時刻
    private DateTime m_refreshServerTime = new DateTime(1970, 1, 1, 0, 0, 0);

    [SerializeField]
    private int m_serverNow;
    /// <summary>
    /// Estimated server Unix time: the last received serverNow plus local seconds since then. E.g.
    /// 1000 received 30 seconds ago gives 1030. Returns 0 until a server time has been parsed.
    /// </summary>
    public int serverNow
    {
        get
        {
            if(0 < m_serverNow)
            {
                return m_serverNow + m_elapsedSeconds;
            }
            return 0;
        }
    }
    private int m_elapsedSeconds = 0;
    
    /// <summary>
    /// Elapsed time comes from the local DateTime.Now, so a change of the device clock shifts the
    /// estimate; Update recomputes it every frame, and each parse recomputes it right away.
    /// </summary>
    private void UpdateElapsedTime() {
        if (0 < m_serverNow)
        {
            TimeSpan timeDifference = DateTime.Now - m_refreshServerTime;
            m_elapsedSeconds = (int)timeDifference.TotalSeconds;
        }
    }
    
    /// <summary>
    /// サーバー時刻をパースする
    /// </summary>
    /// <param name="dic"></param>
    public void ParseServerNow(Dictionary<string, object> dic)
    {
        if (dic.ContainsKey("serverNow")) {
            m_serverNow = Util.ParseInt(dic, "serverNow");
        }
        else {
            // ログインパスを通っていない場合は現在の時刻を仮置きする
            m_serverNow = (int)Util.UnixTimestamp;
        }
        // The anchor is reset before UpdateElapsedTime, so the elapsed count restarts at 0.
        m_refreshServerTime = DateTime.Now;
        UpdateElapsedTime();
    }
    
    // ポーズ解除された時
    protected override void OnApplicationPause(bool isPause)
    {
        base.OnApplicationPause(isPause);
        // The refresh on resume skips error popups; pausing itself triggers nothing.
        if(0 < m_serverNow && !isPause) // サーバー時刻が取得済みならRefreshUserを叩く
        {
            RefreshUser(NetworkManager.RequestOptions.NO_ERROR_POPUP);
        }
    }

    // VIP入場可能なRANK
    [SerializeField]
    private int m_vipEntryRank = 100;
    public int vipEntryRank
    {
        get
        {
            return m_vipEntryRank;
        }
    }
    /// <summary>
    /// A missing key resets the value to 100, above the highest value 23 from
    /// convertUserRankStr2Int, so no rank passes canEnterVipRoom.
    /// </summary>
    public void ParseVipInfo(Dictionary<string, object> dic)
    {
        if (dic.ContainsKey("entryVipRank")) {
            m_vipEntryRank = Util.ParseInt(dic, "entryVipRank");
        } else {
            // 入場できるランクが指定されていない場合は、入場不可でForce.
            m_vipEntryRank = 100;
        }
    }
    
    /// <summary>
    /// Defaults to the user's rank1 and needs a value of 2 or more, i.e. "F3" and above; "ZZZ", "G"
    /// and unknown strings are refused.
    /// </summary>
    public bool CanEnterFriendRoom(string rank = null)
    {
        if (rank == null)
        {
            rank = user.rank1;
        }
        var rankInt = convertUserRankStr2Int(rank);
        return 2 <= rankInt;
    }

    /// <summary>
    /// E.g. with vipEntryRank 20, only "S3", "S2", "S1" and "VIP" get in.
    /// </summary>
    public bool canEnterVipRoom(string rank = null)
    {
        if (rank == null)
        {
            rank = user.rank1;
        }
        var rankInt = convertUserRankStr2Int(rank);
        return rankInt >= vipEntryRank;
    }

    /// <summary>
    /// Maps rank strings to an ascending scale from 0 to 23; unknown strings and null map to 0, the
    /// same as "ZZZ".
    /// </summary>
    private int convertUserRankStr2Int(string rank)
    {
        if(rank=="ZZZ"){return 0;}
        if(rank=="G"){return 1;}
        if(rank=="F3"){return 2;}
        if(rank=="F2"){return 3;}
        if(rank=="F1"){return 4;}
        if(rank=="E3"){return 5;}
        if(rank=="E2"){return 6;}
        if(rank=="E1"){return 7;}
        if(rank=="D3"){return 8;}
        if(rank=="D2"){return 9;}
        if(rank=="D1"){return 10;}
        if(rank=="C3"){return 11;}
        if(rank=="C2"){return 12;}
        if(rank=="C1"){return 13;}
        if(rank=="B3"){return 14;}
        if(rank=="B2"){return 15;}
        if(rank=="B1"){return 16;}
        if(rank=="A3"){return 17;}
        if(rank=="A2"){return 18;}
        if(rank=="A1"){return 19;}
        if(rank=="S3"){return 20;}
        if(rank=="S2"){return 21;}
        if(rank=="S1"){return 22;}
        if(rank=="VIP"){return 23;}
        return 0;
    }

    [SerializeField] int m_maxAirPlaneCount = 0;

    public int maxAirPlaneCount{
        get{ return m_maxAirPlaneCount; }
    }

    [SerializeField] int m_maxFerryCount = 0;

    public int maxFerryCount{
        get{ return m_maxFerryCount; }
    }

    /// <summary>
    /// Limits change only when "mpfc" is present; otherwise they keep their previous values,
    /// initially 0.
    /// </summary>
    public void ParseMaxPlaneFerryCounts(Dictionary<string, object> dic){
        var obj = Util.ParseDictionary(dic, "mpfc");
        if(obj != null){
            m_maxAirPlaneCount = Util.ParseInt(obj, "mpc");
            m_maxFerryCount = Util.ParseInt(obj, "mfc");
        }
    }

    [SerializeField] List<OnlineGame> m_onlineGameList = new List<OnlineGame>();
    public List<OnlineGame> onlineGameList{
        get { return m_onlineGameList; }
    }

    private DiscountCollectSpeedup m_discountCollectSpeedup = new DiscountCollectSpeedup();
    public DiscountCollectSpeedup discountCollectSpeedup{
        get { return m_discountCollectSpeedup; }
    }

    /// <summary>
    /// Reads the same "discount" key as ParseDiscount but parses it into the speedup object.
    /// </summary>
    public void ParseDiscountCollectSpeedup(Dictionary<string, object> dic){
        object objectValue = null;
        if(!dic.TryGetValue("discount", out objectValue)) { return; }
        m_discountCollectSpeedup.Parse(objectValue as Dictionary<string, object>);
    }

    public string OnlineGameMenuEventErrorMessage {
        get;
        private set;
    }

    /// <summary>
    /// When "onlineGames" is present, the game list is replaced and the message is read from "msg";
    /// a missing "menu" leaves the new list empty. Without "onlineGames", both stay as they were.
    /// </summary>
    public void ParseOnlineGameMenu(Dictionary<string, object> dic){
        var onlineGames = Util.ParseDictionary(dic, "onlineGames");
        if(onlineGames != null){
            object gamesObj;
            var tmpGamelist = new List<OnlineGame>();
            if(onlineGames.TryGetValue("menu", out gamesObj)) {
                var lstGames = gamesObj as List<object>;
                foreach (Dictionary<string, object> dictGame in lstGames){
                    tmpGamelist.Add( OnlineGame.ParseOnlineGame(dictGame) );
                }
            }
            // A new list is assigned, so references taken earlier through onlineGameList keep the
            // old list.
            m_onlineGameList = tmpGamelist;
            OnlineGameMenuEventErrorMessage = Util.ParseString(onlineGames, "msg");
        }
    }

    bool m_isOldTutorial;
    public bool isOldTutorial {
        get { return m_isOldTutorial; }
    }
    
    public void ParseOldTutorial(Dictionary<string, object> dic){
        // Only the value 1 gives true; a missing key defaults to 0.
        m_isOldTutorial = 1 == Util.ParseInt(dic, "oldTutorial", 0);
    }


    bool m_settingStartSceneShow;
    public bool settingStartSceneShow{
        get { return m_settingStartSceneShow; }
    }

    int m_settingStartSceneLevel = 10;

    public int settingStartSceneLevel{
        get{ return m_settingStartSceneLevel; }
    }

    string m_sesttingStartSceneCasinoText;
    public string sesttingStartSceneCasinoText{
        get { return m_sesttingStartSceneCasinoText; }
    }
    
    string m_sesttingStartSceneResortText;
    public string sesttingStartSceneResortText{
        get { return m_sesttingStartSceneResortText; }
    }

    /// <summary>
    /// Each sub-key is optional, and absent ones keep their previous values, the level starting at
    /// 10. A text value that is not a string is stored as null.
    /// </summary>
    public void ParseSettingStartScene(Dictionary<string, object> dic)
    {
        object objectValue = null;
        if (!dic.TryGetValue("startScene", out objectValue)) { return; }
        var startSceneDic = objectValue as Dictionary<string, object>;

        object startSceneShow;
        if (startSceneDic.TryGetValue("startSceneShow", out startSceneShow))
        {
            m_settingStartSceneShow = Util.ConvertInt(startSceneShow) == 1;
        }
        object startSceneLevel;
        if (startSceneDic.TryGetValue("startSceneLevel", out startSceneLevel))
        {
            m_settingStartSceneLevel = Util.ConvertInt(startSceneLevel);
        }

        object startSceneCasinoText;
        if (startSceneDic.TryGetValue("startSceneCasinoText", out startSceneCasinoText))
        {
            m_sesttingStartSceneCasinoText = startSceneCasinoText as string;
        }
        
        object startSceneResortText;
        if (startSceneDic.TryGetValue("startSceneResortText", out startSceneResortText))
        {
            m_sesttingStartSceneResortText = startSceneResortText as string;
        }
    }
}
